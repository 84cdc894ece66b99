namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// The pass-through security handler used where nothing is encrypted (the same as
    /// NullSecurityHandler).
    /// </summary>
    internal class PassThroughSecurityHandler : NullSecurityHandler
    {
    }
}
