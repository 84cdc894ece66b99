/*
 * Models a PDF free text annotation by keeping its border, interior colour, text colour and font
 * in the annotation dictionary (the BS, C, DA and DR entries) and rebuilding the normal appearance
 * stream when most of them change. The DA string is state shared by several members: Font and
 * TextColor are each rewritten into it while keeping the other's current value, TextColor is
 * parsed back out of it on every read, and LoadAppearance recovers the font from it when loading.
 * BuildAppearance sizes a form to the page rectangle and writes, in order, optional opacity,
 * border, clip, interior fill and then the wrapped text lines inside a BT/ET block. Nothing is
 * drawn while the page rectangle is empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents free text annotations.
    /// </summary>
    public class PdfFreeTextAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Optional replacement font. When it is set, BuildAppearance draws the text with it
        /// instead of Font and skips the Unicode check. The setter does not rebuild, so a change
        /// only shows at the next BuildAppearance.
        /// </summary>
        protected PdfFont appearanceFont = null;
        private PdfFont textFont;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFreeTextAnnotation"/> class.
        /// </summary>
        public PdfFreeTextAnnotation()
        {
            // Each setter below calls BuildAppearance, which returns at once while PageRectangle
            // is empty.
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.FreeText;
            // Seeds DA before Font is set, so the Font setter reads black text from "0 0 0 rg" and
            // keeps it in the DA it writes.
            AnnotationDictionary[PdfNames.DA] = new PdfCosString("/Courier 12 Tf 0 0 0 rg");
            BorderColor = new PdfRgbColor(0, 0, 0);
            // At this point BS exists without /W, so the getter already reports 1 and the setter
            // writes nothing.
            BorderWidth = 1;
            // Set last so that the DA it writes combines this font with the black colour parsed
            // from the seeded string.
            Font = new PdfStandardFont(PdfStandardFontFace.Courier, 12);
            annotationType = PdfAnnotationType.FreeText;
        }

        /// <summary>
        /// Loading from an existing dictionary reads the font from the DA string through
        /// LoadAppearance and does not rebuild the appearance.
        /// </summary>
        internal PdfFreeTextAnnotation(PdfCosDictionary dictionary) : base(dictionary)
        {
            // If DA has no Tf or its font is not found in the resources, textFont stays null. Font
            // then returns null, and BuildAppearance stops after the border and fill.
            annotationType = PdfAnnotationType.FreeText;
            LoadAppearance();
        }

        /// <summary>
        /// Gets or sets text that is displayed in the pop-up window when the annotation is opened.
        /// </summary>
        /// <returns>Text that is displayed in the pop-up window when the
        /// annotation is opened.</returns>
        public override string Contents
        {
            get
            {
                return base.Contents;
            }
            set
            {
                // Assigning the current text again skips both the dictionary write and the
                // rebuild.
                if (value != Contents)
                {
                    if (value != null)
                    {
                        AnnotationDictionary[PdfNames.Contents] = new PdfCosString(value);
                    }
                    else
                    {
                        // Null clears the entry. BuildAppearance then draws an empty string.
                        AnnotationDictionary[PdfNames.Contents] = null;
                    }

                    BuildAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets font that is used for text in annotation.
        /// </summary>
        /// <returns>Font that is used for text in annotation.</returns>
        /// <remarks>
        /// If the annotation does not have the appearance stream or requires update
        /// then the font is used for the default appearance stream generation.
        /// Otherwise the font is used as replacement font for the existing appearance
        /// stream in order to allow text editing.
        /// </remarks>
        public PdfFont AppearanceFont
        {
            get
            {
                return appearanceFont;
            }
            set
            {
                // Only stores the font; no appearance is rebuilt here.
                appearanceFont = value;
            }
        }

        /// <summary>
        /// Gets or sets color that is used to fill the interior.
        /// </summary>
        /// <returns>Color that is used to fill the interior.</returns>
        public PdfColor InteriorColor
        {
            get
            {
                PdfColor result = null;
                // One component gives gray, three give RGB and four give CMYK. Any other length,
                // or a missing C array, returns null.
                PdfCosArray colors = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (colors != null)
                {
                    var components = colors.GetDoubleArray();
                    switch (components.Length)
                    {
                        case 1:
                            {
                                result = new PdfGrayColor(components[0]);
                                break;
                            }
                        case 3:
                            {
                                // Scales 0..1 components to bytes with rounding. For example, 0.5
                                // becomes 255*0.5+0.5 = 128.
                                result = new PdfRgbColor((byte)((255 * components[0]) + 0.5d), (byte)((255 * components[1]) + 0.5d), (byte)((255 * components[2]) + 0.5d));
                                break;
                            }
                        case 4:
                            {
                                result = new PdfCmykColor(components[0], components[1], components[2], components[3]);
                                break;
                            }
                    }
                }
                return result;
            }
            set
            {
                if (value != null)
                {
                    // Only Gray, RGB and CMYK colours are accepted, because the reader above can
                    // only map those component counts back.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                    }
                    var components = value.Components;
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(components);
                }
                else
                {
                    AnnotationDictionary[PdfNames.C] = null;
                }
                // Rebuilds even when the colour is unchanged or null.
                BuildAppearance();
            }
        }

        /// <summary>
        /// Gets or sets color that is used to draw the border.
        /// </summary>
        /// <returns>Color that is used to draw the border.</returns>
        public PdfColor BorderColor
        {
            get
            {
                PdfColor result = null;
                // The border colour lives in the BC entry of the BS border-style dictionary, not
                // in the annotation's own C entry, which InteriorColor uses.
                PdfCosDictionary border = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (border != null)
                {
                    PdfCosArray colors = border[PdfNames.BC] as PdfCosArray;
                    if (colors != null)
                    {
                        var components = colors.GetDoubleArray();
                        switch (components.Length)
                        {
                            case 1:
                                {
                                    result = new PdfGrayColor(components[0]);
                                    break;
                                }
                            case 3:
                                {
                                    result = new PdfRgbColor((byte)((255 * components[0]) + 0.5d), (byte)((255 * components[1]) + 0.5d), (byte)((255 * components[2]) + 0.5d));
                                    break;
                                }
                            case 4:
                                {
                                    result = new PdfCmykColor(components[0], components[1], components[2], components[3]);
                                    break;
                                }
                        }
                    }
                }

                return result;
            }
            set
            {
                PdfCosDictionary border = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                // Creates the BS dictionary on demand, so setting null still leaves a BS
                // dictionary, just without BC.
                if (border == null)
                {
                    border = new PdfCosDictionary();
                    AnnotationDictionary[PdfNames.BS] = border;
                    border[PdfNames.S] = PdfNames.S;
                }
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
                    }
                    var components = value.Components;
                    border[PdfNames.BC] = new PdfCosArray(components);
                }
                else
                {
                    // With no BC, DrawBorder strokes nothing and returns zero insets.
                    border[PdfNames.BC] = null;
                }
                BuildAppearance();
            }
        }

        /// <summary>
        /// Gets or sets width of a border.
        /// </summary>
        /// <returns>Width of a border.</returns>
        public double BorderWidth
        {
            get
            {
                // Defaults to 1 when there is no BS dictionary or it has no /W entry.
                double result = 1;
                PdfCosDictionary border = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (border != null)
                {
                    result = border.GetNumber("/W", 1.0d);
                }
                return result;
            }
            set
            {
                // Zero is allowed and turns the border off in DrawBorder. Only negative widths
                // throw.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }
                else if (value != BorderWidth)
                {
                    PdfCosDictionary border = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    if (border == null)
                    {
                        border = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = border;
                        border[PdfNames.S] = PdfNames.S;
                    }
                    border[PdfNames.W] = new PdfCosNumber(value);
                    BuildAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets font that is used for text.
        /// </summary>
        /// <returns>Font that is used for text.</returns>
        public PdfFont Font
        {
            get
            {
                return textFont;
            }
            set
            {
                textFont = value;
                // Passes the current TextColor so the colour part of DA survives. A null font
                // leaves DA with only the colour part and leaves DR unchanged.
                UpdateDefaultAppearance(textFont, TextColor);
                BuildAppearance();
            }
        }

        /// <summary>
        /// Gets or sets color that is used for text.
        /// </summary>
        /// <returns>Color that is used for text.</returns>
        public PdfColor TextColor
        {
            get
            {
                PdfColor result = null;
                // Parsed from DA on every read, so the result always reflects the last DA written
                // by Font, TextColor or BuildAppearance.
                string content = FormFieldHelper.GetDefaultAppearance(AnnotationDictionary);
                if (content != "")
                {
                    var parts = content.Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    // Scans tokens from the end, so the last colour operator in DA wins. For
                    // example, "/Helv 12 Tf 0 0 1 rg" gives RGB(0,0,255).
                    for (int i = parts.Length - 1; i >= 0; --i)
                    {
                        string part = parts[i];
                        if (part == "g")
                        {
                            double c;
                            // A token that does not parse leaves the operand at 0 rather than
                            // failing.
                            double.TryParse(parts[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out c);
                            result = new PdfGrayColor(c);
                            break;
                        }
                        else if (part == "rg")
                        {
                            double r;
                            double.TryParse(parts[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture, out r);
                            double g;
                            double.TryParse(parts[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out g);
                            double b;
                            double.TryParse(parts[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out b);
                            result = new PdfRgbColor((byte)((r * 255) + 0.5d), (byte)((g * 255) + 0.5d), (byte)((b * 255) + 0.5d));
                            break;
                        }
                        else if (part == "k")
                        {
                            double c;
                            double.TryParse(parts[i - 4], NumberStyles.Float, CultureInfo.InvariantCulture, out c);
                            double y;
                            double.TryParse(parts[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                            double m;
                            double.TryParse(parts[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out m);
                            double k;
                            double.TryParse(parts[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out k);
                            // Passes the four operands in stream order.
                            result = new PdfCmykColor(c, y, m, k);
                            break;
                        }
                        else if (part == "sc")
                        {
                            List<double> colors = new List<double>();
                            // Collects the consecutive numeric tokens just before "sc", stopping
                            // at the first non-number such as an operator or name.
                            for (int j = i - 1; j >= 0; --j)
                            {
                                double c = 0.0d;
                                if (!double.TryParse(parts[j], NumberStyles.Float, CultureInfo.InvariantCulture, out c))
                                {
                                    break;
                                }
                                colors.Insert(0, c);
                            }
                            switch (colors.Count)
                            {
                                case 1:
                                    {
                                        result = new PdfGrayColor(colors[0]);
                                        break;
                                    }
                                case 3:
                                    {
                                        result = new PdfRgbColor((byte)((colors[0] * 255) + 0.5d), (byte)((colors[1] * 255) + 0.5d), (byte)((colors[2] * 255) + 0.5d));
                                        break;
                                    }
                                case 4:
                                    {
                                        result = new PdfCmykColor(colors[0], colors[1], colors[2], colors[3]);
                                        break;
                                    }
                            }
                        }
                        // An "sc" with a count other than 1, 3 or 4 leaves result null, and the
                        // scan goes on to earlier tokens.
                        if (result != null)
                        {
                            break;
                        }
                    }
                }
                return result;
            }
            set
            {
                // Null is accepted. DA then holds only the font part, and TextColor reads back as
                // null.
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("TextColor", "TextColor must be Gray, RGB or CMYK.");
                    }
                }
                // Uses the current textFont so that the font part of DA is kept.
                UpdateDefaultAppearance(textFont,
                    value);
                BuildAppearance();
            }
        }

        internal override PdfStandardRectangle PageRectangle
        {
            get
            {
                return base.PageRectangle;
            }
            set
            {
                base.PageRectangle = value;
                // The appearance form takes its size from the rectangle, so it is rebuilt on every
                // change.
                BuildAppearance();
            }
        }

        internal override void LoadAppearance()
        {
            // The base load runs first; the font is read from DA afterwards.
            base.LoadAppearance();

            string fontName = "";
            double fontSize = 0.0;

            string content = FormFieldHelper.GetDefaultAppearance(AnnotationDictionary);
            if (content != "")
            {
                // Splits on spaces and slashes, so "/Helv 12 Tf" gives ["Helv","12","Tf"], the
                // name "/Helv" and the size 12. Newlines are not separators here.
                var parts = content.Split(new[] { ' ', '/' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = parts.Length - 1; i >= 0; --i)
                {
                    // The loop has no break and runs backwards, so each earlier Tf overwrites the
                    // later one, and the first Tf in the string is the one kept.
                    if (parts[i] == "Tf")
                    {
                        if ((i - 2) >= 0)
                        {
                            fontName = "/" + parts[i - 2];
                        }
                        // If the size does not parse, fontSize becomes 0.
                        double.TryParse(parts[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out fontSize);
                    }
                }
            }
            if (fontName != "")
            {
                // The name is resolved against the annotation's resources. If it is not found,
                // textFont keeps its previous value.
                PdfCosDictionary resource = FormFieldHelper.FindFont(AnnotationDictionary, fontName);
                if (resource != null)
                {
                    textFont = PdfFont.CreateFromFontDictionary(resource);
                    if (textFont != null)
                    {
                        textFont.Size = fontSize;
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites DA from the font and colour. A non-null font also replaces DR /Font with a
        /// dictionary that holds only that font.
        /// </summary>
        private void UpdateDefaultAppearance(PdfFont font, PdfColor color)
        {
            string appearanceState = BuildDefaultAppearance(font, color);
            AnnotationDictionary[PdfNames.DA] = new PdfCosString(appearanceState);

            if (font != null)
            {
                PdfCosDictionary defaultResources = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
                if (defaultResources == null)
                {
                    defaultResources = new PdfCosDictionary();
                    AnnotationDictionary[PdfNames.DR] = defaultResources;
                }
                // A fresh dictionary, so any fonts listed there before are dropped.
                PdfCosDictionary fonts = new PdfCosDictionary();
                fonts[font.BaseFontNameWithoutSubsetTag] =
                    font.FontDictionary;

                defaultResources[PdfNames.Font] = fonts;
            }
        }

        /// <summary>
        /// Builds operator text such as "name 12 Tf 0.5 g ". Each part ends with a space, and a
        /// null font or colour omits its part.
        /// </summary>
        private string BuildDefaultAppearance(PdfFont font, PdfColor color)
        {
            string fontPart = "";
            if (font != null)
            {
                // "0.######" prints at most six decimals without trailing zeros, so 12.0 prints as
                // "12" and 10.5 as "10.5".
                fontPart = string.Format(CultureInfo.InvariantCulture, "{0} {1:0.######} Tf ", font.BaseFontNameWithoutSubsetTag,
                    font.Size);
            }
            string colorPart = "";
            if (color != null)
            {
                double[] components = color.Components;
                // Components are mapped by count, matching the g/rg/k operators that TextColor
                // parses back. Any other count adds no colour part.
                switch (components.Length)
                {
                    case 1:
                        {
                            colorPart =
                                string.Format(CultureInfo.InvariantCulture, "{0:0.######} g ", components[0]);
                            break;
                        }
                    case 3:
                        {
                            colorPart =
                                string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} rg ",
                                    components[0],
                                    components[1], components[2]);
                            break;
                        }
                    case 4:
                        {
                            colorPart =
                                string.Format(CultureInfo.InvariantCulture,
                                    "{0:0.######} {1:0.######} {2:0.######} {3:0.######} k ", components[0], components[1],
                                    components[2], components[3]);
                            break;
                        }
                }
            }
            return fontPart + colorPart;
        }

        internal override void BuildAppearance()
        {
            // Returns before touching the appearance, so setters called before a rectangle is set
            // (as in the constructor) write only dictionary entries.
            if (PageRectangle.IsEmpty)
            {
                return;
            }
            PdfStandardRectangle rectangle = PageRectangle;
            int rotation = Rotation;
            double width = rectangle.Width;
            double height = rectangle.Height;
            // For quarter turns, the form's box is swapped. For example, a 200x50 rectangle at
            // rotation 90 gives a 50x200 form, and the rotation matrix below orients it.
            switch (rotation)
            {
                case 90:
                case 270:
                case -90:
                case -270:
                {
                        double tmp = width;
                        width = height;
                        height = tmp;
                }
                    break;
            }
            // Each rebuild starts from a new appearance and discards the previous drawing.
            NormalAppearance = new PdfAnnotationAppearance(width, height);
            NormalAppearance.Graphics.Reset();

            PdfCosArray matrix = GetRotationMatrix();
            appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
            PdfCosDictionary resources = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                appearance.ContentStreamContainer[PdfNames.Resources] = resources;
            }
            // The ProcSet is rewritten in full on each build.
            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);
            procSet.Add(PdfNames.Text);
            procSet.Add(PdfNames.ImageC);
            procSet.Add(PdfNames.ImageB);
            procSet.Add(PdfNames.ImageI);
            resources[PdfNames.ProcSet] = procSet;


            // Only opacities in [0, 1) add the /Opacity graphics state and its gs operator. It is
            // written before any drawing, so it applies to the border, fill and text.
            if (Opacity < 1.0d && Opacity >= 0.0d)
            {
                PdfCosDictionaryContainer gstate = new PdfCosDictionaryContainer();
                gstate[PdfNames.Type] = PdfNames.ExtGState;
                gstate[PdfNames.CA] = new PdfCosNumber(Opacity);
                gstate[PdfNames.ca] = new PdfCosNumber(Opacity);
                PdfCosDictionary extGState = new PdfCosDictionary();
                extGState["/Opacity"] = gstate;
                resources[PdfNames.ExtGState] = extGState;

                PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "/Opacity gs\r\n");

            }

            // The border width comes back as insets for left, top, right and bottom. They are zero
            // when there is no border colour or the width is 0, and they shrink the rectangle
            // given to Rectangle.
            var offsets = DrawBorder(appearance, false);
            // Example: with a 100x40 form and border width 1, the clip rectangle is at (1,1) with
            // size 98x38.
            ContentOperatorWriter.Rectangle(appearance.Graphics.CosContentStream.InternalStream, offsets[0], offsets[1],
                width - offsets[0] - offsets[2], height - offsets[1] - offsets[3], 0d);
            ContentOperatorWriter.Clip(appearance.Graphics.CosContentStream.InternalStream);
            // The fill runs after the clip, so the full-size path in FillInterior paints only
            // inside the inset rectangle and leaves the border visible.
            PdfColor interiorColor = InteriorColor;
            if (interiorColor != null)
            {
                FillInterior(appearance, interiorColor);
            }

            // Without a font the appearance holds only the opacity, border and fill.
            if (Font == null)
            {
                return;
            }
            // DR /Font is replaced with a dictionary holding only Font.
            PdfCosDictionary defaultResources = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
            if (defaultResources == null)
            {
                defaultResources = new PdfCosDictionary();
                AnnotationDictionary[PdfNames.DR] = defaultResources;
            }
            PdfCosDictionary fonts = new PdfCosDictionary();
            defaultResources[PdfNames.Font] = fonts;
            fonts[Font.BaseFontNameWithoutSubsetTag] =
                Font.FontDictionary;
            // TextColor is evaluated from the old DA before DA is overwritten here, so the colour
            // carries over.
            string appearanceState = BuildDefaultAppearance(Font, TextColor);
            AnnotationDictionary[PdfNames.DA] = new PdfCosString(appearanceState);

            string displayText = Contents ?? "";
            PdfFont usedFont = appearanceFont;

            if (usedFont == null)
            {
                usedFont = Font;
                // Only TrueType fonts are checked for characters their encoding cannot represent.
                PdfTrueTypeFont standardFont = usedFont as PdfTrueTypeFont;
                if (standardFont != null)
                {
                    // Test if it is ansi string.
                    bool isUnicode = false;
                    for (int j = 0; j < displayText.Length; ++j)
                    {
                        // Any character above 0xFF, such as U+03A9, forces the Unicode font.
                        // Characters up to 0xFF are decided by the encoding check below.
                        if (displayText[j] > 0xff)
                        {
                            isUnicode = true;
                            break;
                        }
                    }
                    // Test if font contains characters from string.
                    if (isUnicode || !standardFont.Encoding.CanEncode(displayText))
                    {
                        usedFont = standardFont.CreateUnicodeFont();
                    }
                }
            }

            // Registers the text's characters with the font before its dictionary is placed in the
            // form resources.
            usedFont.AddToSubset(displayText);

            PdfCosDictionary fonts2 = resources[PdfNames.Font] as PdfCosDictionary;
            if (fonts2 == null)
            {
                fonts2 = new PdfCosDictionary();
                resources[PdfNames.Font] = fonts2;
            }
            fonts2[usedFont.BaseFontNameWithoutSubsetTag] = usedFont.FontDictionary;


            // The text object is wrapped in a /Tx marked-content sequence.
            PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "/Tx BMC\nBT\n");
            // Uses usedFont, which may be the Unicode or replacement font, so this DA can differ
            // from the one stored in the dictionary.
            string appearanceState2 = BuildDefaultAppearance(usedFont, TextColor);
            PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, appearanceState2);
            PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "\n");

            List<string> lines = null;
            double offs = 0.0;
            // Line advance is size times 1.2; at 12 pt each line moves down 14.4.
            double yOffset = /*BaselineToLineTopRatio*/1.2f;

            PdfStringLayoutOptions options = new PdfStringLayoutOptions();
            options.Width = width;

            // Lines are wrapped to the full form width, not to the width left inside the border.
            lines = TextLayoutHelper.SplitIntoLines(displayText, usedFont, options);
            // The first baseline is one font size below the top, for example 40 - 12 = 28. If the
            // font is taller than the box, the first baseline is 1 instead.
            offs = height - usedFont.Size;
            if (offs < 0)
            {
                offs = 1.0;
            }

            double xPosition = offs;
            // This value is overwritten on the first pass of the loop.
            double rotationOffset = offsets[0] * 2;

            double offsetFree = 0.0;
            int j2 = 0;
            while (j2 < lines.Count)
            {
                // The left text inset is twice the border width, but never less than 2. A width of
                // 1 gives 2, and a width of 3 gives 6.
                rotationOffset = Math.Max(offsets[0] * 2, 2.0d);
                // Td is relative, so subtracting the previous inset keeps every line at the same
                // x. With border 1, height 40 and size 12, this writes "2 28 Td" and then "0 -14.4
                // Td".
                PdfTokenWriter.WriteNumbers(appearance.Graphics.CosContentStream.InternalStream,
                    new[] { rotationOffset - offsetFree, xPosition });
                PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "Td\n");
                // Trailing CR/LF is trimmed so line breaks are not drawn as glyphs.
                byte[] content = usedFont.EncodeStringOperand(lines[j2].TrimEnd(new[] { '\r', '\n' }), false);
                appearance.Graphics.CosContentStream.InternalStream.Write(content, 0, content.Length);
                PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, " Tj\n");
                offsetFree = rotationOffset;
                xPosition = -usedFont.Size * yOffset;
                j2++;
            }

            // Closes the text object and the marked-content sequence opened above.
            PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "ET\nEMC\n");

            appearance.Graphics.CompressAndClose();
        }

        /// <summary>
        /// Strokes the border and returns the left, top, right and bottom insets. All four equal
        /// the border width, or are zero when nothing is drawn.
        /// </summary>
        private double[] DrawBorder(PdfAnnotationAppearance target, bool option)
        {
            PdfColor borderColor = BorderColor;
            double borderWidth = BorderWidth;
            double left = 0.0d;
            double top = 0.0d;
            double right = 0.0d;
            double bottom = 0.0d;
            // A null colour or a zero width draws nothing and returns all zeros.
            if (borderColor != null && borderWidth > 0)
            {
                double width = target.Width;
                double height = target.Height;

                // The path is inset by half the width so the stroke lies fully inside the box. A
                // width of 2 on 100x40 gives corners (1,1) and (99,39), covering 0..2 and 98..100.
                ContentOperatorWriter.MoveTo(target.Graphics.CosContentStream.InternalStream, borderWidth / 2, borderWidth / 2);
                ContentOperatorWriter.LineTo(target.Graphics.CosContentStream.InternalStream, width - (borderWidth / 2), borderWidth / 2);
                ContentOperatorWriter.LineTo(target.Graphics.CosContentStream.InternalStream, width - (borderWidth / 2), height - (borderWidth / 2));
                ContentOperatorWriter.LineTo(target.Graphics.CosContentStream.InternalStream, borderWidth / 2, height - (borderWidth / 2));

                ContentOperatorWriter.ClosePath(target.Graphics.CosContentStream.InternalStream);

                ContentOperatorWriter.SetStrokeColorSpace(target.Graphics.CosContentStream.InternalStream, borderColor.ColorSpace.Name);

                // Writes the colour's components into the shared buffer and returns how many there
                // are, which tells the stroke-colour operator how many to emit.
                int controlLength = borderColor.WriteComponents(doubleBuffer, 0);
                ContentOperatorWriter.SetStrokeColor(target.Graphics.CosContentStream.InternalStream, borderColor.ColorSpace, doubleBuffer, 0, controlLength);

                ContentOperatorWriter.SetLineWidth(target.Graphics.CosContentStream.InternalStream, borderWidth);
                ContentOperatorWriter.Stroke(target.Graphics.CosContentStream.InternalStream);

                // The insets are the full width, so the clip rectangle starts exactly where the
                // stroke ends.
                left = top = right = bottom = borderWidth;

            }
            return new[] { left, top, right, bottom };

        }

        /// <summary>
        /// Paths and fills the whole form box. BuildAppearance calls it after the clip, so the
        /// visible fill is the inset area.
        /// </summary>
        private void FillInterior(PdfAnnotationAppearance target, PdfColor color)
        {
            double width = target.Width;
            double height = target.Height;

            ContentOperatorWriter.MoveTo(target.Graphics.CosContentStream.InternalStream, 0, 0);
            ContentOperatorWriter.LineTo(target.Graphics.CosContentStream.InternalStream, width, 0);
            ContentOperatorWriter.LineTo(target.Graphics.CosContentStream.InternalStream, width, height);
            ContentOperatorWriter.LineTo(target.Graphics.CosContentStream.InternalStream, 0, height);

            ContentOperatorWriter.ClosePath(target.Graphics.CosContentStream.InternalStream);

            // The colour space is set before the colour, because the fill-colour operands are read
            // in that space.
            ContentOperatorWriter.SetFillColorSpace(target.Graphics.CosContentStream.InternalStream, color.ColorSpace.Name);

            int controlLength = color.WriteComponents(doubleBuffer, 0);
            ContentOperatorWriter.SetFillColor(target.Graphics.CosContentStream.InternalStream, color.ColorSpace, doubleBuffer, 0, controlLength);

            ContentOperatorWriter.Fill(target.Graphics.CosContentStream.InternalStream);
        }
    }
}
