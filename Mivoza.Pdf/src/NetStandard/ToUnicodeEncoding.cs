using System.Collections.Generic;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// The encoding a font's /ToUnicode CMap gives: one- and two-byte codes mapped to text, with the
	/// font's single-byte encoding for codes the CMap leaves out.
	/// </summary>
	internal class ToUnicodeEncoding : PdfEncoding
	{
		private CharTableEncoding baseEncoding;
		private Dictionary<int, string> map = new Dictionary<int, string>();
		private Dictionary<int, int> sizes = new Dictionary<int, int>();

		internal ToUnicodeEncoding(CharTableEncoding baseEncoding)
		{
			this.baseEncoding = baseEncoding;
		}

		internal override void AddMapping(int code, string text)
		{
			map[code] = text;
		}

		/// <summary>
		/// Records the length in bytes of the code (from the CMap's code space).
		/// </summary>
		internal void SetCodeSize(int code, int size)
		{
			sizes[code] = size;
		}

		private int SizeOf(int code)
		{
			int size;
			if (sizes.TryGetValue(code, out size))
			{
				return size;
			}
			return map.ContainsKey(code) ? (code > 0xFF ? 2 : 1) : 0;
		}

		/// <summary>
		/// True for a one-byte code of the CMap.
		/// </summary>
		internal bool IsOneByteCode(int code)
		{
			return SizeOf(code) == 1;
		}

		/// <summary>
		/// True for a two-byte code of the CMap.
		/// </summary>
		internal bool IsTwoByteCode(int code)
		{
			return SizeOf(code) == 2;
		}

		internal override int GetCode(char character)
		{
			foreach (KeyValuePair<int, string> pair in map)
			{
				if (pair.Value.Length == 1 && pair.Value[0] == character)
				{
					return pair.Key;
				}
			}
			return baseEncoding != null ? baseEncoding.GetCode(character) : -1;
		}

		internal override char[] GetCharacters(int code)
		{
			string text;
			if (map.TryGetValue(code, out text))
			{
				return text.ToCharArray();
			}
			return baseEncoding != null && code < 256 ? baseEncoding.GetCharacters(code) : null;
		}
	}
}
