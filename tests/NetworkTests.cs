using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Tasks;
using Google.Protobuf;
using log4net;
using MikeSchweitzer.WebSocket;
using org.ElvoMex.Internal.Http;
using org.ElvoMex.Internal.Transports;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Client;
using SolreTec.Internal.Proto.StellarWeb;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class NetworkTests
    {
        [Fact]
        public void ProtoRequestsKeepOrderExpireLateAnswersAndFail()
        {
            using var server = new TestServer(async context =>
            {
                var request = PWebModuleRequest.Parser.ParseFrom(context.Request.InputStream);
                await Task.Delay(request.Trx == "slow" ? 400 : request.Trx == "hang" ? 4000 : 0);
                context.Response.StatusCode = request.Trx == "fail" ? 500 : 200;
                context.Response.OutputStream.Write(new PWebModuleResponse { Trx = request.Trx }.ToByteArray());
                context.Response.Close();
            });
            var delivered = new List<string>();
            var errors = new List<Exception>();
            WebModuleHttpClient Client(float latency, bool cancelOnScene = false) =>
                new(new HttpConfig { Url = server.Url, OrderLatencyMls = latency, TimeoutMls = 2000 }, LogManager.GetLogger("test"), cancelOnScene);
            void Send(WebModuleHttpClient client, string trx) => client.Request(new PWebModuleRequest { Trx = trx }, "/api")
                .Subscribe(r => delivered.Add(r.Trx + (r.IsExpired ? " expired" : "")), errors.Add);

            var ordered = Client(5000);
            Send(ordered, "slow");
            Send(ordered, "fast");
            Helpers.RunUntil(() => delivered.Count == 2);
            Assert.Equal(new[] { "slow", "fast" }, delivered);

            delivered.Clear();
            var quick = Client(50);
            Send(quick, "slow");
            Send(quick, "fast");
            Helpers.RunUntil(() => delivered.Count == 2);
            Assert.Equal(new[] { "fast", "slow expired" }, delivered);

            Send(ordered, "fail");
            Send(ordered, "hang");
            Helpers.RunUntil(() => errors.Count == 2);
            Assert.Equal(500, Assert.IsType<HttpProtoException>(errors[0]).StatusCode);
            Assert.IsType<TimeoutException>(errors[1]);

            Send(ordered, "hang");
            ordered.Dispose();
            Assert.IsType<ObjectDisposedException>(errors[2]);

            Send(Client(50, true), "hang");
            SceneManager.LoadScene("Lobby");
            Assert.IsType<OperationCanceledException>(errors[3]);
        }

        [Fact]
        public void RestCallsParseJsonSendHeadersAndReportStatus()
        {
            using var server = new TestServer(async context =>
            {
                var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                context.Response.StatusCode = context.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                var json = context.Request.HttpMethod == "POST" ? body : $"{{\"name\":\"pilot\",\"header\":\"{context.Request.Headers["X-Token"]}\"}}";
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(json));
                context.Response.Close();
            });
            var rest = new RestApiService(server.Url, new Dictionary<string, string> { ["X-Token"] = "abc" });
            Info got = null;
            Info posted = null;
            Exception error = null;
            byte[] bytes = null;
            rest.Get<Info>("/info").Subscribe(i => got = i);
            rest.Post<Info>("/echo", "{\"name\":\"rocket\"}").Subscribe(i => posted = i);
            rest.Get<Info>("/missing").Subscribe(_ => { }, e => error = e);
            rest.PostAndGetBytes("/echo", new ArraySegment<byte>(Encoding.UTF8.GetBytes("[ok]"), 1, 2)).Subscribe(b => bytes = b);

            Helpers.RunUntil(() => got != null && posted != null && error != null && bytes != null);
            Assert.Equal(("pilot", "abc"), (got.name, got.header));
            Assert.Equal("rocket", posted.name);
            Assert.Equal("ok", Encoding.UTF8.GetString(bytes));
            Assert.Equal(404, Assert.IsType<HttpProtoException>(error).StatusCode);
        }

        [Fact]
        public void WebSocketTransportConnectsSendsReceivesAndReusesPooledConnection()
        {
            var serverReceived = new List<byte[]>();
            using var server = new TestServer(async context =>
            {
                var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
                var buffer = new byte[1024];
                while (socket.State == System.Net.WebSockets.WebSocketState.Open)
                {
                    var result = await socket.ReceiveAsync(buffer, default);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }

                    serverReceived.Add(buffer[..result.Count]);
                    await socket.SendAsync(buffer.AsMemory(0, result.Count), WebSocketMessageType.Binary, true, default);
                }
            });
            var connects = 0;
            var disconnects = 0;
            var received = new List<byte[]>();
            var transport = new WebsocketTransport();
            transport.Init(new TcpConfig { WebSocketDebugUrl = server.Url, WebSocketPath = "/ws", InsertLenghtToPacket = 4 },
                () => connects++, () => disconnects++, data => received.Add(data.ToArray()));
            Helpers.RunUntil(() => connects == 1);
            Assert.Equal(server.Url.Replace("http", "ws") + "/ws", transport.GetConnectionString());

            transport.Send(new ArraySegment<byte>(new byte[] { 9, 1, 2, 3, 9 }, 1, 3));
            Helpers.RunUntil(() => received.Count == 1);
            Assert.Equal(new byte[] { 3, 0, 0, 0, 1, 2, 3 }, serverReceived[0]);
            Assert.Equal(new byte[] { 1, 2, 3 }, received[0]);

            transport.Disconnect();
            Helpers.RunUntil(() => disconnects == 1);
            transport.Reconnect();
            Helpers.RunUntil(() => connects == 2);

            var connection = Helpers.Get<WebSocketConnection>(transport, "_ws");
            transport.Dispose();
            var next = new WebsocketTransport();
            next.Init(new TcpConfig { WebSocketDebugUrl = server.Url, WebSocketPath = "/ws" }, () => connects++, null, data => received.Add(data.ToArray()));
            Assert.Same(connection, Helpers.Get<WebSocketConnection>(next, "_ws"));
            Helpers.RunUntil(() => connects == 3);
            next.Send(new ArraySegment<byte>(new byte[] { 9, 4, 5, 9 }, 1, 2));
            Helpers.RunUntil(() => received.Count == 2);
            Assert.Equal(new byte[] { 4, 5 }, serverReceived[1]);
            next.Dispose();
        }

        public class Info
        {
            public string name;
            public string header;
        }
    }
}
