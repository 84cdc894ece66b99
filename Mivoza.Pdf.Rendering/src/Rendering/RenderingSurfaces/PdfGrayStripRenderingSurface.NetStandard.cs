/*
 * Keeps one gray byte per pixel and also serves as a soft mask, where 0 blocks fully, 255 passes
 * fully and values in between scale. Mask operations build new surfaces and, for Extract and
 * Expand, reassign Bounds after construction, computing row and column offsets from the difference
 * between two bounds. Extract copies a sub-rectangle, Expand pads with 255, Merge multiplies two
 * masks over a region and Union combines them by saturating addition. Adjust and
 * ApplyTransferFunction rewrite the bitmap in place. The writers emit one strip per row, either
 * raw, Deflate or LZW, and CreateCompatibleSurface switches to a gray-plus-alpha surface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Render.NetStandard;
namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    public class PdfGray8StripRenderingSurface : PdfStripRenderingSurface<byte>, IMaskRenderingSurface
    {
        #region Constructor

        public PdfGray8StripRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
        }

        public PdfGray8StripRenderingSurface()
            : this(0, 0, 0, 0)
        {
        }
        
        internal PdfGray8StripRenderingSurface(int x, int y, int width, int height)
            : this(null, x, y, width, height)
        {
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal PdfGray8StripRenderingSurface(byte[][] bitmap, int x, int y, int width, int height)
            : base(bitmap, x, y, width, height)
        {
            this.type = PdfRenderingSurfaceType.Gray8;
            this.pixelSize = 1;
            if (bitmap == null)
            { 
            AllocateBitmap(x, y, width, height);
            }
            this.hasAlphaChannel = false;
            this.channelCount = 1;
            this.Painter = new Gray8StripPainter(this);
        }

        #endregion
        #region Methods

        internal override void AllocateBitmap (int x, int y, int width, int height)
        {
            base.AllocateBitmap(x, y, width, height);
        }
        
        #endregion

        #region Clear

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(byte r, byte g, byte b, byte a)
        {
            // Takes the integer mean of r, g and b, e.g. (10+20+31)/3 = 20, and does not store
            // alpha.
            byte color = (byte)((r + g + b) / 3);

            // Bitmap is byte[height][width]
            foreach (byte[] imageRect in this.Bitmap)
            {
                for (int i = 0; i < imageRect.Length; i += pixelSize)
                {
                    imageRect[i] = color;
                }
            }
        }
      
   
        public override void SetColorForOpaquePixels(int argb)
        {
        }

        #endregion

        internal override void FinishRendering()
        {
        }

        internal override bool CanHold(int width, int height)
        {
            byte[][] bmp = this.Bitmap;

            // Bitmap is byte[height][width]
            return (bmp.Length >= height &&
                    bmp[0].Length >= (width * this.pixelSize));
        }
        

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            // The result has two bytes per pixel: copied gray goes to even bytes and alpha is set
            // to 255. For example, Bounds.X1=5 and x=7 read source column 2 into destination bytes
            // 0 and 1.
            PdfGrayAlphaStripRenderingSurface createSurface = new PdfGrayAlphaStripRenderingSurface(x, y, width, height);

            if (copyData)
            {
                byte[][] s_bitmap = this.Bitmap;
                byte[][] d_bitmap = createSurface.Bitmap;

                for (int iy = 0; iy < height; iy++)
                {
                    byte[] s_imageRect = s_bitmap[y - this.Bounds.Y1 + iy];
                    byte[] d_imageRect = d_bitmap[iy];
                    // Destination is byte[height][width * 2]: gray, alpha
                    for (int ix = 0; ix < width; ix++)
                    {
                        d_imageRect[2 * ix] = s_imageRect[x - this.Bounds.X1 + ix];
                        d_imageRect[2 * ix + 1] = 255;
                    }
                }
            }

            return createSurface;
        }
        
        internal override void WriteRawPixels(Stream stream)
        {
            byte[][] bmp = this.Bitmap;

            // Each pixel is one byte, so a row is PixelWidth bytes, written with no header.
            int rowSize = this.PixelWidth;

            for (int i = 0; i < this.PixelHeight; i++)
            {
                stream.Write(bmp[i], 0, rowSize);
            }
        }

        #region IMaskRenderingSurface members

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object MaskBitmap
        {
            // Exposes the jagged byte[][] bitmap, typed as object, for mask consumers.
            get { return this.Bitmap; }
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BoundingBox MaskBounds
        {
            get { return this.Bounds; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IMaskRenderingSurface Extract(BoundingBox extractBounds)
        {
            // Matching bounds return this surface itself, not a copy, so changes to the result
            // reach this mask.
            if (extractBounds.X1 == this.Bounds.X1 && extractBounds.Y1 == this.Bounds.Y1 &&
                extractBounds.X2 == this.Bounds.X2 && extractBounds.Y2 == this.Bounds.Y2)
                return this;

            // The size constructor places the new surface at the origin, so Bounds is reassigned
            // to extractBounds, and source offsets are taken relative to this Bounds. For example,
            // Bounds from (0,0) and extractBounds from (10,5) to (30,15) copy rows 5 to 14, 20
            // bytes each starting at column 10.
            PdfGray8StripRenderingSurface extractedSurface = new PdfGray8StripRenderingSurface(extractBounds.Width, extractBounds.Height);
            extractedSurface.Bounds = extractBounds;
            int height_a = extractBounds.Height;
            int width_a = extractBounds.Width;
            int sourceRowIndex = extractBounds.Y1 - this.Bounds.Y1;

            byte[][] sb = this.Bitmap;
            byte[][] db = extractedSurface.Bitmap;

            for (int iy = 0; iy < height_a; iy++)
            {
                Buffer.BlockCopy(sb[iy + sourceRowIndex], extractBounds.X1 - this.Bounds.X1, db[iy], 0, width_a);
            }

            return extractedSurface;
        }

        public IMaskRenderingSurface Expand(BoundingBox expandBounds)
        {
            if (expandBounds.X1 == this.Bounds.X1 && expandBounds.Y1 == this.Bounds.Y1 &&
                expandBounds.X2 == this.Bounds.X2 && expandBounds.Y2 == this.Bounds.Y2)
                return this;

            PdfGray8StripRenderingSurface expandedSurface = new PdfGray8StripRenderingSurface(expandBounds.Width, expandBounds.Height);
            expandedSurface.Bounds = expandBounds;
            byte[][] d_bitmap = expandedSurface.Bitmap;
            // The area outside this mask is filled with 255, which passes fully, before this mask
            // is copied into place.
            for (int iy = 0; iy < d_bitmap.Length; iy++)
            {
                for (int ix = 0; ix < d_bitmap[iy].Length; ix++)
                {
                    d_bitmap[iy][ix] = 255;
                }
            }

            int width = this.Bounds.Width;
            int height = this.Bounds.Height;
            byte[][] sb = this.Bitmap;

            for (int iy = 0; iy < height; iy++)
            {
                // The destination row and column are this Bounds minus the expanded Bounds, e.g.
                // Y1 of 4 inside an expanded Y1 of 0 lands at row 4 + iy.
                Buffer.BlockCopy(sb[iy], 0, d_bitmap[iy + this.Bounds.Y1 - expandedSurface.Bounds.Y1], this.Bounds.X1 - expandedSurface.Bounds.X1, width);
            }

            return expandedSurface;
        }

        public IMaskRenderingSurface Merge(IMaskRenderingSurface topMask, BoundingBox mergeBounds)
        {
            // Copies this mask into a new one with the same bounds, so the three-argument Merge
            // writes its result there and leaves this mask unchanged.
            PdfGray8StripRenderingSurface mainMask = new PdfGray8StripRenderingSurface(this.Bounds.Width, this.Bounds.Height);
            mainMask.Bounds = this.Bounds;
            byte[][] s_bitmap = this.Bitmap;
            byte[][] d_bitmap = mainMask.Bitmap;

            for (int iy = 0; iy < this.PixelHeight; iy++)
            {
                Buffer.BlockCopy(s_bitmap[iy], 0, d_bitmap[iy], 0, this.PixelWidth);
            }

            return this.Merge(topMask, mainMask, mergeBounds);
        }

        public IMaskRenderingSurface Merge(IMaskRenderingSurface _topMask, IMaskRenderingSurface _mergedMask, BoundingBox mergeBounds)
        {
            int height = mergeBounds.Height;
            int width = mergeBounds.Width;

            // Each cast throws InvalidCastException if the mask is another IMaskRenderingSurface
            // type.
            PdfGray8StripRenderingSurface topMask = (PdfGray8StripRenderingSurface)_topMask;
            PdfGray8StripRenderingSurface mergedMask = (PdfGray8StripRenderingSurface)_mergedMask;

            // Offsets for this mask and for topMask each come from mergeBounds minus that mask's
            // own Bounds. mergedMask is indexed with this mask's offsets, so it needs this mask's
            // layout.
            int index_rt = mergeBounds.X1 - this.Bounds.X1;
            int index_rr = mergeBounds.Y1 - this.Bounds.Y1;
            int Width = this.Bounds.Width;
            int width_t = mergeBounds.X1 - topMask.Bounds.X1;
            int height_t = mergeBounds.Y1 - topMask.Bounds.Y1;
            int Width_t = topMask.Width;

            byte[][] sbr = Bitmap;
            byte[][] sbt = topMask.Bitmap;
            byte[][] dbr = mergedMask.Bitmap;

            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int temp_index_t = i + height_t;
                    int temp_index_tt = j + width_t;
                    int temp_index_rr = i + index_rr;
                    int temp_index_rt = j + index_rt;

                    // A 0 in either mask wins, and a 255 in one mask takes the other's value,
                    // skipping the multiply.
                    if (sbr[temp_index_rr][temp_index_rt] == 0 ||
                        sbt[temp_index_t][temp_index_tt] == 0)
                    {
                        dbr[temp_index_rr][temp_index_rt] = 0;
                    }
                    else if (sbr[temp_index_rr][temp_index_rt] == 255)
                    {
                        dbr[temp_index_rr][temp_index_rt] = sbt[temp_index_t][temp_index_tt];
                    }
                    else if (sbt[temp_index_t][temp_index_tt] == 255)
                    {
                        dbr[temp_index_rr][temp_index_rt] = sbr[temp_index_rr][temp_index_rt];
                    }
                    else
                    {
                        // The product is divided by about 256 after adding 255, e.g. 128 and 128
                        // give (255+16384)>>8 = 64.
                        dbr[temp_index_rr][temp_index_rt] =
                            (byte)(((255) + sbr[temp_index_rr][temp_index_rt] * sbt[temp_index_t][temp_index_tt]) >> 8);
                    }
                }
            }

            return mergedMask;
        }

        public IMaskRenderingSurface Union(IMaskRenderingSurface _mask1, IMaskRenderingSurface _mask2)
        {
            PdfGray8StripRenderingSurface mask1 = (PdfGray8StripRenderingSurface)_mask1;
            PdfGray8StripRenderingSurface mask2 = (PdfGray8StripRenderingSurface)_mask2;

            BoundingBox unionBounds = BoundingBox.Union(mask1.Bounds, mask2.Bounds);
            // The union mask covers both bounds, and mask2 is copied first at its offset within
            // the union.
            PdfGray8StripRenderingSurface unionMask = new PdfGray8StripRenderingSurface(unionBounds.X1, unionBounds.Y1, unionBounds.Width, unionBounds.Height);
            byte[][] unionBitmap = unionMask.Bitmap;

            for (int iy = 0; iy < mask2.Bounds.Height; iy++)
            {
                Buffer.BlockCopy(mask2.Bitmap[iy], 0, unionBitmap[iy + mask2.Bounds.Y1 - unionMask.Bounds.Y1], mask2.Bounds.X1 - unionMask.Bounds.X1, mask2.Bounds.Width);
            }

            // The comparisons are strict, so masks that only touch at an edge take the per-pixel
            // branch.
            if (mask1.Bounds.X1 > mask2.Bounds.X2 ||
                mask1.Bounds.X2 < mask2.Bounds.X1 ||
                mask1.Bounds.Y1 > mask2.Bounds.Y2 ||
                mask1.Bounds.Y2 < mask2.Bounds.Y1)
            {
                // Disjoint masks share no pixels, so mask1 is block-copied the same way as mask2.
                for (int iy = 0; iy < mask1.Bounds.Height; iy++)
                {
                    Buffer.BlockCopy(mask1.Bitmap[iy], 0, unionBitmap[iy + mask1.Bounds.Y1 - unionMask.Bounds.Y1], mask1.Bounds.X1 - unionMask.Bounds.X1, mask1.Bounds.Width);
                }
            }
            else
            {
                byte[][] s_bitmap = mask1.Bitmap;

                for (int iy = 0; iy < mask1.Bounds.Height; iy++)
                {
                    for (int ix = 0; ix < mask1.Bounds.Width; ix++)
                    {
                        // Across mask1's whole area, 255 in either the union or mask1 wins. Other
                        // values add with saturation, e.g. 200+100 clamps to 255 while 100+50
                        // gives 150.
                        if (unionBitmap[iy + mask1.Bounds.Y1 - unionMask.Bounds.Y1][mask1.Bounds.X1 - unionMask.Bounds.X1 + ix] == 0xFF ||
                            s_bitmap[iy][ix] == 0xFF)
                        {
                            unionBitmap[iy + mask1.Bounds.Y1 - unionMask.Bounds.Y1][mask1.Bounds.X1 - unionMask.Bounds.X1 + ix] = 0xFF;
                        }
                        else
                        {
                            int temp = unionBitmap[iy + mask1.Bounds.Y1 - unionMask.Bounds.Y1][mask1.Bounds.X1 - unionMask.Bounds.X1 + ix] + s_bitmap[iy][ix];

                            if (temp > 0xFF)
                            {
                                temp = 0xFF;
                            }

                            unionBitmap[iy + mask1.Bounds.Y1 - unionMask.Bounds.Y1][mask1.Bounds.X1 - unionMask.Bounds.X1 + ix] = (byte)temp;
                        }
                    }
                }
            }

            return unionMask;
        }

        /// <summary>
        /// Only x and xOrigin change the result, because each pixel is one byte; y, yOrigin and
        /// width have no effect on the index.
        /// </summary>
        public int GetIndexForPixel(int x, int y, int xOrigin, int yOrigin, int width)
        {
            // each pixel is represented by one byte, i.e., one index
            return x - xOrigin;
        }

        public byte[] GetMaskLine(int y, int yOrigin)
        {
            // The row index is y - yOrigin, e.g. y 12 with yOrigin 10 returns row 2.
            return this.Bitmap[y - yOrigin];
        }

        #endregion

        #region Image Support Methods

        public void Adjust(byte alpha)
        {
            // Under this formula alpha 255 leaves every value unchanged, so the pass is skipped.
            // Otherwise each value becomes about v*alpha/255, e.g. 200 with 128 gives
            // (255+25600)>>8 = 100.
            if (alpha != 255)
            {
                byte[][] mask = this.Bitmap;
                for (int iy_d = 0; iy_d < this.PixelHeight; iy_d++)
                {
                    for (int ix_d = 0; ix_d < this.PixelWidth; ix_d++)
                    {
                        mask[iy_d][ix_d] = (byte)(((255) + mask[iy_d][ix_d] * alpha) >> 8);
                    }
                }
            }
        }

        public void ApplyTransferFunction(PdfFunction transferFunction)
        {
            // Results are cached per input byte, so the function runs at most once for each of the
            // 256 gray levels.
            Dictionary<byte, byte> mapping = new Dictionary<byte, byte>();

            byte gray8Color;
            double[] t_in = new double[1];
            double[] transferOutArray;
            byte[][] bitmap = this.Bitmap;

            for (int iy = 0; iy < this.PixelHeight; iy++)
            {
                for (int ix = 0; ix < this.PixelWidth; ix++)
                {
                    if (mapping.ContainsKey(bitmap[iy][ix]))
                    {
                        bitmap[iy][ix] = mapping[bitmap[iy][ix]];
                        continue;
                    }

                    // The original byte is kept as the cache key before the pixel is overwritten.
                    // Input is scaled to 0..1 and the output is rounded back, e.g. 51 becomes 0.2
                    // and a result of 0.5 becomes 128.
                    gray8Color = bitmap[iy][ix];
                    t_in[0] = ((double)bitmap[iy][ix]) / 255;
                    transferOutArray = transferFunction.Calculate(t_in);
                    bitmap[iy][ix] = (byte)(transferOutArray[0] * 255 + 0.5);
                    mapping[gray8Color] = bitmap[iy][ix];
                }
            }
        }
        
        #endregion

        #region IMaskRenderingSurface Members


        public object GetMaskRenderer()
        {
            // Creates a new painter bound to this surface on each call.
            return new Gray8StripMaskPainter(this);
        }


		internal override void WriteStrips (Stream stream, int[] stripOffsets, int[] stripByteCounts)
		{
			// Writes uncompressed strips, one per row of PixelWidth bytes, recording the offset
			// before each write.
			int rowSize = this.PixelWidth;
			byte[][] bmp = this.Bitmap;

			for (int iy = 0; iy < this.PixelHeight; iy++)
			{
				stripOffsets[iy] = (int) stream.Position;
				stream.Write (bmp[iy], 0, rowSize);
				stripByteCounts[iy] = rowSize;
			}
		}

        internal override void WriteCompressedStrips(System.IO.Stream stream, TiffCompression compression, int[] stripOffsets, int[] stripByteCounts)
        {
            int width_a = this.Bounds.Width;
            int height_a = this.Bounds.Height;
            byte[][] bmp = this.Bitmap;

			// Deflate writes its strips and returns, while every other compression value is
			// LZW-encoded below. The stream position is moved to the strip start plus the size
			// FlateEncode reports.
			if (compression == TiffCompression.Deflate)
			{
				long size_row;
				for (int iy = 0; iy < height_a; iy++)
				{
					stripOffsets[iy] = (int) stream.Position;
					size_row = Filter.FlateEncode (new MemoryStream (bmp[iy]), stream);

					stream.Position = stripOffsets[iy] + size_row;
					stripByteCounts[iy] = (int) (size_row);
				}
				return;
			}

			for (int iy = 0; iy < height_a; iy++)
			{
				stripOffsets[iy] = (int) stream.Position;
				MemoryStream ms = new MemoryStream (bmp[iy]);
				(new LzwFilter (new PdfCosDictionary ())).Encode (ms, stream);
				stripByteCounts[iy] = (int) (stream.Position - stripOffsets[iy]);
			}
		}

        #endregion

        #region Harmonize Methods

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
        {
            // Copies Bounds.Width bytes, one per pixel, with no conversion.
            int size = this.Bounds.Width;

            System.Buffer.BlockCopy(this.Bitmap[y], 0, buffer, offset, size);
        }

        #endregion
    }
}
