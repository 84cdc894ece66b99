/*
 * Declares an internal three-member enum whose values run from zero to two.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal enum ClientSerializer
    {
        address,
        previousAddress,
        outputMap,
    }
}
