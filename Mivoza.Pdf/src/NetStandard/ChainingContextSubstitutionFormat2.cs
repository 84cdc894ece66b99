/*
 * Applies a class-based chaining contextual substitution to a run of glyph IDs, and reads that
 * subtable from a font stream. Read parses the header, then seeks to the coverage table, the three
 * class definitions and each class rule set, using offsets counted from the subtable's start.
 * ApplyToGlyphs scans left to right: a covered glyph selects the rule set of its input class. Each
 * rule must match its input, backtrack and lookahead class sequences before its lookup records
 * rewrite the matched run through single-glyph lookups of the owning table. Glyphs that match no
 * rule are copied unchanged.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ChainingContextSubstitutionFormat2 : OtfChainingContextSubstitution
	{
		/// <summary>
		/// Decides which glyphs may start a match; a glyph not listed here is copied as it is.
		/// </summary>
		private CoverageTable coverage;

		/// <summary>
		/// Backtrack and lookahead glyphs are classified with their own definitions, not with the
		/// input one.
		/// </summary>
		private OtfClassDefinition backtrackClassDef;

		private OtfClassDefinition inputClassDef;

		private OtfClassDefinition lookaheadClassDef;

		/// <summary>
		/// One rule array per input class of the first glyph; an entry read from a zero offset
		/// stays null.
		/// </summary>
		private ChainContextClassRule[][] classRuleSets;

		internal ChainingContextSubstitutionFormat2()
		{
		}

		/// <summary>
		/// Builds a new list instead of editing glyphIds, and a matched run of InputSequence.Length
		/// + 1 glyphs is written back as that many glyphs, so the output has the same length as the
		/// input. Rules of a set are tried in order and the first full match wins.
		/// </summary>
		internal override ushort[] ApplyToGlyphs(params ushort[] glyphIds)
		{
			List<ushort> glyphs = new List<ushort>(glyphIds.Length);
			for (int i = 0; i < glyphIds.Length; i++)
			{
				bool substituted = false;
				int coverageIndex = this.coverage.GetCoverageIndex(glyphIds[i]);
				if (coverageIndex != -1)
				{
					int classIndex = this.inputClassDef.GetClass(glyphIds[i]);
					// The first glyph's input class picks the rule set; a class of -1, a class
					// beyond the array or a null set means no rule applies.
					if (classIndex != -1 && classIndex < this.classRuleSets.Length && this.classRuleSets[classIndex] != null)
					{
						ChainContextClassRule[] rules = this.classRuleSets[classIndex];
						for (int j = 0; j < rules.Length; j++)
						{
							ChainContextClassRule iconCollection = rules[j];
							int matched = 0;
							// InputSequence holds only the classes of the glyphs after the first
							// one, so matching starts at i + 1: with InputSequence {2, 5}, glyphs
							// i+1 and i+2 must be in input classes 2 and 5.
							int glyphIndex = i + 1;
							while (glyphIndex < glyphIds.Length && matched < iconCollection.InputSequence.Length)
							{
								classIndex = this.inputClassDef.GetClass(glyphIds[glyphIndex]);
								if (classIndex != iconCollection.InputSequence[matched])
								{
									break;
								}
								glyphIndex++;
								matched++;
							}
							// Reaching the end of the run before the whole sequence is compared
							// leaves matched below the length, so the rule fails.
							if (matched == iconCollection.InputSequence.Length)
							{
								matched = 0;
								// Backtrack classes are compared walking left from i - 1, so
								// BacktrackSequence[0] is the glyph just before the first input
								// glyph.
								glyphIndex = i - 1;
								while (glyphIndex >= 0 && matched < iconCollection.BacktrackSequence.Length)
								{
									classIndex = this.backtrackClassDef.GetClass(glyphIds[glyphIndex]);
									if (classIndex != iconCollection.BacktrackSequence[matched])
									{
										break;
									}
									glyphIndex--;
									matched++;
								}
								if (matched == iconCollection.BacktrackSequence.Length)
								{
									matched = 0;
									// Lookahead begins right after the last input glyph: with i =
									// 3 and two further input classes, the first lookahead glyph
									// is at 3 + 2 + 1 = 6.
									glyphIndex = i + iconCollection.InputSequence.Length + 1;
									while (glyphIndex < glyphIds.Length && matched < iconCollection.LookaheadSequence.Length)
									{
										classIndex = this.lookaheadClassDef.GetClass(glyphIds[glyphIndex]);
										if (classIndex != iconCollection.LookaheadSequence[matched])
										{
											break;
										}
										glyphIndex++;
										matched++;
									}
									if (matched == iconCollection.LookaheadSequence.Length)
									{
										ushort[] records = iconCollection.LookupRecords;
										// Input matching already proved that indices i through i +
										// InputSequence.Length exist, so this copy stays inside
										// glyphIds.
										ushort[] sequence = new ushort[iconCollection.InputSequence.Length + 1];
										System.Array.Copy(glyphIds, i, sequence, 0, sequence.Length);
										// LookupRecords is a flat array of (sequence index, lookup
										// index) pairs, hence the step of 2, and an index past the
										// matched run is ignored. Records are applied in order, so
										// two records on the same position chain their
										// substitutions.
										for (matched = 0; matched < records.Length; matched = matched + 2)
										{
											ushort sequenceIndex = records[matched];
											ushort lookupIndex = records[matched + 1];
											if (sequenceIndex <= iconCollection.InputSequence.Length)
											{
												sequence[sequenceIndex] = this.SubstituteGlyph(lookupIndex, sequence[sequenceIndex]);
											}
										}
										glyphs.AddRange(sequence);
										substituted = true;
										// Skips the rest of the matched input; the loop's own i++
										// then moves to the glyph after it, so matched glyphs
										// never start a new match.
										i = i + iconCollection.InputSequence.Length;
										break;
									}
								}
							}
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
			return "Chaining context lookup - format 2";
		}

		/// <summary>
		/// Finds the lookup in the owning table's lookup list. The glyph is left as it was when the
		/// list is an ICollection and the index is at or past its count, or when the lookup is not
		/// an OtfSubstitutionLookup.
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

		/// <summary>
		/// Reads the header in its fixed order: format, then the coverage offset, the backtrack,
		/// input and lookahead class definition offsets, the class set count, and one offset per
		/// class set. Every offset counts from position, the subtable start, so the whole header is
		/// read before any seek.
		/// </summary>
		internal static ChainingContextSubstitutionFormat2 Read(Stream stream)
		{
			long position = stream.Position;
			ChainingContextSubstitutionFormat2 viewFactory = new ChainingContextSubstitutionFormat2();
			viewFactory.subtableFormat = OtfTable.ReadUInt16(stream, ref viewFactory.isValid);
			ushort coverageOffset = OtfTable.ReadUInt16(stream, ref viewFactory.isValid);
			ushort backtrackClassOffset = OtfTable.ReadUInt16(stream, ref viewFactory.isValid);
			ushort inputClassOffset = OtfTable.ReadUInt16(stream, ref viewFactory.isValid);
			ushort lookaheadClassOffset = OtfTable.ReadUInt16(stream, ref viewFactory.isValid);
			ushort classSetCount = OtfTable.ReadUInt16(stream, ref viewFactory.isValid);
			ushort[] classSetOffsets = new ushort[classSetCount];
			OtfTable.ReadUInt16Array(stream, classSetOffsets, ref viewFactory.isValid);
			// A zero offset skips that part and leaves the field null.
			if (coverageOffset > 0)
			{
				stream.Seek(position + (long)((ulong)coverageOffset), SeekOrigin.Begin);
				viewFactory.coverage = CoverageTable.Read(stream);
			}
			if (backtrackClassOffset > 0)
			{
				stream.Seek(position + (long)((ulong)backtrackClassOffset), SeekOrigin.Begin);
				viewFactory.backtrackClassDef = OtfClassDefinition.Read(stream);
			}
			if (inputClassOffset > 0)
			{
				stream.Seek(position + (long)((ulong)inputClassOffset), SeekOrigin.Begin);
				viewFactory.inputClassDef = OtfClassDefinition.Read(stream);
			}
			if (lookaheadClassOffset > 0)
			{
				stream.Seek(position + (long)((ulong)lookaheadClassOffset), SeekOrigin.Begin);
				viewFactory.lookaheadClassDef = OtfClassDefinition.Read(stream);
			}
			viewFactory.classRuleSets = new ChainContextClassRule[classSetCount][];
			for (int i = 0; i < classSetCount; i++)
			{
				// A zero class set offset leaves the entry null, which ApplyToGlyphs checks for.
				if (classSetOffsets[i] != 0)
				{
					stream.Seek(position + (long)((ulong)classSetOffsets[i]), SeekOrigin.Begin);
					ushort ruleCount = OtfTable.ReadUInt16(stream, ref viewFactory.isValid);
					ushort[] ruleOffsets = new ushort[ruleCount];
					OtfTable.ReadUInt16Array(stream, ruleOffsets, ref viewFactory.isValid);
					viewFactory.classRuleSets[i] = new ChainContextClassRule[ruleCount];
					for (ushort j = 0; j < ruleCount; j = (ushort)(j + 1))
					{
						// Rule offsets count from the start of their class set, so both offsets
						// are added to the subtable start.
						stream.Seek(position + (long)((ulong)classSetOffsets[i]) + (long)((ulong)ruleOffsets[j]), SeekOrigin.Begin);
						viewFactory.classRuleSets[i][j] = ChainContextClassRule.Read(stream);
					}
				}
			}
			return viewFactory;
		}
	}
}
