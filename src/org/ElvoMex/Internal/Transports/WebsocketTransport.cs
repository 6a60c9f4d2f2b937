/*
 * Runs the transport over a pooled WebSocketConnection. Init computes the address; when it
 * changes, Init swaps the connection for one rented under the new address and wires the state,
 * message and error handlers. Send queues bytes with an optional length prefix, and received
 * messages have that many leading bytes stripped before OnReceive. Connected and Disconnected
 * states call the base OnConnected and OnDisconnected. Dispose unhooks the handlers and returns
 * the connection to the pool.
 */
using MikeSchweitzer.WebSocket;
using org.ElvoMex.Tools.Internal;
using System;
using System.Collections;
using UnityEngine;

namespace org.ElvoMex.Internal.Transports
{
    public class WebsocketTransport : ATcpTransport
    {
        private WebSocketConnection _ws;
        /// <summary>
        /// Runs on the connection's own component, so it is stopped through that same connection.
        /// </summary>
        private Coroutine _reconnectCo;
        private Coroutine _disposeCo;
        private bool _disposed;
        /// <summary>
        /// Also the pool key under which the current connection is returned.
        /// </summary>
        private string _url;

        public override void Init(TcpConfig config, Action connect, Action disconnect, Action<ArraySegment<byte>> receive)
        {
            if (_disposed)
                throw new System.ObjectDisposedException(nameof(WebsocketTransport));

            base.Init(config, connect, disconnect, receive);

            var url = CreateUrl();
            // On the first Init, _url is null, so this is true.
            var changed = url != _url;

            if (changed)
            {
                // The old connection must go back under the old _url before _url is overwritten.
                DetachAndReturn();

                _url = url;

                Log.Debug("Init WS = " + _url);

                _ws = WebSocketPool.Rent(_url);

                _ws.StateChanged += OnStateChanged;
                _ws.MessageReceived += OnMessageReceived;
                _ws.ErrorMessageReceived += OnErrorMessageReceived;
            }

            // && binds tighter than ||, so connect when the address changed, or when the same
            // connection is neither connected nor connecting.
            if (changed || _ws.State != WebSocketState.Connected && _ws.State != WebSocketState.Connecting)
            {
                Connect();
            }
        }

        public override void Connect()
        {
            if (_ws == null)
                return;

            // The config is rebuilt from _url on each connect.
            _ws.DesiredConfig = new WebSocketConfig { Url = _url };
            Log.Debug("WebSocket connect to " + _url);

            _ws.Connect();
        }

        private string CreateUrl()
        {
            var origin = Application.absoluteURL;
            // A non-empty WebSocketDebugUrl replaces the page URL.
            origin = string.IsNullOrEmpty(this.Config.WebSocketDebugUrl) ? origin : this.Config.WebSocketDebugUrl;

            origin = WebHelper.GetWebSocketUrl(this.Config.WebSocketPath, origin);
            return origin;
        }

        public override void Disconnect()
        {
            if (_ws == null)
                return;
            Log.Debug("WebSocket disconnect to " + _ws.Url);
            _ws.Disconnect();
        }

        public override void Reconnect()
        {
            if (_ws == null || _disposed)
                return;
            Log.Debug("WebSocket reconnect to " + _ws.Url);
            StartReconnect();
        }

        public override void Send(ArraySegment<byte> data)
        {
            if (_ws == null || _disposed)
                return;

            if (data.Array == null)
                throw new ArgumentNullException(nameof(data));
            // Data sent while not connected is dropped silently.
            if (_ws.State != WebSocketState.Connected)
                return;

            if (Config.InsertLenghtToPacket > 0)
            {
                // GetBytes gives the 4-byte count in platform byte order; only the first
                // InsertLenghtToPacket bytes are copied. For example, prefix 4 with 10 bytes of
                // data gives a 14-byte buffer whose first 4 bytes hold 10.
                var header = BitConverter.GetBytes(data.Count);
                var buffer = new byte[Config.InsertLenghtToPacket + data.Count];
                Buffer.BlockCopy(header, 0, buffer, 0, Config.InsertLenghtToPacket);
                Buffer.BlockCopy(data.Array, data.Offset, buffer, Config.InsertLenghtToPacket, data.Count);

                _ws.AddOutgoingMessage(buffer);
                return;
            }

            // A segment covering the whole array is queued as is; any other slice is copied into
            // its own array below.
            if (data.Offset == 0 && data.Count == data.Array.Length)
            {
                _ws.AddOutgoingMessage(data.Array);
                return;
            }

            {
                var copy = new byte[data.Count];
                Buffer.BlockCopy(data.Array, data.Offset, copy, 0, data.Count);
                _ws.AddOutgoingMessage(copy);
            }
        }

        /// <summary>
        /// A missing connection counts as not connected.
        /// </summary>
        public override bool IsConnected() => _ws?.State == WebSocketState.Connected;

        public override void Update(float time)
        {
        }

        public override string GetConnectionString() => _ws.Url;

        private void StartReconnect()
        {
            if (_ws == null)
                return;

            StopReconnect();
            // Any running reconnect is stopped first, so only one runs at a time.
            _reconnectCo = _ws.StartCoroutine(ReconnectCoroutine());
        }


        private void DetachAndReturn()
        {
            if (_ws == null)
                return;

            // Stopped before pooling, so the coroutine cannot call Connect on a connection that is
            // back in the pool.
            StopReconnect();

            _ws.StateChanged -= OnStateChanged;
            _ws.MessageReceived -= OnMessageReceived;
            _ws.ErrorMessageReceived -= OnErrorMessageReceived;

            Log.Debug("Return To pool = " + _url);

            WebSocketPool.Return(_url, _ws);
            _ws = null;
        }

        private void StopReconnect()
        {
            if (_ws == null)
                return;
            if (_reconnectCo != null)
            {
                _ws.StopCoroutine(_reconnectCo);
                _reconnectCo = null;
            }
        }

        private IEnumerator ReconnectCoroutine()
        {
            if (_ws == null || _disposed)
                yield break;

            var st = _ws.State;
            if (st == WebSocketState.Connected || st == WebSocketState.Connecting)
            {
                _ws.Disconnect();
                // Waits for the connection to be fully down before connecting again. The null
                // check ends the wait if the connection was detached meanwhile.
                yield return new WaitUntil(() =>
                    _ws == null || _ws.State == WebSocketState.Disconnected || _ws.State == WebSocketState.Invalid);
            }

            if (_ws == null || _disposed)
                yield break;

            Connect();
        }

        private void OnErrorMessageReceived(WebSocketConnection connection, string errorMessage)
        {
            if (_disposed)
                return;
            Log.Error("WebSocket error: " + errorMessage);
        }

        private void OnStateChanged(WebSocketConnection connection, WebSocketState oldState, WebSocketState newState)
        {
            if (_disposed)
                return;

            Log.Info($"WebSocket state: {oldState} -> {newState}");

            // Other states are only logged.
            if (newState == WebSocketState.Connected)
                OnConnected();
            else if (newState == WebSocketState.Disconnected)
                OnDisconnected();
        }

        private void OnMessageReceived(WebSocketConnection connection, WebSocketMessage message)
        {
            if (_disposed)
                return;

            var bytes = message.Bytes;
            if (bytes == null)
                return;

            // The prefix is skipped without being read. For example, prefix 4 and a 14-byte
            // message give a segment at offset 4 with length 10; messages no longer than the
            // prefix are dropped.
            var offset = Config.InsertLenghtToPacket;
            if (bytes.Length <= offset)
                return;

            OnReceive(new ArraySegment<byte>(bytes, offset, bytes.Length - offset));
        }


        public override void Dispose()
        {
            if (_disposed)
                return;

            // Set before teardown, so handlers, Send and Reconnect ignore anything that arrives
            // from here on.
            _disposed = true;

            base.Dispose();

            // Unhooks handlers and returns the connection under _url after the base transport is
            // disposed.
            DetachAndReturn();
        }
    }
}
