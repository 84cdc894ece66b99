/*
 * Holds six independent on/off switches for TrueType font features and turns them into a set of
 * font table identifiers. All six start false through the default field values, so a fresh
 * instance asks for no tables. Color glyphs map to five color-related tables, and any of the other
 * five switches maps to the single glyph-substitution table. BatchBuildClient is the only member
 * that acts on the switches, so a new switch has no effect until it is handled there.
 */
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Establishes a collection of features for specific TrueType font.
    /// </summary>
    public class PdfTrueTypeFontFeatures
    {
        #region Fields

        /// <summary>
        /// Plain backing fields for the public properties; no property validates or couples them,
        /// so any combination of values is allowed.
        /// </summary>
        private bool enableColorGlyphs;
        private bool enableVerticalGlyphs;
        private bool enableSmallCapsForUppercase;
        private bool enableSmallCapsForLowercase;
        private bool enableOldStyleFigures;
        private bool enableStandardLigatures;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfTrueTypeFontFeatures class.
        /// </summary>
        public PdfTrueTypeFontFeatures()
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether to enable color glyphs for font.
        /// </summary>
        /// <value>
        /// true if color glyphs is enabled; otherwise, false.
        /// </value>
        public bool EnableColorGlyphs
        {
            get { return this.enableColorGlyphs; }
            set { this.enableColorGlyphs = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable vertical glyphs for font.
        /// </summary>
        /// <value>
        /// true if vertical glyphs is enabled; otherwise, false.
        /// </value>
        public bool EnableVerticalGlyphs
        {
            get { return this.enableVerticalGlyphs; }
            set { this.enableVerticalGlyphs = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable small caps for uppercase for font.
        /// </summary>
        /// <value>
        /// true if small caps for uppercase is enabled; otherwise, false.
        /// </value>
        public bool EnableSmallCapsForUppercase
        {
            get { return this.enableSmallCapsForUppercase; }
            set { this.enableSmallCapsForUppercase = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable small caps for lowercase for font.
        /// </summary>
        /// <value>
        /// true if small caps for lowercase is enabled; otherwise, false.
        /// </value>
        public bool EnableSmallCapsForLowercase
        {
            get { return this.enableSmallCapsForLowercase; }
            set { this.enableSmallCapsForLowercase = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable oldstyle figures for font.
        /// </summary>
        /// <value>
        /// true if oldstyle figures is enabled; otherwise, false.
        /// </value>
        public bool EnableOldStyleFigures
        {
            get { return this.enableOldStyleFigures; }
            set { this.enableOldStyleFigures = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable standard ligatures for font.
        /// </summary>
        /// <value>
        /// true if standard ligatures is enabled; otherwise, false.
        /// </value>
        public bool EnableStandardLigatures
        {
            get { return this.enableStandardLigatures; }
            set { this.enableStandardLigatures = value; }
        }

        #endregion

        #region Internal Members

        /// <summary>
        /// Collects the identifiers in a HashSet, so each one appears at most once however many
        /// switches ask for it, then copies the set into a new array. With every switch off it
        /// returns an empty array, not null. Possible lengths are 0, 1, 5 or 6; for example, color
        /// glyphs plus ligatures give 5 + 1 = 6. The element order follows the set's enumeration,
        /// so callers must not depend on position.
        /// </summary>
        internal int[] BatchBuildClient()
        {
            HashSet<int> hashSet = new HashSet<int>();

            if (this.enableColorGlyphs)
            {
                // All five color-related identifiers are added together; there is no way to ask
                // for only some of them.
                bool added = hashSet.Add(1129333068); //CPAL
                added = hashSet.Add(1129270354); //COLR
                added = hashSet.Add(1128418371); //CBLC
                added = hashSet.Add(1128416340); //CBDT
                added = hashSet.Add(1398163232); //SVG 
            }

            // Five switches share one identifier through an OR, so any subset of them yields the
            // same single entry. For example, only EnableOldStyleFigures and
            // EnableStandardLigatures set gives a one-element array.
            if (this.enableVerticalGlyphs || this.enableSmallCapsForLowercase
                || this.enableSmallCapsForUppercase || this.enableOldStyleFigures || this.enableStandardLigatures)
            {
                hashSet.Add(1196643650); //GSUB
            }

            // The array is sized from Count after all adds, so its length is exactly the number of
            // distinct identifiers.
            int[] ret = new int[hashSet.Count];

            hashSet.CopyTo(ret, 0);

            return ret;
        }

        #endregion
    }
}
