/*
 * Declares an internal four-member enum valued zero through three by declaration order.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal enum CommandHelper
    {
       address,
       previousAddress,
       outputMap,
       containerSet,
    }
}
