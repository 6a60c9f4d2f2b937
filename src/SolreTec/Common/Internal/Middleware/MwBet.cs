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
    }
}
