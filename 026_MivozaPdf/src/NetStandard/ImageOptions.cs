using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ImageOptions : ViewStream
	{
		private ushort pathToken = 0;						//версия
		private ushort activeSession = 0;					//смещение покрытия (относительное значение)
		private ImageSet childWindow = null;				//покрытие
		private OtfLigature[][] valuesSet = null;			//последовательности лигатур


		public ImageOptions()
		{
		}

		internal ushort ClearDomain
		{
			get
			{
				return pathToken;
			}
			set
			{
				pathToken = value;
			}
		}

		internal ushort ShowVector
		{
			get
			{
				return activeSession;
			}
			set
			{
				activeSession = value;
			}
		}

		internal ImageSet OrderForm
		{
			get
			{
				return childWindow;
			}
			set
			{
				childWindow = value;
			}
		}

		internal OtfLigature[][] ExitIcon
		{
			get
			{
				return valuesSet;
			}
			set
			{
				valuesSet = value;
			}
		}

		/// <summary>
		/// Чтение
		/// </summary>
		internal static ImageOptions InsertServer(Stream address)
		{
			long previousAddress = address.Position;

			ImageOptions sender = new ImageOptions();
			//версия
			sender.pathToken = OtfTable.PublishDevice(address, ref sender.isValid);
			//смещение определения кандидатов на замещение выборки (относительное значение)
			sender.activeSession = OtfTable.PublishDevice(address, ref sender.isValid);
			//число подтаблиц последовательностей символов
			ushort containerSet = OtfTable.PublishDevice(address, ref sender.isValid);
			ushort[] appMap = new ushort[containerSet];
			OtfTable.DisposeMethod(address, appMap, ref sender.isValid);

			//определение кандидатов на замещение выборки
			if (sender.activeSession > 0)
			{
				long outputAddress = address.Seek(previousAddress + sender.activeSession, SeekOrigin.Begin);
				sender.childWindow = ImageSet.InsertServer(address);
			}

			sender.valuesSet = new OtfLigature[containerSet][];

			//подтаблица последовательностей символов, содержащая индивидуальные последовательности символов
			for (int i = 0; i < containerSet; i++)
			{
				long outputAddress = address.Seek(previousAddress + appMap[i], SeekOrigin.Begin);

				//число последовательностей символов в данной подтаблице
				ushort variableEnabled = OtfTable.PublishDevice(address, ref sender.isValid);
				ushort[] optionHandle = new ushort[variableEnabled];
				OtfTable.DisposeMethod(address, optionHandle, ref sender.isValid);

				sender.valuesSet[i] = new OtfLigature[variableEnabled];

				for (int j = 0; j < variableEnabled; j++)
				{
					//последовательность лигатур
					long inputAddress = address.Seek(previousAddress + appMap[i] + optionHandle[j], SeekOrigin.Begin);
					sender.valuesSet[i][j] = OtfLigature.Read(address);
				}
			}

			return sender;
		}

		internal override ushort[] CloneDevice(params ushort[] address)
		{
			List<ushort> data = new List<ushort>();
			if (childWindow != null)
			{
				//supported glyph shapes in font inside and after sequence[i]
				for (int i = 0; i < address.Length; i++)
				{
					//индекс последовательности лигатур в покрытии, на основании которого начинается поиск
					int containerSet = childWindow.AllocateMemory(address[i]);
					if (containerSet >= 0 && containerSet < valuesSet.Length)
					{
						OtfLigature[] instance = valuesSet[containerSet];

						bool isSubstituted = false;

						for (int j = 0; j < instance.Length; j++)
						{
							//проверяем на точное совпадение лигатуру (кроме первого символов), добавляем в случае совпадения и переходим далее
							int userMethod = 0;
							int sessionAddress = i + 1;
							while (sessionAddress < address.Length && userMethod < instance[j].ComponentGlyphs.Length)
							{
								if (address[sessionAddress] != instance[j].ComponentGlyphs[userMethod])
								{
									break;
								}

								sessionAddress++;
								userMethod++;
							}

							if (userMethod == instance[j].ComponentGlyphs.Length)
							{
								//Match
								isSubstituted = true;

								data.Add(instance[j].LigatureGlyph);
								i += userMethod;

								break;
							}
						}

						if (!isSubstituted)
						{
							data.Add(address[i]);
						}
					}
					else
					{
						data.Add(address[i]);
					}
				}

				address = data.ToArray();
			}

			return address;
		}

		public virtual string DisablePlugin()
		{
			return "Ligature lookup";
		}
	}
}
