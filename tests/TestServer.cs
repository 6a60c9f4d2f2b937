/*
 * Serves an HttpListener on a free loopback port, found by binding a TcpListener to port 0 and
 * releasing it. Each incoming context runs the handler on its own task, so a delayed reply doesn't
 * block others.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Tests
{
    public sealed class TestServer : IDisposable
    {
        private readonly HttpListener _listener = new();

        public string Url { get; }

        public TestServer(Func<HttpListenerContext, Task> handle)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
            probe.Stop();
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    _ = Task.Run(() => handle(context));
                }
            });
            // The listener is closed after one minute even if Dispose is never called.
            Task.Delay(TimeSpan.FromMinutes(1)).ContinueWith(_ => Dispose());
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Close();
            }
        }
    }
}
