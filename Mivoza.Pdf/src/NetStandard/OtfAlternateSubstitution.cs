/*
 * Reads an OpenType alternate-substitution lookup subtable from a font stream and applies it to
 * glyph runs. Read parses the header, the coverage table and one array of glyph ids per alternate
 * set. ApplyToGlyphs looks up each glyph's coverage index and uses it to pick that glyph's
 * alternate set. Because the coverage index is the key shared by both, AlternateSets must be in
 * the same order as the coverage entries.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfAlternateSubstitution : LookupSubtable
	{
		private ushort format;

		private ushort coverageOffset;

		private CoverageTable coverage;

		private ushort[][] alternateSets;

		public OtfAlternateSubstitution()
		{
		}

		internal ushort Format
		{
			get
			{
				return this.format;
			}
			set
			{
				this.format = value;
			}
		}

		internal CoverageTable Coverage
		{
			get
			{
				return this.coverage;
			}
			set
			{
				this.coverage = value;
			}
		}

		internal ushort CoverageOffset
		{
			get
			{
				return this.coverageOffset;
			}
			set
			{
				this.coverageOffset = value;
			}
		}

		internal ushort[][] AlternateSets
		{
			get
			{
				return this.alternateSets;
			}
			set
			{
				this.alternateSets = value;
			}
		}

		internal override ushort[] ApplyToGlyphs(params ushort[] glyphIds)
		{
			List<ushort> glyphs = new List<ushort>(glyphIds.Length);
			// Without a coverage table nothing is matched, and the input array itself is returned
			// unchanged.
			if (this.coverage != null)
			{
				for (int i = 0; i < glyphIds.Length; i++)
				{
					int coverageIndex = this.coverage.GetCoverageIndex(glyphIds[i]);
					// A glyph outside the coverage, or whose index has no alternate set, is copied
					// through. A covered glyph is replaced by every id in its set, so the output
					// length can change: a set of three ids turns one glyph into three, and an
					// empty set removes the glyph.
					if (coverageIndex < 0 || coverageIndex >= this.alternateSets.Length)
					{
						glyphs.Add(glyphIds[i]);
					}
					else
					{
						glyphs.AddRange(this.alternateSets[coverageIndex]);
					}
				}
				glyphIds = glyphs.ToArray();
			}
			return glyphIds;
		}

		public virtual string GetDescription()
		{
			return "Alternate lookup";
		}

		internal static OtfAlternateSubstitution Read(Stream stream)
		{
			// Offsets inside the subtable are relative to its first byte, which is this position.
			// The header and the offset array must be read before any seek, because the seeks move
			// the stream away from them.
			long position = stream.Position;
			OtfAlternateSubstitution methodInfo = new OtfAlternateSubstitution();
			methodInfo.format = OtfTable.ReadUInt16(stream, ref methodInfo.isValid);
			methodInfo.coverageOffset = OtfTable.ReadUInt16(stream, ref methodInfo.isValid);
			ushort alternateSetCount = OtfTable.ReadUInt16(stream, ref methodInfo.isValid);
			ushort[] alternateSetOffsets = new ushort[alternateSetCount];
			OtfTable.ReadUInt16Array(stream, alternateSetOffsets, ref methodInfo.isValid);
			// A zero coverage offset leaves Coverage null, which makes ApplyToGlyphs return its
			// input untouched.
			if (methodInfo.coverageOffset > 0)
			{
				stream.Seek(position + (long)((ulong)methodInfo.coverageOffset), SeekOrigin.Begin);
				methodInfo.coverage = CoverageTable.Read(stream);
			}
			methodInfo.alternateSets = new ushort[alternateSetCount][];
			for (int i = 0; i < (int)alternateSetCount; i++)
			{
				// Each alternate set is stored as a 16-bit count followed by that many glyph ids.
				stream.Seek(position + (long)((ulong)alternateSetOffsets[i]), SeekOrigin.Begin);
				ushort glyphCount = OtfTable.ReadUInt16(stream, ref methodInfo.isValid);
				methodInfo.alternateSets[i] = new ushort[glyphCount];
				OtfTable.ReadUInt16Array(stream, methodInfo.alternateSets[i], ref methodInfo.isValid);
			}
			return methodInfo;
		}
	}
}
