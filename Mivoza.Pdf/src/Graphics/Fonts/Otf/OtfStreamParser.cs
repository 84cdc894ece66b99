using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// Reads a TrueType / OpenType font (or one font of a collection) into an OtfFont: the table
	/// directory, then each requested table. Every table read also keeps its raw bytes, which the
	/// subsetter writes back when the font is embedded.
	/// </summary>
	internal class OtfStreamParser
	{
		private const int TagHead = 0x68656164;
		private const int TagHhea = 0x68686561;
		private const int TagMaxp = 0x6D617870;
		private const int TagOS2 = 0x4F532F32;
		private const int TagHmtx = 0x686D7478;
		private const int TagCmap = 0x636D6170;
		private const int TagPost = 0x706F7374;
		private const int TagName = 0x6E616D65;
		private const int TagLoca = 0x6C6F6361;
		private const int TagGlyf = 0x676C7966;
		private const int TagKern = 0x6B65726E;
		private const int TagCff = 0x43464620;
		private const int TagGsub = 0x47535542;
		private const int TagColr = 0x434F4C52;
		private const int TagCpal = 0x4350414C;
		private const int TagCblc = 0x43424C43;
		private const int TagCbdt = 0x43424454;
		private const int TagSvg = 0x53564720;

		private Stream stream;
		private int index;
		private int[] tables;

		internal OtfStreamParser(Stream stream)
			: this(stream, 0, null)
		{
		}

		/// <param name="stream">The font file.</param>
		/// <param name="index">The font in a collection (.ttc), zero based.</param>
		/// <param name="tables">The tags of the tables to read; null for OtfParser.address.</param>
		internal OtfStreamParser(Stream stream, int index, int[] tables)
		{
			this.stream = stream;
			this.index = index;
			this.tables = tables ?? OtfParser.DefaultTableTags;
		}

		/// <summary>
		/// Reads the font with the default features.
		/// </summary>
		internal OtfFont LoadFont()
		{
			return LoadFont(new PdfTrueTypeFontFeatures(), false);
		}

		/// <summary>
		/// Reads the font for the given features; a font for single-byte (ANSI) use also gets its
		/// 256 character widths.
		/// </summary>
		internal OtfFont LoadFont(PdfTrueTypeFontFeatures features, bool unicode)
		{
			if (features == null)
			{
				features = new PdfTrueTypeFontFeatures();
			}
			// A seekable copy, so tables can be read in any order whatever the source stream is.
			MemoryStream data = new MemoryStream();
			if (stream.CanSeek)
			{
				stream.Position = 0;
			}
			stream.CopyTo(data);
			data.Position = 0;

			bool valid = true;
			uint version = OtfTable.ReadUInt32(data, ref valid);
			if (version == 0x74746366)	// "ttcf"
			{
				OtfTable.ReadUInt32(data, ref valid);
				uint numFonts = OtfTable.ReadUInt32(data, ref valid);
				if (index < 0 || index >= numFonts)
				{
					throw new ArgumentOutOfRangeException("index", "The font collection has no font with this index.");
				}
				data.Seek(12 + 4 * index, SeekOrigin.Begin);
				data.Seek(OtfTable.ReadUInt32(data, ref valid), SeekOrigin.Begin);
				version = OtfTable.ReadUInt32(data, ref valid);
			}
			if (version != 0x00010000 && version != 0x4F54544F && version != 0x74727565)	// 1.0, "OTTO", "true"
			{
				throw new InvalidDataException("The stream is not a TrueType or OpenType font.");
			}
			ushort numTables = OtfTable.ReadUInt16(data, ref valid);
			data.Seek(6, SeekOrigin.Current);
			Dictionary<int, uint[]> directory = new Dictionary<int, uint[]>();
			for (int i = 0; i < numTables && valid; i++)
			{
				int tag = (int)OtfTable.ReadUInt32(data, ref valid);
				OtfTable.ReadUInt32(data, ref valid);	// checksum
				uint offset = OtfTable.ReadUInt32(data, ref valid);
				uint length = OtfTable.ReadUInt32(data, ref valid);
				if (offset + (long)length <= data.Length)
				{
					directory[tag] = new uint[] { offset, length };
				}
			}

			List<int> wanted = new List<int>(tables);
			OtfFont font = new OtfFont();
			font.Features = features;

			// The tables others depend on come first: head (units, loca format), maxp (glyph
			// count), hhea (number of metrics).
			OtfHeadTable head = Read(data, directory, TagHead) ? OtfHeadTable.Read(data, directory[TagHead][1]) : null;
			if (head == null)
			{
				throw new InvalidDataException("The font has no head table.");
			}
			int unitsPerEm = head.UnitsPerEm > 0 ? head.UnitsPerEm : 1000;
			Add(font, head, data, directory, TagHead);
			font.HeadTable = head;

			OtfMaxpTable maxp = Read(data, directory, TagMaxp) ? OtfMaxpTable.Read(data, directory[TagMaxp][1]) : null;
			Add(font, maxp, data, directory, TagMaxp);
			font.MaxpTable = maxp;
			int numGlyphs = maxp != null ? maxp.NumGlyphs : 0;

			OtfHheaTable hhea = Read(data, directory, TagHhea) ? OtfHheaTable.Read(data, directory[TagHhea][1], unitsPerEm) : null;
			Add(font, hhea, data, directory, TagHhea);
			font.HheaTable = hhea;

			foreach (int tag in wanted)
			{
				if (tag == TagHead || tag == TagMaxp || tag == TagHhea || font.Tables.ContainsKey(tag) || !Read(data, directory, tag))
				{
					continue;
				}
				uint length = directory[tag][1];
				OtfTable table = null;
				switch (tag)
				{
					case TagOS2:
						font.Os2Table = OtfOS2Table.Read(data, length);
						table = font.Os2Table;
						break;
					case TagHmtx:
						font.HmtxTable = OtfHmtxTable.Read(data, length, hhea != null ? hhea.NumberOfHMetrics : 0, unitsPerEm);
						table = font.HmtxTable;
						break;
					case TagCmap:
						font.CmapTable = OtfCmapTable.Read(data, length);
						table = font.CmapTable;
						break;
					case TagPost:
						font.PostTable = OtfPostTable.Read(data, length);
						table = font.PostTable;
						break;
					case TagName:
						table = OtfNameTable.Read(data, length);
						break;
					case TagLoca:
						table = OtfLocaTable.Read(data, length, head.IndexToLocFormat, numGlyphs);
						break;
					case TagGlyf:
						table = OtfGlyfTable.Read(data, length);
						break;
					case TagCff:
						table = OtfCffTable.Read(data, length);
						break;
					case TagKern:
						OtfKernTable kern = OtfKernTable.Read(data, length, (ushort)unitsPerEm);
						font.LookupTableToken = kern;
						table = kern;
						break;
					case TagGsub:
						GsubTable gsub = GsubTable.Read(data, length, features);
						font.SubstitutionToken = gsub;
						table = gsub;
						break;
					case TagColr:
						table = OtfColrTable.Read(data, length);
						break;
					case TagCpal:
						table = ColorPaletteTable.Read(data, length);
						break;
					case TagCblc:
						table = OtfCblcTable.Read(data, length);
						break;
					case TagCbdt:
						table = OtfCbdtTable.Read(data, length);
						break;
					case TagSvg:
						table = OtfSvgTable.Read(data, length);
						break;
					default:
						table = new OtfTable();
						table.tag = (uint)tag;
						break;
				}
				Add(font, table, data, directory, tag);
			}

			if (!unicode)
			{
				font.LoadWidths();
			}
			return font;
		}

		/// <summary>
		/// Positions the data at the table; false when the font has no such table.
		/// </summary>
		private static bool Read(Stream data, Dictionary<int, uint[]> directory, int tag)
		{
			uint[] entry;
			if (!directory.TryGetValue(tag, out entry))
			{
				return false;
			}
			data.Seek(entry[0], SeekOrigin.Begin);
			return true;
		}

		/// <summary>
		/// Registers the table with the font and keeps its raw bytes.
		/// </summary>
		private static void Add(OtfFont font, OtfTable table, Stream data, Dictionary<int, uint[]> directory, int tag)
		{
			if (table == null)
			{
				return;
			}
			if (table.tableData == null)
			{
				uint[] entry = directory[tag];
				table.tableData = new byte[entry[1]];
				data.Seek(entry[0], SeekOrigin.Begin);
				data.Read(table.tableData, 0, table.tableData.Length);
			}
			font.Tables[tag] = table;
		}
	}
}
