/*
 * A Xamarin.Forms view that wraps the inner myProgressBar element in a ScrollView named scroll.
 * Most members forward to myProgressBar and keep no state of their own; the rest drive the
 * ScrollView directly. A size change reaches myProgressBar as a drawing size with the scroll bar
 * height taken off. Live data goes through Start, while StartOffLine first initializes the bar and
 * its thumbs itself. Touches are passed back out through a static event.
 */
using static Cyrinor.Enumeration;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Cyrinor.controls
{
	public partial class viwProgressBar : ContentView
	{
		/// <summary>
		/// Sizes of the scroll bar. A Xamarin.Forms scroll bar is drawn over the content and takes
		/// no room of its own, so they are 0.
		/// </summary>
		public static double HorizontalScrollBarHeightKey = 0;
		public static double HorizontalScrollBarButtonWidthKey = 0;
		public static double HorizontalScrollBarThumbWidthKey = 0;
		/// <summary>
		/// Like the other forwarding properties, these read and write myProgressBar, so the values
		/// live there.
		/// </summary>
		public bool ReviewLimitIsEnabled { set { myProgressBar.ReviewLimitIsEnabled = value; } get { return myProgressBar.ReviewLimitIsEnabled; } }
		public PIXEL_RANGE ReviewPixelRange { set { myProgressBar.ReviewPixelRange = value; } get { return myProgressBar.ReviewPixelRange; } }
        public bool Freeze { set { myProgressBar.Freeze = value; } get { return myProgressBar.Freeze; } }
		/// <summary>
		/// ScrollViewer and myScroll return the same ScrollView.
		/// </summary>
		public ScrollView ScrollViewer { get { return scroll; } }
		public ScrollView myScroll { get { return scroll; } }
		public bool IsReady { get { return myProgressBar.IsReady; } }

		public System.Drawing.Point[] Center( System.Drawing.Point pStart, System.Drawing.Point pEnd, int horizontalOffset )
		{
			return myProgressBar.Center( pStart,pEnd, horizontalOffset );
		}

		public viwProgressBar()
		{
			InitializeComponent();
			myProgressBar.Aspect = Aspect.Fill;
			// A tap on the lead's name takes the next rhythm lead.
			var tapLead = new TapGestureRecognizer();
			// The handler is attached once, when the view is built, so each tap on lblLead reaches
			// myProgressBar.
			tapLead.Tapped += myProgressBar.ChangeLeadRhytm;
			lblLead.GestureRecognizers.Add( tapLead );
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
		public void Start( short[] sample, double[] distancePx, int[] index, bool stop )
        {
			// When stop is true, nothing is passed on and the bar is left as it was.
			if( stop )
				return;
			myProgressBar.Start( sample, distancePx, index );
	    }
        public void StartOffLine(short[] sample, double[] distancePx, int[] index, List<int> bookmark)
        {
			// The bar is re-initialized on every call, so StartOffLine can be used without a prior
			// call to Initialize.
			myProgressBar.Initialize( this );
			// The last distance is the extent given to InitializeThumbs, so distancePx must not be
			// null or empty; Last() throws on an empty array.
			myProgressBar.InitializeThumbs( this, distancePx.Last() );
			myProgressBar.StartOffLine( sample, distancePx, index, bookmark );
		}

		public void ClearZone()
		{
			// Clears this view's own background, not anything inside myProgressBar.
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
			// The thumb state is read from myAVGCanvas, not from myProgressBar.
			return myAVGCanvas.IsThumbSelected();
		}

		private void ProgressBarWpf_SizeChanged( object sender, EventArgs e )
		{
			// The horizontal scrollbar's thickness is taken off the drawing height (none here, as
			// the bar is drawn over the content).
			double sizeScroll = HorizontalScrollBarHeightKey;

			// decremento l'altezza della dimensione della scrollBar
			double w = this.Width;
			double h = this.Height;
			// The casts truncate: a width of 800.6 and a height of 300.9, less a scroll bar height
			// of 0, give a size of 800 by 300.
			System.Drawing.Size s = new System.Drawing.Size( (int)w, (int)h - (int)sizeScroll );
			myProgressBar.SizeChanged( s );
		}

		public double HorizontalOffset
		{
			get { return scroll.ScrollX; }
		}
		public double ScrollToHorizontalOffset
		{
			// Write-only property: ScrollToAsync is not awaited, so the scroll may still be
			// running when the setter returns. The vertical position is kept and the move is not
			// animated.
			set { scroll.ScrollToAsync( value, scroll.ScrollY, false ); }
		}
		public void ScrollToRightEnd()
		{
			// Passes the content width as X to reach the right end, and keeps Y as it is.
			scroll.ScrollToAsync( scroll.ContentSize.Width, scroll.ScrollY, false );
		}
		public void ScrollToLeftEnd()
		{
			scroll.ScrollToAsync( 0, scroll.ScrollY, false );
		}
		public void ScrollToEnd()
		{
			// ScrollToEnd and ScrollToHome move vertically and keep the current X, unlike the two
			// horizontal methods above.
			scroll.ScrollToAsync( scroll.ScrollX, scroll.ContentSize.Height, false );
		}
		public void ScrollToHome()
		{
			scroll.ScrollToAsync( scroll.ScrollX, 0, false );
		}

		public double ScrollContentSize { get { return myProgressBar.ScrollContentSize; } }
		public double PxFor10Seconds {  get { return myProgressBar.PxFor10Seconds; } set { myProgressBar.PxFor10Seconds = value; } }
		public int Scrolling { get { return myProgressBar.Scrolling; } set { myProgressBar.Scrolling = value; } }
		public int SampleTime { get { return myProgressBar.SampleTime; } set { myProgressBar.SampleTime = value; } }
		public int Decimation { get { return myProgressBar.Decimation; } set { myProgressBar.Decimation = value;} }
		public Cyrinor.ECG.SCPDefs.LEAD Lead { get { return myProgressBar.Lead; } set { myProgressBar.Lead = value; } }
		public LEADS_ORDER Order { get { return myProgressBar.Order; } set { myProgressBar.Order = value; } }
		/// <summary>
		/// The colour settings given as ARGB integers are write-only here; only the selection-zone
		/// one can be read back.
		/// </summary>
		public int ColorBackgroundArgb { set { myProgressBar.ColorBackgroundArgb = value; } }
		public int ColorPlotArgb { set { myProgressBar.ColorPlotArgb = value; } }
		public int ColorScrollingZoneArgb { set { myProgressBar.ColorScrollingZoneArgb = value; } }
		public int ColorSelectZoneArgb { set { myProgressBar.ColorSelectZoneArgb = value; } get { return myProgressBar.ColorSelectZoneArgb; } }
		public System.Drawing.Color ColorScrollingZone { set { myProgressBar.ColorScrollingZone = value; } get { return myProgressBar.ColorScrollingZone; } }
		public System.Drawing.Color ColorSecondBar { set { myProgressBar.ColorSecondBar = value; } get { return myProgressBar.ColorSecondBar; } }
		/// <summary>
		/// Write-only, and does the same as setAntialias.
		/// </summary>
		public bool Antialias { set { myProgressBar.setAntialias( value ); } }

		public void setDpi( float dpi )
		{
			myProgressBar.setDpi( dpi );
		}

		/// <summary>
		/// A touch on the bar, at its point in the bar (as the platform delivers it).
		/// </summary>
		public static event EventHandler<Point> SCROLLPOSITIONEvent;

		public void SendTouch( Point point )
		{
			// The event is static, so every subscriber hears touches from every instance, with
			// that instance as the sender. If there are no subscribers, nothing happens.
			SCROLLPOSITIONEvent?.Invoke( this, point );
		}

		public System.Drawing.Point ScrollPosition( System.Drawing.Point pointMouse )
		{
			// Maps a pointer position through myProgressBar; this view adds no offset of its own.
			return myProgressBar.ScrollPosition( pointMouse );
		}

	}
}
