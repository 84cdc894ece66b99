/*
 * Reads one ligature-substitution subtable of an OpenType font from a stream and uses it to
 * replace runs of glyph IDs with single ligature glyphs. Read parses the header, the coverage
 * table and every ligature set, following offsets measured from the subtable start. ApplyToGlyphs
 * then walks a glyph array, uses the coverage index of each glyph to pick a ligature set, and
 * tries that set's ligatures in stored order. The first ligature whose remaining components all
 * match wins.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class LigatureSubstitution : LookupSubtable
	{
		private ushort format = 0;						//версия
		private ushort coverageOffset = 0;					//смещение покрытия (относительное значение)
		private CoverageTable coverage = null;				//покрытие
		private OtfLigature[][] ligatureSets = null;			//последовательности лигатур


		public LigatureSubstitution()
		{
		}

		internal ushort Format
		{
			get
			{
				return format;
			}
			set
			{
				format = value;
			}
		}

		internal ushort CoverageOffset
		{
			get
			{
				return coverageOffset;
			}
			set
			{
				coverageOffset = value;
			}
		}

		internal CoverageTable Coverage
		{
			get
			{
				return coverage;
			}
			set
			{
				coverage = value;
			}
		}

		internal OtfLigature[][] LigatureSets
		{
			get
			{
				return ligatureSets;
			}
			set
			{
				ligatureSets = value;
			}
		}

		/// <summary>
		/// Чтение
		/// </summary>
		internal static LigatureSubstitution Read(Stream stream)
		{
			// Every offset in this subtable is relative to its start, so the start position is
			// captured before anything is read and added to each Seek below.
			long previousAddress = stream.Position;

			LigatureSubstitution sender = new LigatureSubstitution();
			//версия
			sender.format = OtfTable.ReadUInt16(stream, ref sender.isValid);
			//смещение определения кандидатов на замещение выборки (относительное значение)
			sender.coverageOffset = OtfTable.ReadUInt16(stream, ref sender.isValid);
			//число подтаблиц последовательностей символов
			ushort containerSet = OtfTable.ReadUInt16(stream, ref sender.isValid);
			// Each appMap entry is the offset of one ligature set; entry i belongs to coverage
			// index i, which is how ApplyToGlyphs finds the set for a first glyph.
			ushort[] appMap = new ushort[containerSet];
			OtfTable.ReadUInt16Array(stream, appMap, ref sender.isValid);

			//определение кандидатов на замещение выборки
			if (sender.coverageOffset > 0)
			{
				// A zero coverage offset leaves coverage null, and ApplyToGlyphs then returns its
				// input unchanged.
				stream.Seek(previousAddress + sender.coverageOffset, SeekOrigin.Begin);
				sender.coverage = CoverageTable.Read(stream);
			}

			sender.ligatureSets = new OtfLigature[containerSet][];

			//подтаблица последовательностей символов, содержащая индивидуальные последовательности символов
			for (int i = 0; i < containerSet; i++)
			{
				stream.Seek(previousAddress + appMap[i], SeekOrigin.Begin);

				//число последовательностей символов в данной подтаблице
				ushort variableEnabled = OtfTable.ReadUInt16(stream, ref sender.isValid);
				ushort[] optionHandle = new ushort[variableEnabled];
				OtfTable.ReadUInt16Array(stream, optionHandle, ref sender.isValid);

				sender.ligatureSets[i] = new OtfLigature[variableEnabled];

				for (int j = 0; j < variableEnabled; j++)
				{
					//последовательность лигатур
					stream.Seek(previousAddress + appMap[i] + optionHandle[j], SeekOrigin.Begin);
					sender.ligatureSets[i][j] = OtfLigature.Read(stream);
				}
			}

			// The stream is left wherever the last ligature read ended, not after the header.
			return sender;
		}

		/// <summary>
		/// Returns a new array when coverage is present, otherwise the same array; the input array
		/// itself is never written.
		/// </summary>
		internal override ushort[] ApplyToGlyphs(params ushort[] glyphIds)
		{
			List<ushort> data = new List<ushort>();
			if (coverage != null)
			{
				//supported glyph shapes in font inside and after sequence[i]
				for (int i = 0; i < glyphIds.Length; i++)
				{
					//индекс последовательности лигатур в покрытии, на основании которого начинается поиск
					int containerSet = coverage.GetCoverageIndex(glyphIds[i]);
					// Glyphs not in the coverage (negative index) or whose index has no ligature
					// set are copied through unchanged.
					if (containerSet >= 0 && containerSet < ligatureSets.Length)
					{
						OtfLigature[] instance = ligatureSets[containerSet];

						bool isSubstituted = false;

						for (int j = 0; j < instance.Length; j++)
						{
							//проверяем на точное совпадение лигатуру (кроме первого символов), добавляем в случае совпадения и переходим далее
							int userMethod = 0;
							// ComponentGlyphs holds only the glyphs after the first, because the
							// first is already matched by the coverage lookup, so comparison
							// starts at i + 1.
							int sessionAddress = i + 1;
							while (sessionAddress < glyphIds.Length && userMethod < instance[j].ComponentGlyphs.Length)
							{
								if (glyphIds[sessionAddress] != instance[j].ComponentGlyphs[userMethod])
								{
									break;
								}

								sessionAddress++;
								userMethod++;
							}

							// Running off the end of glyphIds leaves userMethod short, so a
							// partial match at the end of the run never substitutes; a ligature
							// with no components matches at once and replaces the single glyph.
							if (userMethod == instance[j].ComponentGlyphs.Length)
							{
								//Match
								isSubstituted = true;

								data.Add(instance[j].LigatureGlyph);
								// Skips the consumed components; the loop's own i++ then steps
								// past the first glyph. For f, f, i against f + [f, i], userMethod
								// is 2, i goes from 0 to 2 and then 3, and the output is the one
								// ligature glyph.
								i += userMethod;

								break;
							}
						}

						if (!isSubstituted)
						{
							data.Add(glyphIds[i]);
						}
					}
					else
					{
						data.Add(glyphIds[i]);
					}
				}

				// The result can be shorter than the input, by the number of components absorbed
				// into ligatures.
				glyphIds = data.ToArray();
			}

			return glyphIds;
		}

		public virtual string GetDescription()
		{
			return "Ligature lookup";
		}
	}
}
