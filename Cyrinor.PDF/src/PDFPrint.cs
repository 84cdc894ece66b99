/*
 * Holds landscape page geometry for a System.Drawing PrintDocument, in device pixels scaled by a
 * pixels-per-millimetre factor. PixeXlmm must be set first, through SetPixelDimension or directly,
 * because every rectangle multiplies by it. Initialize runs inside a PrintPage handler: it puts
 * the Graphics in pixel units, centres a fixed area on the paper and fills SizePrint. SetPlotSize
 * reads SizePrint, so it comes after Initialize.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using Cyrinor.PDF;

using NLog;
using System.Security.Policy;

namespace Cyrinor.PDF
{
    internal class PDFPrint
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #region CONSTANTS
        public const int A4_WIDTH_MM = 210;
        public const int A4_HEIGHT_MM = 297;

        /// <summary>
        /// 826.77 and 1169.29 hundredths of an inch are 210 and 297 mm, the same A4 sheet as the
        /// millimetre constants.
        /// </summary>
        public const float A4_WIDTH_HINCH = 826.77167f;
        public const float A4_HEIGHT_HINCH = 1169.2914f;

        public const int PRINT_HEADER_FULL_MM = 30;
        public const int PRINT_HEADER_SHORT_MM = 10;

        /// <summary>
        /// These equal 190 mm and 255 mm in hundredths of an inch; Initialize subtracts them from
        /// the paper size to get the margins.
        /// </summary>
        public const float PRINT_WIDTH_HINCH = 748.0315f;
        public const float PRINT_HEIGHT_HINCH = 1003.937f;
        public const float PRINT_HEADER_FULL_HINCH = 157.48032f;

        public const int DRAW_SIZE_WIDTH_MM = 196;
        public const int DRAW_SIZE_HEIGHT_MM = 255;
        #endregion CONSTANTS

        #region TYPES
        internal enum PRINT_JOB_TYPE
        {
            REPORT = 0,
            REST,
            AVG
        }
        #endregion TYPES

        #region VARIABLES
        private PrintDocument _printDocument;
        private RectangleF _sizePrint = RectangleF.Empty;
        private RectangleF _sizePrintPlot = RectangleF.Empty;
        private RectangleF _sizeGridPlot = RectangleF.Empty;
        private double _samplemm;
        private double _samplePixel;
        private int _gainXPixels;
        private double _sampletime;
        private bool _supportColor;
        private bool _printCustomreport;
        private int _currentPageNumber;

        public float FontDPISize { get; private set; } = 1f;

        internal Queue<PRINT_JOB_TYPE> PrintQueue = new Queue<PRINT_JOB_TYPE>();
        #endregion VARIABLES

        #region PROPERTIES
        public RectangleF SizePrint { get { return this._sizePrint; } }

        public RectangleF SizePrintPlot { get { return this._sizePrintPlot; } }

        public RectangleF SizeGridPlot { get { return this._sizeGridPlot; } }

        public bool SupportColor { get { return this._supportColor; } }


        public bool PrintCustomReport
        {
            get
            {
                return this._printCustomreport;
            }

            set
            {
                this._printCustomreport = value;
            }
        }

        public bool PrintAVGAttachment { get; set; }
        #endregion PROPERTIES

        public PDFPrint()
        {
            this._printDocument = new PrintDocument();
            this._printDocument.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
            this._printDocument.OriginAtMargins = true;
            this._printDocument.DefaultPageSettings.Landscape = true;

            // Read once here, so picking another printer later through PrintDoc does not refresh
            // SupportColor.
            this._supportColor = Printer.SupportsColor(_printDocument.PrinterSettings.PrinterName);
        }

        public PrintDocument PrintDoc
        {
            get
            {
                return this._printDocument;
            }
        }
        public int CurrentPageNumber
        {
            get
            {
                return _currentPageNumber;
            }

            // DocumentPages starts at 0, so it must be set before any positive page number; any
            // value at or below it, negatives included, is accepted.
            set
            {
                if (value > DocumentPages)
                {
                    throw new ApplicationException("currentPage cannot be greater than document pages");
                }

                _currentPageNumber = value;
            }
        }
        public int DocumentPages { get; internal set; }
        public double PixeXlmm { get; set; }

        public void SetPixelDimension(double Pixelmm, double Samplemm, double Samplepixel, int GainXPixels, double Sampletime)
        {
            this.PixeXlmm = Pixelmm;
            this._samplemm = Samplemm;
            this._samplePixel = Samplepixel;
            this._gainXPixels = GainXPixels;
            this._sampletime = Sampletime;
        }

        public void Initialize(PrintPageEventArgs printPageEventArgs)
        {
            // PaperSize is in hundredths of an inch, so dividing by 100 gives inches.
            float heigthPrintable = this._printDocument.DefaultPageSettings.PaperSize.Height / 100f;
            float widthPrintable = this._printDocument.DefaultPageSettings.PaperSize.Width / 100f;

            _logger.Debug("PaperWidht (HInch)=" + printPageEventArgs.PageSettings.PaperSize.Width);
            _logger.Debug("PaperHeight (HInch)=" + printPageEventArgs.PageSettings.PaperSize.Height);

            // The margin from the paper height goes on X and the one from its width on Y, matching
            // the landscape orientation; a height of 1169 gives (11.69 - 10.04) / 2, about 0.83
            // in.
            float hMargin = (heigthPrintable - PRINT_HEIGHT_HINCH / 100f) / 2f;
            float vMargin = (widthPrintable - PRINT_WIDTH_HINCH / 100f) / 2f;

            // Inches times 25.4 gives millimetres, and times PixeXlmm gives pixels; 0.83 in at 10
            // px/mm is about 210 px.
            int zeroXNotPrintable = (int)Math.Round(hMargin * 25.4 * this.PixeXlmm);
            int zeroYNotPrintable = (int)Math.Round(vMargin * 25.4 * this.PixeXlmm);

            printPageEventArgs.Graphics.PageUnit = GraphicsUnit.Pixel;
            printPageEventArgs.Graphics.TranslateTransform(zeroXNotPrintable, zeroYNotPrintable);

            // x holds the 196 mm height and width the 255 mm width of the landscape area; at 10
            // px/mm SizePrint becomes (0, 300, 2550, 1960), starting below the full 30 mm header.
            int x = (int)Math.Round(DRAW_SIZE_WIDTH_MM * this.PixeXlmm);
            int width = (int)Math.Round(DRAW_SIZE_HEIGHT_MM * this.PixeXlmm);

            var startHeaderPoint = GetHeaderSize();

            this._sizePrint = new RectangleF(0, startHeaderPoint.X, width, x);
        }

        /// <summary>
        /// X holds the header height in pixels (10 or 30 mm) and Y the 255 mm drawing width, so the
        /// point is a pair of sizes, not a position.
        /// </summary>
        public PointF GetHeaderSize(bool shortHeader = false)
        {
            if (shortHeader)
            {
                return new PointF((float)Math.Round(PRINT_HEADER_SHORT_MM * this.PixeXlmm), (float)Math.Round(DRAW_SIZE_HEIGHT_MM * this.PixeXlmm));
            }
            return new PointF((float)Math.Round(PRINT_HEADER_FULL_MM * this.PixeXlmm), (float)Math.Round(DRAW_SIZE_HEIGHT_MM * this.PixeXlmm));
        }

        public void SetPlotSize(bool shortHeader = false)
        {
            // This is 5 mm in pixels. The plot starts 5 mm right of SizePrint and is 5 mm
            // narrower, 180 mm tall under the short header or 160 mm under the full one. At 10
            // px/mm the full case gives (50, 300, 2500, 1600).
            var ecgOffsetCM = PixeXlmm * 5;
            if (shortHeader)
            {
                this._sizePrintPlot = new RectangleF((float)(this._sizePrint.X + ecgOffsetCM), (float)(PixeXlmm * PRINT_HEADER_SHORT_MM), (float)(this._sizePrint.Width - ecgOffsetCM), (float)((ecgOffsetCM) * 36));
                return;
            }

            this._sizePrintPlot = new RectangleF((float)(this._sizePrint.X + ecgOffsetCM), this._sizePrint.Y, (float)(this._sizePrint.Width - ecgOffsetCM), (float)(ecgOffsetCM * 32));
        }

        public void SetGridSize(bool shortHeader = false)
        {
            // The grid keeps SizePrint's left edge and spans 51 x 5 = 255 mm, the full drawing
            // width, starting below the chosen header with the same heights as the plot.
            var startHeaderPoint = GetHeaderSize(shortHeader);
            var ecgOffsetCM = 5 * PixeXlmm;
            if (shortHeader)
            {
                this._sizeGridPlot = new RectangleF(this._sizePrint.X, startHeaderPoint.X, (float)(ecgOffsetCM * 51), (float)(ecgOffsetCM * 36));

                return;
            }

            this._sizeGridPlot = new RectangleF(this._sizePrint.X, startHeaderPoint.X, (float)(ecgOffsetCM * 51), (float)(ecgOffsetCM * 32));
        }
    }
}
