/*
 * Holds a text string as a flow table cell and measures, splits and draws it inside the cell's
 * margins and borders. GetCellHeight caches the height per width in the inherited cellHeight
 * field. For single-line cells Split reads that cache, so measuring and splitting share state.
 * Split turns one cell into a part that fits the space left and a part that carries on, each built
 * with the copy constructor and with the margin at the cut set to zero. Draw paints the background
 * and borders, may clip, and places the text from the current alignment settings.
 */
using System;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents content which can be added to a table cell.
    /// </summary>
    public class PdfFlowTableStringCell : PdfFlowTableCell
    {

        #region private variables

        private string _content;
        /// <summary>
        /// When false the text is laid out on one line, with the font size as its height; when true
        /// it is wrapped to the inner width and can be split between pages by text.
        /// </summary>
        private bool _multiline;
        private bool _forceLongWordsWrap;
        /// <summary>
        /// Read only by Draw, where NoOverflow together with a single-line cell clips the text to
        /// the area inside the borders.
        /// </summary>
        private PdfFlowTableStringCellOverflowMode _overflowMode;

        private PdfBrush _brush;
        /// <summary>
        /// If null, Draw skips the text and GetCellHeight falls back to the base height.
        /// </summary>
        private PdfFont _font;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the PdfFlowTableStringCell class.
        /// </summary>
        public PdfFlowTableStringCell()
            : this("")
        {

        }

        /// <summary>
        /// Initializes a new instance of the PdfFlowTableStringCell class.
        /// </summary>
        /// <param name="content">Content of the cell.</param>
        public PdfFlowTableStringCell(string content)
            : this(content, false)
        {

        }

        /// <summary>
        /// Initializes a new instance of the PdfFlowTableStringCell class.
        /// </summary>
        /// <param name="content">Content of the cell.</param>
        /// <param name="multiline">Defines whether content should wrap to the next line.</param>
        public PdfFlowTableStringCell(string content, bool multiline)
        {
            this._content = content;
            this._multiline = multiline;
            this._overflowMode = PdfFlowTableStringCellOverflowMode.NoOverflow;

            // Defaults are Helvetica at 10 points and black, so a default single-line cell is 10
            // units of text plus margins and half border widths.
            this._font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            this._brush = new PdfBrush(PdfRgbColor.Black);
        }

        /// <summary>
        /// Initializes a new instance of the PdfFlowTableStringCell class as a copy of another cell.
        /// </summary>
        /// <param name="source">The cell to copy.</param>
        public PdfFlowTableStringCell(PdfFlowTableStringCell source)
        {
            // The brush, font and background are shared with the source rather than recreated.
            // Margins and borders get new objects, so Split can zero a margin on a part without
            // touching the original cell. StructureElement is not copied here; Split sets it
            // afterwards.
            this._content = source._content;
            this._multiline = source._multiline;
            this._forceLongWordsWrap = source._forceLongWordsWrap;
            this._overflowMode = source.OverflowMode;
            Background = source.Background;
            _brush = source._brush;
            _font = source._font;
            InnerMargins = new PdfFlowContentMargins(source.InnerMargins);
            if (source.Borders != null)
            {
                Borders = new PdfFlowContentBorders(source.Borders);
                // ContinuationBorders are carried over only when the source has Borders.
                ContinuationBorders = source.ContinuationBorders;
            }
            HorizontalAlign = source.HorizontalAlign;
            ContinuationHorizontalAlign = source.ContinuationHorizontalAlign;
            VerticalAlign = source.VerticalAlign;
            ContinuationVerticalAlign = source.ContinuationVerticalAlign;
            ColSpan = source.ColSpan;
            RowSpan = source.RowSpan;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets the cell content.
        /// </summary>
        public string Content
        {
            get
            {
                return this._content;
            }
            set
            {
                this._content = value;
            }
        }

        /// <summary>
        /// Gets or sets whether cell content should wrap to the next line.
        /// </summary>
        public bool Multiline
        {
            get
            {
                return this._multiline;
            }
            set
            {
                this._multiline = value;
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether to allow content to be split into lowercase characters.
        /// </summary>
        public bool ForceLongWordsWrap
        {
            get
            {
                return _forceLongWordsWrap;
            }
            set
            {
                _forceLongWordsWrap = value;
            }
        }

        /// <summary>
        /// Gets or sets the overflow content mode applied to this cell.
        /// </summary>
        public PdfFlowTableStringCellOverflowMode OverflowMode
        {
            get
            {
                return _overflowMode;
            }
            set
            {
                _overflowMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the cell content brush.
        /// </summary>
        public PdfBrush Color
        {
            get
            {
                return _brush;
            }
            set
            {
                _brush = value;
            }
        }

        /// <summary>
        /// Sets or gets the cell content font.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return _font;
            }
            set
            {
                _font = value;
            }
        }

        #endregion

        internal override PdfFlowTableCell Clone()
        {
            return new PdfFlowTableStringCell(this);
        }

        /// <summary>
        /// Same formatting as this cell but no text, so its height comes from the base class.
        /// </summary>
        internal override PdfFlowTableCell CreateEmptyClone()
        {
            PdfFlowTableStringCell sc = this.Clone() as PdfFlowTableStringCell;
            sc._content = "";
            return sc;
        }

        internal override double GetCellHeight(double width)
        {
            // The height is cached per width: only a change of width triggers a new measurement,
            // and Content, Font or Multiline set after a measurement at the same width do not
            // clear the cache.
            if (widthForCellHeight != width)
            {
                widthForCellHeight = width;
                cellHeight = 0;

                PdfPen pen = GetCurrentTopBorderPen();
                // Borders are drawn on the cell edge, so only half of each pen width lies inside
                // the cell and is counted; a missing pen counts as zero.
                double currentTopBorderPenWidth = pen != null ? pen.Width / 2 : 0;

                pen = GetCurrentRightBorderPen();
                double currentRightBorderPenWidth = pen != null ? pen.Width / 2 : 0;

                pen = GetCurrentBottomBorderPen();
                double currentBottomBorderPenWidth = pen != null ? pen.Width / 2 : 0;

                pen = GetCurrentLeftBorderPen();
                double currentLeftBorderPenWidth = pen != null ? pen.Width / 2 : 0;

                if (!String.IsNullOrEmpty(_content) && _font != null)
                {
                    // Example: top and bottom margins of 3, top and bottom pens 2 wide, and a
                    // single-line font size of 10 give 3 + 3 + 1 + 1 + 10 = 18.
                    cellHeight = InnerMargins.Top + InnerMargins.Bottom + currentTopBorderPenWidth + currentBottomBorderPenWidth;
                    // A multiline cell measures the wrapped text at the inner width; with width
                    // 100, left and right margins of 5 and pens 1 wide, that is 100 - 5 - 5 - 0.5
                    // - 0.5 = 89.
                    if (_multiline)
                        cellHeight += PdfTextEngine.GetStringHeight(_content, _font, width - InnerMargins.Left - InnerMargins.Right - currentLeftBorderPenWidth - currentRightBorderPenWidth, _forceLongWordsWrap);
                    else
                        cellHeight += _font.Size;
                }
                else
                {
                    // With empty content or no font, the base class decides the height.
                    cellHeight = base.GetCellHeight(width); ;
                }
            }
            return cellHeight;
        }

        /// <summary>
        /// Returns two cells: the first goes into the given height, the second carries on below the
        /// break, and either may be an empty cell marked IsEmpty. The cut side loses its margin:
        /// the first part's bottom margin and the second part's top margin are set to zero.
        /// </summary>
        internal override PdfFlowTableCell[] Split(double width, double height)
        {
            PdfFlowTableStringCell firstPart = null;
            PdfFlowTableStringCell secondPart = this;
            if (_multiline)
            {
                PdfPen pen = GetCurrentTopBorderPen();
                double currentTopBorderPenWidth = pen != null ? pen.Width / 2 : 0;

                pen = GetCurrentLeftBorderPen();
                double currentLeftBorderPenWidth = pen != null ? pen.Width / 2 : 0;

                pen = GetCurrentRightBorderPen();
                double currentRightBorderPenWidth = pen != null ? pen.Width / 2 : 0;

                // The box height subtracts only the top margin and half the top pen, because the
                // first part's bottom margin is dropped.
                string firstPartContent = PdfTextEngine.GetStringInBox(_content, _font, width - InnerMargins.Left - InnerMargins.Right - currentLeftBorderPenWidth - currentRightBorderPenWidth, height - InnerMargins.Top - InnerMargins.Bottom - currentTopBorderPenWidth, _forceLongWordsWrap);
                if (firstPartContent != "")
                {
                    firstPart = new PdfFlowTableStringCell(this);
                    firstPart._content = firstPartContent;
                    firstPart.InnerMargins.Bottom = 0;
                    firstPart.ColSpan = ColSpan;
                    firstPart.RowSpan = RowSpan;

                    secondPart = new PdfFlowTableStringCell(this);
                    // The remainder is the text after the fitted prefix, which relies on
                    // GetStringInBox returning a leading part of _content.
                    secondPart._content = _content.Substring(firstPartContent.Length);
                    secondPart.InnerMargins.Top = 0;
                    secondPart.ColSpan = ColSpan;
                    secondPart.RowSpan = RowSpan;
                }
                else
                {
                    // When no text fits, an empty placeholder stays here and the whole text moves
                    // to the second part.
                    firstPart = new PdfFlowTableStringCell(this);
                    firstPart._content = "";
                    firstPart.InnerMargins.Bottom = 0;
                    firstPart.ColSpan = ColSpan;
                    firstPart.RowSpan = RowSpan;
                    firstPart.IsEmpty = true;

                    secondPart = new PdfFlowTableStringCell(this);
                    secondPart.InnerMargins.Top = 0;
                    secondPart.ColSpan = ColSpan;
                    secondPart.RowSpan = RowSpan;
                }
            }
            else
            {
                // A single-line cell cannot be cut, so it goes whole to either the first part or
                // the second. GetCellHeight runs first and refreshes cellHeight before it is read.
                // The test is strict: a cell 18 high with 18 available moves on, and a zero-height
                // cell always moves on.
                if (GetCellHeight(width) < height && cellHeight > 0)
                {
                    firstPart = new PdfFlowTableStringCell(this);
                    firstPart.InnerMargins.Bottom = 0;
                    firstPart.ColSpan = ColSpan;
                    firstPart.RowSpan = RowSpan;

                    secondPart = new PdfFlowTableStringCell(this);
                    secondPart._content = "";
                    secondPart.InnerMargins.Top = 0;
                    secondPart.ColSpan = ColSpan;
                    secondPart.RowSpan = RowSpan;
                    secondPart.IsEmpty = true;
                }
                else
                {
                    firstPart = new PdfFlowTableStringCell(this);
                    firstPart._content = "";
                    firstPart.InnerMargins.Bottom = 0;
                    firstPart.ColSpan = ColSpan;
                    firstPart.RowSpan = RowSpan;
                    firstPart.IsEmpty = true;

                    secondPart = new PdfFlowTableStringCell(this);
                    secondPart.InnerMargins.Top = 0;
                    secondPart.ColSpan = ColSpan;
                    secondPart.RowSpan = RowSpan;
                }
            }

            // Both parts get the same structure element, so text drawn on different pages is
            // tagged under one element.
            if (firstPart != null)
                firstPart.StructureElement = structureElement;

            if (secondPart != null)
                secondPart.StructureElement = structureElement;

            return new PdfFlowTableCell[] { firstPart, secondPart };
        }

        internal override void Draw(PdfGraphics g, int rowPageCount, double x, double y, double width, double height)
        {
            // Background and borders are drawn before the text, so the text paints on top of them.
            DrawBackground(g, rowPageCount, x, y, width, height);

            PdfPen topPen = GetCurrentTopBorderPen();
            double currentTopBorderPenWidth = topPen != null ? topPen.Width / 2 : 0;

            PdfPen rightPen = GetCurrentRightBorderPen();
            double currentRightBorderPenWidth = rightPen != null ? rightPen.Width / 2 : 0;

            PdfPen bottomPen = GetCurrentBottomBorderPen();
            double currentBottomBorderPenWidth = bottomPen != null ? bottomPen.Width / 2 : 0;

            PdfPen leftPen = GetCurrentLeftBorderPen();
            double currentLeftBorderPenWidth = leftPen != null ? leftPen.Width / 2 : 0;

            DrawBorders(g, topPen, rightPen, bottomPen, leftPen, x, y, width, height);

            // Single-line NoOverflow cells clip to the inside of the borders. The state saved here
            // is restored at the end under the same condition, so both tests must stay identical.
            if (_overflowMode == PdfFlowTableStringCellOverflowMode.NoOverflow && !_multiline)
            {
                g.SaveGraphicsState();
                PdfPath p = new PdfPath();
                p.AddRectangle(x + currentLeftBorderPenWidth, y + currentTopBorderPenWidth, width - currentLeftBorderPenWidth - currentRightBorderPenWidth, height - currentTopBorderPenWidth - currentBottomBorderPenWidth);
                g.SetClip(p);
            }

            // A null content, font or brush draws only the background and borders.
            if (_content != null && _font != null && _brush != null)
            {
                PdfStringAppearanceOptions sao = new PdfStringAppearanceOptions();
                sao.Brush = _brush;
                sao.Font = _font;

                PdfStringLayoutOptions slo = new PdfStringLayoutOptions();
                slo.X = x + InnerMargins.Left + currentLeftBorderPenWidth;
                slo.Y = y + InnerMargins.Top + currentTopBorderPenWidth;
                PdfGraphicAlign horAlign = GetCurrentHorizontalAlign(rowPageCount);
                switch (horAlign)
                {
                    case PdfGraphicAlign.Near:
                        slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                        break;
                    case PdfGraphicAlign.Center:
                        slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
                        // Single-line text is anchored at a point. Centred text sits at the cell's
                        // middle, ignoring margins; for example, x 50 and width 100 give X 100.
                        // Right-aligned text sits at the inner right edge. Multiline text keeps
                        // the left inner edge and is aligned inside the box width set below.
                        if (!_multiline)
                            slo.X = x + width / 2;
                        break;
                    case PdfGraphicAlign.Far:
                        slo.HorizontalAlign = PdfStringHorizontalAlign.Right;
                        if (!_multiline)
                            slo.X = x + width - InnerMargins.Right - currentRightBorderPenWidth;
                        break;
                }

                PdfGraphicAlign verAlign = GetCurrentVerticalAlign(rowPageCount);
                switch (verAlign)
                {
                    case PdfGraphicAlign.Near:
                        slo.VerticalAlign = PdfStringVerticalAlign.Top;
                        break;
                    case PdfGraphicAlign.Center:
                        slo.VerticalAlign = PdfStringVerticalAlign.Middle;
                        // Vertical placement follows the same rule: single-line text goes to the
                        // middle of the cell or to the inner bottom edge.
                        if (!_multiline)
                            slo.Y = y + height / 2;
                        break;
                    case PdfGraphicAlign.Far:
                        slo.VerticalAlign = PdfStringVerticalAlign.Bottom;
                        if (!_multiline)
                            slo.Y = y + height - InnerMargins.Bottom - currentBottomBorderPenWidth;
                        break;
                }

                if (_multiline)
                {
                    // For multiline text the layout box is the cell minus margins and half border
                    // widths, and the text engine wraps and aligns within it.
                    slo.Width = width - InnerMargins.Left - InnerMargins.Right - currentLeftBorderPenWidth - currentRightBorderPenWidth;
                    slo.Height = height - InnerMargins.Top - InnerMargins.Bottom - currentTopBorderPenWidth - currentBottomBorderPenWidth;
                    slo.ForceLongWordsWrap = _forceLongWordsWrap;
                }

                PdfStructureElement contentElement = null;
                // Each draw adds a new P element under the cell's structure element, so a split
                // cell gets one P per drawn part.
                if (structureElement != null)
                {
                    contentElement = new PdfStructureElement("P");
                    structureElement.AppendChild(contentElement);
                }

                g.DrawString(_content, sao, slo, contentElement);
            }

            if (_overflowMode == PdfFlowTableStringCellOverflowMode.NoOverflow && !_multiline)
            {
                g.RestoreGraphicsState();
            }
        }
    }
}
