using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// The PDF viewer preferences.
	/// </summary>
	public class PdfViewerPreferences
	{
		PdfCosDictionary dictionary;

		/// <summary>
		/// Constructs new instance of the PDF viewer preferences.
		/// </summary>
		public PdfViewerPreferences()
			: this(new PdfCosDictionary())
		{
		}

		internal PdfViewerPreferences(PdfCosDictionary dictionary)
		{
			this.dictionary = dictionary;
		}

		/// <summary>
		/// Gets the underlying PDF dictionary.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get { return dictionary; }
		}

		/// <summary>
		/// Gets and sets if the viewer tools should be hidden on the viewer window.
		/// </summary>
		public bool HideToolbar
		{
			// Each flag reads as false when its key is absent; the setters always write an
			// explicit boolean, even false.
			get { return dictionary.GetKeyValueAsBool(PdfNames.HideToolbar, false); }
			set { dictionary[PdfNames.HideToolbar] = new PdfCosBoolean(value); }
		}

		/// <summary>
		/// Gets and sets if the viewer menu bar should be hidden on the viewer window.
		/// </summary>
		public bool HideMenubar
		{
			get { return dictionary.GetKeyValueAsBool(PdfNames.HideMenubar, false); }
			set { dictionary[PdfNames.HideMenubar] = new PdfCosBoolean(value); }
		}

		/// <summary>
		/// Gets and sets if the viewer user interface elements (e.g. scroll bars and navigation controls)
		/// should be hidden, leaving only the document contents displayed.
		/// </summary>
		public bool HideWindowUI
		{
			get { return dictionary.GetKeyValueAsBool(PdfNames.HideWindowUI, false); }
			set { dictionary[PdfNames.HideWindowUI] = new PdfCosBoolean(value); }
		}

		/// <summary>
		/// Gets and sets if the viewer window should be resized to fit the first displayed page.
		/// </summary>
		public bool FitWindow
		{
			get { return dictionary.GetKeyValueAsBool(PdfNames.FitWindow, false); }
			set { dictionary[PdfNames.FitWindow] = new PdfCosBoolean(value); }
		}

		/// <summary>
		/// Gets and sets if the viewer window should be be positioned in the center of the screen.
		/// </summary>
		public bool CenterWindow
		{
			get { return dictionary.GetKeyValueAsBool(PdfNames.CenterWindow, false); }
			set { dictionary[PdfNames.CenterWindow] = new PdfCosBoolean(value); }
		}

		/// <summary>
		/// Gets and sets the viewer window title should display the document title
		/// </summary>
		public bool DisplayDocumentTitle
		{
			get { return dictionary.GetKeyValueAsBool(PdfNames.DisplayDocTitle, false); }
			set { dictionary[PdfNames.DisplayDocTitle] = new PdfCosBoolean(value); }
		}

		/// <summary>
		/// Gets and sets the page mode to use when exiting full-screen mode.
		/// </summary>
		public PdfDisplayMode NonFullScreenPageMode
		{
			get
			{
				var result = PdfDisplayMode.UseNone;
				// Unrecognised names fall back to UseNone, the same as a missing key.
				var mode = dictionary.GetKeyValueAsString(PdfNames.NonFullScreenPageMode, "/UseNone");

				if (mode == "/UseNone")
					result = PdfDisplayMode.UseNone;
				else if (mode == "/UseOutlines")
					result = PdfDisplayMode.UseOutlines;
				else if (mode == "/UseThumbs")
					result = PdfDisplayMode.UseThumbs;
				else if (mode == "/FullScreen")
					result = PdfDisplayMode.FullScreen;
				else if (mode == "/UseOC")
					result = PdfDisplayMode.UseOC;
				else if (mode == "/UseAttachments")
					result = PdfDisplayMode.UseAttachments;

				return result;
			}
			set
			{
				// Writes only on a change, so setting UseNone on a dictionary without the key
				// leaves it absent. The name is built from the enum member name, so members must
				// keep their spelling, e.g. UseOutlines becomes "/UseOutlines".
				if (this.NonFullScreenPageMode != value)
					dictionary[PdfNames.NonFullScreenPageMode] = new PdfCosName("/" + value);
			}
		}

		/// <summary>
		/// Gets and sets the page scaling option that should be selected when a print dialog is displayed.
		/// </summary>
		public PdfPrintScaling PrintScaling
		{
			get
			{
				var result = PdfPrintScaling.AppDefault;
				// Any name other than "/None" reads as AppDefault.
				var scaling = dictionary.GetKeyValueAsString(PdfNames.PrintScaling, "/AppDefault");

				if (scaling == "/AppDefault")
					result = PdfPrintScaling.AppDefault;
				else if (scaling == "/None")
					result = PdfPrintScaling.None;

				return result;
			}
			set
			{
				// Stored as "/" plus the enum member name, e.g. None becomes "/None"; unchanged
				// values are not rewritten.
				if (this.PrintScaling != value)
					dictionary[PdfNames.PrintScaling] = new PdfCosName("/" + value);
			}
		}

		/// <summary>
		/// Gets and sets the paper handling option that should be used when printing the file from the print dialog.
		/// </summary>
		public PdfDuplexPrinting DuplexPrinting
		{
			get
			{
				var result = PdfDuplexPrinting.None;
				var duplex = dictionary.GetKeyValueAsString(PdfNames.Duplex, "/None");

				if (duplex == "/None")
					result = PdfDuplexPrinting.None;
				else if (duplex == "/Simplex")
					result = PdfDuplexPrinting.Simplex;
				else if (duplex == "/DuplexFlipLongEdge")
					result = PdfDuplexPrinting.DuplexFlipLongEdge;
				else if (duplex == "/DuplexFlipShortEdge")
					result = PdfDuplexPrinting.DuplexFlipShortEdge;

				return result;
			}
			set
			{
				// None is expressed by removing the key rather than writing "/None", so a freshly
				// set None reads back through the getter's default.
				if (this.DuplexPrinting != value)
				{
					if (value == PdfDuplexPrinting.None)
						dictionary[PdfNames.Duplex] = null;
					else
						dictionary[PdfNames.Duplex] = new PdfCosName("/" + value);
				}
			}
		}

		/// <summary>
		///  Gets and sets if the PDF page size should be used to select the input paper tray.
		///  This setting influences only the preset values used to populate the print dialog.
		/// </summary>
		public bool PickTrayByPdfSize
		{
			get { return dictionary.GetKeyValueAsBool(PdfNames.PickTrayByPDFSize, false); }
			set { dictionary[PdfNames.PickTrayByPDFSize] = new PdfCosBoolean(value); }
		}

		/// <summary>
		/// Gets and sets the page numbers used to initialize the print dialog box when the file is printed. 
		/// The array shall be pairs of integers (start page, end page).
		/// </summary>
		public int[] PrintPageRange
		{
			get
			{
				int[] result = null;

				// A value under this key that is not an array reads as null, the same as no value.
				var cosArray = dictionary[PdfNames.PrintPageRange] as PdfCosArray;
				if (cosArray != null)
					result = cosArray.GetIntArray();

				return result;
			}
			set
			{
				if (value == null)
				{
					// Null clears the key, leaving the page range to the viewer.
					dictionary[PdfNames.PrintPageRange] = null;
				}
				else
				{
					// Ranges are start and end pairs, so {1, 3, 5, 9} is accepted and {1, 3, 5}
					// throws before anything is stored.
					if ((value.Length % 2) == 1)
						throw new System.ArgumentException("PrintPageRange array must have an even number of elements.");

					dictionary[PdfNames.PrintPageRange] = new PdfCosArray(value);
				}
			}
		}

		/// <summary>
		/// Gets and sets the default number of copies that should be set initially when the document is printed.
		/// </summary>
		public int NumberOfCopies
		{
			// The "/NumCopies" key falls back to 1 when absent; the setter stores any integer,
			// including zero or negatives.
			get { return dictionary.GetInt("/NumCopies", 1); }
			set { dictionary[PdfNames.NumCopies] = new PdfCosNumber(value); }
		}
	}
}
