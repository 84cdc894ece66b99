/*
 * Per-component values of a JPEG frame: the id, sampling factors, quantization table index and DC
 * predictor.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class JpegComponent
    {
        internal int Id;
        internal int HorizontalSampling;
        internal int VerticalSampling;
        internal int QuantTableIndex;
        internal int DcPredictor;
    }
}
