/*
 * Exposes two distinct fixed instances; the private constructor stops outside code creating more.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal sealed class MethodTree
	{
        private MethodTree()
		{
		}

        internal static readonly MethodTree address = new MethodTree();
        internal static readonly MethodTree previousAddress = new MethodTree();
    }
}
