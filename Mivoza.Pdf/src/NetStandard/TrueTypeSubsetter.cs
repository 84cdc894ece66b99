using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Builds the font program embedded for a TrueType font: the tables a PDF viewer needs
	/// (head, hhea, maxp, OS/2, hmtx, cmap, post, name, loca, glyf and the hinting tables) written
	/// as a new font file. When subsetting, glyf keeps only the glyphs used (with the components
	/// of composite glyphs and glyph 0); glyph ids stay the same, so the text needs no change.
	/// A font without glyf outlines is embedded whole.
	/// </summary>
	internal class TrueTypeSubsetter
	{
		private static readonly int[] EmbeddedTables = new int[]
		{
			0x636D6170, 0x63767420, 0x6670676D, 0x676C7966, 0x68656164, 0x68686561, 0x686D7478,
			0x6C6F6361, 0x6D617870, 0x6E616D65, 0x4F532F32, 0x706F7374, 0x70726570
		};

		private const int TagGlyf = 0x676C7966;
		private const int TagLoca = 0x6C6F6361;
		private const int TagHead = 0x68656164;

		private OtfFont font;
		private Dictionary<int, int[]> usedGlyphs;
		private bool subset;
		private PdfBlockStream cidSet;

		/// <param name="font">The font to embed.</param>
		/// <param name="usedGlyphs">The glyphs used in the document, by glyph index.</param>
		internal TrueTypeSubsetter(OtfFont font, Dictionary<int, int[]> usedGlyphs)
		{
			this.font = font;
			this.usedGlyphs = usedGlyphs;
		}

		/// <summary>
		/// Whether a subset is built; false after WriteFontProgram when the font had to be embedded
		/// whole.
		/// </summary>
		internal bool Subset
		{
			get { return subset; }
			set { subset = value; }
		}

		/// <summary>
		/// The CIDSet of the subset (one bit per glyph id, most significant bit first); null when
		/// the font is embedded whole.
		/// </summary>
		internal PdfBlockStream CidSet
		{
			get { return cidSet; }
		}

		/// <summary>
		/// Writes the font program.
		/// </summary>
		internal PdfBlockStream WriteFontProgram()
		{
			Dictionary<int, OtfTable> tables = font.Tables;
			OtfTable glyf, loca;
			tables.TryGetValue(TagGlyf, out glyf);
			tables.TryGetValue(TagLoca, out loca);
			OtfLocaTable locaTable = loca as OtfLocaTable;
			if (glyf == null || glyf.tableData == null || locaTable == null || locaTable.Offsets == null)
			{
				subset = false;
			}

			SortedDictionary<int, byte[]> output = new SortedDictionary<int, byte[]>();
			foreach (int tag in EmbeddedTables)
			{
				OtfTable table;
				if (tables.TryGetValue(tag, out table) && table.tableData != null)
				{
					output[tag] = table.tableData;
				}
			}

			if (subset)
			{
				uint[] offsets = locaTable.Offsets;
				byte[] glyphData = glyf.tableData;
				int numGlyphs = offsets.Length - 1;
				SortedSet<int> glyphs = new SortedSet<int>();
				Stack<int> pending = new Stack<int>();
				pending.Push(0);
				foreach (int glyph in usedGlyphs.Keys)
				{
					pending.Push(glyph);
				}
				while (pending.Count > 0)
				{
					int glyph = pending.Pop();
					if (glyph < 0 || glyph >= numGlyphs || !glyphs.Add(glyph))
					{
						continue;
					}
					foreach (int component in Components(glyphData, offsets[glyph], offsets[glyph + 1]))
					{
						pending.Push(component);
					}
				}

				MemoryStream newGlyf = new MemoryStream();
				byte[] newLoca = new byte[4 * (numGlyphs + 1)];
				for (int g = 0; g < numGlyphs; g++)
				{
					WriteUInt32(newLoca, 4 * g, (uint)newGlyf.Length);
					if (glyphs.Contains(g) && offsets[g + 1] > offsets[g] && offsets[g + 1] <= glyphData.Length)
					{
						newGlyf.Write(glyphData, (int)offsets[g], (int)(offsets[g + 1] - offsets[g]));
						while (newGlyf.Length % 4 != 0)
						{
							newGlyf.WriteByte(0);
						}
					}
				}
				WriteUInt32(newLoca, 4 * numGlyphs, (uint)newGlyf.Length);
				output[TagGlyf] = newGlyf.ToArray();
				output[TagLoca] = newLoca;
				if (output.ContainsKey(TagHead))
				{
					byte[] head = (byte[])output[TagHead].Clone();
					if (head.Length >= 52)
					{
						head[50] = 0;	// indexToLocFormat: long offsets
						head[51] = 1;
					}
					output[TagHead] = head;
				}

				int lastGlyph = glyphs.Count > 0 ? glyphs.Max : 0;
				byte[] bits = new byte[lastGlyph / 8 + 1];
				foreach (int g in glyphs)
				{
					bits[g / 8] |= (byte)(0x80 >> (g % 8));
				}
				cidSet = new PdfBlockStream(bits);
			}

			return WriteFont(output);
		}

		/// <summary>
		/// The glyphs a composite glyph is made of; none for a simple glyph.
		/// </summary>
		private static List<int> Components(byte[] data, uint start, uint end)
		{
			List<int> components = new List<int>();
			if (end <= start + 10 || end > data.Length)
			{
				return components;
			}
			short contours = (short)((data[start] << 8) | data[start + 1]);
			if (contours >= 0)
			{
				return components;
			}
			long p = start + 10;
			int flags;
			do
			{
				if (p + 4 > end)
				{
					break;
				}
				flags = (data[p] << 8) | data[p + 1];
				components.Add((data[p + 2] << 8) | data[p + 3]);
				p += 4;
				p += (flags & 0x0001) != 0 ? 4 : 2;
				if ((flags & 0x0008) != 0)
				{
					p += 2;
				}
				else if ((flags & 0x0040) != 0)
				{
					p += 4;
				}
				else if ((flags & 0x0080) != 0)
				{
					p += 8;
				}
			}
			while ((flags & 0x0020) != 0);
			return components;
		}

		/// <summary>
		/// Writes the tables (sorted by tag) as a TrueType font file with checksums.
		/// </summary>
		private static PdfBlockStream WriteFont(SortedDictionary<int, byte[]> tables)
		{
			int numTables = tables.Count;
			int entrySelector = 0;
			while ((2 << entrySelector) <= numTables)
			{
				entrySelector++;
			}
			int searchRange = (1 << entrySelector) * 16;

			byte[] header = new byte[12 + 16 * numTables];
			WriteUInt32(header, 0, 0x00010000);
			WriteUInt16(header, 4, numTables);
			WriteUInt16(header, 6, searchRange);
			WriteUInt16(header, 8, entrySelector);
			WriteUInt16(header, 10, numTables * 16 - searchRange);

			MemoryStream body = new MemoryStream();
			int entry = 12;
			int headOffset = -1;
			foreach (KeyValuePair<int, byte[]> table in tables)
			{
				byte[] data = table.Value;
				if (table.Key == TagHead && data.Length >= 12)
				{
					data = (byte[])data.Clone();
					WriteUInt32(data, 8, 0);	// checkSumAdjustment is set below
					headOffset = header.Length + (int)body.Length;
				}
				WriteUInt32(header, entry, (uint)table.Key);
				WriteUInt32(header, entry + 4, CheckSum(data, 0, data.Length));
				WriteUInt32(header, entry + 8, (uint)(header.Length + body.Length));
				WriteUInt32(header, entry + 12, (uint)data.Length);
				entry += 16;
				body.Write(data, 0, data.Length);
				while (body.Length % 4 != 0)
				{
					body.WriteByte(0);
				}
			}

			byte[] file = new byte[header.Length + body.Length];
			Array.Copy(header, file, header.Length);
			Array.Copy(body.ToArray(), 0, file, header.Length, body.Length);
			if (headOffset >= 0)
			{
				WriteUInt32(file, headOffset + 8, 0xB1B0AFBA - CheckSum(file, 0, file.Length));
			}
			return new PdfBlockStream(file);
		}

		private static uint CheckSum(byte[] data, int offset, int length)
		{
			uint sum = 0;
			for (int i = 0; i < length; i += 4)
			{
				uint word = 0;
				for (int j = 0; j < 4; j++)
				{
					word = (word << 8) | (i + j < length ? data[offset + i + j] : (byte)0);
				}
				sum += word;
			}
			return sum;
		}

		private static void WriteUInt16(byte[] data, int offset, int value)
		{
			data[offset] = (byte)(value >> 8);
			data[offset + 1] = (byte)value;
		}

		private static void WriteUInt32(byte[] data, int offset, uint value)
		{
			data[offset] = (byte)(value >> 24);
			data[offset + 1] = (byte)(value >> 16);
			data[offset + 2] = (byte)(value >> 8);
			data[offset + 3] = (byte)value;
		}
	}
}
