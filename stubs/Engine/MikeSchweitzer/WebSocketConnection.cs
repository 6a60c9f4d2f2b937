// Stand-in for the MikeSchweitzer.WebSocket package: a real WebSocket through ClientWebSocket, binary messages, events raised on the frame loop.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace MikeSchweitzer.WebSocket
{
    public enum WebSocketState
    {
        Invalid,
        Connecting,
        Connected,
        Disconnecting,
        Disconnected
    }

    public class WebSocketConfig
    {
        public string Url { get; set; }
    }

    public class WebSocketMessage
    {
        public byte[] Bytes { get; internal set; }
    }

    public class WebSocketConnection : MonoBehaviour
    {
        private readonly ConcurrentQueue<Action> _mainThread = new();
        private ClientWebSocket _socket;
        private Task _sending = Task.CompletedTask;

        public event Action<WebSocketConnection, WebSocketState, WebSocketState> StateChanged;
        public event Action<WebSocketConnection, WebSocketMessage> MessageReceived;
        public event Action<WebSocketConnection, string> ErrorMessageReceived;

        public WebSocketConfig DesiredConfig { get; set; }

        public WebSocketState State { get; private set; }

        public string Url => DesiredConfig?.Url;

        public void Connect()
        {
            var socket = _socket = new ClientWebSocket();
            SetState(WebSocketState.Connecting);
            Task.Run(async () =>
            {
                try
                {
                    await socket.ConnectAsync(new Uri(Url), CancellationToken.None);
                    _mainThread.Enqueue(() =>
                    {
                        if (socket == _socket && State == WebSocketState.Connecting)
                        {
                            SetState(WebSocketState.Connected);
                        }
                    });
                    await Receive(socket);
                }
                catch (Exception ex)
                {
                    _mainThread.Enqueue(() =>
                    {
                        if (socket == _socket && State != WebSocketState.Disconnecting)
                        {
                            ErrorMessageReceived?.Invoke(this, ex.Message);
                        }
                    });
                }

                _mainThread.Enqueue(() =>
                {
                    if (socket == _socket)
                    {
                        SetState(WebSocketState.Disconnected);
                    }
                });
            });
        }

        public void Disconnect()
        {
            if (State != WebSocketState.Connected && State != WebSocketState.Connecting)
            {
                return;
            }

            SetState(WebSocketState.Disconnecting);
            var socket = _socket;
            var closing = socket.State == System.Net.WebSockets.WebSocketState.Open ? socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None) : Task.CompletedTask;
            _ = closing.ContinueWith(_ => socket.Abort());
        }

        public void AddOutgoingMessage(byte[] bytes)
        {
            var socket = _socket;
            _sending = _sending.ContinueWith(_ => socket.SendAsync(bytes, WebSocketMessageType.Binary, true, CancellationToken.None)).Unwrap();
        }

        private async Task Receive(ClientWebSocket socket)
        {
            var buffer = new byte[8192];
            while (socket.State == System.Net.WebSockets.WebSocketState.Open)
            {
                using var message = new MemoryStream();
                WebSocketReceiveResult received;
                do
                {
                    received = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    message.Write(buffer, 0, received.Count);
                }
                while (!received.EndOfMessage);

                if (received.MessageType == WebSocketMessageType.Close)
                {
                    return;
                }

                var bytes = message.ToArray();
                _mainThread.Enqueue(() => MessageReceived?.Invoke(this, new WebSocketMessage { Bytes = bytes }));
            }
        }

        private void SetState(WebSocketState state)
        {
            var oldState = State;
            State = state;
            StateChanged?.Invoke(this, oldState, state);
        }

        private void Update()
        {
            while (_mainThread.TryDequeue(out var action))
            {
                action();
            }
        }
    }
}
