/*
 * Maps a single timed reading: a value of type ValueType held in the element's text, with its
 * acquisition and storage times, source, unit and device serial all carried as attributes. One
 * class serves every entry in Measures by varying the two type arguments.
 */
using Cyrinor.ECGXmlLibrary.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Xml.Linq;

namespace Cyrinor.ECGXmlLibrary
{
    /// <summary>
    /// Both type arguments are constrained to struct so Value and Units can be declared nullable;
    /// UnitsType is read through GetEnum.
    /// </summary>
    public class Measure<ValueType, UnitsType> : Model where ValueType : struct where UnitsType : struct
    {
        [Required]
        public DateTime? AcquisitionDateTime { get; set; }
        
        public DateTime? StorageDateTime { get; set; }

        [Required]
        public SourceType? SourceType { get; set; }

        [Required]
        public ValueType? Value { get; set; }

        public UnitsType? Units { get; set; }

        [Required]
        public string DeviceSerial { get; set; }

        public Measure() { }

        internal Measure(XElement source)
        {
            AcquisitionDateTime = XmlUtils.GetDateTime(source.Attribute(XName.Get("AcquisitionDateTime", "")));
            StorageDateTime = XmlUtils.GetDateTime(source.Attribute(XName.Get("StorageDateTime", "")));
            SourceType = XmlUtils.GetEnum<SourceType>(source.Attribute(XName.Get("SourceType", "")));
            // The value comes from the element's full text, while every other field comes from an
            // attribute.
            Value = XmlUtils.Get<ValueType>(source.Value);
            Units = XmlUtils.GetEnum<UnitsType>(source.Attribute(XName.Get("Units", "")));
            DeviceSerial = XmlUtils.GetString(source.Attribute(XName.Get("DeviceSerial", "")));
        }


        internal static Measure<ValueType, UnitsType> FromXmlElement(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            return new Measure<ValueType, UnitsType>(element);
        }

        /// <summary>
        /// Attribute order in this list does not matter to XML; only Value is written as text
        /// content, which is where the constructor's source.Value reads it back from.
        /// </summary>
        internal override List<object> ToXElementContent()
        {
            return new List<object> {
                XmlUtils.NewAttribute("AcquisitionDateTime", AcquisitionDateTime),
                XmlUtils.NewAttribute("StorageDateTime", StorageDateTime),
                XmlUtils.NewAttribute("SourceType", SourceType),
                XmlUtils.NewAttribute("Units", Units),
                XmlUtils.NewText(Value),
                XmlUtils.NewAttribute("DeviceSerial", DeviceSerial),
            };
        }
    }
}
