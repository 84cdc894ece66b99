/*
 * Reads the header of a GSUB glyph substitution table and the three lists it points to. The five
 * 16-bit header fields are read first. The script, feature and lookup lists are then each read
 * after seeking to the table start plus their offset. The feature settings only filter the feature
 * list, and the lookup list receives this table while it is still being built.
 */
using System;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfGsubTable : OtfTable
	{
		#region Private members

		private UInt16 majorVersion;
		private UInt16 minorVersion;
		private UInt16 scriptListOffset;
		private UInt16 featureListOffset;
		private UInt16 lookupListOffset;

		private OtfScriptList scriptList;
		private OtfFeatureList featureList;
		private OtfLookupList lookupList;

		#endregion

		internal OtfGsubTable()
		{
			this.tag = 0x47535542; //GSUB
		}

		internal ushort MajorVersion { get { return this.majorVersion; } set { this.majorVersion = value; } }
		internal ushort MinorVersion { get { return this.minorVersion; } set { this.minorVersion = value; } }
		internal ushort ScriptListOffset { get { return this.scriptListOffset; } set { this.scriptListOffset = value; } }
		internal ushort FeatureListOffset { get { return this.featureListOffset; } set { this.featureListOffset = value; } }
		internal ushort LookupListOffset { get { return this.lookupListOffset; } set { this.lookupListOffset = value; } }

		internal OtfScriptList ScriptList { get { return this.scriptList; } set { this.scriptList = value; } }
		internal OtfFeatureList FeatureList { get { return this.featureList; } set { this.featureList = value; } }
		internal OtfLookupList LookupList { get { return this.lookupList; } set { this.lookupList = value; } }

		internal static OtfGsubTable Read(Stream stream, UInt32 length, PdfTrueTypeFontFeatures features)
		{
			// Every list offset is relative to this position, the table's first byte.
			long y = stream.Position;

			OtfGsubTable d = new OtfGsubTable();

			if (length > 0)
			{
				// A zero length skips the check that the whole table fits in the stream.
				d.IsValid = y + length <= stream.Length;
			}

			d.majorVersion = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.minorVersion = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.scriptListOffset = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.featureListOffset = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.lookupListOffset = OtfTable.ReadUInt16(stream, ref d.isValid);

			stream.Seek(y + d.scriptListOffset, SeekOrigin.Begin);
			d.scriptList = OtfScriptList.Read(stream, 0);

			stream.Seek(y + d.featureListOffset, SeekOrigin.Begin);
			d.featureList = OtfFeatureList.Read(stream, 0, features);

			stream.Seek(y + d.lookupListOffset, SeekOrigin.Begin);
			// By this point the script and feature lists are already set on the table passed in;
			// the lookup list itself is assigned only after this call returns.
			d.lookupList = OtfLookupList.Read(stream, 0, null, d);

			return d;
		}
	}
}
