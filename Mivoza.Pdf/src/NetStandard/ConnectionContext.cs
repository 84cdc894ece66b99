/*
 * Declares an internal two-member enum: address is zero and previousAddress is one.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal enum ConnectionContext
    {
        address,
        previousAddress,
    }
}
