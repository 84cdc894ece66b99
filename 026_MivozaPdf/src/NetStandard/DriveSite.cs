using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class DriveSite : OtfTable
	{
		private ushort reasonInitialized = 0;					//число элементов в последовательности символов (включая SubstLookupRecord)
		private ushort[] logEnabled = null;						//последовательность символов для ввода
		private ushort[] generatorEnabled = null;				//массив записей подстановки


		public DriveSite()
		{
		}

		internal ushort[] UpdateView
		{
			get
			{
				return logEnabled;
			}
		}

		internal ushort[] ProcessServer
		{
			get
			{
				return generatorEnabled;
			}
		}

		/// <summary>
		/// Чтение
		/// </summary>
		internal static DriveSite InsertServer(Stream address)
		{
			DriveSite sender = new DriveSite();

			//число элементов в последовательности символов (включая SubstLookupRecord)
			sender.reasonInitialized = OtfTable.PublishDevice(address, ref sender.isValid);
			//число записей подстановки пар последовательности-подстановка
			ushort valueTerminated = OtfTable.PublishDevice(address, ref sender.isValid);

			//последовательность символов для ввода
			sender.logEnabled = new ushort[sender.reasonInitialized - 1];
			OtfTable.DisposeMethod(address, sender.logEnabled, ref sender.isValid);

			//массив записей подстановки
			sender.generatorEnabled = new ushort[valueTerminated * 2];
			OtfTable.DisposeMethod(address, sender.generatorEnabled, ref sender.isValid);

			return sender;
		}

	}
}
