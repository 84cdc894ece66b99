/*
 * Declares an internal three-member enum, implicitly numbered zero through two in order.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal enum ConnectionLoader
    {
       address,
       previousAddress,
       outputMap,
    }
}
