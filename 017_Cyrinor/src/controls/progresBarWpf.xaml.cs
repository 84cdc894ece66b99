using static Cyrinor.Enumeration;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing;

namespace Cyrinor.controls
{
	public partial class ProgressBarWpf : UserControl
	{
		/// <summary>
		/// These fields hold resolved sizes, not resource keys. They are read once when the type is
		/// first used, so later changes to the system scrollbar settings are not picked up.
		/// </summary>
		public static double HorizontalScrollBarHeightKey = (double)new StaticResourceExtension(SystemParameters.HorizontalScrollBarHeightKey).ProvideValue(null);
		public static double HorizontalScrollBarButtonWidthKey = (double)new StaticResourceExtension(SystemParameters.HorizontalScrollBarButtonWidthKey).ProvideValue(null);
		public static double HorizontalScrollBarThumbWidthKey = (double)new StaticResourceExtension(SystemParameters.HorizontalScrollBarThumbWidthKey).ProvideValue(null);
		public bool ReviewLimitIsEnabled { set { myProgressBar.ReviewLimitIsEnabled = value; } get { return myProgressBar.ReviewLimitIsEnabled; } }
		public PIXEL_RANGE ReviewPixelRange { set { myProgressBar.ReviewPixelRange = value; } get { return myProgressBar.ReviewPixelRange; } }
        public bool Freeze { set { myProgressBar.Freeze = value; } get { return myProgressBar.Freeze; } }
		public ScrollViewer ScrollViewer { get { return scroll; } }

		public System.Drawing.Point[] Center( System.Drawing.Point pStart, System.Drawing.Point pEnd, int horizontalOffset )
		{
			return myProgressBar.Center( pStart,pEnd, horizontalOffset );
		}

		public ProgressBarWpf()
		{
			InitializeComponent();
			myProgressBar.Stretch = Stretch.None;
		}

		public void Initialize()
		{	
			myProgressBar.Initialize( this );
		}
		public void SetBookmark()
		{
			myProgressBar.SetBookmark();
		}

		public void setAntialias( bool antialias )
		{
			myProgressBar.setAntialias( antialias );
		}
		/// <summary>
		/// When stop is true, the call is ignored and nothing reaches the bar.
		/// </summary>
		public void Start( short[] sample, double[] distancePx, int[] index, bool stop )
        {
			if( stop )
				return;
			myProgressBar.Start( sample, distancePx, index );
	    }
        /// <summary>
        /// The order matters: the bar is reset first, then its thumbs are sized to the last
        /// distancePx value (the total length), then the data is drawn. An empty distancePx makes
        /// Last() throw before anything is drawn.
        /// </summary>
        public void StartOffLine(short[] sample, double[] distancePx, int[] index, List<int> bookmark)
        {
			myProgressBar.Initialize( this );
			myProgressBar.InitializeThumbs( this, distancePx.Last() );
			myProgressBar.StartOffLine( sample, distancePx, index, bookmark );
		}

		public void ClearZone()
		{
			this.Background = null;
		}

		public void SelectZone( System.Drawing.PointF pPrec, System.Drawing.PointF pNext, System.Drawing.Color color )
        {
			myProgressBar.SelectZone( pPrec, pNext, color );
		}

		public void ScrollingZone( System.Drawing.Point pPrec, System.Drawing.Point pNext, System.Drawing.Color color )
		{
			myProgressBar.ScrollingZone( pPrec, pNext, color );
		}

		public bool IsThumbSelected()
		{
			return myAVGCanvas.IsThumbSelected();
		}

		private void ProgressBarWpf_SizeChanged( object sender, SizeChangedEventArgs e )
		{
			// The horizontal scrollbar is always visible, so its thickness is taken off the
			// drawing height. The vertical bar width is used as that thickness, e.g. a 300 px
			// control with a 17 px bar gives the bar 283 px.
			double sizeScroll = (double)new StaticResourceExtension( SystemParameters.VerticalScrollBarWidthKey ).ProvideValue( null );

			// decremento l'altezza della dimensione della scrollBar
			double w = this.ActualWidth;
			double h = this.ActualHeight;
			// Each size is truncated to int before subtracting, so fractional DIP sizes lose their
			// fraction.
			System.Drawing.Size s = new System.Drawing.Size( (int)w, (int)h - (int)sizeScroll );
			myProgressBar.SizeChanged( s );
		}

		public double HorizontalOffset
		{
			get { return scroll.HorizontalOffset; }
		}
		/// <summary>
		/// This property is write-only: setting it scrolls the viewer, and the current position is
		/// read through HorizontalOffset.
		/// </summary>
		public double ScrollToHorizontalOffset
		{
			set { scroll.ScrollToHorizontalOffset( value ); }
		}
		public void ScrollToRightEnd()
		{
			scroll.ScrollToRightEnd();
		}
		public void ScrollToLeftEnd()
		{
			scroll.ScrollToLeftEnd();
		}
		public void ScrollToEnd()
		{
			scroll.ScrollToEnd();
		}
		public void ScrollToHome()
		{
			scroll.ScrollToHome();
		}

		public double ScrollContentSize { get { return myProgressBar.ScrollContentSize; } }
		public double PxFor10Seconds {  get { return myProgressBar.PxFor10Seconds; } set { myProgressBar.PxFor10Seconds = value; } }
		public int Scrolling { get { return myProgressBar.Scrolling; } set { myProgressBar.Scrolling = value; } }
		public int SampleTime { get { return myProgressBar.SampleTime; } set { myProgressBar.SampleTime = value; } }
		public int Decimation { get { return myProgressBar.Decimation; } set { myProgressBar.Decimation = value;} }
		public Cyrinor.ECG.SCPDefs.LEAD Lead { get { return myProgressBar.Lead; } set { myProgressBar.Lead = value; } }
		public LEADS_ORDER Order { get { return myProgressBar.Order; } set { myProgressBar.Order = value; } }
		public int ColorBackgroundArgb { set { myProgressBar.ColorBackgroundArgb = value; } }
		public int ColorPlotArgb { set { myProgressBar.ColorPlotArgb = value; } }
		public int ColorScrollingZoneArgb { set { myProgressBar.ColorScrollingZoneArgb = value; } }
		public int ColorSelectZoneArgb { set { myProgressBar.ColorSelectZoneArgb = value; } get { return myProgressBar.ColorSelectZoneArgb; } }
		public System.Drawing.Color ColorScrollingZone { set { myProgressBar.ColorScrollingZone = value; } get { return myProgressBar.ColorScrollingZone; } }
		public System.Drawing.Color ColorSecondBar { set { myProgressBar.ColorSecondBar = value; } get { return myProgressBar.ColorSecondBar; } }
		/// <summary>
		/// This is write-only and behaves the same as setAntialias.
		/// </summary>
		public bool Antialias { set { myProgressBar.setAntialias( value ); } }

		public void setDpi( float dpi )
		{
			myProgressBar.setDpi( dpi );
		}

		public System.Drawing.Point ScrollPosition( System.Drawing.Point pointMouse )
		{
			return myProgressBar.ScrollPosition( pointMouse );
		}

	}
}
