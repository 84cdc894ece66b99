/*
 * Reads the feature list of a GSUB table, keeping only the features that the given font feature
 * settings enable. Records are read back to back after the 16-bit count. Each record resolves its
 * own feature table against the list start passed to it.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfFeatureList : OtfTable
	{
		private ushort featureCount = 0;
		private List<OtfFeatureRecord> featureRecords = null;

		internal OtfFeatureList()
		{
		}

		internal ushort FeatureCount
		{
			get
			{
				return featureCount;
			}
			set
			{
				featureCount = value;
			}
		}

		internal List<OtfFeatureRecord> FeatureRecords
		{
			get
			{
				return featureRecords;
			}
			set
			{
				featureRecords = value;
			}
		}
		
		/// <summary>
		/// Чтение
		/// </summary>
		internal static OtfFeatureList Read(Stream stream, int length, PdfTrueTypeFontFeatures features)
		{
			long previousAddress2 = stream.Position;

			OtfFeatureList sender = new OtfFeatureList();
			if (length > 0)
			{
				sender.IsValid = (previousAddress2 + length) <= stream.Length;
			}

			sender.featureCount = OtfTable.ReadUInt16(stream, ref sender.isValid);

			// Disabled features come back as null and are dropped, so FeatureRecords can hold
			// fewer entries than FeatureCount.
			sender.featureRecords = new List<OtfFeatureRecord>();
			for (int i = 0; i < sender.featureCount; i++)
			{
				OtfFeatureRecord datagram = OtfFeatureRecord.Read(stream, 0, previousAddress2, features);
				if (datagram != null)
				{
					sender.featureRecords.Add(datagram);
				}
			}

			return sender;
		}
	}
}
