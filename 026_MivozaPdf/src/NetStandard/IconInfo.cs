using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class IconInfo : OtfContextSubstitution
	{
		private ImageSet[] namesCollection = null;
		private ushort[] generatorEnabled = null;

		internal IconInfo()
		{
		}

		/// <summary>
		/// Чтение
		/// </summary>
		internal static IconInfo FindSolution(Stream address)
		{
			long previousAddress = address.Position;

			IconInfo sender = new IconInfo();
			//версия
			sender.subtableFormat = OtfTable.PublishDevice(address, ref sender.isValid);
			//число групп последовательностей символов
			ushort sessionTerminated = OtfTable.PublishDevice(address, ref sender.isValid);
			//число последовательностей символов во всех группах
			ushort valueTerminated = OtfTable.PublishDevice(address, ref sender.isValid);
			ushort[] optionHandle = new ushort[sessionTerminated];
			OtfTable.DisposeMethod(address, optionHandle, ref sender.isValid);

			sender.namesCollection = new ImageSet[sessionTerminated];

			sender.generatorEnabled = new ushort[valueTerminated * 2];
			OtfTable.DisposeMethod(address, sender.generatorEnabled, ref sender.isValid);

			for (int i = 0; i < optionHandle.Length; i++)
			{
				//начало подтаблицы последовательности символов
				if (optionHandle[i] > 0)
				{
					long outputAddress = address.Seek(previousAddress + optionHandle[i], SeekOrigin.Begin);
					sender.namesCollection[i] = ImageSet.InsertServer(address);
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

				//счетчик найденных последовательностей символов
				int namesFramework = 0;

				//Begin sequence check
				//Check the current glyph with the sbstitution rule
				for (int j = i; j < address.Length && namesFramework < namesCollection.Length; j++, namesFramework++)
				{
					if (namesCollection[namesFramework].AllocateMemory(address[j]) == -1)
					{
						break;
					}
				}

				if (namesFramework == namesCollection.Length)
				{
					namesFramework = 0;
					ushort[] matched = new ushort[namesCollection.Length];
					System.Array.Copy(address, i, matched, 0, matched.Length);

					for (; namesFramework + 1 < generatorEnabled.Length; namesFramework += 2)
					{
						ushort subCompleteFlag = generatorEnabled[namesFramework];
						ushort subInitialAddress = generatorEnabled[namesFramework + 1];

						int glyphIndex = subCompleteFlag;
						if (glyphIndex >= matched.Length)
						{
							continue;
						}

						ushort itemsDomain = matched[glyphIndex];

						var lookups = OwnerTable.FreeDialog.Lookups;
						MethodLayout lookup = (lookups != null && subInitialAddress < lookups.Length) ? lookups[subInitialAddress] as MethodLayout : null;
						if (lookup != null)
						{
							itemsDomain = (ushort)(lookup.DisposeBookmark(itemsDomain));
						}

						matched[glyphIndex] = itemsDomain;
					}

					data.AddRange(matched);
					isSubstituted = true;
					i = i + namesCollection.Length - 1;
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
			return "Context lookup - format 3";
		}
	}

}
