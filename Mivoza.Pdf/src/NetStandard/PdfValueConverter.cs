/*
 * Converts between raw PDF token bytes or strings and .NET numbers, text and dates, using only
 * static methods with no shared mutable state. Text decoding and encoding share the lowCodes and
 * highCodes tables: DecodeTextString indexes them by byte, while EncodeTextString goes through
 * PdfDocCode, which searches the same tables in reverse. ParseDate reads what FormatDate writes,
 * and also accepts shorter strings.
 */
using System;
using System.Globalization;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Conversions between PDF tokens and .NET values: numbers, text strings (PDFDocEncoding or
    /// UTF-16BE with byte order mark), hex strings and dates.
    /// </summary>
    internal static class PdfValueConverter
    {
        /// <summary>
        /// Characters of PDFDocEncoding codes 0x18-0x1F and 0x80-0xA0 (elsewhere the code is the
        /// character). 0x9F is not defined.
        /// </summary>
        private static readonly char[] lowCodes = { '\u02D8', '\u02C7', '\u02C6', '\u02D9', '\u02DD', '\u02DB', '\u02DA', '\u02DC' };
        /// <summary>
        /// Holds 33 entries, indexed by code minus 0x80, so it covers 0x80 through 0xA0.
        /// </summary>
        private static readonly char[] highCodes =
        {
            '\u2022', '\u2020', '\u2021', '\u2026', '\u2014', '\u2013', '\u0192', '\u2044',
            '\u2039', '\u203A', '\u2212', '\u2030', '\u201E', '\u201C', '\u201D', '\u2018',
            '\u2019', '\u201A', '\u2122', '\uFB01', '\uFB02', '\u0141', '\u0152', '\u0160',
            '\u0178', '\u017D', '\u0131', '\u0142', '\u0153', '\u0161', '\u017E', '\uFFFD',
            '\u20AC'
        };

        /// <summary>
        /// Parses a number token (optional sign, digits, optional point); 0 when there are no
        /// digits.
        /// </summary>
        internal static double ParseNumber(byte[] buffer, int offset, int length)
        {
            // Reading stops at no byte: signs, points and digits are handled anywhere in the
            // range, and other bytes are skipped.
            bool negative = false;
            bool fraction = false;
            double value = 0;
            double scale = 1;
            for (int i = offset; i < offset + length; i++)
            {
                byte b = buffer[i];
                if (b == (byte)'-')
                {
                    // Each minus sign flips the sign, so "--5" gives 5.
                    negative = !negative;
                }
                else if (b == (byte)'.')
                {
                    // A second point only sets the flag again, so later digits keep extending the
                    // fraction.
                    fraction = true;
                }
                else if (b >= (byte)'0' && b <= (byte)'9')
                {
                    if (fraction)
                    {
                        // Each fractional digit is weighted by one more power of ten; for "-12.5",
                        // 12 is built first, then 5 times 0.1 gives 12.5, then -12.5.
                        scale /= 10;
                        value += (b - (byte)'0') * scale;
                    }
                    else
                    {
                        value = value * 10 + (b - (byte)'0');
                    }
                }
            }
            return negative ? -value : value;
        }

        /// <summary>
        /// Decodes the bytes of a text string: UTF-16BE or UTF-8 after their byte order mark,
        /// PDFDocEncoding otherwise.
        /// </summary>
        internal static string DecodeTextString(byte[] buffer, int offset, int length)
        {
            if (length >= 2 && buffer[offset] == 0xFE && buffer[offset + 1] == 0xFF)
            {
                // The mask rounds the byte count down to even, so a stray last byte is dropped;
                // for example, length 7 decodes 4 bytes after the mark.
                return Encoding.BigEndianUnicode.GetString(buffer, offset + 2, (length - 2) & ~1);
            }
            if (length >= 3 && buffer[offset] == 0xEF && buffer[offset + 1] == 0xBB && buffer[offset + 2] == 0xBF)
            {
                return Encoding.UTF8.GetString(buffer, offset + 3, length - 3);
            }
            // One character per byte, so the result has exactly length characters.
            char[] text = new char[length];
            for (int i = 0; i < length; i++)
            {
                byte b = buffer[offset + i];
                if (b >= 0x18 && b <= 0x1F)
                {
                    text[i] = lowCodes[b - 0x18];
                }
                else if (b >= 0x80 && b <= 0xA0)
                {
                    text[i] = highCodes[b - 0x80];
                }
                else
                {
                    text[i] = (char)b;
                }
            }
            return new string(text);
        }

        /// <summary>
        /// Encodes text for a text string: PDFDocEncoding when every character has a code there,
        /// UTF-16BE with byte order mark otherwise. Null gives null.
        /// </summary>
        internal static byte[] EncodeTextString(string text)
        {
            if (text == null)
            {
                return null;
            }
            // Filled only while every character so far has a code; an empty string returns an
            // empty array.
            byte[] bytes = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                int code = PdfDocCode(text[i]);
                if (code < 0)
                {
                    // On the first character without a code the partial bytes are discarded and
                    // the whole text is re-encoded, so a string is never mixed.
                    byte[] unicode = Encoding.BigEndianUnicode.GetBytes(text);
                    byte[] result = new byte[unicode.Length + 2];
                    result[0] = 0xFE;
                    result[1] = 0xFF;
                    Buffer.BlockCopy(unicode, 0, result, 2, unicode.Length);
                    return result;
                }
                bytes[i] = (byte)code;
            }
            return bytes;
        }

        private static int PdfDocCode(char c)
        {
            // These ranges map to themselves; 0x18 to 0x1F, 0x7F to 0xA0 and anything above 0xFF
            // fall through to the table searches.
            if (c < 0x18 || (c >= 0x20 && c < 0x7F) || (c > 0xA0 && c <= 0xFF))
            {
                return c;
            }
            int index = Array.IndexOf(lowCodes, c);
            if (index >= 0)
            {
                return 0x18 + index;
            }
            index = Array.IndexOf(highCodes, c);
            // The replacement character fills the undefined 0x9F slot, so it is refused here
            // rather than being written as that code.
            if (index >= 0 && c != '\uFFFD')
            {
                return 0x80 + index;
            }
            // -1 makes EncodeTextString switch to UTF-16BE.
            return -1;
        }

        /// <summary>
        /// Returns the bytes as a hex string, "&lt;0AFF&gt;".
        /// </summary>
        internal static string ToHexString(byte[] data)
        {
            StringBuilder hex = new StringBuilder("<");
            // A null array gives "<>".
            if (data != null)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    hex.Append(data[i].ToString("X2", CultureInfo.InvariantCulture));
                }
            }
            return hex.Append('>').ToString();
        }

        /// <summary>
        /// Formats a date as a PDF date string, "D:YYYYMMDDHHmmSS+HH'mm'".
        /// </summary>
        internal static string FormatDate(DateTime date)
        {
            string text = "D:" + date.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            if (date.Kind == DateTimeKind.Utc)
            {
                // Only Utc kind is written with Z; Local and Unspecified both take the local
                // zone's offset.
                return text + "Z";
            }
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(date);
            string sign = offset < TimeSpan.Zero ? "-" : "+";
            // The sign is taken before Duration makes the offset positive; an offset of minus 5:30
            // is written as -05'30'.
            offset = offset.Duration();
            return text + string.Format(CultureInfo.InvariantCulture, "{0}{1:00}'{2:00}'", sign, offset.Hours, offset.Minutes);
        }

        /// <summary>
        /// Parses a PDF date string (the "D:" prefix and every field after the year are optional);
        /// the result is local time. Text that is not a date gives DateTime.MinValue.
        /// </summary>
        internal static DateTime ParseDate(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return DateTime.MinValue;
            }
            if (text.StartsWith("D:", StringComparison.Ordinal))
            {
                text = text.Substring(2);
            }
            // Defaults are month 1, day 1 and midnight, so fields missing from the text keep these
            // values.
            int[] fields = { 0, 1, 1, 0, 0, 0 };
            int[] widths = { 4, 2, 2, 2, 2, 2 };
            int position = 0;
            // Stops at the first field that is cut short or, because NumberStyles.None allows no
            // sign or spaces, fails to parse; position then marks where the zone may start.
            for (int f = 0; f < fields.Length && position + widths[f] <= text.Length; f++)
            {
                int value;
                if (!int.TryParse(text.Substring(position, widths[f]), NumberStyles.None, CultureInfo.InvariantCulture, out value))
                {
                    break;
                }
                fields[f] = value;
                position += widths[f];
            }
            // Under 4 means even the year did not parse.
            if (position < 4)
            {
                return DateTime.MinValue;
            }
            try
            {
                // An out-of-range month, day or time throws ArgumentException, which is caught
                // below.
                DateTime date = new DateTime(fields[0], fields[1], fields[2], fields[3], fields[4], fields[5]);
                if (position < text.Length && (text[position] == '+' || text[position] == '-' || text[position] == 'Z'))
                {
                    int hours = 0;
                    int minutes = 0;
                    // Apostrophes are removed, so +05'30' becomes 0530; a failed hour or minute
                    // parse leaves 0, and Z with nothing after it gives a zero offset.
                    string zone = text.Substring(position + 1).Replace("'", "");
                    if (zone.Length >= 2)
                    {
                        int.TryParse(zone.Substring(0, 2), NumberStyles.None, CultureInfo.InvariantCulture, out hours);
                    }
                    if (zone.Length >= 4)
                    {
                        int.TryParse(zone.Substring(2, 2), NumberStyles.None, CultureInfo.InvariantCulture, out minutes);
                    }
                    TimeSpan offset = new TimeSpan(hours, minutes, 0);
                    if (text[position] == '-')
                    {
                        offset = -offset;
                    }
                    // Converts to the machine's local time; an offset beyond the range
                    // DateTimeOffset accepts throws ArgumentOutOfRangeException, which the catch
                    // also handles because it derives from ArgumentException.
                    return new DateTimeOffset(date, offset).LocalDateTime;
                }
                // Without a zone the parsed fields are returned unchanged as Unspecified kind,
                // with no conversion.
                return date;
            }
            catch (ArgumentException)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Formats a date for XMP metadata, "YYYY-MM-DDThh:mm:ss+hh:mm".
        /// </summary>
        internal static string FormatXmpDate(DateTime date)
        {
            // The K specifier writes Z for Utc, the local offset for Local, and nothing for
            // Unspecified kind.
            return date.ToString("yyyy-MM-dd'T'HH:mm:ssK", CultureInfo.InvariantCulture);
        }
    }
}
