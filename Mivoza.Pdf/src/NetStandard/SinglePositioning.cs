/*
 * Reads a single-adjustment positioning subtable by peeking at its format number and handing the
 * stream to the matching format reader.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class SinglePositioning : PositioningSubtable
	{
		protected ushort format;

		protected ushort valueFormat;

		protected CoverageTable coverage;

		public SinglePositioning()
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

		internal static SinglePositioning Read(Stream stream)
		{
			long position = stream.Position;
			SinglePositioning iconLoader = null;
			bool isValid = true;
			ushort format = OtfTable.ReadUInt16(stream, ref isValid);
			if (isValid)
			{
				// Steps back over the format so the chosen reader starts at the subtable's first
				// byte; this needs a seekable stream.
				stream.Seek(-2, SeekOrigin.Current);
				if (format == 1)
				{
					iconLoader = SinglePositioningFormat1.Read(stream);
				}
				if (format == 2)
				{
					iconLoader = SinglePositioningFormat2.Read(stream);
				}
			}
			// Null when the format read failed or the format is neither 1 nor 2.
			return iconLoader;
		}
	}
}
