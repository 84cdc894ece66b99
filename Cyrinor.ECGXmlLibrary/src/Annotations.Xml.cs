/*
 * Converts review annotations between XML and objects. Simple fields are read from named child
 * elements through the Get extensions. The three user roles and Measures are handed to their own
 * types' FromXmlElement, and EcgMeasures.FromXmlElement yields null when its element is absent.
 * ToXElementContent writes the eleven properties back as child elements in the same order they are
 * read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Cyrinor.ECGXmlLibrary.Utils;
using System.ComponentModel.DataAnnotations;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class Annotations
    {
        public Annotations()
        {
        }

        internal Annotations(XElement source)
        {
            this.Status = source.Element("Status").GetEnum<Status>();
            this.EmergencyLevel = source.Element("EmergencyLevel").GetByte();
            this.Summary = source.Element("Summary").GetEnum<Summary>();
            this.Conclusion = source.Element("Conclusion").GetString();
            this.TimeOfReview = source.Element("TimeOfReview").GetDateTime();
            this.TimeOfAnalyst = source.Element("TimeOfAnalyst").GetDateTime();
            this.TimeOfReception = source.Element("TimeOfReception").GetDateTime();
            // Each role reads its own element, so one user type appears under three names, and the
            // element name alone tells them apart.
            this.ReviewerPhysician = UserGeneralization.FromXmlElement(source.Element("ReviewerPhysician"));
            this.Analyst = UserGeneralization.FromXmlElement(source.Element("Analyst"));
            this.AttendingPhysician = UserGeneralization.FromXmlElement(source.Element("AttendingPhysician"));
            // Measures carries [Required], but a missing Measures element still parses and leaves
            // null here for validation to reject.
            this.Measures = EcgMeasures.FromXmlElement(source.Element("Measures"));
        }

        internal static Annotations FromXmlElement(XElement element)
        {
            if (element != null) return new Annotations(element);
            return null;
        }

        /// <summary>
        /// Each nested object is written as an element named after its property, so writing and
        /// reading round-trip through the same names.
        /// </summary>
        internal override List<object> ToXElementContent()
        {
            return new List<object>()
            {
                XmlUtils.NewElement<Status?>("Status", this.Status),
                XmlUtils.NewElement<Byte?>("EmergencyLevel", this.EmergencyLevel),
                XmlUtils.NewElement<Summary?>("Summary", this.Summary),
                XmlUtils.NewElement<String>("Conclusion", this.Conclusion),
                XmlUtils.NewElement<DateTime?>("TimeOfReview", this.TimeOfReview),
                XmlUtils.NewElement<DateTime?>("TimeOfAnalyst", this.TimeOfAnalyst),
                XmlUtils.NewElement<DateTime?>("TimeOfReception", this.TimeOfReception),
                XmlUtils.NewElement<UserGeneralization>("ReviewerPhysician", this.ReviewerPhysician),
                XmlUtils.NewElement<UserGeneralization>("Analyst", this.Analyst),
                XmlUtils.NewElement<UserGeneralization>("AttendingPhysician", this.AttendingPhysician),
                XmlUtils.NewElement<EcgMeasures>("Measures", this.Measures)
            };
        }
    }
}
