namespace PRIRORA.Security
{
	/// <summary>
	/// An int that is not kept as itself in memory: it is stored XORed with a key of its own,
	/// drawn when the value is set. Two plain ints, so the struct stays blittable.
	/// </summary>
	public struct SecureInt
	{
		private static readonly System.Random s_random = new System.Random();

		private int m_key;
		private int m_obscured;

		public SecureInt(int value)
		{
			lock (s_random)
			{
				m_key = s_random.Next(int.MinValue, int.MaxValue);
			}
			m_obscured = value ^ m_key;
		}

		public int Value
		{
			get { return m_obscured ^ m_key; }
		}

		public static implicit operator SecureInt(int value)
		{
			return new SecureInt(value);
		}

		public static implicit operator int(SecureInt secureInt)
		{
			return secureInt.Value;
		}

		public override bool Equals(object obj)
		{
			if (obj is SecureInt) return ((SecureInt)obj).Value == Value;
			return false;
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value.ToString();
		}
	}
}
