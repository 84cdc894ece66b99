/*
 * Members run 0 through 6; CieLab skips 7 and is 8.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal enum TiffPhotometricInterpretation
	{
		WhiteIsZero,
		BlackIsZero,
		Rgb,
		Palette,
		TransparencyMask,
		Separated,
		YCbCr,
		CieLab = 8
	}
}
