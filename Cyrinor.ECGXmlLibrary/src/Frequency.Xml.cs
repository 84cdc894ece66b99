/*
 * Maps a frequency element whose text is an integer value and whose Units attribute names the
 * unit. Reading takes the whole element Value as the number, and writing emits the text before the
 * attribute.
 */
using Cyrinor.ECGXmlLibrary.Utils;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class Frequency
    {
        public Frequency()
        {
        }

        internal Frequency(XElement source)
        {
            this.Value = source.Value.GetInt();
            this.Units = source.Attribute("Units").GetEnum<FrequencyUnits>();
        }

        internal static Frequency FromXmlElement(XElement element)
        {
            if (element != null) return new Frequency(element);
            return null;
        }

        internal override List<object> ToXElementContent()
        {
            return new List<object>()
            {
                XmlUtils.NewText<Int32?>(this.Value),
                XmlUtils.NewAttribute<FrequencyUnits?>("Units", this.Units)
            };
        }
    }
}
