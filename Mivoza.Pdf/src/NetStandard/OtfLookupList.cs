/*
 * Reads a lookup list: a count, one 16-bit offset per lookup measured from the list's own start,
 * then each lookup read at its offset. The table passed in picks the reader: a substitution table
 * wins when both are given, and when neither is given the lookups array stays full of nulls. After
 * Read the stream sits at the end of the last lookup read, not at the end of the list.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfLookupList : OtfTable
	{
		private ushort lookupCount = 0;			//число списков, по числу lookup-ов на данном этапе
		private ushort[] lookupOffsets = null;	//смещения к lookup-ам (types), от начала таблицы LookupList 
		private LookupTable[] lookups = null;			//значения lookup-ов в зависимости от типа

		internal OtfLookupList()
		{
		}

		internal ushort LookupCount
		{
			get
			{
				return lookupCount;
			}
			set
			{
				lookupCount = value;
			}
		}

		internal ushort[] LookupOffsets
		{
			get
			{
				return lookupOffsets;
			}
			set
			{
				lookupOffsets = value;
			}
		}

		internal LookupTable[] Lookups
		{
			get
			{
				return lookups;
			}
			set
			{
				lookups = value;
			}
		}

		internal static OtfLookupList Read(Stream stream, int length, GsubTable gsubTable, OtfGsubTable positioningTable)
		{
			// Base for every lookup offset; it must be taken before any read moves the stream.
			long previousAddress2 = stream.Position;

			OtfLookupList sender = new OtfLookupList();
			if (length > 0)
			{
				sender.IsValid = (previousAddress2 + length) <= stream.Length;
			}

			sender.lookupCount = OtfTable.ReadUInt16(stream, ref sender.isValid);
			sender.lookupOffsets = new ushort[sender.lookupCount];
			OtfTable.ReadUInt16Array(stream, sender.lookupOffsets, ref sender.isValid);

			sender.lookups = new LookupTable[sender.lookupCount];

			if (gsubTable != null)
			{
				for (int i = 0; i < sender.lookupCount; i++)
				{
					//смещение в LookupList для типов (records)
					stream.Seek(previousAddress2 + sender.lookupOffsets[i], SeekOrigin.Begin);
					sender.lookups[i] = OtfSubstitutionLookup.Read(stream, 0, gsubTable);
				}
			}
			else if (positioningTable != null)
			{
				for (int i = 0; i < sender.lookupCount; i++)
				{
					//смещение в Script-List для типов (records)
					stream.Seek(previousAddress2 + sender.lookupOffsets[i], SeekOrigin.Begin);
					sender.lookups[i] = PositioningLookup.Read(stream, 0, positioningTable);
				}
			}

			return sender;
		}
	}
}
