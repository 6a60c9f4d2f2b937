/*
 * Plain data classes for the middleware layer. A request names a module and carries rocket
 * transaction and token bytes. A response carries the transaction, an expiry flag and rocket data:
 * the game state, the current bets and the history.
 */
using Google.Protobuf;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Common.Internal.Middleware
{
    public class MwRequest
    {
        public PModule Module { get; set; }
        public MwRocketRequest RequestRocket { get; set; }
    }

    public class MwRocketRequest
    {
        /// <summary>
        /// Both byte fields start as empty rather than null, so a new request never holds null
        /// here.
        /// </summary>
        public ByteString Trx { get; set; } = ByteString.Empty;
        public ByteString Token { get; set; } = ByteString.Empty;
    }

    public class MwResponse
    {
        public ByteString Trx { get; set; }
        public bool IsExpired { get; set; }
        public MwRocketResponse ResponseRocket { get; set; }
    }

    public class MwRocketResponse
    {
        public MwGameState GameState { get; set; }
        public MwBet[] CurrentBets { get; set; }
        public long[] History { get; set; }
    }

    public class MwGameState
    {
        public ulong UniqueId { get; set; }
        public PEventGameState Status { get; set; }
        public long CurrentTime { get; set; }
        public long TickInterval { get; set; }
        public string StateName { get; set; }
    }
}
