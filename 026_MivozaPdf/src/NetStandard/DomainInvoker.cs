namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Plain holder of five integer fields with no behaviour.
    /// </summary>
    internal class DomainInvoker
    {
        internal int address;
        internal int previousAddress;
        internal int outputMap;
        internal int containerSet;
        internal int variableEnabled;
    }
}
