using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Reads a leading value, a count, then that many ushort values.
	/// </summary>
	internal class TreeNodeScope : OtfTable
	{
		private ushort userDataMap = 0;			//версия
		private ushort idInstance = 0;			//число записей слоев
		private ushort[] urlSet = null;			//индексы glyph itmes являющиемся цветовыми idList->id...

		internal TreeNodeScope()
		{
		}

		internal ushort FreeActivity
		{
			get
			{
				return userDataMap;
			}
			set
			{
				userDataMap = value;
			}
		}

		internal ushort TestPath
		{
			get
			{
				return idInstance;
			}
			set
			{
				idInstance = value;
			}
		}

		internal ushort[] DeployWindow
		{
			get
			{
				return urlSet;
			}
			set
			{
				urlSet = value;
			}
		}
		
		/// <summary>
		/// Чтение
		/// </summary>
		internal static TreeNodeScope InsertServer(Stream address, int previousAddress)
		{
			long previousAddress2 = address.Position;

			TreeNodeScope sender = new TreeNodeScope();
			// The expected length only affects validity; reading always proceeds.
			if (previousAddress > 0)
			{
				sender.IsValid = (previousAddress2 + previousAddress) <= address.Length;
			}

			sender.userDataMap = OtfTable.PublishDevice(address, ref sender.isValid);
			sender.idInstance = OtfTable.PublishDevice(address, ref sender.isValid);
			// The array length follows the count exactly, so a zero count gives an empty array
			// rather than null.
			sender.urlSet = new ushort[sender.idInstance];
			OtfTable.DisposeMethod(address, sender.urlSet, ref sender.isValid);

			return sender;
		}
	}
}
