/*
 * Describes a PDF soft mask built from a soft-mask dictionary: the form XObject that draws the
 * mask, whether its luminosity or its alpha is used, the backdrop color and an optional transfer
 * function. CreateFromCosDictionary fills only those four values. The surface, bounding box,
 * canvas and bounds array members are not set by it and stay at their defaults until assigned.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.Core
{
    [EditorBrowsable( EditorBrowsableState.Never )]
    public class GraphicSoftMask
    {
        /// <summary>
        /// The form XObject read from the /G stream; it is the one entry the factory cannot do
        /// without, since without it no object is returned.
        /// </summary>
        PdfFormXObject          mask;
        bool                    luminosity;
        /// <summary>
        /// Either the numbers read from /BC or zeros, one per color component of the mask's group
        /// color space.
        /// </summary>
        double[]                backdropColor;
        PdfRenderingSurface     softMaskSurface;
        BoundingBox             softMaskBounds;
        object                  canvas;
        int[]                   bounds;
        PdfFunction             transferFunction;

        public GraphicSoftMask()
        {
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        public PdfFormXObject Mask
        {
            get
            {
                return mask;
            }
            set
            {
                mask = value;
            }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool Luminosity
        {
            get
            {
                return luminosity;
            }
            set
            {
                luminosity = value;
            }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        public double[] BackdropColor
        {
            get
            {
                return backdropColor;
            }
            set
            {
                backdropColor = value;
            }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        public PdfRenderingSurface SoftMaskSurface
        {
            get
            {
                return softMaskSurface;
            }
            set
            {
                softMaskSurface = value;
            }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        public BoundingBox SoftMaskBounds
        {
            get
            {
                return softMaskBounds;
            }
            set
            {
                softMaskBounds = value;
            }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        public object Canvas
        {
            get
            {
                return canvas;
            }
            set
            {
                canvas = value;
            }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        public int[] Bounds
        {
            get
            {
                return bounds;
            }
            set
            {
                bounds = value;
            }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        public PdfFunction TransferFunction
        {
            get
            {
                return transferFunction;
            }
            set
            {
                transferFunction = value;
            }
        }

        /// <summary>
        /// Returns null when /G is missing or is not a stream, so callers must check the result
        /// before use.
        /// </summary>
        internal static GraphicSoftMask CreateFromCosDictionary( PdfCosDictionary softMaskDictionary )
        {
            GraphicSoftMask softMask = null;
            PdfCosStream maskStream = softMaskDictionary[PdfNames.G] as PdfCosStream;
            if (maskStream != null)
            {
                softMask = new GraphicSoftMask();
                softMask.Mask = new PdfFormXObject( maskStream );
                PdfTransparencyGroup transparencyGroup = softMask.Mask.TransparencyGroup as PdfTransparencyGroup;
                // Gray is the fallback when the form has no transparency group or the group names
                // no color space; the color space only decides the length of the default backdrop.
                PdfColorSpace colorsSpace = new PdfGrayColorSpace();
                if (transparencyGroup != null)
                {
                    if (transparencyGroup.ColorSpace != null)
                    {
                        colorsSpace = transparencyGroup.ColorSpace;
                    }
                }
                PdfCosArray backdropArray = softMaskDictionary[PdfNames.BC] as PdfCosArray;
                if (backdropArray != null)
                {
                    // When /BC is present its numbers are used as written, and the color space is
                    // not consulted.
                    softMask.BackdropColor = NumberArrayReader.ToNumbers( backdropArray );
                }
                else
                {
                    // A zeroed array with one entry per component: a gray group gives {0}, and a
                    // three-component group gives {0, 0, 0}.
                    softMask.BackdropColor = new double[colorsSpace.ColorComponentCount];
                }
                // Only an /S value that reads exactly "/Luminosity" sets this. A missing key falls
                // back to "", so it gives false, as does any other subtype.
                softMask.Luminosity = softMaskDictionary.GetKeyValueAsString( PdfNames.S, "" ) == "/Luminosity";
                // An entry that is not a dictionary leaves transferFunction null, the same as
                // having no /TR key at all.
                PdfCosDictionary transferDictionary = softMaskDictionary[PdfNames.TR] as PdfCosDictionary;
                if (transferDictionary != null)
                {
                    softMask.transferFunction = PdfFunction.CreateFromCosFunction( transferDictionary );
                }
            }
            return softMask;
        }
    }
}
