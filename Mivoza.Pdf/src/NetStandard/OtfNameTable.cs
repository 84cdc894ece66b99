/*
 * Reads a name table and extracts two strings from it. The first record with name id 1 gives the
 * family name and the first with id 6 gives the PostScript name. All name records are read first;
 * then each string is fetched by seeking into the string storage, and the scan stops once both are
 * found. A missing PostScript name falls back to the family name, and spaces are stripped from the
 * result.
 */
using System;
using System.IO;
using System.Text;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfNameTable : OtfTable
	{
		#region Private members

		private String postScriptName;
		private String familyName;
		private UInt16 format;
		private UInt16 count;
		private UInt16 stringOffset;
		private NameRecord[] nameRecords;

		#endregion

		internal OtfNameTable() : base()
		{
			this.tag = 0x6E616D65;  // "name"
			this.postScriptName = "Unknown";
			this.familyName = "Unknown";
		}

		internal String PostScriptName { get { return this.postScriptName; } set { this.postScriptName = value; } }
		internal String FamilyName { get { return this.familyName; } set { this.familyName = value; } }
		internal UInt16 Format { get { return this.format; } set { this.format = value; } }
		internal UInt16 Count { get { return this.count; } set { this.count = value; } }
		internal UInt16 StringOffset { get { return this.stringOffset; } set { this.stringOffset = value; } }
		internal NameRecord[] NameRecords { get { return this.nameRecords; } set { this.nameRecords = value; } }

		internal static OtfNameTable Read(Stream stream, uint length)
		{
			// Table start; the string storage and every seek below are measured from here.
			long y = stream.Position;
			
			OtfNameTable d = new OtfNameTable();

			if (length > 0)
			{
				d.IsValid = y + length <= stream.Length;
			}

			d.format = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.count = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.stringOffset = OtfTable.ReadUInt16(stream, ref d.isValid);

			d.nameRecords = new NameRecord[d.count];
			for (int i = 0; i < d.count; i++)
			{
				// Records are read back to back here, before the loop below starts seeking,
				// because those seeks leave the stream inside the string storage.
				d.nameRecords[i] = NameRecord.Read(stream, 0);
			}
			for (int i = 0; i < d.count; i++)
			{
				int a = d.nameRecords[i].PlatformId;
				UInt16 b = d.nameRecords[i].NameId;
				int c = d.nameRecords[i].Length;
				int f = d.nameRecords[i].Offset;
				// The string storage begins stringOffset bytes after the table start, and each
				// record's offset is relative to that storage.
				stream.Seek(y + d.stringOffset + f, SeekOrigin.Begin);
				byte[] g = new byte[c];
				int e = stream.Read(g, 0, c);
				// Platforms 0 and 3 hold UTF-16 big-endian text, which is decoded as such only
				// when the byte length is even. Any other platform, or an odd length, falls back
				// to single-byte decoding. Example: 10 bytes on platform 3 give 5 characters.
				string str = a == 0 || a == 3 ? (c % 2 == 0 ? Encoding.BigEndianUnicode.GetString(g, 0, g.Length) : SingleByteEncoding.Shared.Decode(g, 0, g.Length)) : SingleByteEncoding.Shared.Decode(g, 0, g.Length);
				if (b == 1 && d.familyName == "Unknown")
				{
					d.familyName = str;
				}
				if (b == 6 && d.postScriptName == "Unknown")
				{
					d.postScriptName = str;
				}
				// "Unknown" doubles as the not-found marker, so the loop ends as soon as neither
				// field still holds it.
				if (d.familyName != "Unknown" && d.postScriptName != "Unknown")
				{
					break;
				}
			}

			if (d.postScriptName == "Unknown")
			{
				d.postScriptName = d.familyName;
			}

			// Example: a family name "My Font" used as the fallback becomes "MyFont".
			d.postScriptName = d.postScriptName.Replace(" ", "");

			return d;
		}
	}
}
