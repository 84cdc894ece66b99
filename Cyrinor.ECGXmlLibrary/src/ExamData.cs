/*
 * Holds the exam-level details of an ECG document and converts them to and from XML. The loading
 * constructor looks up each child element by name in no namespace. It passes scalars to XmlUtils
 * readers and nested parts to their own FromXmlElement, so element order in the input does not
 * matter to it. ToXElementContent rebuilds the children as a flat list in a fixed order for the
 * caller to wrap in an element.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Xml.Linq;
using Cyrinor.ECGXmlLibrary.Utils;

namespace Cyrinor.ECGXmlLibrary
{
    public class ExamData : Model
    {
        [Required]
        public DataType? DataType { get; set; }

        public string DepartmentName { get; set; }

        public int? DepartmentId { get; set; }

        [Required]
        public Priority? Priority { get; set; }

        [Required]
        public DateTime? AcquisitionDateTime { get; set; }

        [Required]
        public DateTime? LastModifyDateTime { get; set; }

        [Required]
        public DateTime? CreationDateTime { get; set; }


        public string ReasonForStudy { get; set; }
        public string Notes { get; set; }
        public string MedicalHistory { get; set; }
        /// <summary>
        /// Null when the document has no Drugs element; an empty list when the element is present
        /// with no Drug entries.
        /// </summary>
        public List<string> Drugs { get; set; }
        public UserGeneralization Technician { get; set; }
        public UserGeneralization ReferringPhysician { get; set; }

        [Required]
        public AcquiringDevice Device { get; set; }

        public ExamData() { }

        internal ExamData(XElement source)
        {

            DataType = XmlUtils.GetEnum<DataType>(source.Element(XName.Get("DataType", "")));

            DepartmentName = XmlUtils.GetString(source.Element(XName.Get("DepartmentName", "")));
            DepartmentId = XmlUtils.GetInt(source.Element(XName.Get("DepartmentId", "")));
            Priority = XmlUtils.GetEnum<Priority>(source.Element(XName.Get("Priority", "")));
            AcquisitionDateTime = XmlUtils.GetDateTime(source.Element(XName.Get("AcquisitionDateTime", "")));
            CreationDateTime = XmlUtils.GetDateTime(source.Element(XName.Get("CreationDateTime", "")));
            LastModifyDateTime = XmlUtils.GetDateTime(source.Element(XName.Get("LastModifyDateTime", "")));

            ReasonForStudy = XmlUtils.GetString(source.Element(XName.Get("ReasonForStudy", "")));
            Notes = XmlUtils.GetString(source.Element(XName.Get("Notes", "")));
            MedicalHistory = XmlUtils.GetString(source.Element(XName.Get("MedicalHistory", "")));
            Technician = UserGeneralization.FromXmlElement(source.Element(XName.Get("Technician", "")));
            ReferringPhysician = UserGeneralization.FromXmlElement(source.Element(XName.Get("ReferringPhysician", "")));


            // A missing Device element leaves Device null on load; its Required rule is checked
            // only when RecursiveValidate runs, as ToXml does before writing.
            Device = AcquiringDevice.FromXmlElement(source.Element(XName.Get("Device", "")));

            var drugs = source.Element(XName.Get("Drugs", ""));
            if (drugs != null)
            {
                Drugs = new List<string>();
                // Descendants matches Drug elements at any depth below Drugs, not just direct
                // children, and keeps document order.
                foreach (var drug in drugs.Descendants(XName.Get("Drug", "")))
                {
                    Drugs.Add(drug.Value);
                }
            }
        }

        internal static ExamData FromXmlElement(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            return new ExamData(element);
        }

        internal override List<object> ToXElementContent()
        {
            var result = new List<object> {
                            XmlUtils.NewElement("DataType", DataType),
                            XmlUtils.NewElement("DepartmentName", DepartmentName),
                            XmlUtils.NewElement("DepartmentId", DepartmentId),
                            XmlUtils.NewElement("Priority", Priority),
                            XmlUtils.NewElement("AcquisitionDateTime", AcquisitionDateTime),
                            XmlUtils.NewElement("CreationDateTime", CreationDateTime),
                            XmlUtils.NewElement("LastModifyDateTime", LastModifyDateTime),
                            XmlUtils.NewElement("ReasonForStudy", ReasonForStudy),
                            XmlUtils.NewElement("Notes", Notes),
                            XmlUtils.NewElement("MedicalHistory", MedicalHistory),
                            XmlUtils.NewElement("Device", Device),
                        };

            XElement drugs;

            // Writing mirrors reading: a null list adds a null entry instead of an element, while
            // an empty list writes an empty Drugs element, so null and empty stay distinct across
            // a round trip.
            if (Drugs != null)
            {
                drugs = new XElement(XName.Get("Drugs"));
                foreach (var drug in Drugs)
                {
                    drugs.Add(new XElement(XName.Get("Drug"), drug));
                }
            }
            else
            {
                drugs = null;
            }

            // Output order is DataType through Device, then Drugs, Technician and
            // ReferringPhysician, which differs from the order the constructor reads in; since
            // FromXml validates against the schema, this order has to be one the schema accepts
            // for written output to load again.
            result.AddRange(new List<object> {
                            drugs,
                            XmlUtils.NewElement("Technician", Technician),
                            XmlUtils.NewElement("ReferringPhysician", ReferringPhysician),
                        });
            return result;
        }

    }
}
