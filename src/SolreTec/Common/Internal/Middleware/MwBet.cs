/*
 * Holds one player's bet in the middleware model: its status, token, staked amount and signed win.
 */
namespace SolreTec.Common.Internal.Middleware
{
    public enum MwBetStatus
    {
        None,
        Accept
    }

    public class MwBet
    {
        public MwBetStatus Status { get; set; }
        public string Token { get; set; }
        public ulong Bet { get; set; }
        public long Win { get; set; }
    }
}
