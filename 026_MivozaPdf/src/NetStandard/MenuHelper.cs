using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class MenuHelper : OtfTable
	{
		private OtfFeatureTag keywordsInstance;
		private ushort managerMap = 0;														//смещение относительно начала таблицы
		private TreeNodeScope rootGenerator = null;											//информация о слое

		internal MenuHelper()
		{
		}

		internal OtfFeatureTag NavigateMemory
		{
			get
			{
				return keywordsInstance;
			}
			set
			{
				keywordsInstance = value;
			}
		}

		internal ushort DeleteMenu
		{
			get
			{
				return managerMap;
			}
			set
			{
				managerMap = value;
			}
		}

		internal TreeNodeScope RemoveAspect
		{
			get
			{
				return rootGenerator;
			}
			set
			{
				rootGenerator = value;
			}
		}

		internal static MenuHelper InsertServer(Stream address, int previousAddress, long outputMap, PdfTrueTypeFontFeatures containerSet)
		{
			long previousAddress2 = address.Position;

			MenuHelper sender = new MenuHelper();
			if (previousAddress > 0)
			{
				sender.IsValid = (previousAddress2 + previousAddress) <= address.Length;
			}

			sender.keywordsInstance = (OtfFeatureTag)(OtfTable.ExitNetwork(address, ref sender.isValid));
			sender.managerMap = OtfTable.PublishDevice(address, ref sender.isValid);

			//если таблица необходима - осуществляем переход для прочтения структуры
			if ((sender.keywordsInstance == OtfFeatureTag.Vert && containerSet.EnableVerticalGlyphs) ||
				(sender.keywordsInstance == OtfFeatureTag.C2sc && containerSet.EnableSmallCapsForUppercase) ||
				(sender.keywordsInstance == OtfFeatureTag.Smcp && containerSet.EnableSmallCapsForLowercase) ||
				(sender.keywordsInstance == OtfFeatureTag.Onum && containerSet.EnableOldStyleFigures) ||
				(sender.keywordsInstance == OtfFeatureTag.Liga && containerSet.EnableStandardLigatures))
			{
				//сохраняем позицию для возврата после действия
				long currentAddress = address.Position;
				//переход на позиуию таблицы positions in a secondary structure
				long outputAddress = address.Seek(outputMap + sender.managerMap, SeekOrigin.Begin);

				sender.rootGenerator = TreeNodeScope.InsertServer(address, 0);
				//возврат на позицию выполнения
				address.Position = currentAddress;

			}
			else
			{
				sender = null;
			}

			return sender;
		}

		public virtual string DisablePlugin()
		{
			return keywordsInstance.ToString();
		}
	}
}
