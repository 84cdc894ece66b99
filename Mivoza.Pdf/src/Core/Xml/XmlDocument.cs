/*
 * Parses an XML stream in one XmlReader pass into a tree of XmlNode objects, with a pointer to the
 * open element standing in for a stack. All names go through one XmlNameCache. Each element's
 * style attribute is split into a declaration dictionary. Text and CDATA become #text children and
 * are also appended to the parent's Content, so a style element's whole sheet is collected by its
 * end tag and then parsed into Css rules keyed by selector. Load discards any earlier Root and
 * Css.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Mivoza.Pdf.Core.Xml
{
    /// <summary>
    /// A small XML tree read with the framework's reader. Besides the elements it keeps the inline
    /// "style" declarations of each element and the rules of the document's "style" elements
    /// (selector to declarations), which the SVG drawing code looks up.
    /// </summary>
    internal class XmlDocument
    {
        /// <summary>
        /// Shared by every node of this document, so element names, attribute names and the style
        /// key used for the attribute lookup all come from one cache.
        /// </summary>
        private readonly XmlNameCache names = new XmlNameCache();

        public XmlNode Root { get; set; }

        /// <summary>The CSS rules of the document's style elements, by selector, or null.</summary>
        public Dictionary<string, Dictionary<string, string>> Css { get; set; }

        public void Load(Stream stream)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are skipped and no resolver is set, so no external resource is fetched.
            // Comments, processing instructions and insignificant whitespace never reach the
            // switch, and turning CheckCharacters off lets characters outside the XML range
            // through instead of throwing.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.IgnoreWhitespace = true;
            settings.CheckCharacters = false;

            Root = null;
            Css = null;
            // The open element that new nodes are added to; null before the root and again once
            // the root closes.
            XmlNode current = null;
            XmlName styleName = names.GetName("style");
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case System.Xml.XmlNodeType.Element:
                            XmlNode node = new XmlNode(names.GetName(reader.Name));
                            node.Document = this;
                            // Read before the attribute walk. The reader gives no EndElement for
                            // an empty element such as <rect/>, so such an element must never
                            // become current.
                            bool empty = reader.IsEmptyElement;
                            if (reader.HasAttributes)
                            {
                                while (reader.MoveToNextAttribute())
                                {
                                    XmlName attribute = names.GetName(reader.Name);
                                    node.Attributes[attribute] = reader.Value;
                                    // An xmlns declaration whose local name matches the element's
                                    // own prefix, e.g. xmlns:svg on svg:rect, is kept as the
                                    // node's namespace.
                                    if (attribute.Prefix == "xmlns" && attribute.LocalName == node.Name.Prefix)
                                    {
                                        node.XmlNamespace = attribute;
                                    }
                                }
                                reader.MoveToElement();
                            }
                            string style;
                            if (node.Attributes.TryGetValue(styleName, out style))
                            {
                                node.Style = ParseDeclarations(style);
                            }
                            if (current == null)
                            {
                                Root = node;
                            }
                            else
                            {
                                current.ChildNodes.Add(node);
                                node.ParentNode = current;
                            }
                            // Only elements with content become current, matching the EndElement
                            // that will later pop them.
                            if (!empty)
                            {
                                current = node;
                            }
                            break;
                        case System.Xml.XmlNodeType.EndElement:
                            if (current != null)
                            {
                                // A style element is matched by local name only. By its end tag
                                // all its text children are already in Content, so the whole sheet
                                // is parsed at once.
                                if (current.Name.LocalName == "style" && current.Content != null)
                                {
                                    AddCssRules(current.Content);
                                }
                                // Pops to the parent; the root has none, so current returns to
                                // null.
                                current = current.ParentNode;
                            }
                            break;
                        case System.Xml.XmlNodeType.Text:
                        case System.Xml.XmlNodeType.CDATA:
                        case System.Xml.XmlNodeType.SignificantWhitespace:
                            if (current != null)
                            {
                                XmlNode text = new XmlNode(names.GetName("#text"));
                                text.Type = XmlNodeType.Text;
                                text.Content = reader.Value;
                                text.Document = this;
                                current.ChildNodes.Add(text);
                                text.ParentNode = current;
                                // Content joins all direct text and CDATA of the element in order:
                                // <style>a{fill:red}<![CDATA[b{x:1}]]></style> gives
                                // a{fill:red}b{x:1}.
                                current.Content = current.Content + reader.Value;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>Splits "name: value; name: value" into a dictionary.</summary>
        private static Dictionary<string, string> ParseDeclarations(string text)
        {
            // Each part is split at its first colon, so a value may itself hold colons. "fill:
            // red; stroke : blue;;x" gives fill=red and stroke=blue, and the empty part and x are
            // skipped. A repeated name keeps its last value.
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string declaration in text.Split(';'))
            {
                int colon = declaration.IndexOf(':');
                if (colon <= 0)
                {
                    continue;
                }
                string name = declaration.Substring(0, colon).Trim();
                if (name.Length > 0)
                {
                    result[name] = declaration.Substring(colon + 1).Trim();
                }
            }
            return result;
        }

        /// <summary>Adds the rules "selector, selector { declarations }" of a style sheet.</summary>
        private void AddCssRules(string sheet)
        {
            // Comments are dropped first.
            string clean = sheet;
            int start;
            while ((start = clean.IndexOf("/*", StringComparison.Ordinal)) >= 0)
            {
                int end = clean.IndexOf("*/", start + 2, StringComparison.Ordinal);
                clean = end < 0 ? clean.Substring(0, start) : clean.Remove(start, end + 2 - start);
            }
            // Each pass takes the selector list before the next '{' and the declarations up to the
            // following '}'. "rect, .a { fill: red } .a { stroke: blue }" yields rect={fill:red}
            // and .a={fill:red, stroke:blue}.
            int position = 0;
            while (position < clean.Length)
            {
                int open = clean.IndexOf('{', position);
                if (open < 0)
                {
                    break;
                }
                int close = clean.IndexOf('}', open + 1);
                if (close < 0)
                {
                    // A block left open runs to the end of the sheet, and position then passes the
                    // end, which stops the loop.
                    close = clean.Length;
                }
                Dictionary<string, string> declarations = ParseDeclarations(clean.Substring(open + 1, close - open - 1));
                foreach (string selector in clean.Substring(position, open - position).Split(','))
                {
                    // Selectors are kept whole, so "g rect" is stored as one key.
                    string key = selector.Trim();
                    if (key.Length == 0)
                    {
                        continue;
                    }
                    // Created only when a first rule is stored, so a document without rules keeps
                    // Css null.
                    if (Css == null)
                    {
                        Css = new Dictionary<string, Dictionary<string, string>>();
                    }
                    Dictionary<string, string> rule;
                    if (!Css.TryGetValue(key, out rule))
                    {
                        rule = new Dictionary<string, string>();
                        Css[key] = rule;
                    }
                    // Merges into an existing rule, and later declarations of the same property
                    // overwrite earlier ones.
                    foreach (KeyValuePair<string, string> declaration in declarations)
                    {
                        rule[declaration.Key] = declaration.Value;
                    }
                }
                position = close + 1;
            }
        }
    }
}
