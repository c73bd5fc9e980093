// Stand-in for the Unity engine's value types: a 2D rectangle (x, y is the lower-left corner).
namespace UnityEngine
{
	public struct Rect
	{
		private float m_x;
		private float m_y;
		private float m_width;
		private float m_height;

		public Rect(float x, float y, float width, float height)
		{
			m_x = x;
			m_y = y;
			m_width = width;
			m_height = height;
		}

		public float x { get { return m_x; } set { m_x = value; } }
		public float y { get { return m_y; } set { m_y = value; } }
		public float width { get { return m_width; } set { m_width = value; } }
		public float height { get { return m_height; } set { m_height = value; } }

		// Setting the centre moves the rectangle and keeps its size.
		public Vector2 center
		{
			get { return new Vector2(m_x + m_width / 2f, m_y + m_height / 2f); }
			set
			{
				m_x = value.x - m_width / 2f;
				m_y = value.y - m_height / 2f;
			}
		}

		// Setting the size keeps the lower-left corner.
		public Vector2 size
		{
			get { return new Vector2(m_width, m_height); }
			set
			{
				m_width = value.x;
				m_height = value.y;
			}
		}

		public Vector2 min { get { return new Vector2(xMin, yMin); } }

		// Setting one edge keeps the opposite edge where it is.
		public float xMin
		{
			get { return System.Math.Min(m_x, m_x + m_width); }
			set
			{
				float oldXMax = xMax;
				m_x = value;
				m_width = oldXMax - m_x;
			}
		}

		public float yMin
		{
			get { return System.Math.Min(m_y, m_y + m_height); }
			set
			{
				float oldYMax = yMax;
				m_y = value;
				m_height = oldYMax - m_y;
			}
		}

		public float xMax
		{
			get { return System.Math.Max(m_x, m_x + m_width); }
			set { m_width = value - m_x; }
		}

		public float yMax
		{
			get { return System.Math.Max(m_y, m_y + m_height); }
			set { m_height = value - m_y; }
		}

		public override string ToString()
		{
			return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_width, m_height);
		}
	}
}
