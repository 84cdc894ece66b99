using System;
using System.Globalization;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Writes PDF tokens (keywords, numbers, colour operators, the file header) to a stream.
    /// Text is written one byte per character.
    /// </summary>
    internal static class PdfTokenWriter
    {
        private static readonly string[] strokeColorOperators = { null, "G\n", null, "RG\n", "K\n" };
        private static readonly string[] fillColorOperators = { null, "g\n", null, "rg\n", "k\n" };

        /// <summary>
        /// Writes text as single bytes, each the byte the token reader (SingleByteEncoding.Shared)
        /// reads as that character (characters without one become '?').
        /// </summary>
        internal static void WriteText(Stream stream, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            byte[] bytes = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                int code = SingleByteEncoding.Shared.GetCode(text[i]);
                bytes[i] = code >= 0 ? (byte)code : (byte)'?';
            }
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes numbers, each followed by a space: whole numbers without decimals, others with up
        /// to six decimals, never in exponent form.
        /// </summary>
        internal static void WriteNumbers(Stream stream, params double[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                WriteText(stream, FormatNumber(values[i]));
                stream.WriteByte((byte)' ');
            }
        }

        /// <summary>
        /// Writes integers, each followed by a space.
        /// </summary>
        internal static void WriteIntegers(Stream stream, params long[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                WriteText(stream, values[i].ToString(CultureInfo.InvariantCulture));
                stream.WriteByte((byte)' ');
            }
        }

        /// <summary>
        /// Writes count colour components followed by the colour operator for that many components
        /// (G/RG/K when stroke is set, g/rg/k otherwise).
        /// </summary>
        internal static void WriteColor(Stream stream, double[] components, int offset, int count, bool stroke)
        {
            if (count != 1 && count != 3 && count != 4)
            {
                return;
            }
            for (int i = offset; i < offset + count; i++)
            {
                WriteNumbers(stream, components[i]);
            }
            WriteText(stream, stroke ? strokeColorOperators[count] : fillColorOperators[count]);
        }

        /// <summary>
        /// Writes the file header for a version such as "1.4", with the binary comment line that
        /// marks the file as containing binary data.
        /// </summary>
        internal static void WriteHeader(Stream stream, string version)
        {
            WriteText(stream, "%PDF-" + version + "\r\n%\u00e2\u00e3\u00cf\u00d3\r\n");
        }

        /// <summary>
        /// Formats a number the way content streams and objects expect it.
        /// </summary>
        internal static string FormatNumber(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return "0";
            }
            if (value == Math.Floor(value) && Math.Abs(value) < 1e15)
            {
                return ((long)value).ToString(CultureInfo.InvariantCulture);
            }
            string text = value.ToString("0.######", CultureInfo.InvariantCulture);
            return text == "-0" ? "0" : text;
        }
    }
}
