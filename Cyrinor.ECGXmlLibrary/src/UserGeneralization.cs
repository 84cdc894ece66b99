/*
 * Maps eight string fields to child elements of the same names. A missing child reads as null,
 * while an empty child reads as an empty string.
 */
using Cyrinor.ECGXmlLibrary.Utils;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Cyrinor.ECGXmlLibrary
{
	public class UserGeneralization : Model
	{
		public string UserId { get; set; }
		public string UserSecondId { get; set; }
		public string UserName { get; set; }
		public string FamilyName { get; set; }
		public string GivenName { get; set; }
		public string MiddleName { get; set; }
		public string Suffix { get; set; }
		public string Prefix { get; set; }


		public UserGeneralization() { }

		#region XElement

		internal UserGeneralization(XElement source)
		{
			// GetString returns null for a missing element, so an absent child leaves the property
			// null.
			UserId = source.Element("UserId").GetString();
			UserSecondId = source.Element("UserSecondId").GetString();
			UserName = source.Element("UserName").GetString();
			FamilyName = source.Element("FamilyName").GetString();
			GivenName = source.Element("GivenName").GetString();
			MiddleName = source.Element("MiddleName").GetString();
			Suffix = source.Element("Suffix").GetString();
			Prefix = source.Element("Prefix").GetString();
		}

		internal static UserGeneralization FromXmlElement(XElement element)
		{
			if (element == null)
				return null;

			return new UserGeneralization(element);
		}

		internal override List<object> ToXElementContent()
		{
			// An empty string is not null, so it is written as an empty element. Only null
			// properties are omitted.
			return new List<object>()
			{
				XmlUtils.NewElement("UserId", UserId),
				XmlUtils.NewElement("UserSecondId", UserSecondId),
				XmlUtils.NewElement("UserName", UserName),
				XmlUtils.NewElement("FamilyName", FamilyName),
				XmlUtils.NewElement("GivenName", GivenName),
				XmlUtils.NewElement("MiddleName", MiddleName),
				XmlUtils.NewElement("Suffix", Suffix),
				XmlUtils.NewElement("Prefix", Prefix),
			};
		}

		#endregion
	}
}
