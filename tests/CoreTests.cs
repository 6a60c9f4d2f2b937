using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Internal.Transports;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Piggy.Views.PiggyBank;
using SolreTec.Plinko;
using SolreTec.RocketGame._SRC.PilotCommon.Components;
using SolreTec.RocketGame.AutoSettings;
using SolreTec.RocketGame.PilotCommon.UI.Players;
using UnityEngine;
using Xunit;
using Model = org.ElvoMex.Core.Settings.Model;

namespace Tests
{
    public class CoreTests
    {
        [Fact]
        public void PathChainStepsByFramesAndStops()
        {
            var owner = Helpers.Create<MonoBehaviourPathEx>();
            var values = new List<float>();
            var done = 0;
            owner.Path.Wait(0.5f).EasingLinear(1f, 0f, 10f, values.Add).Action(() => done++);

            // 0.45 s stays inside the 0.5 s wait, so the easing has not reported anything yet.
            EngineLoop.Run(0.45f);
            Assert.Empty(values);
            EngineLoop.Run(1.2f);
            // The 1.2 s run, about 72 ticks at 1/60 s, finishes the wait and the easing. Values
            // must never decrease, and the last one must be exactly 10.
            Assert.True(values.Count > 30);
            Assert.Equal(values, values.OrderBy(v => v));
            Assert.Equal(10f, values[^1]);
            Assert.Equal(1, done);
            Assert.False(owner.Path.IsPlaying);

            var stopped = 0;
            owner.Path.Wait(1f).Action(() => done++).Stop(() => stopped++);
            EngineLoop.Run(0.5f);
            // Stopping during the wait drops the queued Action, which is why done stays 1, and
            // runs the Stop callback once.
            owner.Path.StopPath();
            EngineLoop.Run(1f);
            Assert.Equal(1, done);
            Assert.Equal(1, stopped);
        }

        [Fact]
        public void TimersFireOnceAndInLoop()
        {
            var owner = Helpers.Create<MonoBehaviourPathEx>();
            var once = 0;
            var loop = 0;
            owner.AddOne(() => once++, 0.5f);
            owner.AddLoop(() => loop++, 0.25f);

            // About 24 ticks (0.4 s): the 0.25 s loop has fired once and the 0.5 s timer not yet.
            EngineLoop.Run(0.4f);
            Assert.Equal(0, once);
            Assert.Equal(1, loop);
            // At 2.0 s in total, the loop has fired 2.0 / 0.25 = 8 times and the one-shot exactly
            // once.
            EngineLoop.Run(1.6f);
            Assert.Equal(1, once);
            Assert.Equal(8, loop);
        }

        [Fact]
        public void BinderUnbindsOnDestroy()
        {
            var locker = Helpers.Create<RocketBackToLobbyLocker>();
            // This Tick sends Start before the model is first set.
            EngineLoop.Tick();
            Model.Set("PilotPlayerBets", new List<MwBet> { new() { Status = MwBetStatus.Accept } });
            Assert.True(Model.Instance.Get<bool>("BackToLobbyBlock"));

            Object.Destroy(locker.gameObject);
            Model.Set("PilotPlayerBets", new List<MwBet>());
            // The block stays set after the empty list, because the destroyed locker no longer
            // reacts to the model.
            Assert.True(Model.Instance.Get<bool>("BackToLobbyBlock"));
        }

        [Fact]
        public void LockerBlocksOnlyWithAcceptedBet()
        {
            var locker = Helpers.Create<RocketBackToLobbyLocker>();
            EngineLoop.Tick();
            // One accepted bet among others is enough to block. A list with only non-accepted bets
            // clears the block, and so does an empty list.
            Model.Set("PilotPlayerBets", new List<MwBet> { new(), new() { Status = MwBetStatus.Accept } });
            Assert.True(Model.Instance.Get<bool>("BackToLobbyBlock"));
            Model.Set("PilotPlayerBets", new List<MwBet> { new() });
            Assert.False(Model.Instance.Get<bool>("BackToLobbyBlock"));
            Model.Set("PilotPlayerBets", new List<MwBet> { new() { Status = MwBetStatus.Accept } });
            Model.Set("PilotPlayerBets", new List<MwBet>());
            Assert.False(Model.Instance.Get<bool>("BackToLobbyBlock"));
            Object.Destroy(locker.gameObject);
        }

        [Fact]
        public void ObjectPosMoverMovesThereAndBack()
        {
            // The event name matches Constants.OnChanged("DoorOpen").
            var mover = Helpers.Create<ObjectPosMover>(("_eventName", "OnDoorOpenChanged"),
                ("_startPosition", new Vector3(0f, 0f)), ("_finishPosition", new Vector3(10f, 20f)), ("_animationDuration", 1f));
            EngineLoop.Tick();

            Model.Set("DoorOpen", true);
            EngineLoop.Run(0.5f);
            // Half of the 1 s duration puts x near 5. The range allows for tick rounding.
            Assert.InRange(mover.transform.localPosition.x, 4f, 6f);
            EngineLoop.Run(0.6f);
            Assert.Equal(new Vector3(10f, 20f), mover.transform.localPosition);

            Model.Set("DoorOpen", false);
            // 1.1 s is longer than the 1 s duration, so the mover is back at the start position.
            EngineLoop.Run(1.1f);
            Assert.Equal(Vector3.zero, mover.transform.localPosition);
        }

        [Fact]
        public void AutoPlayStopsByEachRule()
        {
            // Reaching DurationRounds stops autoplay; one round short does not.
            Assert.True(new AutoPlayData { DurationRounds = 2 }.AddRound(2));
            Assert.False(new AutoPlayData { DurationRounds = 2 }.AddRound(1));

            var decrease = new AutoPlayData { DurationRounds = 10, StopIfDecrease = 100 };
            // Bet 80, then win 30, gives a net of -50. The next bet of 60 makes it -110, past the
            // 100 limit.
            Assert.False(decrease.AddBet(80));
            Assert.False(decrease.AddWin(30));
            Assert.True(decrease.AddBet(60));

            var increase = new AutoPlayData { DurationRounds = 10, StopIfIncrease = 100 };
            // Bet 50, then win 150, gives a net of +100. Reaching the limit exactly stops
            // autoplay.
            Assert.False(increase.AddBet(50));
            Assert.True(increase.AddWin(150));

            var single = new AutoPlayData { DurationRounds = 10, StopIfSingleWin = 500 };
            // Single wins are not summed: 499 + 100 would pass 500, yet only a single win of 500
            // stops autoplay.
            Assert.False(single.AddWin(499));
            Assert.False(single.AddWin(100));
            Assert.True(single.AddWin(500));
        }

        [Fact]
        public void TransformCopierFollowsWithClampedScale()
        {
            var target = new GameObject("target").transform;
            var copier = Helpers.Create<TransformCopier>(("_target", target), ("_maxScale", new Vector3(1f, 1f, 1f)));
            target.position = new Vector3(3f, 4f, 5f);
            target.localScale = new Vector3(0.5f, 2f, 1f);

            EngineLoop.Tick();
            Assert.Equal(new Vector3(3f, 4f, 5f), copier.transform.position);
            // Scale is clamped per axis: y goes from 2 to 1, while x at 0.5 is below the 1 limit
            // and is kept.
            Assert.Equal(new Vector3(0.5f, 1f, 1f), copier.transform.localScale);
        }

        [Fact]
        public void WinResultAnchorPutsItsTransformInModel()
        {
            var anchor = Helpers.Create<WinResultAnchor>();
            EngineLoop.Tick();
            // Assert.Same checks reference identity, not an equal value.
            Assert.Same(anchor.transform, Model.Instance.Get<Transform>("WinResultAnchor"));
        }

        /// <summary>
        /// https becomes wss and the default 443 port is dropped. Any path is replaced by /ws, a
        /// trailing slash is trimmed, and a host without a scheme is treated as http.
        /// </summary>
        [Theory]
        [InlineData("http://games.test/lobby", "ws://games.test/ws", "http://games.test")]
        [InlineData("https://games.test:443/x", "wss://games.test/ws", "https://games.test")]
        [InlineData("http://127.0.0.1:5005/", "ws://127.0.0.1:5005/ws", "http://127.0.0.1:5005")]
        [InlineData("games.test:8081", "ws://games.test:8081/ws", "http://games.test:8081")]
        public void WebHelperBuildsUrls(string url, string webSocketUrl, string baseUrl)
        {
            Assert.Equal(webSocketUrl, WebHelper.GetWebSocketUrl("/ws", url));
            Assert.Equal(baseUrl, WebHelper.GetBaseUrl(url));
        }
    }
}
