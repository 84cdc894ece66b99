/*
 * Holds a date-time with optional zone-name and offset strings, and only DateTime is [Required].
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class DateTimeZone : Model
    {
        [Required]
        public DateTime? DateTime { get; set; }
        public String TimeZoneName { get; set; }
        public String UTCOffset { get; set; }
    }
}
