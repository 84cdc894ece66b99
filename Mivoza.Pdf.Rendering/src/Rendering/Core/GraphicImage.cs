/*
 * Holds a rendering surface together with the drawing options taken from it: whether to
 * interpolate, an optional chroma key mask, and a prepared flag. The constructor reads the options
 * only when the surface is an ImageRenderingSurface. After that, each value is a plain settable
 * property with no link back to the surface, so changing one value does not update the others.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.Core
{
    [EditorBrowsable( EditorBrowsableState.Never )]
    public class GraphicImage
    {
        PdfRenderingSurface image;
        int[] chromaKeyMask;
        bool interpolate;
        bool isPrepared;

        [EditorBrowsable( EditorBrowsableState.Never )]
        public GraphicImage( PdfRenderingSurface image )
        {
            this.image = image;
            // For any other surface type the cast yields null, so interpolate stays false and
            // chromaKeyMask stays null.
            ImageRenderingSurface imageSurface = image as ImageRenderingSurface;
            if (imageSurface != null)
            {
                interpolate = imageSurface.Interpolate;
                chromaKeyMask = imageSurface.PixelProvider.Image.ChromaKeyMask;
            }

            // Every new instance starts unprepared, and only the IsPrepared setter changes this.
            isPrepared = false;
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        public PdfRenderingSurface Image
        {
            get
            {
                return image;
            }
            set
            {
                // Null is refused here, so once the image has been replaced through this setter it
                // is never null again.
                if (value == null)
                    throw new System.ArgumentNullException( "Image" );
                image = value;
            }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        public int[] ChromaKeyMask
        {
            get
            {
                return chromaKeyMask;
            }
            set
            {
                chromaKeyMask = value;
            }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool Interpolate
        {
            get
            {
                return interpolate;
            }
            set
            {
                interpolate = value;
            }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool IsPrepared
        {
            get
            {
                return isPrepared;
            }
            set
            {
                isPrepared = value;
            }
        }
    }
}
