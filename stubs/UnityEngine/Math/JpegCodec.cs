// Stand-in for the Unity engine's value types and textures: the JPEG writer and reader behind
// Texture2D.EncodeToJPG and LoadImage. It writes baseline JPEG (YCbCr, no subsampling, the standard
// tables of the JPEG specification, Annex K) and reads baseline Huffman JPEGs with one scan.
using System;
using System.IO;

namespace UnityEngine
{
	internal static class JpegCodec
	{
		// Position k in zigzag order -> index in the 8x8 block (row * 8 + column).
		private static readonly byte[] s_zigzag = {
			0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
			35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };

		private static readonly byte[] s_lumaQuant = {
			16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
			18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };

		private static readonly byte[] s_chromaQuant = {
			17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };

		private static readonly byte[] s_dcLumaBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
		private static readonly byte[] s_dcChromaBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
		private static readonly byte[] s_dcValues = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };

		private static readonly byte[] s_acLumaBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
		private static readonly byte[] s_acLumaValues = {
			0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07, 0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08,
			0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0, 0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
			0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59,
			0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
			0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6,
			0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
			0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa };

		private static readonly byte[] s_acChromaBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
		private static readonly byte[] s_acChromaValues = {
			0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71, 0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91,
			0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0, 0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
			0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58,
			0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
			0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4,
			0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
			0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa };

		// s_cos[u * 8 + x] = C(u) / 2 * cos((2x + 1) u pi / 16): the orthonormal 8-point DCT.
		private static readonly double[] s_cos = _CosTable();

		private static double[] _CosTable()
		{
			double[] c = new double[64];
			for (int u = 0; u < 8; u++)
			{
				for (int x = 0; x < 8; x++)
					c[u * 8 + x] = (u == 0 ? Math.Sqrt(0.125) : 0.5) * Math.Cos((2 * x + 1) * u * Math.PI / 16.0);
			}
			return c;
		}

		// ---------------------------------------------------------------- writing

		public static byte[] Encode(Color32[] pixels, int width, int height, int quality)
		{
			quality = Math.Clamp(quality, 1, 100);
			int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
			int[] lumaQ = _ScaleQuant(s_lumaQuant, scale);
			int[] chromaQ = _ScaleQuant(s_chromaQuant, scale);

			MemoryStream s = new MemoryStream();
			s.WriteByte(0xFF);
			s.WriteByte(0xD8);
			_Segment(s, 0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
			byte[] dqt = new byte[130];
			dqt[65] = 1;
			for (int k = 0; k < 64; k++)
			{
				dqt[1 + k] = (byte)lumaQ[s_zigzag[k]];
				dqt[66 + k] = (byte)chromaQ[s_zigzag[k]];
			}
			_Segment(s, 0xDB, dqt);
			_Segment(s, 0xC0, new byte[] { 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 });
			MemoryStream dht = new MemoryStream();
			_HuffmanSpec(dht, 0x00, s_dcLumaBits, s_dcValues);
			_HuffmanSpec(dht, 0x10, s_acLumaBits, s_acLumaValues);
			_HuffmanSpec(dht, 0x01, s_dcChromaBits, s_dcValues);
			_HuffmanSpec(dht, 0x11, s_acChromaBits, s_acChromaValues);
			_Segment(s, 0xC4, dht.ToArray());
			_Segment(s, 0xDA, new byte[] { 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 });

			int[][] dcLuma = _Codes(s_dcLumaBits, s_dcValues), acLuma = _Codes(s_acLumaBits, s_acLumaValues);
			int[][] dcChroma = _Codes(s_dcChromaBits, s_dcValues), acChroma = _Codes(s_acChromaBits, s_acChromaValues);
			BitWriter bits = new BitWriter(s);
			int predY = 0, predCb = 0, predCr = 0;
			double[] blockY = new double[64], blockCb = new double[64], blockCr = new double[64];
			for (int by = 0; by * 8 < height; by++)
			{
				for (int bx = 0; bx * 8 < width; bx++)
				{
					for (int i = 0; i < 64; i++)
					{
						// JPEG rows go from the top; edge pixels fill the blocks past the image.
						int row = Math.Min(by * 8 + i / 8, height - 1);
						int col = Math.Min(bx * 8 + i % 8, width - 1);
						Color32 c = pixels[(height - 1 - row) * width + col];
						blockY[i] = 0.299 * c.r + 0.587 * c.g + 0.114 * c.b - 128.0;
						blockCb[i] = -0.168736 * c.r - 0.331264 * c.g + 0.5 * c.b;
						blockCr[i] = 0.5 * c.r - 0.418688 * c.g - 0.081312 * c.b;
					}
					_EncodeBlock(bits, blockY, lumaQ, ref predY, dcLuma, acLuma);
					_EncodeBlock(bits, blockCb, chromaQ, ref predCb, dcChroma, acChroma);
					_EncodeBlock(bits, blockCr, chromaQ, ref predCr, dcChroma, acChroma);
				}
			}
			bits.Flush();
			s.WriteByte(0xFF);
			s.WriteByte(0xD9);
			return s.ToArray();
		}

		private static int[] _ScaleQuant(byte[] table, int scale)
		{
			int[] q = new int[64];
			for (int i = 0; i < 64; i++)
				q[i] = Math.Clamp((table[i] * scale + 50) / 100, 1, 255);
			return q;
		}

		private static void _Segment(Stream s, int marker, byte[] body)
		{
			s.WriteByte(0xFF);
			s.WriteByte((byte)marker);
			s.WriteByte((byte)((body.Length + 2) >> 8));
			s.WriteByte((byte)(body.Length + 2));
			s.Write(body, 0, body.Length);
		}

		private static void _HuffmanSpec(Stream s, int classAndId, byte[] bits, byte[] values)
		{
			s.WriteByte((byte)classAndId);
			s.Write(bits, 0, 16);
			s.Write(values, 0, values.Length);
		}

		// Canonical Huffman codes: [0][symbol] = code, [1][symbol] = length.
		private static int[][] _Codes(byte[] bits, byte[] values)
		{
			int[][] table = { new int[256], new int[256] };
			int code = 0, k = 0;
			for (int length = 1; length <= 16; length++)
			{
				for (int i = 0; i < bits[length - 1]; i++, k++, code++)
				{
					table[0][values[k]] = code;
					table[1][values[k]] = length;
				}
				code <<= 1;
			}
			return table;
		}

		private static void _EncodeBlock(BitWriter bits, double[] block, int[] quant, ref int pred, int[][] dc, int[][] ac)
		{
			double[] coef = new double[64];
			_Transform(block, coef, false);
			int[] zz = new int[64];
			for (int k = 0; k < 64; k++)
				zz[k] = (int)Math.Round(coef[s_zigzag[k]] / quant[s_zigzag[k]]);

			int diff = zz[0] - pred;
			pred = zz[0];
			int size = _Category(diff);
			bits.Write(dc[0][size], dc[1][size]);
			bits.Write(_Amplitude(diff, size), size);

			int run = 0;
			for (int k = 1; k < 64; k++)
			{
				if (zz[k] == 0)
				{
					run++;
					continue;
				}
				for (; run > 15; run -= 16)
					bits.Write(ac[0][0xF0], ac[1][0xF0]);
				size = _Category(zz[k]);
				int symbol = (run << 4) | size;
				bits.Write(ac[0][symbol], ac[1][symbol]);
				bits.Write(_Amplitude(zz[k], size), size);
				run = 0;
			}
			if (run > 0)
				bits.Write(ac[0][0x00], ac[1][0x00]); // end of block
		}

		private static int _Category(int v)
		{
			v = Math.Abs(v);
			int n = 0;
			for (; v > 0; v >>= 1)
				n++;
			return n;
		}

		private static int _Amplitude(int v, int size)
		{
			return v < 0 ? v + (1 << size) - 1 : v;
		}

		// Forward (a, natural order -> coefficients) or inverse 2D DCT of an 8x8 block.
		private static void _Transform(double[] input, double[] output, bool inverse)
		{
			double[] tmp = new double[64];
			for (int r = 0; r < 8; r++)
			{
				for (int j = 0; j < 8; j++)
				{
					double sum = 0.0;
					for (int i = 0; i < 8; i++)
						sum += input[r * 8 + i] * (inverse ? s_cos[i * 8 + j] : s_cos[j * 8 + i]);
					tmp[r * 8 + j] = sum;
				}
			}
			for (int c = 0; c < 8; c++)
			{
				for (int j = 0; j < 8; j++)
				{
					double sum = 0.0;
					for (int i = 0; i < 8; i++)
						sum += tmp[i * 8 + c] * (inverse ? s_cos[i * 8 + j] : s_cos[j * 8 + i]);
					output[j * 8 + c] = sum;
				}
			}
		}

		private sealed class BitWriter
		{
			private readonly Stream m_stream;
			private int m_buffer = 0;
			private int m_count = 0;

			public BitWriter(Stream stream) { m_stream = stream; }

			public void Write(int value, int length)
			{
				m_buffer = (m_buffer << length) | (value & ((1 << length) - 1));
				m_count += length;
				while (m_count >= 8)
				{
					int b = (m_buffer >> (m_count - 8)) & 0xFF;
					m_stream.WriteByte((byte)b);
					if (b == 0xFF)
						m_stream.WriteByte(0); // byte stuffing
					m_count -= 8;
				}
				m_buffer &= (1 << m_count) - 1;
			}

			// The last byte is padded with 1 bits.
			public void Flush()
			{
				if (m_count > 0)
					Write((1 << (8 - m_count)) - 1, 8 - m_count);
			}
		}

		// ---------------------------------------------------------------- reading

		/// <summary>
		/// Decodes to bottom-row-first pixels. False for progressive, arithmetic-coded, CMYK,
		/// multi-scan or damaged files.
		/// </summary>
		public static bool TryDecode(byte[] data, out int width, out int height, out Color32[] pixels)
		{
			width = height = 0;
			pixels = null;
			if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
				return false;
			try
			{
				return _Decode(data, ref width, ref height, ref pixels);
			}
			catch (IndexOutOfRangeException)
			{
				return false; // truncated
			}
		}

		private static bool _Decode(byte[] data, ref int width, ref int height, ref Color32[] pixels)
		{
			int[][] quant = new int[4][];
			Huffman[] dcTables = new Huffman[4], acTables = new Huffman[4];
			int count = 0, restartInterval = 0;
			int[] ids = null, hs = null, vs = null, tq = null;
			int p = 2;
			while (true)
			{
				if (data[p] != 0xFF)
					return false;
				int marker = data[p + 1];
				if (marker == 0xFF)
				{
					p++;
					continue;
				}
				int end = p + 2 + ((data[p + 2] << 8) | data[p + 3]);
				int q = p + 4;
				if (marker == 0xDB)
				{
					for (; q < end; )
					{
						int precision = data[q] >> 4, id = data[q] & 15;
						q++;
						quant[id] = new int[64];
						for (int k = 0; k < 64; k++, q += precision == 0 ? 1 : 2)
							quant[id][k] = precision == 0 ? data[q] : (data[q] << 8) | data[q + 1];
					}
				}
				else if (marker == 0xC4)
				{
					for (; q < end; )
					{
						int tableClass = data[q] >> 4, id = data[q] & 15;
						byte[] bits = new byte[16];
						Array.Copy(data, q + 1, bits, 0, 16);
						int n = 0;
						foreach (byte b in bits)
							n += b;
						byte[] values = new byte[n];
						Array.Copy(data, q + 17, values, 0, n);
						(tableClass == 0 ? dcTables : acTables)[id] = new Huffman(bits, values);
						q += 17 + n;
					}
				}
				else if (marker == 0xC0 || marker == 0xC1)
				{
					height = (data[q + 1] << 8) | data[q + 2];
					width = (data[q + 3] << 8) | data[q + 4];
					count = data[q + 5];
					ids = new int[count];
					hs = new int[count];
					vs = new int[count];
					tq = new int[count];
					for (int i = 0; i < count; i++)
					{
						ids[i] = data[q + 6 + i * 3];
						hs[i] = data[q + 7 + i * 3] >> 4;
						vs[i] = data[q + 7 + i * 3] & 15;
						tq[i] = data[q + 8 + i * 3];
					}
				}
				else if (marker >= 0xC2 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					return false; // progressive, lossless or arithmetic coding
				else if (marker == 0xDD)
					restartInterval = (data[q] << 8) | data[q + 1];
				else if (marker == 0xDA)
				{
					if (ids == null || data[q] != count || (count != 1 && count != 3) || width <= 0 || height <= 0)
						return false;
					Huffman[] dc = new Huffman[count], ac = new Huffman[count];
					for (int i = 0; i < count; i++)
					{
						if (data[q + 1 + i * 2] != ids[i])
							return false;
						dc[i] = dcTables[data[q + 2 + i * 2] >> 4];
						ac[i] = acTables[data[q + 2 + i * 2] & 15];
						if (dc[i] == null || ac[i] == null || quant[tq[i]] == null)
							return false;
					}
					return _DecodeScan(data, end, width, height, hs, vs, tq, quant, dc, ac, restartInterval, ref pixels);
				}
				else if (marker == 0xD9)
					return false;
				p = end;
			}
		}

		private static bool _DecodeScan(byte[] data, int start, int width, int height, int[] hs, int[] vs, int[] tq, int[][] quant,
			Huffman[] dc, Huffman[] ac, int restartInterval, ref Color32[] pixels)
		{
			int count = hs.Length;
			int hMax = 1, vMax = 1;
			for (int i = 0; i < count; i++)
			{
				hMax = Math.Max(hMax, hs[i]);
				vMax = Math.Max(vMax, vs[i]);
			}
			int mcusX = (width + 8 * hMax - 1) / (8 * hMax);
			int mcusY = (height + 8 * vMax - 1) / (8 * vMax);
			if (count == 1)
			{
				// One component alone is not interleaved: each block is a unit of its own.
				hs[0] = vs[0] = hMax = vMax = 1;
				mcusX = (width + 7) / 8;
				mcusY = (height + 7) / 8;
			}
			int[] planeWidth = new int[count];
			byte[][] planes = new byte[count][];
			for (int i = 0; i < count; i++)
			{
				planeWidth[i] = mcusX * hs[i] * 8;
				planes[i] = new byte[planeWidth[i] * mcusY * vs[i] * 8];
			}

			BitReader bits = new BitReader(data, start);
			int[] pred = new int[count];
			double[] coef = new double[64], block = new double[64];
			for (int m = 0; m < mcusX * mcusY; m++)
			{
				if (restartInterval > 0 && m > 0 && m % restartInterval == 0)
				{
					bits.Restart();
					Array.Clear(pred);
				}
				int mx = m % mcusX, my = m / mcusX;
				for (int i = 0; i < count; i++)
				{
					for (int v = 0; v < vs[i]; v++)
					{
						for (int h = 0; h < hs[i]; h++)
						{
							Array.Clear(coef);
							int t = dc[i].Decode(bits);
							if (t < 0)
								return false;
							pred[i] += bits.Receive(t);
							coef[0] = pred[i] * quant[tq[i]][0];
							for (int k = 1; k < 64; k++)
							{
								int rs = ac[i].Decode(bits);
								if (rs < 0)
									return false;
								if ((rs & 15) == 0)
								{
									if (rs != 0xF0)
										break; // end of block
									k += 15;
									continue;
								}
								k += rs >> 4;
								if (k > 63)
									return false;
								coef[s_zigzag[k]] = bits.Receive(rs & 15) * quant[tq[i]][k];
							}
							_Transform(coef, block, true);
							int x0 = (mx * hs[i] + h) * 8, y0 = (my * vs[i] + v) * 8;
							for (int j = 0; j < 64; j++)
								planes[i][(y0 + j / 8) * planeWidth[i] + x0 + j % 8] = (byte)Math.Clamp((int)Math.Round(block[j] + 128.0), 0, 255);
						}
					}
				}
			}

			pixels = new Color32[width * height];
			for (int row = 0; row < height; row++)
			{
				for (int x = 0; x < width; x++)
				{
					double yy = planes[0][(row * vs[0] / vMax) * planeWidth[0] + x * hs[0] / hMax];
					Color32 c;
					if (count == 1)
						c = new Color32((byte)yy, (byte)yy, (byte)yy, 255);
					else
					{
						double cb = planes[1][(row * vs[1] / vMax) * planeWidth[1] + x * hs[1] / hMax] - 128.0;
						double cr = planes[2][(row * vs[2] / vMax) * planeWidth[2] + x * hs[2] / hMax] - 128.0;
						c = new Color32(_Byte(yy + 1.402 * cr), _Byte(yy - 0.344136 * cb - 0.714136 * cr), _Byte(yy + 1.772 * cb), 255);
					}
					pixels[(height - 1 - row) * width + x] = c;
				}
			}
			return true;
		}

		private static byte _Byte(double v)
		{
			return (byte)Math.Clamp((int)Math.Round(v), 0, 255);
		}

		private sealed class Huffman
		{
			private readonly int[] m_maxCode = new int[17];
			private readonly int[] m_minCode = new int[17];
			private readonly int[] m_first = new int[17];
			private readonly byte[] m_values;

			public Huffman(byte[] bits, byte[] values)
			{
				m_values = values;
				int code = 0, k = 0;
				for (int length = 1; length <= 16; length++)
				{
					m_first[length] = k;
					m_minCode[length] = code;
					code += bits[length - 1];
					k += bits[length - 1];
					m_maxCode[length] = bits[length - 1] > 0 ? code - 1 : -1;
					code <<= 1;
				}
			}

			// The next symbol, or -1 for a code that is not in the table.
			public int Decode(BitReader bits)
			{
				int code = 0;
				for (int length = 1; length <= 16; length++)
				{
					code = (code << 1) | bits.Bit();
					if (code <= m_maxCode[length])
						return m_values[m_first[length] + code - m_minCode[length]];
				}
				return -1;
			}
		}

		private sealed class BitReader
		{
			private readonly byte[] m_data;
			private int m_pos;
			private int m_byte = 0;
			private int m_left = 0;

			public BitReader(byte[] data, int pos)
			{
				m_data = data;
				m_pos = pos;
			}

			public int Bit()
			{
				if (m_left == 0)
				{
					m_byte = _NextByte();
					m_left = 8;
				}
				m_left--;
				return (m_byte >> m_left) & 1;
			}

			// s bits as a signed value.
			public int Receive(int s)
			{
				int v = 0;
				for (int i = 0; i < s; i++)
					v = (v << 1) | Bit();
				if (s > 0 && v < (1 << (s - 1)))
					v -= (1 << s) - 1;
				return v;
			}

			// Past a marker or the end, the data reads as zeros.
			private int _NextByte()
			{
				if (m_pos >= m_data.Length)
					return 0;
				int b = m_data[m_pos];
				if (b == 0xFF)
				{
					if (m_pos + 1 < m_data.Length && m_data[m_pos + 1] == 0)
					{
						m_pos += 2;
						return 0xFF;
					}
					return 0;
				}
				m_pos++;
				return b;
			}

			// Drops the bits left in the byte and steps over the next restart marker.
			public void Restart()
			{
				m_left = 0;
				while (m_pos + 1 < m_data.Length && !(m_data[m_pos] == 0xFF && m_data[m_pos + 1] >= 0xD0 && m_data[m_pos + 1] <= 0xD7))
					m_pos++;
				m_pos += 2;
			}
		}
	}
}
