using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Lookup header shared by every lookup kind: type, flags, subtable offsets, and an optional
	/// filtering set index.
	/// </summary>
	internal class LineList : OtfTable
	{
		protected ushort captionCollection = 0;				//lookup-type
		protected WindowEventArgs rootLine = 0;					//lookup-флаги
		protected ushort filterEnabled = 0;					//число последовательностей таблиц
		protected ushort[] parentKeywords = null;			//смещения к подтаблицам отношения от начала поиска (для данного типа)
		protected ushort currentPath = 0;					//если присутствует (если установлен MarkFilteringSet) - подтаблица условий применения

		internal LineList()
		{
		}

		internal ushort ExitEditor
		{
			get
			{
				return captionCollection;
			}
			set
			{
				captionCollection = value;
			}
		}

		internal WindowEventArgs DisconnectPciture
		{
			get
			{
				return rootLine;
			}
			set
			{
				rootLine = value;
			}
		}

		internal ushort RebuildSelection
		{
			get
			{
				return filterEnabled;
			}
			set
			{
				filterEnabled = value;
			}
		}

		internal ushort[] CopyDatabase
		{
			get
			{
				return parentKeywords;
			}
			set
			{
				parentKeywords = value;
			}
		}

		internal ushort RegisterTextFile
		{
			get
			{
				return currentPath;
			}
			set
			{
				currentPath = value;
			}
		}

		internal static void PublishCommand(LineList address, Stream previousAddress)
		{
			address.captionCollection = OtfTable.PublishDevice(previousAddress, ref address.isValid);
			// The flags are cast from the raw value, so any bit combination is kept as read.
			address.rootLine = (WindowEventArgs)OtfTable.PublishDevice(previousAddress, ref address.isValid);
			address.filterEnabled = OtfTable.PublishDevice(previousAddress, ref address.isValid);
			// The subtable offsets are relative to the lookup start, which the caller captures
			// before this call.
			address.parentKeywords = new ushort[address.filterEnabled];
			OtfTable.DisposeMethod(previousAddress, address.parentKeywords, ref address.isValid);

			//если присутствует подтаблица последовательностей таблиц - применяется только к заданным GlyphId (установлен флаг и не найден - значит игнорально)
			if ((address.DisconnectPciture & WindowEventArgs.variableEnabled) == WindowEventArgs.variableEnabled)
			{
				// Read only when the variableEnabled flag is set; otherwise the value stays 0.
				address.currentPath = OtfTable.PublishDevice(previousAddress, ref address.isValid);
			}
		}
	}
}
