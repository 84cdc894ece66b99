/*
 * Reads and writes the base form of a measure: a SourceType attribute on an element whose text is
 * the value. The value text goes through Get<ValueType>, so one generic class serves any struct
 * value type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Cyrinor.ECGXmlLibrary.Utils;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class EcgMeasureNoUnits<ValueType>
    {
        public EcgMeasureNoUnits()
        {
        }

        internal EcgMeasureNoUnits(XElement source)
        {
            this.SourceType = source.Attribute("SourceType").GetEnum<SourceType>();
            // source.Value joins all descendant text, so an element whose text is 12 passes "12"
            // to Get.
            this.Value = source.Value.Get<ValueType>();
        }

        internal static EcgMeasureNoUnits<ValueType> FromXmlElement(XElement element)
        {
            if (element != null) return new EcgMeasureNoUnits<ValueType>(element);
            return null;
        }

        internal override List<object> ToXElementContent()
        {
            return new List<object>() 
            {
                XmlUtils.NewAttribute<SourceType?>("SourceType", this.SourceType),
                XmlUtils.NewText<ValueType?>(this.Value)
            };
        }
    }
}
