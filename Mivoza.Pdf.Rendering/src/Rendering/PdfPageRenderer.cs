/*
 * Renders one PDF page either to pixels or to a render list that can be drawn later.
 * ComputePageBounds turns the crop box (or the media box), the user unit, the dpi and the page
 * rotation into a device transform and a pixel box, and every size and surface here is taken from
 * that box. ConvertPageToImage chooses or replaces a rendering surface, runs a PdfTileRenderer
 * through a PageContentRenderer, and then writes the surface as PNG, BMP, TIFF or raw bytes.
 * ConvertPageToRenderList records the page without a surface, and ConvertRenderListToImage draws
 * such a list later. Errors collected during a content pass replace RenderingErrors, and
 * StopPageToRenderListConversion reaches the renderer through the shared _panelStream field.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.Imaging.Png;

namespace Mivoza.Pdf.Rendering
{
    /// <summary>
    /// Represents page renderer.
    /// </summary>
    public class PdfPageRenderer
    {
        /// <summary>
        /// Every geometry and error path reads this page: its crop and media boxes, rotation, user
        /// unit and owning document.
        /// </summary>
        private PdfPage _page;
        /// <summary>
        /// Rebuilt by each ComputePageBounds call, so it always holds the mapping from page space
        /// to pixels for the most recent dpi pair.
        /// </summary>
        private PdfMatrix _transform;
        /// <summary>
        /// Holds the content renderer of the latest conversion, image or list, so the stop method
        /// can reach it.
        /// </summary>
        private PageContentRenderer _panelStream;
        /// <summary>
        /// Volatile, so a stop request written on one thread is seen by ConvertPageToRenderList
        /// running on another. Nothing in this class sets it back to false.
        /// </summary>
        private volatile bool _interruptRendering;
        /// <summary>
        /// Optional. It is handed to each PdfTileRenderer, and its Capabilities go to the content
        /// renderer. When it is null, a dictionary holding only "Quadrifoglio" = "true" is used
        /// instead.
        /// </summary>
        private IGraphicRenderer _graphicRenderer;
        /// <summary>
        /// Null after a content pass with no errors. Otherwise it holds the errors of the latest
        /// pass, which ConvertPageToImage or ConvertPageToRenderList set.
        /// </summary>
        private PdfRenderingError[] _renderingErrors;

        /// <summary>
        /// Initializes a new instance of the PdfPageRenderer class.
        /// </summary>
        /// <param name="page">Page to be rendered.</param>
        public PdfPageRenderer(PdfPage page)
        {
            // Null is not rejected here, so any later call fails as soon as it reads the page.
            _page = page;
        }

        /// <summary>
        /// Gets or sets graphic renderer.
        /// </summary>
        public IGraphicRenderer GraphicRenderer
        {
            get
            {
                return _graphicRenderer;
            }
            set
            {
                _graphicRenderer = value;
            }
        }

        /// <summary>
        /// Gets errors encountered during rendering.
        /// </summary>
        public PdfRenderingError[] RenderingErrors
        {
            get
            {
                return _renderingErrors;
            }
        }

        /// <summary>
        /// Creates rendering surface based on specified dpi and PDF page dimensions.
        /// </summary>
        /// <typeparam name="T">Class of created rendering surface.</typeparam>
        /// <param name="dpiX">Resolution in x dimension in dpi.</param>
        /// <param name="dpiY">Resolution in y dimension in dpi.</param>
        /// <returns>Created rendering surface.</returns>
        public T CreateRenderingSurface<T>(double dpiX, double dpiY) where T : PdfRenderingSurface, new()
        {
            PdfSize pageSize = GetPageImageSize(dpiX, dpiY);
            T renderingSurface = new T();
            // Width and height are differences of integer box corners, so these casts drop
            // nothing. The surface is only sized here; its Bounds are set later by a conversion.
            renderingSurface.SetSize((int)pageSize.Width, (int)pageSize.Height);

            return renderingSurface;
        }

        /// <summary>
        /// Gets size of the page image, when it is rendered with specified dpi.
        /// </summary>
        /// <param name="dpi">Resolution in dpi.</param>
        /// <returns>Page image size.</returns>
        public PdfSize GetPageImageSize(double dpi)
        {
            // Uses the same resolution on both axes.
            return GetPageImageSize(dpi, dpi);
        }

        /// <summary>
        /// Gets size of the page image, when it is rendered with specified dpi.
        /// </summary>
        /// <param name="dpiX">Resolution in x dimension in dpi.</param>
        /// <param name="dpiY">Resolution in y dimension in dpi.</param>
        /// <returns>Page image size.</returns>
        public PdfSize GetPageImageSize(double dpiX, double dpiY)
        {
            // area holds X1, Y1, X2, Y2, so width is X2 - X1 and height is Y2 - Y1.
            int[] area = GetPageImageBox(dpiX, dpiY);
            return new PdfSize(area[2] - area[0], area[3] - area[1]);
        }

        /// <summary>
        /// Gets page image bounding box.
        /// </summary>
        /// <param name="dpiX">Resolution in x dimension in dpi.</param>
        /// <param name="dpiY">Resolution in y dimension in dpi.</param>
        /// <returns>Page image box.</returns>
        public int[] GetPageImageBox(double dpiX, double dpiY)
        {
            BoundingBox bounds = ComputePageBounds(dpiX, dpiY);
            return new[] { bounds.X1, bounds.Y1, bounds.X2, bounds.Y2 };
        }

        /// <summary>
        /// Falls back to the media box when the page has no crop box. It replaces _transform as a
        /// side effect, and the conversion methods call it once per pass.
        /// </summary>
        internal BoundingBox ComputePageBounds(double dpiX, double dpiY)
        {
            double userUnit = _page.UserUnit;
            PdfStandardRectangle viewport = _page.CropBox;
            if (viewport == null)
            {
                viewport = _page.MediaBox;
            }

            _transform = new PdfMatrix();

            // Each scale maps 72 points per inch to the target dpi. With user unit 1 at 96 dpi the
            // scale is 1.333..., so a 612-point-wide page spans 816 pixels; at 144 dpi it spans
            // 1224 pixels.
            double xScale = userUnit * dpiX / 72.0;
            double yScale = userUnit * dpiY / 72.0;

            // Move origin to top left page corner.
            _transform.Translate(-viewport.LLX, -viewport.URY);

            // Apply userUnit and resolution, and invert y coordinates.
            _transform.Multiply(PdfMatrix.ScaledMatrix(xScale, -yScale), true);

            // Rotation is applied last, after the scaling and the y flip, so it turns geometry
            // that is already in pixels. The pixel box is then read from the rotated viewport
            // corners.
            _transform.Multiply(PdfMatrix.RotatedMatrix(_page.Rotation), true);

            // The viewport corners are mapped through the full transform, and the four values
            // returned become the pixel box.
            double[] bounds = _transform.TransformRectangle(viewport.LLX, viewport.LLY,
                    viewport.URX, viewport.URY);

            return new BoundingBox(bounds[0], bounds[1], bounds[2], bounds[3]);
        }


        /// <summary>
        /// Converts page to raw 8 bit image.
        /// </summary>
        /// <param name="settings">Page rendering settings.</param>
        /// <returns>Image size.</returns>
        public PdfSize ConvertPageToImage(PdfRendererSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (settings.RenderingSurface == null)
            {
                throw new ArgumentNullException("settings.RenderingSurface");
            }

            // With a null stream the encoding step is skipped. The Raw format only matters when
            // something is written, so the result stays in the surface chosen by the main
            // overload.
            return ConvertPageToImage(null, PdfPageImageFormat.Raw, settings);
        }

        /// <summary>
        /// Converts PDF page to image.
        /// </summary>
        /// <param name="resolution">Renderer resolution in DPI.</param>
        /// <param name="stream">Stream for saving result image. If not specified only rendering surface of created.</param>
        /// <param name="pageImageFormat">Format of the image.</param>
        /// <returns>Size of created image.</returns>
        public PdfSize ConvertPageToImage(double resolution, Stream stream, PdfPageImageFormat pageImageFormat)
        {
            PdfRendererSettings settings = new PdfRendererSettings();
            // The DpiX and DpiY setters also copy the value into InfoDpiX and InfoDpiY, so the
            // written image records the same resolution it was rendered at.
            settings.DpiX = settings.DpiY = resolution;
            return ConvertPageToImage(stream, pageImageFormat, settings);
        }

        /// <summary>
        /// Converts PDF page to image.
        /// </summary>
        /// <param name="stream">Stream for saving result image. If not specified only rendering surface of created.</param>
        /// <param name="pageImageFormat">Format of the image.</param>
        /// <param name="settings">Page rendering settings.</param>
        /// <returns>Size of created image.</returns>
        public PdfSize ConvertPageToImage(Stream stream, PdfPageImageFormat pageImageFormat, PdfRendererSettings settings)
        {
            // The viewport is found again with the same crop-box or media-box fallback as
            // ComputePageBounds, because BeginRender needs the rectangle itself.
            double userUnit = _page.UserUnit;
            PdfStandardRectangle viewport = _page.CropBox;
            if (viewport == null)
            {
                viewport = _page.MediaBox;
            }

            if (settings == null)
            {
                // Default settings mean 96 dpi and no supplied surface, so a new ARGB surface is
                // created below.
                settings = new PdfRendererSettings();
            }

            // All surface sizes, bounds and the returned size come from this one box.
            BoundingBox bounds = ComputePageBounds(settings.DpiX, settings.DpiY);

            PdfRenderingSurface surface = settings.RenderingSurface;

            if (surface != null)
            {
                surface = surface.BaseSurface;

                // A black-and-white surface is not drawn into directly. A page-sized gray surface
                // of the matching kind (strip or plain) receives the drawing, and the PNG, BMP and
                // TIFF encoders later binarize it into the caller's surface. This is why they cast
                // the drawn surface to the gray types.
                if (surface.Type == PdfRenderingSurfaceType.BlackWhite)
                {
                    if (surface is PdfBlackWhiteStripRenderingSurface)
                    {
                        surface = new PdfGray8StripRenderingSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
                    }
                    else
                    {
                        surface = new PdfGray8RenderingSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
                    }
                }
            }
            else
            {
                // With no supplied surface, a new ARGB integer surface sized to the pixel box and
                // placed at its top-left corner is used.
                surface = new PdfArgbIntRenderingSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
            }

            // CanHold must accept the page size in pixels. A surface that is too small is
            // rejected rather than having the page clipped.
            if (!surface.CanHold(bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1))
            {
                throw new ArgumentException("Rendering surface is too small for the page.");
            }

            // Each surface gets its own BoundingBox instance built from bounds, together with the
            // page size in pixels.
            surface.Bounds = new BoundingBox(bounds);
            surface.PixelWidth = bounds.X2 - bounds.X1;
            surface.PixelHeight = bounds.Y2 - bounds.Y1;

            // When the drawn surface differs from the caller's surface (its BaseSurface or a gray
            // substitute), the caller's surface also gets the page box and size. The encoders read
            // settings.RenderingSurface.
            if (settings.RenderingSurface != null && settings.RenderingSurface != surface)
            {
                settings.RenderingSurface.Bounds = new BoundingBox(bounds);
                settings.RenderingSurface.PixelWidth = bounds.X2 - bounds.X1;
                settings.RenderingSurface.PixelHeight = bounds.Y2 - bounds.Y1;
            }

            // The rendering cache is switched on only through the settings flag.
            // ConvertRenderListToImage never passes it.
            PdfTileRenderer pageRenderer = new PdfTileRenderer(settings.EnableRenderingCache);
            pageRenderer.GraphicRenderer = _graphicRenderer;
            // BeginRender must come before RenderPage, and EndRender must come after it and before
            // the surface is encoded.
            pageRenderer.BeginRender(surface, bounds, viewport, viewport, settings, _page.Rotation, userUnit);

            List<PdfRenderingError> errorList = new List<PdfRenderingError>();
            // Stays -1 when the page belongs to no document.
            int pageNumber = -1;
            if (_page.Document != null)
            {
                pageNumber = _page.Document.Pages.IndexOf(_page);
            }

            // errorList is handed to the content renderer, which fills it during RenderPage; it is
            // read after encoding.
            _panelStream = new PageContentRenderer(_page, pageNumber, errorList);
            Dictionary<string, string> capabilities = _graphicRenderer != null ? _graphicRenderer.Capabilities : new Dictionary<string, string>();

            // Without a graphic renderer, the empty dictionary chosen above is replaced by one
            // holding only "Quadrifoglio" = "true", the same fallback ConvertPageToRenderList
            // uses.
            if (_graphicRenderer == null)
            {
                capabilities = new Dictionary<string, string>();
                capabilities["Quadrifoglio"] = "true";
            }

            // The scale factors match the ones in ComputePageBounds. For example, user unit 1 at
            // 150 dpi gives 150 / 72 = 2.083.... The render node that RenderPage returns is not
            // kept on this path.
            _panelStream.RenderPage(pageRenderer, userUnit * settings.DpiX / 72d, userUnit * settings.DpiY / 72d, settings, capabilities);

            // Drawing must be finished before the surface is read by an encoder.
            pageRenderer.EndRender();

            // With no stream nothing is written, and the pixels remain only in the surface.
            if (stream != null)
            {
                switch (pageImageFormat)
                {
                    case PdfPageImageFormat.Png:
                        EncodePng(surface, settings, stream);
                        break;

                    case PdfPageImageFormat.Bitmap:
                        EncodeBmp(surface, settings, stream);
                        break;

                    case PdfPageImageFormat.Tiff:
                    case PdfPageImageFormat.TiffZipCompressed:
                    case PdfPageImageFormat.TiffLzwCompressed:
                        // The enum value is passed as TIFF format flags. The black-and-white
                        // branch of EncodeTiff resets it to 0.
                        EncodeTiff(surface, settings, stream, (int)pageImageFormat);
                        break;

                    default:
                        // Raw and any other format write the surface's pixel bytes as they are.
                        surface.WriteRawPixels(stream);
                        break;
                }
            }

            // Reset on every call, so RenderingErrors never keeps errors from an earlier page
            // pass.
            _renderingErrors = null;

            if (errorList.Count > 0)
            {
                _renderingErrors = errorList.ToArray();
            }

            // Equals what GetPageImageSize returns for the same dpi pair.
            return new PdfSize(bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
        }

        /// <summary>
        /// Converts PDF page to render list.
        /// </summary>
        /// <returns>Created render list, or null if operation was cancelled.</returns>
        public PdfRenderList ConvertPageToRenderList()
        {
            // Null settings become default settings in the overload.
            return ConvertPageToRenderList(null);
        }

        /// <summary>
        /// Converts PDF page to render list.
        /// </summary>
        /// <param name="settings">Page rendering settings.</param>
        /// <returns>Created render list, or null if operation was cancelled.</returns>
        public PdfRenderList ConvertPageToRenderList(PdfRendererSettings settings)
        {
            if (settings == null)
            {
                // The default 96 dpi has no effect on the list itself, because RenderPage below
                // gets zero scale factors.
                settings = new PdfRendererSettings();
            }

            List<PdfRenderingError> errorList = new List<PdfRenderingError>();
            int pageNumber = -1;

            if (_page.Document != null)
            {
                pageNumber = _page.Document.Pages.IndexOf(_page);
            }

            // Stored before the interrupt check so that a stop arriving during RenderPage can
            // reach this renderer.
            _panelStream = new PageContentRenderer(_page, pageNumber, errorList);

            // Once the stop flag is set, this call and every later one return null here, before
            // any content is processed.
            if (_interruptRendering)
            {
                return null;
            }

            Dictionary<string, string> capabilities;

            if (_graphicRenderer != null)
            {
                capabilities = _graphicRenderer.Capabilities;
            }
            else
            {
                capabilities = new Dictionary<string, string>();
                capabilities["Quadrifoglio"] = "true";
            }

            // With no tile renderer and zero scale factors, the node that RenderPage returns
            // becomes the root of the list and is not drawn now.
            PdfRenderList list = new PdfRenderList(_panelStream.RenderPage(null, 0, 0, settings, capabilities));
            // Stored with the list. ConvertRenderListToImage takes the rotation from the page
            // again instead.
            list.RotationAngle = _page.Rotation;

            // The error list is reset here just as in ConvertPageToImage.
            _renderingErrors = null;

            if (errorList.Count > 0)
            {
                _renderingErrors = errorList.ToArray();
            }

            return list;
        }


        /// <summary>
        /// Stops page to render list conversion.
        /// </summary>
        public void StopPageToRenderListConversion()
        {
            // The flag is set before Stop, so a list conversion that has not yet reached its check
            // also returns null.
            _interruptRendering = true;

            if (_panelStream != null)
            {
                // Stops whichever conversion created the current content renderer, including an
                // image conversion.
                _panelStream.Stop();
            }
        }

        /// <summary>
        /// Converts render list to bitmap.
        /// </summary>
        /// <param name="renderList">Render list to draw.</param>
        /// <param name="stream">Stream for saving result image. If not specified only rendering surface of created.</param>
        /// <param name="pageImageFormat">Format of the image.</param>
        /// <param name="settings">Page rendering settings.</param>
        /// <returns>Size of created image.</returns>
        public PdfSize ConvertRenderListToImage(PdfRenderList renderList, Stream stream, PdfPageImageFormat pageImageFormat, PdfRendererSettings settings)
        {
            // BeginRender and RenderSurface both need the viewport rectangle, so it is found again
            // here.
            PdfStandardRectangle viewport = _page.CropBox;
            if (viewport == null)
            {
                viewport = _page.MediaBox;
            }

            if (settings == null)
            {
                settings = new PdfRendererSettings();
            }

            // The pixel box comes from these settings' dpi and not from the list, which was
            // recorded with zero scale factors.
            BoundingBox bounds = ComputePageBounds(settings.DpiX, settings.DpiY);

            PdfRenderingSurface surface = settings.RenderingSurface;

            if (surface != null)
            {
                surface = surface.BaseSurface;

                if (surface.Type == PdfRenderingSurfaceType.BlackWhite)
                {
                    // As in ConvertPageToImage, a black-and-white strip surface is replaced by a
                    // gray strip surface, and any other one by a plain gray surface.
                    if (surface is PdfBlackWhiteStripRenderingSurface)
                    {
                        surface = new PdfGray8StripRenderingSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
                    }
                    else
                    {
                        surface = new PdfGray8RenderingSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
                    }
                }
            }
            else
            {
                // Here the default surface is RGBA bytes, while ConvertPageToImage defaults to
                // ARGB integers.
                surface = new PdfRgbaByteRenderingSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
            }

            // A supplied surface that cannot hold the pixel box fails with an exception rather
            // than clipping the page.
            if (!surface.CanHold(bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1))
            {
                throw new ArgumentException("Rendering surface is too small for the page.");
            }

            surface.Bounds = new BoundingBox(bounds);
            surface.PixelWidth = bounds.X2 - bounds.X1;
            surface.PixelHeight = bounds.Y2 - bounds.Y1;

            // No cache flag is passed here, unlike in ConvertPageToImage.
            PdfTileRenderer pageRenderer = new PdfTileRenderer();
            pageRenderer.GraphicRenderer = _graphicRenderer;
            // Draws the whole list in a single call, so no BeginRender or EndRender pairing is
            // needed. Rotation and user unit come from the page.
            pageRenderer.RenderSurface(surface, bounds, viewport, viewport, settings, renderList, _page.Rotation, _page.UserUnit);

            // Writes the same formats as ConvertPageToImage.
            if (stream != null)
            {
                switch (pageImageFormat)
                {
                    case PdfPageImageFormat.Png:
                        EncodePng(surface, settings, stream);
                        break;

                    case PdfPageImageFormat.Bitmap:
                        EncodeBmp(surface, settings, stream);
                        break;

                    case PdfPageImageFormat.Tiff:
                    case PdfPageImageFormat.TiffZipCompressed:
                    case PdfPageImageFormat.TiffLzwCompressed:
                        EncodeTiff(surface, settings, stream, (int)pageImageFormat);
                        break;

                    default:
                        surface.WriteRawPixels(stream);
                        break;
                }
            }

            // RenderingErrors is left as the last content pass set it, because drawing a list
            // collects no errors.
            return new PdfSize(bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
        }

        /// <summary>
        /// Writes 8 bits per component, except when the caller's surface is black-and-white. In
        /// that case the drawn gray pixels are binarized into the caller's surface, which is then
        /// written at 1 bit.
        /// </summary>
        private void EncodePng(PdfRenderingSurface surface, PdfRendererSettings settings, Stream stream)
        {
            int bitsPerComponent = 8;

            if (settings.RenderingSurface != null)
            {
                if (settings.RenderingSurface.Type == PdfRenderingSurfaceType.BlackWhite)
                {
                    bitsPerComponent = 1;

                    var bwSurface = settings.RenderingSurface as PdfBlackWhiteRenderingSurface;

                    if (bwSurface != null)
                    {
                        // The binarizer reads the gray surface that was drawn and writes the
                        // caller's bitonal surface.
                        bwSurface.BinarizationFilter.BinarizeToBitonalBitmap(surface as PdfByteRenderingSurface, bwSurface);
                        surface = bwSurface;
                    }
                    else
                    {
                        var bwStripSurface = settings.RenderingSurface as PdfBlackWhiteStripRenderingSurface;

                        if (bwStripSurface != null)
                        {
                            bwStripSurface.BinarizationFilter.BinarizeToBitonalBitmap(surface as PdfGray8StripRenderingSurface, bwStripSurface);
                            surface = bwStripSurface;
                        }
                    }
                }
            }

            // The encoder reads its pixels straight from the chosen surface.
            PngEncoder encoder = new PngEncoder(surface.PixelWidth, surface.PixelHeight, surface, surface.BitmapSize);
            encoder.BitsPerComponent = bitsPerComponent;
            encoder.Encode(stream);
        }

        /// <summary>
        /// Writes a BMP file. A black-and-white target gets 1 bit a pixel (palette black, white)
        /// after the gray pixels are binarized into it, a gray surface 8 bits with a gray palette,
        /// and anything else 24 bits.
        /// </summary>
        private void EncodeBmp(PdfRenderingSurface surface, PdfRendererSettings settings, Stream stream)
        {
            int bitsPerPixel = 24;

            // Only the caller's surface type decides the 1-bit path. The drawn surface is always
            // gray in that case.
            if (settings.RenderingSurface != null && settings.RenderingSurface.Type == PdfRenderingSurfaceType.BlackWhite)
            {
                bitsPerPixel = 1;

                var bwSurface = settings.RenderingSurface as PdfBlackWhiteRenderingSurface;
                if (bwSurface != null)
                {
                    bwSurface.BinarizationFilter.BinarizeToBitonalBitmap(surface as PdfByteRenderingSurface, bwSurface);
                    surface = bwSurface;
                }
                else
                {
                    var bwStripSurface = settings.RenderingSurface as PdfBlackWhiteStripRenderingSurface;
                    bwStripSurface.BinarizationFilter.BinarizeToBitonalBitmap(surface as PdfGray8StripRenderingSurface, bwStripSurface);
                    surface = bwStripSurface;
                }
            }

            int width = surface.PixelWidth;
            int height = surface.PixelHeight;
            // Bytes per line and per pixel are derived from the buffer size, with Math.Max
            // guarding an empty surface against division by zero. A 100 by 50 surface of 20000
            // bytes gives lineBytes 400 and channels 4, which stays at 24 bits; one of 5000 bytes
            // gives channels 1, which becomes 8 bits.
            int lineBytes = (int)(surface.BitmapSize / Math.Max(1, height));
            int channels = lineBytes / Math.Max(1, width);
            if (bitsPerPixel != 1 && channels == 1)
            {
                bitsPerPixel = 8;
            }
            int paletteSize = bitsPerPixel == 1 ? 2 : (bitsPerPixel == 8 ? 256 : 0);
            // BMP rows are padded to multiples of 4 bytes. Width 100 gives (2400 + 31) / 32 * 4 =
            // 300 bytes at 24 bits, 100 at 8 bits and 16 at 1 bit.
            int rowSize = (width * bitsPerPixel + 31) / 32 * 4;
            // The data offset is a 14-byte file header plus a 40-byte info header plus 4 bytes per
            // palette entry. An 8-bit image gives 54 + 1024 = 1078.
            int dataOffset = 14 + 40 + paletteSize * 4;
            // Converts dots per inch to pixels per metre with rounding. 96 dpi gives 96 / 0.0254 =
            // 3779.5, which rounds to 3780.
            int pixelsPerMeterX = (int)(settings.InfoDpiX / 0.0254 + 0.5);
            int pixelsPerMeterY = (int)(settings.InfoDpiY / 0.0254 + 0.5);

            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((byte)'B');
            writer.Write((byte)'M');
            // The file-size field is the header and palette length plus the padded rows.
            writer.Write(dataOffset + rowSize * height);
            // The two 16-bit reserved fields are written as zero together.
            writer.Write(0);
            writer.Write(dataOffset);
            writer.Write(40);
            writer.Write(width);
            // A positive height marks bottom-up row order in the BMP format, which the loop below
            // follows.
            writer.Write(height);
            writer.Write((short)1);
            writer.Write((short)bitsPerPixel);
            // Compression 0 means uncompressed rows, whose total length is written next.
            writer.Write(0);
            writer.Write(rowSize * height);
            writer.Write(pixelsPerMeterX);
            writer.Write(pixelsPerMeterY);
            // The colors-used count equals the palette length. The important-colors count after it
            // is 0, meaning all colors.
            writer.Write(paletteSize);
            writer.Write(0);
            for (int i = 0; i < paletteSize; i++)
            {
                // Builds an even gray ramp: 0 and 255 for two entries, or 0 to 255 for 256
                // entries. With no palette the loop never runs, so paletteSize - 1 is never zero
                // as a divisor.
                byte level = (byte)(i * 255 / (paletteSize - 1));
                writer.Write(level);
                writer.Write(level);
                writer.Write(level);
                writer.Write((byte)0);
            }

            // Rows are stored bottom-up; 24-bit pixels as blue, green, red.
            byte[] line = new byte[Math.Max(lineBytes, 1)];
            // One row buffer is reused for every row. Bytes past the copied pixels are never
            // written, so the padding stays zero.
            byte[] row = new byte[rowSize];
            for (int y = height - 1; y >= 0; y--)
            {
                // Reads the last row first, because the file stores rows bottom-up.
                surface.ReadProcessedImageLine(y, line, 0, lineBytes);
                if (bitsPerPixel == 24)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Swaps the first and third byte of each pixel into BMP order and skips
                        // any fourth channel byte.
                        row[3 * x] = line[channels * x + 2];
                        row[3 * x + 1] = line[channels * x + 1];
                        row[3 * x + 2] = line[channels * x];
                    }
                }
                else
                {
                    // 1-bit and 8-bit lines already match the BMP layout, so they are copied up to
                    // the shorter of the two lengths.
                    Buffer.BlockCopy(line, 0, row, 0, Math.Min(lineBytes, rowSize));
                }
                writer.Write(row);
            }
            // The writer is flushed but not disposed, so the caller's stream stays open.
            writer.Flush();
        }

        private void EncodeTiff(PdfRenderingSurface surface, PdfRendererSettings settings, Stream stream, int formatFlags)
        {
            // These are TIFF photometric values: 2 is RGB and 1 is BlackIsZero, which is used for
            // gray surfaces.
            short photometricInterpretation = 2;

            int bitsPerComponent = 8;

            PdfStream codecStream = null;

            if (surface.Type == PdfRenderingSurfaceType.Gray8)
            {
                photometricInterpretation = 1;
            }

            if (settings.RenderingSurface != null)
            {
                // A black-and-white target is binarized from the drawn gray surface,
                // CCITT-encoded, and written from the encoded stream instead of from raw pixels.
                if (settings.RenderingSurface.Type == PdfRenderingSurfaceType.BlackWhite)
                {
                    bitsPerComponent = 1;

                    Stream dataStream;

                    var stripSurface = settings.RenderingSurface as PdfBlackWhiteStripRenderingSurface;

                    if (stripSurface != null)
                    {
                        if (!stripSurface.CanHold(surface.PixelWidth, surface.PixelHeight))
                        {
                            // A target too small for the page is replaced by a new one of page
                            // size. It is stored back in the settings so the caller can get the
                            // result.
                            stripSurface = new PdfBlackWhiteStripRenderingSurface(surface.PixelWidth, surface.PixelHeight);
                            settings.RenderingSurface = stripSurface;
                        }

                        stripSurface.BinarizationFilter.BinarizeToBitonalBitmap(surface as PdfGray8StripRenderingSurface, stripSurface);
                        dataStream = stripSurface.GetSurfaceStream();
                        (dataStream as BlackWhiteStripSurfaceStream).RowLength = (surface.PixelWidth + 7) / 8;
                        surface = stripSurface;
                    }
                    else
                    {
                        var bwSurface = settings.RenderingSurface as PdfBlackWhiteRenderingSurface;

                        if (!bwSurface.CanHold(surface.PixelWidth, surface.PixelHeight))
                        {
                            bwSurface = new PdfBlackWhiteRenderingSurface(surface.PixelWidth, surface.PixelHeight);
                            settings.RenderingSurface = bwSurface;
                        }

                        // The plain surface gets the page size and a box at the origin before it
                        // is binarized.
                        bwSurface.PixelWidth = surface.PixelWidth;
                        bwSurface.PixelHeight = surface.PixelHeight;

                        bwSurface.Bounds = new BoundingBox(0, 0, surface.PixelWidth, surface.PixelHeight);
                        bwSurface.BinarizationFilter.BinarizeToBitonalBitmap(surface as PdfByteRenderingSurface, bwSurface);
                        dataStream = bwSurface.GetSurfaceStream();
                        surface = bwSurface;
                    }

                    CcittEncoder encoder = new CcittEncoder(surface.PixelWidth, surface.PixelHeight, dataStream, true);
                    codecStream = encoder.Encode();

                    // Any compression flags from the format are dropped, because the data is
                    // already CCITT-encoded.
                    formatFlags = 0;
                }
            }

            TiffEncoder encoder2 = null;

            // Sizes come from the encoded stream's surface in the bitonal path, and from the drawn
            // surface otherwise.
            if (codecStream != null)
            {
                encoder2 = new TiffEncoder(surface.Width, surface.Height, codecStream);
            }
            else
            {
                encoder2 = new TiffEncoder(surface.Width, surface.Height, surface, surface.BitmapSize);
            }

            // The dpi is truncated to an integer, so 96.7 is written as 96.
            encoder2.DpiX = (int)settings.InfoDpiX;
            encoder2.DpiY = (int)settings.InfoDpiY;
            encoder2.PhotometricInterpretation = photometricInterpretation;
            encoder2.IncludeAlphaChannel = surface.HasAlphaChannel;
            encoder2.BitsPerComponent = bitsPerComponent;
            encoder2.EncodeFrame(stream, 3, formatFlags);
        }

    }
}
