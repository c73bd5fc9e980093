// Stand-in for the Unity engine: the player loop. EngineHost is what a host (play/, the tests) calls
// in place of the Unity player: one Frame() is one frame of 1/30 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal const float FRAME_TIME = 1f / 30f;

		private static List<GameObject> s_objects = new List<GameObject>();
		private static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		private static List<Coroutine> s_coroutines = new List<Coroutine>();
		private static List<Animator> s_animators = new List<Animator>();
		private static List<GameObject> s_detachLater = new List<GameObject>();
		private static List<Object> s_destroyAtFrameEnd = new List<Object>();
		private static List<KeyValuePair<Object, double>> s_destroyLater = new List<KeyValuePair<Object, double>>();
		private static Queue<Touch> s_touchQueue = new Queue<Touch>();
		private static HashSet<KeyCode> s_pendingKeys = new HashSet<KeyCode>();
		private static Dictionary<Type, Dictionary<string, MethodInfo>> s_messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		private static long s_behaviourOrder;
		private static bool s_inFrame;

		internal static long s_frame;
		internal static double s_time;
		internal static int s_levelToLoad = -1;

		public static bool QuitRequested { get; set; }
		/// <summary>The host's builder of level n, called when Application.LoadLevel has asked for it.</summary>
		public static Action<int> LevelLoader { get; set; }
		public static bool InternetReachable { get; set; } = true;

		#region Host calls
		/// <summary>
		/// Destroys every object and clears every engine static; PlayerPrefs are read from the new folder.
		/// </summary>
		public static void Reset(string persistentDataPath)
		{
			foreach (GameObject go in s_objects)
			{
				_MarkDestroyed(go);
			}
			s_objects = new List<GameObject>();
			s_behaviours = new List<MonoBehaviour>();
			s_coroutines = new List<Coroutine>();
			s_animators = new List<Animator>();
			s_detachLater = new List<GameObject>();
			s_destroyAtFrameEnd = new List<Object>();
			s_destroyLater = new List<KeyValuePair<Object, double>>();
			s_touchQueue = new Queue<Touch>();
			s_pendingKeys = new HashSet<KeyCode>();
			s_behaviourOrder = 0;
			s_inFrame = false;
			s_frame = 0;
			s_time = 0;
			s_levelToLoad = -1;
			Time._Reset();
			Input._Reset();
			TouchScreenKeyboard._Reset();
			TextEditor.s_clipboard = "";
			Resources._Reset();
			Transform._ResetPlaceholderSlots();
			Screen._Reset();
			InternetReachable = true;
			QuitRequested = false;
			Application.s_persistentDataPath = persistentDataPath;
			Directory.CreateDirectory(persistentDataPath);
			PlayerPrefs._Load();
		}

		/// <summary>
		/// One frame: time and input advance, then Start/Update, coroutines, animators and OnPostRender.
		/// </summary>
		public static void Frame()
		{
			s_inFrame = true;
			s_frame++;
			s_time += FRAME_TIME;
			Time._Advance(FRAME_TIME, (float)s_time);
			Input._NextFrame(s_touchQueue.Count > 0 ? (Touch?)s_touchQueue.Dequeue() : null, s_pendingKeys);
			s_pendingKeys = new HashSet<KeyCode>();

			_DestroyDue();

			// Only Start and Update are sent in this pass; the frame has no FixedUpdate or
			// LateUpdate pass, which Unity's player loop also runs.
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!_Runs(mb) || !mb.enabled)
				{
					continue;
				}
				// Start is sent inside the Update pass, just before this behaviour's first Update,
				// so an earlier behaviour's Update can run before a later one's Start; Unity sends
				// all pending Starts before the frame's Updates.
				if (!mb.m_started)
				{
					mb.m_started = true;
					_Send(mb, "Start");
					if (!_Runs(mb) || !mb.enabled)
					{
						continue;
					}
				}
				_Send(mb, "Update");
			}

			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (!co.m_done && co.m_lastFrame != s_frame)
				{
					_Step(co);
				}
			}
			s_coroutines.RemoveAll(c => c.m_done);

			foreach (Animator a in s_animators.ToArray())
			{
				if (!a.m_destroyed && a.enabled && a.gameObject.activeInHierarchy && !a.gameObject._IsTemplate)
				{
					a._Advance(FRAME_TIME);
				}
			}
			s_animators.RemoveAll(a => a.m_destroyed);

			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (_Runs(mb) && mb.enabled && _Method(mb.GetType(), "OnPostRender") != null)
				{
					Camera cam = mb.gameObject._Find(typeof(Camera)) as Camera;
					if (cam != null && cam.enabled)
					{
						_Send(mb, "OnPostRender");
					}
				}
			}

			foreach (GameObject go in s_detachLater)
			{
				_Detach(go);
			}
			s_detachLater.Clear();
			s_behaviours.RemoveAll(b => b.m_destroyed);
			s_inFrame = false;
			foreach (Object obj in s_destroyAtFrameEnd.ToArray())
			{
				Object.Destroy(obj);
			}
			s_destroyAtFrameEnd.Clear();
			if (s_levelToLoad >= 0)
			{
				// As in Unity, the level load destroys every root object (the game marks none DontDestroyOnLoad).
				int level = s_levelToLoad;
				s_levelToLoad = -1;
				foreach (GameObject go in SceneObjects().FindAll(o => o.transform.parent == null))
				{
					Object.Destroy(go);
				}
				LevelLoader(level);
			}
		}

		/// <summary>The touch that Input reports during the next Frame only; each call is one frame.</summary>
		public static void QueueTouch(Vector2 screenPos, TouchPhase phase)
		{
			Touch t = new Touch();
			t.fingerId = 0;
			t.phase = phase;
			t.position = screenPos;
			s_touchQueue.Enqueue(t);
		}

		/// <summary>Input.GetKeyDown(key) is true during the next Frame.</summary>
		public static void PressKey(KeyCode key)
		{
			s_pendingKeys.Add(key);
		}

		/// <summary>Types into the open on-screen keyboard and closes it as done.</summary>
		public static void TypeText(string text)
		{
			TouchScreenKeyboard k = TouchScreenKeyboard.s_open;
			if (k == null)
			{
				Debug.LogWarning("TypeText: no keyboard is open");
				return;
			}
			k.text = text;
			k.m_done = true;
			k.active = false;
		}

		public static void SendApplicationPause(bool paused)
		{
			_Broadcast("OnApplicationPause", paused);
		}

		public static void SendApplicationFocus(bool focused)
		{
			_Broadcast("OnApplicationFocus", focused);
		}

		public static void SendApplicationQuit()
		{
			_Broadcast("OnApplicationQuit", null);
			// The player saves the preferences when it quits.
			PlayerPrefs.Save();
		}

		public static void SetScreenSize(int width, int height)
		{
			Screen.s_width = width;
			Screen.s_height = height;
		}

		/// <summary>Every live object in the scene (templates left out), in creation order.</summary>
		public static List<GameObject> SceneObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in s_objects)
			{
				if (!go.m_destroyed && !go._IsTemplate)
				{
					list.Add(go);
				}
			}
			return list;
		}

		/// <summary>The object's component of that type, never adding one (GetComponent adds it on a placeholder).</summary>
		public static T PeekComponent<T>(GameObject go) where T : Component
		{
			return go._Find(typeof(T)) as T;
		}
		#endregion

		#region Objects
		internal static void _Register(GameObject go)
		{
			s_objects.Add(go);
		}

		internal static void _RegisterBehaviour(MonoBehaviour mb)
		{
			mb.m_order = s_behaviourOrder++;
			s_behaviours.Add(mb);
		}

		internal static void _RegisterAnimator(Animator a)
		{
			s_animators.Add(a);
		}

		internal static void _OnComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				return;
			}
			_RegisterBehaviour(mb);
			GameObject go = c.gameObject;
			if (go.activeInHierarchy && !go._IsTemplate)
			{
				_Awake(mb);
			}
		}

		/// <summary>
		/// Wakes the behaviours of a tree that has just come into the scene or become active.
		/// </summary>
		internal static void _OnTreeCreated(GameObject root)
		{
			if (root.m_destroyed || !root.activeInHierarchy || root._IsTemplate)
			{
				return;
			}
			_AwakeTree(root);
		}

		private static void _AwakeTree(GameObject go)
		{
			if (!go.m_activeSelf || go.m_destroyed)
			{
				return;
			}
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_awoken && !mb.m_destroyed)
				{
					_Awake(mb);
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				_AwakeTree(child.gameObject);
			}
		}

		private static void _Awake(MonoBehaviour mb)
		{
			mb.m_awoken = true;
			_Send(mb, "Awake");
		}

		/// <summary>Coroutines stop when their object is deactivated, as in Unity.</summary>
		internal static void _OnTreeDeactivated(GameObject root)
		{
			foreach (Coroutine co in s_coroutines)
			{
				if (!co.m_done && (co.m_owner.m_destroyed || !co.m_owner.gameObject.activeInHierarchy))
				{
					co.m_done = true;
				}
			}
		}

		internal static void _DestroyNow(Object obj)
		{
			// As in Unity, Destroy during a frame takes effect after the frame: until then the object
			// still compares non-null.
			if (s_inFrame)
			{
				s_destroyAtFrameEnd.Add(obj);
				return;
			}
			// Between frames, from a host call, the destroy takes effect at once: the tree is
			// marked destroyed, unparented and its coroutines stopped, whereas Unity always defers
			// Destroy to the end of the current frame.
			GameObject go = obj as GameObject;
			if (go != null)
			{
				_MarkDestroyed(go);
				s_objects.RemoveAll(o => o.m_destroyed);
				if (s_inFrame)
				{
					s_detachLater.Add(go);
				}
				else
				{
					_Detach(go);
				}
				_StopDeadCoroutines();
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not allowed.");
					return;
				}
				c.m_destroyed = true;
				c.gameObject.m_components.Remove(c);
				_StopDeadCoroutines();
				return;
			}
			obj.m_destroyed = true;
		}

		internal static void _DestroyLater(Object obj, float t)
		{
			s_destroyLater.Add(new KeyValuePair<Object, double>(obj, s_time + t));
		}

		private static void _DestroyDue()
		{
			if (s_destroyLater.Count == 0)
			{
				return;
			}
			List<KeyValuePair<Object, double>> due = s_destroyLater.FindAll(p => p.Value <= s_time + 1e-6);
			s_destroyLater.RemoveAll(p => p.Value <= s_time + 1e-6);
			foreach (KeyValuePair<Object, double> p in due)
			{
				Object.Destroy(p.Key);
			}
		}

		private static void _MarkDestroyed(GameObject go)
		{
			go.m_destroyed = true;
			foreach (Component c in go.m_components)
			{
				c.m_destroyed = true;
			}
			foreach (Transform child in go.transform.m_children)
			{
				_MarkDestroyed(child.gameObject);
			}
		}

		private static void _Detach(GameObject go)
		{
			Transform t = go.transform;
			if (t.m_parent != null)
			{
				t.m_parent.m_children.Remove(t);
				t.m_parent = null;
			}
		}

		private static bool _Runs(MonoBehaviour mb)
		{
			return !mb.m_destroyed && mb.m_awoken && mb.gameObject.activeInHierarchy && !mb.gameObject._IsTemplate;
		}
		#endregion

		#region Messages
		private static MethodInfo _Method(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!s_messages.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				s_messages[type] = byName;
			}
			MethodInfo m;
			if (byName.TryGetValue(name, out m))
			{
				return m;
			}
			bool takesBool = name == "OnApplicationPause" || name == "OnApplicationFocus";
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (candidate.Name != name)
					{
						continue;
					}
					ParameterInfo[] ps = candidate.GetParameters();
					if ((takesBool && ps.Length == 1 && ps[0].ParameterType == typeof(bool)) || (!takesBool && ps.Length == 0))
					{
						m = candidate;
						break;
					}
				}
				if (m != null)
				{
					break;
				}
			}
			byName[name] = m;
			return m;
		}

		private static void _Send(MonoBehaviour mb, string name)
		{
			MethodInfo m = _Method(mb.GetType(), name);
			if (m == null)
			{
				return;
			}
			object result = _Invoke(m, mb, null);
			// A message that returns IEnumerator runs as a coroutine, as in Unity.
			IEnumerator routine = result as IEnumerator;
			if (routine != null)
			{
				_StartCoroutine(mb, routine);
			}
		}

		private static object _Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		private static void _Broadcast(string name, object arg)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_destroyed || mb.gameObject._IsTemplate)
				{
					continue;
				}
				MethodInfo m = _Method(mb.GetType(), name);
				if (m != null)
				{
					_Invoke(m, mb, arg == null ? null : new object[] { arg });
				}
			}
		}
		#endregion

		#region Coroutines
		internal static Coroutine _StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			Coroutine co = new Coroutine();
			co.m_owner = owner;
			co.m_routine = routine;
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			_Step(co);
			return co;
		}

		internal static void _StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine coroutine)
		{
			foreach (Coroutine co in s_coroutines)
			{
				if (co.m_owner != owner)
				{
					continue;
				}
				if ((routine == null && coroutine == null) || co.m_routine == routine || co == coroutine)
				{
					co.m_done = true;
				}
			}
		}

		private static void _StopDeadCoroutines()
		{
			foreach (Coroutine co in s_coroutines)
			{
				if (co.m_owner.m_destroyed)
				{
					co.m_done = true;
				}
			}
		}

		private static bool _Ready(Coroutine co)
		{
			object w = co.m_waitFor;
			if (w == null)
			{
				return true;
			}
			if (w is WaitForSeconds)
			{
				return s_time + 1e-6 >= co.m_waitUntil;
			}
			if (w is Coroutine)
			{
				return ((Coroutine)w).m_done;
			}
			if (w is WWW)
			{
				return ((WWW)w).isDone;
			}
			if (w is AsyncOperation)
			{
				return ((AsyncOperation)w).isDone;
			}
			return true;
		}

		/// <summary>
		/// Runs a coroutine until it yields something that waits; a nested IEnumerator runs first.
		/// </summary>
		private static void _Step(Coroutine co)
		{
			co.m_lastFrame = s_frame;
			while (!co.m_done)
			{
				if (co.m_owner.m_destroyed)
				{
					co.m_done = true;
					return;
				}
				if (!_Ready(co))
				{
					return;
				}
				co.m_waitFor = null;
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.m_done = true;
					return;
				}
				if (!more)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0)
					{
						co.m_done = true;
					}
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator)
				{
					co.m_stack.Push((IEnumerator)cur);
					continue;
				}
				if (cur is WaitForSeconds)
				{
					co.m_waitFor = cur;
					co.m_waitUntil = s_time + ((WaitForSeconds)cur).m_seconds;
					return;
				}
				if (cur is Coroutine || cur is WWW || cur is AsyncOperation)
				{
					co.m_waitFor = cur;
					if (_Ready(co))
					{
						// Already finished: resume on the next frame.
						co.m_waitFor = null;
					}
					return;
				}
				// null or any other value: resume on the next frame.
				return;
			}
		}
		#endregion
	}
}
