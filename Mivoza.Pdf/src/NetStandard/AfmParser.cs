/*
 * Reads Adobe Font Metrics text into a Type1FontMetrics object in three passes over one
 * StreamReader. The first pass takes header keys until StartCharMetrics, the second records each
 * character's width and derives the space width, code range and largest width until
 * EndCharMetrics, and the last only skips ahead to EndFontMetrics. A first line without
 * StartFontMetrics, or any missing marker, raises an Exception, as do unparsable numbers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Represents the AFM parser
    /// </summary>
    internal class AfmParser
    {
        public AfmParser()
        {

        }

        internal static Type1FontMetrics Parse(Stream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.UTF8);

            string line = reader.ReadLine();

            if (line == null)
            {
                throw new Exception("The AFM stream is empty.");
            }

            // Only the very first line is checked for this marker, so a leading blank line fails.
            if (!line.StartsWith("StartFontMetrics"))
            {
                throw new Exception("The AFM Stream is not valid because it does not starts with StartFontMetrics tag.");
            }

            Type1FontMetrics ret = new Type1FontMetrics();

            // Ends the header loop; it is checked again afterwards because the loop also exits at
            // the end of the stream.
            bool charMetricsStart = false;

            do
            {
                line = reader.ReadLine();

                if(line == null)
                {
                    break;
                }

                // Split on spaces; lines with fewer than two tokens are ignored, and unknown keys
                // fall to the default case.
                string[] strArr = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                if (strArr.Length > 1)
                {
                    string val = strArr[0];

                    switch (val)
                    {
                        case "FontName":
                            // String values keep only the first token after the key, so a name
                            // containing spaces is cut at its first space.
                            ret.FontName = strArr[1];
                            break;
                        case "FullName":
                            ret.FullName = strArr[1];
                            break;
                        case "FamilyName":
                            ret.FamilyName = strArr[1];
                            break;
                        case "Weight":
                            ret.Weight = strArr[1];
                            break;
                        case "FontBBox":
                            // Expects four numbers after the key; fewer makes the index access
                            // throw.
                            ret.FontBBox = new double[] { 
                                double.Parse(strArr[1], CultureInfo.InvariantCulture),
                                double.Parse(strArr[2], CultureInfo.InvariantCulture),
                                double.Parse(strArr[3], CultureInfo.InvariantCulture),
                                double.Parse(strArr[4], CultureInfo.InvariantCulture) };
                            break;
                        case "EncodingScheme":
                            ret.EncodingScheme = strArr[1];
                            break;
                        case "CharacterSet":
                            ret.CharacterSet = strArr[1];
                            break;
                        case "CapHeight":
                            ret.CapHeight = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        case "XHeight":
                            ret.XHeight = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        case "Ascender":
                            ret.Ascender = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        case "Descender":
                            ret.Descender = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        case "StdHW":
                            ret.StdHW = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        case "StdVW":
                            ret.StdVW = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        case "UnderlinePosition":
                            ret.UnderlinePosition = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        case "UnderlineThickness":
                            ret.UnderlineThickness = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        case "ItalicAngle":
                            ret.ItalicAngle = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;

                        case "IsFixedPitch":
                            // Only the exact lowercase text true sets this; anything else gives
                            // false.
                            ret.IsFixedPitch = (strArr[1] == "true") ? true : false;
                            break;

                        case "StartCharMetrics":
                            // The count given after StartCharMetrics is ignored; this only ends
                            // the header loop.
                            charMetricsStart = true;
                            break;

                        default:

                            break;
                    }

                }
            } while (!charMetricsStart);

            if(!charMetricsStart)
            {
                throw new Exception("The StartCharMetrics section is missing in AFM stream.");
            }

            bool charMetricsEnd = false;
            double spaceWidth = 0;
            double maxWidth = 0;
            // firstChar starts high and lastChar at 0 so the first recorded code replaces both;
            // with no character lines they stay 999 and 0.
            int firstChar = 999;
            int lastChar = 0;

            int charCode = -1;
            while(true)
            {
                line = reader.ReadLine();
                if (line == null)
                {
                    break;
                }

                if (line.StartsWith("EndCharMetrics"))
                {
                    charMetricsEnd = true;
                    break;
                }

                // Each metrics line is a series of key-value pairs separated by semicolons, so
                // both spaces and semicolons split it: C 32 ; WX 250 ; N space gives C, 32, WX,
                // 250, N, space.
                string[] strArr = line.Split(new char[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries );

                for (int i = 0; i < strArr.Length; i++)
                {
                    bool broken = false;
                    string val = strArr[i];
                    switch (val)
                    {
                        case "C":
                            // The token after C is the code; a C with nothing after it makes the
                            // index access throw.
                            charCode = int.Parse(strArr[i + 1]);
                            break;
                        case "WX":
                            ret.CharWidths[charCode] = double.Parse(strArr[i + 1], CultureInfo.InvariantCulture);
                            // Scanning stops at the width, so any keys after WX, such as the glyph
                            // name or bounding box, are not read.
                            broken = true;
                            break;
                    }

                    if(broken)
                    {
                        break;
                    }
                }

                // Lines without a C key leave charCode at -1 and add nothing to the running
                // values.
                if(charCode != -1)
                {

                    // Code 32 supplies the space width, so C 32 ; WX 250 gives 250.
                    if (charCode == (int)' ')
                    {
                        spaceWidth = ret.CharWidths[charCode];
                    }

                    if (charCode < firstChar)
                    {
                        firstChar = charCode;
                    }

                    if (charCode > lastChar)
                    {
                        lastChar = charCode;
                    }

                    if (ret.CharWidths[charCode] > maxWidth)
                    {
                        maxWidth = ret.CharWidths[charCode];
                    }
                }

                // Reset per line so that a later line without C does not reuse this code.
                charCode = -1;

            }

            ret.SpaceWidth = spaceWidth;
            ret.FirstChar = firstChar;
            ret.LastChar = lastChar;
            ret.AvgCharWidth = maxWidth;

            // The totals above are stored before this check, but a missing marker still throws, so
            // the caller gets no result.
            if (!charMetricsEnd)
            {
                throw new Exception("The EndCharMetrics section is missing in AFM stream.");
            }

            bool endStream = false;
            // Everything between EndCharMetrics and EndFontMetrics, such as kerning data, is read
            // and discarded.
            while(true)
            {
                line = reader.ReadLine();

                if (line == null)
                {
                    break;
                }

                if (line.StartsWith("EndFontMetrics"))
                {
                    endStream = true;
                    break;
                }

            }

            if (!endStream)
            {
                throw new Exception("The EndFontMetrics section is missing in AFM stream.");
            }

            return ret;
        }
    }
}
