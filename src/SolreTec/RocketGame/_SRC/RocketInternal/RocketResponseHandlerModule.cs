/*
 * Applies rocket game responses to the model, handling game state, current bets and round history
 * only when each is present. An incoming state replaces the stored one only if its CurrentTime is
 * not older. The handler also watches for a game stuck outside the Bet, Win and Lose statuses. A
 * response with a transaction in any other status sets NeedGameSubscribe and restarts the timer if
 * it arrives more than 1.5 seconds after the last Bet, Win or Lose status or the last response
 * without a transaction.
 */
using System;
using System.Linq;
using Google.Protobuf;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using org.ElvoMex.Core.Games.Common;
using org.ElvoMex.Core.Model;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.RocketGame._SRC.RocketInternal
{
    public class RocketResponseHandlerModule : AResponseHandlerModule
    {
        private RocketBetInfoRoundList _betInfoRoundListLocal = new RocketBetInfoRoundList();

        private int _stateWithErrorSame;

        private DateTime _subscribeCheckTimer;
        
        public RocketResponseHandlerModule(DynamicModel model, int order) : base(model, order)
        {
            _subscribeCheckTimer = DateTime.Now;
        }

        public override void ResponseHandle(MwResponse res)
        {
            if (res.ResponseRocket != null)
            {
                HandleState(res.ResponseRocket.GameState, res.Trx == null || res.Trx.IsEmpty);
                HandleCurrentBets(res.ResponseRocket.CurrentBets, res.ResponseRocket.GameState, res.IsExpired);
                HandleHistory(res.ResponseRocket.History);
            }
        }

        private void HandleState(MwGameState state, bool isNoTrxResponse)
        {
            if (state == null)
            {
                return;
            }

            // When the model has no stored state, the incoming state comes back as the default and
            // wins the time comparison as an equal.
            var oldState = Model?.Get<MwGameState>("State", state);
     
            // Ties go to the incoming state: with a stored time of 100, an incoming 100 is kept
            // and an incoming 99 leaves the stored state.
            MwGameState newState = oldState == null || state.CurrentTime >= oldState.CurrentTime ? state : oldState;
            // A TickInterval of zero or less leaves the previous TickTime in place.
            if (newState.TickInterval > 0)
            {
                Model?.Set("TickTime", newState.TickInterval);
            }

            switch (newState.Status)
            {
                case PEventGameState.Bet:
                case PEventGameState.Win:
                case PEventGameState.Lose:
                    _subscribeCheckTimer = DateTime.Now;
                    break;
            }
            
            if (!isNoTrxResponse)
            {
                switch (newState.Status)
                {
                    case PEventGameState.Bet:
                    case PEventGameState.Win:
                    case PEventGameState.Lose:
                        _subscribeCheckTimer = DateTime.Now;
                        break;
                    default:
                        if (DateTime.Now.Subtract(_subscribeCheckTimer).TotalSeconds > 1.5d)
                        {
                            Model?.Set("NeedGameSubscribe", true);
                            _subscribeCheckTimer = DateTime.Now;
                            Log.Debug("Set NeedGameSubscribe true");
                        }
                        break;
                }
            }
            else
            {
                _subscribeCheckTimer = DateTime.Now;
            }
     
            // The winning state is written back even when it is the older stored one.
            Model?.Set("RTP", newState.StateName);
            Model?.Set("State", newState);
        }

        private void HandleCurrentBets(MwBet[] bets, MwGameState state, bool isExpired)
        {
            if (bets == null)
            {
                return;
            }

            if (state == null)
            {
                // Bets can arrive without a state, and then the stored state supplies the round
                // UniqueId passed to the local bet list.
                state = Model.Get<MwGameState>("State");
            }

            if (state == null)
            {
                return;
            }

            // An expired response only logs, so BotsLocal and PilotPlayerBets keep their previous
            // values.
            if (!isExpired)
            {
                Model.Set("BotsLocal",
                    _betInfoRoundListLocal.UpdateList(state.UniqueId,
                        bets.Select(b => RocketUtils.CreatePlayerBot(b)).ToList()));
                Model.Set("PilotPlayerBets", bets.ToList());
            }
            else
            {
                Log.Warn($"Current bets is not updated (expired request) = {bets}");
            }
        }
        
        private void HandleHistory(long[] history)
        {
            // An empty history array is ignored, so this method never clears the stored History.
            if (history != null && history.Length > 0)
            {
                Model.Set("History", history.ToList());
            }
        }
    }
}
