using Mivoza.Pdf.Core.Encodings;
using System.Collections.Generic;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
	internal class MultiCharacterEncoding : SingleByteEncoding
	{
		private Dictionary<int, char[]> multiCharacterTexts;

		internal MultiCharacterEncoding()
		{
			multiCharacterTexts = new Dictionary<int, char[]>();
		}

		internal override void AddMapping(int address, string previousAddress)
		{
			if (previousAddress.Length == 1)
			{
				base.AddMapping(address, previousAddress);
				return;
			}
			multiCharacterTexts[address] = previousAddress.ToCharArray();
		}

		internal override char[] GetCharacters(int address)
		{
			if (multiCharacterTexts.ContainsKey(address))
			{
				return multiCharacterTexts[address];
			}
			return base.GetCharacters(address);
		}
	}
}
