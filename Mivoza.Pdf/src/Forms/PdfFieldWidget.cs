/*
 * Wraps the widget annotation dictionary of a form field and exposes its look and behaviour as
 * properties that read and write that dictionary: MK holds border colour, background and rotation,
 * BS holds border width, DA and DR hold text font and colour, AA holds the focus and blur actions,
 * and F holds visibility. The border, background, text colour, rotation and font setters change
 * the dictionary and then call BuildAppearance so the drawn appearance matches. When an existing
 * widget is loaded, LoadAdditionalActions fills the cached actions, and LoadAppearance rebuilds
 * the font field from DA. DrawBackground, DrawBorder and BuildDefaultAppearance are virtual, and
 * AppearanceTextFont picks and registers the font used for appearance text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary><para>
    /// Represents a widget annotation that is used to display interactive form field in PDF file.
    /// </para><para xml:lang="ru">
    /// Представляет интерактивное поле формы в PDF файле.
    /// </para></summary>
    public class PdfFieldWidget : PdfAnnotation
    {
        /// <summary>
        /// Owning field; PdfFieldWidgetCollection.InsertItem sets it when the widget is added and
        /// RemoveItem clears it.
        /// </summary>
        PdfField field;
        /// <summary>
        /// Cached copies of the AA Fo and Bl actions, filled from the dictionary on load and
        /// written back by the Focus and Blur setters.
        /// </summary>
        PdfAction focusAction;
        PdfAction blurAction;
        /// <summary>
        /// Text font, rebuilt from DA by LoadAppearance or assigned through Font; it is the font
        /// written into DA and DR.
        /// </summary>
        PdfFont font;
        /// <summary>
        /// Optional override for appearance text; when null, AppearanceTextFont falls back to Font.
        /// </summary>
        protected PdfFont appearanceFont;
        /// <summary>
        /// A new widget starts with a BS dictionary whose style S is solid and whose width W is 1,
        /// matching the default that BorderWidth reports when W is missing.
        /// </summary>
        internal PdfFieldWidget()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Widget;
            PdfCosDictionary dictionary = new PdfCosDictionary();
            dictionary[PdfNames.S] = PdfNames.S;
            dictionary[PdfNames.W] = new PdfCosNumber(1);
            AnnotationDictionary[PdfNames.BS] = dictionary;
            annotationType = PdfAnnotationType.Widget;
        }

        /// <summary>
        /// Wraps an existing dictionary; the Fo and Bl actions are read here so the Focus and Blur
        /// getters return what the file already holds.
        /// </summary>
        internal PdfFieldWidget(PdfCosDictionary dictionary)
            : base(dictionary)
        {
            annotationType = PdfAnnotationType.Widget;
            LoadAdditionalActions();
        }
        /// <summary><para>
        /// Returns field, or null.
        /// </para><para xml:lang="ru">
        /// Возвращает поле, или null.
        /// </para></summary>
        public PdfField Field
        {
            get
            {
                return field;
            }

            internal set
            {
                field = value;
            }
        }
        /// <summary><para>
        /// Returns or sets additional-actions dictionary's An entry, which activated when annotation is focused.
        /// </para><para xml:lang="ru">
        /// Возвращает или устанавливает словарь дополнительных действий, активируемых при фокусировании аннотации.
        /// </para></summary>
        public PdfAction Focus
        {
            get
            {
                return focusAction;
            }

            set
            {
                focusAction = value;
                // The cached field and the AA entry are written together so the getter and the
                // saved dictionary stay in step.
                SetAdditionalAction("/Fo", focusAction);
            }
        }
        /// <summary><para>
        /// Returns or sets additional-actions dictionary's Bl entry, which activated when annotation is blurred.
        /// </para><para xml:lang="ru">
        /// Возвращает или устанавливает словарь дополнительных действий, активируемых при потере фокуса выделенной аннотации.
        /// </para></summary>
        public PdfAction Blur
        {
            get
            {
                return blurAction;
            }

            set
            {
                blurAction = value;
                SetAdditionalAction("/Bl", blurAction);
            }
        }
        /// <summary><para>
        /// Returns or sets widget border color. If value    is not null, color must be Gray, RGB or CMYK.
        /// </para><para xml:lang="ru">
        /// Возвращает или устанавливает цвет рамки виджет аннотации.    Если устанавливаемое значение не null - цвет должен быть типа Gray, RGB или CMYK.
        /// </para></summary>
        /// <exception cref="ArgumentOutOfRangeException">When try to set value, that is not null and color is not Gray, RGB or CMYK.</exception>
        public PdfColor BorderColor
        {
            get
            {
                PdfColor retVal = null;

                // MK is optional; when it or its BC array is missing the border colour is null and
                // no border is drawn.
                PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                if (mk != null)
                {
                    PdfCosArray bc = mk.GetArray("/BC", null);
                    if (bc != null)
                    {
                        double[] components = bc.GetDoubleArray();
                        // The array length picks the colour space: 1 is gray, 3 is RGB and 4 is
                        // CMYK; any other length, such as 0 or 2, leaves the result null.
                        switch (components.Length)
                        {
                            case 1: retVal = new PdfGrayColor(components[0]); break;
                            // RGB components in the range 0..1 are scaled to bytes with rounding,
                            // so 0.5 gives 127.5 + 0.5 = 128 and then 128.
                            case 3: retVal = new PdfRgbColor((byte)((255 * components[0]) + 0.5), (byte)((255 * components[1]) + 0.5), (byte)((255 * components[2]) + 0.5)); break;
                            case 4: retVal = new PdfCmykColor(components[0], components[1], components[2], components[3]); break;
                        }
                    }
                }

                return retVal;
            }

            set
            {
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
                    PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (mk == null)
                    {
                        mk = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.MK] = mk;
                    }
                    // The colour's own components are stored, so the array length later tells the
                    // getter which colour space to rebuild.
                    PdfCosArray bc = new PdfCosArray(value.Components);
                    mk[PdfNames.BC] = bc;
                }
                else
                {
                    PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (mk != null)
                    {
                        // Assigning null clears BC; when that leaves MK empty, the whole MK entry
                        // is dropped so no empty dictionary is written.
                        mk[PdfNames.BC] = null;
                        if (mk.Count == 0)
                            AnnotationDictionary[PdfNames.MK] = null;
                    }
                }
                // The appearance is rebuilt after both setting and clearing, so the drawn border
                // always follows the dictionary.
                BuildAppearance();
            }
        }
        /// <summary><para>
        /// Returns or sets widget border with. By default is 1.
        /// </para><para xml:lang="ru">
        /// Возвращает или устанавливает толщину рамки виджет аннотации. По умолчанию 1.
        /// </para></summary>
        /// <exception cref="ArgumentOutOfRangeException">If try to set negative value.</exception>
        public double BorderWidth
        {
            get
            {
                // Both a missing BS dictionary and a missing W entry give a width of 1.
                double retVal = 1;

                PdfCosDictionary bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (bs != null)
                {
                    retVal = bs.GetNumber("/W", 1);
                }

                return retVal;
            }

            set
            {
                // A width of zero is allowed; DrawBorder then draws no border.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("BorderWidth");
                // An unchanged width returns early, so the dictionary is not touched and no
                // appearance rebuild happens.
                if (value != BorderWidth)
                {
                    PdfCosDictionary bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    if (bs == null)
                    {
                        bs = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = bs;
                        // A newly created BS dictionary gets the solid style, the same as the one
                        // the new-widget constructor writes.
                        bs[PdfNames.S] = PdfNames.S;
                    }
                    bs[PdfNames.W] = new PdfCosNumber(value);
                    BuildAppearance();
                }
            }
        }
        /// <summary><para>
        /// Returns or sets widget background color. If value is not null, color must be Gray, RGB or CMYK.
        /// </para><para xml:lang="ru">
        /// Возвращает или устанавливает цвет фона виджет аннотации. Если устанавливаемое значение не null - цвет должен быть типа Gray, RGB или CMYK.
        /// </para></summary>
        /// <exception cref="ArgumentOutOfRangeException">When try to set value, that is not null and color is not Gray, RGB or CMYK.</exception>
        public PdfColor BackgroundColor
        {
            get
            {
                PdfColor retVal = null;

                // Reads MK BG the same way BorderColor reads MK BC, including the null result for
                // missing entries or odd lengths.
                PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                if (mk != null)
                {
                    PdfCosArray bg = mk.GetArray("/BG", null);
                    if (bg != null)
                    {
                        double[] components = bg.GetDoubleArray();
                        switch (components.Length)
                        {
                            case 1: retVal = new PdfGrayColor(components[0]); break;
                            case 3: retVal = new PdfRgbColor((byte)((255 * components[0]) + 0.5), (byte)((255 * components[1]) + 0.5), (byte)((255 * components[2]) + 0.5)); break;
                            case 4: retVal = new PdfCmykColor(components[0], components[1], components[2], components[3]); break;
                        }
                    }
                }

                return retVal;
            }

            set
            {
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        throw new ArgumentOutOfRangeException("BackgroundColor", "BackgroundColor must be Gray, RGB or CMYK.");
                    PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (mk == null)
                    {
                        mk = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.MK] = mk;
                    }
                    PdfCosArray bg = new PdfCosArray(value.Components);
                    // Setting or clearing BG follows the same MK rules as BorderColor, and MK is
                    // removed once it is empty.
                    mk[PdfNames.BG] = bg;
                }
                else
                {
                    PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (mk != null)
                    {
                        mk[PdfNames.BG] = null;
                        if (mk.Count == 0)
                            AnnotationDictionary[PdfNames.MK] = null;
                    }
                }
                BuildAppearance();
            }
        }
        /// <summary><para>
        /// Returns or sets widget text color. If value is not null, color must be Gray, RGB or CMYK.
        /// </para><para xml:lang="ru">
        /// Возвращает или устанавливает цвет текста виджет аннотации. Если устанавливаемое значение не null - цвет должен быть типа Gray, RGB или CMYK.
        /// </para></summary>
        /// <exception cref="ArgumentOutOfRangeException">When try to set value, that is not null and color is not Gray, RGB or CMYK.</exception>
        public PdfColor TextColor
        {
            get
            {
                PdfColor retVal = null;

                // The text colour is not stored on its own; it is parsed back out of the DA
                // operator string.
                string da = FormFieldHelper.GetDefaultAppearance(AnnotationDictionary);
                if (da != "")
                {
                    char[] separators = new char[] { ' ', '\n', '\r' };
                    string[] tokens = da.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                    // Tokens are scanned from the end and the loop stops at the first colour
                    // found, so the last colour operator in DA wins. For example, "/F1 12 Tf 0 0 1
                    // rg" gives r = 0, g = 0, b = 1 and so RGB (0, 0, 255).
                    for (int tokensIndex = tokens.Length - 1; tokensIndex >= 0; tokensIndex--)
                    {
                        string token = tokens[tokensIndex];
                        if (token == "g")
                        {
                            // Each operator takes its operands from the tokens just before it: g
                            // takes one, rg three, k four, always in reverse.
                            retVal = new PdfGrayColor(double.Parse(tokens[tokensIndex - 1], NumberStyles.Float, CultureInfo.InvariantCulture));
                        }
                        else if (token == "rg")
                        {
                            double b = double.Parse(tokens[tokensIndex - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
                            double g = double.Parse(tokens[tokensIndex - 2], NumberStyles.Float, CultureInfo.InvariantCulture);
                            double r = double.Parse(tokens[tokensIndex - 3], NumberStyles.Float, CultureInfo.InvariantCulture);
                            retVal = new PdfRgbColor((byte)((r * 255) + 0.5), (byte)((g * 255) + 0.5), (byte)((b * 255) + 0.5));
                        }
                        else if (token == "k")
                        {
                            double k = double.Parse(tokens[tokensIndex - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
                            double y = double.Parse(tokens[tokensIndex - 2], NumberStyles.Float, CultureInfo.InvariantCulture);
                            double m = double.Parse(tokens[tokensIndex - 3], NumberStyles.Float, CultureInfo.InvariantCulture);
                            double c = double.Parse(tokens[tokensIndex - 4], NumberStyles.Float, CultureInfo.InvariantCulture);
                            retVal = new PdfCmykColor(c, m, y, k);
                        }
                        else if (token == "sc")
                        {
                            // For sc the count is not fixed, so numbers are collected backwards
                            // until a token that is not a number. For example, "0.2 0.4 0.6 sc"
                            // yields three values and RGB (51, 102, 153).
                            List<double> components = new List<double>();
                            for (int componentIndex = tokensIndex - 1; componentIndex >= 0; componentIndex--)
                            {
                                double temp = 0;
                                if (!double.TryParse(tokens[componentIndex], NumberStyles.Float, CultureInfo.InvariantCulture, out temp))
                                    break;
                                components.Insert(0, temp);
                            }
                            // When sc has a count other than 1, 3 or 4, retVal stays null and the
                            // scan moves on to earlier tokens.
                            switch (components.Count)
                            {
                                case 1: retVal = new PdfGrayColor(components[0]); break;
                                case 3: retVal = new PdfRgbColor((byte)((components[0] * 255) + 0.5), (byte)((components[1] * 255) + 0.5), (byte)((components[2] * 255) + 0.5)); break;
                                case 4: retVal = new PdfCmykColor(components[0], components[1], components[2], components[3]); break;
                            }
                        }

                        if (retVal != null)
                            break;
                    }
                }

                return retVal;
            }

            set
            {
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        throw new ArgumentOutOfRangeException("TextColor", "TextColor must be Gray, RGB or CMYK.");
                }

                // DA is rewritten with the current font and the new colour; a null colour writes
                // DA with only the font part.
                SetDefaultAppearance(font, value);
                BuildAppearance();
            }
        }
        /// <summary><para>
        /// Returns or sets widget rotation.
        /// </para><para xml:lang="ru">
        /// Возвращает или устанавливает угол поворота виджет аннотации.
        /// </para></summary>
        /// <exception cref="ArgumentOutOfRangeException">If try to set value not 0, 90, 180 or 270.</exception>
        public override int Rotation
        {
            get
            {
                int retVal = 0;

                PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                if (mk != null)
                {
                    // A missing MK or R entry reads as 0.
                    retVal = mk.GetInt("/R", 0);
                }

                return retVal;
            }

            set
            {
                // Only quarter turns are accepted, and an unchanged value skips the write and the
                // rebuild.
                if (value != 0 && value != 90 && value != 180 && value != 270)
                    throw new ArgumentOutOfRangeException("Rotation");
                if (value != Rotation)
                {
                    PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (mk == null)
                    {
                        mk = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.MK] = mk;
                    }
                    mk[PdfNames.R] = new PdfCosNumber(value);
                    BuildAppearance();
                }
            }
        }
        /// <summary><para>
        /// Returns or sets text font.
        /// </para>
        /// <para>
        /// Gets null if font is absent in Font, Encoding and ToUnicode dictionaries.
        /// </para>
        /// <para xml:lang="ru">
        /// Возвращает или устанавливает шрифт текста аннотации.
        /// </para>
        /// <para>
        /// Возвращает null если отсутствует шрифт в словарях Font, Encoding и ToUnicode.
        /// </para></summary>
        public PdfFont Font
        {
            get
            {
                return font;
            }

            set
            {
                font = value;

                // A TrueType font is set to Subset = false before its dictionary is written into
                // DR by SetDefaultAppearance.
                PdfTrueTypeFont trueTypeFont = font as PdfTrueTypeFont;
                if (trueTypeFont != null)
                {
                    trueTypeFont.Subset = false;
                }

                // TextColor is read from the current DA before DA is replaced, so the existing
                // text colour is kept when the font changes.
                SetDefaultAppearance(font, TextColor);
                BuildAppearance();
            }
        }
        /// <summary><para>
        /// Returns or sets font used when field appearance stream is generated.
        /// </para><para xml:lang="ru">
        /// Возвращает или устанавливает шрифт, который исползуется при генерации потока внешнего вида поля.
        /// </para></summary>
        public PdfFont AppearanceFont
        {
            // Stored only; nothing is rebuilt here, and the value takes effect the next time
            // AppearanceTextFont runs.
            get
            {
                return appearanceFont;
            }
            set
            {
                appearanceFont = value;
            }
        }
        /// <summary><para>
        /// Returns or sets widget visibility.
        /// </para><para xml:lang="ru">
        /// Возвращает или устанавливает видимость виджет аннотации.
        /// </para></summary>
        public PdfFieldWidgetVisibility Visibility
        {
            get
            {
                // The flags are checked in the order Hidden, NoView, Print. Hidden maps to Hidden,
                // NoView maps to HiddenPrintable, Print maps to Visible, and none of them maps to
                // VisibleNonPrintable.
                PdfFieldWidgetVisibility retVal = PdfFieldWidgetVisibility.Visible;

                int caseSwitch = 3;
                if (Hidden)
                {
                    caseSwitch = 0;
                }
                else
                {
                    if (NoView)
                    {
                        caseSwitch = 1;
                    }
                    else
                    {
                        if (Print)
                        {
                            caseSwitch = 3;
                        }
                        else
                        {
                            caseSwitch = 2;
                        }
                    }
                }

                switch (caseSwitch)
                {
                    case 3:
                        retVal = PdfFieldWidgetVisibility.Visible;
                        break;
                    case 2:
                        retVal = PdfFieldWidgetVisibility.VisibleNonPrintable;
                        break;
                    case 1:
                        retVal = PdfFieldWidgetVisibility.HiddenPrintable;
                        break;
                    case 0:
                        retVal = PdfFieldWidgetVisibility.Hidden;
                        break;
                    default:
                        break;
                }

                return retVal;
            }

            set
            {
                // The enum value is written directly as the whole F entry, replacing any other
                // annotation flags it held.
                AnnotationDictionary[PdfNames.F] = new PdfCosNumber((int)value);
            }
        }
        /// <summary><para>
        /// Returns or sets page widget annotations tab order.
        /// </para><para xml:lang="ru">
        /// Возвращает или устанавливает порядок табуляции виджетов аннотаций для страницы.
        /// </para></summary>
        public int TabOrder
        {
            get
            {
                // Counts widget annotations on the page up to and including this one, so the first
                // widget is 0. For example, in [Link, WidgetA, Text, WidgetB], WidgetB gets 1.
                // Without a page the result is -1.
                int retVal = -1;

                if (page != null)
                {
                    for (int i = 0; i < page.Annotations.Count; i++)
                    {
                        if (page.Annotations[i].Type == PdfAnnotationType.Widget)
                            retVal++;
                        if (page.Annotations[i] == this)
                            break;
                    }
                }

                return retVal;
            }

            set
            {
                // A negative order is clamped to 0; nothing moves when the order is unchanged or
                // the widget has no page.
                if (value < 0)
                    value = 0;
                int currentTabOrder = TabOrder;
                if (currentTabOrder != value && page != null)
                {
                    // newPosition is the number of widgets still to pass. Each annotation passed
                    // changes newIndex by one, but only widgets count towards newPosition, so
                    // newIndex becomes a signed offset that also steps over non-widget
                    // annotations.
                    int newPosition = value - currentTabOrder;
                    int newIndex = 0;
                    int currentIndex = page.Annotations.IndexOf(this);
                    if (newPosition < 0)
                    {
                        // Example: in [W0, Link, W1, this], where this has order 2, setting 0
                        // makes newPosition -2. W1 makes newIndex -1 and newPosition -1, Link
                        // makes newIndex -2, and W0 makes newIndex -3 and newPosition 0. The move
                        // therefore lands at the front.
                        for (int i = currentIndex - 1; i >= 0; i--)
                        {
                            newIndex--;
                            if (page.Annotations[i].Type == PdfAnnotationType.Widget)
                                newPosition++;
                            if (newPosition == 0)
                                break;
                        }
                    }
                    else
                    {
                        for (int i = currentIndex + 1; i < page.Annotations.Count; i++)
                        {
                            newIndex++;
                            if (page.Annotations[i].Type == PdfAnnotationType.Widget)
                                newPosition--;
                            if (newPosition == 0)
                                break;
                        }
                    }
                    // newIndex is an offset from the widget's current index, not an absolute
                    // position; an order beyond the last widget leaves the offset reaching the end
                    // of the list.
                    page.Annotations.MoveAnnotation(this, newIndex);
                }
            }
        }

        /// <summary>
        /// Flattens the annotation, removes the annotation and its parent field from the document content, and represents the annotation
        /// as appearance and structure element (image and text). The structure element is used for document tagging and structure.
        /// </summary>
        /// <param name="structureElement">The structure element that represents the annotation. The structure element is used for document
        /// tagging and structure.</param>
        public override void Flatten(LogicalStructure.PdfStructureElement structureElement)
        {
            // Page is captured before base.Flatten and page is set back afterwards, so the field
            // removal below can still use the widget's page; page is cleared again at the end.
            PdfPage temp = Page;
            base.Flatten(structureElement);
            page = temp;

            // When this is the field's only widget, the whole field is removed from the page's
            // Fields; otherwise only this widget is detached from the field, and its other widgets
            // stay.
            if (Field.Widgets.Count == 1)
                temp.Fields.Remove(Field);
            else
                Field.Widgets.Remove(this);

            page = null;
        }
        internal override void LoadAppearance()
        {
            base.LoadAppearance();
            string dr = "";
            double fontSize = 0;

            string da = FormFieldHelper.GetDefaultAppearance(AnnotationDictionary);
            if (da != "")
            {
                // The slash is also a separator, so the font resource name loses its slash and
                // gets it back below. For example, "/F1 12 Tf 0 g" splits into F1, 12, Tf, 0, g,
                // which gives dr = "/F1" and a fontSize of 12.
                char[] separators = new char[] { ' ', '\r', '\n', '/' };
                string[] tokens = da.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                // The loop does not stop at a match, so when DA holds several Tf operators the one
                // nearest the start is the one kept.
                for (int tokenIndex = tokens.Length - 1; tokenIndex >= 0; tokenIndex--)
                {
                    if (tokens[tokenIndex] == "Tf")
                    {
                        if (tokenIndex - 2 >= 0)
                            dr = "/" + tokens[tokenIndex - 2];
                        // A size that cannot be parsed leaves fontSize at 0, and that is the value
                        // given to the font.
                        double.TryParse(tokens[tokenIndex - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out fontSize);
                    }
                }
            }

            if (dr != "")
            {
                // The name is resolved through FormFieldHelper.FindFont; when it is not found, the
                // font field keeps its earlier value.
                PdfCosDictionary fontDictionary = FormFieldHelper.FindFont(AnnotationDictionary, dr);
                if (fontDictionary != null)
                {
                    font = PdfFont.CreateFromFontDictionary(fontDictionary);
                    if (font != null)
                        font.Size = fontSize;
                }
            }
        }
        internal override void LoadAdditionalActions()
        {
            // Base actions are loaded first, then the Fo and Bl entries are read into the cached
            // focus and blur fields.
            base.LoadAdditionalActions();
            PdfCosDictionary aa = AnnotationDictionary[PdfNames.AA] as PdfCosDictionary;
            if (aa != null)
            {
                InitAdditionalAction(aa, "/Fo", ref focusAction);
                InitAdditionalAction(aa, "/Bl", ref blurAction);
            }
        }
        /// <summary>
        /// Builds the DA string as an optional font part, "name size Tf ", followed by an optional
        /// colour part. For example, size 12 with an RGB colour whose components are 0, 0 and 1
        /// ends in "12 Tf 0 0 1 rg ". When both arguments are null the result is empty.
        /// </summary>
        internal virtual string BuildDefaultAppearance(PdfFont textFont, PdfColor textColor)
        {
            string daString = "";

            if (textFont != null)
            {
                daString = string.Format(CultureInfo.InvariantCulture, "{0} {1:0.######} Tf ", textFont.BaseFontNameWithoutSubsetTag, textFont.Size);
            }

            string fcstring = "";

            if (textColor != null)
            {
                // WriteComponents fills the shared doubleBuffer and returns the component count,
                // which picks g, rg or k; any other count adds no colour operator.
                switch (textColor.WriteComponents(doubleBuffer, 0))
                {
                    case 1:
                        // The "0.######" format drops trailing zeros and uses invariant culture,
                        // so 0.5 is written as "0.5" and never as "0,5000000".
                        fcstring = string.Format(CultureInfo.InvariantCulture, "{0:0.######} g ", doubleBuffer[0]);
                        break;
                    case 3:
                        fcstring = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} rg ", doubleBuffer[0], doubleBuffer[1], doubleBuffer[2]);
                        break;
                    case 4:
                        fcstring = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} k ", doubleBuffer[0], doubleBuffer[1], doubleBuffer[2], doubleBuffer[3]);
                        break;
                }
            }

            return daString + fcstring;
        }
        internal void SetDefaultAppearance(PdfFont textFont, PdfColor textColor)
        {
            string daString = BuildDefaultAppearance(textFont, textColor);

            // DA is always replaced, including with an empty string when both font and colour are
            // null.
            AnnotationDictionary[PdfNames.DA] = new PdfCosString(daString);

            if (textFont != null)
            {
                PdfCosDictionary dr = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
                if (dr == null)
                {
                    dr = new PdfCosDictionary();
                    AnnotationDictionary[PdfNames.DR] = dr;
                }

                // A new Font dictionary holding only this font, keyed by its name without subset
                // tag, replaces DR's Font entry, so the name in DA resolves to it; other fonts in
                // that entry are not carried over.
                PdfCosDictionary fontDictionary = new PdfCosDictionary();
                fontDictionary[textFont.BaseFontNameWithoutSubsetTag] = textFont.FontDictionary;

                dr[PdfNames.Font] = fontDictionary;
            }
        }
        /// <summary>
        /// Chooses the font the appearance text is written with and adds it to the appearance's
        /// font resources.
        /// </summary>
        internal PdfFont AppearanceTextFont(string text)
        {
            // select appearance font
            PdfFont aFont = appearanceFont;
            // A TrueType fallback font is swapped for the font from CreateUnicodeFont when the
            // text has any code above 255 or its encoding reports it cannot encode the text. An
            // AppearanceFont that has been set is used as it is, without this check.
            if (aFont == null)
            {
                aFont = Font;
                PdfTrueTypeFont ttf = aFont as PdfTrueTypeFont;
                if (ttf != null)
                {
                    // Codes above 255 cannot be written with a single-byte encoding, so these always
                    // switch to the font returned by CreateUnicodeFont.
                    bool beyondBaseLatin1 = false;
                    for (int i = 0; i < text.Length; i++)
                    {
                        if (text[i] > 255)
                        {
                            beyondBaseLatin1 = true;
                            break;
                        }
                    }
                    if (beyondBaseLatin1 || !ttf.Encoding.CanEncode(text))
                    {
                        aFont = ttf.CreateUnicodeFont();
                    }
                }
            }
            // The text is registered with the chosen font before the font is added to the
            // resources.
            aFont.AddToSubset(text);

            // The appearance stream's Resources and Font dictionaries are created when missing,
            // and the font is stored under the same name key SetDefaultAppearance uses for DR.
            PdfCosDictionary aResources = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (aResources == null)
            {
                aResources = new PdfCosDictionary();
                appearance.ContentStreamContainer[PdfNames.Resources] = aResources;
            }
            PdfCosDictionary aResFonts = aResources[PdfNames.Font] as PdfCosDictionary;
            if (aResFonts == null)
            {
                aResFonts = new PdfCosDictionary();
                aResources[PdfNames.Font] = aResFonts;
            }
            aResFonts[aFont.BaseFontNameWithoutSubsetTag] = aFont.FontDictionary;
            return aFont;
        }
        internal virtual void DrawBackground(PdfAnnotationAppearance appearance)
        {
            PdfColor c = BackgroundColor;
            // With no background colour nothing is drawn; otherwise the whole box from (0, 0) to
            // (width, height) is filled.
            if (c != null)
            {
                double width = appearance.Width;
                double height = appearance.Height;
                ContentOperatorWriter.MoveTo(appearance.Graphics.CosContentStream.InternalStream, 0, 0);
                ContentOperatorWriter.LineTo(appearance.Graphics.CosContentStream.InternalStream, width, 0);
                ContentOperatorWriter.LineTo(appearance.Graphics.CosContentStream.InternalStream, width, height);
                ContentOperatorWriter.LineTo(appearance.Graphics.CosContentStream.InternalStream, 0, height);
                ContentOperatorWriter.ClosePath(appearance.Graphics.CosContentStream.InternalStream);
                // The fill colour space is set before the colour components, because the component
                // count and meaning depend on the space.
                ContentOperatorWriter.SetFillColorSpace(appearance.Graphics.CosContentStream.InternalStream, c.ColorSpace.Name);
                int componentsCount = c.WriteComponents(doubleBuffer, 0);
                ContentOperatorWriter.SetFillColor(appearance.Graphics.CosContentStream.InternalStream, c.ColorSpace, doubleBuffer, 0, componentsCount);
                ContentOperatorWriter.Fill(appearance.Graphics.CosContentStream.InternalStream);
            }
        }
        internal virtual double[] DrawBorder(PdfAnnotationAppearance appearance, bool flag)
        {
            PdfColor c = BorderColor;
            double w = BorderWidth;
            double left = 0;
            double bottom = 0;
            double right = 0;
            double top = 0;

            // A border is drawn only when it has a colour and a positive width; otherwise all four
            // insets stay 0.
            if (c != null && w > 0)
            {
                double width = appearance.Width;
                double height = appearance.Height;
                // The path is inset by half the line width so the stroke's outer edge lies on the
                // box. For example, a 100-wide box with w = 2 is stroked from x = 1 to x = 99.
                ContentOperatorWriter.MoveTo(appearance.Graphics.CosContentStream.InternalStream, w / 2, w / 2);
                ContentOperatorWriter.LineTo(appearance.Graphics.CosContentStream.InternalStream, width - (w / 2), w / 2);
                ContentOperatorWriter.LineTo(appearance.Graphics.CosContentStream.InternalStream, width - (w / 2), height - (w / 2));
                ContentOperatorWriter.LineTo(appearance.Graphics.CosContentStream.InternalStream, w / 2, height - (w / 2));
                ContentOperatorWriter.ClosePath(appearance.Graphics.CosContentStream.InternalStream);
                ContentOperatorWriter.SetStrokeColorSpace(appearance.Graphics.CosContentStream.InternalStream, c.ColorSpace.Name);
                int componentsCount = c.WriteComponents(doubleBuffer, 0);
                ContentOperatorWriter.SetStrokeColor(appearance.Graphics.CosContentStream.InternalStream, c.ColorSpace, doubleBuffer, 0, componentsCount);
                ContentOperatorWriter.SetLineWidth(appearance.Graphics.CosContentStream.InternalStream, w);
                ContentOperatorWriter.Stroke(appearance.Graphics.CosContentStream.InternalStream);

                // The returned insets, in the order left, bottom, right, top, are all the full
                // border width, which is the area the stroke covers on each side.
                left = right = top = bottom = w;
            }

            return new double[] { left, bottom, right, top };
        }
    }
}
