using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Rule of the glyph-based chaining context. Backtrack, input and lookahead hold glyph ids.
	/// </summary>
	internal class ImageType : OtfTable
	{
		private ushort[] nextSyncObject;

		private ushort reasonInitialized;

		private ushort[] logEnabled;

		private ushort[] reasonInstance;

		private ushort[] generatorEnabled;

		public ImageType()
		{
		}

		internal static ImageType InsertServer(Stream address)
		{
			ImageType imageType = new ImageType();
			ushort backtrackCount = OtfTable.PublishDevice(address, ref imageType.isValid);
			imageType.nextSyncObject = new ushort[backtrackCount];
			OtfTable.DisposeMethod(address, imageType.nextSyncObject, ref imageType.isValid);
			imageType.reasonInitialized = OtfTable.PublishDevice(address, ref imageType.isValid);
			// The first input glyph is matched by the coverage index, so count-1 glyphs follow;
			// for example, 4 reads 3. Zero gives an empty array.
			imageType.logEnabled = new ushort[imageType.reasonInitialized > 0 ? imageType.reasonInitialized - 1 : 0];
			OtfTable.DisposeMethod(address, imageType.logEnabled, ref imageType.isValid);
			ushort lookaheadCount = OtfTable.PublishDevice(address, ref imageType.isValid);
			imageType.reasonInstance = new ushort[lookaheadCount];
			OtfTable.DisposeMethod(address, imageType.reasonInstance, ref imageType.isValid);
			ushort recordCount = OtfTable.PublishDevice(address, ref imageType.isValid);
			// Each lookup record occupies two words.
			imageType.generatorEnabled = new ushort[recordCount * 2];
			OtfTable.DisposeMethod(address, imageType.generatorEnabled, ref imageType.isValid);
			return imageType;
		}

		internal ushort[] CleanConfig
		{
			get
			{
				return this.nextSyncObject;
			}
		}

		internal ushort[] UpdateView
		{
			get
			{
				return this.logEnabled;
			}
		}

		internal ushort[] FindServer
		{
			get
			{
				return this.reasonInstance;
			}
		}

		internal ushort[] ProcessServer
		{
			get
			{
				return this.generatorEnabled;
			}
		}
	}
}
