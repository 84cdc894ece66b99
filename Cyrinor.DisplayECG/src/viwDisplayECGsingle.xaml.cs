/*
 * Hosts the ECG display as a Xamarin.Forms view and hands almost every call to one
 * DisplayECGsingle object, created in the constructor with this view and replaceable through the
 * DisplayECGsingle property. Output goes to two images: imgWallpaper for the grid bitmap and
 * imgDisplay for the traces. Their bitmap properties read back the shared static bitmaps rather
 * than what the images show. Layout size changes reach the display as MONITOR output unless
 * DisableResize is set, and holds are re-raised through the static HOLDEvent.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Media.Imaging;
using System.Drawing;
using Xamarin.Forms;
using Cyrinor.ECG.SCPDefs;
using static Cyrinor.ECG.SCP2000;

namespace Cyrinor.uicontrols
{
    using static Cyrinor.Enumeration;

    /// <summary>
    /// Interaction logic for viwDisplayECGsingle.xaml
    /// </summary>
    public partial class viwDisplayECGsingle : ContentView
    {
        private const string CLASS_NAME = "viewDisplayECGsingle";

        /// <summary>
        /// When true, layout size changes are ignored, so the display keeps the size last passed to
        /// SizeToChange.
        /// </summary>
        public bool DisableResize { get; set; } = false;

        public int LenghtInPxForChannel => displayECG.LenghtInPxForChannel;

        public int HeightInPxForChannel =>displayECG.HeightInPxForChannel;

        public int LenghtInPx => displayECG.LenghtInPx;

        public int LenghtCanvasInPx => displayECG.LenghtCanvasInPx;

        public System.Drawing.Size Size => displayECG.Size;

        /// <summary>
        /// Single target of all the forwarding members below; replacing it through the
        /// DisplayECGsingle property redirects every one of them.
        /// </summary>
        private DisplayECGsingle displayECG;


        public viwDisplayECGsingle()
        {
            InitializeComponent();
            // The display receives this view so it can refer back to it; none of the forwarding
            // members checks it for null.
            displayECG = new DisplayECGsingle(this);
        }

        public DisplayECGsingle DisplayECGsingle
        {
            get { return displayECG; }
            set { displayECG = value;}
        }

        public bool IsReady => displayECG.IsReady;

        private bool _activityIndicatorEnable = false;
        public bool IsActivityIndicatorEnable => _activityIndicatorEnable;
        /// <summary>
        /// Shows or hides the busy indicator over the display.
        /// </summary>
        public void setActivityIndicator(bool value)
        {
            // Keeps the flag and the indicator's running state in step. IsActivityIndicatorEnable
            // reports the flag, not the control.
            _activityIndicatorEnable = value;
            if (_activityIndicatorEnable)
            {
                myActivityIndicator.IsRunning = true;
            }
            else
            {
                myActivityIndicator.IsRunning = false;
            }
        }
        /// <summary>
        /// Get and set are not symmetric: reading returns the shared WallPaper.wBitmap, while
        /// writing only changes what imgWallpaper shows.
        /// </summary>
        public WriteableBitmap WallpaperBitmap
        {
            get
            {
                return WallPaper.wBitmap;
            }
            set
            {
                // The image keeps the bitmap's own size, so each bitmap pixel stays one screen
                // pixel and the millimetre spacing matches the DPI it was drawn for.
                imgWallpaper.Source = value;
            }
        }


        /// <summary>
        /// As with WallpaperBitmap, reading returns the shared Lead.wBitmap, while writing only
        /// sets the source of imgDisplay.
        /// </summary>
        public WriteableBitmap DisplayBitmap
        {
            get
            {
                return Lead.wBitmap;
            }
            set
            {
                // Traces go on their own image above the wallpaper, so redrawing them leaves the
                // paper pattern alone.
                imgDisplay.Source = value;
            }
        }

        public void ClearZone()
        {
            displayECG.ClearZone();
        }

        public void SelectZone(PointF pStart, PointF pEnd, int bufferPxLenght)
        {
            displayECG.SelectZone(pStart, pEnd, bufferPxLenght);
        }

        public void ResetLeadsPoint()
        {
           displayECG.ResetLeadsPoint();
        }

        public void ResetLeadsPoint(bool all, bool drawingOffBorderDisable)
        {
            displayECG.ResetLeadsPoint(all, drawingOffBorderDisable);
        }

        /// <summary>
        /// When stop is true the samples are dropped, not queued, and the display is left
        /// unchanged.
        /// </summary>
        public void Plot(int[][] sample, double[] distance, bool[] paceMaker, bool stop)
        {
            if (stop)
            {
                return;
            }
            displayECG.Plot(sample, distance, paceMaker);
        }

        public void Plot(int[][] sample, double[] distance, bool stop)
        {
            if (stop)
            {
                return;
            }
            // With no pacemaker flags given, a new array of distance.Length entries, all false, is
            // passed so no sample is flagged.
            displayECG.Plot(sample, distance, new bool[distance.Length]);
        }


        /// <summary>
        /// Print plotting follows the same stop rule as the live Plot calls.
        /// </summary>
        public void PlotPrint(short[][] sample, double[] distance, bool isLeadFail, bool stop)
        {
            if (stop)
            {
                return;
            }
            displayECG.PlotPrint(sample, distance, isLeadFail);
        }


        /// <summary>
        /// Off-line plotting has no stop flag and always forwards.
        /// </summary>
        public void PlotOffLine(short[][] Sample, double[] Distance, bool ResetPrec,
                            System.Collections.Generic.List<double> Bookmark, System.Collections.Generic.List<double> PaceMaker)
        {
            displayECG.PlotOffLine(Sample, Distance, ResetPrec, Bookmark, PaceMaker);
        }




        public void Initialize()
        {
            displayECG.Initialize();
        }

        public bool Freeze
        {
            get
            {
                return displayECG.Freeze;
            }
            set
            {
                displayECG.Freeze = value;
            }
        }

        /// <summary>
        /// Layout resizes pass MONITOR output with true as the third argument, while the public
        /// SizeToChange passes false. The view's Width and Height are truncated to whole units.
        /// </summary>
        private void UserControl_SizeChanged(object sender, EventArgs e)
        {
            if (DisableResize)
            {
                return;
            }

            System.Drawing.Rectangle size = new System.Drawing.Rectangle(0, 0, (int)this.Width, (int)this.Height);
            this.displayECG.SizeToChange(size, OUTPUT_TYPE.MONITOR, true);
        }

        public void SizeToChange(System.Drawing.Rectangle size, OUTPUT_TYPE OutputType)
        {
            this.displayECG.SizeToChange(size, OutputType,false);
        }

        public void setOrder(LEADS_ORDER order, bool pediatric, LEAD[] rhytmLead, LEAD rhytmProgressLead)
        {
            displayECG.setOrder(order, pediatric, rhytmLead, rhytmProgressLead);
        }

        /// <summary>
        /// WallPaper.wBitmap is read only after the display's setGridColor returns, so whatever
        /// that call leaves there is what imgWallpaper shows.
        /// </summary>
        public void setGridColor(string gridColor)
        {
            displayECG.setGridColor(gridColor);
            WallpaperBitmap = WallPaper.wBitmap;
        }

        public void setShowArrow(bool showArror)
        {
            displayECG.setShowArrow(showArror);
        }

        public void setSeparatorWidth(int separatorWidth)
        {
            displayECG.setSeparatorWidth(separatorWidth);
        }

        public void setSeparatorColor(int separatorColor)
        {
            displayECG.setSeparatorColor(separatorColor);
        }

        public void setSelectColor(int selectColor)
        {
            displayECG.setSelectColor(selectColor);
        }

        public void setPreviewMode(bool previewMode)
        {
            displayECG.setPreviewMode(previewMode);
        }

        public void setNumOfLeads(byte numOfLeads)
        {
            displayECG.setNumOfLeads(numOfLeads);
        }

        public void setRhythmLeads(LEAD[] rhythmLeads)
        {
            displayECG.setRhythmLeads(rhythmLeads);
        }

        public void setDemoMode(bool demoMode)
        {
            displayECG.setDemoMode(demoMode);
        }

        public void setLayout(LEADS_VIEW view)
        {
            displayECG.setLayout(view);
        }

        public void setRate(int rate)
        {
            displayECG.setRate(rate);
        }

        public void setGain(double gain)
        {
            displayECG.setGain(gain);
        }

        public void setFilterMuscolar(LPFreq filterMuscolar)
        {
            displayECG.setFilterMuscolar(filterMuscolar);
        }

        public void setDpi(float dpi)
        {
            displayECG.setDpi(dpi);
        }

        /// <summary>
        /// Unlike setGridColor, this does not push a bitmap into imgWallpaper.
        /// </summary>
        public void setGrid(GRID displayGrid)
        {
            displayECG.setGrid(displayGrid);
        }
        public bool DrawingOffBorderDisable
        {
            get { return displayECG.DrawingOffBorderDisable; }
            set { displayECG.DrawingOffBorderDisable = value; }
        }
        /// <summary>
        /// Read through the DisplayECGsingle property, which returns the same displayECG field.
        /// </summary>
        public DISPLAY_TYPE DisplayType => DisplayECGsingle.DisplayType;

        public void setDisplayType(DISPLAY_TYPE displayType)
        {
            displayECG.setDisplayType(displayType);
        }
        public void setAntialias(bool antialias)
        {
            displayECG.setAntialias(antialias);
        }

        public void Clear()
        {
            displayECG.Clear();
        }

        public void ResetLeadsPointPrint()
        {
            this.displayECG.ResetLeadsPointPrint();
        }

        /// <summary>
        /// A hold on the display, at its point in the display (as the platform delivers it).
        /// </summary>
        public static event Action<PointF> HOLDEvent;

        /// <summary>
        /// HOLDEvent is static, so subscribers receive holds from every instance of this view and
        /// stay referenced beyond the life of any one view. The Xamarin point is converted to a
        /// float PointF, and with no subscribers nothing happens.
        /// </summary>
        public void SendHold(Xamarin.Forms.Point point)
        {
            HOLDEvent?.Invoke(new PointF((float)point.X, (float)point.Y));
        }

        public void DrawPointCaliber(PointF point)
        {
            displayECG.DrawPointCaliber(point);
        }

        public void DrawFiducialPoints(FiductialPoints fp)
        {
            displayECG.DrawFiducialPoints(fp);
        }

        public bool IsSelectedZone()
        {
            return displayECG.IsSelectedZone();
        }
    }
}
