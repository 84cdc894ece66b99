/*
 * Implements the coverage-based format of chaining contextual substitution. ReadFormat3 loads
 * three lists of coverage tables (backtrack, input and lookahead) plus flat substitution records.
 * ApplyToGlyphs slides over a glyph run looking for a place where the input coverages match
 * consecutive glyphs and the backtrack and lookahead coverages match the glyphs around them. There
 * it rewrites the matched glyphs through other lookups of the owning GSUB table via
 * SubstituteGlyph. Only the input glyphs can change; the context glyphs are copied through.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfChainingContextSubstitutionFormat3 : OtfChainingContextSubstitution
	{
		private CoverageTable[] backtrackCoverages;

		private CoverageTable[] inputCoverages;

		private CoverageTable[] lookaheadCoverages;

		/// <summary>
		/// Holds pairs of sequence index and lookup index stored flat: entry 2n is the position
		/// within the input, and entry 2n+1 is the lookup to apply there.
		/// </summary>
		private ushort[] substLookupRecords;

		internal OtfChainingContextSubstitutionFormat3()
		{
		}

		internal override ushort[] ApplyToGlyphs(params ushort[] glyphIds)
		{
			List<ushort> glyphs = new List<ushort>(glyphIds.Length);
			for (int i = 0; i < glyphIds.Length; i++)
			{
				bool substituted = false;
				int matched = 0;
				int glyphIndex = i;
				// Input coverage n must cover glyph i+n; the loop stops at the first miss or at
				// the end of the run.
				while (glyphIndex < glyphIds.Length && matched < this.inputCoverages.Length)
				{
					if (this.inputCoverages[matched].GetCoverageIndex(glyphIds[glyphIndex]) == -1)
					{
						break;
					}
					glyphIndex++;
					matched++;
				}
				// A match needs every input coverage to hit, so an empty input list never matches.
				if (matched > 0 && matched == this.inputCoverages.Length)
				{
					matched = 0;
					// Backtrack coverages are tested outward from the glyph just before the input:
					// coverage 0 checks i-1 and coverage 1 checks i-2. Running off the start of
					// the run fails the match unless no more coverages are needed.
					glyphIndex = i - 1;
					while (glyphIndex >= 0 && matched < this.backtrackCoverages.Length)
					{
						if (this.backtrackCoverages[matched].GetCoverageIndex(glyphIds[glyphIndex]) == -1)
						{
							break;
						}
						glyphIndex--;
						matched++;
					}
					if (matched == this.backtrackCoverages.Length)
					{
						matched = 0;
						// Lookahead starts right after the input. Context is always tested against
						// the original run, never against glyphs already substituted.
						glyphIndex = i + this.inputCoverages.Length;
						while (glyphIndex < glyphIds.Length && matched < this.lookaheadCoverages.Length)
						{
							if (this.lookaheadCoverages[matched].GetCoverageIndex(glyphIds[glyphIndex]) == -1)
							{
								break;
							}
							glyphIndex++;
							matched++;
						}
						if (matched == this.lookaheadCoverages.Length)
						{
							matched = 0;
							// The substituted glyphs keep the input's length, so this path never
							// makes the run grow or shrink.
							ushort[] sequence = new ushort[this.inputCoverages.Length];
							for (int s = 0; s < sequence.Length; s++)
							{
								sequence[s] = glyphIds[i + s];
							}
							while (matched < this.substLookupRecords.Length)
							{
								ushort sequenceIndex = this.substLookupRecords[matched];
								ushort lookupIndex = this.substLookupRecords[matched + 1];
								if (sequenceIndex < this.inputCoverages.Length && i + sequenceIndex < glyphIds.Length)
								{
									ushort glyph = sequence[sequenceIndex];
									glyph = this.SubstituteGlyph(lookupIndex, glyph);
									sequence[sequenceIndex] = glyph;
								}
								matched = matched + 2;
							}
							glyphs.AddRange(sequence);
							substituted = true;
							// Skips the rest of the matched input. For example, with two input
							// coverages, backtrack A, lookahead D and the run A B C D, the match
							// at i=1 emits B and C through the records. i becomes 2, the loop step
							// moves it to 3, and D is then copied unchanged.
							i = i + this.inputCoverages.Length - 1;
						}
					}
				}
				if (!substituted)
				{
					glyphs.Add(glyphIds[i]);
				}
			}
			return glyphs.ToArray();
		}

		public override string GetDescription()
		{
			return "Chaining context lookup - format 3";
		}

		private ushort SubstituteGlyph(ushort lookupIndex, ushort glyph)
		{
			// When the lookup collection exposes a count, an index past its end leaves the glyph
			// unchanged. A lookup that is not an OtfSubstitutionLookup also leaves it unchanged.
			System.Collections.ICollection lookups = this.OwnerTable.LookupList.Lookups as System.Collections.ICollection;
			if (lookups != null && lookupIndex >= lookups.Count)
			{
				return glyph;
			}
			OtfSubstitutionLookup lookup = this.OwnerTable.LookupList.Lookups[lookupIndex] as OtfSubstitutionLookup;
			return lookup != null ? (ushort)lookup.ApplyToGlyph(glyph) : glyph;
		}

		internal static OtfChainingContextSubstitutionFormat3 ReadFormat3(Stream stream)
		{
			// All coverage offsets are relative to this position, the subtable's first byte.
			long position = stream.Position;
			OtfChainingContextSubstitutionFormat3 bitmapSetting = new OtfChainingContextSubstitutionFormat3();
			// The header arrays are contiguous, so all counts, offsets and records are read before
			// any seek moves the stream away from them.
			bitmapSetting.subtableFormat = OtfTable.ReadUInt16(stream, ref bitmapSetting.isValid);
			ushort backtrackCount = OtfTable.ReadUInt16(stream, ref bitmapSetting.isValid);
			ushort[] backtrackOffsets = new ushort[backtrackCount];
			OtfTable.ReadUInt16Array(stream, backtrackOffsets, ref bitmapSetting.isValid);
			bitmapSetting.backtrackCoverages = new CoverageTable[backtrackCount];
			ushort inputCount = OtfTable.ReadUInt16(stream, ref bitmapSetting.isValid);
			ushort[] inputOffsets = new ushort[inputCount];
			OtfTable.ReadUInt16Array(stream, inputOffsets, ref bitmapSetting.isValid);
			bitmapSetting.inputCoverages = new CoverageTable[inputCount];
			ushort lookaheadCount = OtfTable.ReadUInt16(stream, ref bitmapSetting.isValid);
			ushort[] lookaheadOffsets = new ushort[lookaheadCount];
			OtfTable.ReadUInt16Array(stream, lookaheadOffsets, ref bitmapSetting.isValid);
			bitmapSetting.lookaheadCoverages = new CoverageTable[lookaheadCount];
			ushort recordCount = OtfTable.ReadUInt16(stream, ref bitmapSetting.isValid);
			bitmapSetting.substLookupRecords = new ushort[recordCount * 2];
			OtfTable.ReadUInt16Array(stream, bitmapSetting.substLookupRecords, ref bitmapSetting.isValid);
			// A zero offset leaves the matching coverage entry null.
			for (int i = 0; i < (int)backtrackCount; i++)
			{
				if (backtrackOffsets[i] > 0)
				{
					stream.Seek(position + (long)((ulong)backtrackOffsets[i]), SeekOrigin.Begin);
					bitmapSetting.backtrackCoverages[i] = CoverageTable.Read(stream);
				}
			}
			for (int j = 0; j < (int)inputCount; j++)
			{
				if (inputOffsets[j] > 0)
				{
					stream.Seek(position + (long)((ulong)inputOffsets[j]), SeekOrigin.Begin);
					bitmapSetting.inputCoverages[j] = CoverageTable.Read(stream);
				}
			}
			for (int k = 0; k < (int)lookaheadCount; k++)
			{
				if (lookaheadOffsets[k] > 0)
				{
					stream.Seek(position + (long)((ulong)lookaheadOffsets[k]), SeekOrigin.Begin);
					bitmapSetting.lookaheadCoverages[k] = CoverageTable.Read(stream);
				}
			}
			return bitmapSetting;
		}
	}
}
