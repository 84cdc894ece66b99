using System.Text;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// MacRomanEncoding: the Mac OS Roman code page.
	/// </summary>
	internal class MacRomanEncoding : CharTableEncoding
	{
		private static readonly MacRomanEncoding macRoman = new MacRomanEncoding();

		internal MacRomanEncoding()
		{
			byte[] codes = new byte[256];
			for (int i = 0; i < 256; i++)
			{
				byteTable[i] = (byte)i;
				codes[i] = (byte)i;
			}
			charTable = CodePagesEncodingProvider.Instance.GetEncoding(10000).GetString(codes);
		}

		/// <summary>
		/// The shared instance.
		/// </summary>
		internal static MacRomanEncoding Instance
		{
			get { return macRoman; }
		}
	}
}
