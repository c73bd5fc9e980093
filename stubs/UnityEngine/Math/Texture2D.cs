// Stand-in for the Unity engine's value types and textures: a 2D texture that keeps its pixels in
// memory (index = y * width + x, row 0 at the bottom) and encodes and decodes real PNG and JPEG
// bytes through the served StbImageWriteSharp and StbImageSharp. Nothing is uploaded to a graphics card.
using System;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private TextureFormat m_format;
		private Color32[] m_pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_format = format;
			_Allocate(width, height);
		}

		public TextureFormat format { get { return m_format; } }

		private void _Allocate(int width, int height)
		{
			m_width = Math.Max(0, width);
			m_height = Math.Max(0, height);
			m_pixels = new Color32[m_width * m_height];
			if (m_format == TextureFormat.RGB24)
			{
				for (int i = 0; i < m_pixels.Length; i++)
					m_pixels[i].a = 255;
			}
		}

		// A format without alpha stores every pixel opaque.
		private Color32 _Stored(Color32 c)
		{
			if (m_format == TextureFormat.RGB24)
				c.a = 255;
			return c;
		}

		// Coordinates outside the texture repeat it, as the default wrap mode does.
		private int _Index(int x, int y)
		{
			x %= m_width;
			if (x < 0)
				x += m_width;
			y %= m_height;
			if (y < 0)
				y += m_height;
			return y * m_width + x;
		}

		public Color GetPixel(int x, int y)
		{
			if (m_pixels.Length == 0)
				return new Color(0f, 0f, 0f, 0f);
			return m_pixels[_Index(x, y)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (m_pixels.Length == 0)
				return;
			m_pixels[_Index(x, y)] = _Stored(color);
		}

		public Color[] GetPixels()
		{
			Color[] result = new Color[m_pixels.Length];
			for (int i = 0; i < result.Length; i++)
				result[i] = m_pixels[i];
			return result;
		}

		public void SetPixels(Color[] colors)
		{
			_CheckCount(colors.Length);
			for (int i = 0; i < m_pixels.Length; i++)
				m_pixels[i] = _Stored(colors[i]);
		}

		public Color32[] GetPixels32(int miplevel = 0)
		{
			return (Color32[])m_pixels.Clone();
		}

		public void SetPixels32(Color32[] colors, int miplevel = 0)
		{
			_CheckCount(colors.Length);
			for (int i = 0; i < m_pixels.Length; i++)
				m_pixels[i] = _Stored(colors[i]);
		}

		private void _CheckCount(int count)
		{
			if (count < m_pixels.Length)
				throw new ArgumentException("SetPixels called with invalid number of pixels in the array");
		}

		/// <summary>
		/// Uploads the pixels to the graphics card in Unity; here the pixels are already live.
		/// </summary>
		public void Apply() { }

		/// <summary>
		/// Changes the size; as in Unity, the pixels after a resize are not kept (they are cleared).
		/// </summary>
		public bool Resize(int width, int height)
		{
			_Allocate(width, height);
			return true;
		}

		/// <summary>
		/// Copies a screen rectangle into the texture at (destX, destY). Nothing is rendered here,
		/// so the screen holds only the camera's black background.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int w = (int)source.width;
			int h = (int)source.height;
			Color32 background = new Color32(0, 0, 0, 255);
			for (int y = 0; y < h; y++)
			{
				int ty = destY + y;
				if (ty < 0 || ty >= m_height)
					continue;
				for (int x = 0; x < w; x++)
				{
					int tx = destX + x;
					if (tx >= 0 && tx < m_width)
						m_pixels[ty * m_width + tx] = background;
				}
			}
		}

		public byte[] EncodeToPNG()
		{
			bool alpha = m_format != TextureFormat.RGB24;
			return _Encode(alpha, (writer, data, components, stream) => writer.WritePng(data, m_width, m_height, components, stream));
		}

		/// <summary>
		/// Baseline JPEG at the given quality (1..100); alpha is dropped.
		/// </summary>
		public byte[] EncodeToJPG(int quality)
		{
			return _Encode(false, (writer, data, components, stream) => writer.WriteJpg(data, m_width, m_height, components, stream, quality));
		}

		/// <summary>
		/// Reads PNG or JPEG bytes and takes the image's size: ARGB32 for a PNG, RGB24 for a JPEG.
		/// Bytes that can't be decoded leave a blank 2x2 texture and return false.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			StbImageSharp.ImageResult image;
			try
			{
				image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				_Allocate(2, 2);
				return false;
			}
			bool isPng = data.Length > 4 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
			m_format = isPng ? TextureFormat.ARGB32 : TextureFormat.RGB24;
			_Allocate(image.Width, image.Height);
			// Image files run from the top row down; the texture's row 0 is the bottom.
			for (int y = 0; y < m_height; y++)
			{
				for (int x = 0; x < m_width; x++)
				{
					int i = ((m_height - 1 - y) * m_width + x) * 4;
					m_pixels[y * m_width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
				}
			}
			return true;
		}

		/// <summary>The pixels from the top row down, as image files hold them, handed to the served image writer.</summary>
		private byte[] _Encode(bool alpha, Action<StbImageWriteSharp.ImageWriter, byte[], StbImageWriteSharp.ColorComponents, System.IO.Stream> write)
		{
			int channels = alpha ? 4 : 3;
			byte[] data = new byte[m_width * m_height * channels];
			for (int y = 0; y < m_height; y++)
			{
				for (int x = 0; x < m_width; x++)
				{
					Color32 c = m_pixels[(m_height - 1 - y) * m_width + x];
					int i = (y * m_width + x) * channels;
					data[i] = c.r;
					data[i + 1] = c.g;
					data[i + 2] = c.b;
					if (alpha) data[i + 3] = c.a;
				}
			}
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
			{
				write(new StbImageWriteSharp.ImageWriter(), data, alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, stream);
				return stream.ToArray();
			}
		}
	}
}
