using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core.FiniteStateMachine;
using SolreTec.Piggy.Models;
using SolreTec.Piggy.Tools;
using SolreTec.Piggy.Tools.Anims;
using SolreTec.Piggy.Views.PiggyBank;
using SolreTec.RocketGame.Skin;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalmeNo.Internal.Proto.Stellar;
using Model = org.ElvoMex.Core.Settings.Model;

namespace Tests
{
    public class PiggyTests
    {
        [Fact]
        public void PiggyTakesHitsHealsBreaksAndResets()
        {
            var piggy = Helpers.Create<PiggyBankView>();
            var puffsParent = Helpers.Get<RectTransform>(piggy, "_puffParticlesParent");
            var animator = Helpers.Get<AxUnityAnimator>(piggy, "_piggyAnimator");
            var holes = Helpers.Get<PiggyHoleView[]>(Helpers.Get<PiggyHolesListView>(piggy, "_crackHoles"), "_crackHoles");
            int ActivePuffs() => Enumerable.Range(0, puffsParent.childCount).Count(i => puffsParent.GetChild(i).gameObject.activeSelf);
            EngineLoop.Run(0.2f);
            Assert.Equal(0, ActivePuffs());

            Model.Set("PiggyModelGameState", PEventGameState.Bet);
            Model.Instance.EventManager.Invoke("PiggyHit", new Vector3(5f, 5f), true);
            Assert.Equal(0f, piggy.CracksProgress);

            Model.Set("PiggyModelGameState", PEventGameState.Play);
            Model.Instance.EventManager.Invoke("PiggyHit", new Vector3(5f, 5f), false);
            EngineLoop.Tick();
            Assert.Equal(0.02f, piggy.CracksProgress, 4);
            Assert.Contains(animator.CurrentAnimationHash, new[] { "hit_1", "hit_2", "hit_3" }.Select(Animator.StringToHash));
            Assert.Equal(1, ActivePuffs());
            Assert.DoesNotContain(holes, h => h.IsShowing);

            Model.Instance.EventManager.Invoke("PiggyHit", new Vector3(5f, 5f), true);
            Assert.Equal(0.04f, piggy.CracksProgress, 4);
            Assert.Equal(3, ActivePuffs());
            Assert.Single(holes, h => h.IsShowing);

            EngineLoop.Run(3.6f);
            Assert.Equal(0f, piggy.CracksProgress);
            Assert.Equal(0, ActivePuffs());

            var hideScores = 0;
            System.Action onHide = () => hideScores++;
            Model.Instance.EventManager.Bind("HideAllScores", onHide);
            Model.Instance.EventManager.Invoke("OnShowPiggyBreak");
            EngineLoop.Run(1.5f);
            Assert.True(piggy.CracksProgress > 0.5f);
            Assert.Equal(Animator.StringToHash("blow_up"), animator.CurrentAnimationHash);
            EngineLoop.Run(0.5f);
            Model.Instance.EventManager.UnBind("HideAllScores", onHide);
            Assert.Equal(1, hideScores);
            Assert.False(Helpers.Get<Image>(piggy, "_mainPiggyImage").gameObject.activeSelf);
            Assert.True(Helpers.Get<Image>(piggy, "_brokenPiggyImage").gameObject.activeSelf);
            Assert.All(Helpers.Get<ParticleSystem[]>(piggy, "_piggyBlowParticles"), p => Assert.True(p.isPlaying));
            Assert.Equal(6, ActivePuffs());

            Model.Instance.EventManager.Invoke("OnResetPiggyState");
            EngineLoop.Run(4f);
            Assert.True(Helpers.Get<Image>(piggy, "_mainPiggyImage").gameObject.activeSelf);
            Assert.False(Helpers.Get<Image>(piggy, "_brokenPiggyImage").gameObject.activeSelf);
            Assert.All(Helpers.Get<ParticleSystem[]>(piggy, "_piggyBlowParticles"), p => Assert.False(p.gameObject.activeSelf));
            Assert.Equal(Animator.StringToHash("idle"), animator.CurrentAnimationHash);
        }

        [Fact]
        public void CrackHolesPreferHiddenOnesAndHideAfterShow()
        {
            var list = Helpers.Create<PiggyHolesListView>();
            var holes = Helpers.Get<PiggyHoleView[]>(list, "_crackHoles");
            holes[1].transform.position = new Vector3(7f, 8f);
            EngineLoop.Tick();

            var first = list.ShowCrackHole();
            var second = list.ShowCrackHole();
            Assert.NotEqual(first, second);
            Assert.Contains(new Vector3(7f, 8f), new[] { first, second });
            Assert.All(holes, h => Assert.True(h.IsShowing));
            list.ShowCrackHole();
            Assert.All(holes, h => Assert.True(h.IsShowing));

            EngineLoop.Run(1.5f);
            Assert.All(holes, h => Assert.False(h.IsShowing));
            Assert.All(holes, h => Assert.Equal(0f, Helpers.Get<Image>(h, "_holeImage").color.a));
        }

        [Fact]
        public void ResultTextCountsUpFliesParticlesAndSetsStates()
        {
            var fsm = new FSM("idle").AddTransition("idle", "OnPiggyBankAnimationStateChanged", "watching");
            Model.Set("playerfsms", new List<FSM> { fsm });
            var view = Helpers.Create<PiggyResultTextView>();
            EngineLoop.Tick();
            Assert.Equal(EPiggyBankAnimationState.Idle, Model.Instance.Get<EPiggyBankAnimationState>("PiggyBankAnimationState"));

            int FlyingParticles() => Enumerable.Range(0, view.transform.childCount).Count(i => view.transform.GetChild(i).gameObject.name == "Transform");
            var idleChildren = FlyingParticles();
            Model.Set("GameReward", 12345L);
            Model.Instance.EventManager.Invoke("OnShowPiggyBreak");
            Assert.Equal(EPiggyBankAnimationState.InBreakProccess, Model.Instance.Get<EPiggyBankAnimationState>("PiggyBankAnimationState"));
            Assert.Equal("watching", fsm.State);

            EngineLoop.Run(2f);
            Assert.InRange(FlyingParticles() - idleChildren, 4, 10);
            EngineLoop.Run(0.6f);
            var text = Helpers.Get<TMP_Text>(view, "_textView");
            Assert.Equal("+123.45", text.text);
            EngineLoop.Run(1.5f);
            Assert.Equal(idleChildren, FlyingParticles());
            Assert.Equal(EPiggyBankAnimationState.Broken, Model.Instance.Get<EPiggyBankAnimationState>("PiggyBankAnimationState"));

            Model.Instance.EventManager.Invoke("OnResetPiggyState");
            Assert.Equal(EPiggyBankAnimationState.Idle, Model.Instance.Get<EPiggyBankAnimationState>("PiggyBankAnimationState"));
            Model.Set("playerfsms", null);
        }

        [Fact]
        public void RocketSkinAppliesIndicesDefaultsAndHidesOptional()
        {
            var skins = new Sprite[2][] { new[] { new Sprite(), new Sprite() }, new[] { new Sprite(), new Sprite() } };
            var data = new RocketComponentsData();
            Helpers.SetField(data, "_components", new[]
            {
                new RocketElementSprites { Type = ComponentType.Body, Sprites = skins[0] },
                new RocketElementSprites { Type = ComponentType.Wings, Sprites = skins[1] }
            });
            var images = new[] { new[] { new GameObject().AddComponent<Image>(), new GameObject().AddComponent<Image>() }, new[] { new GameObject().AddComponent<Image>() } };
            var builder = Helpers.Create<RocketSkinBuilder>(("_skinComponentsData", data),
                ("_requiredElements", new List<ComponentType> { ComponentType.Body }),
                ("_rocketElements", new List<RocketElements>
                {
                    new() { Type = ComponentType.Body, Images = images[0] },
                    new() { Type = ComponentType.Wings, Images = images[1] }
                }));
            builder.Initialize();

            builder.UpdateSkin(new[] { 1, 1 });
            Assert.All(images[0], i => Assert.Same(skins[0][1], i.sprite));
            Assert.Same(skins[1][1], images[1][0].sprite);

            builder.UpdateSkin(new[] { -1, -1 });
            Assert.All(images[0], i => Assert.Same(skins[0][0], i.sprite));
            Assert.False(images[1][0].enabled);
            Assert.Null(images[1][0].sprite);

            builder.UpdateSkin(null);
            Assert.Same(skins[1][0], images[1][0].sprite);
            Assert.True(images[1][0].enabled);

            builder.UpdateSkin(new[] { 1 });
            Assert.All(images[0], i => Assert.Same(skins[0][1], i.sprite));
            Assert.Same(skins[1][0], images[1][0].sprite);
        }
    }
}
