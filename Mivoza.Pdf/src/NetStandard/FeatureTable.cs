/*
 * Reads one OpenType feature table from a stream: a feature-parameters word, a count, and that
 * many 16-bit lookup list indices. Read builds the instance in one pass, and each read updates the
 * shared isValid flag.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class FeatureTable : OtfTable
	{
		private ushort featureParams = 0;			//версия
		private ushort lookupIndexCount = 0;			//число записей слоев
		private ushort[] lookupListIndices = null;			//индексы glyph itmes являющиемся цветовыми idList->id...

		internal FeatureTable()
		{
		}

		internal ushort FeatureParams
		{
			get
			{
				return featureParams;
			}
			set
			{
				featureParams = value;
			}
		}

		internal ushort LookupIndexCount
		{
			get
			{
				return lookupIndexCount;
			}
			set
			{
				lookupIndexCount = value;
			}
		}

		internal ushort[] LookupListIndices
		{
			get
			{
				return lookupListIndices;
			}
			set
			{
				lookupListIndices = value;
			}
		}
		
		/// <summary>
		/// Чтение
		/// </summary>
		internal static FeatureTable Read(Stream stream, int length)
		{
			long previousAddress2 = stream.Position;

			FeatureTable sender = new FeatureTable();
			// When a length is given, the table is valid only if it fits in the stream from the
			// starting position; with zero or a negative length the flag keeps its default.
			if (length > 0)
			{
				sender.IsValid = (previousAddress2 + length) <= stream.Length;
			}

			sender.featureParams = OtfTable.ReadUInt16(stream, ref sender.isValid);
			sender.lookupIndexCount = OtfTable.ReadUInt16(stream, ref sender.isValid);
			// The array is sized by the count just read, so a count of 0 gives an empty array.
			sender.lookupListIndices = new ushort[sender.lookupIndexCount];
			OtfTable.ReadUInt16Array(stream, sender.lookupListIndices, ref sender.isValid);

			return sender;
		}
	}
}
