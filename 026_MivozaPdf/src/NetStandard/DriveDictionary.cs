using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class DriveDictionary : OtfContextSubstitution
	{
		private ImageSet childWindow = null;
		private SolutionEditor wrapperToken = null;
		private DriveSite[][] handlerSet = null;

		internal DriveDictionary()
		{
		}

		/// <summary>
		/// Чтение
		/// </summary>
		internal static DriveDictionary GeneratePage(Stream address)
		{
			long previousAddress = address.Position;

			DriveDictionary sender = new DriveDictionary();
			//версия
			sender.subtableFormat = OtfTable.PublishDevice(address, ref sender.isValid);
			//смещение определения кандидатов на замещение выборки (относительное значение)
			ushort removalMap = OtfTable.PublishDevice(address, ref sender.isValid);
			//смещение определения контекста (относительное значение)
			ushort synchronizeMap = OtfTable.PublishDevice(address, ref sender.isValid);
			//число подтаблиц последовательностей символов
			ushort containerSet = OtfTable.PublishDevice(address, ref sender.isValid);
			ushort[] appMap = new ushort[containerSet];
			OtfTable.DisposeMethod(address, appMap, ref sender.isValid);

			//определение кандидатов на замещение выборки
			if (removalMap > 0)
			{
				long outputAddress = address.Seek(previousAddress + removalMap, SeekOrigin.Begin);
				sender.childWindow = ImageSet.InsertServer(address);
			}

			//определение контекста
			if (synchronizeMap > 0)
			{
				long outputAddress = address.Seek(previousAddress + synchronizeMap, SeekOrigin.Begin);
				sender.wrapperToken = SolutionEditor.InsertServer(address);
			}

			sender.handlerSet = new DriveSite[containerSet][];

			//подтаблица последовательностей символов, содержащая индивидуальные последовательности символов
			for (int i = 0; i < containerSet; i++)
			{
				if (appMap[i] != 0)
				{
					long outputAddress = address.Seek(previousAddress + appMap[i], SeekOrigin.Begin);
					//число последовательностей символов для данного обеспечения
					ushort variableEnabled = OtfTable.PublishDevice(address, ref sender.isValid);
					ushort[] optionHandle = new ushort[variableEnabled];
					OtfTable.DisposeMethod(address, optionHandle, ref sender.isValid);

					sender.handlerSet[i] = new DriveSite[variableEnabled];

					for (int j = 0; j < variableEnabled; j++)
					{
						//последовательность символов
						long inputAddress = address.Seek(previousAddress + appMap[i] + optionHandle[j], SeekOrigin.Begin);
						sender.handlerSet[i][j] = DriveSite.InsertServer(address);
					}
				}
			}

			return sender;
		}

		internal override ushort[] CloneDevice(params ushort[] address)
		{
			List<ushort> data = new List<ushort>(address.Length);

			for (int i = 0; i < address.Length; i++)
			{
				bool isSubstituted = false;

				//подтаблица последовательностей символов, к которой есть доступ по таблице покрытия
				int containerSet = childWindow.AllocateMemory(address[i]);

				if (containerSet != -1)
				{
					//индекс последовательности символов в шрифте, используемый как индекс покрытия
					int variableEnabled = wrapperToken.NavigatePackage(address[i]);

					//обрабатываем только при наличии последовательности в шрифте
					if (variableEnabled != -1 && variableEnabled < handlerSet.Length && handlerSet[variableEnabled] != null)
					{
						foreach (DriveSite handler in handlerSet[variableEnabled])
						{
							int valueAddress = 0;
							int j = i + 1;
							while (j < address.Length && valueAddress < handler.UpdateView.Length)
							{
								variableEnabled = wrapperToken.NavigatePackage(address[j]);
								if (variableEnabled != handler.UpdateView[valueAddress])
								{
									break;
								}

								j++;
								valueAddress++;
							}

							if (valueAddress == handler.UpdateView.Length)
							{
								var subInput = handler.ProcessServer;
								ushort[] sequence = new ushort[handler.UpdateView.Length + 1];
								Array.Copy(address, i, sequence, 0, sequence.Length);

								valueAddress = 0;
								for (; valueAddress + 1 < subInput.Length; valueAddress += 2)
								{
									ushort completeFlag = subInput[valueAddress];
									ushort initialAddress = subInput[valueAddress + 1];

									if (completeFlag >= sequence.Length)
									{
										continue;
									}

									ushort changeDomain = sequence[completeFlag];
									var lookups = OwnerTable.FreeDialog.Lookups;
									MethodLayout lookup = (lookups != null && initialAddress < lookups.Length) ? lookups[initialAddress] as MethodLayout : null;
									if (lookup != null)
									{
										changeDomain = (ushort)(lookup.DisposeBookmark(changeDomain));
									}

									sequence[completeFlag] = changeDomain;
								}

								data.AddRange(sequence);
								isSubstituted = true;
								i += handler.UpdateView.Length;
								break;
							}
						}
					}
				}

				if (!isSubstituted)
				{
					data.Add(address[i]);
				}
			}


			return data.ToArray();
		}

		public override string GetLookupName()
		{
			return "Context lookup - format 2";
		}
	}

}
