/*
 * Holds the properties of the device that recorded an ECG. Vendor and Serial carry [Required], so
 * a null in either fails DataAnnotations validation, while the other five may stay null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class AcquiringDevice: Model
    {
        [Required]
        public DeviceVendor? Vendor { get; set;}
        public DeviceType? Type { get; set; }
        public String Model { get; set; }
        [Required]
        public String Serial { get; set; }
        public Int32? DeviceId { get; set; }
        public String SoftwareVersion { get; set; }
        public String FirmwareVersion { get; set; }
    }
}
