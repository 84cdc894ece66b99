namespace Mivoza.Pdf.Imaging.Tiff
{
	/// <summary>
	/// The compression of TIFF image data (the values of the Compression tag).
	/// </summary>
	public enum TiffCompression
	{
		None = 1,
		Uncompressed = 1,
		CCITT1D = 2,
		Group3Fax = 3,
		Group4Fax = 4,
		LZW = 5,
		LzwWithDifferencing = 5,
		JPEG = 6,
		JPEG2 = 7,
		AdobeDeflate = 8,
		Deflate = 8,
		PackBits = 32773,
		Zip = 32946
	}
}
