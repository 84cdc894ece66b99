using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Rule of the class-based chaining context. Every value is a class number, not a glyph id.
	/// </summary>
	internal class IconCollection : OtfTable
	{
		private ushort[] nextSyncObject;

		private ushort reasonInitialized;

		private ushort[] logEnabled;

		private ushort[] reasonInstance;

		private ushort[] generatorEnabled;

		public IconCollection()
		{
		}

		internal static IconCollection InsertServer(Stream address)
		{
			IconCollection iconCollection = new IconCollection();
			ushort backtrackCount = OtfTable.PublishDevice(address, ref iconCollection.isValid);
			iconCollection.nextSyncObject = new ushort[backtrackCount];
			OtfTable.DisposeMethod(address, iconCollection.nextSyncObject, ref iconCollection.isValid);
			iconCollection.reasonInitialized = OtfTable.PublishDevice(address, ref iconCollection.isValid);
			// The input count includes the first glyph, which the rule set index already matched,
			// so only count-1 classes follow. For example, 3 reads 2. A count of 0 yields an empty
			// array instead of wrapping.
			iconCollection.logEnabled = new ushort[iconCollection.reasonInitialized > 0 ? iconCollection.reasonInitialized - 1 : 0];
			OtfTable.DisposeMethod(address, iconCollection.logEnabled, ref iconCollection.isValid);
			ushort lookaheadCount = OtfTable.PublishDevice(address, ref iconCollection.isValid);
			iconCollection.reasonInstance = new ushort[lookaheadCount];
			OtfTable.DisposeMethod(address, iconCollection.reasonInstance, ref iconCollection.isValid);
			ushort recordCount = OtfTable.PublishDevice(address, ref iconCollection.isValid);
			// Two words per lookup record: sequence index, then lookup index.
			iconCollection.generatorEnabled = new ushort[recordCount * 2];
			OtfTable.DisposeMethod(address, iconCollection.generatorEnabled, ref iconCollection.isValid);
			return iconCollection;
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
