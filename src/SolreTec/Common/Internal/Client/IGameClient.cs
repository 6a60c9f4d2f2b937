/*
 * Defines what a game client must offer: send a middleware request and observe its responses. Two
 * abstract bases share the model. One also holds a client and is for classes that build requests.
 * The other is for modules that handle responses and carries a sort order and a logger.
 */
using System;
using Google.Protobuf;
using log4net;
using org.ElvoMex.Core.Model;
using SolreTec.Common.Internal.Middleware;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Common.Internal.Client
{
    public interface IGameClient
    {
        IObservable<MwResponse> RequestWithSubscribe(MwRequest request, ByteString trx, PModule? module, bool forceSubscribe);
    }

    public abstract class AGameClientRequester
    {
        protected DynamicModel Model { get; }
        protected IGameClient Client { get; }

        protected AGameClientRequester(DynamicModel model, IGameClient client)
        {
            Model = model;
            Client = client;
        }
    }

    public abstract class AResponseHandlerModule
    {
        protected DynamicModel Model { get; }
        protected ILog Log { get; }
        public int Order { get; }

        protected AResponseHandlerModule(DynamicModel model, int order)
        {
            Model = model;
            Order = order;
            // GetType returns the concrete subclass, so each module logs under its own type name.
            Log = LogManager.GetLogger(GetType());
        }

        public abstract void ResponseHandle(MwResponse res);
    }
}
