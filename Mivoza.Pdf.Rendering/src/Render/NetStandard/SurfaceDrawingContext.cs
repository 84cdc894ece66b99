/*
 * Paints fills, strokes, clips, images and pattern tiles onto one PdfRenderingSurface. Each paint
 * flattens its outline into a FlattenedPath and rasterizes it into cells through a
 * ScanlineRasterizer bounded by the current clip box. It then sweeps the cells into a painter that
 * uses the blender for the current blend mode and, when the clip carries a paint mask, a soft
 * mask. Clip state and blend mode live on a stack whose top is the current state; PushState builds
 * a new top from it and PopState unwinds it. The rasterizer, scanline options and soft mask are
 * shared fields, so each paint rewinds or resets them before use.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class SurfaceDrawingContext
	{
		private object tag;
		private PdfMatrix currentMatrix;
		private PdfMatrix baseMatrix;
		/// <summary>
		/// Matrix for pattern tiling, combined with each pattern's own matrix in FillWithPattern;
		/// it is kept apart from the current matrix.
		/// </summary>
		private PdfMatrix patternMatrix;
		private Stack<DrawingState> stateStack;
		/// <summary>
		/// Blenders indexed by the integer value of PdfBlendMode; entries 12 to 15 paint with
		/// normal blending.
		/// </summary>
		private Blender[] blenders;
		/// <summary>
		/// Scanline options shared by every paint: SoftMask is set before each sweep, and
		/// NoAntialiasing is put back to false after the paints that set it.
		/// </summary>
		private Scanline paintOptions;
		private CoverageMask softMask;
		/// <summary>
		/// Cell store reused by every rasterization; each paint calls Rewind before adding a new
		/// outline.
		/// </summary>
		private RasterCellPool rasterizer;
		private PdfRenderingSurface surface;

		#region Constructors
		internal SurfaceDrawingContext(PdfRenderingSurface renderingSurface)
		{
			surface = renderingSurface;

			currentMatrix = new PdfMatrix();
			baseMatrix = new PdfMatrix();
			patternMatrix = new PdfMatrix();
			paintOptions = new Scanline();
			rasterizer = new RasterCellPool();
			softMask = new CoverageMask();
			stateStack = new Stack<DrawingState>();

			// The base state clips to the whole surface and stays at the bottom, since PopState
			// always leaves at least one state.
			ClipState clipState = new ClipState();
            clipState.SurfaceBox = new BoundingBox(renderingSurface.Bounds);
            clipState.ClipBox = new BoundingBox(renderingSurface.Bounds);

            DrawingState info = new DrawingState();
            info.clipState = clipState;
            
            stateStack.Push(info);

			blenders = new Blender[16];

            blenders[0] = new NormalBlender();
            blenders[1] = new MultiplyBlender();
            blenders[2] = new ScreenBlender();
            blenders[3] = new OverlayBlender();
            blenders[4] = new DarkenBlender();
            blenders[5] = new LightenBlender();
            blenders[6] = new ColorDodgeBlender();
            blenders[7] = new ColorBurnBlender();
            blenders[8] = new HardLightBlender();
            blenders[9] = new SoftLightBlender();
            blenders[10] = new DifferenceBlender();
            blenders[11] = new ExclusionBlender();
            blenders[12] = new NormalBlender();
            blenders[13] = new NormalBlender();
            blenders[14] = new NormalBlender();
            blenders[15] = new NormalBlender();
        }
		#endregion

		#region Internal properties

		internal object Tag
		{
			get { return tag; }
			set { tag = value; }
		}


		internal PdfMatrix BaseMatrix
		{
			get { return baseMatrix; }
		}


		internal PdfRenderingSurface Surface
		{
			get { return surface; }
		}

		#endregion

		#region Internal methods

		internal IMaskRenderingSurface GetPaintMask()
		{
			return stateStack.Peek().clipState.PaintMask;
		}


		/// <summary>
		/// Starts from a copy of the base matrix and multiplies in the given matrix; a later
		/// SetBaseMatrix does not change the result until this is called again.
		/// </summary>
		internal void SetCurrentMatrix(PdfMatrix matrix)
		{
			currentMatrix = new PdfMatrix(baseMatrix);
			currentMatrix.Multiply(matrix);
		}


		internal void SetBaseMatrix(PdfMatrix matrix)
		{
			baseMatrix = new PdfMatrix(matrix);
		}


		internal void SetPatternMatrix(PdfMatrix matrix)
		{
            patternMatrix = new PdfMatrix(matrix);
		}


		internal void GetClipBox(ref int x, ref int y, ref int width, ref int height)
		{
			DrawingState info = stateStack.Peek();

            x = info.clipState.ClipBox.X1;
            y = info.clipState.ClipBox.Y1;
            width = info.clipState.ClipBox.Width;
            height = info.clipState.ClipBox.Height;
		}

		internal void Clear(byte component1, byte component2, byte component3, byte component4)
		{
			surface.Clear(component1, component2, component3, component4);
		}


		/// <summary>
		/// The new top is built from the current top, so later changes such as SetBlendMode or a
		/// new clip go on that copy until it is popped.
		/// </summary>
		internal void PushState(string name)
		{
            DrawingState info = new DrawingState(stateStack.Peek());

            info.name = name;

            stateStack.Push(info);
		}


		internal void SetBlendMode(PdfBlendMode blendMode)
		{
			stateStack.Peek().blendMode = blendMode;
		}


		internal PdfBlendMode GetBlendMode()
		{
			return stateStack.Peek().blendMode;
		}


		/// <summary>
		/// With a name, pops states until one with that name has been popped or only the base state
		/// is left; with null, pops one. Example: with base, a, b, c stacked, PopState("b") removes
		/// c and b.
		/// </summary>
		internal void PopState(string name)
		{
			if (stateStack.Count > 1)
			{
				if (name != null)
				{
					DrawingState info;

					do
					{
						info = stateStack.Pop();
					}
					while (info.name != name && stateStack.Count > 1);
				}

				else
				{
					stateStack.Pop();
				}
			}
		}


		/// <summary>
		/// The outline is flattened without a transform and the current matrix goes to AddStroke
		/// instead, with the matrix expansion, at least 1, given to FlattenedPath.
		/// </summary>
		internal void StrokePath(GraphicPath path, StrokeContext stroke, bool antialias, byte[] color)
    	{
			rasterizer.Rewind();

            double expansion = this.currentMatrix.Expansion;

        	if (expansion < 1.0)
        	{
				expansion = 1;
        	}

        	FlattenedPath outline = new FlattenedPath(expansion);
            
            outline.AddPath(path.Start, new PdfMatrix(), false);

			DrawingState info = stateStack.Peek();

			ScanlineRasterizer scanner = new ScanlineRasterizer(this.rasterizer);

            scanner.SetClipBox(info.clipState.ClipBox.X1, info.clipState.ClipBox.Y1, info.clipState.ClipBox.X2, info.clipState.ClipBox.Y2);

            scanner.AddStroke(outline, stroke, this.currentMatrix, 1, false, antialias);

            // Packs color[3] into the top byte, then color[0], color[1] and color[2]. Example:
            // {255, 0, 0, 128} gives the bit pattern 0x80FF0000.
            int argb = (color[3] << 24) + (color[0] << 16) + (color[1] << 8) + color[2];

			ScanlinePainter renderer = surface.GetPainter(argb);

        	renderer.Blender = blenders[(int)info.blendMode];

			// With a paint mask, the shared soft mask is pointed at it using the clip box origin
			// and size; otherwise SoftMask is cleared so a mask from an earlier paint is not
			// reused.
			if (info.clipState.PaintMask != null)
			{
                softMask.SetMask(info.clipState.PaintMask, info.clipState.ClipBox.X1, info.clipState.ClipBox.Y1, info.clipState.ClipBox.Width, info.clipState.ClipBox.Height);

                paintOptions.SoftMask = softMask;
			}

			else
			{
				paintOptions.SoftMask = null;
			}

			ScanlineSweeper painter = new ScanlineSweeper();

			painter.PaintSolid(scanner, paintOptions, renderer, false);
    	}


		/// <summary>
		/// Unlike StrokePath, the path is transformed by the current matrix while it is flattened.
		/// </summary>
		internal void FillPath(GraphicPath path, PdfFillMode fillMode, bool antialias, byte[] color)
    	{
			rasterizer.Rewind();

        	FlattenedPath outline = new FlattenedPath(1);

			outline.AddPath(path.Start, currentMatrix, true);

			DrawingState info = stateStack.Peek();

            ScanlineRasterizer scanner = new ScanlineRasterizer(this.rasterizer);

			scanner.SetClipBox(info.clipState.ClipBox.X1, info.clipState.ClipBox.Y1, info.clipState.ClipBox.X2, info.clipState.ClipBox.Y2);

			scanner.AddPath(outline, 0);

			scanner.SetFillMode(fillMode);

			int argb = (color[3] << 24) + (color[0] << 16) + (color[1] << 8) + color[2];

			ScanlinePainter renderer = surface.GetPainter(argb);

			// The shared option is set for this sweep only and reset to false at the end, so later
			// paints start from the default.
			paintOptions.NoAntialiasing = antialias;
	
			renderer.Blender = blenders[(int)info.blendMode];

			if (info.clipState.PaintMask != null)
			{
				softMask.SetMask(info.clipState.PaintMask, info.clipState.ClipBox.X1, info.clipState.ClipBox.Y1, info.clipState.ClipBox.Width, info.clipState.ClipBox.Height);

				paintOptions.SoftMask = softMask;
			}

			else
			{
				paintOptions.SoftMask = null;
			}

			ScanlineSweeper painter = new ScanlineSweeper();

			painter.PaintSolid(scanner, paintOptions, renderer, false);

			paintOptions.NoAntialiasing = false;
    	}


		/// <summary>
		/// Renders the path as coverage into a new mask surface and replaces the top state's clip
		/// with it. A stroke uses the untransformed outline, as in StrokePath; a fill uses the
		/// transformed path and the fill mode.
		/// </summary>
		internal void ClipPath(GraphicPath path, StrokeContext stroke, PdfFillMode fillMode, bool allowUnbounded)
    	{
			rasterizer.Rewind();

        	FlattenedPath outline = new FlattenedPath(1);

            if (stroke != null)
            {
                outline.AddPath(path.Start, new PdfMatrix(), false);
            }
            else
            {
				outline.AddPath(path.Start, currentMatrix, true);
            }

        	DrawingState info = stateStack.Peek();

            ScanlineRasterizer scanner = new ScanlineRasterizer(this.rasterizer);

            // When the clip adds to the previous one and unbounded clips are allowed, a very large
            // box is used, so coverage outside the current clip box is kept; the result box is
            // then neither clamped nor masked by the paint mask.
            if (info.clipState.AddsToPrevious && allowUnbounded)
            {
				scanner.SetClipBox(-999999, -999999, 999999, 999999);
            }
            else
            {
				scanner.SetClipBox(info.clipState.ClipBox.X1, info.clipState.ClipBox.Y1, info.clipState.ClipBox.X2, info.clipState.ClipBox.Y2);
            }

            if (stroke != null)
            {
				// Stroke scale is |M11|, or |M12| when M11 is near zero, as under a 90-degree
				// rotation.
				double scale = Math.Abs(currentMatrix.M11);

				if (scale < 0.0001)
				{
					scale = Math.Abs(currentMatrix.M12);
				}

				scanner.AddStroke(outline, stroke, currentMatrix, scale, false, false);
            }
            else
            {
				scanner.AddPath(outline, 0);

            	scanner.SetFillMode(fillMode);
            }

			IMaskRenderingSurface clipMask = null;

            // Bounds of the rasterized cells, made exclusive by adding 1 to MaxX and MaxY; with no
            // cells it is an empty box.
            BoundingBox box = scanner.Cells.HasCells
				? new BoundingBox(scanner.Cells.MinX, scanner.Cells.MinY, scanner.Cells.MaxX + 1, scanner.Cells.MaxY + 1)
				: new BoundingBox();

        	// Only the right and bottom edges are clamped to the clip box here.
        	if (!(info.clipState.AddsToPrevious && allowUnbounded))
        	{
				if (box.X2 > info.clipState.ClipBox.X2)
				{
					box.X2 = info.clipState.ClipBox.X2;
				}

				if (box.Y2 > info.clipState.ClipBox.Y2)
				{
					box.Y2 = info.clipState.ClipBox.Y2;
				}
        	}

			// An empty box leaves clipMask null, and SetClip still receives the empty box.
			if (box.X2 > box.X1 && box.Y2 > box.Y1)
        	{
				clipMask = surface.CreateMaskSurface(box.X1, box.Y1, box.Width, box.Height);

				ScanlinePainter renderer = clipMask.GetMaskRenderer() as ScanlinePainter;

				if (info.clipState.PaintMask != null && !(info.clipState.AddsToPrevious && allowUnbounded))
				{
					softMask.SetMask(info.clipState.PaintMask, info.clipState.ClipBox.X1, info.clipState.ClipBox.Y1, info.clipState.ClipBox.Width, info.clipState.ClipBox.Height);

					paintOptions.SoftMask = softMask;
				}

				else
				{
					paintOptions.SoftMask = null;
				}

				ScanlineSweeper painter = new ScanlineSweeper();

				painter.PaintSolid(scanner, paintOptions, renderer, false);
        	}

			info.clipState.SetClip(clipMask, box, allowUnbounded);
    	}


		/// <summary>
		/// Intersects the rectangle, given as origin and size, with the clip box. An existing clip
		/// mask is cut to that area; with none the clip stays a plain box. Example: (10, 20, 30,
		/// 40) becomes 10,20 to 40,60 before intersecting.
		/// </summary>
		internal void ClipRectangle(int x, int y, int width, int height)
    	{
        	DrawingState info = stateStack.Peek();
	
			BoundingBox area = new BoundingBox(x, y, width + x, height + y);

			area = BoundingBox.Intersect(area, info.clipState.ClipBox);

			IMaskRenderingSurface mask = null;

        	if (info.clipState.ClipMask != null)
        	{
				mask = info.clipState.ClipMask.Extract(area);
			}

        	info.clipState.SetClip(mask, area, false);
    	}


		internal void SetSoftMask(IMaskRenderingSurface mask)
		{
			stateStack.Peek().clipState.SetSoftMask(mask);
		}


		/// <summary>
		/// Each sampler gets a SpanMapper from the inverse of the current matrix combined with a
		/// 1/width, 1/height scale, so device positions map back to image pixels. The outline is
		/// the unit square through the current matrix, painted with colour 0 since the sampler
		/// supplies the pixels.
		/// </summary>
		internal void DrawImage(ImageSampler imageBrush, ImageSampler maskBrush, bool antialias)
		{
			PdfMatrix imageMatrix = new PdfMatrix(this.currentMatrix);

			imageMatrix.Multiply(PdfMatrix.ScaledMatrix(1d / imageBrush.Image.Width, 1d / imageBrush.Image.Height));

			imageMatrix.Invert();

			imageBrush.Mapper = new SpanMapper(imageMatrix);

			// The mask sampler gets its own mapper built from the mask's size, which may differ
			// from the image's; PrepareSampling is called only for it.
			if (maskBrush != null)
			{
				PdfMatrix maskMatrix = new PdfMatrix(this.currentMatrix);

				maskMatrix.Multiply(PdfMatrix.ScaledMatrix(1d / maskBrush.Image.Width, 1d / maskBrush.Image.Height));

				maskMatrix.Invert();

				maskBrush.Mapper = new SpanMapper(maskMatrix);

				maskBrush.PrepareSampling();
			}

			rasterizer.Rewind();

			GraphicPath unitSquare = new GraphicPath();

			unitSquare.MoveTo(0, 0);
			unitSquare.LineTo(1, 0);
			unitSquare.LineTo(1, 1);
			unitSquare.LineTo(0, 1);
			unitSquare.ClosePath();

			FlattenedPath outline = new FlattenedPath(1);

			outline.AddPath(unitSquare.Start, this.currentMatrix, false);

			DrawingState info = stateStack.Peek();

			ScanlineRasterizer scanner = new ScanlineRasterizer(this.rasterizer);

			scanner.SetClipBox(info.clipState.ClipBox.X1, info.clipState.ClipBox.Y1, info.clipState.ClipBox.X2, info.clipState.ClipBox.Y2);

			scanner.AddPath(outline, 0);

			ScanlinePainter renderer = surface.GetPainter(0);

			renderer.Blender = blenders[(int)info.blendMode];

			if (info.clipState.PaintMask != null)
			{
				softMask.SetMask(info.clipState.PaintMask, info.clipState.ClipBox.X1, info.clipState.ClipBox.Y1, info.clipState.ClipBox.Width, info.clipState.ClipBox.Height);

				paintOptions.SoftMask = softMask;
			}

			else
			{
				paintOptions.SoftMask = null;
			}

			ScanlineSweeper painter = new ScanlineSweeper();

			paintOptions.NoAntialiasing = antialias;

			painter.PaintImage(scanner, paintOptions, renderer, imageBrush);

			paintOptions.NoAntialiasing = false;
		}


		/// <summary>
		/// Rounded lengths of the transformed unit edges: width from (0,0) to (1,0), height from
		/// (1,0) to (1,1). Example: a matrix scaling by 200 and 100 gives 200 by 100.
		/// </summary>
		private void GetDeviceImageSize(out int width, out int height)
    	{
            PdfPoint origin = this.currentMatrix.TransformPoint(0, 0);
            PdfPoint right = this.currentMatrix.TransformPoint(1, 0);
            PdfPoint corner = this.currentMatrix.TransformPoint(1, 1);

            width = (int)(Math.Sqrt((right.X - origin.X) * (right.X - origin.X) + (right.Y - origin.Y) * (right.Y - origin.Y)) + 0.5);

        	height = (int)(Math.Sqrt((corner.X - right.X) * (corner.X - right.X) + (corner.Y - right.Y) * (corner.Y - right.Y)) + 0.5);
        }

		internal void DrawRgbImage(PdfVisualImage image, double alpha, bool antialias)
    	{
			int width;
			int height;

			GetDeviceImageSize(out width, out height);

			ImageSampler brush;

			// Filtered sampling when the image is drawn no larger than its pixel size or asks for
			// interpolation, nearest when enlarged without it; && binds before ||. The alpha byte
			// is rounded: 0.5 gives 128.
			if (width <= image.Width && height <= image.Height || image.Interpolate)
        	{
				brush = new BilinearRgbSampler(image, null, (byte)((alpha * 255) + 0.5));
        	}

			else
        	{
				brush = new RgbNearestSampler(image, null, (byte)((alpha * 255) + 0.5));
        	}

            DrawImage(brush, null, antialias);
		}


		internal void DrawRgbaImage(PdfVisualImage image, double alpha, bool antialias)
    	{
			int width;
			int height;

			GetDeviceImageSize(out width, out height);

			ImageSampler brush;
			ImageSampler maskBrush = null;

			// Only masks with 1 or 8 bits per component get a sampler; other depths leave
			// maskBrush null. The colour sampler is bilinear at any size and also receives the
			// mask sampler.
			if (image.Mask != null)
			{
				switch (image.Mask.BitsPerComponent)
				{
					case 1:

						byte[] lookupTable = new byte[] { 0, 0, 0, 255, 255, 255, 255, 255 };

						if ((width <= image.Mask.Width && height <= image.Mask.Height) || image.Mask.Interpolate)
						{
							FilterWeightTable filter = new FilterWeightTable();

							filter.Build(new TentFilter(), true);

							maskBrush = new PackedIndexFilteredSampler(image.Mask, null, filter, lookupTable, (byte)((alpha * 255) + 0.5));
						}

						else
						{
							maskBrush = new PackedIndexNearestSampler(image.Mask, null, lookupTable, (byte)((alpha * 255) + 0.5));
						}

						break;

					case 8:

						if ((width <= image.Mask.Width && height <= image.Mask.Height) || image.Mask.Interpolate)
						{
							FilterWeightTable filter = new FilterWeightTable();

							filter.Build(new TentFilter(), true);

							maskBrush = new Indexed8FilteredSampler(image.Mask, null, filter, (byte)((alpha * 255) + 0.5));
						}

						else
						{
							maskBrush = new Indexed8NearestSampler(image.Mask, null, (byte)((alpha * 255) + 0.5));
						}

						break;
				}
			}

			brush = new BilinearRgbaSampler(image, null, (byte)((alpha * 255) + 0.5), maskBrush);

            DrawImage(brush, maskBrush, antialias);
		}


		internal void DrawIndexed8Image(PdfVisualImage image, double alpha, bool antialias)
    	{
			int width;
			int height;

			GetDeviceImageSize(out width, out height);

			ImageSampler brush;

			if (width <= image.Width && height <= image.Height || image.Interpolate)
			{
				FilterWeightTable filter = new FilterWeightTable();

				filter.Build(new TentFilter(), true);

				brush = new Indexed8FilteredSampler(image, null, filter, (byte)((alpha * 255) + 0.5));
        	}

			else
			{
				brush = new Indexed8NearestSampler(image, null, (byte)((alpha * 255) + 0.5));
			}

            DrawImage(brush, null, antialias);
		}


		internal void DrawPackedIndexImage(PdfVisualImage image, byte[] lookupTable, double alpha, bool antialias)
    	{
			int width;
			int height;

			GetDeviceImageSize(out width, out height);

			ImageSampler brush;

        	if (width <= image.Width && height <= image.Height || image.Interpolate)
			{
				FilterWeightTable filter = new FilterWeightTable();

				filter.Build(new TentFilter(), true);

				brush = new PackedIndexFilteredSampler(image, null, filter, lookupTable, (byte)((alpha * 255) + 0.5));
        	}
        
        	else
			{
				brush = new PackedIndexNearestSampler(image, null, lookupTable, (byte)((alpha * 255) + 0.5));
			}

            DrawImage(brush, null, antialias);
		}


		/// <summary>
		/// Same size rule as the other image paths; the filtered branch uses a
		/// BlackWhiteFilteredSampler, the nearest branch the packed-index sampler with the caller's
		/// table.
		/// </summary>
		internal void DrawBlackWhiteImage(PdfVisualImage image, byte[] lookupTable, double alpha, bool antialias)
		{
			int width;
			int height;

			GetDeviceImageSize(out width, out height);

			ImageSampler brush;

			if (width <= image.Width && height <= image.Height || image.Interpolate)
			{
				FilterWeightTable filter = new FilterWeightTable();

				filter.Build(new TentFilter(), true);

                brush = new BlackWhiteFilteredSampler(image, null, filter, lookupTable, (byte)((alpha * 255) + 0.5));
			}
			
			else
			{
				brush = new PackedIndexNearestSampler(image, null, lookupTable, (byte)((alpha * 255) + 0.5));
			}

            DrawImage(brush, null, antialias);
		}


		/// <summary>
		/// Copies the whole source, from its bounds origin, to the destination with no mask and
		/// mode 0.
		/// </summary>
		internal void CopySurface(PdfRenderingSurface source, int destinationX, int destinationY)
		{
			CopySurface(source, source.Bounds.X1, source.Bounds.Y1, source.PixelWidth, source.PixelHeight, destinationX, destinationY, null, 0);
		}


		/// <summary>
		/// Uses this surface's painter with the blender of the current blend mode; the state's clip
		/// box and paint mask are not applied here, only the mask passed in.
		/// </summary>
		internal void CopySurface(PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destinationX, int destinationY, IMaskRenderingSurface mask, int mode)
		{
			ScanlinePainter renderer = surface.GetPainter(0);

			DrawingState info = stateStack.Peek();

			renderer.Blender = blenders[(int)info.blendMode];

			renderer.CopyRegion(source, sourceX, sourceY, width, height, destinationX, destinationY, mask, mode);
		}


		/// <summary>
		/// Tiles the pattern over the whole clip box into a scratch surface of that size, then
		/// copies that surface once onto this one. Nothing is drawn when the clip box has zero
		/// width or height.
		/// </summary>
		internal void FillWithPattern(GraphicPattern pattern, double alpha)
		{
			DrawingState info = stateStack.Peek();

			if (info.clipState.ClipBox.Width == 0 || info.clipState.ClipBox.Height == 0)
			{
				return;
			}

			BoundingBox clipBox = info.clipState.ClipBox;

			PdfRenderingSurface tile = pattern.Tile;

			PdfMatrix matrix = new PdfMatrix(patternMatrix);

			matrix.Multiply(pattern.Matrix);

			// Aligned when the tile box starts at 0,0 and equals the steps, so tiles abut, and the
			// matrix passes IsScaled or Is90Rotated; tiles are then placed at multiples of the
			// device tile size.
			bool pixelAligned = pattern.Bbox[0] == 0 && pattern.Bbox[1] == 0 &&
				pattern.Bbox[2] == pattern.XStep && pattern.Bbox[3] == pattern.YStep &&
				(matrix.IsScaled() || matrix.Is90Rotated());

			double[] tileRect = matrix.TransformRectangle(pattern.Bbox[0], pattern.Bbox[1], pattern.Bbox[2], pattern.Bbox[3]);

			double tileWidth = tileRect[2] - tileRect[0];
			double tileHeight = tileRect[3] - tileRect[1];

			// Device tile size truncated to an integer and raised to at least 1, so the divisions
			// below never divide by zero.
			int tileStepX = (int)tileWidth;
			int tileStepY = (int)tileHeight;

			if (tileStepX == 0)
			{
				tileStepX = 1;
			}

			if (tileStepY == 0)
			{
				tileStepY = 1;
			}

			PdfMatrix inverse = new PdfMatrix(matrix);

			inverse.Invert();

			// The clip box mapped back into pattern space gives the tile range; subtracting the
			// far tile edge keeps tiles that only partly reach in. Example: area left 25, box 0 to
			// 10, XStep 10 give firstColumn floor(15 / 10) = 1.
			double[] area = inverse.TransformRectangle(clipBox.X1, clipBox.Y1, clipBox.X2, clipBox.Y2);

			int firstColumn = (int)Math.Floor((area[0] - pattern.Bbox[2]) / pattern.XStep);
			int lastColumn = (int)Math.Ceiling((area[2] - pattern.Bbox[0]) / pattern.XStep);
			int firstRow = (int)Math.Floor((area[1] - pattern.Bbox[3]) / pattern.YStep);
			int lastRow = (int)Math.Ceiling((area[3] - pattern.Bbox[1]) / pattern.YStep);

			// Widens the range with device-space counts from the rounded origin. Integer division
			// truncates toward zero, so an edge before the origin is stepped down by one. Example:
			// X1 = -5, origin 0, step 10 gives 0, then -1.
			if (pixelAligned)
			{
				int originX = (int)(matrix.TX + 0.5);
				int originY = (int)(matrix.TY + 0.5);

				int index = (clipBox.X1 - originX) / tileStepX;

				if (clipBox.X1 < originX)
				{
					index--;
				}

				if (index < firstColumn)
				{
					firstColumn = index;
				}

				index = (clipBox.X2 - originX) / tileStepX;

				if (clipBox.X2 <= originX)
				{
					index--;
				}

				if (index > lastColumn)
				{
					lastColumn = index;
				}

				index = (clipBox.Y1 - originY) / tileStepY;

				if (clipBox.Y1 < originY)
				{
					index--;
				}

				if (index < firstRow)
				{
					firstRow = index;
				}

				index = (clipBox.Y2 - originY) / tileStepY;

				if (clipBox.Y2 <= originY)
				{
					index--;
				}

				if (index > lastRow)
				{
					lastRow = index;
				}
			}

			// Offset from the transformed origin to the transformed tile box corner, added to each
			// tile origin in the general branch.
			double offsetX = tileRect[0] - matrix.TX;
			double offsetY = tileRect[1] - matrix.TY;

			// Scratch surface the size of the clip box; tile positions below are relative to the
			// clip box's top-left corner.
			PdfRenderingSurface tiledSurface = surface.CreateCompatibleSurface(0, 0, clipBox.Width, clipBox.Height);

			SurfaceDrawingContext tiledContext = new SurfaceDrawingContext(tiledSurface);

			// A nonzero ArgbFill recolours the tile's opaque pixels before any copy.
			if (pattern.ArgbFill != 0)
			{
				tile.SetColorForOpaquePixels(pattern.ArgbFill);
			}

			// When the first tile starts right of the clip's left edge, one more column is taken
			// so the edge is covered; rows are handled the same way.
			int destinationX = (int)(matrix.TX + firstColumn * tileWidth - clipBox.X1 + 0.5);

			if (destinationX > 0)
			{
				firstColumn--;
			}

			int destinationY = (int)(matrix.TY + firstRow * tileHeight - clipBox.Y1 + 0.5);

			if (destinationY > 0)
			{
				firstRow--;
			}

			IMaskRenderingSurface mask = info.clipState.PaintMask;

			int sourceX;
			int sourceY;
			int targetX;
			int targetY;
			int copyWidth;
			int copyHeight;

			if (pixelAligned)
			{
				for (int column = firstColumn; column <= lastColumn; column++)
				{
					destinationX = (int)(matrix.TX + column * tileWidth - clipBox.X1 + 0.5);

					// Tiles ending before or starting past the scratch surface are skipped; a tile
					// starting left of it is cropped by reading from -destinationX, and each copy
					// is cut at the right edge.
					if (destinationX + pattern.Tile.Bounds.Width >= 0 && destinationX < clipBox.Width)
					{
						if (destinationX < 0)
						{
							sourceX = -destinationX;
							targetX = 0;
							copyWidth = pattern.Tile.Bounds.Width + destinationX;
						}
						else
						{
							sourceX = 0;
							targetX = destinationX;
							copyWidth = pattern.Tile.Bounds.Width;
						}

						if (targetX + copyWidth > clipBox.Width)
						{
							copyWidth = clipBox.Width - targetX;
						}

						// Rows are cropped the same way at the top and bottom of the scratch
						// surface.
						for (int row = firstRow; row <= lastRow; row++)
						{
							destinationY = (int)(matrix.TY + row * tileHeight - clipBox.Y1 + 0.5);

							if (destinationY + pattern.Tile.Bounds.Height >= 0 && destinationY < clipBox.Height)
							{
								if (destinationY < 0)
								{
									sourceY = -destinationY;
									targetY = 0;
									copyHeight = pattern.Tile.Bounds.Height - sourceY;
								}
								else
								{
									sourceY = 0;
									targetY = destinationY;
									copyHeight = pattern.Tile.Bounds.Height;
								}

								if (targetY + copyHeight > clipBox.Height)
								{
									copyHeight = clipBox.Height - targetY;
								}

								tiledContext.CopySurface(tile, sourceX, sourceY, copyWidth, copyHeight, targetX, targetY, null, 0);
							}
						}
					}
				}
			}
			else
			{
				for (int column = firstColumn; column <= lastColumn; column++)
				{
					for (int row = firstRow; row <= lastRow; row++)
					{
						// Each tile origin is its step multiple transformed by the pattern matrix,
						// plus the box offset, rounded and made relative to the clip box; cropping
						// then uses the tile's pixel size.
						double x = column * pattern.XStep;
						double y = row * pattern.YStep;

						matrix.TransformPoint(ref x, ref y);

						destinationX = (int)(x + offsetX + 0.5) - clipBox.X1;

						if (destinationX + pattern.Tile.PixelWidth >= 0 && destinationX < clipBox.Width)
						{
							destinationY = (int)(y + offsetY + 0.5) - clipBox.Y1;

							if (destinationY + pattern.Tile.PixelHeight >= 0 && destinationY < clipBox.Height)
							{
								if (destinationX < 0)
								{
									sourceX = -destinationX;
									targetX = 0;
									copyWidth = pattern.Tile.PixelWidth + destinationX;
								}
								else
								{
									sourceX = 0;
									targetX = destinationX;
									copyWidth = pattern.Tile.PixelWidth;
								}

								if (targetX + copyWidth > clipBox.Width)
								{
									copyWidth = clipBox.Width - targetX;
								}

								if (destinationY < 0)
								{
									sourceY = -destinationY;
									targetY = 0;
									copyHeight = pattern.Tile.PixelHeight - sourceY;
								}
								else
								{
									sourceY = 0;
									targetY = destinationY;
									copyHeight = pattern.Tile.PixelHeight;
								}

								if (targetY + copyHeight > clipBox.Height)
								{
									copyHeight = clipBox.Height - targetY;
								}

								tiledContext.CopySurface(tile, sourceX, sourceY, copyWidth, copyHeight, targetX, targetY, null, 0);
							}
						}
					}
				}
			}

			if (alpha != 1)
			{
				// The alpha is applied to the tiled surface, not to the clip's mask, which later
				// draws share; the single final copy then goes through that mask.
				tiledSurface.AdjustAlpha((byte)(255 * alpha + 0.5));
			}

			// One copy of the scratch surface to the clip box origin, through the paint mask and
			// with the current blender.
			CopySurface(tiledSurface, 0, 0, tiledSurface.PixelWidth, tiledSurface.PixelHeight, clipBox.X1, clipBox.Y1, mask, 0);
		}


		#endregion
	}
}
