namespace Mivoza.Pdf.Portfolios
{
	/// <summary>
	/// Designates the type of attribute data present in the collection field dictionary for a PDF portfolio attribute definition associated with a collection schema dictionary and child files.
	/// </summary>
	public enum PdfPortfolioAttributeDefinitionType
	{
		/// <summary>
		/// The attribute does not have type defined in the collection field dictionary.
		/// </summary>
		NoType = -2,
		/// <summary>
		/// The attribute type is unrecognized by the library.
		/// </summary>
		Unknown = -1,
		/// <summary>
		/// The attribute contains text data.
		/// </summary>
		String = 0,
		/// <summary>
		/// The attribute contains date.
		/// </summary>
		Date = 1,
		/// <summary>
		/// The attribute contains number data.
		/// </summary>
		Number = 2,
		/// <summary>
		/// The attribute is the name of the file.
		/// </summary>
		FileName = 3,
		/// <summary>
		/// The attribute contains text data that represents the description.
		/// </summary>
		Description = 4,
		/// <summary>
		/// The attribute contains the last modification date of the file.
		/// </summary>
		ModDate = 5,
		/// <summary>
		/// The attribute contains the creation date of the file.
		/// </summary>
		CreationDate = 6,
		/// <summary>
		/// The attribute contains the size of the file.
		/// </summary>
		Size = 7
	}
}
