/*
 * Base for transports that connect, send and receive bytes. Init stores the config and three
 * callbacks. Subclasses report events through OnConnected, OnDisconnected and OnReceive, which
 * forward to those callbacks. Dispose clears the callbacks, so events raised after it are dropped.
 */
using System;
using log4net;

namespace org.ElvoMex.Tools.Internal
{
    public abstract class ATcpTransport : IDisposable
    {
        private Action _connect;
        private Action _disconnect;
        private Action<ArraySegment<byte>> _receive;

        protected ILog Log { get; }

        public TcpConfig Config { get; private set; }

        protected ATcpTransport()
        {
            // GetType names the logger after the concrete subclass.
            Log = LogManager.GetLogger(GetType());
        }

        public virtual void Init(TcpConfig config, Action connect, Action disconnect, Action<ArraySegment<byte>> receive)
        {
            Config = config;
            _connect = connect;
            _disconnect = disconnect;
            _receive = receive;
        }

        public abstract void Connect();

        public abstract void Disconnect();

        public abstract void Reconnect();

        public abstract void Send(ArraySegment<byte> data);

        public abstract bool IsConnected();

        public abstract void Update(float time);

        public abstract string GetConnectionString();

        /// <summary>
        /// The null-conditional calls make events raised before Init or after Dispose do nothing.
        /// </summary>
        protected void OnConnected() => _connect?.Invoke();

        protected void OnDisconnected() => _disconnect?.Invoke();

        protected void OnReceive(ArraySegment<byte> data) => _receive?.Invoke(data);

        public virtual void Dispose()
        {
            _connect = null;
            _disconnect = null;
            _receive = null;
        }
    }
}
