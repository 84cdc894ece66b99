using System;
using System.Collections.Generic;
using System.Xml;

namespace Mivoza.Pdf.Core.Xml
{
    /// <summary>
    /// An element (or a text run) of the small XML tree used for XMP packets, SVG drawings and
    /// XML form data. Content holds the text directly inside the element.
    /// </summary>
    internal class XmlNode
    {
        internal const string XmlnsNamespace = "http://www.w3.org/2000/xmlns/";

        private XmlDocument document;

        public XmlNode(XmlName name)
        {
            Name = name;
            Type = XmlNodeType.Element;
            Attributes = new Dictionary<XmlName, string>();
            ChildNodes = new List<XmlNode>();
        }

        public XmlName Name { get; set; }

        public XmlNodeType Type { get; set; }

        public Dictionary<XmlName, string> Attributes { get; set; }

        public List<XmlNode> ChildNodes { get; }

        public XmlNode ParentNode { get; set; }

        /// <summary>The text inside the element (for a text node, its text).</summary>
        public string Content { get; set; }

        /// <summary>The namespace declaration attribute that binds this element's prefix.</summary>
        public XmlName XmlNamespace { get; set; }

        /// <summary>The declarations of the element's "style" attribute, by property name.</summary>
        public Dictionary<string, string> Style { get; set; }

        /// <summary>The document the node was loaded into; nodes added later use their parent's.</summary>
        public XmlDocument Document
        {
            get => document ?? (ParentNode != null ? ParentNode.Document : null);
            set => document = value;
        }

        /// <summary>The first child element with this name, or null.</summary>
        public XmlNode SelectSingleNode(string name)
        {
            return SelectSingleNode(name, null, null);
        }

        /// <summary>
        /// The first child element with this name that has the attribute attributeName (when given)
        /// with the value attributeValue (any value when that is null), or null.
        /// </summary>
        public XmlNode SelectSingleNode(string name, string attributeName, string attributeValue)
        {
            XmlName attribute = attributeName != null ? new XmlName(attributeName) : null;
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                XmlNode child = ChildNodes[i];
                if (child.Type != XmlNodeType.Element || child.Name.Value != name)
                {
                    continue;
                }
                if (attribute != null)
                {
                    string value;
                    if (child.Attributes == null || !child.Attributes.TryGetValue(attribute, out value))
                    {
                        continue;
                    }
                    if (attributeValue != null && value != attributeValue)
                    {
                        continue;
                    }
                }
                return child;
            }
            return null;
        }

        /// <summary>The URI bound to the prefix on this node or its ancestors, or null.</summary>
        internal string LookupNamespace(string prefix)
        {
            XmlName declaration = new XmlName(prefix.Length == 0 ? "xmlns" : "xmlns:" + prefix);
            for (XmlNode node = this; node != null; node = node.ParentNode)
            {
                string uri;
                if (node.Attributes != null && node.Attributes.TryGetValue(declaration, out uri))
                {
                    return uri;
                }
            }
            return null;
        }

        /// <summary>Writes the node, its attributes and its children.</summary>
        public virtual void Save(XmlWriter writer)
        {
            if (Type == XmlNodeType.Text)
            {
                writer.WriteString(Content ?? "");
                return;
            }
            string ns = LookupNamespace(Name.Prefix);
            if (Name.Prefix.Length > 0)
            {
                writer.WriteStartElement(Name.Prefix, Name.LocalName, ns ?? "");
            }
            else
            {
                writer.WriteStartElement(Name.LocalName, ns ?? "");
            }
            if (Attributes != null)
            {
                foreach (KeyValuePair<XmlName, string> attribute in Attributes)
                {
                    XmlName name = attribute.Key;
                    if (name.Value == "xmlns")
                    {
                        writer.WriteAttributeString("xmlns", attribute.Value);
                    }
                    else if (name.Prefix == "xmlns")
                    {
                        writer.WriteAttributeString("xmlns", name.LocalName, XmlnsNamespace, attribute.Value);
                    }
                    else if (name.Prefix == "xml")
                    {
                        writer.WriteAttributeString("xml", name.LocalName, null, attribute.Value);
                    }
                    else if (name.Prefix.Length > 0)
                    {
                        writer.WriteAttributeString(name.Prefix, name.LocalName, LookupNamespace(name.Prefix) ?? "", attribute.Value);
                    }
                    else
                    {
                        writer.WriteAttributeString(name.LocalName, attribute.Value);
                    }
                }
            }
            // Content set on the element replaces the text runs it was loaded with.
            bool hasContent = !string.IsNullOrEmpty(Content);
            if (hasContent)
            {
                writer.WriteString(Content);
            }
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                if (hasContent && ChildNodes[i].Type == XmlNodeType.Text)
                {
                    continue;
                }
                ChildNodes[i].Save(writer);
            }
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// A node holding ready-made XML text that is written as it is.
    /// </summary>
    internal class XmlRawNode : XmlNode
    {
        private readonly string rawXml;

        public XmlRawNode(string rawXml) : base(new XmlName("#raw"))
        {
            this.rawXml = rawXml;
        }

        public override void Save(XmlWriter writer)
        {
            writer.WriteRaw(rawXml);
        }
    }
}
