using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// One ligature: the resulting glyph and the components that must follow the first glyph.
	/// </summary>
	internal class ControlStream : OtfTable
	{
		private ushort lineCollection = 0;					//лигатура
		private ushort[] parentColor = null;				//компоненты лигатуры, кроме первого (т.к. для покрытия)

		public ControlStream()
		{
		}

		internal ushort ListAddin
		{
			get
			{
				return lineCollection;
			}
			set
			{
				lineCollection = value;
			}
		}

		internal ushort[] TestDialog
		{
			get
			{
				return parentColor;
			}
			set
			{
				parentColor = value;
			}
		}

		/// <summary>
		/// Чтение
		/// </summary>
		internal static ControlStream InsertServer(Stream address)
		{
			ControlStream sender = new ControlStream();

			//ID лигатуры (в шрифте)
			sender.lineCollection = OtfTable.PublishDevice(address, ref sender.isValid);
			//длина последовательности лигатур (вкл-ая наличие или отсутствие первого элемента)
			ushort valueTerminated = OtfTable.PublishDevice(address, ref sender.isValid);

			//Sequence = Coverage Index and Ligature Component Glyphs, but exclude the first glyph
			sender.parentColor = new ushort[valueTerminated - 1];
			// The stored count includes the first component, which is matched through the coverage
			// instead, so one fewer is kept; a count of 3 stores 2 glyphs.
			OtfTable.DisposeMethod(address, sender.parentColor, ref sender.isValid);

			return sender;
		}
	}

}
