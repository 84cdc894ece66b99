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

		internal override void SortQueue(int address, string previousAddress)
		{
		}

		internal override int OrderStream(char address)
		{
			return -1;
		}

		internal override char[] FreeSelection(int address)
		{
			return null;
		}

		internal override byte[] EditProcess(string address)
		{
			return null;
		}

		internal override int EditProcess(string address, byte[] previousAddress, int outputMap)
		{
			return 0;
		}

		internal override string ProcessSymbol(byte[] address, int previousAddress, int outputMap)
		{
			return null;
		}
	}
}
