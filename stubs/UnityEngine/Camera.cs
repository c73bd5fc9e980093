// Stand-in for the Unity engine: Camera, with the orthographic screen/viewport/world conversions
// computed from the camera's position, rotation, orthographic size and the screen's aspect.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		private static readonly List<Camera> s_cameras = new List<Camera>();

		public bool orthographic = true;
		public float orthographicSize = 5f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

		internal override void _OnAdded()
		{
			s_cameras.RemoveAll(c => c.m_destroyed);
			s_cameras.Add(this);
		}

		internal override void _OnCloned()
		{
			_OnAdded();
		}

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in s_cameras)
				{
					if (!c.m_destroyed && c.enabled && c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy && !c.gameObject._IsTemplate)
					{
						return c;
					}
				}
				return null;
			}
		}

		// Legacy Unity-4 name.
		public bool isOrthoGraphic
		{
			get { return orthographic; }
			set { orthographic = value; }
		}

		private static float _Aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// Always uses the orthographic mapping, even when orthographic is false; Unity projects
		/// through the perspective frustum for a perspective camera.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float halfH = orthographicSize;
			float halfW = orthographicSize * _Aspect;
			Vector3 local = new Vector3((v.x - 0.5f) * 2f * halfW, (v.y - 0.5f) * 2f * halfH, v.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			float halfH = orthographicSize;
			float halfW = orthographicSize * _Aspect;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(local.x / (2f * halfW) + 0.5f, local.y / (2f * halfH) + 0.5f, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}
}
