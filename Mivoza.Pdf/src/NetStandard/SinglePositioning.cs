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

		internal static SinglePositioning Read(Stream address)
		{
			long position = address.Position;
			SinglePositioning iconLoader = null;
			bool isValid = true;
			ushort format = OtfTable.ReadUInt16(address, ref isValid);
			if (isValid)
			{
				address.Seek(-2, SeekOrigin.Current);
				if (format == 1)
				{
					iconLoader = SinglePositioningFormat1.Read(address);
				}
				if (format == 2)
				{
					iconLoader = SinglePositioningFormat2.Read(address);
				}
			}
			return iconLoader;
		}
	}
}
