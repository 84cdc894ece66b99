/*
 * Blends a run of source pixels into destination pixels with the overlay mode, with one override
 * per pixel layout: packed ARGB ints, RGBA bytes, opaque RGB bytes and opaque gray bytes, each
 * taking either a per-pixel source array or one constant colour. Every variant walks count pixels
 * and skips a pixel whose mask byte is 0. It scales the source by a mask byte below 255, then
 * skips the pixel again if the scaled source alpha is 0. Channels are multiplied with (c * a +
 * 255) >> 8 and combined by a two-branch overlay formula chosen per channel, with the result taken
 * back down by shifting right 8. The destination is changed in place, and the methods share no
 * state between calls.
 */
namespace Mivoza.Pdf.Render.NetStandard {
	internal class OverlayBlender : Blender {
		/// <summary>
		/// Has no setup; everything a blend needs arrives in each call's arguments.
		/// </summary>
		public OverlayBlender () {
		}

		/// <summary>
		/// Source and destination are both packed ints with alpha in bits 24 to 31, then red, green
		/// and blue. Pixel i reads containerSet[sourceOffset + i], destination[destinationOffset +
		/// i] and mask[maskOffset + i], so each array must hold count entries past its offset.
		/// </summary>
		override internal void BlendFourChannel(int[] destination, int destinationOffset, int count, int[] containerSet, int sourceOffset, byte[] mask, int maskOffset) {
			{
				byte dstAlpha, dstRed, dstGreen, dstBlue, dstRedPre, dstGreenPre, dstBluePre, srcAlpha, srcRed, srcGreen, srcBlue, srcRedPre, srcGreenPre, srcBluePre;
				int index = 0;
				for (; index < count; index++) {
					// A zero mask byte skips the pixel before any source or destination value is
					// read.
					if (mask[maskOffset + index] != 0) {
						srcAlpha = (byte)((containerSet[sourceOffset + index] >> 24) & 0xff);
						srcRed = (byte)((containerSet[sourceOffset + index] >> 16) & 0xff);
						srcGreen = (byte)((containerSet[sourceOffset + index] >> 8) & 0xff);
						srcBlue = (byte)(containerSet[sourceOffset + index] & 0xff);
						// A partial mask scales only the alpha here, before the colour channels
						// are multiplied, so they pick up the coverage through srcAlpha; for
						// example, alpha 255 with mask 128 gives (255 * 128 + 255) >> 8 = 128.
						if (mask[maskOffset + index] < 255) {
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						// With zero alpha the source adds nothing, so the destination pixel is
						// left as it was rather than rewritten.
						if (srcAlpha != 0) {
							// Adding 255 before the shift keeps the ends exact: 255 times 255
							// gives 65280 >> 8 = 255, and alpha 0 gives 255 >> 8 = 0.
							srcRedPre = (byte)((srcRed * srcAlpha + 255) >> 8);
							srcGreenPre = (byte)((srcGreen * srcAlpha + 255) >> 8);
							srcBluePre = (byte)((srcBlue * srcAlpha + 255) >> 8);
							dstAlpha = (byte)((destination[destinationOffset + index] >> 24) & 0xff);
							dstRed = (byte)((destination[destinationOffset + index] >> 16) & 0xff);
							dstGreen = (byte)((destination[destinationOffset + index] >> 8) & 0xff);
							dstBlue = (byte)(destination[destinationOffset + index] & 0xff);
							// Destination channels are multiplied by the destination alpha the
							// same way the source channels were, so both sides enter the formula
							// on the same scale.
							dstRedPre = (byte)((dstRed * dstAlpha + 255) >> 8);
							dstGreenPre = (byte)((dstGreen * dstAlpha + 255) >> 8);
							dstBluePre = (byte)((dstBlue * dstAlpha + 255) >> 8);
							// The inverse alphas weight the part of each side that the other does
							// not cover: the Sca * (1 - Da) and Dca * (1 - Sa) terms.
							byte dstInverse = (byte)(255 - dstAlpha);
							byte srcInverse = (byte)(255 - srcAlpha);
							// The branch is chosen by comparing twice the destination channel as
							// read with dstAlpha. Below it, the product form applies. Otherwise
							// the expanded form applies, which is Sa * Da - 2 * (Da - Dca) * (Sa -
							// Sca) + Sca * (1 - Da) + Dca * (1 - Sa) multiplied out with 255
							// standing for one. Only that second form adds 255 before the shift by
							// 8.
							dstRed = (byte)((2 * dstRed < dstAlpha ? 2 * srcRedPre * dstRedPre + srcRedPre * dstInverse + dstRedPre * srcInverse : (srcRedPre * (255 + dstAlpha) + dstRedPre * (255 + srcAlpha) - 2 * dstRedPre * srcRedPre - dstAlpha * srcAlpha + 255)) >> 8);
							dstGreen = (byte)((2 * dstGreen < dstAlpha ? 2 * srcGreenPre * dstGreenPre + srcGreenPre * dstInverse + dstGreenPre * srcInverse : (srcGreenPre * (255 + dstAlpha) + dstGreenPre * (255 + srcAlpha) - 2 * dstGreenPre * srcGreenPre - dstAlpha * srcAlpha + 255)) >> 8);
							dstBlue = (byte)((2 * dstBlue < dstAlpha ? 2 * srcBluePre * dstBluePre + srcBluePre * dstInverse + dstBluePre * srcInverse : (srcBluePre * (255 + dstAlpha) + dstBluePre * (255 + srcAlpha) - 2 * dstBluePre * srcBluePre - dstAlpha * srcAlpha + 255)) >> 8);
							// Result alpha is the union Sa + Da - Sa * Da; for 128 and 128 it is
							// 256 - ((16384 + 255) >> 8) = 256 - 64 = 192.
							dstAlpha = (byte)(srcAlpha + dstAlpha - ((srcAlpha * dstAlpha + 255) >> 8));
							// Repacks the four results into the same ARGB layout the pixel was
							// read from.
							destination[destinationOffset + index] = (dstAlpha << 24) + (dstRed << 16) + (dstGreen << 8) + dstBlue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same blend as the array overload, but every pixel takes one constant ARGB colour, and
		/// only its alpha varies per pixel through the mask.
		/// </summary>
		override internal void BlendFourChannel(int[] destination, int destinationOffset, int count, int containerSet, byte[] mask, int maskOffset) {
			{
				byte dstAlpha, dstRed, dstGreen, dstBlue, dstRedPre, dstGreenPre, dstBluePre, srcAlpha, srcRed, srcGreen, srcBlue, srcRedPre, srcGreenPre, srcBluePre;
				int index = 0;
				for (; index < count; index++) {
					if (mask[maskOffset + index] != 0) {
						// The constant colour is unpacked again on each masked pixel because the
						// mask step overwrites srcAlpha in the previous iteration.
						srcAlpha = (byte)((containerSet >> 24) & 0xff);
						srcRed = (byte)((containerSet >> 16) & 0xff);
						srcGreen = (byte)((containerSet >> 8) & 0xff);
						srcBlue = (byte)(containerSet & 0xff);
						if (mask[maskOffset + index] < 255) {
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						if (srcAlpha != 0) {
							srcRedPre = (byte)((srcRed * srcAlpha + 255) >> 8);
							srcGreenPre = (byte)((srcGreen * srcAlpha + 255) >> 8);
							srcBluePre = (byte)((srcBlue * srcAlpha + 255) >> 8);
							dstAlpha = (byte)((destination[destinationOffset + index] >> 24) & 0xff);
							dstRed = (byte)((destination[destinationOffset + index] >> 16) & 0xff);
							dstGreen = (byte)((destination[destinationOffset + index] >> 8) & 0xff);
							dstBlue = (byte)(destination[destinationOffset + index] & 0xff);
							dstRedPre = (byte)((dstRed * dstAlpha + 255) >> 8);
							dstGreenPre = (byte)((dstGreen * dstAlpha + 255) >> 8);
							dstBluePre = (byte)((dstBlue * dstAlpha + 255) >> 8);
							byte dstInverse = (byte)(255 - dstAlpha);
							byte srcInverse = (byte)(255 - srcAlpha);
							dstRed = (byte)((2 * dstRed < dstAlpha ? 2 * srcRedPre * dstRedPre + srcRedPre * dstInverse + dstRedPre * srcInverse : (srcRedPre * (255 + dstAlpha) + dstRedPre * (255 + srcAlpha) - 2 * dstRedPre * srcRedPre - dstAlpha * srcAlpha + 255)) >> 8);
							dstGreen = (byte)((2 * dstGreen < dstAlpha ? 2 * srcGreenPre * dstGreenPre + srcGreenPre * dstInverse + dstGreenPre * srcInverse : (srcGreenPre * (255 + dstAlpha) + dstGreenPre * (255 + srcAlpha) - 2 * dstGreenPre * srcGreenPre - dstAlpha * srcAlpha + 255)) >> 8);
							dstBlue = (byte)((2 * dstBlue < dstAlpha ? 2 * srcBluePre * dstBluePre + srcBluePre * dstInverse + dstBluePre * srcInverse : (srcBluePre * (255 + dstAlpha) + dstBluePre * (255 + srcAlpha) - 2 * dstBluePre * srcBluePre - dstAlpha * srcAlpha + 255)) >> 8);
							dstAlpha = (byte)(srcAlpha + dstAlpha - ((srcAlpha * dstAlpha + 255) >> 8));
							destination[destinationOffset + index] = (dstAlpha << 24) + (dstRed << 16) + (dstGreen << 8) + dstBlue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Both source and destination use four bytes per pixel in red, green, blue, alpha order,
		/// so pixel i starts at offset + 4 * i; the arithmetic is the same as in the packed int
		/// overloads.
		/// </summary>
		override internal void BlendFourChannel(byte[] destination, int destinationOffset, int count, byte[] containerSet, int sourceOffset, byte[] mask, int maskOffset) {
			{
				byte dstAlpha, dstRed, dstGreen, dstBlue, dstRedPre, dstGreenPre, dstBluePre, srcAlpha, srcRed, srcGreen, srcBlue, srcRedPre, srcGreenPre, srcBluePre;
				int index = 0;
				for (; index < count; index++) {
					if (mask[maskOffset + index] != 0) {
						// Alpha is the fourth byte here, unlike the packed ints, where it sits in
						// the top byte.
						srcRed = containerSet[sourceOffset + 4 * index];
						srcGreen = containerSet[sourceOffset + 4 * index + 1];
						srcBlue = containerSet[sourceOffset + 4 * index + 2];
						srcAlpha = containerSet[sourceOffset + 4 * index + 3];
						if (mask[maskOffset + index] < 255) {
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						if (srcAlpha != 0) {
							srcRedPre = (byte)((srcRed * srcAlpha + 255) >> 8);
							srcGreenPre = (byte)((srcGreen * srcAlpha + 255) >> 8);
							srcBluePre = (byte)((srcBlue * srcAlpha + 255) >> 8);
							dstRed = destination[destinationOffset + 4 * index];
							dstGreen = destination[destinationOffset + 4 * index + 1];
							dstBlue = destination[destinationOffset + 4 * index + 2];
							dstAlpha = destination[destinationOffset + 4 * index + 3];
							dstRedPre = (byte)((dstRed * dstAlpha + 255) >> 8);
							dstGreenPre = (byte)((dstGreen * dstAlpha + 255) >> 8);
							dstBluePre = (byte)((dstBlue * dstAlpha + 255) >> 8);
							byte dstInverse = (byte)(255 - dstAlpha);
							byte srcInverse = (byte)(255 - srcAlpha);
							dstRed = (byte)((2 * dstRed < dstAlpha ? 2 * srcRedPre * dstRedPre + srcRedPre * dstInverse + dstRedPre * srcInverse : (srcRedPre * (255 + dstAlpha) + dstRedPre * (255 + srcAlpha) - 2 * dstRedPre * srcRedPre - dstAlpha * srcAlpha + 255)) >> 8);
							dstGreen = (byte)((2 * dstGreen < dstAlpha ? 2 * srcGreenPre * dstGreenPre + srcGreenPre * dstInverse + dstGreenPre * srcInverse : (srcGreenPre * (255 + dstAlpha) + dstGreenPre * (255 + srcAlpha) - 2 * dstGreenPre * srcGreenPre - dstAlpha * srcAlpha + 255)) >> 8);
							dstBlue = (byte)((2 * dstBlue < dstAlpha ? 2 * srcBluePre * dstBluePre + srcBluePre * dstInverse + dstBluePre * srcInverse : (srcBluePre * (255 + dstAlpha) + dstBluePre * (255 + srcAlpha) - 2 * dstBluePre * srcBluePre - dstAlpha * srcAlpha + 255)) >> 8);
							dstAlpha = (byte)(srcAlpha + dstAlpha - ((srcAlpha * dstAlpha + 255) >> 8));
							// Writes the blended colour and the union alpha back into the same
							// four bytes it read.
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
		/// Blends a constant ARGB int source over an RGBA byte destination; the int is unpacked per
		/// pixel for the same reason as in the other constant overload.
		/// </summary>
		override internal void BlendFourChannel(byte[] destination, int destinationOffset, int count, int containerSet, byte[] mask, int maskOffset) {
			{
				byte dstAlpha, dstRed, dstGreen, dstBlue, dstRedPre, dstGreenPre, dstBluePre, srcAlpha, srcRed, srcGreen, srcBlue, srcRedPre, srcGreenPre, srcBluePre;
				int index = 0;
				for (; index < count; index++) {
					if (mask[maskOffset + index] != 0) {
						srcAlpha = (byte)((containerSet >> 24) & 0xff);
						srcRed = (byte)((containerSet >> 16) & 0xff);
						srcGreen = (byte)((containerSet >> 8) & 0xff);
						srcBlue = (byte)(containerSet & 0xff);
						if (mask[maskOffset + index] < 255) {
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						if (srcAlpha != 0) {
							srcRedPre = (byte)((srcRed * srcAlpha + 255) >> 8);
							srcGreenPre = (byte)((srcGreen * srcAlpha + 255) >> 8);
							srcBluePre = (byte)((srcBlue * srcAlpha + 255) >> 8);
							dstRed = destination[destinationOffset + 4 * index];
							dstGreen = destination[destinationOffset + 4 * index + 1];
							dstBlue = destination[destinationOffset + 4 * index + 2];
							dstAlpha = destination[destinationOffset + 4 * index + 3];
							dstRedPre = (byte)((dstRed * dstAlpha + 255) >> 8);
							dstGreenPre = (byte)((dstGreen * dstAlpha + 255) >> 8);
							dstBluePre = (byte)((dstBlue * dstAlpha + 255) >> 8);
							byte dstInverse = (byte)(255 - dstAlpha);
							byte srcInverse = (byte)(255 - srcAlpha);
							dstRed = (byte)((2 * dstRed < dstAlpha ? 2 * srcRedPre * dstRedPre + srcRedPre * dstInverse + dstRedPre * srcInverse : (srcRedPre * (255 + dstAlpha) + dstRedPre * (255 + srcAlpha) - 2 * dstRedPre * srcRedPre - dstAlpha * srcAlpha + 255)) >> 8);
							dstGreen = (byte)((2 * dstGreen < dstAlpha ? 2 * srcGreenPre * dstGreenPre + srcGreenPre * dstInverse + dstGreenPre * srcInverse : (srcGreenPre * (255 + dstAlpha) + dstGreenPre * (255 + srcAlpha) - 2 * dstGreenPre * srcGreenPre - dstAlpha * srcAlpha + 255)) >> 8);
							dstBlue = (byte)((2 * dstBlue < dstAlpha ? 2 * srcBluePre * dstBluePre + srcBluePre * dstInverse + dstBluePre * srcInverse : (srcBluePre * (255 + dstAlpha) + dstBluePre * (255 + srcAlpha) - 2 * dstBluePre * srcBluePre - dstAlpha * srcAlpha + 255)) >> 8);
							dstAlpha = (byte)(srcAlpha + dstAlpha - ((srcAlpha * dstAlpha + 255) >> 8));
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
		/// The destination is three bytes per pixel (red, green, blue) with no alpha stored, while
		/// the source keeps four bytes per pixel with alpha last, so the two arrays advance at 3 *
		/// i and 4 * i.
		/// </summary>
		override internal void BlendThreeChannel(byte[] destination, int destinationOffset, int count, byte[] containerSet, int sourceOffset, byte[] mask, int maskOffset) {
			// The destination is treated as fully opaque: dstInverse becomes 0, which drops the
			// Sca * (1 - Da) term, and its channels are used as read without being multiplied by
			// an alpha.
			byte dstAlpha = 255;
			{
				byte dstRed, dstGreen, dstBlue, srcAlpha, srcRed, srcGreen, srcBlue;
				int index = 0;
				for (; index < count; index++) {
					if (mask[maskOffset + index] != 0) {
						srcRed = containerSet[sourceOffset + 4 * index];
						srcGreen = containerSet[sourceOffset + 4 * index + 1];
						srcBlue = containerSet[sourceOffset + 4 * index + 2];
						srcAlpha = containerSet[sourceOffset + 4 * index + 3];
						// Source channels are multiplied by their alpha in place, before the mask,
						// so the mask step and the blend both work on the multiplied values.
						srcRed = (byte)((srcRed * srcAlpha + 255) >> 8);
						srcGreen = (byte)((srcGreen * srcAlpha + 255) >> 8);
						srcBlue = (byte)((srcBlue * srcAlpha + 255) >> 8);
						// Here coverage scales all four channels of the premultiplied source.
						if (mask[maskOffset + index] < 255) {
							srcRed = (byte)((srcRed * mask[maskOffset + index] + 255) >> 8);
							srcGreen = (byte)((srcGreen * mask[maskOffset + index] + 255) >> 8);
							srcBlue = (byte)((srcBlue * mask[maskOffset + index] + 255) >> 8);
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						if (srcAlpha != 0) {
							// Opaque source red 200 over destination 100: the source stays (200 *
							// 255 + 255) >> 8 = 200, and 2 * 100 < 255 picks the product branch,
							// giving (2 * 200 * 100) >> 8 = 156. Source 100 over destination 200
							// takes the other branch, giving (65025 - 2 * 55 * 155 + 255) >> 8 =
							// 188.
							dstRed = destination[destinationOffset + 3 * index];
							dstGreen = destination[destinationOffset + 3 * index + 1];
							dstBlue = destination[destinationOffset + 3 * index + 2];
							byte dstInverse = (byte)(255 - dstAlpha);
							byte srcInverse = (byte)(255 - srcAlpha);
							int alphaProduct = srcAlpha * dstAlpha;
							// The upper branch rewrites the formula in terms of (dstAlpha - d) and
							// (srcAlpha - s) instead of the form used in BlendFourChannel.
							// Premultiplied channels stay at or below the scaled alpha, so
							// (srcAlpha - s) is never negative.
							dstRed = (byte)((2 * dstRed < dstAlpha ? 2 * srcRed * dstRed + srcRed * dstInverse + dstRed * srcInverse : (alphaProduct - 2 * (dstAlpha - dstRed) * (srcAlpha - srcRed) + srcRed * dstInverse + dstRed * srcInverse + 255)) >> 8);
							dstGreen = (byte)((2 * dstGreen < dstAlpha ? 2 * srcGreen * dstGreen + srcGreen * dstInverse + dstGreen * srcInverse : (alphaProduct - 2 * (dstAlpha - dstGreen) * (srcAlpha - srcGreen) + srcGreen * dstInverse + dstGreen * srcInverse + 255)) >> 8);
							dstBlue = (byte)((2 * dstBlue < dstAlpha ? 2 * srcBlue * dstBlue + srcBlue * dstInverse + dstBlue * srcInverse : (alphaProduct - 2 * (dstAlpha - dstBlue) * (srcAlpha - srcBlue) + srcBlue * dstInverse + dstBlue * srcInverse + 255)) >> 8);
							// Only the colour bytes are written, since the opaque destination has
							// no alpha to update.
							destination[destinationOffset + 3 * index] = dstRed;
							destination[destinationOffset + 3 * index + 1] = dstGreen;
							destination[destinationOffset + 3 * index + 2] = dstBlue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Blends a constant ARGB int source over an opaque RGB byte destination; otherwise it
		/// matches the array overload above.
		/// </summary>
		override internal void BlendThreeChannel(byte[] destination, int destinationOffset, int count, int containerSet, byte[] mask, int maskOffset) {
			byte dstAlpha = 255;
			{
				byte dstRed, dstGreen, dstBlue, srcAlpha, srcRed, srcGreen, srcBlue;
				int index = 0;
				for (; index < count; index++) {
					if (mask[maskOffset + index] != 0) {
						// Unpacked per pixel because both the alpha multiply and the mask step
						// overwrite these locals.
						srcAlpha = (byte)((containerSet >> 24) & 0xff);
						srcRed = (byte)((containerSet >> 16) & 0xff);
						srcGreen = (byte)((containerSet >> 8) & 0xff);
						srcBlue = (byte)(containerSet & 0xff);
						srcRed = (byte)((srcRed * srcAlpha + 255) >> 8);
						srcGreen = (byte)((srcGreen * srcAlpha + 255) >> 8);
						srcBlue = (byte)((srcBlue * srcAlpha + 255) >> 8);
						if (mask[maskOffset + index] < 255) {
							srcRed = (byte)((srcRed * mask[maskOffset + index] + 255) >> 8);
							srcGreen = (byte)((srcGreen * mask[maskOffset + index] + 255) >> 8);
							srcBlue = (byte)((srcBlue * mask[maskOffset + index] + 255) >> 8);
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						if (srcAlpha != 0) {
							dstRed = destination[destinationOffset + 3 * index];
							dstGreen = destination[destinationOffset + 3 * index + 1];
							dstBlue = destination[destinationOffset + 3 * index + 2];
							byte dstInverse = (byte)(255 - dstAlpha);
							byte srcInverse = (byte)(255 - srcAlpha);
							int alphaProduct = srcAlpha * dstAlpha;
							dstRed = (byte)((2 * dstRed < dstAlpha ? 2 * srcRed * dstRed + srcRed * dstInverse + dstRed * srcInverse : (alphaProduct - 2 * (dstAlpha - dstRed) * (srcAlpha - srcRed) + srcRed * dstInverse + dstRed * srcInverse + 255)) >> 8);
							dstGreen = (byte)((2 * dstGreen < dstAlpha ? 2 * srcGreen * dstGreen + srcGreen * dstInverse + dstGreen * srcInverse : (alphaProduct - 2 * (dstAlpha - dstGreen) * (srcAlpha - srcGreen) + srcGreen * dstInverse + dstGreen * srcInverse + 255)) >> 8);
							dstBlue = (byte)((2 * dstBlue < dstAlpha ? 2 * srcBlue * dstBlue + srcBlue * dstInverse + dstBlue * srcInverse : (alphaProduct - 2 * (dstAlpha - dstBlue) * (srcAlpha - srcBlue) + srcBlue * dstInverse + dstBlue * srcInverse + 255)) >> 8);
							destination[destinationOffset + 3 * index] = dstRed;
							destination[destinationOffset + 3 * index + 1] = dstGreen;
							destination[destinationOffset + 3 * index + 2] = dstBlue;
						}
					}
				}
			}
		}

		/// <summary>
		/// The gray destination is one byte per pixel and opaque; the source is two bytes per
		/// pixel, gray then alpha, so pixel i reads sourceOffset + 2 * i and writes
		/// destinationOffset + i.
		/// </summary>
		override internal void BlendGray(byte[] destination, int destinationOffset, int count, byte[] containerSet, int sourceOffset, byte[] mask, int maskOffset) {
			byte dstAlpha = 255;
			{
				byte dstGray, srcAlpha, srcGray;
				int index = 0;
				for (; index < count; index++) {
					if (mask[maskOffset + index] != 0) {
						srcGray = containerSet[sourceOffset + 2 * index];
						srcAlpha = containerSet[sourceOffset + 2 * index + 1];
						// The gray value is multiplied by alpha and then mask-scaled, like the RGB
						// channels of BlendThreeChannel, before the same single-channel overlay.
						srcGray = (byte)((srcGray * srcAlpha + 255) >> 8);
						if (mask[maskOffset + index] < 255) {
							srcGray = (byte)((srcGray * mask[maskOffset + index] + 255) >> 8);
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						if (srcAlpha != 0) {
							dstGray = destination[destinationOffset + index];
							byte dstInverse = (byte)(255 - dstAlpha);
							byte srcInverse = (byte)(255 - srcAlpha);
							int alphaProduct = srcAlpha * dstAlpha;
							// With dstAlpha fixed at 255, this is the per-channel formula of the
							// three-channel methods; for example, opaque source gray 255 over
							// destination gray 0 takes the product branch and gives 0, so black
							// stays black.
							dstGray = (byte)((2 * dstGray < dstAlpha ? 2 * srcGray * dstGray + srcGray * dstInverse + dstGray * srcInverse : (alphaProduct - 2 * (dstAlpha - dstGray) * (srcAlpha - srcGray) + srcGray * dstInverse + dstGray * srcInverse + 255)) >> 8);
							destination[destinationOffset + index] = dstGray;
						}
					}
				}
			}
		}

		/// <summary>
		/// The constant source is a packed int with alpha in bits 8 to 15 and gray in bits 0 to 7;
		/// higher bits are not read.
		/// </summary>
		override internal void BlendGray(byte[] destination, int destinationOffset, int count, int containerSet, byte[] mask, int maskOffset) {
			byte dstAlpha = 255;
			{
				byte dstGray, srcAlpha, srcGray;
				int index = 0;
				for (; index < count; index++) {
					if (mask[maskOffset + index] != 0) {
						// Unpacked on each pixel because the alpha multiply and mask steps
						// overwrite srcGray and srcAlpha.
						srcAlpha = (byte)((containerSet >> 8) & 0xff);
						srcGray = (byte)(containerSet & 0xff);
						srcGray = (byte)((srcGray * srcAlpha + 255) >> 8);
						if (mask[maskOffset + index] < 255) {
							srcGray = (byte)((srcGray * mask[maskOffset + index] + 255) >> 8);
							srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
						}
						if (srcAlpha != 0) {
							dstGray = destination[destinationOffset + index];
							byte dstInverse = (byte)(255 - dstAlpha);
							byte srcInverse = (byte)(255 - srcAlpha);
							int alphaProduct = srcAlpha * dstAlpha;
							dstGray = (byte)((2 * dstGray < dstAlpha ? 2 * srcGray * dstGray + srcGray * dstInverse + dstGray * srcInverse : (alphaProduct - 2 * (dstAlpha - dstGray) * (srcAlpha - srcGray) + srcGray * dstInverse + dstGray * srcInverse + 255)) >> 8);
							destination[destinationOffset + index] = dstGray;
						}
					}
				}
			}
		}
	}
}
