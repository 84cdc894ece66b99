namespace Mivoza.Pdf.NetStandard
{
    internal class QueueOptions
    {
    }
}
