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
		internal static OtfFeatureList Read(Stream address, int previousAddress, PdfTrueTypeFontFeatures outputMap)
		{
			long previousAddress2 = address.Position;

			OtfFeatureList sender = new OtfFeatureList();
			if (previousAddress > 0)
			{
				sender.IsValid = (previousAddress2 + previousAddress) <= address.Length;
			}

			sender.featureCount = OtfTable.ReadUInt16(address, ref sender.isValid);

			sender.featureRecords = new List<OtfFeatureRecord>();
			for (int i = 0; i < sender.featureCount; i++)
			{
				OtfFeatureRecord datagram = OtfFeatureRecord.Read(address, 0, previousAddress2, outputMap);
				if (datagram != null)
				{
					sender.featureRecords.Add(datagram);
				}
			}

			return sender;
		}
	}
}
