/*
 * Reads and writes pacing details as child elements, each optional and null when absent or empty.
 * PaceType is parsed by member name; the width, amplitude and their unit fields are plain integers
 * with no enum mapping.
 */
using Cyrinor.ECGXmlLibrary.Utils;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Cyrinor.ECGXmlLibrary
{
	public class PaceSpikes : Model
	{
		public PaceType? PaceType { get; set; }
		public bool? PaceCharacteristicsFromDevice { get; set; }
		public int? PaceWidth { get; set; }
		public int? PaceWidthUnits { get; set; }
		public int? PaceAmplitude { get; set; }
		public int? PaceAmplitudeUnits { get; set; }
		public int? IndexOffsets { get; set; }

		public PaceSpikes() { }

		#region XElement
		internal PaceSpikes(XElement source)
		{
			// An unknown type name throws InvalidCastException from GetEnum.
			PaceType = source.Element("PaceType").GetEnum<PaceType>();
			// The text is converted by Convert.ChangeType, so "true" or "false" in any case
			// parses. "1" throws FormatException.
			PaceCharacteristicsFromDevice = source.Element("PaceCharacteristicsFromDevice").GetBool();
			PaceWidth = source.Element("PaceWidth").GetInt();
			PaceWidthUnits = source.Element("PaceWidthUnits").GetInt();
			PaceAmplitude = source.Element("PaceAmplitude").GetInt();
			PaceAmplitudeUnits = source.Element("PaceAmplitudeUnits").GetInt();
			IndexOffsets = source.Element("IndexOffsets").GetInt();
		}

		internal static PaceSpikes FromXmlElement(XElement element)
		{
			if (element == null)
				return null;

			return new PaceSpikes(element);
		}

		internal override List<object> ToXElementContent()
		{
			return new List<object>()
			{
				XmlUtils.NewElement("PaceType", PaceType),
				XmlUtils.NewElement("PaceCharacteristicsFromDevice", PaceCharacteristicsFromDevice),
				XmlUtils.NewElement("PaceWidth", PaceWidth),
				XmlUtils.NewElement("PaceWidthUnits", PaceWidthUnits),
				XmlUtils.NewElement("PaceAmplitude", PaceAmplitude),
				XmlUtils.NewElement("PaceAmplitudeUnits", PaceAmplitudeUnits),
				XmlUtils.NewElement("IndexOffsets", IndexOffsets),
			};
		}

		#endregion
	}
}
