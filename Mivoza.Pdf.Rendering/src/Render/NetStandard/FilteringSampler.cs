using System;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Base of the filtering image samplers. Before a paint (PrepareSampling) it reads from the
    /// sampler matrix how many image pixels one device pixel covers, and from that the filter
    /// radius in 8.8 fixed point (parentWindow, parentUrl) and the weight-table steps (uriList,
    /// versionCount), so a reduced image averages all the pixels under each device pixel.
    /// </summary>
    internal class FilteringSampler : ImageSampler
    {
        // A device pixel is made to cover at most this many image pixels.
        private const double ScaleLimit = 20;

        internal FilteringSampler(PdfVisualImage image, SpanMapper mapper, FilterWeightTable filter, byte alpha)
            : base(image, mapper, alpha)
        {
            this.filter = filter;
            this.radiusX = this.radiusY = this.weightStepX = this.weightStepY = 256;
        }

        internal override void PrepareSampling()
        {
            PdfMatrix matrix = this.mapper.Matrix;
            double scaleX = Math.Sqrt(matrix.M11 * matrix.M11 + matrix.M21 * matrix.M21);
            double scaleY = Math.Sqrt(matrix.M12 * matrix.M12 + matrix.M22 * matrix.M22);
            if (scaleX * scaleY > ScaleLimit)
            {
                double product = scaleX * scaleY;
                scaleX = scaleX * ScaleLimit / product;
                scaleY = scaleY * ScaleLimit / product;
            }
            scaleX = Math.Min(Math.Max(scaleX, 1), ScaleLimit);
            scaleY = Math.Min(Math.Max(scaleY, 1), ScaleLimit);
            this.radiusX = (int)(scaleX * 256 + 0.5);
            this.radiusY = (int)(scaleY * 256 + 0.5);
            this.weightStepX = (int)(256 / scaleX + 0.5);
            this.weightStepY = (int)(256 / scaleY + 0.5);
        }

        protected FilterWeightTable filter;

        protected int radiusX;

        protected int radiusY;

        protected int weightStepX;

        protected int weightStepY;
    }
}
