using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// A destination on a page with a view (the mode and its parameters of a PDF destination
    /// array). Positions are in the page's visual coordinates (origin at the top left) when the
    /// page is known; otherwise they are stored as given.
    /// </summary>
    public abstract class PdfPageDestination : PdfDestination
    {
        /// <summary>
        /// A new destination shows the page with /XYZ and unchanged position and zoom.
        /// </summary>
        protected PdfPageDestination()
        {
            DestinationArray = new PdfCosArray();
            DestinationArray.Add(new PdfCosNumber(0));
            DestinationArray.Add(new PdfCosName("/XYZ"));
            DestinationArray.Add(new PdfCosNull());
            DestinationArray.Add(new PdfCosNull());
            DestinationArray.Add(new PdfCosNull());
        }

        /// <summary>
        /// The height used to turn visual coordinates into PDF ones, or 0 when no page is known.
        /// </summary>
        internal virtual double PageHeight
        {
            get { return 0; }
        }

        /// <summary>
        /// Gets or sets how the page is shown.
        /// </summary>
        public PdfDestinationZoomMode ZoomMode
        {
            get
            {
                string mode = DestinationArray.Length > 1 && DestinationArray[1] is PdfCosName ? (DestinationArray[1] as PdfCosName).Value : "/XYZ";
                switch (mode)
                {
                    case "/Fit": return PdfDestinationZoomMode.Fit;
                    case "/FitH": return PdfDestinationZoomMode.FitH;
                    case "/FitV": return PdfDestinationZoomMode.FitV;
                    case "/FitR": return PdfDestinationZoomMode.FitR;
                    case "/FitB": return PdfDestinationZoomMode.FitB;
                    case "/FitBH": return PdfDestinationZoomMode.FitBH;
                    case "/FitBV": return PdfDestinationZoomMode.FitBV;
                    default: return PdfDestinationZoomMode.XYZ;
                }
            }
            set
            {
                if (value == ZoomMode && DestinationArray.Length > 1)
                {
                    return;
                }
                // The parameters of the old mode do not carry over: the array is rebuilt with
                // empty parameters for the new one.
                PdfCosObject page = DestinationArray.Length > 0 ? DestinationArray[0] : new PdfCosNumber(0);
                int parameterCount;
                switch (value)
                {
                    case PdfDestinationZoomMode.XYZ: parameterCount = 3; break;
                    case PdfDestinationZoomMode.FitR: parameterCount = 4; break;
                    case PdfDestinationZoomMode.FitH:
                    case PdfDestinationZoomMode.FitV:
                    case PdfDestinationZoomMode.FitBH:
                    case PdfDestinationZoomMode.FitBV: parameterCount = 1; break;
                    default: parameterCount = 0; break;
                }
                while (DestinationArray.Length > 0)
                {
                    DestinationArray.RemoveAt(DestinationArray.Length - 1);
                }
                DestinationArray.Add(page);
                DestinationArray.Add(new PdfCosName("/" + value.ToString()));
                for (int i = 0; i < parameterCount; i++)
                {
                    DestinationArray.Add(new PdfCosNull());
                }
            }
        }

        /// <summary>
        /// Gets or sets the left edge (XYZ, FitV, FitBV, FitR).
        /// </summary>
        public double Left
        {
            get { return GetParameter(LeftIndex); }
            set { SetParameter(LeftIndex, value); }
        }

        /// <summary>
        /// Gets or sets the top edge (XYZ, FitH, FitBH, FitR).
        /// </summary>
        public double Top
        {
            get { return ToVisual(GetParameter(TopIndex)); }
            set { SetParameter(TopIndex, ToVisual(value)); }
        }

        /// <summary>
        /// Gets or sets the zoom factor (XYZ); 0 keeps the viewer's zoom.
        /// </summary>
        public double Zoom
        {
            get { return GetParameter(ZoomMode == PdfDestinationZoomMode.XYZ ? 4 : -1); }
            set { SetParameter(ZoomMode == PdfDestinationZoomMode.XYZ ? 4 : -1, value); }
        }

        private int LeftIndex
        {
            get
            {
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ:
                    case PdfDestinationZoomMode.FitV:
                    case PdfDestinationZoomMode.FitBV:
                    case PdfDestinationZoomMode.FitR:
                        return 2;
                    default:
                        return -1;
                }
            }
        }

        private int TopIndex
        {
            get
            {
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ: return 3;
                    case PdfDestinationZoomMode.FitH:
                    case PdfDestinationZoomMode.FitBH: return 2;
                    case PdfDestinationZoomMode.FitR: return 5;
                    default: return -1;
                }
            }
        }

        private double ToVisual(double value)
        {
            double height = PageHeight;
            return height > 0 ? height - value : value;
        }

        private double GetParameter(int index)
        {
            if (index < 0 || index >= DestinationArray.Length)
            {
                return 0;
            }
            PdfCosNumber number = DestinationArray[index] as PdfCosNumber;
            return number != null ? number.Value : 0;
        }

        private void SetParameter(int index, double value)
        {
            // A parameter the current mode does not have is ignored.
            if (index < 0)
            {
                return;
            }
            while (DestinationArray.Length <= index)
            {
                DestinationArray.Add(new PdfCosNull());
            }
            DestinationArray[index] = new PdfCosNumber(value);
        }
    }
}
