/*
 * Sends game requests over HTTP and takes pushed game events from a transport, turning both into
 * MwResponse objects that run through one chain of handler modules. RequestWithSubscribe records
 * the request's module in _subscribedModules, starts or renews the event subscription when needed,
 * then posts a PWebModuleRequest to /api and maps each reply. The transport is initialized on
 * first need, with OnConnected and OnReceive as its callbacks. OnConnected resends a subscribe
 * packet for every recorded module, so that set is the state linking both paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using log4net;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Internal.Proto.StellarWeb;
using UniRx;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Common.Internal.Client
{
    public class GameClient : IGameClient, IDisposable
    {
        private const string API_PATH = "/api";

        private readonly WebModuleHttpClient _httpClient;
        private readonly ATcpTransport _transport;
        private readonly TcpConfig _tcpConfig;
        private readonly List<AResponseHandlerModule> _modules;
        private readonly HashSet<PModule> _subscribedModules = new();
        private readonly ILog _log = LogManager.GetLogger(typeof(GameClient));

        public GameClient(WebModuleHttpClient httpClient, ATcpTransport transport, TcpConfig tcpConfig, params AResponseHandlerModule[] modules)
        {
            _httpClient = httpClient;
            _transport = transport;
            _tcpConfig = tcpConfig;
            // Handlers run in ascending Order; OrderBy is stable, so modules with equal Order keep
            // the order they were passed in.
            _modules = modules.OrderBy(m => m.Order).ToList();
        }

        public IObservable<MwResponse> RequestWithSubscribe(MwRequest request, ByteString trx, PModule? module, bool forceSubscribe)
        {
            // Add runs before forceSubscribe is tested, so the module is recorded either way;
            // Subscribe runs only for a newly seen module or when forced, e.g. a second call for
            // the same module with forceSubscribe false sends nothing.
            if (module.HasValue && (_subscribedModules.Add(module.Value) || forceSubscribe))
            {
                Subscribe(module.Value);
            }

            // Token is empty when the request carries no RequestRocket; Game is the module's enum
            // name.
            var webRequest = new PWebModuleRequest
            {
                Trx = trx.ToStringUtf8(),
                Token = request.RequestRocket?.Token.ToStringUtf8() ?? "",
                Game = request.Module.ToString()
            };
            return _httpClient.Request(webRequest, API_PATH).Select(response => Handle(ToMwResponse(response)));
        }

        private void Subscribe(PModule module)
        {
            // A null Config is taken as not yet initialized: this module is not sent here, but it
            // is already in the set, so OnConnected sends it with the rest.
            if (_transport.Config == null)
            {
                _transport.Init(_tcpConfig, OnConnected, () => _log.Info("Game events disconnected"), OnReceive);
            }
            else if (_transport.IsConnected())
            {
                SendSubscribe(module);
            }
            else
            {
                // While disconnected, Reconnect is asked for; OnConnected then resubscribes every
                // recorded module, this one included.
                _transport.Reconnect();
            }
        }

        private void OnConnected()
        {
            foreach (var module in _subscribedModules)
            {
                SendSubscribe(module);
            }
        }

        private void SendSubscribe(PModule module)
        {
            _log.Info($"Subscribe to {module} events");
            var packet = new PTcpModule { Module = module.ToString(), Subscribe = new PWebEventSubscribe { Subscribe = true, Game = module.ToString() } };
            _transport.Send(new ArraySegment<byte>(packet.ToByteArray()));
        }

        private void OnReceive(ArraySegment<byte> data)
        {
            var packet = PTcpModule.Parser.ParseFrom(data.Array, data.Offset, data.Count);
            // Only packets carrying an Event are handled, and others are dropped; an event has no
            // transaction or history, so Trx is empty and history is null.
            if (packet.Event != null)
            {
                Handle(new MwResponse
                {
                    Trx = ByteString.Empty,
                    ResponseRocket = ToRocketResponse(packet.Event.RocketGeneratorState, packet.Event.RocketGeneratorStakes, null)
                });
            }
        }

        private MwResponse Handle(MwResponse response)
        {
            // Every module sees the same response instance, and that instance is also what the
            // caller gets back.
            _modules.ForEach(m => m.ResponseHandle(response));
            return response;
        }

        private static MwResponse ToMwResponse(PWebModuleResponse response)
        {
            // A missing RocketModuleState leaves both CurrentBets and History null.
            return new MwResponse
            {
                Trx = ByteString.CopyFromUtf8(response.Trx),
                IsExpired = response.IsExpired,
                ResponseRocket = ToRocketResponse(response.RocketGeneratorState, response.RocketModuleState?.CurrentBets, response.RocketModuleState?.History)
            };
        }

        private static MwRocketResponse ToRocketResponse(PRocketGeneratorState state, PRocketGeneratorStakes stakes, IEnumerable<long> history)
        {
            // Null only when all three inputs are null; otherwise each missing part stays null,
            // e.g. stakes without a state give CurrentBets but a null GameState. A stake that is
            // not accepted maps to None.
            if (state == null && stakes == null && history == null)
            {
                return null;
            }

            return new MwRocketResponse
            {
                GameState = state == null ? null : new MwGameState
                {
                    UniqueId = state.UniqueId,
                    Status = (PEventGameState)state.Status,
                    CurrentTime = state.CurrentTime,
                    TickInterval = state.TickInterval,
                    StateName = state.StateName
                },
                CurrentBets = stakes?.Stakes.Select(s => new MwBet
                {
                    Token = s.Token,
                    Bet = s.Bet,
                    Win = s.Win,
                    Status = s.Accepted ? MwBetStatus.Accept : MwBetStatus.None
                }).ToArray(),
                History = history?.ToArray()
            };
        }

        public void Dispose()
        {
            _httpClient.Dispose();
            _transport.Dispose();
        }
    }
}
