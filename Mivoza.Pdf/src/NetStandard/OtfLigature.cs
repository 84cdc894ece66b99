using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfLigature : OtfTable
	{
		private ushort ligatureGlyph = 0;					//лигатура
		private ushort[] componentGlyphs = null;				//компоненты лигатуры, кроме первого (т.к. для покрытия)

		public OtfLigature()
		{
		}

		internal ushort LigatureGlyph
		{
			get
			{
				return ligatureGlyph;
			}
			set
			{
				ligatureGlyph = value;
			}
		}

		internal ushort[] ComponentGlyphs
		{
			get
			{
				return componentGlyphs;
			}
			set
			{
				componentGlyphs = value;
			}
		}

		/// <summary>
		/// Чтение
		/// </summary>
		internal static OtfLigature Read(Stream stream)
		{
			OtfLigature sender = new OtfLigature();

			//ID лигатуры (в шрифте)
			sender.ligatureGlyph = OtfTable.ReadUInt16(stream, ref sender.isValid);
			//длина последовательности лигатур (вкл-ая наличие или отсутствие первого элемента)
			ushort valueTerminated = OtfTable.ReadUInt16(stream, ref sender.isValid);

			//Sequence = Coverage Index and Ligature Component Glyphs, but exclude the first glyph
			sender.componentGlyphs = new ushort[valueTerminated - 1];
			OtfTable.ReadUInt16Array(stream, sender.componentGlyphs, ref sender.isValid);

			return sender;
		}
	}

}
