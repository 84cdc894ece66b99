/*
 * Maps a timestamp element whose text is the date-time and whose attributes carry the zone name
 * and UTC offset. Reading takes the element's Value text and the two attributes. Writing emits
 * both attributes and then the date-time as text content.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Cyrinor.ECGXmlLibrary.Utils;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class DateTimeZone
    {
        public DateTimeZone()
        {
        }

        internal DateTimeZone(XElement source)
        {
            this.DateTime = source.Value.GetDateTime();
            this.TimeZoneName = source.Attribute("TimeZoneName").GetString();
            // The offset stays a string, and nothing here parses it or checks it against the
            // date-time.
            this.UTCOffset = source.Attribute("UTCOffset").GetString();
        }

        internal static DateTimeZone FromXmlElement(XElement element)
        {
            if (element != null) return new DateTimeZone(element);
            return null;
        }

        internal override List<object> ToXElementContent()
        {
            return new List<object>()
            {
                XmlUtils.NewAttribute<String>("UTCOffset", this.UTCOffset),
                XmlUtils.NewAttribute<String>("TimeZoneName", this.TimeZoneName),
                XmlUtils.NewText<DateTime?>(this.DateTime)
            };
        }
    }
}
