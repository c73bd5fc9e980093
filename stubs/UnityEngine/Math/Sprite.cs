// Stand-in for the Unity engine's value types and textures: a sprite, a rectangle of a texture
// with a pivot. Nothing is drawn; its sizes are computed as Unity does.
namespace UnityEngine
{
	public class Sprite : Object
	{
		private Texture2D m_texture = null;
		private Rect m_rect = new Rect();
		private Vector2 m_pivot = Vector2.zero;
		private float m_pixelsPerUnit = 100f;

		/// <summary>
		/// A blank sprite with no texture and no size.
		/// </summary>
		public Sprite() { }

		/// <summary>
		/// pivot is relative to the rectangle (0.5, 0.5 is its centre).
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite sprite = new Sprite();
			sprite.m_texture = texture;
			sprite.m_rect = rect;
			sprite.m_pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite.m_pixelsPerUnit = pixelsPerUnit;
			return sprite;
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public Texture2D texture { get { return m_texture; } }
		public Rect rect { get { return m_rect; } }

		/// <summary>
		/// The box in the sprite's own units, around its pivot; 0.2 deep, as in Unity.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_rect.width / m_pixelsPerUnit, m_rect.height / m_pixelsPerUnit, 0.2f);
				Vector3 center = new Vector3((m_rect.width * 0.5f - m_pivot.x) / m_pixelsPerUnit, (m_rect.height * 0.5f - m_pivot.y) / m_pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
	}
}
