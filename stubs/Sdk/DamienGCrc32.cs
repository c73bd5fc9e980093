// Stand-in for DamienG's Crc32 (DamienG.Security.Cryptography): a HashAlgorithm computing the
// IEEE CRC-32 through the served System.IO.Hashing.Crc32, returned big-endian as DamienG does.
using System;
using System.Security.Cryptography;

namespace DamienG.Security.Cryptography
{
	public sealed class Crc32 : HashAlgorithm
	{
		private System.IO.Hashing.Crc32 m_crc = new System.IO.Hashing.Crc32();

		public Crc32()
		{
			HashSizeValue = 32;
		}

		public override void Initialize()
		{
			m_crc.Reset();
		}

		protected override void HashCore(byte[] array, int ibStart, int cbSize)
		{
			m_crc.Append(new ReadOnlySpan<byte>(array, ibStart, cbSize));
		}

		protected override byte[] HashFinal()
		{
			// System.IO.Hashing gives the CRC little-endian; DamienG gives it big-endian.
			byte[] hash = m_crc.GetHashAndReset();
			Array.Reverse(hash);
			return hash;
		}
	}
}
