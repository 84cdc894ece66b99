/*
 * Reads a twelve-byte record of six 16-bit fields from the stream's current position, using the
 * OtfTable readers. It follows the same validity pattern as the eight-byte mapping header. Its
 * settable properties also let a record be filled in without reading.
 */
using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class NameRecord : OtfTable
	{
		#region Private members

		private UInt16 platformId;
		private UInt16 encodingId;
		private UInt16 languageId;
		private UInt16 nameId;
		private UInt16 length;
		private UInt16 offset;

		#endregion

		internal NameRecord() : base()
		{
		}

		internal UInt16 PlatformId { get { return this.platformId; } set { this.platformId = value; } }
		internal UInt16 EncodingId { get { return this.encodingId; } set { this.encodingId = value; } }
		internal UInt16 LanguageId { get { return this.languageId; } set { this.languageId = value; } }
		internal UInt16 NameId { get { return this.nameId; } set { this.nameId = value; } }
		internal UInt16 Length { get { return this.length; } set { this.length = value; } }
		internal UInt16 Offset { get { return this.offset; } set { this.offset = value; } }

		internal static NameRecord Read(Stream stream, Int32 previousAddress)
		{
			long y = stream.Position;
			
			NameRecord d = new NameRecord();

			// previousAddress is signed here, so zero or any negative value skips the bounds check
			// and leaves IsValid as it was.
			if (previousAddress > 0)
			{
				d.IsValid = y + previousAddress <= stream.Length;
			}

			// The reads assign fields in record order without seeking, so reordering them would
			// give values to the wrong fields. All six reads share the isValid flag.
			d.platformId = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.encodingId = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.languageId = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.nameId = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.length = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.offset = OtfTable.ReadUInt16(stream, ref d.isValid);

			return d;
		}
	}
}
