/*
 * Reads one chained context rule from an OpenType stream into arrays of backtrack, input and
 * lookahead glyph IDs plus lookup records, with each read updating isValid.
 * ChainingContextSubstitutionFormat1 matches these arrays against a glyph run and applies the
 * records.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ChainContextRule : OtfTable
	{
		private ushort[] backtrackSequence;

		private ushort inputGlyphCount;

		private ushort[] inputSequence;

		private ushort[] lookaheadSequence;

		private ushort[] lookupRecords;

		public ChainContextRule()
		{
		}

		internal static ChainContextRule Read(Stream stream)
		{
			ChainContextRule imageType = new ChainContextRule();
			ushort backtrackCount = OtfTable.ReadUInt16(stream, ref imageType.isValid);
			imageType.backtrackSequence = new ushort[backtrackCount];
			OtfTable.ReadUInt16Array(stream, imageType.backtrackSequence, ref imageType.isValid);
			imageType.inputGlyphCount = OtfTable.ReadUInt16(stream, ref imageType.isValid);
			// The count covers the first input glyph, which comes from the covered glyph in the
			// run and is left out of the record, so count - 1 IDs are read; a count of 0 gives an
			// empty array.
			imageType.inputSequence = new ushort[imageType.inputGlyphCount > 0 ? imageType.inputGlyphCount - 1 : 0];
			OtfTable.ReadUInt16Array(stream, imageType.inputSequence, ref imageType.isValid);
			ushort lookaheadCount = OtfTable.ReadUInt16(stream, ref imageType.isValid);
			imageType.lookaheadSequence = new ushort[lookaheadCount];
			OtfTable.ReadUInt16Array(stream, imageType.lookaheadSequence, ref imageType.isValid);
			ushort recordCount = OtfTable.ReadUInt16(stream, ref imageType.isValid);
			// Lookup records are (sequence index, lookup index) pairs, as ApplyToGlyphs reads
			// them, so recordCount * 2 values follow.
			imageType.lookupRecords = new ushort[recordCount * 2];
			OtfTable.ReadUInt16Array(stream, imageType.lookupRecords, ref imageType.isValid);
			return imageType;
		}

		internal ushort[] BacktrackSequence
		{
			get
			{
				return this.backtrackSequence;
			}
		}

		internal ushort[] InputSequence
		{
			get
			{
				return this.inputSequence;
			}
		}

		internal ushort[] LookaheadSequence
		{
			get
			{
				return this.lookaheadSequence;
			}
		}

		internal ushort[] LookupRecords
		{
			get
			{
				return this.lookupRecords;
			}
		}
	}
}
