/*
 * Parsing is split between load time and lookup time. Read copies the whole table into tableData
 * and takes the document list offset from the header that follows a skipped 16-bit version.
 * GetSvgDocument parses the document records from that offset on every call, returns the first
 * record whose glyph range covers the glyph, and gunzips it when it is stored compressed.
 */
using System.IO;
using System.IO.Compression;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// The 'SVG ' table of a color font: SVG documents for ranges of glyphs.
	/// </summary>
	internal class OtfSvgTable : OtfTable
	{
		private uint documentListOffset;

		internal OtfSvgTable()
		{
			this.tag = 0x53564720;	// "SVG "
		}

		internal static OtfSvgTable Read(Stream stream, uint length)
		{
			OtfSvgTable d = new OtfSvgTable();
			long start = stream.Position;
			d.tableData = new byte[length];
			// A short read marks the table invalid; the header is then parsed from whatever was
			// copied.
			d.isValid = stream.Read(d.tableData, 0, d.tableData.Length) == d.tableData.Length;
			MemoryStream table = new MemoryStream(d.tableData);
			OtfTable.ReadUInt16(table, ref d.isValid);	// version
			d.documentListOffset = OtfTable.ReadUInt32(table, ref d.isValid);
			return d;
		}

		/// <summary>
		/// The SVG document of the glyph (ungzipped), or null when the table has none for it.
		/// </summary>
		internal byte[] GetSvgDocument(ushort glyphId)
		{
			// A fresh stream and validity flag per call, so lookups do not disturb each other or
			// the table's IsValid.
			bool valid = true;
			MemoryStream table = new MemoryStream(tableData);
			table.Position = documentListOffset;
			// Each record is 12 bytes: first glyph, last glyph, and then the document's offset and
			// length. A failed read ends the loop.
			ushort count = OtfTable.ReadUInt16(table, ref valid);
			for (int i = 0; i < count && valid; i++)
			{
				ushort startGlyph = OtfTable.ReadUInt16(table, ref valid);
				ushort endGlyph = OtfTable.ReadUInt16(table, ref valid);
				uint offset = OtfTable.ReadUInt32(table, ref valid);
				uint length = OtfTable.ReadUInt32(table, ref valid);
				// The range is inclusive at both ends.
				if (glyphId < startGlyph || glyphId > endGlyph)
				{
					continue;
				}
				// Document offsets count from the start of the document list, not from the table
				// start.
				long position = documentListOffset + (long)offset;
				// A failed record read or a document running past the copied table gives null
				// rather than a partial copy.
				if (!valid || position + length > tableData.Length)
				{
					return null;
				}
				byte[] document = new byte[length];
				System.Array.Copy(tableData, position, document, 0, length);
				// 0x1F 0x8B is the gzip signature, so only gzip data is inflated; anything else is
				// returned as stored.
				if (length > 2 && document[0] == 0x1F && document[1] == 0x8B)
				{
					MemoryStream unzipped = new MemoryStream();
					using (GZipStream gzip = new GZipStream(new MemoryStream(document), CompressionMode.Decompress))
					{
						gzip.CopyTo(unzipped);
					}
					document = unzipped.ToArray();
				}
				return document;
			}
			return null;
		}
	}
}
