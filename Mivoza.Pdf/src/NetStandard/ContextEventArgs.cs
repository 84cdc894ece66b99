/*
 * Holds five int fields plus three four-element arrays, one of bool and two of int, allocated with
 * each instance.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class ContextEventArgs
    {
        internal int previousAddress;
        internal int variableEnabled;
        internal int parentContainer;
        internal int idHandle;
        internal int parentWindow;
        internal bool[] address = new bool[4];
        internal int[] outputMap = new int[4];
        internal int[] containerSet = new int[4];
    }
}
