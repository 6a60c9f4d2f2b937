/*
 * Collects player bots for the current round, keyed by token, and builds a bot from a middleware
 * bet.
 */
using System.Collections.Generic;
using org.ElvoMex.Core.Games.Common;
using SolreTec.Common.Internal.Middleware;

namespace SolreTec.RocketGame._SRC.RocketInternal
{
    public class RocketBetInfoRoundList
    {
        private readonly List<PlayerBot> _bots = new();
        private ulong _roundId;

        public List<PlayerBot> UpdateList(ulong roundId, List<PlayerBot> bots)
        {
            // A new round id drops all stored bots, so the list never mixes rounds.
            if (roundId != _roundId)
            {
                _roundId = roundId;
                _bots.Clear();
            }

            foreach (var bot in bots)
            {
                // A known token is replaced in place and keeps its position; new tokens are
                // appended.
                var index = _bots.FindIndex(b => b.Token == bot.Token);
                if (index >= 0)
                {
                    _bots[index] = bot;
                }
                else
                {
                    _bots.Add(bot);
                }
            }

            // Returns a copy, so changes made by callers don't reach the stored list.
            return new List<PlayerBot>(_bots);
        }
    }

    public static class RocketUtils
    {
        public static PlayerBot CreatePlayerBot(MwBet bet)
        {
            return new PlayerBot { Token = bet.Token, Bet = bet.Bet, Win = bet.Win };
        }
    }
}
