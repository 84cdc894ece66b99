/*
 * Exposes a push-button widget's settings stored in its annotation dictionary and regenerates its
 * normal appearance stream from them. The settings are the rollover and down streams under /AP,
 * the caption, icon and icon layout under /MK, the highlight mode in /H and the alignment in /Q.
 * Setters write straight into the COS dictionary, creating /AP or /MK on demand and dropping them
 * once emptied. The Caption, Icon, IconSize, IconLayout and Align setters then call
 * BuildAppearance. LoadAppearance goes the other way, wrapping streams already in the dictionary
 * into the cached fields. BuildAppearance sizes a fresh normal appearance, and ProcessFormXObject
 * paints background, border, clip, icon and caption into it.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a PDF pushbutton field widget.
    /// </summary>
    public class PdfPushButtonWidget : PdfFieldWidget
    {
        /// <summary>
        /// Cached wrapper for the /AP /R stream, filled by LoadAppearance or by the
        /// RolloverAppearance setter; null when no such stream exists.
        /// </summary>
        private PdfAnnotationAppearance _rolloverAppearance;
        /// <summary>
        /// Cached wrapper for the /AP /D stream, filled the same way as the rollover field.
        /// </summary>
        private PdfAnnotationAppearance _downAppearance;
        /// <summary>
        /// Icon form XObject backing /MK /I; ProcessFormXObject draws it only while this is
        /// non-null.
        /// </summary>
        private PdfFormXObject _icon;
        /// <summary>
        /// Size the icon is drawn at, which is kept apart from the icon's own dimensions. It is
        /// seeded from the icon when null, and also when zero by zero in the Icon setter.
        /// </summary>
        private PdfSize _iconSize;

        /// <summary>
        /// Initializes new instance of PdfPushButtonWidget class.
        /// </summary>
        public PdfPushButtonWidget()
            :
        base()
        {
        }

        /// <summary>
        /// Wraps an existing widget dictionary; the cached appearance and icon fields stay null
        /// until LoadAppearance fills them.
        /// </summary>
        internal PdfPushButtonWidget(PdfCosDictionary widgetDictionary)
            :
        base(widgetDictionary)
        {
        }

        /// <summary>
        /// Null when the owning field is not a push-button field.
        /// </summary>
        internal PdfPushButtonField PushButtonField
        {
            get
            {
                return Field as PdfPushButtonField;
            }
        }

        /// <summary>
        /// Gets or sets rollover appearance of the push button widget.
        /// </summary>
        public PdfAnnotationAppearance RolloverAppearance
        {
            get
            {
                return _rolloverAppearance;
            }
            // Assigning an appearance stores its stream container under /AP /R. Null removes /R
            // and also removes /AP once that dictionary is left empty. No appearance rebuild
            // follows.
            set
            {
                if (_rolloverAppearance != value)
                {
                    _rolloverAppearance = value;

                    // The /AP dictionary is created on first use, so a widget without appearances
                    // gains one here.
                    if (_rolloverAppearance != null)
                    {
                        PdfCosDictionary appearanceContainer = this.CosDictionary[PdfNames.AP] as PdfCosDictionary;

                        if (appearanceContainer == null)
                        {
                            appearanceContainer = new PdfCosDictionary();
                            this.CosDictionary[PdfNames.AP] = appearanceContainer;
                        }

                        appearanceContainer[PdfNames.R] = _rolloverAppearance.ContentStreamContainer;
                    }
                    else
                    {
                        // Clearing leaves any /N or /D entries in place; /AP itself goes only when
                        // its Count drops to 0.
                        PdfCosDictionary appearanceContainer = this.CosDictionary[PdfNames.AP] as PdfCosDictionary;

                        if (appearanceContainer != null)
                        {
                            appearanceContainer[PdfNames.R] = null;
                            if (appearanceContainer.Count == 0)
                            {
                                this.CosDictionary[PdfNames.AP] = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets pushed down appearance of the of the push button widget.
        /// </summary>
        public PdfAnnotationAppearance DownAppearance
        {
            get
            {
                return _downAppearance;
            }
            // Same scheme as RolloverAppearance, but under the /D key of /AP.
            set
            {
                if (_downAppearance != value)
                {
                    _downAppearance = value;

                    if (_downAppearance != null)
                    {
                        PdfCosDictionary appearanceContainer = this.CosDictionary[PdfNames.AP] as PdfCosDictionary;

                        if (appearanceContainer == null)
                        {
                            appearanceContainer = new PdfCosDictionary();
                            this.CosDictionary[PdfNames.AP] = appearanceContainer;
                        }

                        appearanceContainer[PdfNames.D] = _downAppearance.ContentStreamContainer;

                    }
                    else
                    {
                        PdfCosDictionary appearanceContainer = this.CosDictionary[PdfNames.AP] as PdfCosDictionary;

                        if (appearanceContainer != null)
                        {
                            appearanceContainer[PdfNames.D] = null;

                            if (appearanceContainer.Count == 0)
                            {
                                this.CosDictionary[PdfNames.AP] = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets highlight mode of the for the push button widget.
        /// </summary>
        public PdfPushButtonHighlightMode HighlightMode
        {
            get
            {
                PdfPushButtonHighlightMode highlightMode = PdfPushButtonHighlightMode.None;

                // A missing /H reads as an empty string, and like any unlisted name it falls
                // through to None.
                string mode = this.CosDictionary.GetString("/H", "");

                switch (mode)
                {
                    case "/I":
                        highlightMode = PdfPushButtonHighlightMode.Invert;
                        break;
                    case "/O":
                        highlightMode = PdfPushButtonHighlightMode.Outline;
                        break;
                    case "/P":
                        highlightMode = PdfPushButtonHighlightMode.Push;
                        break;
                }

                return highlightMode;
            }
            set
            {
                // The name written is a slash plus the first letter of the enum member's name. For
                // example, Outline becomes "/O", and None becomes "/N", which the getter reads
                // back as None through its default.
                this.CosDictionary[PdfNames.H] = new PdfCosName("/" + value.ToString().Substring(0, 1));
            }
        }


        /// <summary>
        /// Gets or sets caption of the push button widget.
        /// </summary>
        public String Caption
        {
            get
            {
                String caption = "";

                // /CA lives in the /MK characteristics dictionary, so a widget without /MK has an
                // empty caption.
                PdfCosDictionary appearanceContainer = this.CosDictionary[PdfNames.MK] as PdfCosDictionary;

                if (appearanceContainer != null)
                {
                    caption = appearanceContainer.GetString("/CA", "");
                }

                return caption;
            }
            set
            {
                // A null or empty caption removes /CA rather than storing an empty string, and
                // drops /MK if nothing else remains in it.
                if (!String.IsNullOrEmpty(value))
                {
                    PdfCosDictionary appearanceContainer = this.CosDictionary[PdfNames.MK] as PdfCosDictionary;

                    if (appearanceContainer == null)
                    {
                        appearanceContainer = new PdfCosDictionary();
                        this.CosDictionary[PdfNames.MK] = appearanceContainer;
                    }

                    appearanceContainer[PdfNames.CA] = new PdfCosString(value);
                }
                else
                {
                    PdfCosDictionary appearanceContainer = this.CosDictionary[PdfNames.MK] as PdfCosDictionary;

                    if (appearanceContainer != null)
                    {
                        appearanceContainer[PdfNames.CA] = null;
                        if (appearanceContainer.Count == 0)
                        {
                            this.CosDictionary[PdfNames.MK] = null;
                        }
                    }
                }

                // The appearance is rebuilt on every assignment, even when the caption did not
                // change.
                BuildAppearance();
            }
        }

        /// <summary>
        /// Gets or sets icon of the push button widget.
        /// </summary>
        public PdfFormXObject Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                // Unlike Caption, the rebuild below runs only when a different icon object is
                // assigned.
                if (_icon != value)
                {
                    _icon = value;

                    if (_icon != null)
                    {
                        // A size set earlier through IconSize survives. Only a missing or
                        // zero-by-zero size is replaced by the icon's own width and height.
                        if (_iconSize == null || (_iconSize.Height == 0 && _iconSize.Width == 0))
                        {
                            _iconSize = new PdfSize(_icon.Width, _icon.Height);
                        }

                        PdfCosDictionary appearanceContainer = this.CosDictionary[PdfNames.MK] as PdfCosDictionary;

                        if (appearanceContainer == null)
                        {
                            appearanceContainer = new PdfCosDictionary();
                            this.CosDictionary[PdfNames.MK] = appearanceContainer;
                        }

                        // The icon's stream container becomes /MK /I, the entry LoadAppearance
                        // reads back into _icon.
                        appearanceContainer[PdfNames.I] = _icon.ContentStreamContainer;
                    }
                    else
                    {
                        // Clearing the icon keeps _iconSize, so a later icon is drawn at that size
                        // unless it is zero.
                        PdfCosDictionary appearanceContainer = this.CosDictionary[PdfNames.MK] as PdfCosDictionary;

                        if (appearanceContainer != null)
                        {
                            appearanceContainer[PdfNames.I] = null;
                            if (appearanceContainer.Count == 0)
                            {
                                this.CosDictionary[PdfNames.MK] = null;
                            }
                        }
                    }

                    BuildAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the pushbutton icon.
        /// </summary>
        public PdfSize IconSize
        {
            get
            {
                return _iconSize;
            }
            set
            {
                // Comparison uses the != operator on PdfSize. The rebuild only happens when that
                // reports a change.
                if (_iconSize != value)
                {
                    _iconSize = value;

                    BuildAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the layout of the pushbutton icon.
        /// </summary>
        public PdfPushButtonIconLayout IconLayout
        {
            get
            {
                PdfPushButtonIconLayout iconLayout = PdfPushButtonIconLayout.NoIcon;

                PdfCosDictionary appearanceContainer = this.CosDictionary[PdfNames.MK] as PdfCosDictionary;

                if (appearanceContainer != null)
                {
                    // /TP is read as an integer and cast straight to the enum, with 0 when absent;
                    // a widget without /MK reports NoIcon.
                    iconLayout = (PdfPushButtonIconLayout)appearanceContainer.GetInt("/TP", 0);
                }

                return iconLayout;
            }
            set
            {
                // Goes through the getter, so setting the layout /TP already holds skips both the
                // write and the rebuild.
                if (this.IconLayout != value)
                {
                    PdfCosDictionary appearanceContainer = this.CosDictionary[PdfNames.MK] as PdfCosDictionary;

                    if (appearanceContainer == null)
                    {
                        appearanceContainer = new PdfCosDictionary();
                        this.CosDictionary[PdfNames.MK] = appearanceContainer;
                    }

                    // The enum's numeric value is stored as /TP, the same integer the getter casts
                    // back.
                    appearanceContainer[PdfNames.TP] = new PdfCosNumber((double)value);
                    BuildAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets horizontal alignment of the button's caption.
        /// </summary>
        public PdfStringHorizontalAlign Align
        {
            get
            {
                // /Q is read from the widget dictionary itself, with 1 used when it is absent.
                return (PdfStringHorizontalAlign)this.CosDictionary.GetInt("/Q", 1);
            }
            set
            {
                if (value != this.Align)
                {
                    this.CosDictionary[PdfNames.Q] = new PdfCosNumber((double)value);

                    BuildAppearance();
                }
            }
        }

        /// <summary>
        /// Rebuilds the cached wrappers from an existing dictionary. It assigns the private fields
        /// directly, so the setters' dictionary edits and BuildAppearance calls do not run.
        /// </summary>
        internal override void LoadAppearance()
        {
            // Calling base partition methods.
            base.LoadAppearance();

            PdfCosDictionary appearancesDictionary = this.CosDictionary[PdfNames.AP] as PdfCosDictionary;

            if (appearancesDictionary != null)
            {
                // A /N entry that is a stream replaces the base class's appearance with a wrapper
                // around it. Entries that are not streams are ignored.
                PdfCosStream appearanceStream = appearancesDictionary[PdfNames.N] as PdfCosStream;

                if (appearanceStream != null)
                {
                    this.appearance = new PdfAnnotationAppearance(appearanceStream);
                }

                PdfCosStream rolloverAppearanceStream = appearancesDictionary[PdfNames.R] as PdfCosStream;

                if (rolloverAppearanceStream != null)
                {
                    this._rolloverAppearance = new PdfAnnotationAppearance(rolloverAppearanceStream);
                }

                PdfCosStream downAppearanceStream = appearancesDictionary[PdfNames.D] as PdfCosStream;

                if (downAppearanceStream != null)
                {
                    this._downAppearance = new PdfAnnotationAppearance(downAppearanceStream);
                }
            }

            PdfCosDictionary mkDictionary = this.CosDictionary[PdfNames.MK] as PdfCosDictionary;

            if (mkDictionary != null)
            {
                PdfCosStream iconStream = mkDictionary[PdfNames.I] as PdfCosStream;

                if (iconStream != null)
                {
                    // The icon wrapper is created from /MK /I. Its width and height seed _iconSize
                    // only when no size is cached yet.
                    this._icon = new PdfFormXObject(iconStream);

                    if (this._iconSize == null)
                    {
                        this._iconSize = new PdfSize(this._icon.Width, this._icon.Height);
                    }
                }
            }
        }

        /// <summary>
        /// Regenerates the normal appearance from the current caption, icon and layout settings. It
        /// returns without change when the widget has no page rectangle.
        /// </summary>
        internal override void BuildAppearance()
        {
            if (PageRectangle.IsEmpty)
            {
                return;
            }

            PdfStandardRectangle displayRectangle = PageRectangle;
            // For a rotation of 90 or 270 degrees, positive or negative, the form is built with
            // width and height exchanged. For example, a 100 by 20 rectangle yields a 20 by 100
            // form that the rotation matrix turns back.
            int rotation = this.Rotation;
            double appearanceWidth = displayRectangle.Width;
            double appearanceHeight = displayRectangle.Height;

            // Rotated widgets use swapped dimensions.
            if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
            {
                double swap = appearanceWidth;
                appearanceWidth = appearanceHeight;
                appearanceHeight = swap;
            }

            // A new normal appearance is created on each call, so earlier drawing is discarded
            // rather than appended to.
            this.NormalAppearance = new PdfAnnotationAppearance(appearanceWidth, appearanceHeight);
            this.NormalAppearance.Graphics.Reset();

            // The rotation matrix is stored as the /Matrix entry of the appearance held in the
            // appearance field. That same appearance is drawn into next.
            PdfCosArray matrix = GetRotationMatrix();

            this.appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

            // Only the "/N" state is passed here, so DrawBorder below always gets false for its
            // pressed argument.
            ProcessFormXObject(this.appearance, "/N");
        }

        /// <summary>
        /// Paints one appearance stream in a fixed order: background, border, clip, then, if a font
        /// and caption exist, the icon and the caption text object. It closes the graphics on both
        /// the early-return path and the normal path.
        /// </summary>
        private void ProcessFormXObject(PdfAnnotationAppearance appearance, String appearanceState)
        {
            double formXObjectWidth = appearance.Width;
            double formXObjectHeight = appearance.Height;

            DrawBackground(appearance);

            // The pressed flag is true only for the "/D" state. The four returned insets are used
            // as left, bottom, right and top, as the clip rectangle below shows.
            double[] border = DrawBorder(appearance, appearanceState == "/D");

            // The clip keeps later drawing inside the border. For example, a 100 by 20 form with
            // insets of 1 clips to a rectangle at (1,1) of size 98 by 18.
            ContentOperatorWriter.Rectangle(appearance.Graphics.CosContentStream.InternalStream, border[0], border[1], formXObjectWidth - border[0] - border[2], formXObjectHeight - border[1] - border[3], 0.0);
            ContentOperatorWriter.Clip(appearance.Graphics.CosContentStream.InternalStream);

            String caption = this.Caption;

            // Without a font or caption only the background and border are drawn.
            if (this.Font == null || String.IsNullOrEmpty(caption))
            {
                appearance.Graphics.CompressAndClose();
                return;
            }

            // The resource font is appearanceFont when set, otherwise Font. All position
            // measurements below still use Font's line height and text widths.
            PdfFont resourceFont = appearanceFont != null ? appearanceFont : this.Font;

            // Registers the caption's characters with the font before the caption is encoded
            // further down.
            resourceFont.AddToSubset(caption);

            PdfCosDictionary resourceDictionary = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

            if (resourceDictionary == null)
            {
                resourceDictionary = new PdfCosDictionary();
                appearance.ContentStreamContainer[PdfNames.Resources] = resourceDictionary;
            }

            PdfCosDictionary fontDictionary = resourceDictionary[PdfNames.Font] as PdfCosDictionary;

            if (fontDictionary == null)
            {
                fontDictionary = new PdfCosDictionary();
                resourceDictionary[PdfNames.Font] = fontDictionary;
            }

            // The font's dictionary is added to the form's /Font resources under its base name
            // without subset tag. The text state written below selects its font from these
            // resources.
            fontDictionary[resourceFont.BaseFontNameWithoutSubsetTag] = resourceFont.FontDictionary;

            // A fresh /ProcSet array replaces any existing one on each rebuild.
            PdfCosArray procSetArray = new PdfCosArray();
            procSetArray.Add(PdfNames.PDF);
            procSetArray.Add(PdfNames.Text);
            procSetArray.Add(PdfNames.ImageC);
            procSetArray.Add(PdfNames.ImageB);
            procSetArray.Add(PdfNames.ImageI);

            resourceDictionary[PdfNames.ProcSet] = procSetArray;

            // BT opens the text object that the ET near the end closes. The icon drawing in
            // between happens while it is open.
            PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "BT\n");

            String colorOperatorString = BuildDefaultAppearance(resourceFont, this.TextColor);

            // A font size of 0 is changed to 10 on the font object itself, and the
            // default-appearance string is rebuilt so it carries the new size.
            if (resourceFont.Size == 0)
            {
                resourceFont.Size = 10;
                colorOperatorString = BuildDefaultAppearance(resourceFont, this.TextColor);
            }

            PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, colorOperatorString + "\n");

            // The baseline is centred vertically. For example, a height of 20 with a line height
            // of 12 gives 4. Fonts taller than the form would go negative and are clamped to 1.
            double textPositionY = (formXObjectHeight - this.Font.LineHeight) / 2;

            if (textPositionY < 0)
            {
                textPositionY = 1;
            }

            // This starting value is kept only when Align matches none of the four cases in the
            // switch below.
            double textPositionX = (formXObjectWidth - border[0] - 2 - border[1] - 2 - this.Font.GetTextWidth(caption)) / 2;

            switch (this.Align)
            {
                case PdfStringHorizontalAlign.Left:
                case PdfStringHorizontalAlign.Justified:
                    // Left and Justified start at twice the left inset, but never below 2. An
                    // inset of 1 gives 2, and an inset of 3 gives 6.
                    textPositionX = Math.Max(border[0] * 2, 2);
                    break;
                case PdfStringHorizontalAlign.Center:
                    // Centre ignores the insets. For example, width 100 and text width 40 give x =
                    // 30.
                    textPositionX = (formXObjectWidth - this.Font.GetTextWidth(caption)) / 2;
                    break;
                case PdfStringHorizontalAlign.Right:
                    // Right places the text end 2 units inside the right inset. For example, 100 −
                    // 1 − 2 − 40 gives x = 57.
                    textPositionX = formXObjectWidth - border[2] - 2 - this.Font.GetTextWidth(caption);
                    break;
            }

            // The icon is drawn only when an icon exists and both cached dimensions are positive.
            if (this._icon != null && this._iconSize.Width > 0)
            {
                if (this._iconSize.Height > 0)
                {
                    switch (this.IconLayout)
                    {
                        case PdfPushButtonIconLayout.IconTop:
                            {
                                // The icon and one line of text are centred as a block. With
                                // height 60, line height 12 and icon height 30, the icon sits at y
                                // = 9.
                                double iconYposition = (formXObjectHeight - this.Font.LineHeight - this._iconSize.Height) / 2;

                                appearance.Graphics.DrawFormXObject(this._icon, (appearance.Width - this._iconSize.Width) / 2, iconYposition, this._iconSize.Width, this._iconSize.Height);
                                // The text origin moves above the icon's top edge. With the
                                // numbers above, it lands at 9 + 30 + 12 + 1 = 52.
                                textPositionY = iconYposition + this._iconSize.Height + this.Font.LineHeight + 1;
                            }
                            break;
                        case PdfPushButtonIconLayout.IconBottom:
                            {
                                // Same block centring, shifted up by a line plus 1. With the
                                // earlier numbers the icon sits at 9 + 13 = 22, and the text at 22
                                // − 12 = 10.
                                double iconYposition = (formXObjectHeight - this.Font.LineHeight - this._iconSize.Height) / 2 + this.Font.LineHeight + 1;

                                appearance.Graphics.DrawFormXObject(this._icon, (appearance.Width - this._iconSize.Width) / 2, iconYposition, this._iconSize.Width, this._iconSize.Height);
                                textPositionY = iconYposition - this.Font.LineHeight;
                            }
                            break;
                        case PdfPushButtonIconLayout.IconLeft:
                            {
                                // For IconLeft and IconRight the icon is centred vertically in the
                                // whole form, while the text keeps the vertically centred baseline
                                // from above.
                                double iconYposition = (formXObjectHeight - this._iconSize.Height) / 2;

                                switch (this.Align)
                                {
                                    case PdfStringHorizontalAlign.Left:
                                    case PdfStringHorizontalAlign.Justified:
                                        {
                                            // With left alignment the icon takes the text's start
                                            // position, and the text moves right by the icon width
                                            // plus 1.
                                            appearance.Graphics.DrawFormXObject(this._icon, textPositionX, iconYposition, this._iconSize.Width, this._iconSize.Height);
                                            textPositionX = textPositionX + this._iconSize.Width + 1;
                                        }
                                        break;
                                    case PdfStringHorizontalAlign.Center:
                                        {
                                            // With centre alignment, icon and text are shifted by
                                            // half the icon width each way. This keeps the pair
                                            // roughly centred.
                                            appearance.Graphics.DrawFormXObject(this._icon, textPositionX - this._iconSize.Width / 2, iconYposition, this._iconSize.Width, this._iconSize.Height);
                                            textPositionX = textPositionX + this._iconSize.Width / 2 + 1;
                                        }
                                        break;
                                    case PdfStringHorizontalAlign.Right:
                                        {
                                            // With right alignment the text stays put, and the
                                            // icon ends 1 unit before the text starts.
                                            appearance.Graphics.DrawFormXObject(this._icon, textPositionX - this._iconSize.Width - 1, iconYposition, this._iconSize.Width, this._iconSize.Height);
                                        }
                                        break;
                                }
                            }
                            break;
                        case PdfPushButtonIconLayout.IconRight:
                            {
                                double iconYposition = (formXObjectHeight - this._iconSize.Height) / 2;

                                switch (this.Align)
                                {
                                    case PdfStringHorizontalAlign.Left:
                                    case PdfStringHorizontalAlign.Justified:
                                        {
                                            // The icon is placed 1 unit past the end of the text,
                                            // measured with Font's width of the caption.
                                            appearance.Graphics.DrawFormXObject(this._icon, textPositionX + this.Font.GetTextWidth(caption) + 1, iconYposition, this._iconSize.Width, this._iconSize.Height);
                                        }
                                        break;
                                    case PdfStringHorizontalAlign.Center:
                                        {
                                            // The text moves left by half the icon width, so the
                                            // icon placed after it keeps the pair centred.
                                            textPositionX = textPositionX - this._iconSize.Width / 2;
                                            appearance.Graphics.DrawFormXObject(this._icon, textPositionX + this.Font.GetTextWidth(caption) + 1, iconYposition, this._iconSize.Width, this._iconSize.Height);
                                        }
                                        break;
                                    case PdfStringHorizontalAlign.Right:
                                        {
                                            // The text moves left by the full icon width. For
                                            // right alignment this puts the icon's right edge 1
                                            // unit inside the right inset.
                                            textPositionX = textPositionX - this._iconSize.Width;
                                            appearance.Graphics.DrawFormXObject(this._icon, textPositionX + this.Font.GetTextWidth(caption) + 1, iconYposition, this._iconSize.Width, this._iconSize.Height);
                                        }
                                        break;
                                }
                            }
                            break;
                        case PdfPushButtonIconLayout.IconOnly:
                        case PdfPushButtonIconLayout.IconOverlay:
                            {
                                // IconOnly and IconOverlay centre the icon in the whole form. For
                                // overlay the caption is then drawn over it.
                                appearance.Graphics.DrawFormXObject(this._icon, (appearance.Width - this._iconSize.Width) / 2, (appearance.Height - this._iconSize.Height) / 2, this._iconSize.Width, this._iconSize.Height);
                            }
                            break;
                    }
                }
            }

            // With IconOnly no caption text is drawn; the text object is still closed below.
            if (this.IconLayout != PdfPushButtonIconLayout.IconOnly)
            {
                // Td sets the text origin computed above; IconOnly skips the caption, leaving an
                // empty text object.
                PdfTokenWriter.WriteNumbers(appearance.Graphics.CosContentStream.InternalStream, new double[] { textPositionX, textPositionY });
                PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "Td\n");

                // The caption is encoded with the same font the resources register. Its bytes go
                // straight into the content stream, followed by the Tj operator.
                byte[] textBuffer = resourceFont.EncodeStringOperand(caption, false);

                appearance.Graphics.CosContentStream.InternalStream.Write(textBuffer, 0, textBuffer.Length);
                PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, " Tj\n");
            }

            PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "ET\n");

            // Compressing and closing ends drawing on this appearance; both exits of this method
            // finish with this call.
            appearance.Graphics.CompressAndClose();
        }
    }
}
