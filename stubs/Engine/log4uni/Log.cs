// Stand-in for the log4uni logging facade: hands each call on to log4net.
using log4net;

namespace log4uni
{
    public static class Log
    {
        private static readonly ILog _log = LogManager.GetLogger("Unity");

        public static void Info(object message) => _log.Info(message);
    }
}
