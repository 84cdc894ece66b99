namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// A code space range of a CMap: codes of a given length in bytes from low to high.
	/// </summary>
	internal class CodeSpaceRange
	{
		private ushort codeLength;
		private ushort low;
		private ushort high;

		internal CodeSpaceRange(ushort codeLength, ushort low, ushort high)
		{
			this.codeLength = codeLength;
			this.low = low;
			this.high = high;
		}

		/// <summary>
		/// The length of the codes in bytes.
		/// </summary>
		internal ushort CodeLength
		{
			get { return codeLength; }
		}

		/// <summary>
		/// The lowest code.
		/// </summary>
		internal ushort Low
		{
			get { return low; }
		}

		/// <summary>
		/// The highest code.
		/// </summary>
		internal ushort High
		{
			get { return high; }
		}
	}
}
