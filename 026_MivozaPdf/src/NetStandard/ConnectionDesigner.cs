using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Single substitution. Format 1 adds a signed delta to the glyph id; format 2 maps the glyph
	/// through its coverage index into a substitute array.
	/// </summary>
	internal class ConnectionDesigner : ViewStream
	{
		private ushort pathToken = 0;						//версия
		private ushort activeSession = 0;					//смещение покрытия (относительное значение)
		private ImageSet childWindow = null;				//покрытие
		private short keywordsCount = 0;					//delta glyphID for 1st subst-type
		private ushort reasonInitialized = 0;				//число glyphID
		private ushort[] firstVariable = null;				//glyphID substitutions


		public ConnectionDesigner()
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

		internal short ListContext
		{
			get
			{
				return keywordsCount;
			}
			set
			{
				keywordsCount = value;
			}
		}

		internal ushort RemoveCondition
		{
			get
			{
				return reasonInitialized;
			}
			set
			{
				reasonInitialized = value;
			}
		}

		internal ushort[] CloneMemory
		{
			get
			{
				return firstVariable;
			}
			set
			{
				firstVariable = value;
			}
		}

		/// <summary>
		/// Чтение
		/// </summary>
		internal static ConnectionDesigner InsertServer(Stream address)
		{
			// Subtable start; the coverage offset is relative to it, so it is captured before the
			// header reads.
			long previousAddress = address.Position;

			ConnectionDesigner sender = new ConnectionDesigner();
			//версия
			sender.pathToken = OtfTable.PublishDevice(address, ref sender.isValid);
			//смещение определения кандидатов на замещение выборки (относительное значение)
			sender.activeSession = OtfTable.PublishDevice(address, ref sender.isValid);

			// Any format other than 1 or 2 marks the table invalid, but the coverage is still
			// read.
			switch (sender.pathToken)
			{
				case 1:
					//отдельная подстановка

					//delta для вычисления входного glyphID
					sender.keywordsCount = OtfTable.ConnectAddin(address, ref sender.isValid);
					break;
				case 2:
					//подстановка glyphID-индексов

					//substitute array count
					sender.reasonInitialized = OtfTable.PublishDevice(address, ref sender.isValid);

					sender.firstVariable = new ushort[sender.reasonInitialized];
					OtfTable.DisposeMethod(address, sender.firstVariable, ref sender.isValid);
					break;
				default:
					sender.isValid = false;
					break;
			}

			//определение кандидатов на замещение выборки
			if (sender.activeSession > 0)
			{
				long outputAddress = address.Seek(previousAddress + sender.activeSession, SeekOrigin.Begin);
				sender.childWindow = ImageSet.InsertServer(address);
			}

			return sender;
		}

		internal override int DisposeBookmark(int address)
		{
			// Defaults to the input glyph, so unknown formats and unmatched glyphs pass through
			// unchanged.
			int data = address;

			switch (pathToken)
			{
				// Plain int addition; for example, glyph 100 with delta -3 gives 97.
				case 1:
					//отдельная подстановка
					data = address + keywordsCount;
					break;
				case 2:
					//подстановка glyphID-индексов
					if (childWindow != null)
					{
						// A glyph outside the coverage, or past the end of the substitute array,
						// is returned unchanged.
						int containerSet = childWindow.AllocateMemory(address);
						if (containerSet >= 0 && containerSet < firstVariable.Length)
						{
							data = firstVariable[containerSet];
						}
					}
					break;
			}

			return data;
		}

		internal override ushort[] CloneDevice(params ushort[] address)
		{
			// Rewrites the caller's array in place and returns that same instance; the length
			// never changes.
			for (int i = 0; i < address.Length; i++)
			{
				address[i] = (ushort)(DisposeBookmark(address[i]));
			}

			return address;
		}

		public virtual string DisablePlugin()
		{
			return "Single lookup";
		}
	}
}
