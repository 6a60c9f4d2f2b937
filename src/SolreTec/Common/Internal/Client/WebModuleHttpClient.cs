/*
 * Specializes the generic protobuf HTTP client for web module requests and responses, with
 * protobuf packers, and marks an expired response through its IsExpired flag.
 */
using log4net;
using org.ElvoMex.Internal.Http;
using org.ElvoMex.Internal.Tools;
using SolreTec.Internal.Proto.StellarWeb;

namespace SolreTec.Common.Internal.Client
{
    public class WebModuleHttpClient : HttpProtoClient<PWebModuleRequest, PWebModuleResponse>
    {
        /// <summary>
        /// cancelAllOnSceneChange is only passed on to the base client and is off by default.
        /// </summary>
        public WebModuleHttpClient(HttpConfig config, ILog logger, bool cancelAllOnSceneChange = false)
            : base(config, logger, new ProtoPacketPacker<PWebModuleRequest>(), new ProtoPacketUnPacker<PWebModuleResponse>(), cancelAllOnSceneChange)
        {
        }

        protected override void SetExpiredStatus(PWebModuleResponse response)
        {
            response.IsExpired = true;
        }
    }
}
