/*
 * Integration tests run a RocketGameClientRequester against a local TestServer. The server answers
 * HTTP requests from a table of canned responses keyed by trx, and answers each WebSocket message
 * with a fixed Play event. Every parsed HTTP request is recorded in _requests and every WebSocket
 * message increments _subscribes, so the tests can check what the client sent. Results are read
 * from the shared Model.Instance, with Helpers.RunUntil and EngineLoop used to wait for
 * asynchronous updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using log4net;
using org.ElvoMex.Core.Games.Common;
using org.ElvoMex.Internal.Http;
using org.ElvoMex.Internal.Transports;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Internal.Proto.StellarWeb;
using SolreTec.RocketGame._SRC.RocketInternal;
using SolreTec.RocketGame.PilotCommon.UI.Players;
using SolreTec.RocketGame.RocketInternal;
using UnityEngine;
using Xunit;
using ZalmeNo.Internal.Proto.Stellar;
using Model = org.ElvoMex.Core.Settings.Model;

namespace Tests
{
    public class RocketTests
    {
        /// <summary>
        /// Keyed by the request's Trx string. Delay is the number of milliseconds the handler waits
        /// before replying.
        /// </summary>
        private readonly Dictionary<string, (int Delay, PWebModuleResponse Response)> _answers = new();
        /// <summary>
        /// Filled from server handler tasks in the order requests are parsed.
        /// </summary>
        private readonly List<PWebModuleRequest> _requests = new();
        /// <summary>
        /// Counts WebSocket messages received, not connections.
        /// </summary>
        private int _subscribes;

        [Fact]
        public void RocketRequestCarriesTrxTokenAndModuleAndChecksParts()
        {
            using var server = StartServer();
            // The test expects this Model value to be copied into the outgoing request's Token
            // field.
            Model.Set("Token", ByteString.CopyFromUtf8("player-1"));
            var requester = CreateRequester(server, 150);
            MwResponse response = null;
            requester.Request(new MwRocketRequest(), addConnection: false).Subscribe(r => response = r);
            Helpers.RunUntil(() => response != null);
            // The request had no Trx, so the test expects a generated 32-character one. The server
            // echoes it back, so the response must carry the same value.
            Assert.Equal(32, _requests[0].Trx.Length);
            Assert.Equal(_requests[0].Trx, response.Trx.ToStringUtf8());
            Assert.Equal(("player-1", "PGamesPilot"), (_requests[0].Token, _requests[0].Game));

            Exception error = null;
            // A null request is asserted without waiting, so RequestIsNull is expected
            // synchronously.
            requester.Request(null).Subscribe(_ => { }, e => error = e);
            Assert.Equal(ETcpExceptionType.RequestIsNull, Assert.IsType<TcpException>(error).Type);
            // This answer has neither generator nor module state, which the test expects to
            // surface as ResponseIsNull.
            _answers["bare"] = (0, new PWebModuleResponse { Trx = "bare" });
            requester.Request(Rocket("bare"), addConnection: false).Subscribe(_ => { }, e => error = e);
            Helpers.RunUntil(() => error is TcpException { Type: ETcpExceptionType.ResponseIsNull });

            // A response carrying only module history must still update the Model's History list.
            var historyOnly = new PWebModuleResponse { RocketModuleState = new PModuleRocketState() };
            historyOnly.RocketModuleState.History.Add(new long[] { 7, 8 });
            _answers["history"] = (0, historyOnly);
            requester.Request(Rocket("history"), addConnection: false).Subscribe(_ => { });
            Helpers.RunUntil(() => Model.Instance.Get<List<long>>("History")?.SequenceEqual(new long[] { 7, 8 }) == true);
        }

        [Fact]
        public void RocketResponsesAndEventsReachTheModel()
        {
            using var server = StartServer();
            var locker = Helpers.Create<RocketBackToLobbyLocker>();
            EngineLoop.Tick();
            var requester = CreateRequester(server, 50);
            _answers["r1"] = Answer(1, PEventGameState.Bet, 1000, 150, "bot1");
            _answers["r2"] = Answer(1, PEventGameState.Play, 500, 0);
            // r3 replies 400 ms late with round-2 time 20000, after r4 has delivered 21000 and
            // bot4. The asserts below expect the late r3 not to replace r4's bets or bots.
            _answers["r3"] = (400, Answer(2, PEventGameState.Bet, 20000, 0, "bot3").Response);
            _answers["r4"] = Answer(2, PEventGameState.Bet, 21000, 0, "bot4");
            _answers["r5"] = Answer(2, PEventGameState.Play, 30000, 0);

            Send(requester, "r1");
            // No HTTP answer carries time 9000; only the server's WebSocket event does. Reaching
            // 9000 therefore shows that r1 led to a subscription.
            Helpers.RunUntil(() => Model.Instance.Get<MwGameState>("State")?.CurrentTime == 9000 && Model.Instance.Get<List<long>>("History") != null);
            // RTP is expected from StateName and TickTime from TickInterval.
            Assert.Equal(("rtp", 100L), (Model.Instance.Get<string>("RTP"), Model.Instance.Get<long>("TickTime")));
            Assert.Equal("bot1", Model.Instance.Get<List<PlayerBot>>("BotsLocal").Single().Token);
            Assert.True(Model.Instance.Get<bool>("BackToLobbyBlock"));
            Assert.Equal(new long[] { 150, 300 }, Model.Instance.Get<List<long>>("History"));

            Send(requester, "r2");
            Helpers.RunUntil(() => _requests.Count == 2);
            EngineLoop.Run(0.5f);
            // r2's Play response at time 500 is expected to leave the event-driven time at 9000
            // and trigger no second subscription.
            Assert.Equal(9000, Model.Instance.Get<MwGameState>("State").CurrentTime);
            Assert.Equal(1, _subscribes);

            Send(requester, "r3");
            Send(requester, "r4");
            Helpers.RunUntil(() => Model.Instance.Get<MwGameState>("State").CurrentTime == 21000);
            EngineLoop.Run(0.1f);
            // The sleep gives the delayed r3 reply time to arrive, and the engine runs afterwards
            // so any model update from it is processed.
            Thread.Sleep(600);
            EngineLoop.Run(0.2f);
            Assert.Equal("bot4", Model.Instance.Get<List<MwBet>>("PilotPlayerBets").Single().Token);
            Assert.Equal("bot4", Model.Instance.Get<List<PlayerBot>>("BotsLocal").Single().Token);

            Thread.Sleep(1600);
            Send(requester, "r5");
            Helpers.RunUntil(() => Model.Instance.Get<bool>("NeedGameSubscribe"));
            // With forceSubscribe the test expects a second WebSocket message, which raises
            // _subscribes to 2.
            requester.Request(Rocket("r5"), forceSubscribe: true).Subscribe(_ => { });
            Helpers.RunUntil(() => _subscribes == 2);
            // Reset because Model.Instance is shared with other tests.
            Model.Set("NeedGameSubscribe", false);
            UnityEngine.Object.Destroy(locker.gameObject);
        }

        /// <summary>
        /// HTTP and WebSocket endpoints both point at the same server, and its handler tells them
        /// apart by IsWebSocketRequest. orderLatency is passed as OrderLatencyMls.
        /// </summary>
        private RocketGameClientRequester CreateRequester(TestServer server, float orderLatency)
        {
            var client = new GameClient(new WebModuleHttpClient(new HttpConfig { Url = server.Url, OrderLatencyMls = orderLatency }, LogManager.GetLogger("test")),
                new WebsocketTransport(), new TcpConfig { WebSocketDebugUrl = server.Url }, new RocketResponseHandlerModule(Model.Instance, 0));
            return new RocketGameClientRequester(Model.Instance, client);
        }

        /// <summary>
        /// A fixed Trx lets the server pick the matching entry in _answers.
        /// </summary>
        private static MwRocketRequest Rocket(string trx) => new() { Trx = ByteString.CopyFromUtf8(trx) };

        /// <summary>
        /// The reply is ignored, and effects are observed through the Model.
        /// </summary>
        private static void Send(RocketGameClientRequester requester, string trx) => requester.Request(Rocket(trx)).Subscribe(_ => { });

        /// <summary>
        /// For history h &gt; 0 the module history becomes [h, 2h], so 150 gives [150, 300]. Zero
        /// leaves it empty. Each bot becomes an accepted stake. Delay is always 0, so callers
        /// needing a delay build the tuple themselves, as r3 does.
        /// </summary>
        private static (int Delay, PWebModuleResponse Response) Answer(ulong round, PEventGameState status, long time, long history, params string[] bots)
        {
            var response = new PWebModuleResponse
            {
                RocketGeneratorState = new PRocketGeneratorState { UniqueId = round, Status = (int)status, CurrentTime = time, TickInterval = 100, StateName = "rtp" },
                RocketModuleState = new PModuleRocketState { CurrentBets = new PRocketGeneratorStakes() }
            };
            response.RocketModuleState.CurrentBets.Stakes.AddRange(bots.Select(b => new PRocketGeneratorStakes.Types.Stake { Token = b, Accepted = true }));
            response.RocketModuleState.History.AddRange(history > 0 ? new[] { history, history * 2 } : Array.Empty<long>());
            return (0, response);
        }

        private TestServer StartServer() => new(async context =>
        {
            if (context.Request.IsWebSocketRequest)
            {
                var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
                var buffer = new byte[1024];
                // The loop ends when the client sends Close. Each other message gets one round-1
                // Play event at time 9000.
                while ((await socket.ReceiveAsync(buffer, default)).MessageType != WebSocketMessageType.Close)
                {
                    _subscribes++;
                    var state = new PRocketGeneratorState { UniqueId = 1, Status = (int)PEventGameState.Play, CurrentTime = 9000, TickInterval = 100, StateName = "rtp" };
                    var packet = new PTcpModule { Event = new PWebModuleEvent { RocketGeneratorState = state } };
                    await socket.SendAsync(packet.ToByteArray(), WebSocketMessageType.Binary, true, default);
                }

                return;
            }

            var request = PWebModuleRequest.Parser.ParseFrom(context.Request.InputStream);
            _requests.Add(request);
            // An unknown Trx gets an empty generator state with no delay.
            var (delay, response) = _answers.GetValueOrDefault(request.Trx, (0, new PWebModuleResponse { RocketGeneratorState = new() }));
            await Task.Delay(delay);
            // Echoing the request's Trx keeps the trx check in the first test valid. This also
            // overwrites the stored answer object.
            response.Trx = request.Trx;
            context.Response.OutputStream.Write(response.ToByteArray());
            context.Response.Close();
        });
    }
}
