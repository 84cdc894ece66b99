/*
 * Adds a Units attribute to the measure base. The XML constructor lets the base read SourceType
 * and the text value first, then reads Units. ToXElementContent appends the Units attribute to the
 * list the base returns.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.ComponentModel.DataAnnotations;
using Cyrinor.ECGXmlLibrary.Utils;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class EcgMeasure<ValueType, UnitsType>
    {
        public EcgMeasure()
        {
        }

        internal EcgMeasure(XElement source) : base(source)
        {
            this.Units = source.Attribute("Units").GetEnum<UnitsType>();
        }

        /// <summary>
        /// new hides the base factory, so callers on this type get the derived object with Units
        /// filled.
        /// </summary>
        internal static new EcgMeasure<ValueType, UnitsType> FromXmlElement(XElement element)
        {
            if (element != null) return new EcgMeasure<ValueType, UnitsType>(element);
            return null;
        }

        internal override List<object> ToXElementContent()
        {
            var list = base.ToXElementContent();
            list.AddRange(new List<object>()
            {
                XmlUtils.NewAttribute<UnitsType?>("Units", this.Units)
            });
            return list;
        }
    }
}
