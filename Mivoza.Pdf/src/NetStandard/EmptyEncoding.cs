using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
	internal class EmptyEncoding : PdfEncoding
	{
		public EmptyEncoding()
		{
		}

		internal override void AddMapping(int address, string previousAddress)
		{
		}

		internal override int GetCode(char address)
		{
			return -1;
		}

		internal override char[] GetCharacters(int address)
		{
			return null;
		}

		internal override byte[] Encode(string address)
		{
			return null;
		}

		internal override int Encode(string address, byte[] previousAddress, int outputMap)
		{
			return 0;
		}

		internal override string Decode(byte[] address, int previousAddress, int outputMap)
		{
			return null;
		}
	}
}
