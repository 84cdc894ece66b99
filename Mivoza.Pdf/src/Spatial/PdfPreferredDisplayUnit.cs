namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Specifies preferred unit at execution time for display of distance.
	/// </summary>
	public enum PdfPreferredDisplayUnit
	{
		/// <summary>
		/// Metre.
		/// </summary>
		Metre = 1,
		/// <summary>
		/// Kilometre.
		/// </summary>
		Kilometre = 2,
		/// <summary>
		/// Foot.
		/// </summary>
		Foot = 3,
		/// <summary>
		/// US Foot.
		/// </summary>
		USFoot = 4,
		/// <summary>
		/// Mile.
		/// </summary>
		Mile = 5,
		/// <summary>
		/// Nautical mile.
		/// </summary>
		NauticalMile = 6,

		/// <summary>
		/// Square metre.
		/// </summary>
		SquareMetre = 101,
		/// <summary>
		/// Hectare.
		/// </summary>
		Hectare = 102,
		/// <summary>
		/// Square kilometre.
		/// </summary>
		SquareKilometre = 103,
		/// <summary>
		/// Square US foot.
		/// </summary>
		SquareUSFoot = 104,
		/// <summary>
		/// Acre.
		/// </summary>
		Acre = 105,
		/// <summary>
		/// Square mile.
		/// </summary>
		SquareMile = 106,

		/// <summary>
		/// Degree.
		/// </summary>
		Degree = 201,
		/// <summary>
		/// Grad.
		/// </summary>
		Grad = 202
	}
}
