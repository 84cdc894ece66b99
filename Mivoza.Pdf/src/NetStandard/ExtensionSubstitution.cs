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
		/// <param name="stream">поток</param>
		/// <param name="lookupType">выходной параметр - формат таблицы - тип поиска</param>
		internal static LookupSubtable Read(Stream stream, GsubTable ownerTable, out ushort lookupType)
		{
			long previousAddress2 = stream.Position;

			//запускается в том контексте, когда известно, что здесь должны храниться нужные таблицы
			bool isValid = true;
			//формат
			OtfTable.ReadUInt16(stream, ref isValid);
			//тип поиска
			lookupType = OtfTable.ReadUInt16(stream, ref isValid);
			//смещение структур (начало отсчета information)
			uint containerSet = OtfTable.ReadUInt32(stream, ref isValid);

			//переход к началу расчета таблицы lookup-а
			stream.Seek(previousAddress2 + containerSet, SeekOrigin.Begin);

			//определение требуемой таблицы
			switch (lookupType)
			{
				case 1:
					//Single substitution
					return OtfSingleSubstitution.Read(stream);
				case 2:
					//Multiple substitution
					return OtfMultipleSubstitution.Read(stream);
				case 3:
					//Alternate substitution
					return OtfAlternateSubstitution.Read(stream);
				case 4:
					//Ligature substitution
					return LigatureSubstitution.Read(stream);
				case 5:
					//Contextual substitution
					return OtfContextSubstitution.Read(stream, ownerTable);
				case 6:
					//Chained contexts substitution
					return OtfChainingContextSubstitution.Read(stream, ownerTable);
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
