using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Single adjustment subtable base that keeps the format, the value format word and the
	/// coverage table.
	/// </summary>
	internal class IconLoader : LineInvoker
	{
		protected ushort pathToken;

		protected ushort handlerEnabled;

		protected ImageSet childWindow;

		public IconLoader()
		{
		}

		internal ushort ClearDomain
		{
			get
			{
				return this.pathToken;
			}
			set
			{
				this.pathToken = value;
			}
		}

		/// <summary>
		/// Rewinds past the format word so the format parser reads it again as pathToken, with
		/// offsets measured from the subtable start. Formats other than 1 and 2 return null.
		/// </summary>
		internal static IconLoader InsertServer(Stream address)
		{
			long position = address.Position;
			IconLoader iconLoader = null;
			bool isValid = true;
			ushort format = OtfTable.PublishDevice(address, ref isValid);
			if (isValid)
			{
				address.Seek(-2, SeekOrigin.Current);
				if (format == 1)
				{
					iconLoader = SymbolManager.InsertStream(address);
				}
				if (format == 2)
				{
					iconLoader = RegistryEventArgs.GeneratePage(address);
				}
			}
			return iconLoader;
		}
	}
}
