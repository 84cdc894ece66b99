/*
 * Parses a one-to-one substitution subtable in either of its two formats and maps glyph ids
 * through it. Read takes the format and the coverage offset, then either a delta (format 1) or a
 * substitute array (format 2). It seeks to the coverage table last, relative to the subtable
 * start. ApplyToGlyph uses the delta or the coverage index, and ApplyToGlyphs runs it over an
 * array in place.
 */
using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfSingleSubstitution : LookupSubtable
	{
		private ushort format = 0;						//версия
		private ushort coverageOffset = 0;					//смещение покрытия (относительное значение)
		private CoverageTable coverage = null;				//покрытие
		private short deltaGlyphId = 0;					//delta glyphID for 1st subst-type
		private ushort glyphCount = 0;				//число glyphID
		private ushort[] substituteGlyphIds = null;				//glyphID substitutions


		public OtfSingleSubstitution()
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

		internal short DeltaGlyphId
		{
			get
			{
				return deltaGlyphId;
			}
			set
			{
				deltaGlyphId = value;
			}
		}

		internal ushort GlyphCount
		{
			get
			{
				return glyphCount;
			}
			set
			{
				glyphCount = value;
			}
		}

		internal ushort[] SubstituteGlyphIds
		{
			get
			{
				return substituteGlyphIds;
			}
			set
			{
				substituteGlyphIds = value;
			}
		}

		/// <summary>
		/// Чтение
		/// </summary>
		internal static OtfSingleSubstitution Read(Stream stream)
		{
			// Base for the coverage offset.
			long previousAddress = stream.Position;

			OtfSingleSubstitution sender = new OtfSingleSubstitution();
			//версия
			sender.format = OtfTable.ReadUInt16(stream, ref sender.isValid);
			//смещение определения кандидатов на замещение выборки (относительное значение)
			sender.coverageOffset = OtfTable.ReadUInt16(stream, ref sender.isValid);

			switch (sender.format)
			{
				case 1:
					//отдельная подстановка

					//delta для вычисления входного glyphID
					sender.deltaGlyphId = OtfTable.ReadInt16(stream, ref sender.isValid);
					break;
				case 2:
					//подстановка glyphID-индексов

					//substitute array count
					sender.glyphCount = OtfTable.ReadUInt16(stream, ref sender.isValid);

					sender.substituteGlyphIds = new ushort[sender.glyphCount];
					OtfTable.ReadUInt16Array(stream, sender.substituteGlyphIds, ref sender.isValid);
					break;
				// Any format other than 1 or 2 marks the subtable invalid; the coverage table is
				// still read below.
				default:
					sender.isValid = false;
					break;
			}

			//определение кандидатов на замещение выборки
			if (sender.coverageOffset > 0)
			{
				// The seek makes the coverage read independent of how far the format-specific part
				// moved the stream.
				stream.Seek(previousAddress + sender.coverageOffset, SeekOrigin.Begin);
				sender.coverage = CoverageTable.Read(stream);
			}

			return sender;
		}

		internal override int ApplyToGlyph(int glyphId)
		{
			int data = glyphId;

			switch (format)
			{
				// Format 1 adds the delta to any glyph without consulting coverage. Example: glyph
				// 40 with delta -3 becomes 37.
				case 1:
					//отдельная подстановка
					data = glyphId + deltaGlyphId;
					break;
				case 2:
					//подстановка glyphID-индексов
					if (coverage != null)
					{
						// A coverage index outside the substitute array leaves the glyph
						// unchanged, as do a missing coverage table and an unknown format.
						int containerSet = coverage.GetCoverageIndex(glyphId);
						if (containerSet >= 0 && containerSet < substituteGlyphIds.Length)
						{
							data = substituteGlyphIds[containerSet];
						}
					}
					break;
			}

			return data;
		}

		internal override ushort[] ApplyToGlyphs(params ushort[] glyphIds)
		{
			for (int i = 0; i < glyphIds.Length; i++)
			{
				// The input array is overwritten and returned. In an unchecked context the cast
				// keeps only the low 16 bits, so glyph 65535 with delta 2 wraps to 1.
				glyphIds[i] = (ushort)(ApplyToGlyph(glyphIds[i]));
			}

			return glyphIds;
		}

		public virtual string GetDescription()
		{
			return "Single lookup";
		}
	}
}
