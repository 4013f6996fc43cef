using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game and the server stand-in in one process; frames at a fixed 1/30 s.
public class GameHarness : IDisposable
{
	public const float STEP = 1f / 30f;
	public GameServer.Server Server;
	public GameServer.Player Player;
	public GameMainObject Game;
	public string DataPath;

	public GameHarness()
	{
		DataPath = Path.Combine(Path.GetTempPath(), "telrelin-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		Server = new GameServer.Server(AppContext.BaseDirectory);
		Server.Start(0);
	}

	// (Re)starts the game as a player would, with the saved data of the earlier start.
	public GameMainObject Start(params string[] args)
	{
		Stop();
		List<string> pArgs = new List<string> { "server=127.0.0.1:" + Server.Port, "setting=LOCAL_TW", "data=" + DataPath };
		pArgs.AddRange(args);
		Game = UnityPlayer.Scene.Build(pArgs.ToArray());
		return Game;
	}

	public void Frame(int n = 1)
	{
		for (int i = 0; i < n; i++)
		{
			Engine.Frame(STEP);
		}
	}

	public bool RunUntil(Func<bool> cond, int maxFrames = 3000)
	{
		for (int i = 0; i < maxFrames && !cond(); i++)
		{
			Engine.Frame(STEP);
			Thread.Sleep(1);
		}
		return cond();
	}

	// A tap: the widget's handler by SendMessage, as NGUI's buttons do; then one frame.
	public void Tap(string obj, string method, object arg = null)
	{
		GameObject pObj = Engine.Find(obj);
		Assert.True(pObj != null && pObj.activeInHierarchy, obj + " not found or hidden");
		if (arg == null)
		{
			pObj.SendMessage(method);
		}
		else
		{
			pObj.SendMessage(method, arg);
		}
		Frame();
	}

	// Starts the game and logs in until the main screen stands and the six login replies landed.
	// setup: the server's player before it logs in (a new account; e.g. p => p.m_Data.flag = ~0u skips tutorials).
	public MainScreenControll Login(Action<GameServer.Player> setup = null)
	{
		if (setup != null)
		{
			Stop();
			Player = Server.NewPlayer(null);
			setup(Player);
			Application.persistentDataPath = DataPath;
			PlayerPrefs.SetString("Account", Player.m_Account);
		}
		Start();
		Assert.True(RunUntil(() => MainScreenControll.g_Instance != null), "no main screen");
		var pRecords = GData.PlayerParams.m_AwardRecords;
		Assert.True(RunUntil(() => GData.PlayerParams.m_AwardRecords != pRecords && Switching.g_Instance == null), "no login replies");
		Player = Server.m_Players[GData.g_pAccount];
		return MainScreenControll.g_Instance;
	}

	private void Stop()
	{
		if (GData.taskScheduler != null)
		{
			GData.ReleaseAllTask();
			GData.taskScheduler = null;
		}
		Engine.Reset();
	}

	public void Dispose()
	{
		Stop();
		Server.Stop();
		Directory.Delete(DataPath, true);
	}
}
