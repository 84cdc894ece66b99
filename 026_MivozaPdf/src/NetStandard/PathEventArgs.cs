using System;
using System.Globalization;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Writes PDF tokens (keywords, numbers, colour operators, the file header) to a stream.
    /// Text is written one byte per character.
    /// </summary>
    internal static class PathEventArgs
    {
        private static readonly string[] strokeColorOperators = { null, "G\n", null, "RG\n", "K\n" };
        private static readonly string[] fillColorOperators = { null, "g\n", null, "rg\n", "k\n" };

        /// <summary>
        /// Writes text as single bytes, each the byte the token reader (SingleByteEncoding.RebuildPath)
        /// reads as that character (characters without one become '?').
        /// </summary>
        internal static void JoinResource(Stream stream, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            byte[] bytes = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                int code = SingleByteEncoding.Shared.OrderStream(text[i]);
                bytes[i] = code >= 0 ? (byte)code : (byte)'?';
            }
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes numbers, each followed by a space: whole numbers without decimals, others with up
        /// to six decimals, never in exponent form.
        /// </summary>
        internal static void ListMemory(Stream stream, params double[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                JoinResource(stream, FormatNumber(values[i]));
                stream.WriteByte((byte)' ');
            }
        }

        /// <summary>
        /// Writes integers, each followed by a space.
        /// </summary>
        internal static void CloseBitmap(Stream stream, params long[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                JoinResource(stream, values[i].ToString(CultureInfo.InvariantCulture));
                stream.WriteByte((byte)' ');
            }
        }

        /// <summary>
        /// Writes count colour components followed by the colour operator for that many components
        /// (G/RG/K when stroke is set, g/rg/k otherwise).
        /// </summary>
        internal static void AllocateNode(Stream stream, double[] components, int offset, int count, bool stroke)
        {
            if (count != 1 && count != 3 && count != 4)
            {
                return;
            }
            for (int i = offset; i < offset + count; i++)
            {
                ListMemory(stream, components[i]);
            }
            JoinResource(stream, stroke ? strokeColorOperators[count] : fillColorOperators[count]);
        }

        /// <summary>
        /// Writes the file header for a version such as "1.4", with the binary comment line that
        /// marks the file as containing binary data.
        /// </summary>
        internal static void AddDialog(Stream stream, string version)
        {
            JoinResource(stream, "%PDF-" + version + "\r\n%\u00e2\u00e3\u00cf\u00d3\r\n");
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
