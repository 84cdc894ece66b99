/*
 * Describes a color-key mask as a start and end color and turns them into a flat numeric range
 * array each time GetMaskObject is called, so later changes to StartColor or EndColor take effect
 * on the next call. The default constructor masks pure white only. The two-color constructor
 * stores its arguments as given, nulls included.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents color range image mask.
    /// </summary>
    public class PdfColorMask : PdfImageMask
    {
        /// <summary>
        /// Either end may be null, in which case GetMaskObject returns null instead of a range.
        /// </summary>
        private PdfColor startColor;
        private PdfColor endColor;

        /// <summary>
        /// Creates masked image instance.
        /// </summary>
        public PdfColorMask()
        {
            // Start and end are both white, so the range covers exactly one color.
            startColor = new PdfRgbColor(255, 255, 255);
            endColor = new PdfRgbColor(255, 255, 255);
        }

        /// <summary>
        /// Creates masked image instance.
        /// </summary>
        /// <param name="startColor">Color range start.</param>
        /// <param name="endColor">Color range end.</param>
        public PdfColorMask(PdfColor startColor, PdfColor endColor)
        {
            this.startColor = startColor;
            this.endColor = endColor;
        }

        /// <summary>
        /// Gets or sets color range start.
        /// </summary>
        public PdfColor StartColor
        {
            get
            {
                return startColor;
            }

            set
            {
                startColor = value;
            }
        }

        /// <summary>
        /// Gets or sets color range end.
        /// </summary>
        public PdfColor EndColor
        {
            get
            {
                return endColor;
            }

            set
            {
                endColor = value;
            }
        }

        internal override PdfCosObject GetMaskObject()
        {
            // This stays null unless both ends are set.
            PdfCosArray colorRange = null;
            if (startColor != null)
            {
                if (endColor != null)
                {
                    double[] minComponents = startColor.Components;
                    if (startColor.ColorSpace.Type == PdfColorSpaceType.Rgb)
                    {
                        // RGB components are treated as 0–1 fractions and rounded to 0–255, e.g.
                        // 0.5 gives (int)(127.5 + 0.5) = 128; components in other color spaces are
                        // written unchanged.
                        minComponents = new double[] { (int)(minComponents[0] * 255 + 0.5), (int)(minComponents[1] * 255 + 0.5), (int)(minComponents[2] * 255 + 0.5) };
                    }

                    double[] maxComponents = endColor.Components;
                    if (endColor.ColorSpace.Type == PdfColorSpaceType.Rgb)
                    {
                        maxComponents = new double[] { (int)(maxComponents[0] * 255 + 0.5), (int)(maxComponents[1] * 255 + 0.5), (int)(maxComponents[2] * 255 + 0.5) };
                    }

                    colorRange = new PdfCosArray();
                    // The array interleaves min and max for each component, [min0 max0 min1 max1
                    // ...]. The shorter component array sets the count, so an RGB start with a
                    // one-component end yields just [min0 max0].
                    for (int i = 0, count = Math.Min(minComponents.Length, maxComponents.Length); i < count; i++)
                    {
                        colorRange.Add(new PdfCosNumber(minComponents[i]));
                        colorRange.Add(new PdfCosNumber(maxComponents[i]));
                    }
                }
            }

            return colorRange;
        }
    }
}
