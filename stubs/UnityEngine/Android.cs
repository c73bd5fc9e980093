// Stand-in for the Unity engine: the Java bridge to the device's Android plug-ins. There is no Java
// here: each call is logged and answers a default value (a dummy object where an object is asked for).
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		private readonly string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
			Debug.Log("AndroidJava: new " + className + _Args(args));
		}

		public void Call(string methodName, params object[] args)
		{
			Debug.Log("AndroidJava: " + m_className + "." + methodName + _Args(args));
			// The activity's runOnUiThread runs the runnable it is given.
			if (methodName == "runOnUiThread" && args != null && args.Length == 1 && args[0] is AndroidJavaRunnable)
			{
				((AndroidJavaRunnable)args[0])();
			}
		}

		public T Call<T>(string methodName, params object[] args)
		{
			Debug.Log("AndroidJava: " + m_className + "." + methodName + _Args(args));
			return _Default<T>(methodName);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Debug.Log("AndroidJava: static " + m_className + "." + methodName + _Args(args));
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			Debug.Log("AndroidJava: static " + m_className + "." + methodName + _Args(args));
			return _Default<T>(methodName);
		}

		public T GetStatic<T>(string fieldName)
		{
			Debug.Log("AndroidJava: static field " + m_className + "." + fieldName);
			return _Default<T>(fieldName);
		}

		public void Dispose()
		{
		}

		private T _Default<T>(string member)
		{
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
			{
				return (T)(object)new AndroidJavaObject(m_className + "." + member);
			}
			return default(T);
		}

		private static string _Args(object[] args)
		{
			if (args == null || args.Length == 0)
			{
				return "()";
			}
			string[] parts = new string[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				parts[i] = args[i] == null ? "null" : args[i].ToString();
			}
			return "(" + string.Join(", ", parts) + ")";
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
