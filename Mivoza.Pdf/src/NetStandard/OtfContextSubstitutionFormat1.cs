/*
 * Implements the glyph-sequence format of contextual substitution. ReadFormat1 loads a coverage
 * table and, for each covered first glyph, a set of rules naming the exact glyphs that must follow
 * it. ApplyToGlyphs finds the first matching rule at each position and rewrites glyphs of the
 * matched sequence through lookups of the owning GSUB table. The first glyph's coverage index
 * selects the rule set, so rule sets must be in the same order as the coverage entries.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfContextSubstitutionFormat1 : OtfContextSubstitution
	{
		private CoverageTable coverage;

		/// <summary>
		/// Indexed by coverage index; an entry stays null where the rule set offset was zero.
		/// </summary>
		private ContextRule[][] ruleSets;

		internal OtfContextSubstitutionFormat1()
		{
		}

		internal override ushort[] ApplyToGlyphs(params ushort[] glyphIds)
		{
			List<ushort> glyphs = new List<ushort>(glyphIds.Length);
			for (int i = 0; i < glyphIds.Length; i++)
			{
				bool substituted = false;
				int coverageIndex = this.coverage.GetCoverageIndex(glyphIds[i]);
				// A glyph is copied through unchanged if it is uncovered, has no rule set, or its
				// rule set is null.
				if (coverageIndex != -1 && coverageIndex < this.ruleSets.Length && this.ruleSets[coverageIndex] != null)
				{
					ContextRule[] rules = this.ruleSets[coverageIndex];
					for (int j = 0; j < rules.Length; j++)
					{
						ContextRule driveSite = rules[j];
						int matched = 0;
						// A rule's InputSequence lists the glyphs that come after the covered one.
						// They must match exactly and in order, and the first matching rule wins.
						for (int k = i + 1; k < glyphIds.Length && matched < driveSite.InputSequence.Length; k++)
						{
							if (glyphIds[k] != driveSite.InputSequence[matched])
							{
								break;
							}
							matched++;
						}
						if (matched == driveSite.InputSequence.Length)
						{
							ushort[] records = driveSite.LookupRecords;
							// The sequence holds the covered glyph at index 0 followed by the
							// rule's glyphs. Valid sequence indices therefore run from 0 to
							// InputSequence.Length, and larger ones are ignored.
							ushort[] sequence = new ushort[driveSite.InputSequence.Length + 1];
							sequence[0] = glyphIds[i];
							driveSite.InputSequence.CopyTo(sequence, 1);
							matched = 0;
							while (matched < records.Length)
							{
								ushort sequenceIndex = records[matched];
								ushort lookupIndex = records[matched + 1];
								if (sequenceIndex <= driveSite.InputSequence.Length)
								{
									sequence[sequenceIndex] = this.SubstituteGlyph(lookupIndex, sequence[sequenceIndex]);
								}
								matched = matched + 2;
							}
							glyphs.AddRange(sequence);
							substituted = true;
							// Skips the consumed glyphs. For example, with the run 5 7 9 2, where
							// 5 is covered and a rule lists 7 9, three rewritten glyphs are
							// emitted. i becomes 2, the loop step moves it to 3, and 2 is checked
							// next.
							i = i + driveSite.InputSequence.Length;
							break;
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
			return "Context lookup - format 1";
		}

		/// <summary>
		/// Resolves lookupIndex in the owner table's lookup list. An index beyond a countable list,
		/// or a lookup that is not an OtfSubstitutionLookup, returns the glyph unchanged.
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

		internal static OtfContextSubstitutionFormat1 ReadFormat1(Stream stream)
		{
			// Rule set offsets are relative to this position, and rule offsets are relative to
			// their rule set, so both are added when seeking to a rule.
			long position = stream.Position;
			OtfContextSubstitutionFormat1 configEditor = new OtfContextSubstitutionFormat1();
			configEditor.subtableFormat = OtfTable.ReadUInt16(stream, ref configEditor.isValid);
			ushort coverageOffset = OtfTable.ReadUInt16(stream, ref configEditor.isValid);
			ushort ruleSetCount = OtfTable.ReadUInt16(stream, ref configEditor.isValid);
			ushort[] ruleSetOffsets = new ushort[ruleSetCount];
			OtfTable.ReadUInt16Array(stream, ruleSetOffsets, ref configEditor.isValid);
			if (coverageOffset > 0)
			{
				stream.Seek(position + (long)((ulong)coverageOffset), SeekOrigin.Begin);
				configEditor.coverage = CoverageTable.Read(stream);
			}
			configEditor.ruleSets = new ContextRule[ruleSetCount][];
			for (int i = 0; i < ruleSetCount; i++)
			{
				// A zero rule set offset leaves that set null, which ApplyToGlyphs checks for.
				if (ruleSetOffsets[i] != 0)
				{
					stream.Seek(position + (long)((ulong)ruleSetOffsets[i]), SeekOrigin.Begin);
					ushort ruleCount = OtfTable.ReadUInt16(stream, ref configEditor.isValid);
					ushort[] ruleOffsets = new ushort[ruleCount];
					OtfTable.ReadUInt16Array(stream, ruleOffsets, ref configEditor.isValid);
					configEditor.ruleSets[i] = new ContextRule[ruleCount];
					for (int j = 0; j < ruleCount; j++)
					{
						stream.Seek(position + (long)((ulong)ruleSetOffsets[i]) + (long)((ulong)ruleOffsets[j]), SeekOrigin.Begin);
						configEditor.ruleSets[i][j] = ContextRule.Read(stream);
					}
				}
			}
			return configEditor;
		}
	}
}
