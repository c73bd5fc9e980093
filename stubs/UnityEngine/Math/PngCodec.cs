// Stand-in for the Unity engine's value types and textures: the PNG writer and reader behind
// Texture2D.EncodeToPNG and LoadImage (8-bit grey, grey+alpha, RGB and RGBA, not interlaced).
using System;
using System.IO;
using System.IO.Compression;
using System.IO.Hashing;

namespace UnityEngine
{
	internal static class PngCodec
	{
		private static readonly byte[] s_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		/// <summary>
		/// pixels are bottom row first; PNG rows are written top row first.
		/// </summary>
		public static byte[] Encode(Color32[] pixels, int width, int height, bool alpha)
		{
			int channels = alpha ? 4 : 3;
			byte[] raw = new byte[height * (1 + width * channels)];
			int o = 0;
			for (int row = 0; row < height; row++)
			{
				raw[o++] = 0; // filter: none
				int src = (height - 1 - row) * width;
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[src + x];
					raw[o++] = c.r;
					raw[o++] = c.g;
					raw[o++] = c.b;
					if (alpha)
						raw[o++] = c.a;
				}
			}

			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
				z.Write(raw, 0, raw.Length);

			MemoryStream png = new MemoryStream();
			png.Write(s_signature, 0, s_signature.Length);
			byte[] header = new byte[13];
			_PutInt(header, 0, width);
			_PutInt(header, 4, height);
			header[8] = 8;                   // bit depth
			header[9] = (byte)(alpha ? 6 : 2); // colour type: RGBA or RGB
			_WriteChunk(png, "IHDR", header);
			_WriteChunk(png, "IDAT", packed.ToArray());
			_WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void _WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++)
				body[i] = (byte)type[i];
			Array.Copy(data, 0, body, 4, data.Length);
			byte[] number = new byte[4];
			_PutInt(number, 0, data.Length);
			s.Write(number, 0, 4);
			s.Write(body, 0, body.Length);
			_PutInt(number, 0, (int)Crc32.HashToUInt32(body));
			s.Write(number, 0, 4);
		}

		private static void _PutInt(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		private static int _GetInt(byte[] b, int at)
		{
			return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
		}

		/// <summary>
		/// Decodes to bottom-row-first pixels. False for anything that is not a PNG it can read.
		/// </summary>
		public static bool TryDecode(byte[] data, out int width, out int height, out Color32[] pixels)
		{
			width = height = 0;
			pixels = null;
			if (data == null || data.Length < 8)
				return false;
			for (int i = 0; i < 8; i++)
			{
				if (data[i] != s_signature[i])
					return false;
			}

			int colourType = -1;
			MemoryStream idat = new MemoryStream();
			int p = 8;
			while (p + 8 <= data.Length)
			{
				int length = _GetInt(data, p);
				string type = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
				int body = p + 8;
				if (length < 0 || body + length > data.Length)
					return false;
				if (type == "IHDR")
				{
					width = _GetInt(data, body);
					height = _GetInt(data, body + 4);
					colourType = data[body + 9];
					if (data[body + 8] != 8 || data[body + 12] != 0)
						return false; // only 8-bit samples, not interlaced
				}
				else if (type == "IDAT")
					idat.Write(data, body, length);
				else if (type == "IEND")
					break;
				p = body + length + 4;
			}

			int channels;
			switch (colourType)
			{
				case 0: channels = 1; break;
				case 2: channels = 3; break;
				case 4: channels = 2; break;
				case 6: channels = 4; break;
				default: return false;
			}
			if (width <= 0 || height <= 0)
				return false;

			int stride = width * channels;
			byte[] raw = new byte[height * (stride + 1)];
			try
			{
				idat.Position = 0;
				using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
				{
					int got = 0, n;
					while (got < raw.Length && (n = z.Read(raw, got, raw.Length - got)) > 0)
						got += n;
					if (got < raw.Length)
						return false;
				}
			}
			catch (InvalidDataException)
			{
				return false;
			}

			byte[] prev = new byte[stride];
			byte[] cur = new byte[stride];
			pixels = new Color32[width * height];
			for (int row = 0; row < height; row++)
			{
				int at = row * (stride + 1);
				int filter = raw[at];
				for (int i = 0; i < stride; i++)
				{
					int left = i >= channels ? cur[i - channels] : 0;
					int up = prev[i];
					int upLeft = i >= channels ? prev[i - channels] : 0;
					int v = raw[at + 1 + i];
					switch (filter)
					{
						case 0: break;
						case 1: v += left; break;
						case 2: v += up; break;
						case 3: v += (left + up) >> 1; break;
						case 4: v += _Paeth(left, up, upLeft); break;
						default: return false;
					}
					cur[i] = (byte)v;
				}

				int dst = (height - 1 - row) * width;
				for (int x = 0; x < width; x++)
				{
					int s = x * channels;
					Color32 c;
					if (channels == 1)
						c = new Color32(cur[s], cur[s], cur[s], 255);
					else if (channels == 2)
						c = new Color32(cur[s], cur[s], cur[s], cur[s + 1]);
					else if (channels == 3)
						c = new Color32(cur[s], cur[s + 1], cur[s + 2], 255);
					else
						c = new Color32(cur[s], cur[s + 1], cur[s + 2], cur[s + 3]);
					pixels[dst + x] = c;
				}
				byte[] swap = prev;
				prev = cur;
				cur = swap;
			}
			return true;
		}

		private static int _Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			if (pa <= pb && pa <= pc)
				return a;
			return pb <= pc ? b : c;
		}
	}
}
