/*
 * Draws a linked list of render nodes onto a pixel surface by passing each node's command to an
 * IGraphicRenderer. RenderSurface runs BeginRender, RenderCommands and EndRender in that order.
 * BeginRender clears and sizes the surface, creates a renderer if none is set and calls Init, and
 * EndRender calls Release. RenderTile does the same setup for one tile inline. RenderCommands
 * scales each node's matrix by DPI/72 and keeps scaled images in a dictionary that can be shared
 * between renderers and is locked on each use. CancelRendering sets a volatile flag that stops the
 * walk at the next node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering
{
    /// <summary>
    /// Represents one tile in PDF rendering emulation.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfTileRenderer
    {
        /// <summary>
        /// Id of the tile most recently drawn by RenderTile.
        /// </summary>
        private int                                         tileId;

        /// <summary>
        /// Holds two kinds of entries in one dictionary. A render node maps to its scaled image,
        /// and that scaled image maps to the matrix data from scaling. That data is a PdfMatrix, or
        /// for an image with a mask, an object array of two matrices and the scaled mask. The
        /// dictionary is shared between instances when it is passed to the third constructor.
        /// </summary>
        private Dictionary<object, object>                  imageCache;
        
        /// <summary>
        /// Initializes a new instance of the PdfTileRenderer class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfTileRenderer() : this (false)
        {
        }

        /// <summary>
        /// When false, the cache is emptied right after each image lookup, so every image node is
        /// scaled afresh on every draw. When true, entries stay for as long as the dictionary does.
        /// </summary>
        private bool                                        keepImageCache;

        /// <summary>
        /// Initializes a new instance of the PdfTileRenderer class.
        /// </summary>
        /// <param name="enableRenderingCache">Value indicating whether to enable rendering cache between tiles.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfTileRenderer(bool enableRenderingCache)
        {
            // Each instance built this way gets its own new dictionary, so keeping the cache only
            // helps across calls on this same instance.
            keepImageCache               = enableRenderingCache;
            imageCache         = new Dictionary<object, object>();
        }

        /// <summary>  
        /// Initializes a new instance of the PdfTileRenderer class.
        /// </summary>
        /// <param name="renderingCache">Rendering cache between tiles.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfTileRenderer(Dictionary<object, object> renderingCache)
        {
            // A cache passed in here is kept across draws, so renderers that share it reuse each
            // other's scaled images. The locks taken on it in RenderCommands are what let several
            // threads work on it at once.
            keepImageCache               = true;
            imageCache         = renderingCache;
        }

        /// <summary>
        /// Volatile, so a write from another thread through CancelRendering is seen by the render
        /// loop. Nothing in this class resets it, so once it is set, every later RenderCommands
        /// call on this instance stops before its first node.
        /// </summary>
        private volatile bool                               cancelRequested;

        /// <summary>
        /// Visible box stored as LLX, LLY, URX, URY, overwritten by each BeginRender or RenderTile
        /// call.
        /// </summary>
        private double[]                                    visibleArea;

        /// <summary>
        /// Null until set through the property or created on demand by BeginRender or RenderTile.
        /// </summary>
        private IGraphicRenderer                            graphicRenderer;
        /// <summary>
        /// Gets or sets graphic renderer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IGraphicRenderer GraphicRenderer
        {
            get
            {
                return         graphicRenderer;
            }
            set
            {
                graphicRenderer                     = value;
            }
        }
        /// <summary>
        /// Renders pdf page on given rendering surface.
        /// </summary>
        /// <param name="rs">Rendering surface.</param>
        /// <param name="pageImageBounds">Bounds of rendering surface in PDF coordinates.</param>
        /// <param name="pageBox">Page box to use for rendering.</param>
        /// <param name="visibleBox">Visible page box to use for rendering.</param>
        /// <param name="settings">Rendering setting which directly affect quality and speed of rendering.</param>      
        /// <param name="renderList">Rendering list.</param>      
        /// <param name="rotation">Number of clockwise rotations to perform when rendering a page. 0 - no rotation, 1 - rotate by 90 degree, 2 - rotate by 180 degree, 3 - rotate by 270 degree.</param>
        /// <param name="userUnit">Page user unit which Specifies the size of default user space units, in multiples of 1/72 inch.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenderSurface(PdfRenderingSurface rs, BoundingBox pageImageBounds, PdfStandardRectangle pageBox, PdfStandardRectangle visibleBox, PdfRendererSettings settings, PdfRenderList renderList, int rotation, double userUnit)
        {
            // The order matters: RenderCommands needs the renderer that BeginRender creates and
            // initialises, and EndRender releases it. If RenderCommands throws, EndRender is not
            // reached.
            BeginRender(rs, pageImageBounds, pageBox, visibleBox, settings, rotation, userUnit);
            // The same settings go to BeginRender and RenderCommands, so the DPI used by Init
            // matches the DPI/72 factor applied to each node's matrix.
            RenderCommands(renderList.RenderNode, settings);
            EndRender();
        }

        /// <summary>
        /// Renders pdf page on given tile rendering surface.
        /// </summary>
        /// <param name="tileID">Id of the tile.</param>
        /// <param name="tileSurface">Rendering surface which represents one tile.</param>
        /// <param name="pageImageBounds">Bounds of rendering surface in PDF coordinates.</param>
        /// <param name="pageBox">Page box to use for rendering.</param>
        /// <param name="visibleBox">Visible page box to use for rendering.</param>
        /// <param name="pageRotation">Number of clockwise rotations to perform when rendering a page. 0 - no rotation, 1 - rotate by 90 degree, 2 - rotate by 180 degree, 3 - rotate by 270 degree.</param>
        /// <param name="x">X position of the tile in cast user space.</param>
        /// <param name="y">Y position of the tile in cast user space.</param>
        /// <param name="width">Width of the tile in cast user space.</param>
        /// <param name="height">Height of the tile in cast user space.</param>
        /// <param name="scale">Scale at which to render tile.</param>      
        /// <param name="renderList">Rendering list.</param>      
        /// <param name="threadLocalStorage">Thread local storage to allow threads sync information about ongoing job.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenderTile(int tileID, int[] tileSurface, BoundingBox pageImageBounds, PdfStandardRectangle pageBox, int pageRotation, PdfStandardRectangle visibleBox, int x, int y, int width, int height, double scale, PdfRenderList renderList, Dictionary<Object, Object> threadLocalStorage)
        {            
            tileId                     = tileID;
            // Stored in the same LLX, LLY, URX, URY order that BeginRender uses.
            visibleArea             = new double[] { visibleBox.LLX, visibleBox.LLY,visibleBox.URX,visibleBox.URY };
            var tileBounds                          = new BoundingBox(x, y, x + width, y + height);

            PdfRenderingSurface rs      = null;
            // Without a renderer, falls back to an ARGB int surface over tileSurface and a default
            // renderer, which is dropped again after this tile.
            var defaultRenderer         = graphicRenderer == null;
            if (defaultRenderer)
            {
                // The ARGB surface wraps the caller's tileSurface array at x, y with the tile's
                // width and height, so the pixels end up in that array.
                rs                      = new PdfArgbIntRenderingSurface(tileSurface, x, y, width, height);       
                graphicRenderer         = new SurfaceGraphicRenderer(new Dictionary<object,object>());
            }
            else
            {
                rs                      = graphicRenderer.CreatePreferredSurface(tileSurface, x, y, width, height);
                // A caller-supplied renderer gets rotation 0 in its starting matrix, while the
                // default path keeps pageRotation. Either way, the node list's own RotationAngle
                // is what Init receives below.
                pageRotation            = 0;
            }

            // -1 has every bit set, so every int pixel of the tile starts with all channels at
            // their maximum before drawing.
            rs.Clear(-1);

            var initialMatrix           = graphicRenderer.GetRenderingMatrix(pageBox.LLX, pageBox.LLY, pageBox.URX, pageBox.URY, pageRotation);
            // Unlike BeginRender, this uses one scale for both axes, applies no user unit, and
            // always passes true for the final flag.
            graphicRenderer.Init(rs, initialMatrix, pageImageBounds, pageBox, renderList.RotationAngle, scale, scale, true);
            // Settings built from scale * 72 make RenderCommands' DPI/72 factor equal to scale.
            // For example, a scale of 1.5 gives 108 DPI and a factor of 1.5.
            RenderCommands(renderList.RenderNode, new PdfRendererSettings(scale * 72d, scale * 72d));
            graphicRenderer.Release();         
            // Only a renderer created by this call is dropped, so the next tile builds its own. A
            // caller-set renderer stays in place for reuse.
            if (defaultRenderer)
            {
                graphicRenderer         = null;
            }
        }

        /// <summary>
        /// Cancel ongoing rendering.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void CancelRendering()
        {
            // Only raises the flag. RenderCommands checks it before each node, so the node being
            // drawn finishes first.
            cancelRequested                = true;
        }

        internal void BeginRender(PdfRenderingSurface surface, BoundingBox pageImageBounds, PdfStandardRectangle pageBox, PdfStandardRectangle visibleBox, PdfRendererSettings settings, int rotation, double userUnit)
        {
            // The parameters shadow the fields. Here visibleBox is the visible box, stored in
            // the field as LLX, LLY, URX, URY.
            this.visibleArea        = new double[] { visibleBox.LLX, visibleBox.LLY, visibleBox.URX, visibleBox.URY };

            // The surface is cleared to the background colour before any node is drawn.
            surface.Clear(settings.BackgroundColor);
            // Alpha is flattened onto white only when no background colour was set.
            surface.FlattenOntoWhite      = !settings.BackgroundColorSpecified;

            // Moves the bounds to the origin while keeping their size, so (10, 20, 110, 220)
            // becomes (0, 0, 100, 200). X2 and Y2 must be computed before X1 and Y1 are zeroed, or
            // the width and height would be lost.
            pageImageBounds.X2          = pageImageBounds.X2 - pageImageBounds.X1;
            pageImageBounds.Y2          = pageImageBounds.Y2 - pageImageBounds.Y1;
            pageImageBounds.X1          = 0;
            pageImageBounds.Y1          = 0;
            surface.Bounds              = pageImageBounds;

            // A renderer set through the property is kept. Otherwise a default one with its own
            // empty dictionary is made, and it stays in the field after EndRender.
            if (this.graphicRenderer == null)
            {
                this.graphicRenderer    = new SurfaceGraphicRenderer(new Dictionary<object,object>());
            }
            // The same rotation builds the starting matrix and is passed on to Init.
            var initialMatrix           = this.graphicRenderer.GetRenderingMatrix(pageBox.LLX, pageBox.LLY, pageBox.URX, pageBox.URY, rotation);
            
            // The scale folds in userUnit. With userUnit 2 at 144 DPI, the factor is 2 * 144 / 72
            // = 4.
            this.graphicRenderer.Init(surface, initialMatrix, pageImageBounds, pageBox, rotation, userUnit * settings.DpiX / 72d, userUnit * settings.DpiY / 72d, settings.SnapRectanglesToGrid);
        }

        internal void EndRender()
        {
            // Requires a renderer already in graphicRenderer, as BeginRender leaves it, and pairs
            // with the Init call made there.
            graphicRenderer.Release();
        }

        internal void RenderCommands(PdfRenderNode node, PdfRendererSettings settings)
        {
            PdfMatrix calcMatrix;
            // mTemp and imageMatrix are reused across nodes, and each image case sets them before
            // use.
            PdfMatrix mTemp             = null;
            PdfMatrix imageMatrix       = null;
            // These factors convert PDF points, 72 per inch, to pixels, so 144 DPI gives 2 and 72
            // DPI gives 1.
            var scaleX                  = settings.DpiX / 72d;
            var scaleY                  = settings.DpiY / 72d;

            // Walks the singly linked list through Next until the list ends or a cancel is seen.
            while (node != null)
            {
                if (cancelRequested)
                {
                    break;
                }

                // A new matrix is built from the node's matrix and scaled: the x factor goes to
                // M11, M12 and TX, and the y factor to M21, M22 and TY. At 144 by 72 DPI, a TX of
                // 10 becomes 20 and a TY of 10 stays 10.
                calcMatrix              = new PdfMatrix(node.RenderingMatrix);
                calcMatrix.M11          *= scaleX;
                calcMatrix.M12          *= scaleX;
                calcMatrix.M21          *= scaleY;
                calcMatrix.M22          *= scaleY;
                calcMatrix.TX           *= scaleX;
                calcMatrix.TY           *= scaleY;

                // Any command without a case here is passed over without drawing.
                switch (node.Command)
                {
                    case PdfRenderCommand.SaveGraphicsState:
                        graphicRenderer.SaveGraphicsState(node, calcMatrix);
                        break;
                    case PdfRenderCommand.RestoreGraphicsState:
                        graphicRenderer.RestoreGraphicsState(node, calcMatrix);
                        break;
                    case PdfRenderCommand.SetBlendMode:
                        graphicRenderer.SetBlendMode(node);
                        break;
                    case PdfRenderCommand.StrokePath:
                        // Bit 1 of Flags marks a path that belongs to text. Such paths are skipped
                        // when RenderText is off, and other paths are skipped when RenderGraphics
                        // is off. The node must be advanced before continue, because continue
                        // skips the advance at the bottom of the loop.
                        if ((node.Flags & 1) == 1)
                        {
                            if (!settings.RenderText)
                            {                                
                                node = node.Next;
                                continue;
                            }
                        }
                        else if (!settings.RenderGraphics)
                        {
                            node                 = node.Next;
                            continue;
                        }
                        graphicRenderer.StrokePath(node, calcMatrix);
                        break;
                    case PdfRenderCommand.FillPath:
                        // Fills follow the same text or graphics rule as strokes above.
                        if ((node.Flags & 1) == 1)
                        {
                            if (!settings.RenderText)
                            {                              
                                node = node.Next;
                                continue;
                            }
                        }
                        else if (!settings.RenderGraphics)
                        {
                            node = node.Next;
                            continue;
                        }
                        graphicRenderer.FillPath(node, calcMatrix);
                        break;
                    // Clip, state, group and pattern commands have no switch check and run
                    // whatever the render settings are.
                    case PdfRenderCommand.ClipPath:
                        graphicRenderer.ClipPath(node, calcMatrix);
                        break;
                    case PdfRenderCommand.ClipStrokePath:
                        graphicRenderer.ClipStrokePath(node, calcMatrix);
                        break;
                    case PdfRenderCommand.EndClip:
                        graphicRenderer.ApplyClipPath();
                        break;
                    case PdfRenderCommand.FillShading:
                        // Shadings count as graphics and are governed only by RenderGraphics.
                        if (!settings.RenderGraphics)
                        {                           
                            node = node.Next;
                            continue;
                        }
                        graphicRenderer.FillShading(node, calcMatrix);
                        break;
                    case PdfRenderCommand.FillImage:
                        if (!settings.RenderImages)
                        {                            
                            node = node.Next;
                            continue;
                        }
                        object bitmap1                 = null;
                        // Locking on the node keeps two threads from scaling the same image at
                        // once. The shared cache is read, written and cleared under its own lock.
                        lock (node)
                        lock (this.imageCache)
                        {
                            // On a miss, the scaling step gets the scaled matrix and a copy,
                            // mTemp, that it can change. The image is stored under the node and
                            // mTemp under the image, so a later hit in this or another tile
                            // returns the same pair.
                            if (!this.imageCache.TryGetValue(node, out bitmap1))
                            {
                                mTemp                   = new PdfMatrix(calcMatrix);
                                bitmap1                = GraphicRenderer.ScaleImage(node, calcMatrix, mTemp);
                                // Monitor locks are re-entrant, so taking the cache lock again
                                // here while it is already held does not block.
                                lock (this.imageCache)
                                {
                                    this.imageCache[node] = bitmap1;
                                    this.imageCache[bitmap1] = mTemp;
                                }
                            }

                            // Read back from the cache on both a hit and a miss, so mTemp always
                            // belongs to the image being drawn.
                            mTemp                       = (PdfMatrix)this.imageCache[bitmap1];
                            // Clearing comes after both lookups, so this draw still has its image
                            // and matrix in local variables.
                            if (!keepImageCache)
                            {
                                this.imageCache.Clear();
                            }

                            GraphicRenderer.PrepareImage((GraphicImage)bitmap1);
                        }

                        // Drawing happens after the locks are released, so other threads can use
                        // the cache while this one draws.
                        graphicRenderer.RenderImage(node, (GraphicImage)bitmap1, calcMatrix, mTemp);
                        break;
                    // Unlike the other image cases, the clip mask has no RenderImages check, so it
                    // is scaled and applied even when images are switched off.
                    case PdfRenderCommand.ClipImageMask:
                        object bitmap2                 = null;
                        lock (node)
                        lock (this.imageCache)
                        {
                            if (!this.imageCache.TryGetValue(node, out bitmap2))
                            {
                                mTemp                   = new PdfMatrix(calcMatrix);
                                // Cached the same way as FillImage, but scaled as a clip mask, and
                                // no PrepareImage step follows.
                                bitmap2                = GraphicRenderer.ScaleClipImageMask(node, calcMatrix, mTemp);
                                lock (this.imageCache)
                                {
                                    this.imageCache[node] = bitmap2;
                                    this.imageCache[bitmap2] = mTemp;
                                }
                            }

                            mTemp                       = (PdfMatrix)this.imageCache[bitmap2];
                            if (!keepImageCache)
                            {
                                this.imageCache.Clear();
                            }
                        }
                        graphicRenderer.RenderClipImageMask(node, (GraphicImage)bitmap2, calcMatrix, mTemp);
                        break;
                    case PdfRenderCommand.FillImageWithMask:
                        if (!settings.RenderImages)
                        {
                            node = node.Next;
                            continue;
                        }
                        object bitmap3                 = null;
                        object bitmap3Mask            = null;
                        lock (node)
                        lock (this.imageCache)
                        {
                            if (!this.imageCache.TryGetValue(node, out bitmap3))
                            {
                                // DisplayItem is read as a two-item array with the image at index
                                // 0 and the mask at index 1. Each is scaled through a new node
                                // built from this one, with its command and item replaced. This
                                // sends the image and mask through the same scaling calls as
                                // FillImage and ClipImageMask.
                                var para                = node.DisplayItem as object[];
                                var bm                  = para[0] as GraphicImage;
                                var mask                = para[1] as GraphicImage;
                                mTemp                   = new PdfMatrix(calcMatrix);
                                var part                = new PdfRenderNode(node);
                                part.Command            = PdfRenderCommand.FillImage;
                                part.DisplayItem        = bm;
                                bitmap3                = GraphicRenderer.ScaleImage(part, calcMatrix, mTemp);
                                imageMatrix             = new PdfMatrix(calcMatrix);
                                var cmd                 = new PdfRenderNode(node);
                                cmd.Command             = PdfRenderCommand.ClipImageMask;
                                cmd.DisplayItem         = mask;
                                bitmap3Mask            = GraphicRenderer.ScaleClipImageMask(cmd, calcMatrix, imageMatrix);

                                lock (this.imageCache)
                                {
                                    this.imageCache[node] = bitmap3;
                                    // This case stores an object array under the image: the
                                    // image's matrix, the mask's matrix and the scaled mask, read
                                    // back below in that order.
                                    this.imageCache[bitmap3] = new object[] { mTemp, imageMatrix, bitmap3Mask };
                                }
                            }

                            var tempArray                   = (object[])this.imageCache[bitmap3];
                            mTemp                           = (PdfMatrix)tempArray[0];
                            imageMatrix                     = (PdfMatrix)tempArray[1];
                            bitmap3Mask                    = tempArray[2];

                            if (!keepImageCache)
                            {
                                this.imageCache.Clear();
                            }

                            // Only the image is prepared here, and the mask goes to
                            // RenderImageWithMask as it was scaled.
                            GraphicRenderer.PrepareImage((GraphicImage)bitmap3);
                        }

                        graphicRenderer.RenderImageWithMask(node, (GraphicImage)bitmap3, (GraphicImage)bitmap3Mask, calcMatrix, mTemp, imageMatrix);
                        break;
                    // Image masks are governed by RenderImages and cached like FillImage, but
                    // scaled with ScaleImageMask.
                    case PdfRenderCommand.FillImageMask:
                        if (!settings.RenderImages)
                        {
                            node = node.Next;
                            continue;
                        }
                        object bitmap4                 = null;
                        lock (node)
                        lock (this.imageCache)
                        {
                            if (!this.imageCache.TryGetValue(node, out bitmap4))
                            {
                                mTemp                   = new PdfMatrix(calcMatrix);
                                bitmap4                = GraphicRenderer.ScaleImageMask(node, calcMatrix, mTemp);
                                lock (this.imageCache)
                                {
                                    this.imageCache[node] = bitmap4;
                                    this.imageCache[bitmap4] = mTemp;
                                }
                            }

                            mTemp                       = (PdfMatrix)this.imageCache[bitmap4];
                            if (!keepImageCache)
                            {
                                this.imageCache.Clear();
                            }
                        }

                        graphicRenderer.RenderImageMask(node, (GraphicImage)bitmap4, calcMatrix, mTemp);
                        break;
                    case PdfRenderCommand.BeginPatternTile:
                        // Pattern tile ends and pattern fills get the cache dictionary itself as
                        // an argument.
                        graphicRenderer.BeginPatternTile(node, calcMatrix);
                        break;
                    case PdfRenderCommand.EndPatternTile:
                        graphicRenderer.EndPatternTile(node, this.imageCache);
                        break;
                    case PdfRenderCommand.RenderPattern:
                        graphicRenderer.RenderPattern(node, calcMatrix, this.imageCache);
                        break;
                    case PdfRenderCommand.BeginSoftMask:                    
                        // Soft masks, transparency groups, groups and Type 3 glyph starts receive
                        // the bare DPI factors rather than the scaled matrix.
                        graphicRenderer.BeginSoftMask(node, scaleX, scaleY);
                        break;
                    case PdfRenderCommand.EndSoftMask:
						graphicRenderer.EndSoftMask(node);
                        break;
                    case PdfRenderCommand.SetSoftMask:
                        graphicRenderer.SetSoftMask(node);
                        break;
                    case PdfRenderCommand.BeginTransparencyGroup:                    
                        graphicRenderer.BeginTransparencyGroup(node, scaleX, scaleY);
                        break;
                    case PdfRenderCommand.EndTransparencyGroup:
                        graphicRenderer.EndTransparencyGroup(node);
                        break;
                    case PdfRenderCommand.BeginGroup:
                        graphicRenderer.BeginGroup(node, scaleX, scaleY);
                        break;
                    case PdfRenderCommand.EndGroup:                    
                        // EndGroup gets only the node's soft mask and blend mode.
                        graphicRenderer.EndGroup(node.SoftMask, node.BlendMode);
                        break;
                    case PdfRenderCommand.BeginType3Glyph:
                        graphicRenderer.BeginType3Glyph(node, scaleX, scaleY);
                        break;
                    case PdfRenderCommand.EndType3Glyph:                  
                        graphicRenderer.EndType3Glyph(node);
                        break;
                    case PdfRenderCommand.RenderType3Text:
                        graphicRenderer.RenderType3Text(node, calcMatrix);
                        break;
                }
                // Reached by every case that breaks. Cases that skip content have already advanced
                // the node and used continue.
                node             = node.Next;
            }
        }
    }
}
