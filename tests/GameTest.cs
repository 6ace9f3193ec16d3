using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the start does (Scenes), on a data folder of its own, against one
/// layout server stand-in on a free loopback port.
/// </summary>
public abstract class GameTest : IDisposable
{
	private static LayoutServer s_server;

	protected readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected readonly StringWriter m_log = new StringWriter();

	protected static LayoutServer Server
	{
		get
		{
			if (s_server == null)
			{
				s_server = LayoutServer.Start("http://127.0.0.1:0", Path.Combine(Path.GetTempPath(), "layout-server-" + Guid.NewGuid().ToString("N")));
			}
			return s_server;
		}
	}

	protected static ConstantObj Game
	{
		get { return ConstantObj.Instance; }
	}

	protected GameTest()
	{
		Console.SetOut(m_log);
	}

	protected void Start(string a_serverRoot = null)
	{
		Scenes.Start(m_dataPath, a_serverRoot ?? Server.m_root);
		Frames(2);
	}

	protected static void Frames(int a_count, float a_delta = 0.1f)
	{
		for (int i = 0; i < a_count; i++)
		{
			Engine.RunFrame(a_delta);
		}
	}

	/// <summary>
	/// Runs frames until a_done, for work that waits on the layout server.
	/// </summary>
	protected static void RunUntil(Func<bool> a_done)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!a_done())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 15, "timed out");
			Thread.Sleep(5);
			Engine.RunFrame(0.1f);
		}
	}

	protected static void Input(string a_line)
	{
		Scenes.HandleInput(a_line);
		Engine.RunFrame(0.1f);
	}

	/// <summary>
	/// A new local layout of the current player, made the current layout.
	/// </summary>
	protected static Build NewLayout(string a_name)
	{
		Build build = new Build();
		build.SetID(Game.GetNextBuildID(Game.GetCurrentPlayer()));
		build.SetName(a_name);
		Game.SaveBuildAttributes(Game.GetCurrentPlayer(), build);
		Game.SetCurrentBuild(build);
		return build;
	}

	/// <summary>
	/// Opens a new layout in the game scene and saves it there.
	/// </summary>
	protected static Build SaveNewLayout(string a_name)
	{
		Build build = NewLayout(a_name);
		Game.LoadCurrentBuild(true);
		Frames(3);
		Game.SaveCurrentBuild(true);
		return build;
	}

	protected static string Label(string a_name)
	{
		return GameObject.Find(a_name).GetComponent<UILabel>().text;
	}

	public void Dispose()
	{
		Directory.Delete(m_dataPath, true);
	}
}
