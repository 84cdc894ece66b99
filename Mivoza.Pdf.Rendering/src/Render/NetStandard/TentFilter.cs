namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Bilinear (tent) image filter: radius 1, weight 1 - x at distance x.
    /// </summary>
    internal class TentFilter
    {
        internal double Radius
        {
            get { return 1.0; }
        }

        internal double Weight(double x)
        {
            return 1.0 - x;
        }
    }
}
