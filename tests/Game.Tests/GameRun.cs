using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
		_ResetStatics();
		EngineHost.Reset(SaveDir);
		Program.CreateScene();
	}

	/// <summary>
	/// Each start of the program is a new process: the static fields of the game and of the SDK
	/// stand-ins (the engine's are reset by EngineHost) go back to their defaults and their initialisers run again (the runtime runs a type initialiser once, so its
	/// body is called directly).
	/// </summary>
	private static unsafe void _ResetStatics()
	{
		foreach (Type type in typeof(Main).Assembly.GetTypes().Concat(typeof(FB).Assembly.GetTypes().Where(t => t.Namespace != "UnityEngine")))
		{
			if (type.ContainsGenericParameters) continue;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			}
			if (type.TypeInitializer != null) ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
		}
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

	/// <summary>Every event switch off, for a settings file; a test adds the one it needs after it.</summary>
	public const string ALL_EVENTS_OFF = "IsValentinesAvailable=false\nIsWhiteDayAvailable=false\nIsTanabataEvent=false\nIsPajamaPartyAvailable=false\nIsHalloweenAvailable=false\nIsMiniGameAvailable=false\n"
		+ "DaysLeftChristmas=0\nDaysLeftWinterChristmas=0\nDaysLeftSportsFest=0\nDaysTilHalloween=0\n";

	/// <summary>
	/// A second start on a save whose first start marked the tutorial done; with settings, the save
	/// folder holds them as its event settings file.
	/// </summary>
	public static GameRun PastTutorial(string settings = null)
	{
		string dir;
		using (GameRun first = new GameRun())
		{
			first.Frames(300);
			DataManager.Instance.Save(DataManager.DataID.HasDoneTutorial, true);
			dir = first.Keep();
		}
		if (settings != null) File.WriteAllText(Path.Combine(dir, GameParam.SETTINGS_FILE_NAME), settings);
		GameRun run = new GameRun(dir);
		run.UntilCafe();
		return run;
	}

	/// <summary>A private field of one of the game's objects.</summary>
	public static T Field<T>(object obj, string name)
	{
		return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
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
