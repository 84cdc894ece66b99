/*
 * Blends source colours into destination pixels with the soft light formula, one covered pixel at
 * a time. The four overloads share the same arithmetic and differ only in layout, packed ARGB ints
 * or R, G, B, A bytes, and in whether the source is a row of pixels or one colour. For each pixel
 * the coverage byte scales the source channels to 0..1. Each destination channel is weighed
 * against the destination alpha, one of three cases gives the new channel, and alpha becomes the
 * union of both alphas.
 */
using System;

using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Blender that applies the soft light blend mode.
	/// </summary>
	internal class SoftLightBlender : Blender
	{
		/// <summary>
		/// Creates soft light blender.
		/// </summary>
		public SoftLightBlender()
		{
		}

		/// <summary>
		/// Per-pixel overload on packed ARGB ints: source and destination both hold alpha in the
		/// top byte and blue in the lowest.
		/// </summary>
		internal override void BlendFourChannel(int[] destination, int destinationOffset, int count, int[] containerSet, int sourceOffset, byte[] mask, int maskOffset)
		{
			// Each overload walks count pixels; a zero mask byte leaves the pixel untouched,
			// so only covered pixels are ever read or written.
			for (int j = 0; j < count; j++)
			{
				if (mask[maskOffset + j] != 0)
				{
					byte k = (byte)((containerSet[sourceOffset + j] >> 24) & 0xff);
					// Next color
					byte r2 = (byte)((containerSet[sourceOffset + j] >> 16) & 0xff);
					byte g2 = (byte)((containerSet[sourceOffset + j] >> 8) & 0xff);
					byte b2 = (byte)(containerSet[sourceOffset + j] & 0xff);
					// Dividing by 65025 (255 squared) applies the coverage and normalises in one
					// step: red 200 at coverage 128 gives 25600 / 65025, about 0.394.
					double r2d = (r2 * mask[maskOffset + j]) / 65025.0;
					double g2d = (g2 * mask[maskOffset + j]) / 65025.0;
					double b2d = (b2 * mask[maskOffset + j]) / 65025.0;
					double a2 = (k * mask[maskOffset + j]) / 65025.0;

					// A source alpha of zero leaves the destination pixel as it is.
					if (a2 > 0)
					{
						// Stored color
						byte a;
						byte r;
						byte g;
						byte b;

						a = (byte)((destination[destinationOffset + j] >> 24) & 0xff);
						r = (byte)((destination[destinationOffset + j] >> 16) & 0xff);
						g = (byte)((destination[destinationOffset + j] >> 8) & 0xff);
						b = (byte)(destination[destinationOffset + j] & 0xff);

						double rd = r / 255.0;
						double gd = g / 255.0;
						double bd = b / 255.0;

						// A transparent destination counts as alpha 1 of 255, so the rd / ad
						// ratios below never divide by zero.
						int aInt = a == 0 ? 1 : a;

						double ad = aInt / 255.0;

						// multiply alpha from brush color with alpha from texture and alpha from image
						if (mask[maskOffset + j] < 255)
							k = (byte)((k * mask[maskOffset + j] + 255) >> 8); // * mask[ip] / 255 rounding

						// setup return color

						if (2 * r2d < a2)
							rd = (rd * (a2 + (1d - rd / ad) * (2d * r2d - a2)) + r2d * (1d - ad) + (rd * (1d - a2)));
						else if ((8d * rd) <= ad)
							rd = (rd * (a2 + (1d - rd / ad) * (2d * r2d - a2) * (3d - 8d * rd / ad)) + r2d * (1d - ad) + (rd * (1d - a2)));
						else
							rd = (rd * a2 + ((Math.Sqrt(rd / ad) * ad) - rd) * (2d * r2d - a2) + r2d * (1d - ad) + (rd * (1d - a2)));

						// As for red above, each channel takes one of three cases: a source
						// channel under half the source alpha, else a destination channel at most
						// an eighth of the destination alpha, else the square-root case. The last
						// two terms add what each side's alpha leaves uncovered. With full alphas,
						// destination 0.5 and source 0.25, the first case gives 0.5 * (1 + 0.5 *
						// (0.5 - 1)) = 0.375.
						if (2 * g2d < a2)
							gd = (gd * (a2 + (1d - gd / ad) * (2d * g2d - a2)) + g2d * (1d - ad) + (gd * (1d - a2)));
						else if ((8d * gd) <= ad)
							gd = (gd * (a2 + (1d - gd / ad) * (2d * g2d - a2) * (3d - 8d * gd / ad)) + g2d * (1d - ad) + (gd * (1d - a2)));
						else
							gd = (gd * a2 + ((Math.Sqrt(gd / ad) * ad) - gd) * (2d * g2d - a2) + g2d * (1d - ad) + (gd * (1d - a2)));

						if (2 * b2d < a2)
							bd = (bd * (a2 + (1d - bd / ad) * (2d * b2d - a2)) + b2d * (1d - ad) + (bd * (1d - a2)));
						else if ((8d * bd) <= ad)
							bd = (bd * (a2 + (1d - bd / ad) * (2d * b2d - a2) * (3d - 8d * bd / ad)) + b2d * (1d - ad) + (bd * (1d - a2)));
						else
							bd = (bd * a2 + ((Math.Sqrt(bd / ad) * ad) - bd) * (2d * b2d - a2) + b2d * (1d - ad) + (bd * (1d - a2)));

						// Back to 0..255 with rounding: 0.375 gives 96.
						r = (byte)(((rd) * 255) + 0.5d);
						g = (byte)(((gd) * 255) + 0.5d);
						b = (byte)(((bd) * 255) + 0.5d);

						// pre multiply
						a = (byte)(k + a - ((k * a + 255) >> 8));


						// The alpha above is k + a - k * a / 255 in integers: k = 128 and a = 128
						// give 128 + 128 - 64 = 192.
						destination[destinationOffset + j] = (a << 24) + (r << 16) + (g << 8) + b;

					}
				}
			}
		}

		/// <summary>
		/// Single-colour overload on packed ARGB ints; the colour is unpacked once because it
		/// serves every pixel.
		/// </summary>
		internal override void BlendFourChannel(int[] destination, int destinationOffset, int count, int containerSet, byte[] mask, int maskOffset)
		{
			byte r;
			byte g;
			byte b;
			byte a;

			byte a2s = (byte)((containerSet >> 24) & 0xff);
			byte r2s = (byte)((containerSet >> 16) & 0xff);
			byte g2s = (byte)((containerSet >> 8) & 0xff);
			byte b2s = (byte)(containerSet & 0xff);

			for (int j = 0; j < count; j++)
			{
				if (mask[maskOffset + j] != 0)
				{
					// Fresh copies for each pixel, because a2 is reduced by the coverage below and
					// would otherwise shrink again on every later pixel.
					byte r2 = r2s;
					byte g2 = g2s;
					byte b2 = b2s;
					byte a2 = a2s;

					double r2d = (r2 * mask[maskOffset + j]) / 65025.0;
					double g2d = (g2 * mask[maskOffset + j]) / 65025.0;
					double b2d = (b2 * mask[maskOffset + j]) / 65025.0;
					double a2d = (a2 * mask[maskOffset + j]) / 65025.0;

					// Coverage is already known to be non-zero, so a2d is zero only when the
					// colour's own alpha is zero.
					if (a2d > 0)
					{

						// read current color
						a = (byte)((destination[destinationOffset + j] >> 24) & 0xff);
						r = (byte)((destination[destinationOffset + j] >> 16) & 0xff);
						g = (byte)((destination[destinationOffset + j] >> 8) & 0xff);
						b = (byte)(destination[destinationOffset + j] & 0xff);

						double rd = r / 255.0;
						double gd = g / 255.0;
						double bd = b / 255.0;

						int aInt = a == 0 ? 1 : a;

						double ad = aInt / 255.0;

						// multiply alpha from brush color with alpha from texture and alpha from image
						if (mask[maskOffset + j] < 255)
							a2 = (byte)((a2 * mask[maskOffset + j] + 255) >> 8); // * mask[ip] / 255 rounding



						// Square-root case with full alphas, destination 0.25 and source 0.75: 8 *
						// 0.25 exceeds 1, so the result is 0.25 + (0.5 - 0.25) * (1.5 - 1) =
						// 0.375.
						if (2 * r2d < a2d)
							rd = (rd * (a2d + (1d - rd / ad) * (2d * r2d - a2d)) + r2d * (1d - ad) + (rd * (1d - a2d)));
						else if ((8d * rd) <= ad)
							rd = (rd * (a2d + (1d - rd / ad) * (2d * r2d - a2d) * (3d - 8d * rd / ad)) + r2d * (1d - ad) + (rd * (1d - a2d)));
						else
							rd = (rd * a2d + ((Math.Sqrt(rd / ad) * ad) - rd) * (2d * r2d - a2d) + r2d * (1d - ad) + (rd * (1d - a2d)));

						if (2 * g2d < a2d)
							gd = (gd * (a2d + (1d - gd / ad) * (2d * g2d - a2d)) + g2d * (1d - ad) + (gd * (1d - a2d)));
						else if ((8d * gd) <= ad)
							gd = (gd * (a2d + (1d - gd / ad) * (2d * g2d - a2d) * (3d - 8d * gd / ad)) + g2d * (1d - ad) + (gd * (1d - a2d)));
						else
							gd = (gd * a2d + ((Math.Sqrt(gd / ad) * ad) - gd) * (2d * g2d - a2d) + g2d * (1d - ad) + (gd * (1d - a2d)));

						if (2 * b2d < a2d)
							bd = (bd * (a2d + (1d - bd / ad) * (2d * b2d - a2d)) + b2d * (1d - ad) + (bd * (1d - a2d)));
						else if ((8d * bd) <= ad)
							bd = (bd * (a2d + (1d - bd / ad) * (2d * b2d - a2d) * (3d - 8d * bd / ad)) + b2d * (1d - ad) + (bd * (1d - a2d)));
						else
							bd = (bd * a2d + ((Math.Sqrt(bd / ad) * ad) - bd) * (2d * b2d - a2d) + b2d * (1d - ad) + (bd * (1d - a2d)));

						r = (byte)(((rd) * 255) + 0.5d);
						g = (byte)(((gd) * 255) + 0.5d);
						b = (byte)(((bd) * 255) + 0.5d);

						// pre multiply
						a = (byte)(a2 + a - ((a2 * a + 255) >> 8));


						// Stored alpha follows coverage: a2 = 200 at coverage 128 becomes (25600 +
						// 255) >> 8 = 100, and with destination alpha 128 the union is 100 + 128 -
						// 50 = 178.
						destination[destinationOffset + j] = (a << 24) + (r << 16) + (g << 8) + b;
					}
				}
			}
		}

		/// <summary>
		/// Per-pixel overload on byte arrays: each pixel is four bytes in R, G, B, A order in both
		/// source and destination, so pixel j starts at offset 4 * j.
		/// </summary>
		internal override void BlendFourChannel(byte[] destination, int destinationOffset, int count, byte[] containerSet, int sourceOffset, byte[] mask, int maskOffset)
		{
			for (int j = 0; j < count; j++)
			{
				if (mask[maskOffset + j] != 0)
				{
					byte r2 = containerSet[sourceOffset + (j * 4)];
					byte g2 = containerSet[sourceOffset + (j * 4) + 1];
					byte b2 = containerSet[sourceOffset + (j * 4) + 2];
					byte a2 = containerSet[sourceOffset + (j * 4) + 3];

					double r2d = (r2 * mask[maskOffset + j]) / 65025.0;
					double g2d = (g2 * mask[maskOffset + j]) / 65025.0;
					double b2d = (b2 * mask[maskOffset + j]) / 65025.0;
					double a2d = (a2 * mask[maskOffset + j]) / 65025.0;

					if (a2d > 0)
					{
						// Stored color
						byte r;
						byte g;
						byte b;
						byte a;

						r = destination[destinationOffset + (j * 4)];
						g = destination[destinationOffset + (j * 4) + 1];
						b = destination[destinationOffset + (j * 4) + 2];
						a = destination[destinationOffset + (j * 4) + 3];

						double rd = r / 255.0;
						double gd = g / 255.0;
						double bd = b / 255.0;

						int aInt = a == 0 ? 1 : a;

						double ad = aInt / 255.0;

						// multiply alpha from brush color with alpha from texture and alpha from image
						if (mask[maskOffset + j] < 255)
							a2 = (byte)((a2 * mask[maskOffset + j] + 255) >> 8); // * mask[ip] / 255 rounding

						// setup return color

						if (2 * r2d < a2d)
							rd = (rd * (a2d + (1d - rd / ad) * (2d * r2d - a2d)) + r2d * (1d - ad) + (rd * (1d - a2d)));
						else if ((8d * rd) <= ad)
							rd = (rd * (a2d + (1d - rd / ad) * (2d * r2d - a2d) * (3d - 8d * rd / ad)) + r2d * (1d - ad) + (rd * (1d - a2d)));
						else
							rd = (rd * a2d + ((Math.Sqrt(rd / ad) * ad) - rd) * (2d * r2d - a2d) + r2d * (1d - ad) + (rd * (1d - a2d)));

						// The middle case applies to a destination channel at most an eighth of
						// its alpha and scales the first case's correction term by (3 - 8 * gd /
						// ad) instead of taking a square root.
						if (2 * g2d < a2d)
							gd = (gd * (a2d + (1d - gd / ad) * (2d * g2d - a2d)) + g2d * (1d - ad) + (gd * (1d - a2d)));
						else if ((8d * gd) <= ad)
							gd = (gd * (a2d + (1d - gd / ad) * (2d * g2d - a2d) * (3d - 8d * gd / ad)) + g2d * (1d - ad) + (gd * (1d - a2d)));
						else
							gd = (gd * a2d + ((Math.Sqrt(gd / ad) * ad) - gd) * (2d * g2d - a2d) + g2d * (1d - ad) + (gd * (1d - a2d)));

						if (2 * b2d < a2d)
							bd = (bd * (a2d + (1d - bd / ad) * (2d * b2d - a2d)) + b2d * (1d - ad) + (bd * (1d - a2d)));
						else if ((8d * bd) <= ad)
							bd = (bd * (a2d + (1d - bd / ad) * (2d * b2d - a2d) * (3d - 8d * bd / ad)) + b2d * (1d - ad) + (bd * (1d - a2d)));
						else
							bd = (bd * a2d + ((Math.Sqrt(bd / ad) * ad) - bd) * (2d * b2d - a2d) + b2d * (1d - ad) + (bd * (1d - a2d)));

						r = (byte)(((rd) * 255) + 0.5d);
						g = (byte)(((gd) * 255) + 0.5d);
						b = (byte)(((bd) * 255) + 0.5d);

						// pre multiply 
						a = (byte)(a2 + a - ((a2 * a + 255) >> 8));

						// Alpha is written last here, unlike the int overloads where it sits in
						// the top byte.
						destination[destinationOffset + (j * 4)] = r;
						destination[destinationOffset + (j * 4) + 1] = g;
						destination[destinationOffset + (j * 4) + 2] = b;
						destination[destinationOffset + (j * 4) + 3] = a;


					}
				}
			}
		}

		/// <summary>
		/// One packed ARGB colour onto an R, G, B, A byte destination: the int is unpacked once,
		/// then each result is written byte by byte.
		/// </summary>
		internal override void BlendFourChannel(byte[] destination, int destinationOffset, int count, int containerSet, byte[] mask, int maskOffset)
		{
			byte r;
			byte g;
			byte b;
			byte a;

			byte a2 = (byte)((containerSet >> 24) & 0xff);
			byte r2 = (byte)((containerSet >> 16) & 0xff);
			byte g2 = (byte)((containerSet >> 8) & 0xff);
			byte b2 = (byte)(containerSet & 0xff);

			for (int j = 0; j < count; j++)
			{
				if (mask[maskOffset + j] != 0)
				{
					double r2d = (r2 * mask[maskOffset + j]) / 65025.0;
					double g2d = (g2 * mask[maskOffset + j]) / 65025.0;
					double b2d = (b2 * mask[maskOffset + j]) / 65025.0;
					double a2d = (a2 * mask[maskOffset + j]) / 65025.0;

					if (a2d > 0)
					{

						// read current color
						r = destination[destinationOffset + (j * 4)];
						g = destination[destinationOffset + (j * 4) + 1];
						b = destination[destinationOffset + (j * 4) + 2];
						a = destination[destinationOffset + (j * 4) + 3];

						double rd = r / 255.0;
						double gd = g / 255.0;
						double bd = b / 255.0;

						int aInt = a == 0 ? 1 : a;

						double ad = aInt / 255.0;

						// multiply alpha from brush color with alpha from texture and alpha from image
						byte a2m = a2;
						// A separate a2m keeps a2 fixed across pixels, since a2 is unpacked only
						// once before the loop.
						if (mask[maskOffset + j] < 255)
							a2m = (byte)((a2m * mask[maskOffset + j] + 255) >> 8); // * mask[ip] / 255 rounding


						// Colour channels use a2d, the coverage-scaled alpha as a double, while
						// the stored alpha uses the byte a2m.
						if (2 * r2d < a2d)
							rd = (rd * (a2d + (1d - rd / ad) * (2d * r2d - a2d)) + r2d * (1d - ad) + (rd * (1d - a2d)));
						else if ((8d * rd) <= ad)
							rd = (rd * (a2d + (1d - rd / ad) * (2d * r2d - a2d) * (3d - 8d * rd / ad)) + r2d * (1d - ad) + (rd * (1d - a2d)));
						else
							rd = (rd * a2d + ((Math.Sqrt(rd / ad) * ad) - rd) * (2d * r2d - a2d) + r2d * (1d - ad) + (rd * (1d - a2d)));

						if (2 * g2d < a2d)
							gd = (gd * (a2d + (1d - gd / ad) * (2d * g2d - a2d)) + g2d * (1d - ad) + (gd * (1d - a2d)));
						else if ((8d * gd) <= ad)
							gd = (gd * (a2d + (1d - gd / ad) * (2d * g2d - a2d) * (3d - 8d * gd / ad)) + g2d * (1d - ad) + (gd * (1d - a2d)));
						else
							gd = (gd * a2d + ((Math.Sqrt(gd / ad) * ad) - gd) * (2d * g2d - a2d) + g2d * (1d - ad) + (gd * (1d - a2d)));

						if (2 * b2d < a2d)
							bd = (bd * (a2d + (1d - bd / ad) * (2d * b2d - a2d)) + b2d * (1d - ad) + (bd * (1d - a2d)));
						else if ((8d * bd) <= ad)
							bd = (bd * (a2d + (1d - bd / ad) * (2d * b2d - a2d) * (3d - 8d * bd / ad)) + b2d * (1d - ad) + (bd * (1d - a2d)));
						else
							bd = (bd * a2d + ((Math.Sqrt(bd / ad) * ad) - bd) * (2d * b2d - a2d) + b2d * (1d - ad) + (bd * (1d - a2d)));

						r = (byte)(((rd) * 255) + 0.5d);
						g = (byte)(((gd) * 255) + 0.5d);
						b = (byte)(((bd) * 255) + 0.5d);

						// pre multiply
						a = (byte)(a2m + a - ((a2m * a + 255) >> 8));

						destination[destinationOffset + (j * 4)] = r;
						destination[destinationOffset + (j * 4) + 1] = g;
						destination[destinationOffset + (j * 4) + 2] = b;
						destination[destinationOffset + (j * 4) + 3] = a;
					}
				}
			}
		}
	}
}
