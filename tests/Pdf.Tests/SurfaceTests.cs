using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Pdf.Tests
{
    /// <summary>
    /// The rendering surfaces: what a page rendered into them holds.
    /// </summary>
    public class SurfaceTests
    {
        /// <summary>
        /// Saves the document and loads its first page back, as the app loads its reports.
        /// </summary>
        private static PdfPage Reload(PdfFixedDocument document)
        {
            MemoryStream saved = new MemoryStream();
            document.Save(saved);
            saved.Position = 0;
            return new PdfFixedDocument(saved).Pages[0];
        }

        /// <summary>
        /// A non-isolated transparency group drawn on the 8-bit gray surface (the one the
        /// black-and-white printing renders into) starts from a copy of the page below it, so a
        /// black rectangle on the right half stays black.
        /// </summary>
        [Fact]
        public void Gray8GroupKeepsThePageBelowIt()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Width = 100;
            page.Height = 100;
            page.Graphics.DrawRectangle(new PdfBrush(PdfRgbColor.Black), 50, 0, 50, 100);
            PdfFormXObject form = new PdfFormXObject(100, 100);
            form.TransparencyGroup = new PdfTransparencyGroup { Isolated = false };
            form.Graphics.DrawRectangle(new PdfBrush(PdfRgbColor.Black), 0, 0, 10, 10);
            page.Graphics.DrawFormXObject(form, 0, 0, 100, 100);

            PdfGray8RenderingSurface surface = new PdfGray8RenderingSurface(100, 100);
            new PdfPageRenderer(Reload(document)).ConvertPageToImage(new MemoryStream(), PdfPageImageFormat.Png, new PdfRendererSettings(72, 72, surface));

            Assert.Equal(0, surface.Bitmap[50 * 100 + 75]);
            Assert.Equal(255, surface.Bitmap[50 * 100 + 25]);
            Assert.Equal(0, surface.Bitmap[5 * 100 + 5]);
        }

        /// <summary>
        /// A half-transparent black fill rendered on an RGBA int surface with no background
        /// colour is flattened onto white: mid gray and opaque.
        /// </summary>
        [Fact]
        public void RgbaIntFlatteningMakesPartlyTransparentPixelsOpaque()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Width = 100;
            page.Height = 100;
            page.Graphics.SetExtendedGraphicState(new PdfExtendedGraphicState { FillAlpha = 0.5 });
            page.Graphics.DrawRectangle(new PdfBrush(PdfRgbColor.Black), 0, 0, 100, 100);

            PdfRgbaIntRenderingSurface surface = new PdfRgbaIntRenderingSurface(100, 100);
            new PdfPageRenderer(Reload(document)).ConvertPageToImage(new MemoryStream(), PdfPageImageFormat.Png, new PdfRendererSettings(72, 72, surface));

            // R, G, B from the top byte down, alpha in the low byte.
            Assert.Equal(unchecked((int)0x808080FF), surface.Bitmap[50 * 100 + 50]);
        }
    }
}
