/*
 * Field type codes numbered from 2: Short 3, Long 4, Rational 5.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal enum TiffFieldType
	{
		Ascii = 2,
		Short,
		Long,
		Rational
	}
}
