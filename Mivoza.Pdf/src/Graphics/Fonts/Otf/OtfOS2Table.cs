using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// The OS/2 table: the typographic metrics used for the font descriptor.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OtfOS2Table : OtfTable
	{
		private short typoAscender;
		private short typoDescender;
		private short typoLineGap;
		private short capHeight;

		internal OtfOS2Table()
		{
			this.tag = 0x4F532F32;	// "OS/2"
		}

		internal short STypoAscender { get { return this.typoAscender; } }

		internal short STypoDescender { get { return this.typoDescender; } }

		internal short TypoLeading { get { return this.typoLineGap; } }

		/// <summary>
		/// sCapHeight (version 2 and later); for older tables the typographic ascender.
		/// </summary>
		internal short CapHeight { get { return this.capHeight; } }

		internal static OtfOS2Table Read(Stream stream, uint tableLength)
		{
			long start = stream.Position;
			OtfOS2Table d = new OtfOS2Table();
			if (tableLength > 0)
			{
				d.IsValid = start + tableLength <= stream.Length;
			}
			ushort version = OtfTable.ReadUInt16(stream, ref d.isValid);
			// xAvgCharWidth to sFamilyClass (15 int16), panose (10), ulUnicodeRange1-4 (16),
			// achVendID (4), fsSelection, usFirstCharIndex, usLastCharIndex (6).
			stream.Seek(start + 68, SeekOrigin.Begin);
			d.typoAscender = OtfTable.ReadInt16(stream, ref d.isValid);
			d.typoDescender = OtfTable.ReadInt16(stream, ref d.isValid);
			d.typoLineGap = OtfTable.ReadInt16(stream, ref d.isValid);
			d.capHeight = d.typoAscender;
			if (version >= 2 && tableLength >= 90)
			{
				// usWinAscent, usWinDescent, ulCodePageRange1-2, sxHeight, then sCapHeight.
				stream.Seek(start + 88, SeekOrigin.Begin);
				d.capHeight = OtfTable.ReadInt16(stream, ref d.isValid);
			}
			return d;
		}
	}
}
