/*
 * Root of an exam document. FromXml parses the text, requires an Exam root and validates it
 * against a schema embedded in the assembly. It then builds the object tree through the loading
 * constructor and marks every part loaded, creating an Original when none was read. ToXml runs
 * attribute validation over the tree before building the Exam element, so an invalid object throws
 * before any XML is made. Only version 0 is accepted on load.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using System.Xml.Linq;
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using Cyrinor.ECGXmlLibrary.Utils;
using System.Xml;

namespace Cyrinor.ECGXmlLibrary
{
    public class SingleLeadExam : Model
    {
        /// <summary>
        /// The XmlAttribute name is not used by this mapping, which reads and writes "Version";
        /// Required on a non-nullable int can never fail.
        /// </summary>
        [Required]
        [XmlAttribute("version")]
        public int Version { get; set; }

        // Mandatory elements
        [Required]
        public PatientDemographics PatientDemographics { get; set; }

        [Required]
        public ExamData ExamData { get; set; }

        public OrderInformation OrderInformation { get; set; }

        [Required]
        public Ecg Ecg { get; set; }

        [Required]
        public Measures Measures { get; set; }

        public Annotations Annotations { get; set; }

        public Original Original { get; set; }

        /// <summary>
        /// Nothing in the class assigns it, so it keeps its default 0, the only version the loading
        /// constructor accepts.
        /// </summary>
        static int CurrentVersion { get; set; }


        public SingleLeadExam()
        {
            Version = CurrentVersion;
        }

        public static SingleLeadExam FromXml(string xml)
        {
            var e = XElement.Parse(xml);

            if (e == null) {
                throw new InvalidDataException("Document document");
            }
            if (e.Name != XName.Get("Exam", "")) {
                throw new InvalidDataException("Document element is not an Exam node");
            }

            // Schema validation runs on the serialized text before any object is built, so the
            // constructor below can rely on the schema's structure; updateXML returns the root
            // unchanged.
            ValidateXml(updateXML(e).ToString());

            var result = new SingleLeadExam(e);
            result.RecursiveSetLoaded();

            return result;
        }

        static XElement updateXML(XElement root)
        {
            return root;
        }

        public string ToXml()
        {
            RecursiveValidate();

            var e = XmlUtils.NewElement<SingleLeadExam>("Exam", this);
            
            return e.ToString(); 
        }

        internal SingleLeadExam(XElement source)
        {
            var v = source.Attribute(XName.Get("Version", ""));
            if (v == null) {
                throw new InvalidDataException("Version attribute missing in Exam node");
            }

            var iv = 0;
            if (!Int32.TryParse(v.Value, out iv)) {
                throw new InvalidDataException("Version attribute must be an integer");
            }

            // Any integer other than 0 that got past the schema ends here: Version="1" parses to 1
            // and throws NotImplementedException.
            if (iv != 0) {
                throw new NotImplementedException();
            }
            Version = iv;

            PatientDemographics = PatientDemographics.FromXmlElement(source.Element(XName.Get("PatientDemographics", "")));
            ExamData = ExamData.FromXmlElement(source.Element(XName.Get("ExamData", "")));
            Ecg = Ecg.FromXmlElement(source.Element(XName.Get("Ecg", "")));
            Annotations = Annotations.FromXmlElement(source.Element(XName.Get("Annotations", "")));
            Measures = Measures.FromXmlElement(source.Element(XName.Get("Measures", "")));
            // An Original read from the document is kept; RecursiveSetLoaded builds one only when
            // it is missing.
            Original = Original.FromXmlElement(source.Element(XName.Get("Original", "")));
            OrderInformation = OrderInformation.FromXmlElement(source.Element(XName.Get("OrderInformation", "")));
        }

        internal override List<object> ToXElementContent()
        {
            // Output order differs from the constructor's read order, which looks elements up by
            // name; for the output to load again, this order has to satisfy the schema.
            return new List<object>
            {
                XmlUtils.NewAttribute("Version", Version),
                XmlUtils.NewElement("PatientDemographics", PatientDemographics),
                XmlUtils.NewElement("ExamData", ExamData),
                XmlUtils.NewElement("Ecg", Ecg),
                XmlUtils.NewElement("Annotations", Annotations),
                XmlUtils.NewElement("OrderInformation", OrderInformation),
                XmlUtils.NewElement("Measures", Measures),
                XmlUtils.NewElement("Original", Original),
            };
        }


        static void ValidateXml(string xml)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = $"Cyrinor.ECGXmlLibrary.Schema.ECGXml_v0.xsd";

            string result; 
            // If the resource name is not found, the stream is null and the StreamReader
            // constructor throws ArgumentNullException.
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                result = reader.ReadToEnd();
            }

            // Any error while reading the schema itself throws at once, before the document is
            // looked at.
            var xmlSchema = XmlSchema.Read(new StringReader(result), (sender, args) =>
            {
                throw new InvalidDataException($"Invalid schema sender: args {args.Message} | lineNum: {args.Exception.LineNumber} | LinePosition {args.Exception.LinePosition}");
            });
            var xmlSchemaSet = new XmlSchemaSet();
            xmlSchemaSet.Add(xmlSchema);


            XDocument doc = XDocument.Parse(xml);
            var msg = "";
            // Validation errors are collected rather than thrown in the callback, so one exception
            // lists every problem, one per line.
            doc.Validate(xmlSchemaSet, (o, e) =>
            {
                msg += $"({o.ToString()}) {e.Message}{Environment.NewLine}";
            });

            if (msg != "")
            {
                throw new InvalidDataException("XML validation failed: " + msg);
            }
        }

        internal override void RecursiveSetLoaded()
        {
            // Built on load only when the document holds no Original, from the loaded Annotations
            // measures and Measures, so it refers to the same objects as those properties. This
            // runs before the base call so the new Original is marked loaded as
            // well.
            Original = Original ?? new Original()
            {
                EcgMeasures = this.Annotations?.Measures,
                Measures = this.Measures,
            };
            base.RecursiveSetLoaded();
        }

    }
}
