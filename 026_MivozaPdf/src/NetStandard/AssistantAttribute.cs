namespace Mivoza.Pdf.NetStandard
{
    internal class AssistantAttribute
    {
    }
}
