namespace Mivoza.Pdf.Core.Cos
{
    internal enum CosTokenType
    {
    }
}
