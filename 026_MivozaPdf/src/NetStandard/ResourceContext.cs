using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Feature list: reads every record in sequence but keeps only the ones MenuHelper returns.
	/// </summary>
	internal class ResourceContext : OtfTable
	{
		private ushort colorInitialized = 0;
		private List<MenuHelper> pathHandle = null;

		internal ResourceContext()
		{
		}

		internal ushort FormatQueue
		{
			get
			{
				return colorInitialized;
			}
			set
			{
				colorInitialized = value;
			}
		}

		internal List<MenuHelper> LoadEmulator
		{
			get
			{
				return pathHandle;
			}
			set
			{
				pathHandle = value;
			}
		}
		
		/// <summary>
		/// Чтение
		/// </summary>
		internal static ResourceContext InsertServer(Stream address, int previousAddress, PdfTrueTypeFontFeatures outputMap)
		{
			long previousAddress2 = address.Position;

			ResourceContext sender = new ResourceContext();
			if (previousAddress > 0)
			{
				sender.IsValid = (previousAddress2 + previousAddress) <= address.Length;
			}

			sender.colorInitialized = OtfTable.PublishDevice(address, ref sender.isValid);

			sender.pathHandle = new List<MenuHelper>();
			// Records are read back to back and depend on each call leaving the stream right after
			// its record. Feature offsets are based on previousAddress2, the list start.
			for (int i = 0; i < sender.colorInitialized; i++)
			{
				MenuHelper datagram = MenuHelper.InsertServer(address, 0, previousAddress2, outputMap);
				if (datagram != null)
				{
					sender.pathHandle.Add(datagram);
				}
			}

			return sender;
		}
	}
}
