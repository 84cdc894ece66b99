using Cyrinor.ECGXmlLibrary.Utils;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Cyrinor.ECGXmlLibrary
{
	using System.ComponentModel.DataAnnotations;

	/// <summary>
	/// Carries patient identity and demographics. Key is stored as an attribute and the other
	/// fields as child elements. DateOfBirth is read and written as a bare date, while Age is a
	/// nested model. Absent elements read as null, and null properties are not written.
	/// </summary>
	public class PatientDemographics : Model
	{
		[Required]
		public int? Key { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string MiddleName { get; set; }
		public string PatientId { get; set; }
		public string PatientSecondId { get; set; }
		public DateTime? DateOfBirth { get; set; }
		public GenderAttribute? Gender { get; set; }
		public Age Age { get; set; }
		public RaceAttribute? Race { get; set; }
		public string Address { get; set; }
		public string Phone { get; set; }

		[EmailAddress]
		public string Email { get; set; }

		public PatientDemographics() { }

		#region XElement
		internal PatientDemographics(XElement source)
		{
			// Non-numeric Key text throws FormatException from Convert.ChangeType.
			Key = source.Attribute("Key").GetInt();
			FirstName = source.Element("FirstName").GetString();
			LastName = source.Element("LastName").GetString();
			MiddleName = source.Element("MiddleName").GetString();
			PatientId = source.Element("PatientId").GetString();
			PatientSecondId = source.Element("PatientSecondId").GetString();
			// GetDate parses "yyyy-MM-dd" as UTC midnight. An empty DateOfBirth element throws
			// FormatException rather than giving null.
			DateOfBirth = source.Element("DateOfBirth").GetDate();
			Gender = source.Element("Gender").GetEnum<GenderAttribute>();
			Age = Age.FromXmlElement(source.Element("Age"));
			Race = source.Element("Race").GetEnum<RaceAttribute>();
			Address = source.Element("Address").GetString();
			Phone = source.Element("Phone").GetString();
			// The EmailAddress annotation is not checked here; any text is stored as read.
			Email = source.Element("Email").GetString();
		}

		internal static PatientDemographics FromXmlElement(XElement element)
		{
			if (element == null)
				return null;

			return new PatientDemographics(element);
		}

		internal override List<object> ToXElementContent()
		{
			List<object> l = new List<object>()
			{
				XmlUtils.NewAttribute("Key", Key),
				XmlUtils.NewElement("FirstName", FirstName),
				XmlUtils.NewElement("LastName", LastName),
				XmlUtils.NewElement("MiddleName", MiddleName),
				XmlUtils.NewElement("PatientId", PatientId),
				XmlUtils.NewElement("PatientSecondId", PatientSecondId),
			};

			if (DateOfBirth.HasValue)
			{
				// The date is written as a string so that no time part is added, which keeps it
				// readable by GetDate.
				l.Add(XmlUtils.NewElement("DateOfBirth", DateOfBirth.Value.ToString("yyyy-MM-dd")));
			}

			l.AddRange(new List<object>()
			{
				XmlUtils.NewElement("Gender", Gender),
				XmlUtils.NewElement("Age", Age),
				XmlUtils.NewElement("Race", Race),
				XmlUtils.NewElement("Address", Address),
				XmlUtils.NewElement("Phone", Phone),
				XmlUtils.NewElement("Email", Email),
			});

			return l;
		}

		#endregion
	}
}
