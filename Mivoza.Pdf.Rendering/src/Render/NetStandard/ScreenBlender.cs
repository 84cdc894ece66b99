/*
 * Screen-blends a run of count pixels into a destination buffer under a mask that holds one
 * coverage byte per pixel. There are eight overrides, one for each destination layout (packed ARGB
 * ints, RGBA bytes, RGB bytes, gray bytes) combined with each source form (a per-pixel buffer or
 * one packed colour used everywhere). Every pixel with nonzero coverage takes the same path:
 * unpack, scale the source by coverage, premultiply source and destination, screen, then store.
 * The four-channel forms also combine the alphas and divide the colours back out by the result
 * alpha. The RGB and gray forms treat the destination as opaque and skip that step. The class has
 * no fields, so each result depends only on the arguments.
 */
namespace Mivoza.Pdf.Render.NetStandard {
	/// <summary>
	/// Screen compositing, computed as s + d - s * d / 255 on premultiplied channels. It never
	/// makes a channel darker than either input, and a zero input leaves the other unchanged.
	/// </summary>
	internal class ScreenBlender : Blender {
		/// <summary>
		/// Nothing to set up: every override works only on the buffers and offsets it is given.
		/// </summary>
		public ScreenBlender () {
		}

		/// <summary>
		/// Packed ARGB source onto packed ARGB destination, one int per pixel in each buffer and
		/// one mask byte per pixel.
		/// </summary>
		override internal void BlendFourChannel(int[] destination, int destinationOffset, int count, int[] containerSet, int sourceOffset, byte[] mask, int maskOffset) {
			{
				// These locals are reassigned before being read on each covered pixel, so no value
				// carries over from one pixel to the next.
				byte dstAlpha, dstRed, dstGreen, dstBlue, dstRedPre, dstGreenPre, dstBluePre, srcAlpha, srcRed, srcGreen, srcBlue, srcRedPre, srcGreenPre, srcBluePre;
				// index counts pixels, and the mask, source and destination are all addressed from
				// it. The caller must supply count pixels in each buffer, starting at its offset.
				int index = 0;
				for (; index < count; index++) {
					// A zero coverage byte skips the pixel entirely, so neither the source nor the
					// destination is read for it.
					if (mask[maskOffset + index] != 0) {
						// The & 0xff after the shift is needed because >> on a negative int
						// sign-extends. Without it, an alpha of 128 or more would give a negative
						// value before the byte cast.
						srcAlpha = (byte)((containerSet[sourceOffset + index] >> 24) & 0xff);
						srcRed = (byte)((containerSet[sourceOffset + index] >> 16) & 0xff);
						srcGreen = (byte)((containerSet[sourceOffset + index] >> 8) & 0xff);
						srcBlue = (byte)(containerSet[sourceOffset + index] & 0xff);
						// Coverage below 255 scales all four source channels. The colours are then
						// premultiplied by the unscaled source alpha, so partial coverage dims
						// colour once. For example, red 255, alpha 255 at coverage 128 gives red
						// 128 and then red-pre (128 * 255 + 255) >> 8 = 128.
						if (mask[maskOffset + index] < 255) {
							// (x * m + 255) >> 8 stands in for x * m / 255, and a zero stays zero
							// because 255 >> 8 = 0. For example, x = 200 and m = 64 give (12800 +
							// 255) >> 8 = 13055 >> 8 = 50.
							srcRed = (byte)((srcRed * mask[maskOffset + index] + 255) >> 8);
							srcGreen = (byte)((srcGreen * mask[maskOffset + index] + 255) >> 8);
							srcBlue = (byte)((srcBlue * mask[maskOffset + index] + 255) >> 8);
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						// A source alpha of zero after coverage leaves the destination untouched.
						if (srcAlpha != 0) {
							// The alpha is re-read from the source pixel here rather than taken
							// from srcAlpha, which already includes coverage.
							srcRedPre = (byte)((srcRed * ((containerSet[sourceOffset + index] >> 24) & 0xff) + 255) >> 8);
							srcGreenPre = (byte)((srcGreen * ((containerSet[sourceOffset + index] >> 24) & 0xff) + 255) >> 8);
							srcBluePre = (byte)((srcBlue * ((containerSet[sourceOffset + index] >> 24) & 0xff) + 255) >> 8);
							// The destination is unpacked as stored, straight colour with its own
							// alpha, and is premultiplied next.
							dstAlpha = (byte)((destination[destinationOffset + index] >> 24) & 0xff);
							dstRed = (byte)((destination[destinationOffset + index] >> 16) & 0xff);
							dstGreen = (byte)((destination[destinationOffset + index] >> 8) & 0xff);
							dstBlue = (byte)(destination[destinationOffset + index] & 0xff);
							// For example, red 200 at alpha 128 gives (25600 + 255) >> 8 = 100. A
							// destination alpha of 0 gives premultiplied colours of 0, so the
							// screen then returns the source premultiplied values.
							dstRedPre = (byte)((dstRed * dstAlpha + 255) >> 8);
							dstGreenPre = (byte)((dstGreen * dstAlpha + 255) >> 8);
							dstBluePre = (byte)((dstBlue * dstAlpha + 255) >> 8);
							// Screen on premultiplied values. For example, 128 over 128 gives 256
							// - ((16384 + 255) >> 8) = 192. The sum cannot exceed 255 because the
							// subtracted product is at least the overflow.
							dstRed = (byte)(srcRedPre + dstRedPre - ((srcRedPre * dstRedPre + 255) >> 8));
							dstGreen = (byte)(srcGreenPre + dstGreenPre - ((srcGreenPre * dstGreenPre + 255) >> 8));
							dstBlue = (byte)(srcBluePre + dstBluePre - ((srcBluePre * dstBluePre + 255) >> 8));
							// Result alpha uses the same union formula as the colours, applied to
							// the straight alphas.
							dstAlpha = (byte)(srcAlpha + dstAlpha - ((srcAlpha * dstAlpha + 255) >> 8));
							// The channels are un-premultiplied by the result alpha before storing,
							// so the colour written is straight.
							dstRed = (byte)(dstRed * 255 / dstAlpha);
							// The result alpha is never zero here. (s * d + 255) >> 8 never
							// exceeds s when d is at most 255, so s + d minus it is at least d,
							// and by symmetry at least s, which is 1 or more inside this branch.
							// For example, s = d = 1 gives 1 + 1 - 1 = 1.
							dstGreen = (byte)(dstGreen * 255 / dstAlpha);
							dstBlue = (byte)(dstBlue * 255 / dstAlpha);
							// An alpha of 128 or more shifted by 24 sets the sign bit, which is
							// the packed layout. The four fields do not overlap, so + combines
							// them like a bitwise or.
							destination[destinationOffset + index] = (dstAlpha << 24) + (dstRed << 16) + (dstGreen << 8) + dstBlue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Solid packed ARGB colour at every covered pixel, using the same screen steps as above.
		/// </summary>
		override internal void BlendFourChannel(int[] destination, int destinationOffset, int count, int containerSet, byte[] mask, int maskOffset) {
			{
				byte dstAlpha, dstRed, dstGreen, dstBlue, dstRedPre, dstGreenPre, dstBluePre, srcAlpha, srcRed, srcGreen, srcBlue, srcRedPre, srcGreenPre, srcBluePre;
				int index = 0;
				for (; index < count; index++) {
					if (mask[maskOffset + index] != 0) {
						// The solid colour is unpacked again for every pixel because coverage
						// scaling overwrites the src variables in place.
						srcAlpha = (byte)((containerSet >> 24) & 0xff);
						srcRed = (byte)((containerSet >> 16) & 0xff);
						srcGreen = (byte)((containerSet >> 8) & 0xff);
						srcBlue = (byte)(containerSet & 0xff);
						if (mask[maskOffset + index] < 255) {
							srcRed = (byte)((srcRed * mask[maskOffset + index] + 255) >> 8);
							srcGreen = (byte)((srcGreen * mask[maskOffset + index] + 255) >> 8);
							srcBlue = (byte)((srcBlue * mask[maskOffset + index] + 255) >> 8);
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						if (srcAlpha != 0) {
							// As in the buffer form, the unscaled alpha comes straight from
							// containerSet.
							srcRedPre = (byte)((srcRed * ((containerSet >> 24) & 0xff) + 255) >> 8);
							srcGreenPre = (byte)((srcGreen * ((containerSet >> 24) & 0xff) + 255) >> 8);
							srcBluePre = (byte)((srcBlue * ((containerSet >> 24) & 0xff) + 255) >> 8);
							// From here on the destination handling matches the buffer overload
							// step for step.
							dstAlpha = (byte)((destination[destinationOffset + index] >> 24) & 0xff);
							dstRed = (byte)((destination[destinationOffset + index] >> 16) & 0xff);
							dstGreen = (byte)((destination[destinationOffset + index] >> 8) & 0xff);
							dstBlue = (byte)(destination[destinationOffset + index] & 0xff);
							dstRedPre = (byte)((dstRed * dstAlpha + 255) >> 8);
							dstGreenPre = (byte)((dstGreen * dstAlpha + 255) >> 8);
							dstBluePre = (byte)((dstBlue * dstAlpha + 255) >> 8);
							dstRed = (byte)(srcRedPre + dstRedPre - ((srcRedPre * dstRedPre + 255) >> 8));
							dstGreen = (byte)(srcGreenPre + dstGreenPre - ((srcGreenPre * dstGreenPre + 255) >> 8));
							dstBlue = (byte)(srcBluePre + dstBluePre - ((srcBluePre * dstBluePre + 255) >> 8));
							dstAlpha = (byte)(srcAlpha + dstAlpha - ((srcAlpha * dstAlpha + 255) >> 8));
							dstRed = (byte)(dstRed * 255 / dstAlpha);
							dstGreen = (byte)(dstGreen * 255 / dstAlpha);
							dstBlue = (byte)(dstBlue * 255 / dstAlpha);
							// The result is packed the same way as in the buffer overload.
							destination[destinationOffset + index] = (dstAlpha << 24) + (dstRed << 16) + (dstGreen << 8) + dstBlue;
						}
					}
				}
			}
		}

		/// <summary>
		/// RGBA byte buffers in R, G, B, A order with a stride of 4. The mask uses a stride of 1.
		/// </summary>
		override internal void BlendFourChannel(byte[] destination, int destinationOffset, int count, byte[] containerSet, int sourceOffset, byte[] mask, int maskOffset) {
			{
				// The pixel buffers step four bytes per pixel while the mask steps one, and the
				// offsets are byte positions.
				byte dstAlpha, dstRed, dstGreen, dstBlue, dstRedPre, dstGreenPre, dstBluePre, srcAlpha, srcRed, srcGreen, srcBlue, srcRedPre, srcGreenPre, srcBluePre;
				int index = 0;
				for (; index < count; index++) {
					if (mask[maskOffset + index] != 0) {
						// The source bytes are read as R, G, B, A, unlike the packed int forms,
						// where alpha is the top byte.
						srcRed = containerSet[sourceOffset + 4 * index];
						srcGreen = containerSet[sourceOffset + 4 * index + 1];
						srcBlue = containerSet[sourceOffset + 4 * index + 2];
						srcAlpha = containerSet[sourceOffset + 4 * index + 3];
						if (mask[maskOffset + index] < 255) {
							srcRed = (byte)((srcRed * mask[maskOffset + index] + 255) >> 8);
							srcGreen = (byte)((srcGreen * mask[maskOffset + index] + 255) >> 8);
							srcBlue = (byte)((srcBlue * mask[maskOffset + index] + 255) >> 8);
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						if (srcAlpha != 0) {
							// The unscaled source alpha is the fourth byte of the pixel, not
							// srcAlpha.
							srcRedPre = (byte)((srcRed * containerSet[sourceOffset + 4 * index + 3] + 255) >> 8);
							srcGreenPre = (byte)((srcGreen * containerSet[sourceOffset + 4 * index + 3] + 255) >> 8);
							srcBluePre = (byte)((srcBlue * containerSet[sourceOffset + 4 * index + 3] + 255) >> 8);
							dstRed = destination[destinationOffset + 4 * index];
							dstGreen = destination[destinationOffset + 4 * index + 1];
							dstBlue = destination[destinationOffset + 4 * index + 2];
							dstAlpha = destination[destinationOffset + 4 * index + 3];
							// The premultiply runs on the stored straight channels, as in the
							// packed form.
							dstRedPre = (byte)((dstRed * dstAlpha + 255) >> 8);
							dstGreenPre = (byte)((dstGreen * dstAlpha + 255) >> 8);
							dstBluePre = (byte)((dstBlue * dstAlpha + 255) >> 8);
							dstRed = (byte)(srcRedPre + dstRedPre - ((srcRedPre * dstRedPre + 255) >> 8));
							dstGreen = (byte)(srcGreenPre + dstGreenPre - ((srcGreenPre * dstGreenPre + 255) >> 8));
							dstBlue = (byte)(srcBluePre + dstBluePre - ((srcBluePre * dstBluePre + 255) >> 8));
							dstAlpha = (byte)(srcAlpha + dstAlpha - ((srcAlpha * dstAlpha + 255) >> 8));
							// The result alpha is at least 1 for the same reason as in the packed
							// overload.
							dstRed = (byte)(dstRed * 255 / dstAlpha);
							dstGreen = (byte)(dstGreen * 255 / dstAlpha);
							dstBlue = (byte)(dstBlue * 255 / dstAlpha);
							// The bytes are stored in the order they were read, so the channel
							// layout of the destination is preserved.
							destination[destinationOffset + 4 * index] = dstRed;
							destination[destinationOffset + 4 * index + 1] = dstGreen;
							destination[destinationOffset + 4 * index + 2] = dstBlue;
							destination[destinationOffset + 4 * index + 3] = dstAlpha;
						}
					}
				}
			}
		}

		/// <summary>
		/// Solid packed ARGB colour onto an RGBA byte destination, converting between the packed
		/// and byte channel orders.
		/// </summary>
		override internal void BlendFourChannel(byte[] destination, int destinationOffset, int count, int containerSet, byte[] mask, int maskOffset) {
			{
				byte dstAlpha, dstRed, dstGreen, dstBlue, dstRedPre, dstGreenPre, dstBluePre, srcAlpha, srcRed, srcGreen, srcBlue, srcRedPre, srcGreenPre, srcBluePre;
				int index = 0;
				for (; index < count; index++) {
					if (mask[maskOffset + index] != 0) {
						// The packed ARGB order is read here, but the destination below is RGBA
						// bytes. Alpha goes from the top byte of containerSet to the fourth byte
						// of the pixel.
						srcAlpha = (byte)((containerSet >> 24) & 0xff);
						srcRed = (byte)((containerSet >> 16) & 0xff);
						srcGreen = (byte)((containerSet >> 8) & 0xff);
						srcBlue = (byte)(containerSet & 0xff);
						if (mask[maskOffset + index] < 255) {
							srcRed = (byte)((srcRed * mask[maskOffset + index] + 255) >> 8);
							srcGreen = (byte)((srcGreen * mask[maskOffset + index] + 255) >> 8);
							srcBlue = (byte)((srcBlue * mask[maskOffset + index] + 255) >> 8);
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						if (srcAlpha != 0) {
							// The unscaled alpha comes from containerSet, while srcAlpha already
							// includes coverage.
							srcRedPre = (byte)((srcRed * ((containerSet >> 24) & 0xff) + 255) >> 8);
							srcGreenPre = (byte)((srcGreen * ((containerSet >> 24) & 0xff) + 255) >> 8);
							srcBluePre = (byte)((srcBlue * ((containerSet >> 24) & 0xff) + 255) >> 8);
							// The destination is read at four bytes per pixel in R, G, B, A order.
							dstRed = destination[destinationOffset + 4 * index];
							dstGreen = destination[destinationOffset + 4 * index + 1];
							dstBlue = destination[destinationOffset + 4 * index + 2];
							dstAlpha = destination[destinationOffset + 4 * index + 3];
							dstRedPre = (byte)((dstRed * dstAlpha + 255) >> 8);
							dstGreenPre = (byte)((dstGreen * dstAlpha + 255) >> 8);
							dstBluePre = (byte)((dstBlue * dstAlpha + 255) >> 8);
							dstRed = (byte)(srcRedPre + dstRedPre - ((srcRedPre * dstRedPre + 255) >> 8));
							dstGreen = (byte)(srcGreenPre + dstGreenPre - ((srcGreenPre * dstGreenPre + 255) >> 8));
							dstBlue = (byte)(srcBluePre + dstBluePre - ((srcBluePre * dstBluePre + 255) >> 8));
							dstAlpha = (byte)(srcAlpha + dstAlpha - ((srcAlpha * dstAlpha + 255) >> 8));
							// As in the other four-channel forms, the result alpha here is at
							// least 1.
							dstRed = (byte)(dstRed * 255 / dstAlpha);
							dstGreen = (byte)(dstGreen * 255 / dstAlpha);
							dstBlue = (byte)(dstBlue * 255 / dstAlpha);
							// The channels are written back in the destination's RGBA byte order,
							// not in the packed order they were read from.
							destination[destinationOffset + 4 * index] = dstRed;
							destination[destinationOffset + 4 * index + 1] = dstGreen;
							destination[destinationOffset + 4 * index + 2] = dstBlue;
							destination[destinationOffset + 4 * index + 3] = dstAlpha;
						}
					}
				}
			}
		}

		/// <summary>
		/// RGB destination with a stride of 3 and no alpha. dstAlpha is fixed at 255, so
		/// premultiplying the destination returns the same value: (d * 255 + 255) &gt;&gt; 8 = d.
		/// </summary>
		override internal void BlendThreeChannel(byte[] destination, int destinationOffset, int count, byte[] containerSet, int sourceOffset, byte[] mask, int maskOffset) {
			// dstAlpha is fixed for the whole call, since the destination has no alpha byte to
			// read.
			byte dstAlpha = 255;
			{
				// These locals are reassigned on every covered pixel before use.
				byte dstRed, dstGreen, dstBlue, dstRedPre, dstGreenPre, dstBluePre, srcAlpha, srcRed, srcGreen, srcBlue, srcRedPre, srcGreenPre, srcBluePre;
				int index = 0;
				for (; index < count; index++) {
					if (mask[maskOffset + index] != 0) {
						// The source still uses four RGBA bytes per pixel, while the destination
						// uses three. The two buffers are therefore indexed with 4 * index and 3 *
						// index.
						srcRed = containerSet[sourceOffset + 4 * index];
						srcGreen = containerSet[sourceOffset + 4 * index + 1];
						srcBlue = containerSet[sourceOffset + 4 * index + 2];
						srcAlpha = containerSet[sourceOffset + 4 * index + 3];
						if (mask[maskOffset + index] < 255) {
							srcRed = (byte)((srcRed * mask[maskOffset + index] + 255) >> 8);
							srcGreen = (byte)((srcGreen * mask[maskOffset + index] + 255) >> 8);
							srcBlue = (byte)((srcBlue * mask[maskOffset + index] + 255) >> 8);
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						if (srcAlpha != 0) {
							// The unscaled source alpha is the fourth source byte.
							srcRedPre = (byte)((srcRed * containerSet[sourceOffset + 4 * index + 3] + 255) >> 8);
							srcGreenPre = (byte)((srcGreen * containerSet[sourceOffset + 4 * index + 3] + 255) >> 8);
							srcBluePre = (byte)((srcBlue * containerSet[sourceOffset + 4 * index + 3] + 255) >> 8);
							// Only colour is read from the destination; it has no alpha byte.
							dstRed = destination[destinationOffset + 3 * index];
							dstGreen = destination[destinationOffset + 3 * index + 1];
							dstBlue = destination[destinationOffset + 3 * index + 2];
							dstRedPre = (byte)((dstRed * dstAlpha + 255) >> 8);
							dstGreenPre = (byte)((dstGreen * dstAlpha + 255) >> 8);
							dstBluePre = (byte)((dstBlue * dstAlpha + 255) >> 8);
							// No result alpha is computed or stored, because the destination has
							// no alpha channel.
							dstRed = (byte)(srcRedPre + dstRedPre - ((srcRedPre * dstRedPre + 255) >> 8));
							dstGreen = (byte)(srcGreenPre + dstGreenPre - ((srcGreenPre * dstGreenPre + 255) >> 8));
							dstBlue = (byte)(srcBluePre + dstBluePre - ((srcBluePre * dstBluePre + 255) >> 8));
							// No division by a result alpha is needed. With d = 255, s + 255 -
							// ((255 * s + 255) >> 8) equals 255 for any s from 1 to 255. For
							// example, s = 128 gives 128 + 255 - (32895 >> 8) = 128 + 255 - 128 =
							// 255.
							destination[destinationOffset + 3 * index] = dstRed;
							destination[destinationOffset + 3 * index + 1] = dstGreen;
							destination[destinationOffset + 3 * index + 2] = dstBlue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Solid packed ARGB colour onto an opaque RGB destination, using the same steps as the
		/// buffer overload.
		/// </summary>
		override internal void BlendThreeChannel(byte[] destination, int destinationOffset, int count, int containerSet, byte[] mask, int maskOffset) {
			// The destination is opaque, so dstAlpha is fixed at 255, as in the buffer overload.
			byte dstAlpha = 255;
			{
				byte dstRed, dstGreen, dstBlue, dstRedPre, dstGreenPre, dstBluePre, srcAlpha, srcRed, srcGreen, srcBlue, srcRedPre, srcGreenPre, srcBluePre;
				int index = 0;
				for (; index < count; index++) {
					if (mask[maskOffset + index] != 0) {
						// The packed colour is unpacked again for each pixel because the coverage
						// step below overwrites these variables.
						srcAlpha = (byte)((containerSet >> 24) & 0xff);
						srcRed = (byte)((containerSet >> 16) & 0xff);
						srcGreen = (byte)((containerSet >> 8) & 0xff);
						srcBlue = (byte)(containerSet & 0xff);
						if (mask[maskOffset + index] < 255) {
							srcRed = (byte)((srcRed * mask[maskOffset + index] + 255) >> 8);
							srcGreen = (byte)((srcGreen * mask[maskOffset + index] + 255) >> 8);
							srcBlue = (byte)((srcBlue * mask[maskOffset + index] + 255) >> 8);
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						if (srcAlpha != 0) {
							// The uncovered alpha is taken from bits 24 to 31 of containerSet.
							srcRedPre = (byte)((srcRed * ((containerSet >> 24) & 0xff) + 255) >> 8);
							srcGreenPre = (byte)((srcGreen * ((containerSet >> 24) & 0xff) + 255) >> 8);
							srcBluePre = (byte)((srcBlue * ((containerSet >> 24) & 0xff) + 255) >> 8);
							// The destination uses three bytes per pixel, while the mask uses one
							// byte per pixel.
							dstRed = destination[destinationOffset + 3 * index];
							dstGreen = destination[destinationOffset + 3 * index + 1];
							dstBlue = destination[destinationOffset + 3 * index + 2];
							dstRedPre = (byte)((dstRed * dstAlpha + 255) >> 8);
							dstGreenPre = (byte)((dstGreen * dstAlpha + 255) >> 8);
							dstBluePre = (byte)((dstBlue * dstAlpha + 255) >> 8);
							dstRed = (byte)(srcRedPre + dstRedPre - ((srcRedPre * dstRedPre + 255) >> 8));
							dstGreen = (byte)(srcGreenPre + dstGreenPre - ((srcGreenPre * dstGreenPre + 255) >> 8));
							dstBlue = (byte)(srcBluePre + dstBluePre - ((srcBluePre * dstBluePre + 255) >> 8));
							// The screened values are stored without an un-premultiply step, for
							// the reason given in the buffer overload.
							destination[destinationOffset + 3 * index] = dstRed;
							destination[destinationOffset + 3 * index + 1] = dstGreen;
							destination[destinationOffset + 3 * index + 2] = dstBlue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gray-alpha source (gray then alpha, stride 2) screened onto a one-byte gray destination
		/// that is treated as opaque.
		/// </summary>
		override internal void BlendGray(byte[] destination, int destinationOffset, int count, byte[] containerSet, int sourceOffset, byte[] mask, int maskOffset) {
			// The gray destination has no alpha, so it is treated as fully opaque.
			byte dstAlpha = 255;
			{
				byte dstGray, dstGrayPre, srcAlpha, srcGray, srcGrayPre;
				int index = 0;
				for (; index < count; index++) {
					if (mask[maskOffset + index] != 0) {
						// The source uses two bytes per pixel (gray, then alpha). The destination
						// and the mask both use one byte per pixel and share index.
						srcGray = containerSet[sourceOffset + 2 * index];
						srcAlpha = containerSet[sourceOffset + 2 * index + 1];
						if (mask[maskOffset + index] < 255) {
							srcGray = (byte)((srcGray * mask[maskOffset + index] + 255) >> 8);
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						if (srcAlpha != 0) {
							// The unscaled source alpha is the second byte of the source pixel.
							srcGrayPre = (byte)((srcGray * containerSet[sourceOffset + 2 * index + 1] + 255) >> 8);
							// The destination gray byte is read directly, with no alpha to unpack.
							dstGray = destination[destinationOffset + index];
							// With dstAlpha at 255 this leaves dstGray unchanged. It is kept to
							// mirror the colour forms.
							dstGrayPre = (byte)((dstGray * dstAlpha + 255) >> 8);
							// Screen on the gray value. For example, 100 over 100 gives 200 -
							// ((10000 + 255) >> 8) = 200 - 40 = 160.
							dstGray = (byte)(srcGrayPre + dstGrayPre - ((srcGrayPre * dstGrayPre + 255) >> 8));
							// No result alpha is stored; the opaque destination keeps only gray.
							destination[destinationOffset + index] = dstGray;
						}
					}
				}
			}
		}

		/// <summary>
		/// Solid gray-alpha colour taken from the low 16 bits of containerSet, with alpha in the
		/// high byte of those bits.
		/// </summary>
		override internal void BlendGray(byte[] destination, int destinationOffset, int count, int containerSet, byte[] mask, int maskOffset) {
			// As in the buffer overload, the destination is treated as opaque.
			byte dstAlpha = 255;
			{
				byte dstGray, dstGrayPre, srcAlpha, srcGray, srcGrayPre;
				int index = 0;
				for (; index < count; index++) {
					if (mask[maskOffset + index] != 0) {
						// Only bits 0 to 15 of containerSet are used, with gray in bits 0 to 7 and
						// alpha in bits 8 to 15. Any higher bits are ignored.
						srcAlpha = (byte)((containerSet >> 8) & 0xff);
						srcGray = (byte)(containerSet & 0xff);
						if (mask[maskOffset + index] < 255) {
							srcGray = (byte)((srcGray * mask[maskOffset + index] + 255) >> 8);
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						if (srcAlpha != 0) {
							// The unscaled alpha comes from bits 8 to 15 again, because srcAlpha
							// may now include coverage.
							srcGrayPre = (byte)((srcGray * ((containerSet >> 8) & 0xff) + 255) >> 8);
							// The destination uses one byte per pixel, at the same index as the
							// mask.
							dstGray = destination[destinationOffset + index];
							dstGrayPre = (byte)((dstGray * dstAlpha + 255) >> 8);
							dstGray = (byte)(srcGrayPre + dstGrayPre - ((srcGrayPre * dstGrayPre + 255) >> 8));
							// The screened gray byte is stored directly, as in the buffer
							// overload.
							destination[destinationOffset + index] = dstGray;
						}
					}
				}
			}
		}
	}
}
