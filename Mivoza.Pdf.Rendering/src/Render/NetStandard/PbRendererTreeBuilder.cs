/*
 * Records drawing operations as a singly linked list of PdfRenderNode objects so they can be
 * walked later. The list starts at a sentinel head with command None. Most methods build one node,
 * copy the graphics-state fields that matter for that command onto it, and attach it after the
 * current tail. That makes the shared head and tail the only state the recorder keeps, and call
 * order becomes node order. A few methods also change the state they are given: the clip methods
 * raise ClipDepth, and BeginTransparencyGroup resets alpha, blend mode and soft mask.
 * ShadingVertex, MeshShadingParameters and TensorPatch are plain holders with fixed 32-slot
 * component arrays.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;


namespace Mivoza.Pdf.Render.NetStandard
{
    internal class RenderNodeRecorder
    {
        /// <summary>
        /// Sentinel node created by the constructor; recorded commands hang off its Next chain, so
        /// the head itself never carries a drawing command.
        /// </summary>
        protected PdfRenderNode head;
        /// <summary>
        /// Last node in the chain, and the attach point for every append; each recording method
        /// sets tail.Next and then moves tail forward, in that order, so no node is lost.
        /// </summary>
        protected PdfRenderNode tail;
        /// <summary>
        /// Only the constructor in this class assigns it, to false; being protected, a subclass can
        /// change what AllocateAssistant reports.
        /// </summary>
        protected bool variableEnabled;

        /// <summary>
        /// Head and tail start as the same sentinel node, so a recorder with nothing recorded has
        /// Head == Tail and Head.Next unset.
        /// </summary>
        internal RenderNodeRecorder()
        {
            this.head = new PdfRenderNode(PdfRenderCommand.None);
            this.head.RenderingMatrix = new PdfMatrix();
            this.tail = this.head;

            this.variableEnabled = false;
        }

        /// <summary>
        /// Returns the sentinel rather than the first recorded command; recorded nodes begin at
        /// Head.Next.
        /// </summary>
        internal PdfRenderNode Head
        {
            get
            {
                return this.head;
            }
        }

        /// <summary>
        /// Returns the newest node, or the sentinel if nothing was recorded yet.
        /// </summary>
        internal PdfRenderNode Tail
        {
            get
            {
                return this.tail;
            }
        }

        /// <summary>
        /// Exposes variableEnabled, which is false unless a subclass changes it.
        /// </summary>
        internal bool AllocateAssistant
        {
            get
            {
                return this.variableEnabled;
            }
        }

        /// <summary>
        /// Snapshots the state at a save point: the rendering intent goes in DisplayItem and the
        /// colour fields come from the stroke side of the state.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void SaveGraphicsState(PdfRenderingGraphicsState state, PdfMatrix renderingMatrix)
        {
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.SaveGraphicsState);
            item.DisplayItem = state.RenderingIntent;
            // The node gets its own PdfMatrix object built from state.CTM instead of holding the
            // state's matrix object, while renderingMatrix below is stored as passed.
            item.CTM = new PdfMatrix(state.CTM);
            item.RenderingMatrix = renderingMatrix;
            item.ColorSpace = state.StrokeColorSpace;
            item.Color = state.StrokeColor;
            item.Alpha = state.StrokeAlpha;
            item.Pattern = state.StrokePattern;
            item.BlendMode = state.BlendMode;
            item.SoftMask = state.SoftMask;

            this.tail.Next = item;
            this.tail = item;
        }

        /// <summary>
        /// Records exactly the same fields as SaveGraphicsState, taken from the state as it is
        /// after the restore, so save and restore nodes can be compared field for field.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void RestoreGraphicsState(PdfRenderingGraphicsState state, PdfMatrix renderingMatrix)
        {
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.RestoreGraphicsState);
            item.DisplayItem = state.RenderingIntent;
            item.CTM = new PdfMatrix(state.CTM);
            item.RenderingMatrix = renderingMatrix;
            item.ColorSpace = state.StrokeColorSpace;
            item.Color = state.StrokeColor;
            item.Alpha = state.StrokeAlpha;
            item.Pattern = state.StrokePattern;
            item.BlendMode = state.BlendMode;
            item.SoftMask = state.SoftMask;

            this.tail.Next = item;
            this.tail = item;
        }

        /// <summary>
        /// Records only the CTM and the blend mode; no RenderingMatrix, colour or bounds are set on
        /// this node.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void SetBlendMode(PdfRenderingGraphicsState state)
        {
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.SetBlendMode);
            item.CTM = new PdfMatrix(state.CTM);
            item.BlendMode = state.BlendMode;

            this.tail.Next = item;
            this.tail = item;
        }

        /// <summary>
        /// Builds a device-space bounding box for the stroke. The path bounds are widened by half
        /// the line width on every side before the CTM is applied, and flagged sets Flags to 1.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void StrokePath(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, bool flagged)
        {
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.StrokePath);

            // The path writes its bounds straight into the node's four box fields through ref, and
            // the lines below then rework them in place.
            path.GetBounds(ref item.LLX, ref item.LLY, ref item.URX, ref item.URY);

            // A stroke reaches half its width beyond the path outline. For bounds (10,20)-(30,40)
            // and LineWidth 4, halfWidth is 2 and the box becomes (8,18)-(32,42) before
            // transformation.
            double halfWidth = state.LineWidth / 2;

            item.LLX -= halfWidth;
            item.LLY -= halfWidth;
            item.URX += halfWidth;
            item.URY += halfWidth;

            // All four corners are transformed. Min and max of those four points give an
            // ordered box under scaling, flips, rotation and skew.
            PdfPoint p1 = state.CTM.TransformPoint(item.LLX, item.LLY);
            PdfPoint p2 = state.CTM.TransformPoint(item.URX, item.URY);
            PdfPoint p3 = state.CTM.TransformPoint(item.LLX, item.URY);
            PdfPoint p4 = state.CTM.TransformPoint(item.URX, item.LLY);

            item.LLX = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
            item.LLY = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
            item.URX = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X));
            item.URY = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y));

            item.DisplayItem = path;
            item.CTM = new PdfMatrix(state.CTM);
            item.RenderingMatrix = renderingMatrix;

            if (flagged)
            {
                item.Flags = 1;
            }

            item.ColorSpace = state.StrokeColorSpace;
            item.Color = state.StrokeColor;
            item.Alpha = state.StrokeAlpha;
            item.Pattern = state.StrokePattern;

            // Each stroke gets a fresh StrokeContext. Its Ctm is the renderingMatrix, not
            // state.CTM; line style and dash settings come from the state, and the remaining
            // counters and switches start at zero or false.
            item.StrokeCtx = new StrokeContext();
            item.StrokeCtx.Ctm = renderingMatrix;
            item.StrokeCtx.LineJoin = state.LineJoin;
            item.StrokeCtx.LineCap = state.LineCap;
            item.StrokeCtx.LineWidth = state.LineWidth;
            item.StrokeCtx.MiterLimit = state.MiterLimit;
            item.StrokeCtx.Sn = 0;
            item.StrokeCtx.Bn = 0;
            item.StrokeCtx.IsDot = false;
            item.StrokeCtx.DashPattern = state.DashPattern;
            item.StrokeCtx.DashPhase = state.DashPhase;
            item.StrokeCtx.Toggle = false;
            item.StrokeCtx.Offset = 0;
            item.StrokeCtx.Phase = 0;

            item.BlendMode = state.BlendMode;
            item.SoftMask = state.SoftMask;

            this.tail.Next = item;
            this.tail = item;
        }

        /// <summary>
        /// Records a fill with a device-space box built from the transformed lower-left and
        /// upper-right path corners, plus the fill-side colour, alpha and pattern.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void FillPath(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, PdfFillMode fillMode, bool flagged)
        {
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.FillPath);

            path.GetBounds(ref item.LLX, ref item.LLY, ref item.URX, ref item.URY);

            PdfPoint p1 = state.CTM.TransformPoint(item.LLX, item.LLY);
            PdfPoint p2 = state.CTM.TransformPoint(item.URX, item.URY);

            // Min and max put the two transformed corners back in lower-left and upper-right order
            // when the CTM flips an axis.
            item.LLX = Math.Min(p1.X, p2.X);
            item.LLY = Math.Min(p1.Y, p2.Y);
            item.URX = Math.Max(p1.X, p2.X);
            item.URY = Math.Max(p1.Y, p2.Y);

            item.DisplayItem = path;
            item.CTM = new PdfMatrix(state.CTM);
            item.RenderingMatrix = renderingMatrix;
            item.ColorSpace = state.FillColorSpace;
            item.Color = state.FillColor;
            item.Alpha = state.FillAlpha;
            item.Pattern = state.FillPattern;
            item.BlendMode = state.BlendMode;
            item.SoftMask = state.SoftMask;
            // Flags is built from zero: 1 for flagged and 2 for the even-odd rule, so a flagged
            // even-odd fill ends with Flags 3 and a plain nonzero-winding fill with 0.
            item.Flags = 0;
            if (flagged)
            {
                item.Flags++;
            }

            if (fillMode == PdfFillMode.EvenOddRule)
            {
                item.Flags += 2;
            }

            this.tail.Next = item;
            this.tail = item;
        }

        /// <summary>
        /// Takes the same arguments as FillPath but records no node and leaves the tail unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void QuoteBitmap(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, PdfFillMode fillMode, bool flagged)
        {

        }

        /// <summary>
        /// Raises state.ClipDepth before recording, so the caller's state counts this clip even
        /// though the node itself stores no depth.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void ClipPath(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, PdfFillMode fillMode, bool flagged)
        {
            state.ClipDepth++;

            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.ClipPath);
            item.DisplayItem = path;
            item.CTM = new PdfMatrix(state.CTM);
            item.RenderingMatrix = renderingMatrix;

            item.ColorSpace = state.FillColorSpace;
            item.Color = state.FillColor;
            item.Alpha = state.FillAlpha;
            item.BlendMode = state.BlendMode;
            item.SoftMask = state.SoftMask;

            // Flags starts at zero here, and the even-odd bit 2 is added before the flagged bit 1.
            item.Flags = 0;
            if (fillMode == PdfFillMode.EvenOddRule)
            {
                item.Flags += 2;
            }

            // For an even-odd, flagged clip with OverPrintMode 5, Flags becomes 2 + 1 + (5 << 24)
            // = 0x05000003.
            if (flagged)
            {
                item.Flags++;
                // The low 8 bits of OverPrintMode are packed into the top byte of Flags. A OverPrintMode
                // of 0x1A3 gives 0xA3 << 24, and 0xA3 lands in bits 24 to 31, above the fill-rule
                // bit 2 and the flag bit 1. Values above 255 lose their higher bits.
                uint clipIndex = (uint)(state.OverPrintMode & 0xFF);
                item.Flags += clipIndex << 24;
            }

            this.tail.Next = item;
            this.tail = item;
        }

        /// <summary>
        /// Also raises state.ClipDepth. It records stroke-side colour and a fresh StrokeContext set
        /// up as in StrokePath, but computes no bounding box and stores no pattern.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void ClipStrokePath(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix)
        {
            state.ClipDepth++;

            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.ClipStrokePath);
            item.DisplayItem = path;
            item.CTM = new PdfMatrix(state.CTM);
            item.RenderingMatrix = renderingMatrix;
            item.ColorSpace = state.StrokeColorSpace;
            item.Color = state.StrokeColor;
            item.Alpha = state.StrokeAlpha;

            item.StrokeCtx = new StrokeContext();
            item.StrokeCtx.Ctm = renderingMatrix;
            item.StrokeCtx.LineJoin = state.LineJoin;
            item.StrokeCtx.LineCap = state.LineCap;
            item.StrokeCtx.LineWidth = state.LineWidth;
            item.StrokeCtx.MiterLimit = state.MiterLimit;
            item.StrokeCtx.Sn = 0;
            item.StrokeCtx.Bn = 0;
            item.StrokeCtx.IsDot = false;
            item.StrokeCtx.DashPattern = state.DashPattern;
            item.StrokeCtx.DashPhase = state.DashPhase;
            item.StrokeCtx.Toggle = false;
            item.StrokeCtx.Offset = 0;
            item.StrokeCtx.Phase = 0;

            item.BlendMode = state.BlendMode;
            item.SoftMask = state.SoftMask;

            this.tail.Next = item;
            this.tail = item;
        }

        /// <summary>
        /// Takes no state and leaves ClipDepth unchanged; the node carries only a
        /// default-constructed rendering matrix.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void EndClip()
        {
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.EndClip);
            item.RenderingMatrix = new PdfMatrix();

            this.tail.Next = item;
            this.tail = item;
        }

        /// <summary>
        /// useStrokeAlpha picks which state alpha is recorded, and flagged adds 4 to Flags, leaving
        /// the bits 1 and 2 used by path fills and clips unset.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void FillShading(GraphicShading shading, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, bool flagged, bool useStrokeAlpha)
        {
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.FillShading);
            item.DisplayItem = shading;
            item.CTM = new PdfMatrix(state.CTM);
            item.RenderingMatrix = renderingMatrix;
            item.Alpha = (useStrokeAlpha) ? state.StrokeAlpha : state.FillAlpha;
            item.BlendMode = state.BlendMode;
            item.SoftMask = state.SoftMask;

            if (flagged)
            {
                item.Flags += 4;
            }

            this.tail.Next = item;
            this.tail = item;
        }

        /// <summary>
        /// The CTM slot holds the image matrix, and the state's CTM goes in RenderingMatrix, the
        /// reverse of how path commands use those two slots.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void FillImage(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix imageMatrix)
        {
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.FillImage);
            item.DisplayItem = image;
            item.CTM = new PdfMatrix(imageMatrix);
            // Corners of the PDF unit image square as x,y pairs: (0,0), (1,0), (1,1), (0,1).
            double[] dimensions = new double[] { 0.0, 0.0, 1.0, 0.0, 1.0, 1.0, 0.0, 1.0 };
            // The array is read back afterwards as the transformed corners, and their min and max
            // give the box. A matrix that scales by 100 and 50 and moves by (10,20) yields
            // (10,20)-(110,70).
            imageMatrix.TransformPoints(dimensions);
            item.LLX = Math.Min(Math.Min(dimensions[0], dimensions[2]), Math.Min(dimensions[4], dimensions[6]));
            item.LLY = Math.Min(Math.Min(dimensions[1], dimensions[3]), Math.Min(dimensions[5], dimensions[7]));
            item.URX = Math.Max(Math.Max(dimensions[0], dimensions[2]), Math.Max(dimensions[4], dimensions[6]));
            item.URY = Math.Max(Math.Max(dimensions[1], dimensions[3]), Math.Max(dimensions[5], dimensions[7]));
            item.RenderingMatrix = new PdfMatrix(state.CTM);
            item.Alpha = state.FillAlpha;
            item.BlendMode = state.BlendMode;
            item.SoftMask = state.SoftMask;
            // Sets bit 16 on top of whatever Flags the new node started with.
            item.Flags = item.Flags | 16u;

            this.tail.Next = item;
            this.tail = item;
        }

        /// <summary>
        /// Records the mask image with the same matrix layout as FillImage, but computes no bounds
        /// and sets no flags.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void ClipImageMask(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix imageMatrix)
        {
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.ClipImageMask);
            item.DisplayItem = image;
            item.CTM = new PdfMatrix(imageMatrix);
            item.RenderingMatrix = new PdfMatrix(state.CTM);
            item.Alpha = state.FillAlpha;
            item.BlendMode = state.BlendMode;
            item.SoftMask = state.SoftMask;

            this.tail.Next = item;
            this.tail = item;
        }

        /// <summary>
        /// Precondition: image.Image must be an ImageRenderingSurface. Otherwise the as cast gives
        /// null and the chained member access throws NullReferenceException before any node is
        /// recorded.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void FillImageWithMask(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix imageMatrix)
        {
            GraphicImage maskImage = new GraphicImage(new ImageRenderingSurface((image.Image as ImageRenderingSurface).PixelProvider.Image.Mask, true));

            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.FillImageWithMask);
            // DisplayItem holds two objects in fixed order: index 0 is the image and index 1 is
            // the mask built from it.
            item.DisplayItem = new object[] { image, maskImage };
            item.CTM = new PdfMatrix(imageMatrix);
            item.RenderingMatrix = new PdfMatrix(state.CTM);
            item.Alpha = state.FillAlpha;
            item.BlendMode = state.BlendMode;
            item.SoftMask = state.SoftMask;

            this.tail.Next = item;
            this.tail = item;

        }

        /// <summary>
        /// Like FillImage in how the matrices are placed, but it carries the fill colour space,
        /// colour and pattern, and it sets no bounds or flags.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void FillImageMask(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix imageMatrix)
        {
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.FillImageMask);
            item.DisplayItem = image;
            item.CTM = new PdfMatrix(imageMatrix);
            item.RenderingMatrix = new PdfMatrix(state.CTM);
            item.ColorSpace = state.FillColorSpace;
            item.Color = state.FillColor;
            item.Alpha = state.FillAlpha;
            item.Pattern = state.FillPattern;
            item.BlendMode = state.BlendMode;
            item.SoftMask = state.SoftMask;

            this.tail.Next = item;
            this.tail = item;
        }

        /// <summary>
        /// Records the pattern with the state CTM and the soft mask; pairs with EndPatternTile,
        /// which stores the same pattern.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void BeginPatternTile(GraphicPattern pattern, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix)
        {
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.BeginPatternTile);
            item.DisplayItem = pattern;
            item.CTM = new PdfMatrix(state.CTM);
            item.RenderingMatrix = renderingMatrix;
            item.SoftMask = state.SoftMask;

            this.tail.Next = item;
            this.tail = item;
        }

        /// <summary>
        /// Takes no state, so CTM and RenderingMatrix are both default-constructed matrices and
        /// only the pattern identifies which tile ends.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void EndPatternTile(GraphicPattern pattern)
        {
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.EndPatternTile);
            item.RenderingMatrix = new PdfMatrix();
            item.DisplayItem = pattern;
            item.CTM = new PdfMatrix();

            this.tail.Next = item;
            this.tail = item;
        }

        /// <summary>
        /// isStroke selects three things together: the pattern paired with the path in DisplayItem,
        /// the alpha, and Flags 8 for a stroke or 0 for a fill.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void RenderPattern(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, bool isStroke)
        {
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.RenderPattern);
            item.DisplayItem = new object[] { path, (isStroke) ? state.StrokePattern : state.FillPattern };
            item.RenderingMatrix = renderingMatrix;
            item.CTM = new PdfMatrix(state.CTM);
            item.Flags = (uint)((isStroke) ? 8 : 0);

            // Only LineWidth and MiterLimit are copied into this StrokeContext; its other fields
            // keep whatever StrokeContext's constructor gives them.
            item.StrokeCtx = new StrokeContext();
            item.StrokeCtx.LineWidth = state.LineWidth;
            item.StrokeCtx.MiterLimit = state.MiterLimit;
            item.Alpha = (isStroke) ? state.StrokeAlpha : state.FillAlpha;
            item.SoftMask = state.SoftMask;

            this.tail.Next = item;
            this.tail = item;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void BeginSoftMask(double[] bounds, PdfRenderingGraphicsState state)
        {
            // With no soft mask in the state, nothing is recorded. EndSoftMask follows the same
            // rule, so a begin and its end appear together as long as SoftMask does not
            // change between them.
            if (state.SoftMask != null)
            {
                PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.BeginSoftMask);
                item.RenderingMatrix = new PdfMatrix();
                item.DisplayItem = new object[] { state.SoftMask, bounds };
                item.SoftMask = state.SoftMask;
                // Recorded CTM comes from the state at begin time; the bounds array is stored by
                // reference beside the mask.
                item.CTM = new PdfMatrix(state.CTM);

                this.tail.Next = item;
                this.tail = item;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void EndSoftMask(PdfRenderingGraphicsState state)
        {
            // Same null test as BeginSoftMask. If SoftMask was set at begin and cleared before
            // this call, the begin node has no end node.
            if (state.SoftMask != null)
            {
                PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.EndSoftMask);
                item.RenderingMatrix = new PdfMatrix();
                item.DisplayItem = state.SoftMask;
                item.SoftMask = state.SoftMask;
                item.CTM = new PdfMatrix(state.CTM);

                this.tail.Next = item;
                this.tail = item;
            }
        }

        /// <summary>
        /// Unlike begin and end, this always records a node, even when SoftMask is null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void SetSoftMask(PdfRenderingGraphicsState state)
        {
            // A null SoftMask here is stored in both DisplayItem and SoftMask as null.
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.SetSoftMask);
            item.RenderingMatrix = new PdfMatrix();
            item.DisplayItem = state.SoftMask;
            item.SoftMask = state.SoftMask;
            item.CTM = new PdfMatrix(state.CTM);

            this.tail.Next = item;
            this.tail = item;
        }

        /// <summary>
        /// The node is built first but attached only when check becomes true, meaning the state has
        /// a soft mask or a blend mode other than Normal and Unknown. Normal with no mask records
        /// nothing; Multiply with no mask records a node carrying Multiply.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void BeginGroup(double[] bounds, PdfRenderingGraphicsState state)
        {
            bool check = false;
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.BeginGroup);
            item.RenderingMatrix = new PdfMatrix();
            item.CTM = new PdfMatrix(state.CTM);
            item.SoftMask = state.SoftMask;
            item.DisplayItem = bounds;

            if (state.SoftMask != null)
            {
                item.SoftMask = state.SoftMask;
                check = true;
            }

            if (state.BlendMode != PdfBlendMode.Normal)
            {
                if (state.BlendMode != PdfBlendMode.Unknown)
                {
                    item.BlendMode = state.BlendMode;
                    check = true;
                }
            }

            // When check stays false, the built node is dropped and the tail does not move.
            if (check)
            {
                this.tail.Next = item;
                this.tail = item;
            }
        }

        /// <summary>
        /// Uses the same test as BeginGroup on the state it is given, so begin and end nodes match
        /// only while SoftMask and BlendMode are unchanged between the two calls.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void EndGroup(PdfRenderingGraphicsState state)
        {
            bool check = false;
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.EndGroup);
            item.RenderingMatrix = new PdfMatrix();
            item.SoftMask = state.SoftMask;
            item.CTM = new PdfMatrix(state.CTM);

            if (state.SoftMask != null)
            {
                item.SoftMask = state.SoftMask;
                check = true;
            }

            if (state.BlendMode != PdfBlendMode.Normal)
            {
                if (state.BlendMode != PdfBlendMode.Unknown)
                {
                    item.BlendMode = state.BlendMode;
                    check = true;
                }
            }

            if (check)
            {
                this.tail.Next = item;
                this.tail = item;
            }
        }

        /// <summary>
        /// DisplayItem order is group, groupBounds, bounds. The state's fill alpha, blend mode and
        /// soft mask are saved on the node before the state is changed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void BeginTransparencyGroup(double[] bounds, double[] groupBounds, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, PdfTransparencyGroup group)
        {
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.BeginTransparencyGroup);
            item.DisplayItem = new object[] { group, groupBounds, bounds };
            item.RenderingMatrix = renderingMatrix;
            item.CTM = new PdfMatrix(state.CTM);
            item.Alpha = state.FillAlpha;
            item.BlendMode = state.BlendMode;
            item.SoftMask = state.SoftMask;

            this.tail.Next = item;
            this.tail = item;

            // The reset must come after the node is filled in; otherwise the node would record
            // 1.0, Normal and null instead of the group's own settings. Content drawn after this
            // call sees the reset values.
            state.FillAlpha = 1.0;
            state.StrokeAlpha = 1.0;
            state.BlendMode = PdfBlendMode.Normal;
            state.SoftMask = null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void EndTransparencyGroup(PdfRenderingGraphicsState state, PdfTransparencyGroup group)
        {
            // Reads alpha, blend mode and soft mask from the state as passed at the end call,
            // which differs from the begin node if the caller has not restored the state reset by
            // BeginTransparencyGroup.
            PdfRenderNode item = new PdfRenderNode(PdfRenderCommand.EndTransparencyGroup);
            item.DisplayItem = group;
            item.RenderingMatrix = new PdfMatrix();
            item.CTM = new PdfMatrix();
            item.Alpha = state.FillAlpha;
            item.BlendMode = state.BlendMode;
            item.SoftMask = state.SoftMask;

            this.tail.Next = item;
            this.tail = item;
        }


    }



    /// <summary>
    /// One mesh vertex: a position and a colour array with room for 32 components. Writing a 33rd
    /// component throws IndexOutOfRangeException.
    /// </summary>
    internal class ShadingVertex
    {
        internal double X;
        internal double Y;
        internal double[] Color;

        internal ShadingVertex()
        {
            this.Color = new double[32];
        }
    }



    /// <summary>
    /// Decoding settings for mesh shading data: bit widths for flags, coordinates and colour
    /// components, plus min and max ranges for x, y and up to 32 components.
    /// </summary>
    internal class MeshShadingParameters
    {
        internal int VerticesPerRow;
        internal int BitsPerFlag;
        internal int BitsPerCoordinate;
        internal int BitsPerComponent;
        internal double DecodeXMin;
        internal double DecodeXMax;
        internal double DecodeYMin;
        internal double DecodeYMax;
        /// <summary>
        /// Allocated at construction with 32 slots each, so index i of the Min and Max arrays
        /// together forms the range of component i.
        /// </summary>
        internal double[] DecodeComponentMin = new double[32];
        internal double[] DecodeComponentMax = new double[32];
    }

    /// <summary>
    /// This holds four 32-slot arrays and a 4 by 4 grid of ControlPoint, all allocated up front so
    /// no slot is ever null.
    /// </summary>
    internal class TensorPatch
    {
        /// <summary>
        /// First index is the row from the outer constructor loop and second index the column, so
        /// ControlPoints[a][b] is never null.
        /// </summary>
        internal ControlPoint[][] ControlPoints;

        /// <summary>
        /// One 32-slot colour array per patch corner, four in all, indexed 0 to 3.
        /// </summary>
        internal double[][] CornerColors;

        internal TensorPatch()
        {
            this.CornerColors = new double[4][];
            for (int i = 0; i < 4; i++)
                this.CornerColors[i] = new double[32];

            this.ControlPoints = new ControlPoint[4][];
            for (int a = 0; a < this.ControlPoints.Length; a++)
            {
                this.ControlPoints[a] = new ControlPoint[4];

                for (int b = 0; b < this.ControlPoints[a].Length; b++)
                {
                    this.ControlPoints[a][b] = new ControlPoint();
                }
            }
        }
    }
}
