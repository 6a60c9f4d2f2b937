/*
 * Tracks running totals for an auto-play session and decides when it should stop. Each Add method
 * updates one counter and returns IsComplete, so the caller learns after every update whether a
 * limit has been reached.
 */
using System;

namespace SolreTec.RocketGame.AutoSettings
{
	[Serializable]
    public class AutoPlayData
    {
        private long _sumBet;
        private long _sumWin;
        private long _maxWin;
        private int _rounds;
        
        public int DurationRounds { get; set; }
        public long StopIfDecrease { get; set; }
        public long StopIfIncrease { get; set; }
        public long StopIfSingleWin { get; set; }
        public int AutoGrabRate { get; set; }
        
        public bool AutoGrabEnabled => AutoGrabRate > 100;
        
        public int Rounds => _rounds;

        public bool AddRound(int rounds)
        {
            _rounds += rounds;
            return IsComplete();
        }

        public bool AddBet(long bet)
        {
            _sumBet += bet;
            return IsComplete();
        }

        public bool AddWin(long win)
        {
            _sumWin += win;
            if (win > _maxWin)
            {
                _maxWin = win;
            }
            return IsComplete();
        }
        
        public bool IsComplete()
        {
            // The round count is checked first. A DurationRounds of zero or less makes every check
            // report complete.
            if (_rounds >= DurationRounds)
            {
                return true;
            }
            
            // A zero limit turns this check off. A loss stops play once bets exceed wins by at
            // least the limit: with bets 500, wins 200 and a limit of 300, 300 >= 300, so play is
            // complete.
            if (StopIfDecrease != 0L)
            {
                if (_sumBet > _sumWin && _sumBet - _sumWin >= StopIfDecrease)
                {
                    return true;
                }
            }

            if (StopIfIncrease != 0L)
            {
                if (_sumWin > _sumBet && _sumWin - _sumBet >= StopIfIncrease)
                {
                    return true;
                }
            }
            
            // Uses the largest single win seen so far, not the net total.
            if (StopIfSingleWin != 0L)
            {
                if (_maxWin >= StopIfSingleWin)
                {
                    return true;
                }
            }
            
            return false;
        }
    }
}
