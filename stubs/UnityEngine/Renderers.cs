// Stand-in for the Unity engine: renderers, text meshes, materials, animators, 2D colliders, particles
// and audio. Nothing is drawn or played; each holds its values, and bounds follow the transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Renderer : Component
	{
		private Material m_material;

		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;

		/// <summary>As in Unity, reading the material of a renderer that has none gives a fresh one.</summary>
		public Material material
		{
			get
			{
				if (m_material == null)
				{
					m_material = new Material();
				}
				return m_material;
			}
			set { m_material = value; }
		}

		internal virtual Bounds _LocalBounds()
		{
			// Unity measures the drawn mesh or sprite; here a renderer with no shape of its own is
			// a fixed 1 by 1 square at its origin.
			return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
		}

		/// <summary>World bounds: the local bounds placed by the transform and sized by its lossy scale.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds local = _LocalBounds();
				Vector3 s = transform.lossyScale;
				// Rotation is ignored: the box is only scaled and moved, where Unity gives the
				// axis-aligned box around the rotated shape.
				Vector3 size = new Vector3(Mathf.Abs(local.size.x * s.x), Mathf.Abs(local.size.y * s.y), Mathf.Abs(local.size.z * s.z));
				return new Bounds(transform.TransformPoint(local.center), size);
			}
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		internal override Bounds _LocalBounds()
		{
			return sprite == null ? base._LocalBounds() : sprite.bounds;
		}
	}

	public sealed class MeshRenderer : Renderer
	{
		// Legacy Unity-4 name.
		public bool castShadows = true;
		public bool receiveShadows = true;
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}

	public sealed class ParticleSystem : Component
	{
		internal override void _OnAdded()
		{
			if (gameObject._Find(typeof(Renderer)) == null)
			{
				gameObject.AddComponent<ParticleSystemRenderer>();
			}
		}
	}

	public enum TextAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public sealed class Font : Object
	{
		private Font()
		{
		}
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public Font font;
		public TextAlignment alignment = TextAlignment.Left;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public float characterSize = 1f;
		public int fontSize;

		internal override void _OnAdded()
		{
			if (gameObject._Find(typeof(MeshRenderer)) == null)
			{
				gameObject.AddComponent<MeshRenderer>();
			}
		}
	}

	public sealed class Shader : Object
	{
		private Shader()
		{
		}

		/// <summary>
		/// Does nothing here, where Unity loads every shader ahead of time.
		/// </summary>
		public static void WarmupAllShaders()
		{
		}
	}

	public class Material : Object
	{
		public Shader shader;

		internal Material()
		{
		}
	}

	public struct AnimatorStateInfo
	{
		internal string m_name;

		public float normalizedTime;
		public float length;

		public bool IsName(string name)
		{
			return m_name == name;
		}
	}

	/// <summary>
	/// Keeps the state last played; every state lasts one second of game time.
	/// </summary>
	public sealed class Animator : Behaviour
	{
		private const float STATE_LENGTH = 1f;

		private string m_state = "";
		private float m_normalizedTime;

		public float speed = 1f;
		public float playbackTime;

		internal override void _OnAdded()
		{
			EngineHost._RegisterAnimator(this);
		}

		internal override void _OnCloned()
		{
			EngineHost._RegisterAnimator(this);
		}

		public void Play(string stateName)
		{
			Play(stateName, -1, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer)
		{
			Play(stateName, layer, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (m_state == stateName && float.IsNegativeInfinity(normalizedTime))
			{
				return;
			}
			m_state = stateName;
			m_normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			// The layer index is ignored here, where Unity reports the state of the layer asked
			// for.
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_name = m_state;
			info.normalizedTime = m_normalizedTime;
			info.length = STATE_LENGTH;
			return info;
		}

		internal void _Advance(float dt)
		{
			m_normalizedTime += dt * speed / STATE_LENGTH;
		}
	}

	// Legacy Unity-4 animation component.
	public sealed class Animation : Behaviour
	{
	}

	public class Collider2D : Behaviour
	{
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 offset = Vector2.zero;
		public Vector2 size = Vector2.one;

		// Legacy Unity-4 name of offset.
		public Vector2 center
		{
			get { return offset; }
			set { offset = value; }
		}

		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 c = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));
				return new Bounds(c, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
			}
		}
	}

	public sealed class AudioClip : Object
	{
		private AudioClip()
		{
		}
	}

	public sealed class AudioSource : Behaviour
	{
		private bool m_playing;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;

		public bool isPlaying { get { return m_playing; } }

		public void Play()
		{
			// isPlaying then stays true until Pause or Stop; in Unity it turns false when a clip
			// that does not loop ends.
			m_playing = clip != null;
		}

		public void Pause()
		{
			m_playing = false;
		}

		public void Stop()
		{
			m_playing = false;
		}
	}

	public sealed class AudioListener : Behaviour
	{
	}

	public static class LayerMask
	{
		public static int NameToLayer(string layerName)
		{
			switch (layerName)
			{
				case "Default": return 0;
				case "TransparentFX": return 1;
				case "Ignore Raycast": return 2;
				case "Water": return 4;
				case "UI": return 5;
			}
			return -1;
		}
	}
}
