/*
 * Reads and writes an acquiring device's fields as named child elements of an XML element. The
 * internal constructor pulls each child by name, FromXmlElement turns a missing element into null
 * instead of an object, and ToXElementContent returns the same seven properties as a list of new
 * child elements in the order shown.
 */
using Cyrinor.ECGXmlLibrary.Utils;
using System;
using System.Xml.Linq;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Text;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class AcquiringDevice
    {
        public AcquiringDevice()
        {
        }

        /// <summary>
        /// Element returns null for an absent child, so the value each property gets then depends
        /// on the Get extension. Lookup is by name, so child order in the input does not matter.
        /// </summary>
        internal AcquiringDevice(XElement source)
        {
            this.Vendor = source.Element("Vendor").GetEnum<DeviceVendor>();
            this.Type = source.Element("Type").GetEnum<DeviceType>();
            this.Model = source.Element("Model").GetString();
            this.Serial = source.Element("Serial").GetString();
            this.DeviceId = source.Element("DeviceId").GetInt();
            this.SoftwareVersion = source.Element("SoftwareVersion").GetString();
            this.FirmwareVersion = source.Element("FirmwareVersion").GetString();
        }

        internal static AcquiringDevice FromXmlElement(XElement element)
        {
            if (element != null) return new AcquiringDevice(element);
            return null;
        }

        internal override List<object> ToXElementContent()
        {
            return new List<object>()
            {
                XmlUtils.NewElement<DeviceVendor?>("Vendor", this.Vendor),
                XmlUtils.NewElement<DeviceType?>("Type", this.Type),
                XmlUtils.NewElement<String>("Model", this.Model),
                XmlUtils.NewElement<String>("Serial", this.Serial),
                XmlUtils.NewElement<Int32?>("DeviceId", this.DeviceId),
                XmlUtils.NewElement<String>("SoftwareVersion", this.SoftwareVersion),
                XmlUtils.NewElement<String>("FirmwareVersion", this.FirmwareVersion)
            };
        }
    }
}
