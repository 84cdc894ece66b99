/*
 * Reads and applies a context substitution given as one coverage table per input position plus a
 * shared list of lookup records. Read loads each coverage table from offsets relative to the
 * subtable start. ApplyToGlyphs scans the glyph run for consecutive glyphs that are each covered
 * by the coverage at the same position. For each such run it applies the lookups in record order
 * to a copy and emits the copy in place of the originals. Glyphs that start no match pass through
 * unchanged.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ContextSubstitutionFormat3 : OtfContextSubstitution
	{
		private CoverageTable[] coverages = null;
		private ushort[] lookupRecords = null;

		internal ContextSubstitutionFormat3()
		{
		}

		/// <summary>
		/// Чтение
		/// </summary>
		internal static ContextSubstitutionFormat3 Read(Stream stream)
		{
			long previousAddress = stream.Position;

			ContextSubstitutionFormat3 sender = new ContextSubstitutionFormat3();
			//версия
			sender.subtableFormat = OtfTable.ReadUInt16(stream, ref sender.isValid);
			//число групп последовательностей символов
			ushort sessionTerminated = OtfTable.ReadUInt16(stream, ref sender.isValid);
			//число последовательностей символов во всех группах
			ushort valueTerminated = OtfTable.ReadUInt16(stream, ref sender.isValid);
			ushort[] optionHandle = new ushort[sessionTerminated];
			OtfTable.ReadUInt16Array(stream, optionHandle, ref sender.isValid);

			sender.coverages = new CoverageTable[sessionTerminated];

			// Each record is a pair: an index into the matched run and an index into the owner's
			// lookup list.
			sender.lookupRecords = new ushort[valueTerminated * 2];
			OtfTable.ReadUInt16Array(stream, sender.lookupRecords, ref sender.isValid);

			for (int i = 0; i < optionHandle.Length; i++)
			{
				//начало подтаблицы последовательности символов
				if (optionHandle[i] > 0)
				{
					stream.Seek(previousAddress + optionHandle[i], SeekOrigin.Begin);
					sender.coverages[i] = CoverageTable.Read(stream);
				}
			}

			return sender;
		}

		internal override ushort[] ApplyToGlyphs(params ushort[] glyphIds)
		{
			List<ushort> data = new List<ushort>(glyphIds.Length);

			for (int i = 0; i < glyphIds.Length; i++)
			{
				bool isSubstituted = false;

				//счетчик найденных последовательностей символов
				int namesFramework = 0;

				//Begin sequence check
				//Check the current glyph with the sbstitution rule
				for (int j = i; j < glyphIds.Length && namesFramework < coverages.Length; j++, namesFramework++)
				{
					if (coverages[namesFramework].GetCoverageIndex(glyphIds[j]) == -1)
					{
						break;
					}
				}

				if (namesFramework == coverages.Length)
				{
					namesFramework = 0;
					ushort[] matched = new ushort[coverages.Length];
					System.Array.Copy(glyphIds, i, matched, 0, matched.Length);

					for (; namesFramework + 1 < lookupRecords.Length; namesFramework += 2)
					{
						ushort subCompleteFlag = lookupRecords[namesFramework];
						ushort subInitialAddress = lookupRecords[namesFramework + 1];

						int glyphIndex = subCompleteFlag;
						// Records pointing past the matched run are skipped; a lookup index
						// outside the list, or an entry that is not a substitution lookup, leaves
						// the glyph as is.
						if (glyphIndex >= matched.Length)
						{
							continue;
						}

						ushort itemsDomain = matched[glyphIndex];

						var lookups = OwnerTable.LookupList.Lookups;
						OtfSubstitutionLookup lookup = (lookups != null && subInitialAddress < lookups.Length) ? lookups[subInitialAddress] as OtfSubstitutionLookup : null;
						if (lookup != null)
						{
							itemsDomain = (ushort)(lookup.ApplyToGlyph(itemsDomain));
						}

						matched[glyphIndex] = itemsDomain;
					}

					data.AddRange(matched);
					isSubstituted = true;
					// Moves i to the last matched glyph so that the loop's increment resumes after
					// the run; for example, a match of 3 at i = 5 continues at 8.
					i = i + coverages.Length - 1;
				}

				if (!isSubstituted)
				{
					data.Add(glyphIds[i]);
				}
			}

			return data.ToArray();
		}

		public override string GetDescription()
		{
			return "Context lookup - format 3";
		}
	}

}
