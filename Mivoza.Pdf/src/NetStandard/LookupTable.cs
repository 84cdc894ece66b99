/*
 * Holds the header of a lookup table, and ReadHeader fills it from a stream in the order the
 * fields are stored: type, flags, subtable count, that many subtable offsets, and, only when the
 * UseMarkFilteringSet flag is set, a mark filtering set index. The offsets are kept as read, so
 * subtables are located from them afterwards.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class LookupTable : OtfTable
	{
		protected ushort lookupType = 0;				//lookup-type
		protected LookupFlags lookupFlags = 0;					//lookup-флаги
		protected ushort subtableCount = 0;					//число последовательностей таблиц
		protected ushort[] subtableOffsets = null;			//смещения к подтаблицам отношения от начала поиска (для данного типа)
		/// <summary>
		/// Stays 0 when the flag is clear, so a 0 here alone does not show whether a filtering set
		/// was present.
		/// </summary>
		protected ushort markFilteringSet = 0;					//если присутствует (если установлен MarkFilteringSet) - подтаблица условий применения

		internal LookupTable()
		{
		}

		internal ushort LookupType
		{
			get
			{
				return lookupType;
			}
			set
			{
				lookupType = value;
			}
		}

		internal LookupFlags LookupFlags
		{
			get
			{
				return lookupFlags;
			}
			set
			{
				lookupFlags = value;
			}
		}

		internal ushort SubtableCount
		{
			get
			{
				return subtableCount;
			}
			set
			{
				subtableCount = value;
			}
		}

		internal ushort[] SubtableOffsets
		{
			get
			{
				return subtableOffsets;
			}
			set
			{
				subtableOffsets = value;
			}
		}

		internal ushort MarkFilteringSet
		{
			get
			{
				return markFilteringSet;
			}
			set
			{
				markFilteringSet = value;
			}
		}

		/// <summary>
		/// Expects the stream at the start of the lookup table and leaves it just after the header;
		/// fields are read in file order, so reordering the reads would misparse the table.
		/// </summary>
		internal static void ReadHeader(LookupTable lookup, Stream stream)
		{
			lookup.lookupType = OtfTable.ReadUInt16(stream, ref lookup.isValid);
			lookup.lookupFlags = (LookupFlags)OtfTable.ReadUInt16(stream, ref lookup.isValid);
			lookup.subtableCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
			// A subtable count of zero gives an empty offsets array, not null.
			lookup.subtableOffsets = new ushort[lookup.subtableCount];
			OtfTable.ReadUInt16Array(stream, lookup.subtableOffsets, ref lookup.isValid);

			//если присутствует подтаблица последовательностей таблиц - применяется только к заданным GlyphId (установлен флаг и не найден - значит игнорально)
			if ((lookup.LookupFlags & LookupFlags.UseMarkFilteringSet) == LookupFlags.UseMarkFilteringSet)
			{
				// Read only when the flag is set, because the field is absent from the stream
				// otherwise; reading it unconditionally would consume bytes that belong elsewhere.
				lookup.markFilteringSet = OtfTable.ReadUInt16(stream, ref lookup.isValid);
			}
		}
	}
}
