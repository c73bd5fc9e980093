// The start: a console host that does what the Unity scenes and player do for the game. It builds level 0
// (Application.LoadLevel builds a level again), then runs frames and feeds the commands
// read from stdin or from a script file: frames N, wait SECONDS, tap NAME-OR-PATH, drag NAME-OR-PATH DX DY, drag NAME-OR-PATH
// to NAME-OR-PATH SECONDS, hold NAME-OR-PATH SECONDS, circle NAME-OR-PATH RADIUS TURNS, back, type TEXT, pause, resume, offline,
// online, screen, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using PRIRORA.UI;

public static class Program
{
	const float FRAME_TIME = 1f / 30f;

	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		EngineHost.Reset(Application.persistentDataPath);
		CreateScene();
		string line;
		while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			try
			{
				if (!Run(line)) break;
			}
			catch (Exception e)
			{
				Console.WriteLine("host: " + e.Message);
			}
		}
		EngineHost.SendApplicationQuit();
		return 0;
	}

	/// <summary>The start: the blank art shaped once, then level 0.</summary>
	public static void CreateScene()
	{
		EngineHost.LevelLoader = LoadLevel;
		PrefabArt.Shape();
		LoadLevel(0);
	}

	/// <summary>
	/// What Unity's level holds: the main camera and the UI camera; level 0, the start-up scene, while the
	/// expansion file is missing also the download screen (OBBMainManager, and the game's scene stack
	/// showing OBBManager), else it goes straight on to level 1, the game: the object with Main.
	/// </summary>
	public static void LoadLevel(int level)
	{
		GameObject mainCamera = new GameObject("Main Camera");
		mainCamera.tag = "MainCamera";
		mainCamera.transform.position = new Vector3(0, 0, -10);
		Camera camera = mainCamera.AddComponent<Camera>();
		camera.isOrthoGraphic = true;
		GameObject uiCamera = new GameObject("UI Camera");
		uiCamera.transform.position = new Vector3(0, 0, -10);
		uiCamera.AddComponent<Camera>().isOrthoGraphic = true;
		uiCamera.AddComponent<UICamera>();
		if (level == 0 && !GooglePlayDownloader.IsExpansionFilePresent)
		{
			OBBMainManager obb = new GameObject("OBB Main").AddComponent<OBBMainManager>();
			obb.m_downloadObjectRoot = ((GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Download Root"))).transform;
			new GameObject("Startup").AddComponent<StartupScenes>();
			return;
		}
		new GameObject("Main").AddComponent<global::Main>();
	}

	public static bool Run(string line)
	{
		string[] words = line.Split(' ', 2);
		string rest = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
		case "frames": Frames(int.Parse(rest)); break;
		case "wait": Frames((int)Math.Ceiling(float.Parse(rest, CultureInfo.InvariantCulture) / FRAME_TIME)); break;
		case "tap":
			{
				Vector2 at = ScreenPoint(rest);
				EngineHost.QueueTouch(at, TouchPhase.Began);
				EngineHost.QueueTouch(at, TouchPhase.Ended);
				Frames(2);
				break;
			}
		case "drag":
			{
				// Moved by DX DY, or (NAME to TARGET SECONDS) onto the target's point, slowing as a finger does, and held still there that long.
				string[] parts = rest.Split(' ');
				int to = rest.LastIndexOf(" to ");
				Vector2 at = ScreenPoint(to >= 0 ? rest.Substring(0, to) : string.Join(" ", parts.Take(parts.Length - 2)));
				Vector2 by = to >= 0 ? ScreenPoint(rest.Substring(to + 4, rest.LastIndexOf(' ') - to - 4)) - at
					: new Vector2(float.Parse(parts[parts.Length - 2], CultureInfo.InvariantCulture), float.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture));
				int frames = to >= 0 ? (int)Math.Ceiling(float.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture) / FRAME_TIME) : 0;
				EngineHost.QueueTouch(at, TouchPhase.Began);
				for (int i = 1; i <= 10; i++) EngineHost.QueueTouch(at + by * (to >= 0 ? i * (20 - i) / 100f : i / 10f), TouchPhase.Moved);
				for (int i = 0; i < frames; i++) EngineHost.QueueTouch(at + by, TouchPhase.Stationary);
				EngineHost.QueueTouch(at + by, TouchPhase.Ended);
				Frames(frames + 12);
				break;
			}
		case "hold":
			{
				string[] parts = rest.Split(' ');
				Vector2 at = ScreenPoint(string.Join(" ", parts.Take(parts.Length - 1)));
				int frames = (int)Math.Ceiling(float.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture) / FRAME_TIME);
				EngineHost.QueueTouch(at, TouchPhase.Began);
				for (int i = 0; i < frames; i++) EngineHost.QueueTouch(at, TouchPhase.Stationary);
				EngineHost.QueueTouch(at, TouchPhase.Ended);
				Frames(frames + 2);
				break;
			}
		case "circle":
			{
				// A touch moved round that object's point, sixteen steps a turn (a stir).
				string[] parts = rest.Split(' ');
				Vector2 centre = ScreenPoint(string.Join(" ", parts.Take(parts.Length - 2)));
				float radius = float.Parse(parts[parts.Length - 2], CultureInfo.InvariantCulture);
				int steps = int.Parse(parts[parts.Length - 1]) * 16;
				EngineHost.QueueTouch(centre + new Vector2(radius, 0), TouchPhase.Began);
				for (int i = 1; i <= steps; i++)
				{
					double angle = i * Math.PI / 8;
					EngineHost.QueueTouch(centre + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * radius, TouchPhase.Moved);
				}
				EngineHost.QueueTouch(centre + new Vector2(radius, 0), TouchPhase.Ended);
				Frames(steps + 4);
				break;
			}
		case "back": EngineHost.PressKey(KeyCode.Escape); Frames(1); break;
		case "type": EngineHost.TypeText(rest); Frames(1); break;
		case "pause": EngineHost.SendApplicationFocus(false); EngineHost.SendApplicationPause(true); Frames(1); break;
		case "resume": EngineHost.SendApplicationPause(false); EngineHost.SendApplicationFocus(true); Frames(1); break;
		case "offline": EngineHost.InternetReachable = false; break;
		case "online": EngineHost.InternetReachable = true; break;
		case "screen": Console.Write(Screen()); break;
		case "quit": return false;
		default: Console.WriteLine("host: unknown command " + words[0]); break;
		}
		return true;
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count && !EngineHost.QuitRequested; i++) EngineHost.Frame();
	}

	public static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	/// <summary>Active and not shrunk to nothing: a touch can't reach a collider of no size, nor an eye see it.</summary>
	private static bool _Shown(GameObject obj)
	{
		Vector3 scale = obj.transform.lossyScale;
		return obj.activeInHierarchy && scale.x != 0f && scale.y != 0f;
	}

	/// <summary>The shown object whose name or path ends with the given name, the ones with a collider first.</summary>
	public static GameObject FindObject(string nameOrPath)
	{
		var found = EngineHost.SceneObjects().Where(o => _Shown(o) && (o.name == nameOrPath || PathOf(o.transform).EndsWith("/" + nameOrPath))).ToList();
		if (found.Count == 0) throw new Exception("no shown object " + nameOrPath);
		return found.FirstOrDefault(o => EngineHost.PeekComponent<BoxCollider2D>(o) != null) ?? found[0];
	}

	/// <summary>The screen point of an object's centre as the UI camera sees it.</summary>
	public static Vector2 ScreenPoint(string nameOrPath)
	{
		GameObject obj = FindObject(nameOrPath);
		BoxCollider2D box = EngineHost.PeekComponent<BoxCollider2D>(obj);
		Vector3 centre = box != null ? box.bounds.center : obj.transform.position;
		return UICamera.Instance.camera.WorldToScreenPoint(centre);
	}

	/// <summary>Each shown object that holds a collider, a text or an SVG picture, with its path, the picture it shows and its text.</summary>
	public static string Screen()
	{
		StringBuilder sb = new StringBuilder();
		string scenes = "";
		for (Manager scene = SceneManager.Instance == null ? null : SceneManager.Instance.CurrentScene; scene is Scene; scene = scene.Parent)
		{
			scenes = scene.GetType().Name + (scenes.Length > 0 ? " > " + scenes : "");
		}
		sb.AppendLine("scenes: " + scenes);
		foreach (GameObject obj in EngineHost.SceneObjects())
		{
			if (!_Shown(obj)) continue;
			string text = null;
			TMPro.TextMeshPro tmp = EngineHost.PeekComponent<TMPro.TextMeshPro>(obj);
			TextMesh mesh = EngineHost.PeekComponent<TextMesh>(obj);
			SVGImporter.SVGRenderer svg = EngineHost.PeekComponent<SVGImporter.SVGRenderer>(obj);
			if (tmp != null) text = tmp.text;
			else if (mesh != null) text = mesh.text;
			else if (EngineHost.PeekComponent<BoxCollider2D>(obj) == null && (svg == null || svg.vectorGraphics == null)) continue;
			sb.Append("  ").Append(PathOf(obj.transform));
			if (svg != null && svg.vectorGraphics != null) sb.Append(" [").Append(svg.vectorGraphics.name).Append(']');
			if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
			sb.AppendLine();
		}
		return sb.ToString();
	}
}

/// <summary>Level 0's scene stack: the game's SceneManager showing OBBManager, updated each frame as Main updates its managers.</summary>
public class StartupScenes : MonoBehaviour
{
	private readonly Manager m_managers = new Manager();

	private void Awake()
	{
		UtilityLib.CreateManager<SceneManager>(m_managers).ReplaceCurrentScene<OBBManager>();
	}

	private void Update()
	{
		m_managers.Update(Time.deltaTime);
	}
}
