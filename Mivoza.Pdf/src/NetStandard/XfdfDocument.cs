/*
 * Reads the form-field values of an XFDF document into a flat list. Read loads the XML and hands
 * each "fields" element under the root to ReadFields. ReadFields walks nested "field" elements
 * recursively, carrying the dotted name of the enclosing fields as a prefix. Every field with at
 * least one value becomes an entry, and parents are added before their children.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// The fields of an XFDF document: each field with a value gives one entry, named by the
    /// names of its enclosing fields joined with dots.
    /// </summary>
    internal class XfdfDocument
    {
        private readonly List<XfdfField> fields = new List<XfdfField>();

        /// <summary>
        /// Instances come only from Read.
        /// </summary>
        private XfdfDocument()
        {
        }

        /// <summary>
        /// The fields read.
        /// </summary>
        internal List<XfdfField> XFDFFields
        {
            get { return fields; }
        }

        /// <summary>
        /// Reads an XFDF document.
        /// </summary>
        internal static XfdfDocument Read(Stream stream)
        {
            XfdfDocument table = new XfdfDocument();
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are skipped and, with no resolver, external entities are not fetched.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                document.Load(reader);
            }
            // Only direct children of the root element are examined. Matching is by local name, so
            // a namespace prefix makes no difference.
            foreach (System.Xml.XmlNode node in document.DocumentElement.ChildNodes)
            {
                if (node.LocalName == "fields")
                {
                    table.ReadFields(node, "");
                }
            }
            return table;
        }

        private void ReadFields(System.Xml.XmlNode parent, string prefix)
        {
            foreach (System.Xml.XmlNode node in parent.ChildNodes)
            {
                if (node.LocalName != "field")
                {
                    continue;
                }
                XmlAttribute nameAttribute = node.Attributes["name"];
                // A field without a name attribute contributes an empty segment: child "b" of an
                // unnamed field under "a" becomes "a..b".
                string name = nameAttribute != null ? nameAttribute.Value : "";
                // At the top level the prefix is empty, so no leading dot appears. A field "b"
                // inside "a" becomes "a.b".
                string fqn = prefix.Length > 0 ? prefix + "." + name : name;
                List<string> values = new List<string>();
                foreach (System.Xml.XmlNode child in node.ChildNodes)
                {
                    if (child.LocalName == "value" || child.LocalName == "value-richtext")
                    {
                        // All values are kept in document order. InnerText drops any rich-text
                        // markup and keeps only its text.
                        values.Add(child.InnerText);
                    }
                }
                // Fields without values, such as pure containers, produce no entry but are still
                // descended into below.
                if (values.Count > 0)
                {
                    fields.Add(new XfdfField(fqn, values.ToArray()));
                }
                ReadFields(node, fqn);
            }
        }
    }
}
