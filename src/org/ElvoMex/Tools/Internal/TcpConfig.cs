/*
 * Transport settings: a websocket debug URL, a websocket path defaulting to /ws, and an int
 * InsertLenghtToPacket.
 */
namespace org.ElvoMex.Tools.Internal
{
    public class TcpConfig
    {
        public string WebSocketDebugUrl { get; set; }
        public string WebSocketPath { get; set; } = "/ws";
        public int InsertLenghtToPacket { get; set; }
    }
}
