/*
 * Reads one chained context rule from an OpenType font stream: backtrack glyphs, input glyphs,
 * lookahead glyphs and lookup records, each preceded by a 16-bit count. Every read reports into
 * the shared isValid flag.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ChainContextClassRule : OtfTable
	{
		private ushort[] backtrackSequence;

		private ushort inputGlyphCount;

		private ushort[] inputSequence;

		private ushort[] lookaheadSequence;

		private ushort[] lookupRecords;

		public ChainContextClassRule()
		{
		}

		internal static ChainContextClassRule Read(Stream stream)
		{
			ChainContextClassRule iconCollection = new ChainContextClassRule();
			ushort backtrackCount = OtfTable.ReadUInt16(stream, ref iconCollection.isValid);
			iconCollection.backtrackSequence = new ushort[backtrackCount];
			OtfTable.ReadUInt16Array(stream, iconCollection.backtrackSequence, ref iconCollection.isValid);
			iconCollection.inputGlyphCount = OtfTable.ReadUInt16(stream, ref iconCollection.isValid);
			// The input count includes the first glyph, which the record does not store, so only
			// count - 1 values follow; a count of 0 gives an empty array.
			iconCollection.inputSequence = new ushort[iconCollection.inputGlyphCount > 0 ? iconCollection.inputGlyphCount - 1 : 0];
			OtfTable.ReadUInt16Array(stream, iconCollection.inputSequence, ref iconCollection.isValid);
			ushort lookaheadCount = OtfTable.ReadUInt16(stream, ref iconCollection.isValid);
			iconCollection.lookaheadSequence = new ushort[lookaheadCount];
			OtfTable.ReadUInt16Array(stream, iconCollection.lookaheadSequence, ref iconCollection.isValid);
			ushort recordCount = OtfTable.ReadUInt16(stream, ref iconCollection.isValid);
			// Each lookup record is two ushorts, so the array holds recordCount pairs.
			iconCollection.lookupRecords = new ushort[recordCount * 2];
			OtfTable.ReadUInt16Array(stream, iconCollection.lookupRecords, ref iconCollection.isValid);
			return iconCollection;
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
