using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Multiple substitution: each covered glyph expands into a stored sequence of glyphs.
	/// </summary>
	internal class DeploymentSettings : ViewStream
	{
		private ushort pathToken = 0;						//версия
		private ushort activeSession = 0;					//смещение покрытия (относительное значение)
		private ImageSet childWindow = null;				//покрытие
		private ushort[][] addressHandle = null;			//последовательности субстантивных (множественных) альтернатив для каждой последовательности глифов


		public DeploymentSettings()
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

		internal ushort[][] BuildQueue
		{
			get
			{
				return addressHandle;
			}
			set
			{
				addressHandle = value;
			}
		}

		/// <summary>
		/// Чтение
		/// </summary>
		internal static DeploymentSettings InsertServer(Stream address)
		{
			// Base for both the coverage offset and every sequence offset.
			long previousAddress = address.Position;

			DeploymentSettings sender = new DeploymentSettings();
			//версия
			sender.pathToken = OtfTable.PublishDevice(address, ref sender.isValid);
			//смещение определения кандидатов на замещение выборки (относительное значение)
			sender.activeSession = OtfTable.PublishDevice(address, ref sender.isValid);
			//число подтаблиц последовательностей символов
			ushort containerSet = OtfTable.PublishDevice(address, ref sender.isValid);
			// All sequence offsets are read before any seek, because the seeks move the stream
			// away from the header.
			ushort[] appMap = new ushort[containerSet];
			OtfTable.DisposeMethod(address, appMap, ref sender.isValid);

			//определение кандидатов на замещение выборки
			if (sender.activeSession > 0)
			{
				long outputAddress = address.Seek(previousAddress + sender.activeSession, SeekOrigin.Begin);
				sender.childWindow = ImageSet.InsertServer(address);
			}

			// Slot i pairs with coverage index i.
			sender.addressHandle = new ushort[containerSet][];

			//подтаблица последовательностей символов, содержащая только одну последовательность символов
			for (int i = 0; i < containerSet; i++)
			{
				long outputAddress = address.Seek(previousAddress + appMap[i], SeekOrigin.Begin);
				//число последовательностей символов в данной подтаблице
				ushort variableEnabled = OtfTable.PublishDevice(address, ref sender.isValid);

				sender.addressHandle[i] = new ushort[variableEnabled];
				OtfTable.DisposeMethod(address, sender.addressHandle[i], ref sender.isValid);
			}

			return sender;
		}

		internal override ushort[] CloneDevice(params ushort[] address)
		{
			// Without a coverage, the input array instance is returned as is.
			if (childWindow != null)
			{
				List<ushort> data = new List<ushort>();

				//New result sequence
				for (int i = 0; i < address.Length; i++)
				{
					//определение индекса последовательности символов в покрытии входного glyph-а
					int containerSet = childWindow.AllocateMemory(address[i]);
					// Uncovered glyphs, and indexes past the sequence list, are copied through. An
					// empty stored sequence removes the glyph.
					if (containerSet >= 0 && containerSet < addressHandle.Length)
					{
						data.AddRange(addressHandle[containerSet]);
					}
					else
					{
						data.Add(address[i]);
					}
				}

				// The result length may grow or shrink: [a, b] with a mapped to [x, y, z] gives 4
				// glyphs.
				address = data.ToArray();
			}

			return address;
		}

		public virtual string DisablePlugin()
		{
			return "Multiple lookup";
		}
	}
}
