/*
 * Registry of named handlers with zero, one or two arguments, invoked by name with an object
 * argument list.
 */
using System;
using System.Collections.Generic;

namespace org.ElvoMex.Core.Model
{
    public class EventManager
    {
        private readonly Dictionary<string, List<Delegate>> _handlers = new();

        public void Bind(string name, Action handler) => Add(name, handler);

        public void Bind<T>(string name, Action<T> handler) => Add(name, handler);

        public void Bind<T1, T2>(string name, Action<T1, T2> handler) => Add(name, handler);

        public void UnBind(string name, Action handler) => Remove(name, handler);

        public void UnBind<T>(string name, Action<T> handler) => Remove(name, handler);

        public void UnBind<T1, T2>(string name, Action<T1, T2> handler) => Remove(name, handler);

        public void Invoke(string name, params object[] args)
        {
            if (!_handlers.TryGetValue(name, out var handlers))
            {
                return;
            }

            // Iterates over an array snapshot: a handler removed during dispatch still runs in
            // this pass, and one added waits for the next.
            foreach (var handler in handlers.ToArray())
            {
                // Parameterless handlers ignore args. Others go through DynamicInvoke, which needs
                // args that match in count and type.
                if (handler is Action action)
                {
                    action();
                }
                else
                {
                    handler.DynamicInvoke(args);
                }
            }
        }

        private void Add(string name, Delegate handler)
        {
            if (!_handlers.TryGetValue(name, out var handlers))
            {
                _handlers[name] = handlers = new List<Delegate>();
            }

            // The same handler can be added twice and then runs twice.
            handlers.Add(handler);
        }

        private void Remove(string name, Delegate handler)
        {
            if (_handlers.TryGetValue(name, out var handlers))
            {
                // Removes only the first matching registration and keeps the list even when it
                // becomes empty.
                handlers.Remove(handler);
            }
        }
    }
}
