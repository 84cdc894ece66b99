using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ExtensionSubstitution : LookupSubtable
	{
		public ExtensionSubstitution()
		{
		}

		/// <summary>
		/// Чтение
		/// </summary>
		/// <param name="address">поток</param>
		/// <param name="outputMap">выходной параметр - формат таблицы - тип поиска</param>
		internal static LookupSubtable Read(Stream address, GsubTable previousAddress, out ushort outputMap)
		{
			long previousAddress2 = address.Position;

			//запускается в том контексте, когда известно, что здесь должны храниться нужные таблицы
			bool isValid = true;
			//формат
			OtfTable.ReadUInt16(address, ref isValid);
			//тип поиска
			outputMap = OtfTable.ReadUInt16(address, ref isValid);
			//смещение структур (начало отсчета information)
			uint containerSet = OtfTable.ReadUInt32(address, ref isValid);

			//переход к началу расчета таблицы lookup-а
			address.Seek(previousAddress2 + containerSet, SeekOrigin.Begin);

			//определение требуемой таблицы
			switch (outputMap)
			{
				case 1:
					//Single substitution
					return OtfSingleSubstitution.Read(address);
				case 2:
					//Multiple substitution
					return OtfMultipleSubstitution.Read(address);
				case 3:
					//Alternate substitution
					return OtfAlternateSubstitution.Read(address);
				case 4:
					//Ligature substitution
					return LigatureSubstitution.Read(address);
				case 5:
					//Contextual substitution
					return OtfContextSubstitution.Read(address, previousAddress);
				case 6:
					//Chained contexts substitution
					return OtfChainingContextSubstitution.Read(address, previousAddress);
				case 7:
					//Extension substitution
					return null;
				case 8:
					return null;
			}

			return null;
		}

		public virtual string GetDescription()
		{
			return "Extension substitution lookup";
		}
	}
}
