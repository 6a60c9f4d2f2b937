/*
 * Logs each delivered response, with its order number and an expired marker, only when debug is on
 * in the config.
 */
namespace org.ElvoMex.Internal.Http
{
    public abstract partial class HttpProtoClient<RQ, RS>
    {
        private void LogResponseDelivered(RS response, bool isExpired, long order)
        {
            if (_config.Debug)
            {
                _logger.Debug($"Response #{order} delivered{(isExpired ? " (expired)" : "")}: {response}");
            }
        }
    }
}
