/*
 * Rasterizes a PDF page's render nodes onto pixel surfaces through a SurfaceDrawingContext: paths
 * are stroked, filled and clipped, shadings and images are drawn, and patterns, soft masks and
 * transparency groups are rendered off screen. Init must run first, because it sets the surface,
 * the context and the device matrix that later calls combine with each node's CTM. Begin/End pairs
 * for pattern tiles, soft masks and transparency groups push the active surface and context onto
 * two parallel stacks. They then swap in an offscreen surface whose matrix is shifted to its own
 * origin, and pop both back at the End call. Finished tiles and masks are handed on through the
 * pattern or soft-mask object and, when one is supplied, a shared cache dictionary, which
 * RenderPattern and SetSoftMask read later.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Mivoza.Pdf.Rendering.Core;
using System.ComponentModel;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard 
{
    /// <summary>
    /// Implements IGraphicRenderer with one active surface and drawing context at a time; the state
    /// fields below only hold meaningful values after Init.
    /// </summary>
    internal class SurfaceGraphicRenderer : IGraphicRenderer
    {
        /// <summary>
        /// Item command codes compared against GraphicPath items in IsAxisAlignedRectangle; any
        /// other command code makes a path fail the rectangle test.
        /// </summary>
        private const int MoveToCommand = 1;
        private const int LineToCommand = 2;
        private const int ClosePathCommand = 6;

        /// <summary>
        /// Shared dictionary keyed by GraphicSoftMask, possibly null. BeginSoftMask stores an
        /// object[] of surface and bounds, EndSoftMask replaces it with the finished mask surface,
        /// and SetSoftMask reads that mask. When it is null, the same data is carried on the
        /// GraphicSoftMask object instead.
        /// </summary>
        private Dictionary<object, object> softMaskCache;
        private int pageRotation;
        private double scaleX;
        private double scaleY;
        private PdfStandardRectangle pageRectangle;
        /// <summary>
        /// Context and surface that drawing calls target; they are replaced while a pattern tile,
        /// soft mask or transparency group is open and restored from the stacks at the matching End
        /// call.
        /// </summary>
        private SurfaceDrawingContext currentContext;
        private PdfRenderingSurface currentSurface;
        /// <summary>
        /// Parallel stacks: each Begin pushes one entry on both and the matching End pops one from
        /// both, so Begin and End calls must nest in matching pairs.
        /// </summary>
        private Stack<SurfaceDrawingContext> contextStack;
        private Stack<PdfRenderingSurface> surfaceStack;
        /// <summary>
        /// currentMatrix maps user space to the active surface's pixels and is replaced for
        /// offscreen surfaces; pageMatrix keeps the page-level device matrix from Init and serves
        /// as the pattern matrix of the page and of pattern tiles.
        /// </summary>
        private PdfMatrix currentMatrix, pageMatrix;
        /// <summary>
        /// Scratch buffer shared by the colour conversions: ConvertToRgb writes RGB from index 0
        /// and callers put alpha at index 3, so its contents are only valid until the next
        /// conversion.
        /// </summary>
        private byte[] colorBuffer;
        /// <summary>
        /// When true, FillPath tests whether a path is an axis-aligned rectangle in device space
        /// and, if so, asks the context for a crisp fill.
        /// </summary>
        private bool snapToGrid;
        private Dictionary<string, string> capabilities;


        internal SurfaceGraphicRenderer(Dictionary<object, object> softMaskCache)
        {
            // The Capabilities property returns this same instance, so entries a caller adds are
            // seen by every later reader.
            capabilities = new Dictionary<string, string>();

            // add the rendering capabilities.
            capabilities["Quadrifoglio"] = "true";

            contextStack = new Stack<SurfaceDrawingContext>();
            surfaceStack = new Stack<PdfRenderingSurface>();
            // The dictionary is kept by reference, so entries written during rendering are visible
            // to whoever supplied it.
            this.softMaskCache = softMaskCache;
        }


        /// <summary>
        /// Get the graphics renderer capabilities.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, string> Capabilities
        {
            get
            {
                return capabilities;
            }
        }


        /// <summary>
        /// Get the transformation matrix for a specific page bounding box.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfMatrix GetRenderingMatrix(double llx, double lly, double urx, double ury, int rotation)
        {
            // Both scales stay 1, so the matrix only rotates, flips and shifts; resolution scaling
            // is applied separately, as Init does with sx and sy.
            double xScale = 1, yScale = 1;
            var matrix = new PdfMatrix();
            // Rotations match by exact value, with the negative equivalent also accepted, so 90
            // and -270 take the same branch. A value outside the listed ones, such as 45 or 360,
            // matches no branch and the newly constructed matrix is returned as built.
            if (rotation == 90 || rotation == -270)
            {
                matrix.Rotate(90d);
                matrix.Scale(xScale, -yScale);
                matrix.Translate(-llx, -lly);
            }
            else if (rotation == 180 || rotation == -180)
            {
                matrix.Scale(-xScale, yScale);
                matrix.Translate(-urx, -lly);
            }
            else if (rotation == 270 || rotation == -90)
            {
                matrix.Rotate(-90d);
                matrix.Scale(xScale, -yScale);
                matrix.Translate(-urx, -ury);
            }
            else if (rotation == 0)
            {
                // Unrotated pages move the top-left corner (llx, ury) to the origin and then
                // combine a y flip, since PDF y grows upward while surface rows are indexed
                // downward.
                matrix.Translate(-llx, -ury);
                matrix.Multiply(PdfMatrix.ScaledMatrix(xScale, -yScale), true);
            }
            return matrix;
        }

        /// <summary>
        /// Creates a rendering surface that should be used to render the current document.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface CreatePreferredSurface(int x, int y, int width, int height)
        {
            // One int per pixel, so a 100 × 50 surface allocates 5,000 entries.
            var pixels = new int[width * height];
            return CreatePreferredSurface(pixels, x, y, width, height);
        }

        /// <summary>
        /// Creates a rendering surface that should be used to render the current document.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface CreatePreferredSurface(int[] surface, int x, int y, int width, int height)
        {
            // Builds an ARGB int surface of the requested width and height.
            return new PdfArgbIntRenderingSurface(width, height);
        }

        /// <summary>
        /// Initialize the rendering implementation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Init(PdfRenderingSurface renderingSurface, PdfMatrix renderingMatrix, BoundingBox pageImageBounds, PdfStandardRectangle pageBox, int rotation, double sx, double sy, bool snapRectanglesToGrid)
        {
            // Every drawing method dereferences currentContext, so this must run before any of
            // them.
            currentSurface = renderingSurface;

            currentContext = new SurfaceDrawingContext(renderingSurface);
            // The clip starts as the full surface; FillShading and the mask and group sizing read
            // it back through GetClipBox.
            currentContext.ClipRectangle(renderingSurface.Bounds.X1, renderingSurface.Bounds.Y1, renderingSurface.Bounds.Width, renderingSurface.Bounds.Height);

            currentMatrix = new PdfMatrix(renderingMatrix);
            // currentMatrix becomes the rendering matrix combined with the sx, sy scale;
            // pageMatrix keeps this page-level value after currentMatrix is later replaced by tile
            // and group matrices.
            currentMatrix.Multiply(PdfMatrix.ScaledMatrix(sx, sy), true);
            pageMatrix = new PdfMatrix(currentMatrix);

            currentContext.SetBaseMatrix(currentMatrix);
            currentContext.SetPatternMatrix(pageMatrix);

            snapToGrid = snapRectanglesToGrid;
            pageRotation = rotation;
            pageRectangle = pageBox;
            scaleX = sx;
            scaleY = sy;
            colorBuffer = new byte[65536];
        }

        /// <summary>
        /// Release the rendering implementation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Release()
        {
            // Acts on currentSurface, which is the surface given to Init only while every Begin
            // call has been matched by its End call.
            currentSurface.FinishRendering();
        }

        /// <summary>
        /// Apply a save operator.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SaveGraphicsState(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // DisplayItem is handed over as a string, or as null when it holds another type.
            currentContext.PushState(node.DisplayItem as string);
        }

        /// <summary>
        /// Apply a restore operator.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RestoreGraphicsState(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            currentContext.PopState(node.DisplayItem as string);
        }

        /// <summary>
        /// Apply a set blend mode operator.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetBlendMode(PdfRenderNode node)
        {
            currentContext.SetBlendMode(node.BlendMode);
        }

        /// <summary>
        /// Compute the bounding box of any path with the stroke width considered in PDF coordinate system.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] ComputePathBounds(GraphicPath path, PdfGraphicsState gs, PdfMatrix renderingMatrix, bool isStroke)
        {
            return null;
        }

        /// <summary>
        /// Render path.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void StrokePath(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // Colour goes through the shared buffer: RGB in bytes 0–2, and alpha in byte 3 scaled
            // from 0–1 to 0–255 by truncation, so 0.5 becomes (byte)127.5 = 127.
            node.ColorSpace.ConvertToRgb(node.Color, 0, colorBuffer, 0);
            colorBuffer[3] = (byte)(node.Alpha * 255);
            currentContext.SetCurrentMatrix(node.CTM);
            // The CTM is set first because the path is in user space; bit 0 of Flags is passed to
            // the context's StrokePath as a boolean.
            currentContext.StrokePath(node.DisplayItem as GraphicPath, node.StrokeCtx, ((node.Flags & 1) == 1), colorBuffer);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ClipStrokePath(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            currentContext.SetCurrentMatrix(node.CTM);
            // The stroke context turns the path into its stroked outline, and that outline is
            // always clipped with nonzero winding.
            currentContext.ClipPath(node.DisplayItem as GraphicPath, node.StrokeCtx, PdfFillMode.Winding, false);
        }

        /// <summary>
        /// Render path.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FillPath(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            node.ColorSpace.ConvertToRgb(node.Color, 0, colorBuffer, 0);
            colorBuffer[3] = (byte)(node.Alpha * 255);
            // isCrisp stays false unless snapToGrid is on and the rectangle test below succeeds.
            var isCrisp = false;
            // check for crisp rendering
            if (snapToGrid)
            {
                double llx = 0, lly = 0, urx = 0, ury = 0;
                // IsAxisAlignedRectangle only confirms the shape in user space; its corners are
                // then taken through currentMatrix combined with the CTM to see whether it stays
                // axis-aligned on the surface.
                isCrisp = IsAxisAlignedRectangle(node.DisplayItem as GraphicPath, out llx, out lly, out urx, out ury);

                if (isCrisp)
                {
                    // Reassigning the parameter changes only the local variable; the caller's
                    // matrix reference is left alone.
                    renderingMatrix = new PdfMatrix(currentMatrix);
                    renderingMatrix.Multiply(node.CTM);

                    var pt1 = renderingMatrix.TransformPoint(llx, lly);
                    var pt2 = renderingMatrix.TransformPoint(llx, ury);
                    var pt3 = renderingMatrix.TransformPoint(urx, ury);
                    renderingMatrix.TransformPoint(urx, lly);

                    // Exact device-space test: consecutive corners must share a y and then an x,
                    // or an x and then a y. A CTM with only scale and translation passes, while a
                    // 30° rotation moves both coordinates of every corner and the fill is not
                    // crisp.
                    isCrisp = pt1.Y == pt2.Y && pt2.X == pt3.X || pt1.X == pt2.X && pt2.Y == pt3.Y;
                }
            }

            currentContext.SetCurrentMatrix(node.CTM);
            // Bit 1 of Flags selects even-odd filling, otherwise nonzero winding.
            currentContext.FillPath(node.DisplayItem as GraphicPath, (node.Flags & 2) == 2 ? PdfFillMode.EvenOdd : PdfFillMode.Winding, isCrisp, colorBuffer);
        }

        /// <summary>
        /// Render path.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ClipPath(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // Bit 0 of Flags is the clip mode: only mode 0 tries the rectangle shortcut, and the
            // same bit goes to ClipPath as its last argument when the shortcut is not taken.
            var clipMode = (byte)(node.Flags & 1);
            double llx = 0, lly = 0, urx = 0, ury = 0;

            var isRect = false;

            if (clipMode == 0)
            {
                isRect = IsAxisAlignedRectangle(node.DisplayItem as GraphicPath, out llx, out lly, out urx, out ury);
            }

            if (isRect)
            {
                renderingMatrix = new PdfMatrix(currentMatrix);
                renderingMatrix.Multiply(node.CTM);

                var pt1 = renderingMatrix.TransformPoint(llx, lly);
                var pt2 = renderingMatrix.TransformPoint(llx, ury);
                var pt3 = renderingMatrix.TransformPoint(urx, ury);
                var pt4 = renderingMatrix.TransformPoint(urx, lly);

                // Unlike FillPath this compares with tolerances, 0.00001 on one coordinate and
                // 0.0001 on the other, so small floating-point drift from the matrices still
                // counts as axis-aligned.
                isRect = (Math.Abs(pt1.X - pt2.X) < 0.00001 && Math.Abs(pt2.Y - pt3.Y) < 0.0001) || (Math.Abs(pt1.Y - pt2.Y) < 0.0001 && Math.Abs(pt2.X - pt3.X) < 0.00001);

                if (isRect)
                {
                    // The device rectangle is the min/max over all four transformed corners, so it
                    // is right whichever corner ends up top-left after flipping or rotation.
                    llx = Math.Min(Math.Min(pt1.X, pt2.X), Math.Min(pt3.X, pt4.X));
                    lly = Math.Min(Math.Min(pt1.Y, pt2.Y), Math.Min(pt3.Y, pt4.Y));
                    urx = Math.Max(Math.Max(pt1.X, pt2.X), Math.Max(pt3.X, pt4.X));
                    ury = Math.Max(Math.Max(pt1.Y, pt2.Y), Math.Max(pt3.Y, pt4.Y));
                }
            }

            if (isRect)
            {
                // Rounds to whole pixels by adding 0.5 and truncating, and forces each side to at
                // least 1 pixel. For llx 10.3 and urx 10.6 the width (int)0.8 = 0 becomes 1,
                // placed at x (int)10.8 = 10; llx 10.2 and urx 50.7 give width 41. Truncation goes
                // toward zero, so an origin of -2.7 gives (int)(-2.2) = -2.
                var w = (int)(urx - llx + 0.5);
                if (w == 0)
                    w = 1;
                var h = (int)(ury - lly + 0.5);
                if (h == 0)
                    h = 1;
                currentContext.ClipRectangle((int)(llx + 0.5), (int)(lly + 0.5), w, h);
            }
            else
            {
                // General clip done in user space under the CTM, with bit 1 of Flags choosing
                // even-odd and no stroke context.
                currentContext.SetCurrentMatrix(node.CTM);
                currentContext.ClipPath(node.DisplayItem as GraphicPath, null, (node.Flags & 2) == 2 ? PdfFillMode.EvenOdd : PdfFillMode.Winding, clipMode != 0);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ApplyClipPath()
        {

        }

        /// <summary>
        /// Fill area with a specific shading.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FillShading(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // A shading without a colour space is skipped. The shading's own CTM is what gets
            // combined with currentMatrix.
            var shading = node.DisplayItem as GraphicShading;
            if (shading.ColorSpace == null)
                return;

            var mtrx = new PdfMatrix(currentMatrix);
            mtrx.Multiply(shading.CTM);

            var x = 0;
            var y = 0;
            var width = 0;
            var height = 0;

            // GetClipBox yields an origin plus width and height; a zero-sized clip ends the call
            // before anything is allocated.
            currentContext.GetClipBox(ref x, ref y, ref width, ref height);
            if (width == 0 || height == 0)
                return;
            var clippingShadingBbox = new BoundingBox(x, y, x + width, y + height);


            byte[] background = null;
            // The background is converted to RGB only when UseBackground is set and is later
            // painted as an opaque fill of the whole offscreen surface.
            if (shading.UseBackground)
            {
                background = new byte[3];
                shading.ColorSpace.ConvertToRgb(shading.Background, 0, background, 0);
            }

            // The shading BBox is used only when well-formed (x1 < x2 and y1 < y2); its device
            // rectangle then narrows the area to render, and an empty intersection ends the call.
            if ((shading.Bbox[0] < shading.Bbox[2]) && (shading.Bbox[1] < shading.Bbox[3]))
            {
                var d = mtrx.TransformRectangle(shading.Bbox[0], shading.Bbox[1], shading.Bbox[2], shading.Bbox[3]);
                var bbox = new BoundingBox(d[0], d[1], d[2], d[3]);
                clippingShadingBbox = BoundingBox.Intersect(clippingShadingBbox, bbox);
                if (clippingShadingBbox.Width == 0 || clippingShadingBbox.Height == 0)
                    return;
            }

            // mtrx1 moves the clipped area's corner to the origin so the offscreen surface is only
            // as large as that area. For a clip box (100, 50)–(300, 250) the rect becomes (0,
            // 0)–(200, 200) and a 200 × 200 surface is made.
            var mtrx1 = PdfMatrix.TranslatedMatrix(-clippingShadingBbox.X1, -clippingShadingBbox.Y1);
            var rect = mtrx1.TransformRectangle(clippingShadingBbox.X1, clippingShadingBbox.Y1, clippingShadingBbox.X2, clippingShadingBbox.Y2);
            var boundingBox = new BoundingBox(rect[0], rect[1], rect[2], rect[3]);

            PdfRenderingSurface s = null;
            var isCompatible = false;

            // Gray targets get an RGBA byte surface of the matching strip or non-strip kind,
            // marked by isCompatible for conversion to gray-alpha after rasterizing; other targets
            // supply their own compatible surface.
            if (currentSurface is PdfGray8StripRenderingSurface || currentSurface is PdfGrayAlphaStripRenderingSurface)
            {
                isCompatible = true;
                s = new PdfRgbaStripRenderingSurface<byte>(0, 0, boundingBox.Width, boundingBox.Height);
            }
            else if (currentSurface is PdfGray8RenderingSurface || currentSurface is PdfGrayAlphaRenderingSurface)
            {
                isCompatible = true;
                s = new PdfRgbaByteRenderingSurface(0, 0, boundingBox.Width, boundingBox.Height);
            }
            else
            {
                s = currentSurface.CreateCompatibleSurface(0, 0, boundingBox.Width, boundingBox.Height);
            }

            // Combines the shift with the shading's device matrix so the rasterizers draw straight
            // into offscreen coordinates.
            mtrx1.Multiply(mtrx);

            Debug.Assert(s != null);

            if (background != null)
                s.Clear(background[0], background[1], background[2], 0xFF);

            // ShadingType is read from the shading dictionary with 0 as default. Types 1–5 are
            // rasterized; 6, 7, 0 and any other value run no rasterizer, and the offscreen surface
            // is still copied, carrying only the background fill if one was made.
            int sType = (int)shading.CosShading.GetKeyValueAsNumber(PdfNames.ShadingType, 0);

            // Strip surfaces need the rasterizer overload for their element type, Int32 or Byte,
            // hence the casts; other surfaces use the general overload.
            if (s is PdfStripRenderingSurface<Int32> || s is PdfStripRenderingSurface<Byte>)
            {
                switch (sType)
                {
                    // Alpha is rounded to 0–255 as (int)(alpha × 255 + 0.5), so 0.5 gives 128 and
                    // 1.0 gives 255.
                    case 1:
                        if (s is PdfStripRenderingSurface<Int32>)
                            ShadingRasterizer.FillFunctionShading(shading, s as PdfStripRenderingSurface<Int32>, mtrx1, (int)(node.Alpha * 255 + 0.5));
                        else
                            ShadingRasterizer.FillFunctionShading(shading, s as PdfStripRenderingSurface<Byte>, mtrx1, (int)(node.Alpha * 255 + 0.5));
                        break;
                    case 2:
                        if (s is PdfStripRenderingSurface<Int32>)
                            ShadingRasterizer.FillAxialShading(shading, s as PdfStripRenderingSurface<Int32>, mtrx1, (int)(node.Alpha * 255 + 0.5));
                        else
                            ShadingRasterizer.FillAxialShading(shading, s as PdfStripRenderingSurface<Byte>, mtrx1, (int)(node.Alpha * 255 + 0.5));
                        break;
                    case 3:
                        if (s is PdfStripRenderingSurface<Int32>)
                            ShadingRasterizer.FillRadialShading(shading, s as PdfStripRenderingSurface<Int32>, mtrx1, (int)(node.Alpha * 255 + 0.5));
                        else
                            ShadingRasterizer.FillRadialShading(shading, s as PdfStripRenderingSurface<Byte>, mtrx1, (int)(node.Alpha * 255 + 0.5));
                        break;
                    case 4:
                        if (s is PdfStripRenderingSurface<Int32>)
                            ShadingRasterizer.FillFreeFormShading(shading, s as PdfStripRenderingSurface<Int32>, mtrx1, (int)(node.Alpha * 255 + 0.5));
                        else
                            ShadingRasterizer.FillFreeFormShading(shading, s as PdfStripRenderingSurface<Byte>, mtrx1, (int)(node.Alpha * 255 + 0.5));
                        break;
                    case 5:
                        if (s is PdfStripRenderingSurface<Int32>)
                            ShadingRasterizer.FillLatticeShading(shading, s as PdfStripRenderingSurface<Int32>, mtrx1, (int)(node.Alpha * 255 + 0.5));
                        else
                            ShadingRasterizer.FillLatticeShading(shading, s as PdfStripRenderingSurface<Byte>, mtrx1, (int)(node.Alpha * 255 + 0.5));
                        break;
                    case 6:
                    case 7:
                    default:
                        break;
                }
            }
            else
            {
                switch (sType)
                {
                    case 1:
                        ShadingRasterizer.FillFunctionShading(shading, s, mtrx1, (int)(node.Alpha * 255 + 0.5));
                        break;
                    case 2:
                        ShadingRasterizer.FillAxialShading(shading, s, mtrx1, (int)(node.Alpha * 255 + 0.5));
                        break;
                    case 3:
                        ShadingRasterizer.FillRadialShading(shading, s, mtrx1, (int)(node.Alpha * 255 + 0.5));
                        break;
                    case 4:
                        ShadingRasterizer.FillFreeFormShading(shading, s, mtrx1, (int)(node.Alpha * 255 + 0.5));
                        break;
                    case 5:
                        ShadingRasterizer.FillLatticeShading(shading, s, mtrx1, (int)(node.Alpha * 255 + 0.5));
                        break;
                    case 6:
                    case 7:
                    default:
                        break;
                }
            }

            // Surfaces made for gray targets are converted to gray-alpha before being copied.
            if (isCompatible)
            {
                if (s is PdfRgbaStripRenderingSurface<Byte>)
                    s = (s as PdfRgbaStripRenderingSurface<Byte>).ToGrayAlphaSurface();
                else
                    s = (s as PdfRgbaByteRenderingSurface).ToGrayAlphaSurface();
            }
            // create mask, if required.
            var mask = currentContext.GetPaintMask();
            // The result is placed at the clipped area's device origin through the context's
            // current paint mask, which GetPaintMask may return as null.
            currentContext.CopySurface(s, 0, 0, s.PixelWidth, s.PixelHeight, clippingShadingBbox.X1, clippingShadingBbox.Y1, mask, 0);
        }

        /// <summary>
        /// Scale the image according to image rendering resolution.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicImage ScaleImage(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
            // No resampling here: the node's image is returned as is, or null when DisplayItem is
            // not a GraphicImage.
            return node.DisplayItem as GraphicImage;
        }

        /// <summary>
        /// Render image.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenderImage(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
            var decode = true;

            // The image must wrap an ImageRenderingSurface whose image stream is a PdfImageStream;
            // the length of its first strip picks the drawing routine.
            var surface = img.Image as ImageRenderingSurface;

            var stream = surface.PixelProvider.Image.ImageStream as PdfImageStream;
            currentContext.SetCurrentMatrix(node.CTM);

            // A first strip of exactly width × height × 4 bytes is drawn as RGBA, for example 400
            // bytes for a 10 × 10 image; otherwise the image is RGB when it has no palette, or
            // indexed.
            if (stream.Strips[0].Length == (surface.Width * surface.Height * 4))
            {
                currentContext.DrawRgbaImage(surface.PixelProvider.Image, node.Alpha, decode);
            }
            else
            {
                if (surface.PixelProvider.Image.Palette == null)
                {
                    currentContext.DrawRgbImage(surface.PixelProvider.Image, node.Alpha, decode);
                }
                else
                {
                    // 8-bit indices use the dedicated drawer, while 1-, 2- and 4-bit indices are
                    // drawn as packed indices. Other bit depths match no case and draw nothing.
                    if (surface.PixelProvider.Image.BitsPerComponent == 8)
                    {
                        currentContext.DrawIndexed8Image(surface.PixelProvider.Image, node.Alpha, decode);
                    }
                    else
                    {
                        var palette = surface.PixelProvider.Image.Palette;

                        switch (surface.PixelProvider.Image.BitsPerComponent)
                        {
                            case 1:
                                // A 1-bit image whose first eight palette bytes equal the literal
                                // values tested here goes to DrawBlackWhiteImage; any other 1-bit
                                // palette is drawn as a packed index image.
                                if (palette[0] == 0 && palette[1] == 0 && palette[2] == 0 && palette[3] == 0xff && palette[4] == 0xff && palette[5] == 0xff && palette[6] == 0xff && palette[7] == 0xff)
                                    currentContext.DrawBlackWhiteImage(surface.PixelProvider.Image, surface.PixelProvider.Image.Palette, node.Alpha, false);
                                else
                                    currentContext.DrawPackedIndexImage(surface.PixelProvider.Image, surface.PixelProvider.Image.Palette, node.Alpha, false);
                                break;
                            case 2:
                            case 4:
                                currentContext.DrawPackedIndexImage(surface.PixelProvider.Image, surface.PixelProvider.Image.Palette, node.Alpha, false);
                                break;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Scale the image according to image rendering resolution.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicImage ScaleClipImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
            return node.DisplayItem as GraphicImage;
        }

        /// <summary>
        /// Render clip mask.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenderClipImageMask(PdfRenderNode node, GraphicImage imgMask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
        }

        /// <summary>
        /// Render image with mask.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenderImageWithMask(PdfRenderNode node, GraphicImage image, GraphicImage mask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix, PdfMatrix maskMatrix)
        {

        }

        /// <summary>
        /// Scale the image according to image rendering resolution.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicImage ScaleImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
            return node.DisplayItem as GraphicImage;
        }

        /// <summary>
        /// Render image.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenderImageMask(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
            // Image masks are drawn through a palette of two four-byte entries: entry 0 is white
            // with alpha byte 0, and entry 1 is the node's colour with alpha byte 255. The node
            // alpha is passed to DrawPackedIndexImage separately.
            node.ColorSpace.ConvertToRgb(node.Color, 0, colorBuffer, 0);
            var palette = new byte[8];
            palette[0] = 255; palette[1] = 255; palette[2] = 255; palette[3] = 0;
            palette[4] = colorBuffer[0]; palette[5] = colorBuffer[1]; palette[6] = colorBuffer[2]; palette[7] = 255;
            currentContext.SetCurrentMatrix(node.CTM);
            var surface = img.Image as ImageRenderingSurface;
            currentContext.DrawPackedIndexImage(surface.PixelProvider.Image, palette, node.Alpha, false);
        }

        /// <summary>
        /// Apply the transformation matrix
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ApplyTransform(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
        }

        /// <summary>
        /// Begin pattern tile.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void BeginPatternTile(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // The outer context and surface are saved before the tile replaces them;
            // EndPatternTile pops both back.
            contextStack.Push(currentContext);
            surfaceStack.Push(currentSurface);

            var pattern = node.DisplayItem as GraphicPattern;

            var isAdjusted = false;

            var bbox = pattern.Bbox;
            // The pattern BBox is taken through pattern.Matrix. If it then reaches past the page's
            // upper-right corner, it is replaced by the page-clipped box from
            // GetBboxClippedByPage, and isAdjusted records this so the tile size below uses the
            // same clipped box.
            bbox = pattern.Matrix.TransformRectangle(bbox[0], bbox[1], bbox[2], bbox[3]);
            if (bbox[2] > pageRectangle.URX || bbox[3] > pageRectangle.URY)
            {
                bbox = pattern.GetBboxClippedByPage(pageRectangle);
                bbox = pattern.Matrix.TransformRectangle(bbox[0], bbox[1], bbox[2], bbox[3]);
                isAdjusted = true;
            }

            // bbox now holds the tile area on the page surface in device pixels, the source side
            // of ComputeTileMatrix.
            bbox = currentMatrix.TransformRectangle(bbox[0], bbox[1], bbox[2], bbox[3]);
            var mtrx = new PdfMatrix(currentMatrix);
            mtrx.Multiply(pattern.Matrix);

            var cb = pattern.Bbox;

            if (isAdjusted)
            {
                cb = pattern.GetBboxClippedByPage(pageRectangle);
            }

            // btbx is the tile's device-space size shifted to the origin: a transformed box (40,
            // 60)–(140, 110) becomes (0, 0)–(100, 50), giving a 100 × 50 tile below.
            var btbx = mtrx.TransformRectangle(cb[0], cb[1], cb[2], cb[3]);
            btbx[2] -= btbx[0];
            btbx[0] = 0;
            btbx[3] -= btbx[1];
            btbx[1] = 0;

            // tl maps the page-area box onto the tile box and is then combined with currentMatrix,
            // so user-space drawing lands inside the tile.
            var tl = ComputeTileMatrix(bbox, btbx);
            tl.Multiply(currentMatrix);

            var w = (int)(btbx[2] - btbx[0] + 0.5);
            var h = (int)(btbx[3] - btbx[1] + 0.5);

            // The tile gets its own surface of w × h pixels, each side rounded by adding 0.5 and
            // truncating.
            currentSurface = currentSurface.CreateCompatibleSurface(0, 0, w, h);

            currentContext = new SurfaceDrawingContext(currentSurface);


            currentContext.ClipRectangle(0, 0, w, h);
            currentContext.SetPatternMatrix(pageMatrix);
            currentContext.SetBaseMatrix(tl);
            // The tile starts cleared with alpha 0.
            currentContext.Clear(0xFF, 0xFF, 0xFF, 0x00);

            // currentMatrix becomes tl, so Begin calls nested inside the tile build on the tile's
            // matrix.
            currentMatrix = tl;
        }

        private PdfMatrix ComputeTileMatrix(double[] clipBbox, double[] patternBbox)
        {
            // ix, iy index the first corner and ax, ay the second in the four-element boxes that
            // TransformRectangle returns.
            var ix = 0;
            var iy = 1;
            var ax = 2;
            var ay = 3;

            var mtrx = new PdfMatrix();
            // Per axis the scale is pattern extent over clip extent, with 1 used when the clip
            // extent is below 0.001 to avoid dividing by zero; the translation then sends the
            // clip's first corner onto the pattern's. Clip x 100..300 and pattern x 0..50 give M11
            // = (0 − 50) / (100 − 300) = 0.25 and TX = 0 − 100 × 0.25 = −25, so x 100 maps to 0
            // and 300 to 50.
            var den = clipBbox[ix] - clipBbox[ax];

            mtrx.M11 = Math.Abs(den) < 0.001f ? 1 : (patternBbox[ix] - patternBbox[ax]) / den;
            den = clipBbox[iy] - clipBbox[ay];
            mtrx.M22 = Math.Abs(den) < 0.001f ? 1 : (patternBbox[iy] - patternBbox[ay]) / den;
            mtrx.TX = patternBbox[ix] - clipBbox[ix] * mtrx.M11;
            mtrx.TY = patternBbox[iy] - clipBbox[iy] * mtrx.M22;
            // The shear terms are zeroed, so the tile matrix only scales and translates.
            mtrx.M12 = mtrx.M21 = 0;

            return mtrx;
        }

        /// <summary>
        /// End pattern tile.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EndPatternTile(PdfRenderNode node, Dictionary<object, object> renderingCache)
        {
            var pattern = node.DisplayItem as GraphicPattern;
            // The finished tile is published on the pattern and in the rendering cache keyed by
            // the pattern; the cache write is done under a lock on the dictionary itself.
            pattern.Tile = currentSurface;
            lock (renderingCache)
            {
                renderingCache[pattern] = currentSurface;
            }

            // Restoring the context also restores currentMatrix from its base matrix, undoing the
            // switch to tl made in BeginPatternTile.
            currentSurface = surfaceStack.Pop();
            currentContext = contextStack.Pop();
            currentMatrix = currentContext.BaseMatrix;
        }

        /// <summary>
        /// Render pattern.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenderPattern(PdfRenderNode node, PdfMatrix renderingMatrix, Dictionary<object, object> renderingCache)
        {
            // DisplayItem is an object array with the colour space at index 0 and the pattern at
            // index 1; nothing is drawn until EndPatternTile has given the pattern a Tile.
            var data = node.DisplayItem as object[];
            var colorSpace = data[0] as PdfColorSpace;
            var pattern = data[1] as GraphicPattern;

            if (pattern == null || pattern.Tile == null)
                return;

            currentContext.FillWithPattern(pattern, node.Alpha);
        }

        /// <summary>
        /// Begin soft mask.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void BeginSoftMask(PdfRenderNode node, double sx, double sy)
        {
            // The outer surface and context are saved; EndSoftMask pops both. DisplayItem carries
            // the soft mask at index 0 and its user-space bbox at index 1.
            surfaceStack.Push(currentSurface);
            contextStack.Push(currentContext);

            var data = node.DisplayItem as object[];
            var softMask = data[0] as GraphicSoftMask;
            var bbox = data[1] as double[];

            // The bbox is normalized with min/max, all four corners go through the node CTM and
            // then currentMatrix, and the min/max of the results forms a device box that holds
            // under rotation.
            var x1 = Math.Min(bbox[0], bbox[2]);
            var x2 = Math.Max(bbox[0], bbox[2]);
            var y1 = Math.Min(bbox[1], bbox[3]);
            var y2 = Math.Max(bbox[1], bbox[3]);

            var pt1 = new PdfPoint(x1, y1);
            var pt2 = new PdfPoint(x2, y1);
            var pt3 = new PdfPoint(x1, y2);
            var pt4 = new PdfPoint(x2, y2);

            pt1 = node.CTM.TransformPoint(pt1);
            pt2 = node.CTM.TransformPoint(pt2);
            pt3 = node.CTM.TransformPoint(pt3);
            pt4 = node.CTM.TransformPoint(pt4);

            pt1 = currentMatrix.TransformPoint(pt1);
            pt2 = currentMatrix.TransformPoint(pt2);
            pt3 = currentMatrix.TransformPoint(pt3);
            pt4 = currentMatrix.TransformPoint(pt4);

            var lftX = Math.Min(Math.Min(pt1.X, pt2.X), Math.Min(pt3.X, pt4.X));
            var lftY = Math.Min(Math.Min(pt1.Y, pt2.Y), Math.Min(pt3.Y, pt4.Y));
            var rgtX = Math.Max(Math.Max(pt1.X, pt2.X), Math.Max(pt3.X, pt4.X));
            var rgtY = Math.Max(Math.Max(pt1.Y, pt2.Y), Math.Max(pt3.Y, pt4.Y));

            var bb = new BoundingBox(lftX, lftY, rgtX, rgtY);
            var clipBB = new BoundingBox();
            // GetClipBox fills X2 and Y2 with width and height, so they are turned into right and
            // bottom edges: a clip of (10, 20, 100, 50) becomes (10, 20)–(110, 70).
            currentContext.GetClipBox(ref clipBB.X1, ref clipBB.Y1, ref clipBB.X2, ref clipBB.Y2);
            clipBB.X2 += clipBB.X1;
            clipBB.Y2 += clipBB.Y1;

            bb = BoundingBox.Intersect(bb, clipBB);

            // A new matrix instance is made so that shifting TX and TY below leaves the saved
            // context's base matrix untouched; EndSoftMask restores from that base matrix.
            currentMatrix = new PdfMatrix(currentMatrix);
            // An empty intersection still gets a zero-sized surface so drawing calls before
            // EndSoftMask have a target; no mask surface or cache entry is recorded in that case.
            if ((bb.Width <= 0) || (bb.Height <= 0))
            {
                currentSurface = currentSurface.CreateCompatibleSurface(0, 0, 0, 0);
                currentContext = new SurfaceDrawingContext(currentSurface);
            }
            else
            {
                // The mask surface is ARGB whatever the page format, and the matrix is shifted by
                // the box origin: with a box at (150, 80), content that would land at device (150,
                // 80) lands at (0, 0).
                var surface = currentSurface.CreateArgbSurface(0, 0, bb.Width, bb.Height);

                currentSurface = surface;
                currentContext = new SurfaceDrawingContext(currentSurface);
                currentMatrix.TX -= bb.X1;
                currentMatrix.TY -= bb.Y1;
                currentContext.SetBaseMatrix(currentMatrix);
                currentContext.SetPatternMatrix(currentMatrix);
                currentContext.ClipRectangle(0, 0, bb.Width, bb.Height);

                // Surface and bounds go on the mask and, when a cache exists, into it as an
                // object[] of surface and box, which EndSoftMask reads back.
                softMask.SoftMaskSurface = surface;
                softMask.SoftMaskBounds = bb;

                if (softMaskCache != null)
                    softMaskCache[softMask] = new object[] { surface, bb };
            }

            // A luminosity mask starts opaque, filled with its backdrop colour converted through
            // the group's colour space, or through gray when the group has none; an alpha mask is
            // left as created.
            if (softMask.Luminosity)
            {
                var colorSpace = (softMask.Mask.TransparencyGroup as PdfTransparencyGroup).ColorSpace;
                if (colorSpace == null)
                    colorSpace = new PdfGrayColorSpace();

                var rgb = new byte[3];
                colorSpace.ConvertToRgb(softMask.BackdropColor, 0, rgb, 0);
                currentContext.Clear(rgb[0], rgb[1], rgb[2], 0xff);
            }
        }

        /// <summary>
        /// End soft mask.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EndSoftMask(PdfRenderNode node)
        {
            var softMask = node.DisplayItem as GraphicSoftMask;
            // bookmarkBackup is the saved outer context; its clip box is used below before it
            // becomes current again.
            var bookmarkBackup = contextStack.Pop();
            var renderingSurfaceBackup = surfaceStack.Pop();
            PdfRenderingSurface sm = null;
            BoundingBox bound = null;
            // With a cache the surface is looked up there and is absent when BeginSoftMask found
            // an empty box; without a cache it comes from the GraphicSoftMask.
            if (softMaskCache != null)
            {
                if (softMaskCache.ContainsKey(softMask))
                {
                    var data = softMaskCache[softMask] as object[];
                    sm = data[0] as PdfRenderingSurface;
                    bound = data[1] as BoundingBox;
                }
            }
            else
            {
                sm = softMask.SoftMaskSurface;
                bound = softMask.SoftMaskBounds;
            }

            if (sm != null)
            {
                // ConvertToSoftMask receives the Luminosity flag, and the mask keeps the device
                // box as its bounds.
                var mask = sm.ConvertToSoftMask(softMask.Luminosity);
                (mask as PdfRenderingSurface).Bounds = bound;

                // With a transfer function the mask is first expanded to the outer context's clip
                // box, converted from width and height to edges as in BeginSoftMask, and the
                // function is then applied.
                if (softMask.TransferFunction != null)
                {
                    var bb = new BoundingBox();
                    bookmarkBackup.GetClipBox(ref bb.X1, ref bb.Y1, ref bb.X2, ref bb.Y2);
                    bb.X2 += bb.X1;
                    bb.Y2 += bb.Y1;
                    mask = mask.Expand(bb);
                    mask.ApplyTransferFunction(softMask.TransferFunction);
                }

                // The cache entry changes here from the object[] pair to the mask surface itself,
                // the form SetSoftMask reads.
                if (softMaskCache != null)
                    softMaskCache[softMask] = mask;

                softMask.SoftMaskSurface = mask as PdfRenderingSurface;
            }

            currentContext = bookmarkBackup;
            currentSurface = renderingSurfaceBackup;
            currentMatrix = currentContext.BaseMatrix;
        }

        /// <summary>
        /// Apply a soft mask.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetSoftMask(PdfRenderNode node)
        {
            // The mask comes from the cache when one exists, else from the GraphicSoftMask. It
            // stays null when DisplayItem is not a soft mask, the cache has no entry, or the entry
            // is still the object[] pair, and null is then passed to the context.
            IMaskRenderingSurface mask = null;
            var softMask = node.DisplayItem as GraphicSoftMask;
            if (softMask != null)
            {
                if (softMaskCache != null)
                {
                    if (softMaskCache.ContainsKey(softMask))
                    {
                        mask = softMaskCache[softMask] as IMaskRenderingSurface;
                    }
                }
                else
                {
                    mask = softMask.SoftMaskSurface as IMaskRenderingSurface;
                }
            }

            currentContext.SetSoftMask(mask);
        }

        /// <summary>
        /// Begin a group operation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void BeginGroup(PdfRenderNode node, double sx, double sy)
        {
            // DisplayItem is read as the group bbox and forwarded with the node's soft mask and
            // blend mode.
            var items = node.DisplayItem as double[];
            BeginGroup(items, node.SoftMask, node.BlendMode, sx, sy);
        }

        /// <summary>
        /// Begin a group operation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void BeginGroup(double[] bbox, GraphicSoftMask softMask, PdfBlendMode blendMode)
        {
            BeginGroup(bbox, softMask, blendMode, 1.0, 1.0);
        }

        /// <summary>
        /// Begin a group operation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void BeginGroup(double[] bbox, GraphicSoftMask softMask, PdfBlendMode blendMode, double sx, double sy)
        {

        }

        /// <summary>
        /// End the group operation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EndGroup(GraphicSoftMask softMask, PdfBlendMode blendMode)
        {

        }

        /// <summary>
        /// Begin transparency group.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void BeginTransparencyGroup(PdfRenderNode node, double sx, double sy)
        {
            // Same save, corner transform and clip intersection as BeginSoftMask; DisplayItem
            // holds the transparency group at index 0 and its bbox at index 2.
            surfaceStack.Push(currentSurface);
            contextStack.Push(currentContext);

            var data = node.DisplayItem as object[];
            var tg = data[0] as PdfTransparencyGroup;
            var bbox = data[2] as double[];

            var x1 = Math.Min(bbox[0], bbox[2]);
            var x2 = Math.Max(bbox[0], bbox[2]);
            var y1 = Math.Min(bbox[1], bbox[3]);
            var y2 = Math.Max(bbox[1], bbox[3]);

            var pt1 = new PdfPoint(x1, y1);
            var pt2 = new PdfPoint(x2, y1);
            var pt3 = new PdfPoint(x1, y2);
            var pt4 = new PdfPoint(x2, y2);

            pt1 = node.CTM.TransformPoint(pt1);
            pt2 = node.CTM.TransformPoint(pt2);
            pt3 = node.CTM.TransformPoint(pt3);
            pt4 = node.CTM.TransformPoint(pt4);

            pt1 = currentMatrix.TransformPoint(pt1);
            pt2 = currentMatrix.TransformPoint(pt2);
            pt3 = currentMatrix.TransformPoint(pt3);
            pt4 = currentMatrix.TransformPoint(pt4);

            var lftX = Math.Min(Math.Min(pt1.X, pt2.X), Math.Min(pt3.X, pt4.X));
            var lftY = Math.Min(Math.Min(pt1.Y, pt2.Y), Math.Min(pt3.Y, pt4.Y));
            var rgtX = Math.Max(Math.Max(pt1.X, pt2.X), Math.Max(pt3.X, pt4.X));
            var rgtY = Math.Max(Math.Max(pt1.Y, pt2.Y), Math.Max(pt3.Y, pt4.Y));

            var bb = new BoundingBox(lftX, lftY, rgtX, rgtY);
            var clipBB = new BoundingBox();
            currentContext.GetClipBox(ref clipBB.X1, ref clipBB.Y1, ref clipBB.X2, ref clipBB.Y2);
            clipBB.X2 += clipBB.X1;
            clipBB.Y2 += clipBB.Y1;
            bb = BoundingBox.Intersect(bb, clipBB);

            currentMatrix = new PdfMatrix(currentMatrix);
            if ((bb.Width <= 0) || (bb.Height <= 0))
            {
                currentSurface = currentSurface.CreateCompatibleSurface(0, 0, 0, 0);
                currentContext = new SurfaceDrawingContext(currentSurface);
            }
            else
            {
                // initialize surface
                currentSurface = currentSurface.CreateCompatibleSurface(bb.X1, bb.Y1, bb.Width, bb.Height, !tg.Isolated && currentContext.GetBlendMode() == PdfBlendMode.Normal);
                // The surface created just above sits at the box's device position and is moved to
                // (0, 0) to match the shifted matrix; its extra argument is true only for a
                // non-isolated group drawn under Normal blend mode.
                currentSurface.SetLocation(0, 0);
                currentContext = new SurfaceDrawingContext(currentSurface);
                currentMatrix.TX -= bb.X1;
                currentMatrix.TY -= bb.Y1;
                currentContext.SetBaseMatrix(currentMatrix);
                currentContext.SetPatternMatrix(currentMatrix);
                currentContext.ClipRectangle(0, 0, bb.Width, bb.Height);
            }
            // The device box is kept as the group context's Tag for EndTransparencyGroup, and it
            // is set even when the box is empty.
            currentContext.Tag = bb;
        }

        /// <summary>
        /// End transparency group.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EndTransparencyGroup(PdfRenderNode node)
        {
            var o = node.DisplayItem;
            // The box must be read from the group context before the stacks are popped and
            // currentContext is replaced.
            var bb = currentContext.Tag as BoundingBox;
            var bookmarkBackup = contextStack.Pop();
            var renderingSurfaceBackup = surfaceStack.Pop();

            IMaskRenderingSurface surfaceMask = null;
            // The outer context's paint mask, if any, is cut to the group's box so it lines up
            // with the group surface when copied.
            var current = bookmarkBackup.GetPaintMask();
            if (current != null)
            {
                surfaceMask = current.Extract(bb);
            }

            // Group opacity is applied once to the whole surface: alpha 0.5 gives (byte)(127.5 +
            // 0.5) = 128; at exactly 1 no pass is made.
            if (node.Alpha != 1)
            {
                currentSurface.AdjustAlpha((byte)(node.Alpha * 255 + 0.5));
            }

            // The group result is composited onto the outer context at its device origin (bb.X1,
            // bb.Y1).
            bookmarkBackup.CopySurface(currentSurface, 0, 0, currentSurface.PixelWidth, currentSurface.PixelHeight, bb.X1, bb.Y1, surfaceMask, 0);

            currentContext = bookmarkBackup;
            currentSurface = renderingSurfaceBackup;
            currentMatrix = currentContext.BaseMatrix;
        }

        public void RenderType3Text(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
        }

        /// <summary>
        /// Begin type3 glyph.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int BeginType3Glyph(PdfRenderNode node, double sx, double sy)
        {
            return 0;
        }

        /// <summary>
        /// End type3 glyph.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EndType3Glyph(PdfRenderNode node)
        {
        }

        /// <summary>
        /// Prepare image.
        /// </summary>
        public void PrepareImage(GraphicImage img)
        {
        }

        /// <summary>
        /// Recognises a path made of one closed four-sided shape of horizontal and vertical edges
        /// and returns its min/max corners through the out parameters. For example, m 0 0, l 10 0,
        /// l 10 5, l 0 5, h returns true with (0, 0)–(10, 5); a diagonal edge, a curve or an
        /// unclosed fourth edge returns false.
        /// </summary>
        private bool IsAxisAlignedRectangle(GraphicPath path, out double llx, out double lly, out double urx, out double ury)
        {
            // Sentinel bounds that in-range points replace; when false is returned the out values
            // may be partial, and callers only use them after true.
            llx = lly = 999999;
            urx = ury = -999999;

            var current = path.Start;

            // The path must begin with a move-to; its point is kept in x2, y2 as the start corner
            // for the closing check.
            if (current.ItemCommand != MoveToCommand)
                return false;

            var x1 = current.Points[0];
            var y1 = current.Points[1];

            if (x1 < llx)
                llx = x1;
            if (y1 < lly)
                lly = y1;
            if (x1 > urx)
                urx = x1;
            if (y1 > ury)
                ury = y1;

            double x2 = x1; double y2 = y1;
            double x3 = 0; double y3 = 0;
            var lineCount = 0;

            current = current.Next;

            while (current != null)
            {
                if (current.ItemCommand != LineToCommand)
                    return false;

                x3 = current.Points[0];
                y3 = current.Points[1];

                if (x3 < llx)
                    llx = x3;
                if (y3 < lly)
                    lly = y3;
                if (x3 > urx)
                    urx = x3;
                if (y3 > ury)
                    ury = y3;

                // Each line-to must change exactly one coordinate, a purely horizontal or vertical
                // step; zero-length and diagonal steps reject the path.
                if (((x1 == x3) && (y1 != y3)) || ((x1 != x3) && (y1 == y3)))
                {
                    x1 = x3;
                    y1 = y3;
                    lineCount++;
                }
                else
                {
                    return false;
                }

                current = current.Next;

                // Reading stops after three edges, and current then points at the item after the
                // third line-to, which has to close the shape.
                if (lineCount == 3)
                    break;
            }

            if (lineCount != 3)
                return false;

            // Exactly three line-tos with nothing after them leave the shape open, so it is
            // rejected.
            if (current == null)
                return false;

            if (current.ItemCommand == ClosePathCommand)
            {
                // For a close-path, the implied edge from the last point back to the start must
                // also be horizontal or vertical, and the close may be followed only by nothing, a
                // second close, a lone move-to, or a move-to then a close.
                if (x1 == x2 && y1 != y2 || x1 != x2 && y1 == y2)
                {
                    var lastPathSegment = current.Next == null; // the close command ends the path.
                    var closeCommandAndLined = false;  // a second close command ends the path.
                    var trailingMoveTo = false;  // a single move command ends the path.
                    var moveToClosePath = false;  // a move command followed by a close command ends the path.
                    if (!lastPathSegment)
                    {
                        closeCommandAndLined = current.Next.ItemCommand == ClosePathCommand && current.Next.Next == null;
                        trailingMoveTo = current.Next.ItemCommand == MoveToCommand && current.Next.Next == null;
                        moveToClosePath = current.Next.Next != null && current.Next.ItemCommand == MoveToCommand && current.Next.Next.ItemCommand == ClosePathCommand && current.Next.Next.Next == null;
                    }
                    return lastPathSegment || closeCommandAndLined || trailingMoveTo || moveToClosePath;
                }
            }
            else if (current.ItemCommand == LineToCommand)
            {
                // An explicit fourth line-to must land exactly on the start point and may be
                // followed only by nothing or a single close-path.
                if (current.Points[0] == x2 && current.Points[1] == y2)
                {
                    if (current.Next == null || (current.Next.ItemCommand == ClosePathCommand && current.Next.Next == null))
                        return true;
                }
            }

            return false;
        }
    }
}
