/*
 * Adds render-time state to the PDF graphics state: stroke and fill patterns, soft mask,
 * overprint, font, glyph display contexts, clip path and two matrices. For each of stroke and
 * fill, a color and a pattern exclude each other. Setting a color clears that side's pattern, and
 * setting a pattern nulls the base color. The copy constructor gives the new state its own
 * glyph-mode list and its own device matrix built from the source. It shares the pattern, font and
 * soft-mask references with the source. Rendering intent, clip path and last matrix are not
 * carried over, so they start out null in the copy.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Rendering
{
    /// <summary>
    /// Represents PDF graphics state.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfRenderingGraphicsState : PdfGraphicsState
    {
        private string _renderingIntent;
        private GraphicPattern _strokePattern;
        private GraphicPattern _fillPattern;
        private GraphicSoftMask _softMask;
        private bool _overPrint;
        private int _overPrintMode;
        private RenderFont _font;
        /// <summary>
        /// Each state owns its own list, so adding to a copy leaves the source's list unchanged.
        /// The elements themselves are shared.
        /// </summary>
        private List<GlyphDisplayContext> _glyphRenderModes;
        private GraphicPath _clipPath;
        private PdfMatrix _deviceMatrix;
        /// <summary>
        /// Only the default constructor creates this matrix. A copied state starts with null here.
        /// </summary>
        private PdfMatrix _lastMatrix;

        internal PdfRenderingGraphicsState()
            : base()
        {
            _glyphRenderModes = new List<GlyphDisplayContext>();

            _deviceMatrix = new PdfMatrix();
            _lastMatrix = new PdfMatrix();
            _overPrint = false;
            _overPrintMode = 0;
        }

        internal PdfRenderingGraphicsState(PdfRenderingGraphicsState other)
            : base(other)
        {
            _strokePattern = other.StrokePattern;
            _fillPattern = other.FillPattern;
            _font = other._font;

            _glyphRenderModes = new List<GlyphDisplayContext>();
            // The list is copied element by element, not shared.
            _glyphRenderModes.AddRange(other.GlyphRenderModes);

            // The copy gets its own matrix built from the source.
            _deviceMatrix = new PdfMatrix(other.DeviceMatrix);

            _overPrint = other._overPrint;

            _softMask = other._softMask;

            _overPrintMode = other._overPrintMode;
        }

        internal string RenderingIntent
        {
            get
            {
                return _renderingIntent;
            }
            set
            {
                _renderingIntent = value;
            }
        }

        /// <summary>
        /// Gets or sets stroke color.
        /// </summary>
        public override double[] StrokeColor
        {
            get
            {
                return base.StrokeColor;
            }
            set
            {
                base.StrokeColor = value;
                // A new stroke color clears any stroke pattern, so at most one of them is set
                // after this setter.
                _strokePattern = null;
            }
        }

        /// <summary>
        /// Gets or sets fill color.
        /// </summary>
        public override double[] FillColor
        {
            get
            {
                return base.FillColor;
            }
            set
            {
                base.FillColor = value;
                // Same rule as the stroke side: a new fill color clears the fill pattern.
                _fillPattern = null;
            }
        }

        /// <summary>
        /// Gets or sets stroke pattern.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicPattern StrokePattern
        {
            get
            {
                return _strokePattern;
            }
            set
            {
                // The base setter is called directly, because the overridden StrokeColor setter
                // would also clear _strokePattern.
                base.StrokeColor = null;
                _strokePattern = value;
            }
        }

        /// <summary>
        /// Gets or sets fill pattern.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicPattern FillPattern
        {
            get
            {
                return _fillPattern;
            }
            set
            {
                // As on the stroke side, the base setter clears the fill color without going
                // through the override.
                base.FillColor = null;
                _fillPattern = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal GraphicSoftMask SoftMask
        {
            get { return _softMask; }
            set { _softMask = value; }
        }

        internal bool OverPrint
        {
            get { return _overPrint; }
            set { _overPrint = value; }
        }

        internal int OverPrintMode
        {
            get { return _overPrintMode; }
            set { _overPrintMode = value; }
        }

        internal RenderFont Font
        {
            get { return _font; }
            set { _font = value; }
        }

        internal List<GlyphDisplayContext> GlyphRenderModes
        {
            get { return _glyphRenderModes; }
            set { _glyphRenderModes = value; }
        }

        internal GraphicPath ClipPath
        {
            get { return _clipPath; }
            set { _clipPath = value; }
        }

        internal PdfMatrix DeviceMatrix
        {
            get { return _deviceMatrix; }
            set { _deviceMatrix = value; }
        }

        internal PdfMatrix LastMatrix
        {
            get { return _lastMatrix; }
            set { _lastMatrix = value; }
        }
    }
}
