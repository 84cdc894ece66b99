/*
 * Extends single-byte encoding so that one code can map to several characters. One-character texts
 * go to the base class, and longer ones are kept in a local dictionary that GetCharacters checks
 * first.
 */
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

		internal override void AddMapping(int code, string text)
		{
			// An empty text also goes to the local dictionary as an empty array. If a code has
			// both a base mapping and a local one, the local one wins.
			if (text.Length == 1)
			{
				base.AddMapping(code, text);
				return;
			}
			multiCharacterTexts[code] = text.ToCharArray();
		}

		internal override char[] GetCharacters(int code)
		{
			if (multiCharacterTexts.ContainsKey(code))
			{
				// The stored array itself is returned, so callers that modify it change the
				// mapping.
				return multiCharacterTexts[code];
			}
			return base.GetCharacters(code);
		}
	}
}
