using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game as play/ starts it: the engine stand-in reset to a save folder, the scene's
/// cameras and Main built by the host, frames run and commands fed through the host.
/// </summary>
public sealed class GameRun : IDisposable
{
	public readonly string SaveDir;
	private readonly StringWriter m_log = new StringWriter();
	private readonly TextWriter m_console = Console.Out;
	private readonly bool m_ownsDir;

	public GameRun(string saveDir = null)
	{
		m_ownsDir = saveDir == null;
		SaveDir = saveDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Console.SetOut(m_log);
		EngineHost.Reset(SaveDir);
		Program.CreateScene();
	}

	/// <summary>Everything the game and the stand-ins logged so far.</summary>
	public string Log { get { return m_log.ToString(); } }

	public void Frames(int count) { Program.Frames(count); }

	/// <summary>Host commands, as play/ reads them (tap, drag, back, type, pause, resume, ...).</summary>
	public void Do(params string[] commands)
	{
		foreach (string command in commands) Program.Run(command);
	}

	public string Screen() { return Program.Screen(); }

	/// <summary>Runs frames until the café scene is running, then closes the popups that it opens on a start.</summary>
	public void UntilCafe(int maxFrames = 900)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (GameScene.Instance != null && GameScene.Instance.CurrentState == GameScene.SceneState.RUNNING)
			{
				for (int popups = 0; popups < 5 && SceneManager.Instance.CurrentScene is GenericScene; popups++)
				{
					Do("frames 30", "tap ok button", "frames 30");
				}
				if (SceneManager.Instance.CurrentScene == GameScene.Instance) return;
			}
			Program.Frames(1);
		}
		throw new Exception("the café never came up: " + (GameScene.Instance == null ? "no GameScene" : GameScene.Instance.CurrentState.ToString()) + "\n" + Screen() + Log);
	}

	/// <summary>A second start on a save whose first start marked the tutorial done.</summary>
	public static GameRun PastTutorial()
	{
		string dir;
		using (GameRun first = new GameRun())
		{
			first.Frames(300);
			DataManager.Instance.Save(DataManager.DataID.HasDoneTutorial, true);
			dir = first.Keep();
		}
		GameRun run = new GameRun(dir);
		run.UntilCafe();
		return run;
	}

	private bool m_keep;

	/// <summary>Leaves the save folder for the next run.</summary>
	public string Keep() { m_keep = true; return SaveDir; }

	public void Dispose()
	{
		EngineHost.SendApplicationQuit();
		Console.SetOut(m_console);
		if (!m_keep && Directory.Exists(SaveDir)) Directory.Delete(SaveDir, true);
	}
}
