// Stand-in for the Unity engine: Time (a fixed 1/30 s a frame), Input (touches, mouse and keys fed
// by EngineHost) and Screen (1280x800 unless the host sets it).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		private static float s_deltaTime;
		private static float s_time;
		private static float s_timeSinceLevelLoad;

		public static float deltaTime { get { return s_deltaTime; } }
		public static float time { get { return s_time; } }
		public static float timeSinceLevelLoad { get { return s_timeSinceLevelLoad; } }

		internal static void _Reset()
		{
			s_deltaTime = 0f;
			s_time = 0f;
			s_timeSinceLevelLoad = 0f;
		}

		internal static void _Advance(float dt, float now)
		{
			s_deltaTime = dt;
			// The level-load branch of EngineHost.Frame never resets this, so it counts from the
			// last EngineHost.Reset; Unity restarts it when a level finishes loading.
			s_timeSinceLevelLoad += now - s_time;
			s_time = now;
		}
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId;
		public TouchPhase phase;
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		A = 97
	}

	public static class Input
	{
		private static Touch[] s_touches = new Touch[0];
		private static Vector3 s_mousePosition = Vector3.zero;
		private static Vector2 s_lastPosition;
		private static bool s_hadTouch;
		private static HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
		public static Vector3 mousePosition { get { return s_mousePosition; } }

		public static Touch GetTouch(int index)
		{
			return s_touches[index];
		}

		/// <summary>The mouse is touch 0: held from Began until Ended.</summary>
		public static bool GetMouseButton(int button)
		{
			// Only button 0 can read true here, simulated from the single queued touch.
			return button == 0 && s_touches.Length > 0 && s_touches[0].phase != TouchPhase.Ended && s_touches[0].phase != TouchPhase.Canceled;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && s_touches.Length > 0 && s_touches[0].phase == TouchPhase.Began;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && s_touches.Length > 0 && (s_touches[0].phase == TouchPhase.Ended || s_touches[0].phase == TouchPhase.Canceled);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_keysDown.Contains(key);
		}

		internal static void _Reset()
		{
			s_touches = new Touch[0];
			s_mousePosition = Vector3.zero;
			s_lastPosition = Vector2.zero;
			s_hadTouch = false;
			s_keysDown = new HashSet<KeyCode>();
		}

		internal static void _NextFrame(Touch? touch, HashSet<KeyCode> keys)
		{
			s_keysDown = keys;
			if (touch == null)
			{
				s_touches = new Touch[0];
				s_hadTouch = false;
				return;
			}
			Touch t = touch.Value;
			t.deltaPosition = (s_hadTouch && t.phase != TouchPhase.Began) ? t.position - s_lastPosition : Vector2.zero;
			s_lastPosition = t.position;
			s_hadTouch = t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
			s_mousePosition = new Vector3(t.position.x, t.position.y, 0f);
			s_touches = new Touch[] { t };
		}
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public static class Screen
	{
		internal static int s_width = 1280;
		internal static int s_height = 800;

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		/// <summary>
		/// Setting this only stores it; width and height keep what the host set, whereas Unity
		/// swaps them when the device rotates.
		/// </summary>
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;

		internal static void _Reset()
		{
			s_width = 1280;
			s_height = 800;
			orientation = ScreenOrientation.LandscapeLeft;
			autorotateToLandscapeLeft = true;
			autorotateToLandscapeRight = true;
			autorotateToPortrait = true;
			autorotateToPortraitUpsideDown = true;
		}
	}
}
