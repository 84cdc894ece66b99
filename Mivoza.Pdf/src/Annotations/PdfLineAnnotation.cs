/*
 * Models a PDF line annotation on top of the markup-annotation base, keeping all of its state in
 * the annotation dictionary entries C, IC, BS, LE, L and Rect. Each property reads and writes
 * those entries directly, and each setter that changes the drawing calls BuildAppearance.
 * BuildAppearance regenerates a compressed form XObject and stores it as the normal appearance
 * under AP. Line endings are drawn first by DrawStartSymbol and DrawEndSymbol, which return the
 * points where the straight segment must begin and end so that it meets a closed arrow's base or a
 * circle's edge. StartPoint and EndPoint convert between visual and page space, need the
 * annotation to be on a page, and recompute Rect with a margin of five line widths.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
using System;
using System.IO;

namespace Mivoza.Pdf.Annotations
{
	public class PdfLineAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// Creates a fresh line with a red line colour, a placeholder segment from (0,0) to (1,1)
		/// and a matching Rect, then builds an appearance at once so the annotation can be shown
		/// even before any property is set.
		/// </summary>
		public PdfLineAnnotation()
		{
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Line;

			AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			AnnotationDictionary[PdfNames.L] = new PdfCosArray(new double[] { 0, 0, 1, 1 });

			annotationType = PdfAnnotationType.Line;
			BuildAppearance();
		}

		/// <summary>
		/// Wraps a dictionary that already exists and does not call BuildAppearance, so any
		/// appearance stream already stored under AP is kept until a drawing property is changed.
		/// </summary>
		internal PdfLineAnnotation(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			annotationType = PdfAnnotationType.Line;
		}

		/// <summary>
		/// The colour space is chosen by the number of components in IC: 1 gives gray, 3 gives RGB
		/// and 4 gives CMYK. Any other length, or a missing IC entry, yields null.
		/// </summary>
		public PdfColor InteriorColor
		{
			get
			{
				PdfColor lColor = null;
				PdfCosArray lArray = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
				if (lArray != null)
				{
					double[] lComponents = lArray.GetDoubleArray();
					switch (lComponents.Length)
					{
						case 1:
							{
								lColor = new PdfGrayColor(lComponents[0]);
								break;
							}
						case 3:
							{
								// RGB components are scaled to bytes with rounding, so 0.5 becomes
								// (byte)(127.5 + 0.5) = 128 and 1.0 becomes 255.
								lColor = new PdfRgbColor((byte)(255 *
									lComponents[0] + 0.5), (byte)(255 *
									lComponents[1] + 0.5),
									(byte)(255 *
									lComponents[2] + 0.5));
								break;
							}
						case 4:
							{
								lColor = new PdfCmykColor(lComponents[0],
									lComponents[1],
									lComponents[2],
									lComponents[3]);
								break;
							}
						default:
							{
								break;
							}
					}
				}

				return lColor;
			}
			set
			{
				// Compares with the current decoded colour and rebuilds the appearance only on a
				// change. Null writes a null IC entry, which disables the interior fill in
				// BuildAppearance.
				if (InteriorColor != value)
				{
					if (value != null)
					{
						if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
							value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
							value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
						{
							throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
						}

						double[] lComponents = value.Components;
						AnnotationDictionary[PdfNames.IC] = new PdfCosArray(lComponents);
					}
					else
					{
						AnnotationDictionary[PdfNames.IC] = null;
					}

					BuildAppearance();
				}
			}
		}

		/// <summary>
		/// Decoded from the C entry with the same component-count rules as InteriorColor. A null
		/// colour means no stroke is painted.
		/// </summary>
		public PdfColor LineColor
		{
			get
			{
				PdfColor lColor = null;
				PdfCosArray lArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (lArray != null)
				{
					double[] lComponents = lArray.GetDoubleArray();
					switch (lComponents.Length)
					{
						case 1:
							{
								lColor = new PdfGrayColor(lComponents[0]);
								break;
							}
						case 3:
							{
								lColor = new PdfRgbColor((byte)(255 *
									lComponents[0] + 0.5), (byte)(255 *
									lComponents[1] + 0.5),
									(byte)(255 *
									lComponents[2] + 0.5));
								break;
							}
						case 4:
							{
								lColor = new PdfCmykColor(lComponents[0],
									lComponents[1],
									lComponents[2],
									lComponents[3]);
								break;
							}
						default:
							{
								break;
							}
					}
				}

				return lColor;
			}
			set
			{
				// Unlike InteriorColor, this setter has no equality check, so every assignment
				// rebuilds the appearance.
				if (value != null)
				{
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
						value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
						value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("LineColor", "LineColor must be Gray, RGB or CMYK.");
					}

					double[] lComponents = value.Components;
					AnnotationDictionary[PdfNames.C] = new PdfCosArray(lComponents);
				}
				else
				{
					AnnotationDictionary[PdfNames.C] = null;
				}

				BuildAppearance();
			}
		}

		/// <summary>
		/// The width is taken from W in the border style dictionary BS. It defaults to 1 when BS or
		/// W is missing.
		/// </summary>
		public double LineWidth
		{
			get
			{
				double lLineWidth = 1;
				PdfCosDictionary lBorderStyle = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (lBorderStyle != null)
				{
					lLineWidth = lBorderStyle.GetNumber("/W", 1);
				}

				return lLineWidth;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}

				// Besides storing W, a change grows or shrinks Rect around the current L segment
				// by five widths on every side. For example, a segment (10,20)-(50,5) with width 2
				// gives Rect [0, -5, 60, 30].
				if (value != LineWidth)
				{
					PdfCosDictionary lBorderStyle = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
					if (lBorderStyle == null)
					{
						lBorderStyle = new PdfCosDictionary();
						AnnotationDictionary[PdfNames.BS] = lBorderStyle;
						lBorderStyle[PdfNames.S] = PdfNames.S;
					}

					lBorderStyle[PdfNames.W] = new PdfCosNumber(value);

					PdfCosArray lLine = AnnotationDictionary[PdfNames.L] as PdfCosArray;
					if (lLine != null)
					{
						if (lLine.Length == 4)
						{
							double lX1 = lLine.GetElementAsNumber(0);
							double lY1 = lLine.GetElementAsNumber(1);
							double lX2 = lLine.GetElementAsNumber(2);
							double lY2 = lLine.GetElementAsNumber(3);

							// Read back through the getter, which now returns the value just
							// stored in BS.
							double lWidth = LineWidth;

							AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { Math.Min(lX1, lX2) - 5 * lWidth,
								Math.Min(lY1, lY2) - 5 * lWidth,
								Math.Max(lX1, lX2) + 5 * lWidth,
								Math.Max(lY1, lY2) + 5 * lWidth });
						}
					}

					BuildAppearance();
				}
			}
		}

		/// <summary>
		/// Taken from the first name in the LE array. Names other than the four handled here, and a
		/// missing LE entry, read as None.
		/// </summary>
		public PdfLineEndSymbol StartLineSymbol
		{
			get
			{
				PdfLineEndSymbol lResult = PdfLineEndSymbol.None;
				PdfCosArray lEndings = AnnotationDictionary.GetArray("/LE", null);
				if (lEndings != null)
				{
					string lName = (lEndings[0] as PdfCosName).Value;

					switch (lName)
					{
						case "/None":
							{
								lResult = PdfLineEndSymbol.None;
								break;
							}
						case "/Circle":
							{
								lResult = PdfLineEndSymbol.Circle;
								break;
							}
						case "/ClosedArrow":
							{
								lResult = PdfLineEndSymbol.ClosedArrow;
								break;
							}
						case "/OpenArrow":
							{
								lResult = PdfLineEndSymbol.OpenArrow;
								break;
							}
						default:
							{
								break;
							}
					}
				}

				return lResult;
			}
			set
			{
				if (value != StartLineSymbol)
				{
					// A missing LE array is created with both ends set to /None, so setting one
					// end leaves the other undecorated. The stored name is "/" plus the enum
					// member name, so those member names must match the names that the getters
					// recognise.
					PdfCosArray lEndings = AnnotationDictionary[PdfNames.LE] as PdfCosArray;
					if (lEndings == null)
					{
						lEndings = new PdfCosArray();
						lEndings.Add(new PdfCosName("/None"));
						lEndings.Add(new PdfCosName("/None"));
						AnnotationDictionary[PdfNames.LE] = lEndings;
					}

					lEndings[0] = new PdfCosName("/" + value.ToString());

					BuildAppearance();
				}
			}
		}

		/// <summary>
		/// Same as StartLineSymbol, but reads and writes the second LE element.
		/// </summary>
		public PdfLineEndSymbol EndLineSymbol
		{
			get
			{
				PdfLineEndSymbol lResult = PdfLineEndSymbol.None;
				PdfCosArray lEndings = AnnotationDictionary.GetArray("/LE", null);
				if (lEndings != null)
				{
					string lName = (lEndings[1] as PdfCosName).Value;

					switch (lName)
					{
						case "/None":
							{
								lResult = PdfLineEndSymbol.None;
								break;
							}
						case "/Circle":
							{
								lResult = PdfLineEndSymbol.Circle;
								break;
							}
						case "/ClosedArrow":
							{
								lResult = PdfLineEndSymbol.ClosedArrow;
								break;
							}
						case "/OpenArrow":
							{
								lResult = PdfLineEndSymbol.OpenArrow;
								break;
							}
						default:
							{
								break;
							}
					}
				}

				return lResult;
			}
			set
			{
				if (value != EndLineSymbol)
				{
					PdfCosArray lEndings = AnnotationDictionary[PdfNames.LE] as PdfCosArray;
					if (lEndings == null)
					{
						lEndings = new PdfCosArray();
						lEndings.Add(new PdfCosName("/None"));
						lEndings.Add(new PdfCosName("/None"));
						AnnotationDictionary[PdfNames.LE] = lEndings;
					}

					lEndings[1] = new PdfCosName("/" + value.ToString());

					BuildAppearance();
				}
			}
		}

		/// <summary>
		/// The annotation's bounds follow from the L segment and the line width, so they can only
		/// be changed through StartPoint, EndPoint and LineWidth.
		/// </summary>
		public override PdfVisualRectangle VisualRectangle
		{
			get
			{
				return base.VisualRectangle;
			}
			set
			{
				throw new InvalidOperationException("VisualRectangle property cannot be set for line annotations, use the StartPoint / EndPoint properties instead.");
			}
		}

		/// <summary>
		/// Returns null when L is missing or does not hold exactly four numbers. The point is
		/// converted to visual coordinates only when the annotation is on a page; otherwise it is
		/// returned in raw page space.
		/// </summary>
		public PdfPoint StartPoint
		{
			get
			{
				PdfPoint lPoint = null;
				PdfCosArray lLine = AnnotationDictionary[PdfNames.L] as PdfCosArray;
				if (lLine != null)
				{
					if (lLine.Length == 4)
					{
						lPoint = new PdfPoint();
						lPoint.X = lLine.GetElementAsNumber(0);
						lPoint.Y = lLine.GetElementAsNumber(1);
						if (Page != null)
						{
							lPoint = PageSpaceHelper.PageToVisual(lPoint, Page);
						}
					}
				}

				return lPoint;
			}
			set
			{
				if (Page == null)
				{
					throw new ArgumentException("The annotation must be added to a page before setting the StartPoint property.");
				}

				if (value == null)
				{
					throw new ArgumentNullException("StartPoint");
				}

				// A missing or malformed L is replaced by the placeholder segment, so the other
				// end becomes (1,1) until it is set.
				PdfCosArray lLine = AnnotationDictionary[PdfNames.L] as PdfCosArray;
				if (lLine == null || lLine.Length != 4)
				{
					lLine = new PdfCosArray();
					lLine.Add(new PdfCosNumber(0));
					lLine.Add(new PdfCosNumber(0));
					lLine.Add(new PdfCosNumber(1));
					lLine.Add(new PdfCosNumber(1));
					AnnotationDictionary[PdfNames.L] = lLine;
				}

				// The incoming point is in visual coordinates and is converted to page space
				// before it is stored. Rect is then rebuilt from both ends with a margin of five
				// line widths, as in the LineWidth setter.
				value = PageSpaceHelper.VisualToPage(value, Page);

				lLine[0] = new PdfCosNumber(value.X);
				lLine[1] = new PdfCosNumber(value.Y);

				double lOtherX = lLine.GetElementAsNumber(2);
				double lOtherY = lLine.GetElementAsNumber(3);

				double lWidth = LineWidth;

				AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { Math.Min(value.X, lOtherX) - 5 * lWidth,
					Math.Min(value.Y, lOtherY) - 5 * lWidth,
					Math.Max(value.X, lOtherX) + 5 * lWidth,
					Math.Max(value.Y, lOtherY) + 5 * lWidth });

				BuildAppearance();
			}
		}

		/// <summary>
		/// Mirrors StartPoint for the third and fourth elements of L. Its setter keeps elements 0
		/// and 1 as the fixed end.
		/// </summary>
		public PdfPoint EndPoint
		{
			get
			{
				PdfPoint lPoint = null;
				PdfCosArray lLine = AnnotationDictionary[PdfNames.L] as PdfCosArray;
				if (lLine != null)
				{
					if (lLine.Length == 4)
					{
						lPoint = new PdfPoint();
						lPoint.X = lLine.GetElementAsNumber(2);
						lPoint.Y = lLine.GetElementAsNumber(3);
						if (Page != null)
						{
							lPoint = PageSpaceHelper.PageToVisual(lPoint, Page);
						}
					}
				}

				return lPoint;
			}
			set
			{
				if (Page == null)
				{
					throw new ArgumentException("The annotation must be added to a page before setting the EndPoint property.");
				}

				if (value == null)
				{
					throw new ArgumentNullException("EndPoint");
				}

				PdfCosArray lLine = AnnotationDictionary[PdfNames.L] as PdfCosArray;
				if (lLine == null || lLine.Length != 4)
				{
					lLine = new PdfCosArray();
					lLine.Add(new PdfCosNumber(0));
					lLine.Add(new PdfCosNumber(0));
					lLine.Add(new PdfCosNumber(1));
					lLine.Add(new PdfCosNumber(1));
					AnnotationDictionary[PdfNames.L] = lLine;
				}

				value = PageSpaceHelper.VisualToPage(value, Page);

				lLine[2] = new PdfCosNumber(value.X);
				lLine[3] = new PdfCosNumber(value.Y);

				double lOtherX = lLine.GetElementAsNumber(0);
				double lOtherY = lLine.GetElementAsNumber(1);

				double lWidth = LineWidth;

				AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { Math.Min(value.X, lOtherX) - 5 * lWidth,
					Math.Min(value.Y, lOtherY) - 5 * lWidth,
					Math.Max(value.X, lOtherX) + 5 * lWidth,
					Math.Max(value.Y, lOtherY) + 5 * lWidth });

				BuildAppearance();
			}
		}

		/// <summary>
		/// Builds a new form XObject each time and replaces the whole AP dictionary with one that
		/// holds only N. The content is written in this order: optional opacity state, optional
		/// rotation scaling, colours, width, line-end symbols and then the line itself.
		/// </summary>
		internal override void BuildAppearance()
		{
			PdfCosStream pdfAnnotationAppearanceFormStream = new PdfCosStream();
			pdfAnnotationAppearanceFormStream[PdfNames.Type] = PdfNames.XObject;
			pdfAnnotationAppearanceFormStream[PdfNames.Subtype] = PdfNames.Form;
			pdfAnnotationAppearanceFormStream[PdfNames.FormType] = new PdfCosNumber(1);

			PdfCosArray procSetArray = new PdfCosArray();
			procSetArray.Add(PdfNames.PDF);

			PdfCosDictionary resourcesDictionary = new PdfCosDictionary();
			resourcesDictionary[PdfNames.ProcSet] = procSetArray;

			string lContent = "";
			// Only opacities in [0, 1) add an ExtGState resource named /Opacity, with the same
			// value for stroking (CA) and non-stroking (ca). The stream then begins by selecting
			// that state.
			if (Opacity < 1)
			{
				if (Opacity >= 0)
				{
					PdfCosDictionaryContainer lGraphicsState = new PdfCosDictionaryContainer();
					lGraphicsState[PdfNames.Type] = PdfNames.ExtGState;
					lGraphicsState[PdfNames.CA] = new PdfCosNumber(Opacity);
					lGraphicsState[PdfNames.ca] = new PdfCosNumber(Opacity);

					PdfCosDictionary lGraphicsStates = new PdfCosDictionary();
					lGraphicsStates["/Opacity"] = lGraphicsState;

					resourcesDictionary[PdfNames.ExtGState] = lGraphicsStates;

					lContent = "/Opacity gs\r\n";
				}
			}

			pdfAnnotationAppearanceFormStream[PdfNames.Resources] = resourcesDictionary;

			pdfAnnotationAppearanceFormStream.InternalStream = new PdfBlockStream();
			PdfTokenWriter.WriteText(pdfAnnotationAppearanceFormStream.InternalStream, lContent);

			PdfStandardRectangle rectangle = PageRectangle;

			double width = rectangle.Width;
			double height = rectangle.Height;

			int rotation = Rotation;

			// For quarter-turn rotations the box dimensions are swapped and a scaling cm is
			// written first. For example, a 200×100 rectangle gives a BBox of 100×200 and "0.5 0 0
			// 2 0 0 cm".
			if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
			{
				width = rectangle.Height;
				height = rectangle.Width;

				double scaleWidth = rectangle.Width / width;
				double scaleHeight = rectangle.Height / height;

				PdfTokenWriter.WriteNumbers(pdfAnnotationAppearanceFormStream.InternalStream, new double[] { scaleHeight, 0, 0, scaleWidth });
				PdfTokenWriter.WriteText(pdfAnnotationAppearanceFormStream.InternalStream, "0 0 cm\n");
			}

			double[] rectangleArray = new double[] { 0, 0, width, height };
			pdfAnnotationAppearanceFormStream[PdfNames.BBox] = new PdfCosArray(rectangleArray);

			// The Matrix entry comes from the BBox and the rotation, so it must be computed after
			// width and height have been swapped.
			double[] matrix = ContentOperatorWriter.AppearanceMatrix(rectangleArray, rotation);
			pdfAnnotationAppearanceFormStream[PdfNames.Matrix] = new PdfCosArray(matrix);

			double width1 = LineWidth;

			// The paint operator is picked by index. A visible stroke sets 2 and an interior
			// colour adds 1, so stroke only gives S, fill only gives f, both give B, and neither
			// gives an empty operator.
			string[] paintCommand = { "", "f", "S", "B" };
			int paintId = 0;

			// Stroke colour is emitted only when the width is positive, so a zero width also
			// suppresses stroking in the final operator.
			if (LineColor != null && width1 > 0)
			{
				int count = LineColor.WriteComponents(doubleBuffer, 0);
				PdfTokenWriter.WriteColor(pdfAnnotationAppearanceFormStream.InternalStream, doubleBuffer, 0, count, true);
				paintId = 2;
			}

			if (InteriorColor != null)
			{
				int count = InteriorColor.WriteComponents(doubleBuffer, 0);
				PdfTokenWriter.WriteColor(pdfAnnotationAppearanceFormStream.InternalStream, doubleBuffer, 0, count, false);
				paintId++;
			}

			if (width1 > 0)
			{
				PdfTokenWriter.WriteNumbers(pdfAnnotationAppearanceFormStream.InternalStream, new double[] { width1 });
				PdfTokenWriter.WriteText(pdfAnnotationAppearanceFormStream.InternalStream, "w\n");
			}

			PdfCosArray lLine = AnnotationDictionary[PdfNames.L] as PdfCosArray;

			if (lLine != null)
			{
				if (lLine.Length == 4)
				{
					// L is stored in page space; subtracting the rectangle's lower-left corner
					// moves it into the form's own coordinate system, whose origin is the BBox
					// corner.
					double startX = lLine.GetElementAsNumber(0) - rectangle.LLX;
					double startY = lLine.GetElementAsNumber(1) - rectangle.LLY;
					double endX = lLine.GetElementAsNumber(2) - rectangle.LLX;
					double endY = lLine.GetElementAsNumber(3) - rectangle.LLY;

					PdfPoint prevPoint = new PdfPoint(startX, startY);
					PdfPoint newPoint = new PdfPoint(endX, endY);

					// Symbols are written before the segment and have no paint operator of their
					// own. They become subpaths of the same path, so the single operator after the
					// line paints symbols and line together.
					PdfPoint start = DrawStartSymbol(pdfAnnotationAppearanceFormStream.InternalStream, prevPoint, newPoint);
					PdfPoint end = DrawEndSymbol(pdfAnnotationAppearanceFormStream.InternalStream, prevPoint, newPoint);

					PdfTokenWriter.WriteNumbers(pdfAnnotationAppearanceFormStream.InternalStream, new double[] { start.X, start.Y });
					PdfTokenWriter.WriteText(pdfAnnotationAppearanceFormStream.InternalStream, "m\n");
					PdfTokenWriter.WriteNumbers(pdfAnnotationAppearanceFormStream.InternalStream, new double[] { end.X, end.Y });
					// The segment runs between the points returned for the symbols, not between
					// the raw endpoints, so it ends at a closed arrow's base or at a circle's edge
					// instead of passing through them.
					PdfTokenWriter.WriteText(pdfAnnotationAppearanceFormStream.InternalStream, "l " + paintCommand[paintId] + "\n");
				}
			}

			// The stream is compressed only after all content has been written, and the Filter
			// entry is set to match.
			pdfAnnotationAppearanceFormStream.InternalStream = Filter.Compress(pdfAnnotationAppearanceFormStream.InternalStream);
			pdfAnnotationAppearanceFormStream[PdfNames.Filter] = PdfNames.FlateDecode;

			PdfCosDictionary lAppearances = new PdfCosDictionary();
			lAppearances[PdfNames.N] = pdfAnnotationAppearanceFormStream;

			AnnotationDictionary[PdfNames.AP] = lAppearances;

			appearance = new PdfAnnotationAppearance(pdfAnnotationAppearanceFormStream);
		}

		/// <summary>
		/// Draws the start decoration at the first point, oriented toward the other point, and
		/// returns where the straight segment should start. With no symbol, that is the endpoint
		/// itself.
		/// </summary>
		private PdfPoint DrawStartSymbol(Stream stream, PdfPoint point, PdfPoint otherPoint)
		{
			PdfLineEndSymbol lStartSymbol = StartLineSymbol;

			PdfPoint lResult = null;

			switch (lStartSymbol)
			{
				case PdfLineEndSymbol.None:
					{
						lResult = point;
						break;
					}
				case PdfLineEndSymbol.Circle:
					{
						lResult = DrawCircle(stream, point, otherPoint);
						break;
					}
				case PdfLineEndSymbol.ClosedArrow:
					{
						lResult = DrawArrow(stream, point, otherPoint, false);
						break;
					}
				case PdfLineEndSymbol.OpenArrow:
					{
						lResult = DrawArrow(stream, point, otherPoint, true);
						break;
					}
			}

			return lResult;
		}

		/// <summary>
		/// Calls the same drawing helpers with the arguments swapped, so the decoration sits at the
		/// second point and faces back toward the first.
		/// </summary>
		private PdfPoint DrawEndSymbol(Stream stream, PdfPoint point, PdfPoint otherPoint)
		{
			PdfLineEndSymbol lEndSymbol = EndLineSymbol;

			PdfPoint lResult = null;

			switch (lEndSymbol)
			{
				case PdfLineEndSymbol.None:
					{
						lResult = otherPoint;
						break;
					}
				case PdfLineEndSymbol.Circle:
					{
						lResult = DrawCircle(stream, otherPoint, point);
						break;
					}
				case PdfLineEndSymbol.ClosedArrow:
					{
						lResult = DrawArrow(stream, otherPoint, point, false);
						break;
					}
				case PdfLineEndSymbol.OpenArrow:
					{
						lResult = DrawArrow(stream, otherPoint, point, true);
						break;
					}
			}

			return lResult;
		}

		/// <summary>
		/// The arrow's length is a third of the segment length, capped at five line widths. Its
		/// apex is the endpoint, and its base is centred len along the line with a half-width of
		/// len/2 on each side. For example, a segment of length 30 with width 1 gives len = 5 and a
		/// base 5 units wide.
		/// </summary>
		private PdfPoint DrawArrow(Stream stream, PdfPoint point, PdfPoint otherPoint,
			bool open)
		{
			double lineWidth = LineWidth;

			double len = Math.Min(Math.Sqrt((point.X - otherPoint.X) *
				(point.X - otherPoint.X) +
				(point.Y - otherPoint.Y) *
				(point.Y - otherPoint.Y)) / 3, lineWidth * 5);

			// The Y difference is taken as point minus other, so Cos and Sin combined with the
			// minus signs below give the unit direction toward otherPoint. (Sin, Cos) is
			// perpendicular to that direction and spans the base.
			double angle = Math.Atan2(point.Y - otherPoint.Y, otherPoint.X - point.X);

			double x1 = point.X + len * Math.Cos(angle);
			double y1 = point.Y - len * Math.Sin(angle);

			double x2 = x1 - len / 2 * Math.Sin(angle);
			double y2 = y1 - len / 2 * Math.Cos(angle);

			double x3 = x1 + len / 2 * Math.Sin(angle);
			double y3 = y1 + len / 2 * Math.Cos(angle);

			PdfTokenWriter.WriteNumbers(stream, new double[] { x2, y2 });
			PdfTokenWriter.WriteText(stream, "m ");
			PdfTokenWriter.WriteNumbers(stream, new double[] { point.X, point.Y });
			PdfTokenWriter.WriteText(stream, "l ");
			PdfTokenWriter.WriteNumbers(stream, new double[] { x3, y3 });
			PdfTokenWriter.WriteText(stream, "l ");
			// A closed arrow has its triangle closed with h, and the segment starts at the base
			// centre. An open arrow leaves two strokes, and the segment continues to the apex.
			if (!open)
			{
				PdfTokenWriter.WriteText(stream, "h ");
			}

			if (!open)
			{
				return new PdfPoint(x1, y1);
			}

			return point;
		}

		/// <summary>
		/// Draws a full circle centred on the endpoint with radius equal to a third of the segment
		/// length, capped at three line widths. It returns the point on the circle facing
		/// otherPoint so that the segment starts at the circle's edge.
		/// </summary>
		private PdfPoint DrawCircle(Stream stream, PdfPoint point, PdfPoint otherPoint)
		{
			double lineWidth = LineWidth;

			double r = Math.Min(Math.Sqrt((point.X - otherPoint.X) * (point.X - otherPoint.X) +
				(point.Y - otherPoint.Y) * (point.Y - otherPoint.Y)) / 3, lineWidth * 3);

			double alphaAngle = Math.Atan2(point.Y - otherPoint.Y, otherPoint.X - point.X);

			double x1 = point.X + r * Math.Cos(alphaAngle);
			double y1 = point.Y - r * Math.Sin(alphaAngle);

			// Each of the four curves below places its control points at r times this factor along
			// the tangents at its two ends, going counter-clockwise from the rightmost point.
			const double alpa = 0.552299976348877;

			PdfTokenWriter.WriteNumbers(stream, new double[] { point.X + r, point.Y });
			PdfTokenWriter.WriteText(stream, "m\n");
			PdfTokenWriter.WriteNumbers(stream, new double[] { point.X + r, point.Y + r * alpa, point.X + r * alpa, point.Y + r, point.X, point.Y + r });
			PdfTokenWriter.WriteText(stream, "c\n");
			PdfTokenWriter.WriteNumbers(stream, new double[] { point.X - r * alpa, point.Y + r, point.X - r, point.Y + r * alpa, point.X - r, point.Y });
			PdfTokenWriter.WriteText(stream, "c\n");
			PdfTokenWriter.WriteNumbers(stream, new double[] { point.X - r, point.Y - r * alpa, point.X - r * alpa, point.Y - r, point.X, point.Y - r });
			PdfTokenWriter.WriteText(stream, "c\n");
			PdfTokenWriter.WriteNumbers(stream, new double[] { point.X + r * alpa, point.Y - r, point.X + r, point.Y - r * alpa, point.X + r, point.Y });
			PdfTokenWriter.WriteText(stream, "c\n");

			return new PdfPoint(x1, y1);
		}
	}
}
