using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Anims.AnimCore;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Plinko.Views.TopWins;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Model = org.ElvoMex.Core.Settings.Model;
using Object = UnityEngine.Object;

namespace Tests
{
    public class PlinkoTests
    {
        [Fact]
        public void TopWinsKeepFiveLargestAndSaveOncePer30Seconds()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            Application.persistentDataPath = folder;
            var controller = Helpers.Create<TopWinDataController>();
            EngineLoop.Tick();
            var refreshed = 0;
            Action onRefresh = () => refreshed++;
            Model.Instance.EventManager.Bind(Constants.OnChanged("TopWins"), onRefresh);

            foreach (var win in new long[] { 300, 100, 500, 200, 400, 600, 50 })
            {
                Model.Instance.EventManager.Invoke("OnNewWinData", win);
            }

            Model.Instance.EventManager.UnBind(Constants.OnChanged("TopWins"), onRefresh);
            Assert.Equal(new long[] { 600, 500, 400, 300, 200 }, Model.Instance.Get<List<MwPlinkoTopWinData>>("TopWins").Select(w => w.Value));
            Assert.Equal(6, refreshed);
            var saved = DataSaver.Load<List<MwPlinkoTopWinData>>(Path.Combine(folder, "top_wins_plinko.cache"));
            Assert.Equal(new long[] { 300 }, saved.Select(w => w.Value));

            Object.Destroy(controller.gameObject);
            Helpers.Create<TopWinDataController>();
            EngineLoop.Tick();
            Assert.Equal(saved[0].Guid, Model.Instance.Get<List<MwPlinkoTopWinData>>("TopWins").Single().Guid);
        }

        [Fact]
        public void TopWinPlatesShowWinsWithOptionsTextsAndGlow()
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var wins = new List<MwPlinkoTopWinData>
            {
                new() { Guid = Guid.NewGuid(), Value = 12345, CreatedAt = now - 2 * 86400 - 60 },
                new() { Guid = Guid.NewGuid(), Value = 2000, CreatedAt = now - 3 * 3600 - 60 },
                new() { Guid = Guid.NewGuid(), Value = 999, CreatedAt = now - 5 * 60 - 1 },
                new() { Guid = Guid.NewGuid(), Value = 5, CreatedAt = now }
            };
            Model.Set("TopWins", wins);
            var list = Helpers.Create<TopWinPlatesList>(("_itemPrefab", CreatePlatePrefab()));
            EngineLoop.Run(0.3f);

            List<TopWinPlate> Plates() => Enumerable.Range(0, list.transform.childCount).Select(i => list.transform.GetChild(i).GetComponent<TopWinPlate>()).ToList();
            var plates = Plates();
            Assert.Equal(4, plates.Count);
            Assert.Equal(new[] { "123.45", "20.00", "9.99", "0.05" }, plates.Select(p => Child<TMP_Text>(p, "value").text));
            Assert.Equal(new[] { "2 d. ago", "3 h. ago", "5 min. ago", "just now" }, plates.Select(p => Child<TMP_Text>(p, "time").text));
            Assert.Equal(new[] { true, false, false, false }, plates.Select(p => p.transform.GetChild(0).gameObject.activeSelf));
            Assert.Equal(new[] { false, true, true, true }, plates.Select(p => p.transform.GetChild(1).gameObject.activeSelf));
            Assert.Equal(new[] { 300f, 200f, 200f, 200f }, plates.Select(p => ((RectTransform)p.transform).sizeDelta.x));

            Model.Set("Currency", "EUR");
            Assert.Equal("123.45 EUR", Child<TMP_Text>(plates[0], "value").text);
            Model.Set("Currency", "");
            Model.Set("ValueFormat", "0");
            Assert.Equal("123", Child<TMP_Text>(plates[0], "value").text);
            Model.Set("ValueFormat", "0.00");

            var glowOrder = new List<int>();
            var glows = plates.Select(p => Child<AxAnim>(p, "glow")).ToList();
            for (var frame = 0; frame < 480; frame++)
            {
                var before = glows.Select(g => g.IsPlaying).ToList();
                EngineLoop.Tick();
                glowOrder.AddRange(Enumerable.Range(0, 4).Where(i => glows[i].IsPlaying && !before[i]));
            }

            Assert.Contains("01233210", string.Concat(glowOrder));

            Model.Set("TopWins", wins.Prepend(new MwPlinkoTopWinData { Guid = Guid.NewGuid(), Value = 50000, CreatedAt = now }).ToList());
            Assert.Equal(new[] { "123.45", "20.00", "9.99", "0.05", "500.00" }, Plates().Select(p => Child<TMP_Text>(p, "value").text));

            Model.Set("TopWins", new List<MwPlinkoTopWinData>());
            Assert.False(list.gameObject.activeSelf);
        }

        private static TopWinPlate CreatePlatePrefab()
        {
            var prefab = new GameObject("plate", typeof(RectTransform));
            prefab.SetActive(false);
            var plate = prefab.AddComponent<TopWinPlate>();
            var optionsType = typeof(TopWinPlate).GetNestedType("TopWinPlateOptions", BindingFlags.NonPublic);
            var options = Array.CreateInstance(optionsType, 2);
            for (var i = 0; i < 2; i++)
            {
                var shown = new GameObject("shown" + i);
                shown.transform.SetParent(prefab.transform);
                shown.SetActive(false);
                var option = Activator.CreateInstance(optionsType);
                Helpers.SetField(option, "ShowObjects", new[] { shown });
                Helpers.SetField(option, "PanelWidth", 300f - 100f * i);
                options.SetValue(option, i);
            }

            Helpers.SetField(plate, "_panelsOptions", options);
            Helpers.SetField(plate, "_backgroundImage", AddChild<Image>(prefab, "background"));
            Helpers.SetField(plate, "_backgroundGlowImage", AddChild<Image>(prefab, "backgroundGlow"));
            Helpers.SetField(plate, "_winValueText", AddChild<TMP_Text>(prefab, "value"));
            Helpers.SetField(plate, "_winTimeText", AddChild<TMP_Text>(prefab, "time"));
            var glow = AddChild<AxAnim>(prefab, "glow");
            Helpers.SetField(glow, "_duration", 0.1f);
            Helpers.SetField(plate, "_glowAnim", glow);
            return plate;
        }

        private static T AddChild<T>(GameObject parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child.AddComponent<T>();
        }

        private static T Child<T>(Component parent, string name) where T : Component
        {
            return Enumerable.Range(0, parent.transform.childCount).Select(parent.transform.GetChild)
                .Single(c => c.gameObject.name == name).GetComponent<T>();
        }
    }
}
