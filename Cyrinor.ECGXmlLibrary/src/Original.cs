/*
 * Pairs two required nested models, EcgMeasures and Measures, each read from and written to a
 * child element of the same name. The setters are internal, so code outside the assembly fills
 * them only through parsing.
 */
using Cyrinor.ECGXmlLibrary.Utils;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Cyrinor.ECGXmlLibrary
{
	using System.ComponentModel.DataAnnotations;

	public class Original : Model
	{
		[Required]
		public EcgMeasures EcgMeasures { get; internal set; }

		[Required]
		public Measures Measures { get; internal set; }


		public Original() { }

		#region XElement

		internal Original(XElement source)
		{
			EcgMeasures = EcgMeasures.FromXmlElement(source.Element("EcgMeasures"));
			Measures = Measures.FromXmlElement(source.Element("Measures"));
		}

		internal static Original FromXmlElement(XElement element)
		{
			if (element == null)
				return null;

			return new Original(element);
		}

		internal override List<object> ToXElementContent()
		{
			return new List<object>()
			{
				XmlUtils.NewElement("EcgMeasures", EcgMeasures),
				XmlUtils.NewElement("Measures", Measures),
			};
		}

		#endregion

	}
}
