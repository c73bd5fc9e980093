// Stand-in for the Unity engine: the base of every engine object (null on Destroy, Instantiate clones
// a whole tree), the logging class Debug, UnityException and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string m_name = "";
		internal bool m_destroyed;

		public Object()
		{
		}

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		/// <summary>
		/// As in Unity, a destroyed object compares equal to null.
		/// </summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.m_destroyed;
			bool bNull = ReferenceEquals(b, null) || b.m_destroyed;
			// Two different destroyed objects count as equal here, since both count as null; Unity
			// compares their instance IDs and keeps them unequal.
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_destroyed;
		}

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return m_destroyed;
			}
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, true, position, rotation);
		}

		/// <summary>
		/// Makes the object equal to null at once; a GameObject leaves its parent at the end of the
		/// frame, as in Unity.
		/// </summary>
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null) || obj.m_destroyed)
			{
				return;
			}
			if (t > 0f)
			{
				EngineHost._DestroyLater(obj, t);
				return;
			}
			EngineHost._DestroyNow(obj);
		}
	}

	/// <summary>
	/// Clones a GameObject tree with its components and points references inside the tree at the
	/// clones.
	/// </summary>
	internal static class Cloner
	{
		private static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		public static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject srcRoot = null;
			if (original is GameObject)
			{
				srcRoot = (GameObject)original;
			}
			else if (original is Component)
			{
				srcRoot = ((Component)original).gameObject;
			}
			if (srcRoot == null)
			{
				// MemberwiseClone copies shallowly, so arrays and other reference fields stay
				// shared with the original, unlike Unity, whose Instantiate gives an independent
				// copy.
				Object copy = (Object)s_memberwiseClone.Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> newComponents = new List<Component>();
			GameObject newRoot = _CloneObject(srcRoot, null, map, newComponents);
			newRoot.name = srcRoot.name + "(Clone)";
			if (place)
			{
				newRoot.transform.position = position;
				newRoot.transform.rotation = rotation;
			}
			foreach (Component c in newComponents)
			{
				_RemapFields(c, map);
			}
			EngineHost._OnTreeCreated(newRoot);
			Object result;
			map.TryGetValue(original, out result);
			return result;
		}

		private static GameObject _CloneObject(GameObject src, Transform newParent, Dictionary<Object, Object> map, List<Component> newComponents)
		{
			GameObject dst = new GameObject(src.name, true);
			dst.m_activeSelf = src.m_activeSelf;
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.m_placeholder = src.m_placeholder;
			map[src] = dst;
			map[src.transform] = dst.transform;
			Transform st = src.transform;
			Transform dt = dst.transform;
			dt.m_localPosition = st.m_localPosition;
			dt.m_localRotation = st.m_localRotation;
			dt.m_localScale = st.m_localScale;
			if (newParent != null)
			{
				dt.m_parent = newParent;
				newParent.m_children.Add(dt);
			}
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed)
				{
					continue;
				}
				// Every field is copied here, private unserialized ones too, and arrays or lists
				// of plain values stay shared with the original; Unity copies only serialized
				// fields, by value, and leaves the rest at their initial values.
				Component copy = (Component)s_memberwiseClone.Invoke(c, null);
				copy.m_gameObject = dst;
				copy._OnCloned();
				dst.m_components.Add(copy);
				map[c] = copy;
				newComponents.Add(copy);
			}
			foreach (Transform child in st.m_children)
			{
				if (child.m_destroyed)
				{
					continue;
				}
				_CloneObject(child.gameObject, dt, map, newComponents);
			}
			return dst;
		}

		private static void _RemapFields(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && t.Assembly == typeof(Object).Assembly)
					{
						continue;
					}
					object v = f.GetValue(c);
					if (v == null)
					{
						continue;
					}
					if (v is Object)
					{
						Object mapped;
						if (map.TryGetValue((Object)v, out mapped))
						{
							f.SetValue(c, mapped);
						}
					}
					else if (v is Array && typeof(Object).IsAssignableFrom(v.GetType().GetElementType()))
					{
						Array src = (Array)v;
						Array dst = (Array)src.Clone();
						for (int i = 0; i < dst.Length; i++)
						{
							Object o = dst.GetValue(i) as Object;
							Object mapped;
							if (!ReferenceEquals(o, null) && map.TryGetValue(o, out mapped))
							{
								dst.SetValue(mapped, i);
							}
						}
						f.SetValue(c, dst);
					}
					else if (v is IList && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)
						&& typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
					{
						IList src = (IList)v;
						IList dst = (IList)Activator.CreateInstance(v.GetType());
						foreach (object item in src)
						{
							Object o = item as Object;
							Object mapped;
							if (!ReferenceEquals(o, null) && map.TryGetValue(o, out mapped))
							{
								dst.Add(mapped);
							}
							else
							{
								dst.Add(item);
							}
						}
						f.SetValue(c, dst);
					}
				}
			}
		}
	}

	/// <summary>Prints each message as one line on the console.</summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine("[Log] " + _Line(message));
		}

		public static void LogWarning(object message)
		{
			Console.Out.WriteLine("[Warning] " + _Line(message));
		}

		public static void LogError(object message)
		{
			Console.Out.WriteLine("[Error] " + _Line(message));
		}

		public static void LogException(Exception exception)
		{
			Console.Out.WriteLine("[Exception] " + _Line(exception));
		}

		private static string _Line(object message)
		{
			if (message == null)
			{
				return "Null";
			}
			Exception e = message as Exception;
			if (e != null)
			{
				// Only the type, the message and at most two stack frames are printed, where Unity
				// logs the full stack trace.
				string where = "";
				if (e.StackTrace != null)
				{
					// The first frame, and the first frame of the game's own code when that is deeper.
					string[] frames = e.StackTrace.Split('\n');
					where = " " + frames[0].Trim();
					foreach (string frame in frames)
					{
						if (frame.Contains(" in /") && !frame.Contains("/stubs/"))
						{
							if (frame != frames[0]) where += " ... " + frame.Trim();
							break;
						}
					}
				}
				return e.GetType().FullName + ": " + e.Message + where;
			}
			// Line breaks become a backslash and an n, so a message never spans lines, unlike
			// Unity, which keeps them.
			return message.ToString().Replace("\r", "").Replace("\n", "\\n");
		}
	}

	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute
	{
	}
}
