/*
 * Reads one rule of a class-based context substitution: a value count, a record count, the values
 * to match after the first glyph, and the lookup record fields as one flat array.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ContextRule : OtfTable
	{
		private ushort glyphCount = 0;					//число элементов в последовательности символов (включая SubstLookupRecord)
		private ushort[] inputSequence = null;						//последовательность символов для ввода
		private ushort[] lookupRecords = null;				//массив записей подстановки


		public ContextRule()
		{
		}

		internal ushort[] InputSequence
		{
			get
			{
				return inputSequence;
			}
		}

		internal ushort[] LookupRecords
		{
			get
			{
				return lookupRecords;
			}
		}

		/// <summary>
		/// Чтение
		/// </summary>
		internal static ContextRule Read(Stream stream)
		{
			ContextRule sender = new ContextRule();

			//число элементов в последовательности символов (включая SubstLookupRecord)
			sender.glyphCount = OtfTable.ReadUInt16(stream, ref sender.isValid);
			//число записей подстановки пар последовательности-подстановка
			ushort valueTerminated = OtfTable.ReadUInt16(stream, ref sender.isValid);

			//последовательность символов для ввода
			sender.inputSequence = new ushort[sender.glyphCount - 1];
			OtfTable.ReadUInt16Array(stream, sender.inputSequence, ref sender.isValid);

			//массив записей подстановки
			sender.lookupRecords = new ushort[valueTerminated * 2];
			OtfTable.ReadUInt16Array(stream, sender.lookupRecords, ref sender.isValid);

			return sender;
		}

	}
}
