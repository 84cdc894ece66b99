namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Provides a list of supported rubber stamp names. 
	/// </summary>
	public class PdfRubberStampAnnotationName
	{
		/// <summary>
		/// Approved stamp.
		/// </summary>
		public const string Approved = "Approved";

		/// <summary>
		/// As is stamp.
		/// </summary>
		public const string AsIs = "AsIs";

		/// <summary>
		/// Confidential stamp.
		/// </summary>
		public const string Confidential = "Confidential";

		/// <summary>
		/// Departmental stamp.
		/// </summary>
		public const string Departmental = "Departmental";

		/// <summary>
		/// Draft stamp.
		/// </summary>
		public const string Draft = "Draft";

		/// <summary>
		/// Experimental stamp.
		/// </summary>
		public const string Experimental = "Experimental";

		/// <summary>
		/// Expired stamp.
		/// </summary>
		public const string Expired = "Expired";

		/// <summary>
		/// Final stamp.
		/// </summary>
		public const string Final = "Final";

		/// <summary>
		/// For comment stamp.
		/// </summary>
		public const string ForComment = "ForComment";

		/// <summary>
		/// For public release stamp.
		/// </summary>
		public const string ForPublicRelease = "ForPublicRelease";

		/// <summary>
		/// Not approved stamp.
		/// </summary>
		public const string NotApproved = "NotApproved";

		/// <summary>
		/// Not for public release stamp.
		/// </summary>
		public const string NotForPublicRelease = "NotForPublicRelease";

		/// <summary>
		/// Sold stamp.
		/// </summary>
		public const string Sold = "Sold";

		/// <summary>
		/// Top secret stamp.
		/// </summary>
		public const string TopSecret = "TopSecret";

		/// <summary>
		/// The constructor is private, so the class is only a holder for the name constants.
		/// </summary>
		PdfRubberStampAnnotationName()
		{
		}

		/// <summary>
		/// The match is ordinal and case-sensitive, so "draft" is not a standard name. A null name
		/// returns false.
		/// </summary>
		internal static  bool IsValidStampName(string name)
		{
			// This list must match the constants above. The Opacity, Color and Rect setters use it
			// to decide whether to rebuild a stamp's appearance.
			switch (name)
			{
				case Approved:
				case  AsIs:
				case  Confidential:
				case Departmental:
				case Draft:
				case  Experimental:
				case  Expired:
				case  Final:
				case  ForComment:
				case  ForPublicRelease:
				case  NotApproved:
				case  NotForPublicRelease:
				case  Sold:
				case  TopSecret:

					return true;

				default:

					return false;
			}
		}

	}
}
