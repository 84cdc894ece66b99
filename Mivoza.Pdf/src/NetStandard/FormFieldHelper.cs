/*
 * Static helpers over the dictionaries of interactive form fields and their widget annotations,
 * working straight on the COS objects. Some read inherited values by climbing /Parent links: the
 * default appearance string, fonts in /DR, the field type and the full dotted name. Others reshape
 * the tree: they split a merged field and widget, expand a dotted /T into parent nodes, or build a
 * detached copy of a field with its inherited keys. CollectFields and CreateField turn a /Kids
 * tree into typed field objects, SelectFont picks a font able to show given text, and
 * FlattenAnnotation paints a widget's normal appearance onto its page as a form XObject.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    class FormFieldHelper
    {
        public FormFieldHelper()
        {

        }

        /// <summary>
        /// Returns the widget annotation for a field. A merged field and widget, meaning one with
        /// /FT or /Kids present, is split in two. The annotation keys are moved onto a new child
        /// widget, which is added under the field's /Kids array.
        /// </summary>
        internal static PdfCosDictionary GetWidget(PdfCosDictionary dictionary)
        {
            String subtype = dictionary.GetString("/Subtype", "");
            String fieldType = dictionary.GetString("/FT", "");

            PdfCosDictionaryContainer widget = null;
            PdfCosArray kids = dictionary[PdfNames.Kids] as PdfCosArray;

            // The dictionary is used as the widget itself only when it is a pure widget: no /Kids,
            // /Subtype /Widget and no /FT. If it is not a PdfCosDictionaryContainer, the cast
            // gives null and null is returned.
            if (kids == null && (subtype == "/Widget" && fieldType == ""))
            {
                widget = dictionary as PdfCosDictionaryContainer;

            }
            else
            {
                // Any existing /Kids array is appended to; a new one is created only when absent.
                if (kids == null)
                {
                    kids = new PdfCosArray();
                    dictionary[PdfNames.Kids] = kids;
                }

                // The new widget starts as an /Annot of subtype /Widget, and its /Parent points
                // back at the field.
                widget = new PdfCosDictionaryContainer();
                widget[PdfNames.Type] = PdfNames.Annot;
                widget[PdfNames.Subtype] = PdfNames.Widget;
                widget[PdfNames.Parent] = dictionary;
                kids.Add(widget);

                // Because /Type and /Subtype are moved after being set, a value the field already
                // had replaces the one just set on the widget; in both cases the field loses the
                // key. The other moved keys are the widget's rectangle, appearance, additional
                // actions, appearance state, flags, appearance characteristics, border style and
                // page link.
                MoveKey("/Type", dictionary, widget);
                MoveKey("/Subtype", dictionary, widget);
                MoveKey("/Rect", dictionary, widget);
                MoveKey("/AP", dictionary, widget);
                MoveKey("/AA", dictionary, widget);
                MoveKey("/AS", dictionary, widget);
                MoveKey("/F", dictionary, widget);
                MoveKey("/MK", dictionary, widget);
                MoveKey("/BS", dictionary, widget);
                MoveKey("/P", dictionary, widget);
            }

            return widget;
        }

        /// <summary>
        /// A key whose value is null in the source leaves both dictionaries alone; otherwise the
        /// source entry is set to null and the value is stored under the same key in the target.
        /// </summary>
        private static void MoveKey(String key, PdfCosDictionary source, PdfCosDictionary target)
        {
            PdfCosObject value = source[key];
            if (value != null)
            {
                source[key] = null;
                target[key] = value;
            }
        }

        /// <summary>
        /// Climbs /Parent links until some level has a non-empty /DA, so an empty /DA string counts
        /// as missing. Example: a widget with no /DA under a field whose /DA is "/Helv 0 Tf 0 g"
        /// returns that string; with no /DA on the chain the result is empty.
        /// </summary>
        internal static String GetDefaultAppearance(PdfCosDictionary dictionary)
        {
            PdfCosDictionary parent = dictionary[PdfNames.Parent] as PdfCosDictionary;

            String defaultAppearance = dictionary.GetString("/DA", "");

            while ((defaultAppearance == "" && parent != null))
            {
                defaultAppearance = parent.GetString("/DA", "");
                parent = parent[PdfNames.Parent] as PdfCosDictionary;
            }

            return defaultAppearance;
        }

        /// <summary>
        /// Looks first in the font resources of the normal appearance, then in /DR up the /Parent
        /// chain, trying the asked name, then /Helv, then /Helvetica. A font found only on an
        /// ancestor is also stored in this dictionary's own /DR /Font under the asked name. If no
        /// font is found, a few standard names get a new Type1 font and any other name gives null.
        /// </summary>
        internal static PdfCosDictionary FindFont(PdfCosDictionary dictionary, String fontName)
        {
            PdfCosDictionary font = null;

            PdfCosDictionary appearance = dictionary[PdfNames.AP] as PdfCosDictionary;

            if (appearance != null)
            {
                PdfCosDictionary normalAppearance = appearance[PdfNames.N] as PdfCosDictionary;

                if (normalAppearance != null)
                {
                    PdfCosDictionary resources = normalAppearance[PdfNames.Resources] as PdfCosDictionary;

                    if (resources != null)
                    {
                        PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;

                        if (fonts != null)
                        {
                            font = fonts[fontName] as PdfCosDictionary;
                        }
                    }
                }
            }

            // Names are tried in this order, and each one is searched over the whole /Parent chain
            // before the next.
            String[] fontNames = new String[] { fontName, "/Helv", "/Helvetica" };
            int nameIndex = 0;

            bool inherited = false;

            do
            {
                PdfCosDictionary current = dictionary;

                // Skipped when the appearance resources already gave a font, so the loop then ends
                // at once.
                if (font == null)
                {
                    while (current != null)
                    {

                        PdfCosDictionary defaultResources = current[PdfNames.DR] as PdfCosDictionary;

                        if (defaultResources != null)
                        {

                            PdfCosDictionary fontResources = defaultResources[PdfNames.Font] as PdfCosDictionary;

                            if (fontResources != null)
                            {
                                font = fontResources.GetDictionary(fontNames[nameIndex], null);
                            }

                        }

                        // A node whose /Parent is itself ends the climb, as does a node with no
                        // /Parent, since current then becomes null.
                        if (font != null || current[PdfNames.Parent] == current)
                        {
                            break;
                        }

                        current = current[PdfNames.Parent] as PdfCosDictionary;
                        // Once set, inherited stays true for the later names as well.
                        inherited = true;
                    }

                }

                if (font != null)
                {
                    break;
                }

                nameIndex++;
            }
            while (nameIndex != fontNames.Length);

            // The built fonts map /Arial, /ArialMT, /Helv and /Helvetica to Helvetica, and /Cour
            // and /Courier to Courier, all with WinAnsiEncoding; they are not added to any /DR.
            if (font == null)
            {
                if (fontName == "/Arial" || fontName == "/ArialMT")
                {
                    font = new PdfCosDictionaryContainer();
                    font[PdfNames.Type] = PdfNames.Font;
                    font[PdfNames.Subtype] = PdfNames.Type1;
                    font[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                    font[PdfNames.BaseFont] = PdfNames.Helvetica;
                }
                else if (fontName == "/Helv" || fontName == "/Helvetica")
                {
                    font = new PdfCosDictionaryContainer();
                    font[PdfNames.Type] = PdfNames.Font;
                    font[PdfNames.Subtype] = PdfNames.Type1;
                    font[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                    font[PdfNames.BaseFont] = PdfNames.Helvetica;
                }
                else if (fontName == "/Cour" || fontName == "/Courier")
                {
                    font = new PdfCosDictionaryContainer();
                    font[PdfNames.Type] = PdfNames.Font;
                    font[PdfNames.Subtype] = PdfNames.Type1;
                    font[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                    font[PdfNames.BaseFont] = PdfNames.Courier;
                }
            }
            else
            {
                // Example: asking for /Arial on a widget whose parent's /DR holds only /Helv finds
                // /Helv on the second pass and stores it in the widget's /DR /Font as /Arial,
                // creating /DR and /Font when absent.
                if (inherited)
                {
                    PdfCosDictionary defaultResources = dictionary[PdfNames.DR] as PdfCosDictionary;

                    if (defaultResources == null)
                    {
                        defaultResources = new PdfCosDictionary();
                        dictionary[PdfNames.DR] = defaultResources;
                    }

                    PdfCosDictionary fontResources = defaultResources[PdfNames.Font] as PdfCosDictionary;

                    if (fontResources == null)
                    {
                        fontResources = new PdfCosDictionary();
                        defaultResources[PdfNames.Font] = fontResources;
                    }

                    fontResources[fontName] = font;
                }
            }

            return font;
        }

        /// <summary>
        /// Builds a copy of the field with no /Parent, carrying keys inherited from named ancestors
        /// and a /T holding the full dotted name. The climb stops at the first ancestor with an
        /// empty /T; that ancestor can still supply /FT, but none of its other keys. Returns null
        /// for null input, or when no /FT is found on the field or on the ancestors reached.
        /// </summary>
        internal static PdfCosDictionary CreateStandaloneField(PdfCosDictionary dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }

            PdfCosDictionaryContainer field = new PdfCosDictionaryContainer(dictionary);

            field[PdfNames.Parent] = null;

            String fullName = dictionary.GetString("/T", "");
            String fieldType = dictionary.GetString("/FT", "");

            var parent = dictionary[PdfNames.Parent] as PdfCosDictionary;

            // Example: a widget with /T "city" under /T "address" under an unnamed root gives
            // "address.city"; a widget without /T under "address" gives "address".
            while ((parent != null))
            {
                if ((fieldType == ""))
                {
                    fieldType = parent.GetString("/FT", "");
                }

                String parentName = parent.GetString("/T", "");

                if ((parentName == ""))
                {
                    break;
                }

                if ((fieldType == ""))
                {
                    fieldType = parent.GetString("/FT", "");
                }

                fullName = ((fullName != "") ? (parentName + ("." + fullName)) : parentName);

                foreach (String key in parent.Keys)
                {
                    if (key == "/Kids")
                    {
                        continue;
                    }
                    if (key == "/Parent")
                    {
                        continue;
                    }

                    // Nearer ancestors are visited first, so their values win; a /T copied here is
                    // overwritten after the loop.
                    if (field[key] == null)
                    {
                        field[key] = parent[key].Clone();
                    }
                    else
                    {
                        // When both have /AA, the parent's triggers are added only where the field
                        // lacks them. A field /AA that is not a dictionary is replaced by a new
                        // one, but only if that one ends up non-empty.
                        if (key == "/AA" && parent[PdfNames.AA] is PdfCosDictionary)
                        {
                            var actions = (field[PdfNames.AA] as PdfCosDictionary);
                            if (actions == null)
                            {
                                actions = new PdfCosDictionary();
                            }

                            var parentActions = (parent[PdfNames.AA] as PdfCosDictionary);
                            foreach (String actionKey in parentActions.Keys)
                            {
                                if (actions[actionKey] == null)
                                {
                                    actions[actionKey] = parentActions[actionKey].Clone();
                                }
                            }

                            if (actions.Count > 0)
                            {
                                field[PdfNames.AA] = actions;
                            }
                        }
                    }
                }

                parent = parent[PdfNames.Parent] as PdfCosDictionary;
            }

            if ((fieldType != ""))
            {
                field[PdfNames.T] = new PdfCosString(fullName);
            }
            else
            {
                field = null;
            }

            return field;
        }

        /// <summary>
        /// Descends /Kids and adds one field object per terminal node, skipping array entries that
        /// are not dictionaries. A node counts as terminal when its /Kids is missing or empty, when
        /// its first kid is not a dictionary, or when its first kid is a widget with no /T. Only
        /// the first kid is checked, so such kids are taken as widgets of this field rather than as
        /// child fields.
        /// </summary>
        internal static void CollectFields(PdfCosArray array, Forms.PdfFieldCollection fields)
        {

            for (int i = 0; (i < array.Length); i++)
            {

                PdfCosDictionary fieldDictionary = array[i] as PdfCosDictionary;

                if ((fieldDictionary != null))
                {

                    PdfCosArray kids = fieldDictionary[PdfNames.Kids] as PdfCosArray;

                    bool hasChildFields = ((kids != null) && (kids.Length != 0));

                    if (hasChildFields)
                    {

                        PdfCosDictionary firstKid = kids[0] as PdfCosDictionary;

                        if ((firstKid != null))
                        {

                            String subtype = firstKid.GetString("/Subtype", "");

                            String name = firstKid.GetString("/T", "");

                            if (((subtype == "/Widget") && (name.Length == 0)))
                            {
                                hasChildFields = false;
                            }

                        }
                        else
                        {
                            hasChildFields = false;
                        }

                    }

                    if (hasChildFields)
                    {

                        CollectFields(kids, fields);

                    }
                    else
                    {

                        Forms.PdfField field = CreateField(fieldDictionary, false);

                        fields.AddDirect(field);

                    }

                }

            }

        }

        /// <summary>
        /// Splits /T on dots and builds a new ancestor for each part but the last, returning the
        /// topmost. Example: /T "a.b.c" leaves this dictionary with /T "c" under a new "b" under a
        /// new "a", each parent holding a one-entry /Kids, and returns "a". A name with no dot
        /// returns the same dictionary with the same /T text. Any earlier /Parent is replaced when
        /// there is more than one part.
        /// </summary>
        internal static PdfCosDictionary ExpandDottedName(PdfCosDictionary dictionary)
        {
            String[] nameParts = dictionary.GetString("/T", "").Split(new char[] { '.' });

            PdfCosDictionary root = dictionary;

            dictionary[PdfNames.T] = new PdfCosString(nameParts[(nameParts.Length - 1)]);

            for (int i = (nameParts.Length - 2); i >= 0; i--)
            {
                PdfCosDictionaryContainer parent = new PdfCosDictionaryContainer();

                parent[PdfNames.T] = new PdfCosString(nameParts[i]);

                root[PdfNames.Parent] = parent;

                PdfCosArray kids = new PdfCosArray();

                kids.Add(root);

                parent[PdfNames.Kids] = kids;

                root = parent;

            }

            return root;
        }

        /// <summary>
        /// Reads the type from the field's own /FT and /Ff. When that gives Unknown, it tries the
        /// direct parent once and takes the parent's /T as the name as well. The typed object still
        /// receives this dictionary, not the parent.
        /// </summary>
        internal static Forms.PdfField CreateField(PdfCosDictionary dictionary, bool hasMergedWidget)
        {
            String name = dictionary.GetString("/T", "");
            String fieldType = dictionary.GetString("/FT", "");
            int flags = dictionary.GetInt("/Ff", 0);

            Forms.PdfFieldType type = GetFieldType(fieldType, flags);

            if (type == Forms.PdfFieldType.Unknown)
            {
                if (dictionary[PdfNames.Parent] != null)
                {
                    PdfCosDictionary parent = dictionary[PdfNames.Parent] as PdfCosDictionary;

                    if (parent != null)
                    {
                        name = parent.GetString("/T", "");
                        fieldType = parent.GetString("/FT", "");
                        flags = parent.GetInt("/Ff", 0);
                        type = GetFieldType(fieldType, flags);
                    }

                }

            }

            // A field left without a name gets a freshly generated GUID string as its name.
            if ((name == ""))
            {
                Guid id = Guid.NewGuid();

                name = id.ToString();

            }

            Forms.PdfField field = null;

            switch (type)
            {

                case Forms.PdfFieldType.TextBox:
                    field = new Forms.PdfTextBoxField(name, dictionary, hasMergedWidget);
                    break;

                case Forms.PdfFieldType.PushButton:
                    field = new Forms.PdfPushButtonField(name, dictionary, hasMergedWidget);
                    break;

                case Forms.PdfFieldType.CheckBox:
                    field = new Forms.PdfCheckBoxField(name, dictionary, hasMergedWidget);
                    break;

                case Forms.PdfFieldType.RadioButton:
                    field = new Forms.PdfRadioButtonField(name, dictionary, hasMergedWidget);
                    break;

                case Forms.PdfFieldType.ComboBox:
                    field = new Forms.PdfComboBoxField(name, dictionary, hasMergedWidget);
                    break;

                case Forms.PdfFieldType.ListBox:
                    field = new Forms.PdfListBoxField(name, dictionary, hasMergedWidget);
                    break;

                case Forms.PdfFieldType.Signature:
                    field = new Forms.PdfSignatureField(name, dictionary, hasMergedWidget);
                    break;

                // An Unknown type gives a bare PdfField built from the name alone, without the
                // dictionary.
                case Forms.PdfFieldType.Unknown:
                    field = new Forms.PdfField(name);
                    break;
            }

            return field;

        }

        /// <summary>
        /// Maps /FT and /Ff to a field kind. For /Btn, 65536 (1 &lt;&lt; 16) means push button
        /// whatever else is set; otherwise 32768 (1 &lt;&lt; 15) separates radio button from check
        /// box. For /Ch, 131072 is the same bit as FieldFlags.Combo. Example: /Btn with /Ff 49152
        /// has 32768 set but not 65536, so it is a radio button. Any other /FT stays Unknown.
        /// </summary>
        private static Forms.PdfFieldType GetFieldType(String fieldType, int flags)
        {
            Forms.PdfFieldType type = Forms.PdfFieldType.Unknown;

            if (fieldType == "/Tx")
            {
                type = Forms.PdfFieldType.TextBox;
            }
            if ((fieldType == "/Btn" && ((flags & 65536) == 65536)))
            {
                type = Forms.PdfFieldType.PushButton;
            }
            if (((fieldType == "/Btn"
                        && ((flags & 65536) != 65536)
                        && ((flags & 32768) != 32768))))
            {
                type = Forms.PdfFieldType.CheckBox;
            }

            if (((fieldType == "/Btn"
                        && ((flags & 65536) != 65536)
                        && ((flags & 32768) == 32768))))
            {
                type = Forms.PdfFieldType.RadioButton;
            }

            if ((fieldType == "/Ch" && ((flags & 131072) == 131072)))
            {
                type = Forms.PdfFieldType.ComboBox;
            }

            if ((fieldType == "/Ch" && ((flags & 131072) != 131072)))
            {
                type = Forms.PdfFieldType.ListBox;
            }

            if ((fieldType == "/Sig"))
            {
                type = Forms.PdfFieldType.Signature;
            }

            return type;
        }

        /// <summary>
        /// Picks a font that can render the given text. Script kind 1 swaps a standard font for a
        /// TrueType one, and kinds 2 to 4 use the matching predefined font. Results are cached in
        /// fontCache under "Font:" keys, so each font is built only once per map, and are given
        /// the size of the font asked for each time.
        /// </summary>
        internal static Graphics.PdfFont SelectFont(Graphics.PdfFont font, String text, Dictionary<String, Object> fontCache)
        {
            // Empty or null text returns the font as given, without touching its size.
            Graphics.PdfFont mappedFont = font;

            if ((String.IsNullOrEmpty(text) == false))
            {

                int fontType = TextLayoutHelper.GetScriptKind(text);

                switch (fontType)
                {
                    case 1:
                        {
                            PdfStandardFont standardFont = font as PdfStandardFont;
                            if (standardFont != null)
                            {
                                // Faces other than the three listed fall back to the Arial system
                                // font.
                                String fontName = "Arial";
                                switch (standardFont.FontFace)
                                {
                                    case PdfStandardFontFace.Helvetica:
                                        fontName = "Arial";
                                        break;
                                    case PdfStandardFontFace.Courier:
                                        fontName = "Courier New";
                                        break;
                                    case PdfStandardFontFace.TimesRoman:
                                        fontName = "Times New Roman";
                                        break;
                                }

                                if (fontCache.ContainsKey("Font:" + fontName))
                                {
                                    mappedFont = (fontCache["Font:" + fontName] as PdfTrueTypeFont);
                                }
                                else
                                {
                                    System.IO.Stream fontStream = OtfParser.FindSystemFontStream(fontName, 0);
                                    // When no system font stream is found, the original standard
                                    // font is kept.
                                    if (fontStream != null)
                                    {
                                        // The TrueType font is given the original font's size
                                        // before it is cached.
                                        mappedFont = new PdfTrueTypeFont(fontStream, 0, 10, true, true, (PdfTrueTypeFontFeatures)null);
                                        mappedFont.Size = font.Size;
                                        fontCache["Font:" + fontName] = mappedFont;
                                    }
                                }
                            }
                            else
                            {
                                PdfTrueTypeFont trueTypeFont = font as PdfTrueTypeFont;
                                // A simple TrueType font is swapped for its Unicode version,
                                // cached by base name without the subset tag, so subsets of one
                                // face share one entry. A TrueType font that is not simple, or any
                                // other font type, is kept.
                                if (trueTypeFont != null && trueTypeFont.IsSimpleFont == true)
                                {
                                    if (fontCache.ContainsKey("Font:" + trueTypeFont.BaseFontNameWithoutSubsetTag))
                                    {
                                        mappedFont = (fontCache["Font:" + trueTypeFont.BaseFontNameWithoutSubsetTag] as PdfTrueTypeFont);
                                    }
                                    else
                                    {
                                        mappedFont = trueTypeFont.CreateUnicodeFont();
                                        fontCache["Font:" + trueTypeFont.BaseFontNameWithoutSubsetTag] = mappedFont;
                                    }
                                }
                            }
                            break;
                        }

                    case 2:
                        {
                            // A font whose Encoding is already a Queue is kept as it is.
                            if (font.Encoding != null && font.Encoding is IdentityEncoding)
                            {
                                mappedFont = font;
                            }
                            else if (fontCache.ContainsKey("Font:HanyangSystemsGothicMedium"))
                            {
                                mappedFont = (fontCache["Font:HanyangSystemsGothicMedium"] as CjkStandardFont);
                            }
                            else
                            {
                                mappedFont = new CjkStandardFont(CjkFontFace.HYGoThicMedium, font.Size);
                                fontCache["Font:HanyangSystemsGothicMedium"] = mappedFont;
                            }

                            break;
                        }

                    case 3:
                        {
                            if (font.Encoding != null && font.Encoding is IdentityEncoding)
                            {
                                mappedFont = font;
                            }
                            else if (fontCache.ContainsKey("Font:SinoTypeSongLight"))
                            {
                                mappedFont = (fontCache["Font:SinoTypeSongLight"] as CjkStandardFont);
                            }
                            else
                            {
                                mappedFont = new CjkStandardFont(CjkFontFace.STSongLight, font.Size);
                                fontCache["Font:SinoTypeSongLight"] = mappedFont;
                            }

                            break;
                        }

                    case 4:
                        {
                            if (font.Encoding != null && font.Encoding is IdentityEncoding)
                            {
                                mappedFont = font;
                            }
                            else if (fontCache.ContainsKey("Font:KozMinProVIRegular"))
                            {
                                mappedFont = (fontCache["Font:KozMinProVIRegular"] as CjkStandardFont);
                            }
                            else
                            {
                                mappedFont = new CjkStandardFont(CjkFontFace.KozMinPr6NRegular, font.Size);
                                fontCache["Font:KozMinProVIRegular"] = mappedFont;
                            }

                            break;
                        }
                }

                // Cached fonts are the same objects across calls, so each call resets the shared
                // object's size to the size asked for now.
                mappedFont.Size = font.Size;
            }

            return mappedFont;
        }

        /// <summary>
        /// Returns the normal appearance stream of a widget. When /AP is missing and an annotation
        /// is given, the appearance is built through the annotation first. With a non-empty /AS,
        /// the stream is the /N entry named by that state; for example, /AS /On picks /N /On. The
        /// result is null unless the object reached is a stream.
        /// </summary>
        internal static Core.Cos.PdfCosStream GetNormalAppearanceStream(Annotations.PdfAnnotation annotation, PdfCosDictionary dictionary)
        {
            PdfCosStream stream = null;

            PdfCosDictionary appearance = dictionary[PdfNames.AP] as PdfCosDictionary;

            if (appearance == null)
            {
                if (annotation != null)
                {
                    annotation.BuildAppearance();
                    appearance = dictionary[PdfNames.AP] as PdfCosDictionary;
                }
            }

            if (appearance != null)
            {
                PdfCosDictionary normal = appearance[PdfNames.N] as PdfCosDictionary;

                String state = dictionary.GetKeyValueAsString(PdfNames.AS, "");

                if (state != "")
                {
                    if (normal != null)
                    {
                        normal = normal[state] as PdfCosDictionary;
                    }
                }

                stream = normal as PdfCosStream;
            }

            if (stream != null)
            {
                // Marking it /Form lets it be drawn with the Do operator as a form XObject.
                stream[PdfNames.Subtype] = PdfNames.Form;
            }

            return stream;
        }

        /// <summary>
        /// Paints the widget's normal appearance into the given page content stream, scaled into
        /// /Rect, and registers it under a new /An name in the page's XObject resources. It returns
        /// without drawing when /Rect is missing or not four numbers, when no appearance stream
        /// exists, or when the rectangle has zero width or height.
        /// </summary>
        internal static void FlattenAnnotation(Annotations.PdfAnnotation annotation, PdfCosDictionary dictionary, System.IO.Stream stream, bool skipEmptyTextFields)
        {
            // When skipEmptyTextFields is true, a text field whose value is empty is flattened only if
            // its /MK entry has a background or border colour. Otherwise nothing would be drawn,
            // so the method returns early.
            if ((skipEmptyTextFields))
            {

                String fieldType = "";

                bool inheritsFromParent = false;
                // /FT and /V are looked up on the widget and at most one parent level up.
                if ((dictionary[PdfNames.FT] != null))
                {

                    fieldType = dictionary.GetKeyValueAsString(PdfNames.FT, "");

                }
                else
                {

                    PdfCosDictionary parent = dictionary[PdfNames.Parent] as PdfCosDictionary;

                    if ((parent != null))
                    {

                        fieldType = parent.GetKeyValueAsString(PdfNames.FT, "");

                        inheritsFromParent = true;

                    }

                }

                if ((fieldType == "/Tx"))
                {

                    String value = "";

                    if ((dictionary[PdfNames.V] != null))
                    {

                        value = dictionary.GetKeyValueAsString(PdfNames.V, "");


                        if ((value == "" & inheritsFromParent))
                        {

                            value = (dictionary[PdfNames.Parent] as PdfCosDictionary).GetKeyValueAsString(PdfNames.V, "");

                        }

                    }
                    else if ((inheritsFromParent))
                    {

                        value = (dictionary[PdfNames.Parent] as PdfCosDictionary).GetKeyValueAsString(PdfNames.V, "");

                    }

                    if ((value == ""))
                    {

                        PdfCosDictionary appearanceCharacteristics = dictionary[PdfNames.MK] as PdfCosDictionary;

                        if ((appearanceCharacteristics == null))
                        {

                            return;
                        }

                        PdfCosArray background = appearanceCharacteristics[PdfNames.BG] as PdfCosArray;

                        PdfCosArray border = appearanceCharacteristics[PdfNames.BC] as PdfCosArray;

                        if ((background == null && border == null))
                        {

                            return;
                        }

                    }

                }

            }

            var rect = dictionary[PdfNames.Rect] as PdfCosArray;

            if ((rect == null || rect.Length != 4))
            {

                return;
            }

            double x1 = rect.GetElementAsNumber(0);
            double y1 = rect.GetElementAsNumber(1);
            double x2 = rect.GetElementAsNumber(2);
            double y2 = rect.GetElementAsNumber(3);
            // Rect corners can come in any order. Example: [100 700 50 650] gives left 50, bottom
            // 650, width 50 and height 50.
            double left = Math.Min(x1, x2);
            double bottom = Math.Min(y1, y2);
            double width = Math.Abs((x2 - x1));
            double height = Math.Abs((y2 - y1));

            PdfCosStream appearanceStream = GetNormalAppearanceStream(annotation, dictionary);

            if (((appearanceStream != null) && (width > 0) && (height > 0)))
            {

                var page = dictionary[PdfNames.P] as PdfCosDictionary;
                var resources = page[PdfNames.Resources] as PdfCosDictionary;
                // Without page /Resources, the nearest ancestor's resources in the page tree are
                // used, so the XObject entry goes into that inherited dictionary. A new dictionary
                // is made on the page only when no ancestor has one, and a node whose /Parent is
                // itself ends the climb.
                if (resources == null)
                {
                    var node = page;
                    var inheritedResources = (node[PdfNames.Resources] as PdfCosDictionary);
                    while (inheritedResources == null)
                    {
                        node = node[PdfNames.Parent] != node ? node[PdfNames.Parent] as PdfCosDictionary : null;
                        if (node == null)
                        {
                            break;
                        }
                        inheritedResources = (node[PdfNames.Resources] as PdfCosDictionary);
                    }

                    if (inheritedResources == null)
                    {
                        resources = new PdfCosDictionary();
                        page[PdfNames.Resources] = resources;
                    }
                    else
                    {
                        resources = inheritedResources;
                    }
                }

                var xObjects = resources[PdfNames.XObject] as PdfCosDictionary;

                if (xObjects == null)
                {
                    xObjects = new PdfCosDictionary();
                    resources[PdfNames.XObject] = xObjects;
                }

                double[] matrixValues = null;

                PdfMatrix matrix = new PdfMatrix();

                PdfCosArray matrixArray = appearanceStream[PdfNames.Matrix] as PdfCosArray;

                if (matrixArray != null)
                {
                    // A /Matrix shorter than six numbers is padded with zeros, and the padded
                    // array is written back to the stream.
                    matrixValues = matrixArray.GetDoubleArray();
                    if (matrixValues.Length < 6)
                    {
                        var padded = new double[6];
                        Array.Copy(matrixValues, padded, matrixValues.Length);
                        matrixValues = padded;
                        appearanceStream[PdfNames.Matrix] = new PdfCosArray(matrixValues);
                    }
                    matrix = new PdfMatrix(matrixValues[0], matrixValues[1], matrixValues[2], matrixValues[3], matrixValues[4], matrixValues[5]);
                }

                PdfCosArray bbox = appearanceStream[PdfNames.BBox] as PdfCosArray;

                if (bbox == null)
                {
                    // A missing /BBox is set to the unit square and stored on the stream.
                    bbox = new PdfCosArray(new double[] { 0, 0, 1, 1 });
                    appearanceStream[PdfNames.BBox] = bbox;
                }

                double[] bounds = bbox.GetDoubleArray();

                // The box is mapped through /Matrix, then scaled and moved to fill the widget
                // rectangle. Example: an identity matrix, /BBox [0 0 200 100] and a rect at left
                // 50, bottom 650, width 100, height 50 give scale 0.5 on both axes and offset (50,
                // 650). A box of zero width or height gets scale 0 on that axis.
                bounds = matrix.TransformRectangle(bounds[0], bounds[1], bounds[2], bounds[3]);

                double scaleX = ((bounds[2] == bounds[0]) ? 0 : (width / (bounds[2] - bounds[0])));

                double scaleY = ((bounds[3] == bounds[1]) ? 0 : (height / (bounds[3] - bounds[1])));

                double offsetX = (left - (bounds[0] * scaleX));

                double offsetY = (bottom - (bounds[1] * scaleY));

                // Appending at the end keeps the existing content, and q and Q keep the cm
                // transform from affecting anything drawn later.
                stream.Seek(0, System.IO.SeekOrigin.End);

                PdfTokenWriter.WriteText(stream, "q ");
                PdfTokenWriter.WriteNumbers(stream, new double[] { scaleX, 0, 0, scaleY, offsetX, offsetY });

                PdfTokenWriter.WriteText(stream, " cm ");

                // Picks the first free name counting from /An1; if /An1 and /An2 are taken, /An3
                // is used.
                int index = 1;

                String xObjectName = "/An" + index.ToString();

                while (xObjects[xObjectName] != null)
                {
                    index += 1;
                    xObjectName = "/An" + index.ToString();
                }
                PdfTokenWriter.WriteText(stream, (xObjectName + " Do Q\n"));

                xObjects[xObjectName] = appearanceStream;
            }
        }
    }

}
