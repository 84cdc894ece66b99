using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Core.Xml
{
    /// <summary>
    /// A qualified XML name ("prefix:local" or "local"). Two names are equal when their full values
    /// are equal, so a name made anew finds the same attribute as a cached one.
    /// </summary>
    internal class XmlName
    {
        private readonly string value;
        private readonly string prefix;
        private readonly string localName;

        public XmlName(string value)
        {
            this.value = value ?? "";
            int colon = this.value.IndexOf(':');
            prefix = colon < 0 ? "" : this.value.Substring(0, colon);
            localName = colon < 0 ? this.value : this.value.Substring(colon + 1);
        }

        /// <summary>The full name as written, e.g. "rdf:Description".</summary>
        public string Value => value;

        /// <summary>The part before the colon, or "" when there is none.</summary>
        public string Prefix => prefix;

        /// <summary>The part after the colon.</summary>
        public string LocalName => localName;

        public override bool Equals(object obj) => obj is XmlName other && other.value == value;

        public override int GetHashCode() => value.GetHashCode();

        public override string ToString() => value;
    }

    /// <summary>
    /// Hands out one <see cref="XmlName"/> instance per distinct name.
    /// </summary>
    internal class XmlNameCache
    {
        private readonly Dictionary<string, XmlName> names = new Dictionary<string, XmlName>();

        public XmlName GetName(string name)
        {
            XmlName result;
            if (!names.TryGetValue(name, out result))
            {
                result = new XmlName(name);
                names[name] = result;
            }
            return result;
        }
    }
}
