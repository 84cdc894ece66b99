/*
 * Parses a one-to-many substitution subtable and applies it to glyph runs. Read takes a format, a
 * coverage offset and one sequence offset per coverage index, all relative to the subtable start,
 * then seeks to the coverage table and to each sequence in turn. ApplyToGlyphs replaces each
 * covered glyph with the sequence at its coverage index and copies every other glyph through.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfMultipleSubstitution : LookupSubtable
	{
		private ushort format = 0;						//версия
		private ushort coverageOffset = 0;					//смещение покрытия (относительное значение)
		private CoverageTable coverage = null;				//покрытие
		private ushort[][] sequences = null;			//последовательности субстантивных (множественных) альтернатив для каждой последовательности глифов


		public OtfMultipleSubstitution()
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

		internal ushort[][] Sequences
		{
			get
			{
				return sequences;
			}
			set
			{
				sequences = value;
			}
		}

		/// <summary>
		/// Чтение
		/// </summary>
		internal static OtfMultipleSubstitution Read(Stream stream)
		{
			// Base for the coverage offset and every sequence offset.
			long previousAddress = stream.Position;

			OtfMultipleSubstitution sender = new OtfMultipleSubstitution();
			//версия
			sender.format = OtfTable.ReadUInt16(stream, ref sender.isValid);
			//смещение определения кандидатов на замещение выборки (относительное значение)
			sender.coverageOffset = OtfTable.ReadUInt16(stream, ref sender.isValid);
			//число подтаблиц последовательностей символов
			ushort containerSet = OtfTable.ReadUInt16(stream, ref sender.isValid);
			// One offset per sequence, in coverage-index order; a count of 0 gives no sequences at
			// all.
			ushort[] appMap = new ushort[containerSet];
			OtfTable.ReadUInt16Array(stream, appMap, ref sender.isValid);

			//определение кандидатов на замещение выборки
			if (sender.coverageOffset > 0)
			{
				// Because every part is reached by seeking, the order of these reads does not
				// depend on how far the header read advanced.
				stream.Seek(previousAddress + sender.coverageOffset, SeekOrigin.Begin);
				sender.coverage = CoverageTable.Read(stream);
			}

			sender.sequences = new ushort[containerSet][];

			//подтаблица последовательностей символов, содержащая только одну последовательность символов
			for (int i = 0; i < containerSet; i++)
			{
				// Each sequence is a 16-bit glyph count followed by that many glyph ids; a count
				// of 0 gives an empty replacement.
				stream.Seek(previousAddress + appMap[i], SeekOrigin.Begin);
				//число последовательностей символов в данной подтаблице
				ushort variableEnabled = OtfTable.ReadUInt16(stream, ref sender.isValid);

				sender.sequences[i] = new ushort[variableEnabled];
				OtfTable.ReadUInt16Array(stream, sender.sequences[i], ref sender.isValid);
			}

			return sender;
		}

		/// <summary>
		/// Builds a new array whose length can grow or shrink. Example: input [5, 9], coverage maps
		/// glyph 9 to index 0, and sequence 0 is [12, 13], so the result is [5, 12, 13]; an empty
		/// sequence removes its glyph. With no coverage table, the input array is returned as it
		/// is.
		/// </summary>
		internal override ushort[] ApplyToGlyphs(params ushort[] glyphIds)
		{
			if (coverage != null)
			{
				List<ushort> data = new List<ushort>();

				//New result sequence
				for (int i = 0; i < glyphIds.Length; i++)
				{
					//определение индекса последовательности символов в покрытии входного glyph-а
					int containerSet = coverage.GetCoverageIndex(glyphIds[i]);
					// An index outside the sequence array counts as not covered, so the glyph is
					// kept.
					if (containerSet >= 0 && containerSet < sequences.Length)
					{
						data.AddRange(sequences[containerSet]);
					}
					else
					{
						data.Add(glyphIds[i]);
					}
				}

				glyphIds = data.ToArray();
			}

			return glyphIds;
		}

		public virtual string GetDescription()
		{
			return "Multiple lookup";
		}
	}
}
