/*
 * Models a check box widget over its PDF annotation dictionary. Its on-state name is the first key
 * other than /Off in the normal appearance dictionary, or an index into an /Opt array kept on the
 * widget or its parent. Checked reads and writes /AS on each sibling widget of the same field,
 * matching them by export value, and keeps the field's /V in step. The six appearance properties
 * keep cached appearances aligned with the /N, /R and /D subdictionaries of /AP through
 * SetAppearanceStream. LoadAppearance fills those caches from an existing file, and
 * BuildAppearance regenerates only the two normal-state streams.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
using System;
using System.Globalization;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents the check box field widget.
    /// </summary>
    public class PdfCheckWidget
        : PdfFieldWidget
    {
        /// <summary>
        /// Visual appearance of the checkbox widget, when unchecked. Default value: null.
        /// </summary>
        private PdfAnnotationAppearance uncheckedNormalAppearance;

        /// <summary>
        /// Visual appearance of the check widget, when checked, mouse pointer is over the widget. Default value: null.
        /// </summary>
        private PdfAnnotationAppearance checkedRolloverAppearance;

        /// <summary>
        /// Visual appearance of the check widget, when unchecked, mouse pointer is over the widget. Default value: null.
        /// </summary>
        private PdfAnnotationAppearance uncheckedRolloverAppearance;

        /// <summary>
        /// Visual appearance of the check widget, when checked, mouse pointer is down on the widget. Default value: null.
        /// </summary>
        private PdfAnnotationAppearance checkedDownAppearance;

        /// <summary>
        /// Visual appearance of the check widget, when unchecked, mouse pointer is down on the widget. Default value: null.
        /// </summary>
        private PdfAnnotationAppearance uncheckedDownAppearance;

        /// <summary>
        /// Stays -1 when the on-state name is the escaped export value itself. Otherwise it is the
        /// position in exportOptions that both names the on-state and holds the export string.
        /// OnStateName, Checked and the ExportValue setter all branch on this sentinel.
        /// </summary>
        private int optionIndex;
        /// <summary>
        /// The /Opt array found when the widget was loaded. The ExportValue setter writes into it
        /// in place when optionIndex is set, so the change lands in the document's array.
        /// </summary>
        private PdfCosArray exportOptions;
        /// <summary>
        /// The unescaped export value, without a leading slash. It defaults to "Yes" until the
        /// constructor finds an on-state key in an existing appearance dictionary.
        /// </summary>
        protected string exportValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCheckWidget"/>.
        /// </summary>
        public PdfCheckWidget()
        {
            // A new widget starts with on-state "Yes" and no option index, so OnStateName yields
            // "/Yes".
            exportValue = "Yes";
            optionIndex = -1;
        }

        /// <summary>
        /// Recovers the export value from a loaded widget's /AP /N keys. For example, keys "/Off"
        /// and "/0" together with /Opt ["Apple"] give exportValue "Apple" and optionIndex 0. Keys
        /// "/Off" and "/Yes" with no /Opt give exportValue "Yes" and optionIndex -1.
        /// </summary>
        internal PdfCheckWidget(PdfCosDictionary widgetDictionary)
            : base(widgetDictionary)
        {
            // Same defaults as the public constructor; they remain if /AP or /N is missing or
            // holds only /Off.
            exportValue = "Yes";
            optionIndex = -1;

            PdfCosDictionary apearnceDictionary = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
            if (apearnceDictionary != null)
            {
                PdfCosDictionary normapAppearanceDictinary = apearnceDictionary[PdfNames.N] as PdfCosDictionary;
                if (normapAppearanceDictinary != null)
                {
                    foreach (string key in normapAppearanceDictinary.Keys)
                    {
                        // Only the first non-/Off key is used; every path through this block ends
                        // in break, so later keys are ignored.
                        if (key != "/Off")
                        {
                            // The key includes the leading slash and may carry name escapes, so
                            // both are removed before it becomes the export value.
                            exportValue = PdfSyntaxHelper.UnescapeName(key.Substring(1));

                            // /Opt is looked up on the widget first and then on its parent field
                            // dictionary.
                            exportOptions = AnnotationDictionary[PdfNames.Opt] as PdfCosArray;
                            if (exportOptions == null)
                            {
                                PdfCosDictionary form = AnnotationDictionary[PdfNames.Parent] as PdfCosDictionary;
                                if (form != null)
                                {
                                    exportOptions = form[PdfNames.Opt] as PdfCosArray;
                                }
                            }
                            // Without an /Opt array, the state name itself is the export value and
                            // optionIndex stays -1.
                            if (exportOptions == null)
                            {
                                break;
                            }
                            int num = -1;
                            // A state name that is not an integer in the invariant culture cannot
                            // index /Opt, so it stays the export value. A name such as "/Yes"
                            // stops here.
                            if (!int.TryParse(exportValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out num))
                            {
                                break;
                            }
                            // An index past the end of /Opt leaves the raw number as the export
                            // value with no option index.
                            if (num >= exportOptions.Length)
                            {
                                break;
                            }
                            exportValue = exportOptions.GetElementAsString(num);
                            // From here on the state name is "/" plus this index rather than the
                            // export string.
                            optionIndex = num;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the slash-prefixed name this widget uses for its checked state in /AS and in the
        /// appearance dictionaries. Export value "A B" produces the escaped form of "A B" after the
        /// slash, while option index 2 produces "/2".
        /// </summary>
        internal string OnStateName
        {
            get
            {
                string stateName = "";
                if (optionIndex == -1)
                {
                    stateName = "/" + PdfSyntaxHelper.EscapeName(ExportValue);
                }
                else
                {
                    stateName = "/" + optionIndex.ToString();
                }
                return stateName;
            }
        }

        /// <summary>
        /// Reads the widget's /AS entry. A widget with no /AS counts as "/Off".
        /// </summary>
        internal string AppearanceState
        {
            get
            {
                return AnnotationDictionary.GetString("/AS", "/Off");
            }
            set
            {
                // Writing an unchanged value is skipped, so the widget's /V is not rewritten
                // needlessly.
                if (value != AppearanceState)
                {
                    AnnotationDictionary[PdfNames.AS] = new PdfCosName(value);
                    // /V on the widget dictionary is mirrored only when it is already present and
                    // non-empty; no /V is ever created here.
                    if (AnnotationDictionary.GetString("/V", "") != "")
                    {
                        AnnotationDictionary[PdfNames.V] = new PdfCosName(value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the check style for a check box field widget.
        /// </summary>
        public PdfCheckStyle CheckStyle
        {
            get
            {
                // Maps the /MK /CA caption string to a style. A missing /MK, a missing /CA or any
                // other string yields Unknown.
                PdfCheckStyle useFillPattern = PdfCheckStyle.Unknown;
                PdfCosDictionary dictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                if (dictionary != null)
                {
                    string text = dictionary.GetString("/CA", "");
                    if (text == "4")
                    {
                        useFillPattern = PdfCheckStyle.Check;
                    }
                    else if (text == "l")
                    {
                        useFillPattern = PdfCheckStyle.Circle;
                    }
                    else if ((text == "8" || text == "6") || text == "7")
                    {
                        useFillPattern = PdfCheckStyle.Cross;
                    }
                    else if (text == "u")
                    {
                        useFillPattern = PdfCheckStyle.Diamond;
                    }
                    else if (text == "n")
                    {
                        useFillPattern = PdfCheckStyle.Square;
                    }
                    else if (text == "H")
                    {
                        useFillPattern = PdfCheckStyle.Star;
                    }
                }
                return useFillPattern;
            }
            set
            {
                // Any known style is stored as its caption code in /MK, and /MK is created if it
                // is absent.
                if (value != PdfCheckStyle.Unknown)
                {
                    PdfCosDictionary dictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (dictionary == null)
                    {
                        dictionary = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.MK] = dictionary;
                    }
                    // The default "4" also covers any enum value not matched below, so such a
                    // value is stored as Check.
                    string text = "4";
                    if (value == PdfCheckStyle.Check)
                    {
                        text = "4";
                    }
                    else if (value == PdfCheckStyle.Circle)
                    {
                        text = "l";
                    }
                    else if (value == PdfCheckStyle.Cross)
                    {
                        text = "8";
                    }
                    else if (value == PdfCheckStyle.Diamond)
                    {
                        text = "u";
                    }
                    else if (value == PdfCheckStyle.Square)
                    {
                        text = "n";
                    }
                    else if (value == PdfCheckStyle.Star)
                    {
                        text = "H";
                    }
                    dictionary[PdfNames.CA] = new PdfCosString(text);
                }
                else
                {
                    // Unknown clears /CA. It drops /MK as well if that leaves it empty, so no
                    // empty dictionary remains.
                    PdfCosDictionary dictionary2 = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (dictionary2 != null)
                    {
                        dictionary2[PdfNames.CA] = null;
                        if (dictionary2.Count == 0)
                        {
                            AnnotationDictionary[PdfNames.MK] = null;
                        }
                    }
                }
                // Both branches regenerate the normal appearances so the drawn mark follows the
                // new style. BuildAppearance does nothing while the widget has no page rectangle.
                BuildAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the export value a selected check box.
        /// </summary>
        public string ExportValue
        {
            set
            {
                // This guard tests the incoming value.
                if(value == null || value.Length == 0)
                {
                    throw new ArgumentException("ExportValue cannot be null or an empty string for a check widget.");
                }

                // Without an option index the state name is the export value, so the /N stream
                // stored under the old name has to move to the new name. The old key is computed
                // before exportValue is overwritten for that reason.
                if (optionIndex == -1)
                {
                    string apearnceKey = PdfSyntaxHelper.EscapeName(exportValue);
                    apearnceKey = "/" + apearnceKey;
                    exportValue = value;

                    PdfCosDictionary apearnceDictionary = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
                    if (apearnceDictionary != null)
                    {
                        PdfCosDictionary normalAppearanceDictinary = apearnceDictionary[PdfNames.N] as PdfCosDictionary;
                        if (normalAppearanceDictinary != null)
                        {
                            PdfCosObject normalCosObject = normalAppearanceDictinary[apearnceKey];
                            // The entry is removed and then re-added under the new escaped key.
                            // Only /N is rekeyed; /R, /D and /AS are not touched here.
                            normalAppearanceDictinary.RemoveKey(apearnceKey);

                            apearnceKey = PdfSyntaxHelper.EscapeName(exportValue);
                            apearnceKey = "/" + apearnceKey;

                            normalAppearanceDictinary[apearnceKey] = normalCosObject;
                        }
                    }
                }
                else
                {
                    // With an option index the state name "/index" does not change, so only the
                    // /Opt string is replaced and no appearance key moves.
                    exportValue = value;
                    exportOptions[optionIndex] = new PdfCosString(value);
                }
            }
            get
            {
                return exportValue;
            }
        }

        /// <summary>
        /// Gets or sets the value determines whether checkbox widget is checked.
        /// </summary>
        public bool Checked
        {
            get
            {
                // Compares /AS with the same name form that OnStateName produces for this widget:
                // the export value or the option index, each after a slash.
                if (optionIndex == -1)
                {
                    return AppearanceState == "/" + ExportValue;
                }
                return AppearanceState == "/" + optionIndex.ToString();
            }
            set
            {
                // Field values live on the dictionary that carries the name /T. When the field
                // dictionary has an empty or missing /T, its /Parent is used instead.
                PdfCosDictionary dictionary = Field.FieldDictionary;
                if (dictionary.GetString("/T", "") == "")
                {
                    dictionary = dictionary[PdfNames.Parent] as PdfCosDictionary;
                }
                if (value)
                {
                    // /V is reset first, so it stays /Off if no widget matches. Otherwise it ends
                    // as the on-state of the last matching widget in the loop.
                    dictionary[PdfNames.V] = PdfNames.Off;
                    for (int i = 0; i < Field.Widgets.Count; i++)
                    {
                        PdfCheckWidget item = Field.Widgets[i] as PdfCheckWidget;
                        // Every widget of the field that shares this export value turns on
                        // together, and the others are forced off. Widgets A, B and A with value A
                        // checked give on, off, on.
                        if (item.ExportValue == ExportValue)
                        {
                            // OnStateName is unescaped before being stored as a name object, which
                            // matches how the constructor read the key.
                            item.AppearanceState = PdfSyntaxHelper.UnescapeName(item.OnStateName);
                            dictionary[PdfNames.V] = new PdfCosName(item.AppearanceState);
                        }
                        else
                        {
                            item.AppearanceState = "/Off";
                        }
                    }
                }
                else
                {
                    // Unchecking turns off only the widgets sharing this export value and leaves
                    // any others as they are.
                    for (int j = 0; j < Field.Widgets.Count; j++)
                    {
                        PdfCheckWidget item2 = Field.Widgets[j] as PdfCheckWidget;
                        if (item2.ExportValue == ExportValue)
                        {
                            // /V is cleared only when it names the state being turned off, so a
                            // value held by a different export value survives.
                            if (dictionary.GetString("/V", "") == item2.AppearanceState)
                            {
                                dictionary[PdfNames.V] = PdfNames.Off;
                            }
                            item2.AppearanceState = "/Off";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the visual appearance of the normal state of the checkbox widget, when checked.
        /// </summary>
        public PdfAnnotationAppearance CheckedStateNormalAppearance
        {
            // Backed by the inherited appearance field, which LoadAppearance and BuildAppearance
            // also assign. It is stored in /N under the current on-state name.
            get
            {
                return appearance;
            }
            set
            {
                // Each appearance setter compares by reference and skips the write when the same
                // object is assigned again. Assigning null removes the stream from /AP.
                if (appearance != value)
                {
                    appearance = value;
                    SetAppearanceStream("/N", OnStateName, appearance);
                }
            }
        }

        /// <summary>
        /// Gets or sets the visual appearance of the normal state of the check widget, when unchecked.
        /// </summary>
        public PdfAnnotationAppearance UncheckedStateNormalAppearance
        {
            get
            {
                return uncheckedNormalAppearance;
            }
            set
            {
                if (uncheckedNormalAppearance != value)
                {
                    uncheckedNormalAppearance = value;
                    SetAppearanceStream("/N", "/Off", uncheckedNormalAppearance);
                }
            }
        }

        /// <summary>
        /// Gets or sets the visual appearance of the rollover state of the checkbox widget, when checked.
        /// </summary>
        public PdfAnnotationAppearance CheckedStateRolloverAppearance
        {
            get
            {
                return checkedRolloverAppearance;
            }
            set
            {
                if (checkedRolloverAppearance != value)
                {
                    checkedRolloverAppearance = value;
                    SetAppearanceStream("/R", OnStateName, checkedRolloverAppearance);
                }
            }
        }

        /// <summary>
        /// Gets or sets the visual appearance of the rollover state of the check widget, when unchecked.
        /// </summary>
        public PdfAnnotationAppearance UncheckedStateRolloverAppearance
        {
            get
            {
                return uncheckedRolloverAppearance;
            }
            set
            {
                if (uncheckedRolloverAppearance != value)
                {
                    uncheckedRolloverAppearance = value;
                    SetAppearanceStream("/R", "/Off", uncheckedRolloverAppearance);
                }
            }
        }

        /// <summary>
        /// Gets or sets the visual appearance of the down state of the check widget, when checked.
        /// </summary>
        public PdfAnnotationAppearance CheckedStateDownAppearance
        {
            get
            {
                return checkedDownAppearance;
            }
            set
            {
                if (checkedDownAppearance != value)
                {
                    checkedDownAppearance = value;
                    SetAppearanceStream("/D", OnStateName, checkedDownAppearance);
                }
            }
        }

        /// <summary>
        /// Gets or sets the visual appearance of the down state of the check widget, when unchecked.
        /// </summary>
        public PdfAnnotationAppearance UncheckedStateDownAppearance
        {
            get
            {
                return uncheckedDownAppearance;
            }
            set
            {
                if (uncheckedDownAppearance != value)
                {
                    uncheckedDownAppearance = value;
                    SetAppearanceStream("/D", "/Off", uncheckedDownAppearance);
                }
            }
        }

        /// <summary>
        /// Writes or removes one stream in /AP under the given appearance type (/N, /R or /D) and
        /// state name. The state name must start with a slash; that character is stripped, the rest
        /// escaped, and the slash re-added.
        /// </summary>
        private void SetAppearanceStream(string appearanceType, string stateName, PdfAnnotationAppearance stateAppearance)
        {
            stateName = stateName.Substring(1);
            stateName = PdfSyntaxHelper.EscapeName(stateName);
            stateName = "/" + stateName;
            if (stateAppearance != null)
            {
                // The /AP dictionary and the per-type subdictionary are created on demand, so the
                // first appearance assigned builds the whole path.
                PdfCosDictionary dictionary = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
                if (dictionary == null)
                {
                    dictionary = new PdfCosDictionary();
                    AnnotationDictionary[PdfNames.AP] = dictionary;
                }
                PdfCosDictionary dictionary2 = dictionary[appearanceType] as PdfCosDictionary;
                if (dictionary2 == null)
                {
                    dictionary2 = new PdfCosDictionary();
                    dictionary[appearanceType] = dictionary2;
                }
                // The dictionary stores the appearance's own stream container. Later drawing into
                // that appearance changes what the file holds.
                dictionary2[stateName] = stateAppearance.ContentStreamContainer;
            }
            else
            {
                PdfCosDictionary dictionary3 = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
                if (dictionary3 != null)
                {
                    PdfCosDictionary dictionary4 = dictionary3[appearanceType] as PdfCosDictionary;
                    if (dictionary4 != null)
                    {
                        // After a removal an empty subdictionary is dropped, but /AP itself is
                        // left in place even if it becomes empty.
                        dictionary4.RemoveKey(stateName);
                        if (dictionary4.Count == 0)
                        {
                            dictionary3.RemoveKey(appearanceType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps existing /N, /R and /D streams into the cached appearances. The fields are
        /// assigned directly rather than through the properties, so SetAppearanceStream does not
        /// write them back.
        /// </summary>
        internal override void LoadAppearance()
        {
            PdfCosDictionary dictionary = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
            if (dictionary != null)
            {
                PdfCosDictionary dictionary2 = dictionary[PdfNames.N] as PdfCosDictionary;
                if (dictionary2 != null)
                {
                    // /Off fills the unchecked cache and every other key fills the checked cache.
                    // If several non-/Off keys exist, the last one enumerated is the one kept.
                    foreach (string key in dictionary2.Keys)
                    {
                        if (key == "/Off")
                        {
                            PdfCosStream stream = dictionary2[key] as PdfCosStream;
                            if (stream != null)
                            {
                                uncheckedNormalAppearance = new PdfAnnotationAppearance(stream);
                                // Each loaded stream is flagged unmodified so that wrapping it
                                // does not count as a change to the document.
                                uncheckedNormalAppearance.ContentStreamContainer.IsModified = false;
                            }
                        }
                        else
                        {
                            PdfCosStream stream2 = dictionary2[key] as PdfCosStream;
                            if (stream2 != null)
                            {
                                appearance = new PdfAnnotationAppearance(stream2);
                                appearance.ContentStreamContainer.IsModified = false;
                            }
                        }
                    }
                }
                // The rollover dictionary is read with the same /Off versus on-state split as /N.
                PdfCosDictionary dictionary3 = dictionary[PdfNames.R] as PdfCosDictionary;
                if (dictionary3 != null)
                {
                    foreach (string key2 in dictionary3.Keys)
                    {
                        if (key2 == "/Off")
                        {
                            PdfCosStream stream3 = dictionary3[key2] as PdfCosStream;
                            if (stream3 != null)
                            {
                                uncheckedRolloverAppearance = new PdfAnnotationAppearance(stream3);
                                uncheckedRolloverAppearance.ContentStreamContainer.IsModified = false;
                            }
                        }
                        else
                        {
                            PdfCosStream stream4 = dictionary3[key2] as PdfCosStream;
                            if (stream4 != null)
                            {
                                checkedRolloverAppearance = new PdfAnnotationAppearance(stream4);
                                checkedRolloverAppearance.ContentStreamContainer.IsModified = false;
                            }
                        }
                    }
                }
                // The down dictionary is read the same way.
                PdfCosDictionary dictionary4 = dictionary[PdfNames.D] as PdfCosDictionary;
                if (dictionary4 != null)
                {
                    foreach (string key3 in dictionary4.Keys)
                    {
                        if (key3 == "/Off")
                        {
                            PdfCosStream stream5 = dictionary4[key3] as PdfCosStream;
                            if (stream5 != null)
                            {
                                uncheckedDownAppearance = new PdfAnnotationAppearance(stream5);
                                uncheckedDownAppearance.ContentStreamContainer.IsModified = false;
                            }
                        }
                        else
                        {
                            PdfCosStream stream6 = dictionary4[key3] as PdfCosStream;
                            if (stream6 != null)
                            {
                                checkedDownAppearance = new PdfAnnotationAppearance(stream6);
                                checkedDownAppearance.ContentStreamContainer.IsModified = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Regenerates the checked and unchecked normal appearances; rollover and down streams are
        /// left as they are.
        /// </summary>
        internal override void BuildAppearance()
        {
            // A widget without a page rectangle has nothing to size its appearance from, so
            // nothing is built.
            if (PageRectangle.IsEmpty)
            {
                return;
            }
            PdfStandardRectangle widgetRectangle = PageRectangle;
            int rotation = Rotation;
            double num = widgetRectangle.Width;
            double num2 = widgetRectangle.Height;
            // At quarter-turn rotations the form's width and height are swapped. A 30 by 20 widget
            // at rotation 90 gets a 20 by 30 form, and the rotation matrix then turns it back onto
            // the page.
            if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
            {
                double num3 = num;
                num = num2;
                num2 = num3;
            }
            // Assigning through the property stores the new stream in /AP /N under the on-state
            // name before anything is drawn. The drawing then goes into that stored stream.
            CheckedStateNormalAppearance = new PdfAnnotationAppearance(num, num2);
            CheckedStateNormalAppearance.Graphics.Reset();
            PdfCosArray matrix = GetRotationMatrix();
            // The same matrix array object is put into both streams.
            appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
            DrawAppearance(appearance, "/N", true);
            // The unchecked stream is drawn the same way but without a mark, and is stored under
            // /Off.
            UncheckedStateNormalAppearance = new PdfAnnotationAppearance(num, num2);
            UncheckedStateNormalAppearance.Graphics.Reset();
            uncheckedNormalAppearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
            DrawAppearance(uncheckedNormalAppearance, "/N", false);
        }

        /// <summary>
        /// Draws the background and then the border. For a checked stream it then draws the mark
        /// inside the margins the border returns, and finally compresses and closes the graphics,
        /// so no drawing may follow this call.
        /// </summary>
        private void DrawAppearance(PdfAnnotationAppearance stateAppearance, string appearanceType, bool drawCheckMark)
        {
            DrawBackground(stateAppearance);

            // The second argument is true only for the down appearance type. BuildAppearance
            // passes "/N", so it is false there.
            double[] array = DrawBorder(stateAppearance, appearanceType == "/D");
            if (drawCheckMark)
            {
                DrawCheckMark(stateAppearance, array);
            }
            stateAppearance.Graphics.CompressAndClose();
        }

        private void DrawCheckMark(PdfAnnotationAppearance stateAppearance, double[] margins)
        {
            // The mark area is inset from each edge by that edge's border margin plus 2 units. A
            // 20 by 20 form with margins of 1 on every side gives arguments 3, 3, 17 and 17.
            PdfStandardRectangle pdfStandardRectangle = new PdfStandardRectangle(margins[0] + 2.0, margins[1] + 2.0, (stateAppearance.Width - margins[2]) - 2.0, (stateAppearance.Height - margins[3]) - 2.0);
            PdfColor pdfColor = TextColor;
            // With no text color nothing is drawn, so the checked stream shows only its background
            // and border.
            if (pdfColor != null)
            {
                // The color components are written into the shared buffer and counted, and that
                // count tells the fill and stroke operators how many operands to emit.
                int num = pdfColor.WriteComponents(doubleBuffer, 0);
                ContentOperatorWriter.SetFillColorSpace(stateAppearance.Graphics.CosContentStream.InternalStream, pdfColor.ColorSpace.Name);
                ContentOperatorWriter.SetFillColor(stateAppearance.Graphics.CosContentStream.InternalStream, pdfColor.ColorSpace, doubleBuffer, 0, num);
                ContentOperatorWriter.SetStrokeColorSpace(stateAppearance.Graphics.CosContentStream.InternalStream, pdfColor.ColorSpace.Name);
                ContentOperatorWriter.SetStrokeColor(stateAppearance.Graphics.CosContentStream.InternalStream, pdfColor.ColorSpace, doubleBuffer, 0, num);
                PdfCheckStyle checkStyle = CheckStyle;
                switch (checkStyle)
                {
                    // Moves the origin to the rectangle's upper-left corner and scales by the
                    // rectangle's size over fixed divisors. It then offsets and flips the y axis
                    // so the fixed path below lands inside the rectangle.
                    case PdfCheckStyle.Check:
                        {
                            ContentOperatorWriter.ConcatMatrix(stateAppearance.Graphics.CosContentStream.InternalStream, 1.0, 0.0, 0.0, 1.0, pdfStandardRectangle.LLX, pdfStandardRectangle.URY);
                            ContentOperatorWriter.ConcatMatrix(stateAppearance.Graphics.CosContentStream.InternalStream, pdfStandardRectangle.Width / 11.83, 0.0, 0.0, pdfStandardRectangle.Height / 11.426, 0.0, 0.0);
                            ContentOperatorWriter.ConcatMatrix(stateAppearance.Graphics.CosContentStream.InternalStream, 1.0, 0.0, 0.0, 1.0, -1.3007813, 1.4000387);
                            ContentOperatorWriter.ConcatMatrix(stateAppearance.Graphics.CosContentStream.InternalStream, 1.0, 0.0, 0.0, -1.0, 0.0, 0.0);
                            // A fixed filled path written directly as content stream operators in
                            // the transformed space. It is not scaled by any code other than the
                            // matrices above.
                            string text = "12.867188 1.4000387 m 13.130859 1.85707 l 11.414063 3.0699606 9.8232422 4.6051168 8.3583984 6.4625387 c 6.8935547 8.3199606 5.8359375 10.139297 5.1855469 11.920547 c 4.7988281 12.175429 l 4.4648438 12.392226 4.1777344 12.609023 3.9375 12.82582 c 3.8964844 12.614882 3.7822266 12.275039 3.5947266 11.806289 c 3.3925781 11.305312 l 2.953125 10.221328 2.5825195 9.4640036 2.2807617 9.0333395 c 1.9790039 8.6026754 1.6523438 8.3697653 1.3007813 8.334609 c 1.7753906 7.9010153 2.1884766 7.6842184 2.5400391 7.6842184 c 3.0263672 7.6842184 3.5595703 8.3375387 4.1396484 9.6441793 c 4.4560547 10.347304 l 5.4931641 8.4898825 6.7456055 6.778945 8.2133789 5.2144918 c 9.6811523 3.6500387 11.232422 2.3785543 12.867188 1.4000387 c f ";
                            PdfTokenWriter.WriteText(stateAppearance.Graphics.CosContentStream.InternalStream, text);
                            break;
                        }
                    // The ellipse is inscribed in the inset rectangle and filled.
                    case PdfCheckStyle.Circle:
                        ContentOperatorWriter.Ellipse(stateAppearance.Graphics.CosContentStream.InternalStream, pdfStandardRectangle.LLX, pdfStandardRectangle.LLY, pdfStandardRectangle.Width, pdfStandardRectangle.Height, 0.0);
                        ContentOperatorWriter.Fill(stateAppearance.Graphics.CosContentStream.InternalStream);
                        break;
                    // The two diagonals of the inset rectangle are stroked with a line width of 1
                    // in the stroke color set above.
                    case PdfCheckStyle.Cross:
                        ContentOperatorWriter.SetLineWidth(stateAppearance.Graphics.CosContentStream.InternalStream, 1.0);
                        ContentOperatorWriter.Line(stateAppearance.Graphics.CosContentStream.InternalStream, pdfStandardRectangle.LLX, pdfStandardRectangle.LLY, pdfStandardRectangle.URX, pdfStandardRectangle.URY);
                        ContentOperatorWriter.Line(stateAppearance.Graphics.CosContentStream.InternalStream, pdfStandardRectangle.LLX, pdfStandardRectangle.URY, pdfStandardRectangle.URX, pdfStandardRectangle.LLY);
                        ContentOperatorWriter.Stroke(stateAppearance.Graphics.CosContentStream.InternalStream);
                        break;
                    // Joins the midpoints of the four edges. Fill closes the open subpath, so no
                    // explicit close is needed.
                    case PdfCheckStyle.Diamond:
                        ContentOperatorWriter.MoveTo(stateAppearance.Graphics.CosContentStream.InternalStream, pdfStandardRectangle.LLX, pdfStandardRectangle.LLY + pdfStandardRectangle.Height / 2.0);
                        ContentOperatorWriter.LineTo(stateAppearance.Graphics.CosContentStream.InternalStream, pdfStandardRectangle.LLX + pdfStandardRectangle.Width / 2.0, pdfStandardRectangle.URY);
                        ContentOperatorWriter.LineTo(stateAppearance.Graphics.CosContentStream.InternalStream, pdfStandardRectangle.URX, pdfStandardRectangle.LLY + pdfStandardRectangle.Height / 2.0);
                        ContentOperatorWriter.LineTo(stateAppearance.Graphics.CosContentStream.InternalStream, pdfStandardRectangle.LLX + pdfStandardRectangle.Width / 2.0, pdfStandardRectangle.LLY);
                        ContentOperatorWriter.Fill(stateAppearance.Graphics.CosContentStream.InternalStream);
                        break;
                    case PdfCheckStyle.Square:
                        ContentOperatorWriter.Rectangle(stateAppearance.Graphics.CosContentStream.InternalStream, pdfStandardRectangle.LLX, pdfStandardRectangle.LLY, pdfStandardRectangle.Width, pdfStandardRectangle.Height, 0.0);
                        ContentOperatorWriter.Fill(stateAppearance.Graphics.CosContentStream.InternalStream);
                        break;
                    // Uses the same transform sequence as Check, with its own divisors and offset,
                    // before writing a fixed filled path.
                    case PdfCheckStyle.Star:
                        {
                            ContentOperatorWriter.ConcatMatrix(stateAppearance.Graphics.CosContentStream.InternalStream, 1.0, 0.0, 0.0, 1.0, pdfStandardRectangle.LLX, pdfStandardRectangle.URY);
                            ContentOperatorWriter.ConcatMatrix(stateAppearance.Graphics.CosContentStream.InternalStream, pdfStandardRectangle.Width / 11.9, 0.0, 0.0, pdfStandardRectangle.Height / 11.324, 0.0, 0.0);
                            ContentOperatorWriter.ConcatMatrix(stateAppearance.Graphics.CosContentStream.InternalStream, 1.0, 0.0, 0.0, 1.0, -1.7688802, 3.052578);
                            ContentOperatorWriter.ConcatMatrix(stateAppearance.Graphics.CosContentStream.InternalStream, 1.0, 0.0, 0.0, -1.0, 0.0, 0.0);
                            string path2 = "7.71875 3.052578 m 9.1236982 7.3774481 l 13.66862 7.3774481 l 9.9954424 10.051928 l 11.400391 14.376797 l 7.71875 11.702318 l 4.0371094 14.376797 l 5.4420571 10.051928 l 1.7688802 7.3774481 l 6.3138022 7.3774481 l f";
                            PdfTokenWriter.WriteText(stateAppearance.Graphics.CosContentStream.InternalStream, path2);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// When no font is given, ZapfDingbats is put in front of the default appearance string; a
        /// size of 0 in Tf requests automatic sizing. For example, "X" becomes "/ZapfDingbats 0 Tf
        /// X".
        /// </summary>
        internal override string BuildDefaultAppearance(PdfFont font, PdfColor color)
        {
            string text = base.BuildDefaultAppearance(font, color);
            if (font == null)
            {
                text = "/ZapfDingbats 0 Tf " + text;
            }
            return text;
        }
    }
}
