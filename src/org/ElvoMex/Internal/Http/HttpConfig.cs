/*
 * Holds HTTP client settings: the target URL, headers, a compression flag whose size threshold
 * defaults to 1024, TimeoutMls and OrderLatencyMls values, and a debug flag.
 */
using System.Collections.Generic;

namespace org.ElvoMex.Internal.Http
{
    public class HttpConfig
    {
        public string Url { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public bool Compression { get; set; }
        public int CompressionFromSize { get; set; } = 1024;
        public float TimeoutMls { get; set; } = 5000;
        public float OrderLatencyMls { get; set; } = 150;

        public bool Debug { get; set; } = false;
    }
}
