// Stand-in for the Unity engine: GameObject, Component, Behaviour and MonoBehaviour (components,
// activation, lookups, the legacy component accessors and coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		// A placeholder stands for a prefab that isn't shipped: lookups on it create what they ask for.
		internal bool m_placeholder;
		// A template is an asset (not in the scene): its components get no messages.
		internal bool m_template;
		private Transform m_transform;

		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
			EngineHost._OnTreeCreated(this);
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			EngineHost._Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_transform; } }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.gameObject.m_activeSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Activating only wakes behaviours not yet awoken, and deactivating only stops coroutines;
		/// no OnEnable or OnDisable is sent, unlike Unity.
		/// </summary>
		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
			{
				return;
			}
			m_activeSelf = value;
			if (value)
			{
				EngineHost._OnTreeCreated(this);
			}
			else
			{
				EngineHost._OnTreeDeactivated(this);
			}
		}

		internal bool _IsTemplate
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (t.gameObject.m_template)
					{
						return true;
					}
				}
				return false;
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			m_components.Add(c);
			c._OnAdded();
			EngineHost._OnComponentAdded(c);
			return c;
		}

		internal Component _Find(Type type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		/// <summary>
		/// On a placeholder, a component that is asked for and absent is added, unless the object
		/// already holds the other kind of text (a text object holds one text component).
		/// </summary>
		public Component GetComponent(Type type)
		{
			Component c = _Find(type);
			if (c == null && m_placeholder && !m_destroyed && !type.IsAbstract && typeof(Component).IsAssignableFrom(type)
				&& !(type == typeof(TextMesh) && _Find(typeof(TMPro.TextMeshPro)) != null)
				&& !(type == typeof(TMPro.TextMeshPro) && _Find(typeof(TextMesh)) != null))
			{
				c = AddComponent(type);
				if (c is BoxCollider2D)
				{
					((BoxCollider2D)c).size = new Vector2(40f, 40f);
				}
			}
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T found = _FindInChildren(typeof(T)) as T;
			if (found == null && m_placeholder)
			{
				found = GetComponent<T>();
			}
			return found;
		}

		internal Component _FindInChildren(Type type)
		{
			if (!activeInHierarchy)
			{
				return null;
			}
			Component c = _Find(type);
			if (c != null)
			{
				return c;
			}
			foreach (Transform child in m_transform.m_children)
			{
				if (child.m_destroyed)
				{
					continue;
				}
				c = child.gameObject._FindInChildren(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> list = new List<T>();
			_CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		private void _CollectInChildren<T>(List<T> list, bool includeInactive) where T : Component
		{
			if (!includeInactive && !m_activeSelf)
			{
				return;
			}
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T)
				{
					list.Add((T)c);
				}
			}
			foreach (Transform child in m_transform.m_children)
			{
				if (!child.m_destroyed)
				{
					child.gameObject._CollectInChildren(list, includeInactive);
				}
			}
		}

		// Legacy Unity-4 accessors.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }

		public override string name
		{
			get { return m_gameObject == null ? base.name : m_gameObject.name; }
			set { if (m_gameObject != null) { m_gameObject.name = value; } }
		}

		/// <summary>Called when the component is put on an object (engine-side set-up).</summary>
		internal virtual void _OnAdded()
		{
		}

		/// <summary>Called on a fresh copy made by Instantiate.</summary>
		internal virtual void _OnCloned()
		{
		}

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

		// Legacy Unity-4 accessors.
		public Renderer renderer { get { return m_gameObject.renderer; } }
		public Camera camera { get { return m_gameObject.camera; } }
		public ParticleSystem particleSystem { get { return m_gameObject.particleSystem; } }
		public Animation animation { get { return m_gameObject.animation; } }
	}

	public class Behaviour : Component
	{
		private bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			// Only stores the flag, which Frame reads to skip Start, Update and OnPostRender;
			// unlike Unity, no OnEnable or OnDisable is sent.
			set { m_enabled = value; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal long m_order;

		internal override void _OnCloned()
		{
			m_awoken = false;
			m_started = false;
			EngineHost._RegisterBehaviour(this);
		}

		/// <summary>
		/// Starts and runs to its first yield even when the object is inactive, whereas Unity
		/// refuses to start a coroutine on an inactive object.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost._StartCoroutine(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			EngineHost._StopCoroutines(this, routine, null);
		}

		public void StopCoroutine(Coroutine routine)
		{
			EngineHost._StopCoroutines(this, null, routine);
		}

		public void StopAllCoroutines()
		{
			EngineHost._StopCoroutines(this, null, null);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	/// <summary>
	/// A running coroutine: a stack of enumerators (a nested IEnumerator runs to its end first).
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_waitFor;
		internal double m_waitUntil;
		internal bool m_done;
		internal long m_lastFrame = -1;
	}
}
