/*
 * Reads one feature record, a 4-byte tag and a 2-byte offset. It loads the feature table the
 * offset points to only when the tag is one of five features switched on in the font settings. The
 * caller reads records sequentially, so the stream must end right after the six record bytes
 * whatever the outcome.
 */
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfFeatureRecord : OtfTable
	{
		private OtfFeatureTag featureTag;
		private ushort featureOffset = 0;														//смещение относительно начала таблицы
		private FeatureTable feature = null;											//информация о слое

		internal OtfFeatureRecord()
		{
		}

		internal OtfFeatureTag FeatureTag
		{
			get
			{
				return featureTag;
			}
			set
			{
				featureTag = value;
			}
		}

		internal ushort FeatureOffset
		{
			get
			{
				return featureOffset;
			}
			set
			{
				featureOffset = value;
			}
		}

		internal FeatureTable Feature
		{
			get
			{
				return feature;
			}
			set
			{
				feature = value;
			}
		}

		internal static OtfFeatureRecord Read(Stream stream, int length, long featureListStart, PdfTrueTypeFontFeatures features)
		{
			long previousAddress2 = stream.Position;

			OtfFeatureRecord sender = new OtfFeatureRecord();
			if (length > 0)
			{
				sender.IsValid = (previousAddress2 + length) <= stream.Length;
			}

			// The raw 32-bit tag is cast straight to OtfFeatureTag, so only tags whose value
			// equals one of the tested members can pass the checks below.
			sender.featureTag = (OtfFeatureTag)(OtfTable.ReadUInt32(stream, ref sender.isValid));
			sender.featureOffset = OtfTable.ReadUInt16(stream, ref sender.isValid);

			//если таблица необходима - осуществляем переход для прочтения структуры
			if ((sender.featureTag == OtfFeatureTag.Vert && features.EnableVerticalGlyphs) ||
				(sender.featureTag == OtfFeatureTag.C2sc && features.EnableSmallCapsForUppercase) ||
				(sender.featureTag == OtfFeatureTag.Smcp && features.EnableSmallCapsForLowercase) ||
				(sender.featureTag == OtfFeatureTag.Onum && features.EnableOldStyleFigures) ||
				(sender.featureTag == OtfFeatureTag.Liga && features.EnableStandardLigatures))
			{
				//сохраняем позицию для возврата после действия
				long currentAddress = stream.Position;
				//переход на позиуию таблицы positions in a secondary structure
				stream.Seek(featureListStart + sender.featureOffset, SeekOrigin.Begin);

				sender.feature = FeatureTable.Read(stream, 0);
				//возврат на позицию выполнения
				stream.Position = currentAddress;

			}
			else
			{
				// A disabled or unhandled tag yields null after its six bytes were consumed, so
				// the next record still starts at the right place.
				sender = null;
			}

			return sender;
		}

		public virtual string GetDescription()
		{
			// Returns the enum name of the tag, or its number when the value has no name.
			return featureTag.ToString();
		}
	}
}
