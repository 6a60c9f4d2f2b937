/*
 * Keeps disconnected WebSocketConnection components for reuse, grouped by key, under one root
 * object that survives scene loads. Rent pops an idle connection for the key, or creates a child
 * object with a new component. Return disconnects the connection and pushes it back under its key.
 */
using System.Collections.Generic;
using UnityEngine;
using WebSocketConnection = MikeSchweitzer.WebSocket.WebSocketConnection;

namespace org.ElvoMex.Internal.Transports
{
    public static class WebSocketPool
    {
        private static GameObject _root;
        private static readonly Dictionary<string, Stack<WebSocketConnection>> _idle = new();

        private static GameObject Root
        {
            get
            {
                // Unity's null check is also true for a destroyed object, so a destroyed root is
                // recreated here.
                if (_root != null)
                    return _root;
                _root = new GameObject("WebSocketPool");
                GameObject.DontDestroyOnLoad(_root);
                return _root;
            }
        }

        public static WebSocketConnection Rent(string key)
        {
            if (_idle.TryGetValue(key, out var s) && s.Count > 0)
                return s.Pop();

            var go = new GameObject("WebSocket:" + key);
            go.transform.SetParent(Root.transform);
            GameObject.DontDestroyOnLoad(go);
            return go.AddComponent<WebSocketConnection>();
        }

        public static void Return(string key, WebSocketConnection ws)
        {
            if (ws == null)
                return;

            try
            {
                // Exceptions from Disconnect are swallowed so the connection is still pooled.
                ws.Disconnect();
            }
            catch
            {
            }

            if (!_idle.TryGetValue(key, out var s))
                _idle[key] = s = new Stack<WebSocketConnection>();

            s.Push(ws);
        }
    }
}
