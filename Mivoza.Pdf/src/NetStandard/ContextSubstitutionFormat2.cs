/*
 * Reads and applies a class-based context substitution. Read loads a coverage table, a class
 * definition and one set of rules per class, using offsets relative to the subtable start; each
 * rule's offset is relative to its own set. ApplyToGlyphs takes a glyph that the coverage table
 * accepts and picks the rule set for that glyph's class. It then tries the rules in order against
 * the classes of the glyphs that follow. The first full match has its lookup records applied to a
 * copy of the matched run, which is emitted in place of the original glyphs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ContextSubstitutionFormat2 : OtfContextSubstitution
	{
		private CoverageTable coverage = null;
		private OtfClassDefinition classDefinition = null;
		/// <summary>
		/// Indexed by class; an entry stays null when its offset is zero, and ApplyToGlyphs checks
		/// for that before use.
		/// </summary>
		private ContextRule[][] classRuleSets = null;

		internal ContextSubstitutionFormat2()
		{
		}

		/// <summary>
		/// Чтение
		/// </summary>
		internal static ContextSubstitutionFormat2 Read(Stream stream)
		{
			long previousAddress = stream.Position;

			ContextSubstitutionFormat2 sender = new ContextSubstitutionFormat2();
			//версия
			sender.subtableFormat = OtfTable.ReadUInt16(stream, ref sender.isValid);
			//смещение определения кандидатов на замещение выборки (относительное значение)
			ushort removalMap = OtfTable.ReadUInt16(stream, ref sender.isValid);
			//смещение определения контекста (относительное значение)
			ushort synchronizeMap = OtfTable.ReadUInt16(stream, ref sender.isValid);
			//число подтаблиц последовательностей символов
			ushort containerSet = OtfTable.ReadUInt16(stream, ref sender.isValid);
			ushort[] appMap = new ushort[containerSet];
			OtfTable.ReadUInt16Array(stream, appMap, ref sender.isValid);

			//определение кандидатов на замещение выборки
			if (removalMap > 0)
			{
				stream.Seek(previousAddress + removalMap, SeekOrigin.Begin);
				sender.coverage = CoverageTable.Read(stream);
			}

			//определение контекста
			if (synchronizeMap > 0)
			{
				stream.Seek(previousAddress + synchronizeMap, SeekOrigin.Begin);
				sender.classDefinition = OtfClassDefinition.Read(stream);
			}

			sender.classRuleSets = new ContextRule[containerSet][];

			//подтаблица последовательностей символов, содержащая индивидуальные последовательности символов
			for (int i = 0; i < containerSet; i++)
			{
				if (appMap[i] != 0)
				{
					stream.Seek(previousAddress + appMap[i], SeekOrigin.Begin);
					//число последовательностей символов для данного обеспечения
					ushort variableEnabled = OtfTable.ReadUInt16(stream, ref sender.isValid);
					ushort[] optionHandle = new ushort[variableEnabled];
					OtfTable.ReadUInt16Array(stream, optionHandle, ref sender.isValid);

					sender.classRuleSets[i] = new ContextRule[variableEnabled];

					for (int j = 0; j < variableEnabled; j++)
					{
						//последовательность символов
						stream.Seek(previousAddress + appMap[i] + optionHandle[j], SeekOrigin.Begin);
						sender.classRuleSets[i][j] = ContextRule.Read(stream);
					}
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

				//подтаблица последовательностей символов, к которой есть доступ по таблице покрытия
				int containerSet = coverage.GetCoverageIndex(glyphIds[i]);

				if (containerSet != -1)
				{
					//индекс последовательности символов в шрифте, используемый как индекс покрытия
					int variableEnabled = classDefinition.GetClass(glyphIds[i]);

					//обрабатываем только при наличии последовательности в шрифте
					if (variableEnabled != -1 && variableEnabled < classRuleSets.Length && classRuleSets[variableEnabled] != null)
					{
						foreach (ContextRule handler in classRuleSets[variableEnabled])
						{
							int valueAddress = 0;
							int j = i + 1;
							// Compares the class of each following glyph with the rule's input
							// values; running out of glyphs leaves the count short and the rule
							// unmatched.
							while (j < glyphIds.Length && valueAddress < handler.InputSequence.Length)
							{
								variableEnabled = classDefinition.GetClass(glyphIds[j]);
								if (variableEnabled != handler.InputSequence[valueAddress])
								{
									break;
								}

								j++;
								valueAddress++;
							}

							if (valueAddress == handler.InputSequence.Length)
							{
								var subInput = handler.LookupRecords;
								ushort[] sequence = new ushort[handler.InputSequence.Length + 1];
								// Example: for glyphs g1 g2 g3 and a one-value rule that g2's
								// class matches, g1 g2 are copied; a record (1, 3) then replaces
								// g2 with lookup 3's result, and the output is g1, g2', g3.
								Array.Copy(glyphIds, i, sequence, 0, sequence.Length);

								valueAddress = 0;
								for (; valueAddress + 1 < subInput.Length; valueAddress += 2)
								{
									ushort completeFlag = subInput[valueAddress];
									ushort initialAddress = subInput[valueAddress + 1];

									if (completeFlag >= sequence.Length)
									{
										continue;
									}

									ushort changeDomain = sequence[completeFlag];
									var lookups = OwnerTable.LookupList.Lookups;
									OtfSubstitutionLookup lookup = (lookups != null && initialAddress < lookups.Length) ? lookups[initialAddress] as OtfSubstitutionLookup : null;
									if (lookup != null)
									{
										changeDomain = (ushort)(lookup.ApplyToGlyph(changeDomain));
									}

									sequence[completeFlag] = changeDomain;
								}

								data.AddRange(sequence);
								isSubstituted = true;
								// Skips the glyphs consumed by the match; with the loop's
								// increment, a two-glyph match at i = 0 resumes at 2.
								i += handler.InputSequence.Length;
								break;
							}
						}
					}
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
			return "Context lookup - format 2";
		}
	}

}
