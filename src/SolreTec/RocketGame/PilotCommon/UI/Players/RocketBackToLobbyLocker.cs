/*
 * Sets the model's BackToLobbyBlock flag from the player's current bets. The flag is true while
 * any bet in PilotPlayerBets has Accept status, and false when the list is null, empty or has no
 * accepted bet. It is recomputed on every change of PilotPlayerBets.
 */
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using SolreTec.Common.Internal.Middleware;

namespace SolreTec.RocketGame.PilotCommon.UI.Players
{
    public class RocketBackToLobbyLocker : Binder
    {
        protected override void BindOnStart()
        {
            base.BindOnStart();
            AutoBind(Constants.OnChanged("PilotPlayerBets"), OnPilotBetsChanged);
        }

        private void OnPilotBetsChanged()
        {
            var playerBets = Model.Get<List<MwBet>>("PilotPlayerBets");
            if (playerBets is not { Count: > 0 })
            {
                Model.Set("BackToLobbyBlock", false);
                return;
            }
            
            if (playerBets.Any(x => x.Status == MwBetStatus.Accept))
            {
                Model.Set("BackToLobbyBlock", true);
                return;
            }
            
            Model.Set("BackToLobbyBlock", false);
        }
    }
}
