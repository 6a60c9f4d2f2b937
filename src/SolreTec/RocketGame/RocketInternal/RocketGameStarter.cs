/*
 * On start, builds the rocket game client and sends the first rocket request. The client is built
 * from an HTTP web module client using the base URL, a websocket transport and a response handler
 * module. When NeedGameSubscribe turns true, it clears the flag and sends a request that forces a
 * subscription. When State changes, it logs the round only if the status differs from the last one
 * seen. The client is disposed when the component is destroyed.
 */
using System;
using log4net;
using org.ElvoMex.Core;
using org.ElvoMex.Internal.Http;
using org.ElvoMex.Internal.Transports;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.RocketGame._SRC.RocketInternal;
using UniRx;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.RocketGame.RocketInternal
{
    public class RocketGameStarter : Binder
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(RocketGameStarter));

        private GameClient _gameClient;
        private RocketGameClientRequester _requester;
        private PEventGameState _status;

        protected override void BindOnStart()
        {
            base.BindOnStart();
            _gameClient = new GameClient(new WebModuleHttpClient(new HttpConfig { Url = WebHelper.GetBaseUrl() }, _log),
                new WebsocketTransport(), new TcpConfig(), new RocketResponseHandlerModule(Model, 0));
            _requester = new RocketGameClientRequester(Model, _gameClient);
            AddDestroy(_gameClient.Dispose);
            AutoBind<bool>(Constants.OnChanged("NeedGameSubscribe"), OnNeedGameSubscribe);
            AutoBind<MwGameState>(Constants.OnChanged("State"), OnStateChanged);
            Request(false);
        }

        private void OnNeedGameSubscribe(bool needSubscribe)
        {
            if (needSubscribe)
            {
                // The flag is reset first because Set raises no event for an unchanged value;
                // without the reset, a later true would not trigger again.
                Model.Set("NeedGameSubscribe", false);
                Request(true);
            }
        }

        private void OnStateChanged(MwGameState state)
        {
            // _status starts at the enum default, so a first state that carries that default
            // status is not logged.
            if (state.Status != _status)
            {
                _status = state.Status;
                _log.Info($"Rocket round {state.UniqueId}: {state.Status}");
            }
        }

        private void Request(bool forceSubscribe)
        {
            _requester.Request(new MwRocketRequest(), forceSubscribe: forceSubscribe)
                .Subscribe(res => _log.Debug($"Rocket response {res.Trx.ToStringUtf8()}"), error => _log.Error("Rocket request failed", error));
        }
    }
}
