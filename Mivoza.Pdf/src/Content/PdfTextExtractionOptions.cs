using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Provides a clild for a PDF page text extraction operation. The client can use this classes to provide additional options for data extraction.
	/// </summary>
	public class PdfTextExtractionOptions
	{
		PdfVisualRectangle extractionBounds;
		PdfStandardRectangle considerationBounds;
		bool partialMatchFlag;
		bool addExtendedInformation;

		/// <summary>
		/// Initializes a new instance of the <see cref="Mivoza.Pdf.Content.PdfTextExtractionOptions"/> class.
		/// </summary>
		public PdfTextExtractionOptions()
		{
			// By default, extended information is on and partial matches are included.
			this.addExtendedInformation = true;
			this.partialMatchFlag = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Mivoza.Pdf.Content.PdfTextExtractionOptions"/> class.
		/// Only text within the specified visual bounds will be extracted.
		/// </summary>
		/// <param name="visualExtractionBounds">Visual bounds for extraction operation</param>
		public PdfTextExtractionOptions(PdfVisualRectangle visualExtractionBounds) : this()
		{
			// A null rectangle here means no bounds constraint, the same as the default
			// constructor.
			this.extractionBounds = visualExtractionBounds;
		}

		/// <summary>
		/// Gets or sets the visual bounds to constrain the extraction operation. Specify null for no constraint.
		/// </summary>
		public PdfVisualRectangle VisualExtractionBounds
		{
			get { return this.extractionBounds; }
			set { this.extractionBounds = value; }
		}

		/// <summary>
		/// Gets or sets the text rendering mode consideration bounds to constrain the extraction operation. Specify null for no constraint.
		/// </summary>
		internal PdfStandardRectangle TextConsiderationBounds
		{
			// This property is internal only and has no public setter or constructor argument.
			get { return this.considerationBounds; }
			set { this.considerationBounds = value; }
		}

		/// <summary>
		/// Gets or sets if partial matches are allowed. If false, fragments that don't fall entirely within the extraction bounds will be excluded.
		/// </summary>
		public bool IncludePartialMatches
		{
			get { return this.partialMatchFlag; }
			set { this.partialMatchFlag = value; }
		}

		/// <summary>
		/// Gets or sets flag if to include extended information. If set to false text extraction will not include properties PdfTextFragment.FragmentCorners, PdfTextFragment.TypographicFragmentCorners, PdfTextFragment.FontMetrics, PdfTextFragment.PostScriptFontName, PdfTextFragment.FriendlyFontName, PdfTextFragment.TransformedFontSize, PdfTextFragment.Glyphs and PdfTextFragment.TypographicFragmentCorners.
		/// </summary>
		public bool EnableExtendedInformation
		{
			get { return this.addExtendedInformation; }
			set { this.addExtendedInformation = value; }
		}
	}
}
