namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents document features that are enabled or disabled when PdfDocument instance is created.
	/// </summary>
	public class PdfDocumentFeatures
	{
		#region Constructors

		/// <summary>
		/// Creates new instance of PdfDocumentFeatures class.
		/// </summary>
		public PdfDocumentFeatures()
		{
			enableDocumentStructureTree = false;
			enableDocumentThreads = false;
			enablePages = true;
			enablePageGraphics = true;
			enablePageAnnotations = true;
			enableDocumentOutline = true;
			enableDocumentFormFields = true;
			enableDocumentJavaScriptBlocks = true;
			enableDocumentFileAttachments = true;
			enableDocumentNamedDestinations = true;
		}

		/// <summary>
		/// Sets every switch, including the internal EnableDocumentThreads and EnableDocumentStructureTree, to the same
		/// value, so one call yields an all-on or all-off set.
		/// </summary>
		internal PdfDocumentFeatures(bool enable)
		{
			enableDocumentNamedDestinations = enable;
			enableDocumentOutline = enable;
			enableDocumentFileAttachments = enable;
			enableDocumentFormFields = enable;
			enableDocumentJavaScriptBlocks = enable;
			enableDocumentStructureTree = enable;
			enableDocumentThreads = enable;
			enablePageAnnotations = enable;
			enablePageGraphics = enable;

			this.enablePages = enable;
		}

		#endregion Constructors

		/// <summary>
		/// Each switch is held in its own field and read or written only through the matching
		/// property, with no checks or side effects.
		/// </summary>
		private bool enablePages;
		private bool enablePageGraphics;
		private bool enablePageAnnotations;
		private bool enableDocumentOutline;
		private bool enableDocumentFormFields;
		private bool enableDocumentJavaScriptBlocks;
		private bool enableDocumentFileAttachments;
		private bool enableDocumentNamedDestinations;
		private bool enableDocumentThreads;
		private bool enableDocumentStructureTree;

		#region Properties

		/// <summary>
		/// Gets or sets a value that indicates whether features related to pages handling is enabled in document processing. (Default is true)
		/// </summary>
		public bool EnablePages
		{
			get
			{
				return this.enablePages;
			}
			set
			{
				this.enablePages = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether features related to pages graphics handling is enabled in document processing. (Default is true)
		/// </summary>
		public bool EnablePageGraphics
		{
			get
			{
				return enablePageGraphics;
			}
			set
			{
				enablePageGraphics = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether features related to pages annotations handling is enabled in document processing. (Default is true)
		/// </summary>
		public bool EnablePageAnnotations
		{
			get
			{
				return enablePageAnnotations;
			}
			set
			{
				enablePageAnnotations = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether features related to document outline (bookmarks) handling is enabled in document processing. (Default is true)
		/// </summary>
		public bool EnableDocumentOutline
		{
			get
			{
				return enableDocumentOutline;
			}
			set
			{
				enableDocumentOutline = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether features related to document form fields, widgets handling is enabled in document processing. (Default is true)
		/// </summary>
		public bool EnableDocumentFormFields
		{
			get
			{
				return enableDocumentFormFields;
			}
			set
			{
				enableDocumentFormFields = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether features related to document JavaScript blocks handling is enabled in document processing. (Default is true)
		/// </summary>
		public bool EnableDocumentJavaScriptBlocks
		{
			get
			{
				return enableDocumentJavaScriptBlocks;
			}
			set
			{
				enableDocumentJavaScriptBlocks = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether features related to file attachments handling is enabled in document processing. (Default is true)
		/// </summary>
		public bool EnableDocumentFileAttachments
		{
			get
			{
				return enableDocumentFileAttachments;
			}
			set
			{
				enableDocumentFileAttachments = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether features related to document named destinations handling is enabled in document processing. (Default is true)
		/// </summary>
		public bool EnableDocumentNamedDestinations
		{
			get
			{
				return enableDocumentNamedDestinations;
			}
			set
			{
				enableDocumentNamedDestinations = value;
			}
		}

		/// <summary>
		/// Internal, so code outside this assembly cannot read or change it through this type; only
		/// the internal constructor or internal code sets it.
		/// </summary>
		internal bool EnableDocumentThreads
		{
			get
			{
				return enableDocumentThreads;
			}
			set
			{
				enableDocumentThreads = value;
			}
		}

		/// <summary>
		/// Internal like EnableDocumentThreads; the public constructor sets it to false.
		/// </summary>
		internal bool EnableDocumentStructureTree
		{
			get
			{
				return enableDocumentStructureTree;
			}
			set
			{
				enableDocumentStructureTree = value;
			}
		}

		#endregion Properties
	}
}
