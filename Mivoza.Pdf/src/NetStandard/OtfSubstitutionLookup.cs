/*
 * Reads one substitution lookup and applies it. LookupTable.ReadHeader fills the lookup type and
 * the subtable offsets; Read then seeks to each offset, measured from the lookup start, and builds
 * the subtable class that matches the type. The Apply methods feed each subtable the output of the
 * previous one and skip slots left null.
 */
using System;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfSubstitutionLookup : LookupTable
	{
		private LookupSubtable[] subtables = null;							//подтаблицы в каждом формате

		internal OtfSubstitutionLookup()
		{
		}

		internal LookupSubtable[] Subtables
		{
			get
			{
				return subtables;
			}
		}

		/// <summary>
		/// Альтернатива Substitution или Positioning для LookupSubTables вложенной записи
		/// Чтение (type - в четвертой записи комментария=GSUB 1,2,3...	GPOS 1,2,3...)
		/// </summary>
		/// <param name="stream">начало отсчета структур</param>
		/// <param name="length">ожидаемая длина данных (при значении больше 0 - проверка по длине потока)</param>
		internal static OtfSubstitutionLookup Read(Stream stream, int length, GsubTable gsubTable)
		{
			// Base for every subtable offset.
			long previousAddress2 = stream.Position;

			OtfSubstitutionLookup sender = new OtfSubstitutionLookup();
			if (length > 0)
			{
				sender.IsValid = (previousAddress2 + length) <= stream.Length;
			}

			//lookupType
			LookupTable.ReadHeader(sender, stream);

			sender.subtables = new LookupSubtable[sender.subtableOffsets.Length];

			for (int i = 0; i < sender.subtableOffsets.Length; i++)
			{
				stream.Seek(previousAddress2 + sender.subtableOffsets[i], SeekOrigin.Begin);

				ushort captionCollection = sender.lookupType;
				// All subtables of one lookup share the lookup's type. Type 8 and any unknown type
				// leave the slot null.
				switch (captionCollection)
				{
					case 8:
						break;
					case 1:
						sender.subtables[i] = OtfSingleSubstitution.Read(stream);
						break;
					case 2:
						sender.subtables[i] = OtfMultipleSubstitution.Read(stream);
						break;
					case 3:
						sender.subtables[i] = OtfAlternateSubstitution.Read(stream);
						break;
					case 4:
						sender.subtables[i] = LigatureSubstitution.Read(stream);
						break;
					case 5:
						sender.subtables[i] = OtfContextSubstitution.Read(stream, gsubTable);
						break;
					case 6:
						sender.subtables[i] = OtfChainingContextSubstitution.Read(stream, gsubTable);
						break;
					case 7:
						ushort usedFormat;
						// The format reported by the extension reader is not used here.
						sender.subtables[i] = ExtensionSubstitution.Read(stream, gsubTable, out usedFormat);
						break;
				}
			}

			return sender;
		}

		/// <summary>
		/// Example: if the first subtable maps glyph 10 to 11 and the second maps 11 to 20, the
		/// result is 20.
		/// </summary>
		internal int ApplyToGlyph(int glyphId)
		{
			int outputAddress = glyphId;
			for (int i = 0; i < subtables.Length; i++)
			{
				if (subtables[i] != null)
				{
					outputAddress = subtables[i].ApplyToGlyph(outputAddress);
				}
			}
			return outputAddress;
		}

		/// <summary>
		/// The array may change length after a multiple substitution. Single-substitution subtables
		/// write into the array they receive, so the caller's array can be changed too.
		/// </summary>
		internal ushort[] ApplyToGlyphs(ushort[] glyphIds)
		{
			ushort[] outputAddress = glyphIds;
			for (int i = 0; i < subtables.Length; i++)
			{
				if (subtables[i] != null)
				{
					outputAddress = subtables[i].ApplyToGlyphs(outputAddress);
				}
			}
			return outputAddress;
		}

		/// <summary>
		/// Names only the lookup type; the subtables are not consulted.
		/// </summary>
		public virtual string GetDescription()
		{
			string outputMap = "Unknown lookup type";

			switch (lookupType)
			{
				case 1:
					outputMap = "Single";
					break;
				case 2:
					outputMap = "Multiple";
					break;
				case 3:
					outputMap = "Alternate";
					break;
				case 4:
					outputMap = "Ligature";
					break;
				case 5:
					outputMap = "Context";
					break;
				case 6:
					outputMap = "ChainingContext";
					break;
				case 7:
					outputMap = "ExtensionSubstitution";
					break;
				case 8:
					outputMap = "ReverseChainingContextSingle";
					break;
			}

			return outputMap;
		}
	}
}
