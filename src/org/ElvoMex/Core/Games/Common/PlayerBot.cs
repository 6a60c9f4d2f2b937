/*
 * Plain record of a token with an unsigned bet and a signed win.
 */
namespace org.ElvoMex.Core.Games.Common
{
    public class PlayerBot
    {
        public string Token { get; set; }
        public ulong Bet { get; set; }
        public long Win { get; set; }
    }
}
