/*
 * Reads a format 1 chaining context substitution subtable and applies it to a run of glyph IDs.
 * Read resolves the coverage table and the rule sets from offsets measured from the subtable
 * start. ApplyToGlyphs walks the run left to right, and a glyph's coverage index picks a rule set.
 * The first rule whose input, backtrack and lookahead glyphs all match has its lookup records
 * applied through SubstituteGlyph, which passes each glyph to a lookup of the owning table. Glyphs
 * with no matching rule are copied unchanged.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ChainingContextSubstitutionFormat1 : OtfChainingContextSubstitution
	{
		private CoverageTable coverage;

		private ChainContextRule[][] ruleSets;

		internal ChainingContextSubstitutionFormat1()
		{
		}

		internal override ushort[] ApplyToGlyphs(params ushort[] glyphIds)
		{
			List<ushort> glyphs = new List<ushort>(glyphIds.Length);
			for (int i = 0; i < glyphIds.Length; i++)
			{
				bool substituted = false;
				int coverageIndex = this.coverage.GetCoverageIndex(glyphIds[i]);
				// Skips glyphs that are not covered, whose coverage index lies beyond the rule
				// sets, or whose rule set offset was 0.
				if (coverageIndex != -1 && coverageIndex < this.ruleSets.Length && this.ruleSets[coverageIndex] != null)
				{
					ChainContextRule[] rules = this.ruleSets[coverageIndex];
					int ruleIndex = 0;
					while (ruleIndex < rules.Length)
					{
						ChainContextRule imageType = rules[ruleIndex];
						int matched = 0;
						int glyphIndex = i + 1;
						while (glyphIndex < glyphIds.Length && matched < imageType.InputSequence.Length)
						{
							if (glyphIds[glyphIndex] != imageType.InputSequence[matched])
							{
								break;
							}
							glyphIndex++;
							matched++;
						}
						// The run must hold every input glyph after position i; if it runs out,
						// matched stays short and the rule fails. Backtrack glyphs are then
						// compared going backwards from i - 1, and lookahead glyphs start right
						// after the input. Example: with input [B], backtrack [A] and lookahead
						// [C], the run A X B C matches at X, where i = 1.
						if (matched == imageType.InputSequence.Length)
						{
							matched = 0;
							glyphIndex = i - 1;
							while (glyphIndex >= 0 && matched < imageType.BacktrackSequence.Length)
							{
								if (glyphIds[glyphIndex] != imageType.BacktrackSequence[matched])
								{
									break;
								}
								glyphIndex--;
								matched++;
							}
							if (matched == imageType.BacktrackSequence.Length)
							{
								matched = 0;
								glyphIndex = i + imageType.InputSequence.Length + 1;
								while (glyphIndex < glyphIds.Length && matched < imageType.LookaheadSequence.Length)
								{
									if (glyphIds[glyphIndex] != imageType.LookaheadSequence[matched])
									{
										break;
									}
									glyphIndex++;
									matched++;
								}
								if (matched == imageType.LookaheadSequence.Length)
								{
									ushort[] records = imageType.LookupRecords;
									// The output sequence is the covered glyph followed by the
									// matched input glyphs. Records whose sequence index lies past
									// its end are ignored, and each substitution keeps the
									// sequence length.
									ushort[] sequence = new ushort[imageType.InputSequence.Length + 1];
									sequence[0] = glyphIds[i];
									imageType.InputSequence.CopyTo(sequence, 1);
									for (matched = 0; matched < records.Length; matched = matched + 2)
									{
										ushort sequenceIndex = records[matched];
										ushort lookupIndex = records[matched + 1];
										if (sequenceIndex <= imageType.InputSequence.Length)
										{
											sequence[sequenceIndex] = this.SubstituteGlyph(lookupIndex, sequence[sequenceIndex]);
										}
									}
									glyphs.AddRange(sequence);
									substituted = true;
									// Skips the input glyphs just emitted; with the loop's own
									// increment, the next glyph examined comes after the whole
									// input, so replaced glyphs are not matched again.
									i = i + imageType.InputSequence.Length;
									break;
								}
							}
						}
						ruleIndex++;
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
			return "Chaining context lookup - format 1";
		}

		/// <summary>
		/// Returns the glyph unchanged when the lookup index is past the end of a collection-typed
		/// lookup list or the lookup is not a substitution lookup.
		/// </summary>
		private ushort SubstituteGlyph(ushort lookupIndex, ushort glyph)
		{
			System.Collections.ICollection lookups = this.OwnerTable.LookupList.Lookups as System.Collections.ICollection;
			if (lookups != null && lookupIndex >= lookups.Count)
			{
				return glyph;
			}
			OtfSubstitutionLookup lookup = this.OwnerTable.LookupList.Lookups[lookupIndex] as OtfSubstitutionLookup;
			return lookup != null ? (ushort)lookup.ApplyToGlyph(glyph) : glyph;
		}

		internal static ChainingContextSubstitutionFormat1 Read(Stream stream)
		{
			// All offsets are relative to this starting position, and each rule offset is also
			// added to its rule set's offset.
			long position = stream.Position;
			ChainingContextSubstitutionFormat1 referenceInvoker = new ChainingContextSubstitutionFormat1();
			referenceInvoker.subtableFormat = OtfTable.ReadUInt16(stream, ref referenceInvoker.isValid);
			ushort coverageOffset = OtfTable.ReadUInt16(stream, ref referenceInvoker.isValid);
			ushort ruleSetCount = OtfTable.ReadUInt16(stream, ref referenceInvoker.isValid);
			ushort[] ruleSetOffsets = new ushort[ruleSetCount];
			OtfTable.ReadUInt16Array(stream, ruleSetOffsets, ref referenceInvoker.isValid);
			if (coverageOffset > 0)
			{
				stream.Seek(position + (long)((ulong)coverageOffset), SeekOrigin.Begin);
				referenceInvoker.coverage = CoverageTable.Read(stream);
			}
			referenceInvoker.ruleSets = new ChainContextRule[(int)ruleSetCount][];
			for (int i = 0; i < ruleSetCount; i++)
			{
				if (ruleSetOffsets[i] != 0)
				{
					stream.Seek(position + (long)((ulong)ruleSetOffsets[i]), SeekOrigin.Begin);
					ushort ruleCount = OtfTable.ReadUInt16(stream, ref referenceInvoker.isValid);
					ushort[] ruleOffsets = new ushort[ruleCount];
					OtfTable.ReadUInt16Array(stream, ruleOffsets, ref referenceInvoker.isValid);
					referenceInvoker.ruleSets[i] = new ChainContextRule[ruleCount];
					for (int j = 0; j < ruleCount; j++)
					{
						stream.Seek(position + (long)((ulong)ruleSetOffsets[i]) + (long)((ulong)ruleOffsets[j]), SeekOrigin.Begin);
						referenceInvoker.ruleSets[i][j] = ChainContextRule.Read(stream);
					}
				}
			}
			return referenceInvoker;
		}
	}
}
