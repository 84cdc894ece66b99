using System.Collections.Generic;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering
{
    /// <summary>
    /// Settings used for PDF page rendering.
    /// </summary>
    public class PdfRendererSettings
    {
        /// <summary>
        /// Extra internal settings keyed by number.
        /// </summary>
        private Dictionary<long, object> _renderingSettings;
        /// <summary>
        /// Records whether BackgroundColor was ever assigned, so an explicit white can be told
        /// apart from the default.
        /// </summary>
        private bool _optionCollection;
        private int _backgroundColor;
        private double _dpiX;
        private double _dpiY;
        private double _infoDpiX;
        private double _infoDpiY;
        private PdfRenderingSurface _renderingSurface;
        private bool _enableRectangleSnap;
        private bool _enableRenderingCache;
        private PdfFontSubstitution _fontSubstitution;
        private bool _renderText;
        private bool _renderImages;
        private bool _renderGraphics;
        private bool _renderAnnotations;
        private bool _renderFormFields;
        private PdfRenderingErrorHandling _errorHandling;

        /// <summary>
        /// Initializes a new instance of the PdfRendererSettings class.
        /// </summary>
        public PdfRendererSettings()
            : this(96, 96)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfRendererSettings class.
        /// </summary>
        /// <param name="dpiX">Rendering resolution in x direction in dpi.</param>
        /// <param name="dpiY">Rendering resolution in y direction in dpi.</param>
        public PdfRendererSettings(double dpiX, double dpiY)
            : this(dpiX, dpiY, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfRendererSettings class.
        /// </summary>
        /// <param name="dpiX">Rendering resolution in x direction in dpi.</param>
        /// <param name="dpiY">Rendering resolution in y direction in dpi.</param>
        /// <param name="renderingSurface">Rendering surface.</param>
        public PdfRendererSettings(double dpiX, double dpiY, PdfRenderingSurface renderingSurface)
        {
            _dpiX = dpiX;
            _dpiY = dpiY;

            // The information resolution starts out equal to the rendering resolution.
            _infoDpiX = dpiX;
            _infoDpiY = dpiY;

            _renderingSurface = renderingSurface;

            // The default background is white with a zero top byte.
            _backgroundColor = 0x00ffffff;
            _optionCollection = false;
            _enableRectangleSnap = false;
            _enableRenderingCache = false;
            _renderText = true;
            _renderImages = true;
            _renderGraphics = true;
            _renderAnnotations = true;
            _renderFormFields = true;
            // Page content errors are ignored by default.
            _errorHandling = PdfRenderingErrorHandling.IgnorePageContentErrors;

            _renderingSettings = new Dictionary<long, object>();
        }

        internal Dictionary<long, object> RenderingSettings
        {
            get { return _renderingSettings; }
        }

        internal bool BackgroundColorSpecified
        {
            get { return _optionCollection; }
        }

        /// <summary>
        /// Gets or sets background color of the rendering image.
        /// </summary>
        public int BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
                _optionCollection = true;
            }
        }

        /// <summary>
        /// Gets or sets rendering resolution in x dimension in dpi.
        /// </summary>
        public double DpiX
        {
            get
            {
                return _dpiX;
            }
            set
            {
                // Setting the rendering resolution also resets the information resolution. To keep
                // a different value, set InfoDpiX after this.
                _dpiX = value;
                _infoDpiX = value;
            }
        }

        /// <summary>
        /// Gets or sets rendering resolution in y dimension in dpi.
        /// </summary>
        public double DpiY
        {
            get
            {
                return _dpiY;
            }
            set
            {
                // Setting the rendering resolution also resets the information resolution. To keep
                // a different value, set InfoDpiY after this.
                _dpiY = value;
                _infoDpiY = value;
            }
        }

        /// <summary>
        /// Gets or sets horizontal resolution information set to exported image in dpi.
        /// </summary>
        /// <remarks>Currently only TIFF image format supports horizontal resolution information export.</remarks>
        public double InfoDpiX
        {
            get
            {
                return _infoDpiX;
            }
            set
            {
                _infoDpiX = value;
            }
        }

        /// <summary>
        /// Gets or sets vertical resolution information set to exported image in dpi.
        /// </summary>
        /// <remarks>Currently only TIFF image format supports vertical resolution information export.</remarks>
        public double InfoDpiY
        {
            get
            {
                return _infoDpiY;
            }
            set
            {
                _infoDpiY = value;
            }
        }

        /// <summary>
        /// Gets or sets render surface to recycle instead of creating a new one.
        /// </summary>
        public PdfRenderingSurface RenderingSurface
        {
            get
            {
                return _renderingSurface;
            }
            set
            {
                // The renderer may replace this with a resized black-and-white surface during TIFF
                // export.
                _renderingSurface = value;
            }
        }


        /// <summary>
        /// Gets or sets value indicating whether rendered rectangles should be snapped to rendering grid for sharper look.
        /// </summary>
        /// <remarks>Currently this property setting has no effect.</remarks>
        public bool SnapRectanglesToGrid
        {
            get
            {
                return _enableRectangleSnap;
            }
            set
            {
                _enableRectangleSnap = value;
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether rendering cache is enabled.
        /// </summary>
        /// <remarks>Rendering cache saves renderer memory. When enabled previously rendered fonts, images and color spaces are saved
        /// in the memory if they are used in rendering more than once. Currently only fonts caching is supported.
        /// Enabling cache on single pass rendering has no effect.</remarks>
        public bool EnableRenderingCache
        {
            get
            {
                return _enableRenderingCache;
            }
            set
            {
                _enableRenderingCache = value;
            }
        }

        /// <summary>
        /// Gets or sets font substitution parameters.
        /// </summary>
        public PdfFontSubstitution FontSubstitution
        {
            get
            {
                return _fontSubstitution;
            }
            set
            {
                _fontSubstitution = value;
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether text is rendered.
        /// </summary>
        public bool RenderText
        {
            get
            {
                return _renderText;
            }
            set
            {
                _renderText = value;
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether images are rendered.
        /// </summary>
        public bool RenderImages
        {
            get
            {
                return _renderImages;
            }
            set
            {
                _renderImages = value;
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether vector graphics are rendered.
        /// </summary>
        public bool RenderGraphics
        {
            get
            {
                return _renderGraphics;
            }
            set
            {
                _renderGraphics = value;
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether annotations are rendered.
        /// </summary>
        public bool RenderAnnotations
        {
            get
            {
                return _renderAnnotations;
            }
            set
            {
                _renderAnnotations = value;
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether forms fields are rendered.
        /// </summary>
        public bool RenderFormFields
        {
            get
            {
                return _renderFormFields;
            }
            set
            {
                _renderFormFields = value;
            }
        }

        /// <summary>
        /// Gets or sets how rendering errors are handled.
        /// </summary>
        public PdfRenderingErrorHandling ErrorHandling
        {
            get
            {
                return _errorHandling;
            }
            set
            {
                _errorHandling = value;
            }
        }
    }
}
