/*
 * Holds the metrics of a Type 1 font (names, bounding box, heights, stems, underline, italic angle
 * and per-code widths) in plain properties. The constructor fills generic defaults, so a font
 * whose metrics give only some values still yields usable numbers. Flags derives PDF
 * font-descriptor flag bits from the stored name, weight, encoding scheme, pitch and angle, so it
 * must be read after those are set.
 */
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Represents the AFM source class
    /// </summary>
    internal class Type1FontMetrics
    {
        #region Fields

        //FontDescription
        private string fontName;
        private string fullName;
        private string familyName;
        private string weight;
        /// <summary>
        /// "FontSpecific" makes Flags report the font as symbolic until a standard encoding scheme
        /// is set.
        /// </summary>
        private string encodingScheme = "FontSpecific";
        private string characterSet;

        private double stdHW;
        private double stdVW;

        /// <summary>
        /// Four numbers: lower-left x and y, then upper-right x and y. The default is -50 -200 1000
        /// 900.
        /// </summary>
        private double[] fontBBox;
        private double capHeight;
        private double xHeight;
        private double ascender;
        private double descender;

        private double underlinePosition;
        private double underlineThickness;

        private double italicAngle;
        private bool isFixedPitch;

        //Character widths
        private double spaceWidth;
        private double avgCharWidth;

        /// <summary>
        /// Maps a character code to its width. It is filled through CharWidths, which has no
        /// setter, so callers add to this same dictionary.
        /// </summary>
        private Dictionary<int, double> charTable;

        private int firstChar;
        /// <summary>
        /// Stays 0 until set; nothing here derives FirstChar or LastChar from CharWidths.
        /// </summary>
        private int lastChar = 0;

        #endregion

        /// <summary>
        /// All defaults are in glyph-space units. Ascender 800 and descender -200 give a 1000-unit
        /// vertical extent.
        /// </summary>
        internal Type1FontMetrics()
        {
            fontName = "";
            fullName = "";
            familyName = "";
            weight = "";
            italicAngle = 0;
            isFixedPitch = false;
            characterSet = "";
            fontBBox = new double[] { -50, -200, 1000, 900 };
            underlinePosition = -100;
            underlineThickness = 50;
            encodingScheme = "FontSpecific";
            capHeight = 700;
            xHeight = 480;
            ascender = 800;
            descender = -200;
            stdHW = 0;
            stdVW = 80;

            charTable = new Dictionary<int, double>();
        }

        #region Internal Properties

        internal string FontName
        {
            get { return this.fontName; }
            set { this.fontName = value; }
        }

        internal string FullName
        {
            get { return this.fullName; }
            set { this.fullName = value; }
        }

        internal string FamilyName
        {
            get { return this.familyName; }
            set { this.familyName = value; }
        }

        internal string Weight
        {
            get { return this.weight; }
            set { this.weight = value; }
        }

        internal double ItalicAngle
        {
            get { return this.italicAngle; }
            set { this.italicAngle = value; }
        }

        internal bool IsFixedPitch
        {
            get { return this.isFixedPitch; }
            set { this.isFixedPitch = value; }
        }

        internal string CharacterSet
        {
            get { return this.characterSet; }
            set { this.characterSet = value; }
        }

        internal double[] FontBBox
        {
            get { return this.fontBBox; }
            set { this.fontBBox = value; }
        }

        internal double UnderlinePosition
        {
            get { return this.underlinePosition; }
            set { this.underlinePosition = value; }
        }

        internal double UnderlineThickness
        {
            get { return this.underlineThickness; }
            set { this.underlineThickness = value; }
        }

        internal string EncodingScheme
        {
            get { return this.encodingScheme; }
            set { this.encodingScheme = value; }
        }

        internal double CapHeight
        {
            get { return this.capHeight; }
            set { this.capHeight = value; }
        }

        internal double XHeight
        {
            get { return this.xHeight; }
            set { this.xHeight = value; }
        }

        internal double Ascender
        {
            get { return this.ascender; }
            set { this.ascender = value; }
        }

        internal double Descender
        {
            get { return this.descender; }
            set { this.descender = value; }
        }

        internal double StdHW
        {
            get { return this.stdHW; }
            set { this.stdHW = value; }
        }

        internal double StdVW
        {
            get { return this.stdVW; }
            set { this.stdVW = value; }
        }

        internal Dictionary<int, double> CharWidths
        {
            get { return this.charTable; }
        }

        /// <summary>
        /// Each check ORs one bit, so the bits combine. For example, a fixed-pitch font with
        /// StandardEncoding and ItalicAngle -12 gives 0x1 | 0x20 | 0x40 = 0x61.
        /// </summary>
        internal int Flags
        {
            get
            {
                int flags = 0;

                if (this.IsFixedPitch)
                {
                    flags |= 0x0001; //Fixed Pitch
                }

                // Symbolic and non-symbolic are exclusive here. Any scheme other than the two
                // standard names, including the default, counts as symbolic.
                if (this.EncodingScheme == "AdobeStandardEncoding" || this.EncodingScheme == "StandardEncoding")
                {
                    flags |= 0x0020; //Non Symbolic
                }
                else
                {
                    flags |= 0x0004; //Symbolic
                }

                // Only a negative angle counts as italic, so a positive slant sets no bit.
                if (this.ItalicAngle < 0)
                {
                    flags |= 0x0040; //Italic
                }

                // FontName must not be null here. "Caps" anywhere in the name, or "SC" at its end,
                // marks small capitals.
                if (this.FontName.IndexOf("Caps") >= 0 || this.FontName.EndsWith("SC"))
                {
                    flags |= 0x00020000; //SmallCap
                }

                // Exact, case-sensitive match, so "Semibold" or "bold" does not set ForceBold.
                if (this.Weight == "Bold")
                {
                    flags |= 0x00040000; //ForceBold
                }

                return flags;
            }
        }

        internal double SpaceWidth
        {
            get { return this.spaceWidth; }
            set { this.spaceWidth = value; }
        }

        internal double AvgCharWidth
        {
            get { return this.avgCharWidth; }
            set { this.avgCharWidth = value; }
        }

        internal int FirstChar
        {
            get { return this.firstChar; }
            set { this.firstChar = value; }
        }

        internal int LastChar
        {
            get { return this.lastChar; }
            set { this.lastChar = value; }
        }


        #endregion
    }
}
