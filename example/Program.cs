// The host's part, standing in for Unity loading the scene: sets Application.absoluteURL, logs to the console, lays out the scene and runs the player loop.
using System.Reflection;
using System.Threading;
using log4net;
using log4net.Config;
using SolreTec.Piggy.Views.PiggyBank;
using SolreTec.Plinko;
using SolreTec.Plinko.Views.TopWins;
using SolreTec.RocketGame._SRC.PilotCommon.Components;
using SolreTec.RocketGame.PilotCommon.UI.Players;
using SolreTec.RocketGame.RocketInternal;
using SolreTec.RocketGame.Skin;
using UnityEngine;

Application.absoluteURL = args.Length > 0 ? args[0] : "http://127.0.0.1:5005";
BasicConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()));

SceneBuilder.Create<RocketGameStarter>();
SceneBuilder.Create<RocketBackToLobbyLocker>();
SceneBuilder.Create<RocketSkinBuilder>();
SceneBuilder.Create<TransformCopier>();
SceneBuilder.Create<PiggyBankView>();
SceneBuilder.Create<PiggyResultTextView>();
SceneBuilder.Create<WinResultAnchor>();
SceneBuilder.Create<ObjectPosMover>();
SceneBuilder.Create<TopWinDataController>();
SceneBuilder.Create<TopWinPlatesList>();

while (true)
{
    EngineLoop.Tick(1f / 60f);
    Thread.Sleep(16);
}
