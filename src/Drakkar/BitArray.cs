namespace Drakkar
{
	/// <summary>
	/// A fixed number of flags, saved as a string of 0s and 1s.
	/// </summary>
	public class BitArray
	{
		private bool[] bits;

		public BitArray(int n)
		{
			bits = new bool[n];
		}

		public bool this[int i]
		{
			get { return bits[i]; }
			set { bits[i] = value; }
		}

		public int Lenght
		{
			get { return bits.Length; }
		}

		public override string ToString()
		{
			char[] c = new char[bits.Length];
			for (int i = 0; i < bits.Length; i++)
				c[i] = bits[i] ? '1' : '0';
			return new string(c);
		}

		public void FromString(string s)
		{
			for (int i = 0; i < bits.Length && i < s.Length; i++)
				bits[i] = s[i] == '1';
		}
	}
}
