namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Symbol size of a DataMatrix barcode; other values index the symbol size table.
	/// </summary>
	public enum DataMatrixBarcodeSize
	{
		/// <summary>
		/// The smallest symbol that holds the data.
		/// </summary>
		Auto = -1
	}
}
