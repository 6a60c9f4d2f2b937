/*
 * Keeps the highest Plinko wins, up to five, publishes them to the model as "TopWins" and stores
 * them in a cache file. Start loads the list from disk and binds it. Each score arriving through
 * "OnNewWinData" may displace the lowest entry, after which the model is refreshed and a save is
 * requested. Writes are limited to one per thirty seconds, and a request inside that window
 * reschedules itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using log4uni;
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using org.ElvoMex.Tools.Lists;
using SolreTec.Common;
using SolreTec.Common.Internal.Middleware;
using UnityEngine;

namespace SolreTec.Plinko.Views.TopWins
{
    public class TopWinDataController : Binder
    {
        private const int TOP_WIN_MAX_COUNT = 5;
        /// <summary>
        /// Earliest UTC time a write may run; MinValue lets the first save go through immediately.
        /// </summary>
        private DateTime _nextSaveTime = DateTime.MinValue;
        
        private List<MwPlinkoTopWinData> _topWins;
        
        #region Saving

        private const double DATA_SAVE_PAUSE = 30d;
        private const string TOP_WINS_FULL_NAME = "top_wins_plinko.cache";

        private string _topWinsPath;

        #endregion

        protected override void BindOnStart()
        {
            base.BindOnStart();
            // Runs before Model.Set so the model receives the loaded list rather than null.
            LoadFromFile();
            
            Model.Set("TopWins", _topWins);
            
            this.AutoBind<long>("OnNewWinData", OnNewWinData);
        }

        private void OnNewWinData(long totalGotScore)
        {
            // A full list accepts a score only if it beats some stored value, and ties are
            // rejected. With [900,700,500,300,100], 250 beats 100 and is kept.
            if (_topWins.Count == TOP_WIN_MAX_COUNT)
            {
                if (!_topWins.Any(x => totalGotScore > x.Value))
                {
                    return;
                }
            }
            
            if (_topWins.Count == TOP_WIN_MAX_COUNT)
            {
                // Removes the last slot, which holds the smallest value while the list is sorted
                // descending. In the example, 100 is removed and 250 sorts into last place.
                _topWins.RemoveAt(TOP_WIN_MAX_COUNT - 1);
            }

            var newTopWinData = new MwPlinkoTopWinData
            {
                Guid = Guid.NewGuid(),
                Value = totalGotScore,
                CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            };
            
            _topWins.Add(newTopWinData);
            _topWins.Sort((x, y) => y.Value.CompareTo(x.Value));
            
            Model.Refresh("TopWins");
            
            SaveToFile();
        }

        private void LoadFromFile()
        {
            if (string.IsNullOrEmpty(_topWinsPath))
            {
                _topWinsPath = DataSaver.CombineEndPoint(Cfg.PathInfoFolder, TOP_WINS_FULL_NAME);
            }
                        
            if (DataSaver.IsExists(_topWinsPath))
            {
                // A null load falls back to an empty list, so later Count, Add and Sort calls
                // never meet null.
                _topWins = DataSaver.Load<List<MwPlinkoTopWinData>>(_topWinsPath) ?? new List<MwPlinkoTopWinData>(TOP_WIN_MAX_COUNT);
                Log.Info($"Loaded Plinko Top Wins = {string.Join(", ", _topWins.Select(x => x.Value))}");
                return;
            }

            _topWins = new List<MwPlinkoTopWinData>(TOP_WIN_MAX_COUNT);
            Log.Info($"No file finded for Plinko Top Wins");
        }
        
        private void SaveToFile()
        {
            Path.StopPath();

            var currentTime = DateTime.UtcNow;
            if (_nextSaveTime > currentTime)
            {
                // Waits out the rest of the window plus one second. After a save at T, a call at
                // T+10 retries in 21 seconds.
                var delay = (float)(_nextSaveTime - currentTime).TotalSeconds + 1f;
                Path.Wait(delay).Action(SaveToFile);
                return;
            }
            
            _nextSaveTime = currentTime.AddSeconds(DATA_SAVE_PAUSE);
            
            if (string.IsNullOrEmpty(_topWinsPath))
            {
                _topWinsPath = DataSaver.CombineEndPoint(Cfg.PathInfoFolder, TOP_WINS_FULL_NAME);
            }

            DataSaver.Save(_topWins ?? new List<MwPlinkoTopWinData>(), _topWinsPath);
            Log.Info($"Saved Plinko Top Wins at time = {currentTime}");
        }
    }
}
