namespace Mivoza.Pdf.Core.Filters
{
    internal static class Filter
    {
    }
}
