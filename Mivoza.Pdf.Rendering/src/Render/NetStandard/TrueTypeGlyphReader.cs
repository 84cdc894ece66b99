/*
 * Turns a TrueType glyph from the font's glyf data into GraphicPath outlines scaled to the em.
 * ReadGlyph validates the index against the offsets table, reads the contour count and sends the
 * glyph to ReadSimpleGlyph or ReadCompositeGlyph. ReadCompositeGlyph reads each component's
 * transform and hands the component to ReadSimpleGlyph, which decodes flags and coordinates and
 * calls BuildContourPath to turn them into lines and curves. Every number read goes through one
 * scratch buffer held by the instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Services;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Reads glyph outlines from one TrueTypeFontProgram, using its Offsets, GlyphData and
	/// UnitsPerEm.
	/// </summary>
	internal class TrueTypeGlyphReader
	{
		/// <summary>
		/// Scratch buffer passed to every PdfNumberReader call, so all reads on an instance share
		/// it.
		/// </summary>
		private byte[] numberBuffer;

		private TrueTypeFontProgram font;

		internal TrueTypeGlyphReader(TrueTypeFontProgram fontProgram)
		{
			font = fontProgram;
			this.numberBuffer = new byte[32];
		}

		/// <summary>
		/// Reads the outline of a glyph, simple or composite, in units of the em. An empty glyph
		/// (no data in the glyf table) gives an empty outline.
		/// </summary>
		internal GlyphDefinition ReadGlyph(int glyphIndex)
		{
			GlyphDefinition glyph = new GlyphDefinition();
			uint[] offsets = font.Offsets;
			// A glyph whose start offset is not below the next glyph's offset has no outline data,
			// so the empty GlyphDefinition is returned.
			if (glyphIndex < 0 || glyphIndex + 1 >= offsets.Length || offsets[glyphIndex] >= offsets[glyphIndex + 1])
			{
				return glyph;
			}
			Stream data = new MemoryStream(font.GlyphData);
			data.Seek(offsets[glyphIndex], SeekOrigin.Begin);
			// A negative contour count marks a composite glyph.
			short contours = PdfNumberReader.ReadShort(data, this.numberBuffer);
			if (contours < 0)
			{
				ReadCompositeGlyph(data, offsets, glyph);
			}
			else
			{
				ReadSimpleGlyph(data, offsets, glyphIndex, glyph, null);
			}
			// Maps font units to em units, e.g. with UnitsPerEm 2048 a coordinate of 1024 becomes
			// 0.5.
			double scale = 1.0 / font.UnitsPerEm;
			foreach (GraphicPath path in glyph.Paths)
			{
				path.Transform(new PdfMatrix(scale, 0, 0, scale, 0, 0));
			}
			return glyph;
		}

		/// <summary>
		/// Decodes one simple glyph and adds its outline as one path to glyph.Paths, first applying
		/// transform if one is given. It seeks to the glyph's offset itself, so it does not depend
		/// on where the stream was left. A glyph with zero, negative or more than 128 contours adds
		/// nothing, so composite components that are themselves composite are skipped.
		/// </summary>
		private void ReadSimpleGlyph(Stream stream, uint[] glyphOffsets, int glyphIndex, GlyphDefinition glyph, PdfMatrix transform)
		{
			if (glyphIndex < 0 || glyphIndex >= glyphOffsets.Length)
			{
				return;
			}
			stream.Seek(glyphOffsets[glyphIndex], SeekOrigin.Begin);
			short num = PdfNumberReader.ReadShort(stream, this.numberBuffer);
			if (0 >= num || num > 128)
			{
				return;
			}
			// Skips the four bounding-box values.
			PdfNumberReader.ReadShort(stream, this.numberBuffer);
			PdfNumberReader.ReadShort(stream, this.numberBuffer);
			PdfNumberReader.ReadShort(stream, this.numberBuffer);
			PdfNumberReader.ReadShort(stream, this.numberBuffer);
			// These four points are appended after the outline points and go through the same
			// shift and transform.
			PdfPoint[] array = new PdfPoint[4]
			{
				new PdfPoint(),
				new PdfPoint(),
				new PdfPoint(),
				new PdfPoint()
			};
			int num2 = 0;
			ushort[] array2 = new ushort[num];
			for (num2 = 0; num2 < num; num2 = checked(num2 + 1))
			{
				array2[num2] = PdfNumberReader.ReadUShort(stream, this.numberBuffer);
			}

			// Skips the instruction bytes, whose length comes just before them.
			int index = PdfNumberReader.ReadUShort(stream, this.numberBuffer);
			stream.Seek(index, SeekOrigin.Current);
			// The last contour's end index plus one is the point count, e.g. end points {3, 9}
			// give 10 points.
			int num5 = checked(array2[array2.Length - 1] + 1);
			PdfPoint[] array3 = new PdfPoint[checked(num5 + 4)];
			byte[] array4 = new byte[checked(num5 + 4)];
			num2 = 0;
			while (num2 < num5)
			{
				byte b = (byte)PdfNumberReader.ReadByte(stream);
				array4[num2] = b;
				array3[num2] = new PdfPoint();
				if ((array4[num2] & 8) == 8)
				{
					byte b5;
					// With the repeat bit (8), the next byte says how many more points reuse this
					// flag, e.g. a count of 3 applies the flag to 4 points in all. num2 may run
					// past the point count, but only indices inside it are written.
					for (b5 = (byte)PdfNumberReader.ReadByte(stream); b5 > 0; b5 = checked((byte)unchecked((int)b5 - 1)))
					{
						num2 = checked(num2 + 1);
						if (num2 < num5)
						{
							array4[num2] = b;
							array3[num2] = new PdfPoint();
						}
					}
				}
				num2 = checked(num2 + 1);
			}
			int num6 = 0;
			int num7 = 0;
			num2 = 0;
			// X values are deltas: bit 2 reads one byte whose sign comes from bit 0x10, otherwise
			// bit 0x10 means no change and a clear bit reads a signed short. Byte deltas 10 and 5
			// with 0x10 set give X of 10 and 15.
			while (num2 < num5)
			{
				num6 = 0;
				if ((array4[num2] & 2) != 0)
				{
					num6 = PdfNumberReader.ReadByte(stream);
					if ((array4[num2] & 0x10) == 0)
					{
						num6 = -num6;
					}
				}
				else if ((array4[num2] & 0x10) == 0)
				{
					num6 = PdfNumberReader.ReadShort(stream, this.numberBuffer);
				}
				num7 += num6;
				array3[num2].X = num7;
				// Clears bits 0x02 and 0x10 after X is read, so that flags & 3 in BuildContourPath
				// holds just the on-curve bit.
				array4[num2] = (byte)(array4[num2] & 0xFFFFFFEDu);
				num2 = checked(num2 + 1);
			}
			num6 = 0;
			num7 = 0;
			num2 = 0;
			// Y uses the same scheme with bit 4 for a one-byte delta and bit 0x20 for the sign or
			// no change.
			while (num2 < num5)
			{
				num6 = 0;
				if ((array4[num2] & 4) != 0)
				{
					num6 = PdfNumberReader.ReadByte(stream);
					if ((array4[num2] & 0x20) == 0)
					{
						num6 = -num6;
					}
				}
				else if ((array4[num2] & 0x20) == 0)
				{
					num6 = PdfNumberReader.ReadShort(stream, this.numberBuffer);
				}
				num7 += num6;
				array3[num2].Y = num7;
				array4[num2] = (byte)(array4[num2] & 0xFFFFFFEDu);
				num2 = checked(num2 + 1);
			}
			Array.Copy(array, 0, array3, num5, 4);
			num5 = checked(num5 + 4);
			if (array[0].X != 0.0)
			{
				double x = array[0].X;
				num2 = 0;
				while (num2 < num5)
				{
					array3[num2].X -= x;
					num2 = checked(num2 + 1);
				}
			}
			// Places a composite component by moving all its points, the appended four included,
			// through the component matrix.
			if (transform != null)
			{
				transform.TransformPoints(array3);
			}
			// Any exception while building the path is swallowed, so the glyph keeps whatever
			// paths it already had.
			try
			{
				GraphicPath item = BuildContourPath(array2, array3, array4);
				glyph.Paths.Add(item);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reads every component record of a composite glyph, then draws each component through
		/// ReadSimpleGlyph with its own matrix, adding one path per component.
		/// </summary>
		private void ReadCompositeGlyph(Stream stream, uint[] glyphOffsets, GlyphDefinition glyph)
		{
			OtfCompositeGlyph otfCompositeGlyph = null;
			ushort flags = 0;
			List<OtfCompositeGlyph> list = new List<OtfCompositeGlyph>();
			// Skips the bounding box; the contour count was already read by ReadGlyph.
			PdfNumberReader.ReadShort(stream, this.numberBuffer);
			PdfNumberReader.ReadShort(stream, this.numberBuffer);
			PdfNumberReader.ReadShort(stream, this.numberBuffer);
			PdfNumberReader.ReadShort(stream, this.numberBuffer);
			// Components follow one another while flag 0x20 is set.
			do
			{
				otfCompositeGlyph = new OtfCompositeGlyph();
				list.Add(otfCompositeGlyph);
				flags = PdfNumberReader.ReadUShort(stream, this.numberBuffer);
				otfCompositeGlyph.Flags = flags;
				otfCompositeGlyph.GlyphIndex = PdfNumberReader.ReadUShort(stream, this.numberBuffer);
				otfCompositeGlyph.XScale = 1.0;
				otfCompositeGlyph.YScale = 1.0;
				// Flag 1 gives 16-bit arguments; otherwise they are signed bytes.
				if ((flags & 1u) == 1)
				{
					otfCompositeGlyph.Argument1 = PdfNumberReader.ReadShort(stream, this.numberBuffer);
					otfCompositeGlyph.Argument2 = PdfNumberReader.ReadShort(stream, this.numberBuffer);
				}
				else
				{
					otfCompositeGlyph.Argument1 = (sbyte)PdfNumberReader.ReadByte(stream);
					otfCompositeGlyph.Argument2 = (sbyte)PdfNumberReader.ReadByte(stream);
				}
				// Flag 8 reads one scale for both axes, 0x40 separate X and Y scales, and 0x80 (or
				// flags of exactly 4367) a full 2x2 matrix, all as F2Dot14.
				if ((flags & 8u) == 8)
				{
					otfCompositeGlyph.XScale = PdfNumberReader.ReadF2Dot14(stream, this.numberBuffer);
					otfCompositeGlyph.YScale = otfCompositeGlyph.XScale;
				}
				else if ((flags & 0x40u) == 64)
				{
					otfCompositeGlyph.XScale = PdfNumberReader.ReadF2Dot14(stream, this.numberBuffer);
					otfCompositeGlyph.YScale = PdfNumberReader.ReadF2Dot14(stream, this.numberBuffer);
				}
				else if ((flags & 0x80u) == 128 || flags == 4367)
				{
					otfCompositeGlyph.XScale = PdfNumberReader.ReadF2Dot14(stream, this.numberBuffer);
					otfCompositeGlyph.Scale01 = PdfNumberReader.ReadF2Dot14(stream, this.numberBuffer);
					otfCompositeGlyph.Scale10 = PdfNumberReader.ReadF2Dot14(stream, this.numberBuffer);
					otfCompositeGlyph.YScale = PdfNumberReader.ReadF2Dot14(stream, this.numberBuffer);
				}
			}
			while ((flags & 0x20u) != 0);
			double numRef1 = 1.0;
			double numRef2 = 0.0;
			double num = 0.0;
			double numRef3 = 1.0;
			double num2 = 0.0;
			double num3 = 0.0;
			int num4 = 0;
			while (num4 < list.Count)
			{
				otfCompositeGlyph = list[num4];
				numRef1 = 1.0;
				numRef2 = 0.0;
				num = 0.0;
				numRef3 = 1.0;
				num2 = 0.0;
				num3 = 0.0;
				// The arguments become the offset only when flag 2 is set.
				if ((otfCompositeGlyph.Flags & 2u) == 2)
				{
					num2 = otfCompositeGlyph.Argument1;
					num3 = otfCompositeGlyph.Argument2;
				}
				if ((otfCompositeGlyph.Flags & 8u) == 8 || (otfCompositeGlyph.Flags & 0x40u) == 64)
				{
					numRef1 = otfCompositeGlyph.XScale;
					numRef3 = otfCompositeGlyph.YScale;
				}
				// For the 2x2 case the arguments are always taken as the offset, whatever flag 2
				// says.
				if ((otfCompositeGlyph.Flags & 0x80u) == 128 || otfCompositeGlyph.Flags == 4367)
				{
					num2 = otfCompositeGlyph.Argument1;
					num3 = otfCompositeGlyph.Argument2;
					numRef1 = otfCompositeGlyph.XScale;
					numRef2 = otfCompositeGlyph.Scale01;
					num = otfCompositeGlyph.Scale10;
					numRef3 = otfCompositeGlyph.YScale;
				}
				PdfMatrix variableEnabled = new PdfMatrix(numRef1, numRef2, num, numRef3, num2, num3);
				ReadSimpleGlyph(stream, glyphOffsets, otfCompositeGlyph.GlyphIndex, glyph, variableEnabled);
				num4++;
			}
		}

		/// <summary>
		/// Turns contours into one GraphicPath. Masked flag 1 is an on-curve point, 0 an off-curve
		/// quadratic control point, and 3 starts a cubic pair that must be followed by a 2. A 2
		/// anywhere else returns null.
		/// </summary>
		private GraphicPath BuildContourPath(ushort[] contourEndPoints, PdfPoint[] points, byte[] flags)
		{
			// Starts with an item of command 255 and no points; RemoveFirst is called on the path
			// once every contour is added.
			GraphicPath graphicPath = new GraphicPath(new GraphicPathItem
			{
				ItemCommand = byte.MaxValue,
				Points = new double[0]
			});
			int num = 0;
			double x;
			double y;
			double num2;
			double num3;
			double num4;
			double num5;
			for (int i = 0; i < checked(contourEndPoints.Length); i = checked(i + 1))
			{
				bool flag = true;
				int num6 = contourEndPoints[i];
				x = points[num].X;
				y = points[num].Y;
				num2 = points[num6].X;
				num3 = points[num6].Y;
				num4 = x;
				num5 = y;
				byte b = (byte)(flags[num] & 3);
				// With an off-curve first point, the contour starts at the last point when that
				// one is on-curve (the end then drops by one), otherwise at the midpoint of first
				// and last. num steps back one so the loop revisits the first point.
				switch (b)
				{
				case 2:
					return null;
				case 0:
				{
					if ((flags[num6] & 3) == 1)
					{
						x = num2;
						y = num3;
						num6 = checked(num6 - 1);
					}
					else
					{
						// E.g. off-curve first (0,0) and last (10,20) start the contour at (5,10).
						x = (x + num2) / 2.0;
						y = (y + num3) / 2.0;
						num2 = x;
						num3 = y;
					}
					num = checked(num - 1);
					break;
				}
				}
				graphicPath.MoveTo(x, y);
				while (num < num6)
				{
					num = checked(num + 1);
					b = (byte)(flags[num] & 3);
					switch (b)
					{
					case 1:
						graphicPath.LineTo(points[num].X, points[num].Y);
						break;
					// Consecutive off-curve points imply on-curve midpoints between them: controls
					// (0,0) then (10,0) draw a quadratic ending at (5,0) and keep (10,0) as the
					// next control.
					case 0:
					{
						bool flag2 = false;
						num4 = points[num].X;
						num5 = points[num].Y;
						while (num < num6)
						{
							num = checked(num + 1);
							b = (byte)(flags[num] & 3);
							double x2 = points[num].X;
							double y2 = points[num].Y;
							if (b == 1)
							{
								graphicPath.QuadraticCurveTo(num4, num5, x2, y2);
								flag2 = true;
								break;
							}
							if (b != 0)
							{
								return null;
							}
							double num7 = (num4 + x2) / 2.0;
							double num8 = (num5 + y2) / 2.0;
							graphicPath.QuadraticCurveTo(num4, num5, num7, num8);
							num4 = x2;
							num5 = y2;
						}
						// A run of off-curve points that reaches the end of the contour closes
						// with a quadratic back to the start, so no closing line is added.
						if (!flag2)
						{
							graphicPath.QuadraticCurveTo(num4, num5, x, y);
							flag = false;
						}
						break;
					}
					// Takes the point and the next one as cubic controls, ending at the point
					// after them, or at the contour's start when the contour ends first.
					default:
					{
						if (num + 1 > num6 || (flags[num + 1] & 3) != 2)
						{
							return null;
						}
						num = checked(num + 2);
						double x3 = points[checked(num - 2)].X;
						double y3 = points[checked(num - 2)].Y;
						double x4 = points[checked(num - 1)].X;
						double y4 = points[checked(num - 1)].Y;
						if (num <= num6)
						{
							double x5 = points[num].X;
							double y5 = points[num].Y;
							graphicPath.CurveTo(x3, y3, x4, y4, x5, y5);
						}
						else
						{
							graphicPath.CurveTo(x3, y3, x4, y4, x, y);
							flag = false;
						}
						break;
					}
					}
				}
				if (flag)
				{
					graphicPath.LineTo(x, y);
				}
				// Uses the stored end index, not num6, because num6 may have been shortened for an
				// off-curve start.
				num = checked(contourEndPoints[i] + 1);
			}
			// ClosePath runs once after all contours; each contour already returns to its own
			// start point.
			graphicPath.ClosePath();
			graphicPath.RemoveFirst();
			return graphicPath;
		}
	}
}
