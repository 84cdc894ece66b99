/*
 * Models a freehand ink annotation. Its strokes are stored in InkList as flat arrays of
 * alternating x and y page coordinates. The Points setter converts visual points to page space,
 * rebuilds InkList and sets Rect to the points' bounding box padded by 25. The getter converts
 * back to visual space when a Page is attached. Setting Points, InkColor or a changed InkWidth
 * calls BuildAppearance, which writes a Flate-compressed normal appearance that strokes each
 * stroke as a polyline relative to the rectangle's lower-left corner.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents the PDF ink annotation. 
	/// </summary>
	public class PdfInkAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// Initializes a new instance of the PdfInkAnnotation class.
		/// </summary>
		public PdfInkAnnotation()
		{
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Ink;
			AnnotationDictionary[PdfNames.InkList] = new PdfCosArray();
			// Placeholder rectangle; the Points setter replaces it once at least one point is
			// stored.
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });//red - default ink color
			annotationType = PdfAnnotationType.Ink;
		}

		/// <summary>
		/// Initializes a new instance of the PdfInkAnnotation class from specified PDF dictionary.
		/// </summary>
		internal PdfInkAnnotation(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			// Entries already in the loaded dictionary are kept as they are; only the annotation
			// type tag is set here.
			annotationType = PdfAnnotationType.Ink;
		}

		/// <summary>
		/// Gets or sets a collection of strokes in the ink annotation.
		/// </summary>
		public PdfPoint[][] Points
		{
			get
			{
				// Stays null when InkList is missing, is not an array, or is empty, so callers get
				// null rather than an empty array.
				PdfPoint[][] list = null;

				PdfCosArray inkList = AnnotationDictionary[PdfNames.InkList] as PdfCosArray;
				if (inkList != null)
				{
					if (inkList.Length > 0)
					{
						list = new PdfPoint[inkList.Length][];

						for (int i = 0; i < list.Length; i++)
						{
							// An entry that is not an array leaves a null stroke at that index in
							// the result.
							PdfCosArray pointsArray = inkList[i] as PdfCosArray;
							if (pointsArray != null)
							{
								// Integer division drops an odd trailing number, so an array of 5
								// numbers yields 2 points.
								list[i] = new PdfPoint[pointsArray.Length / 2];

								for (int j = 0; j < list[i].Length; j++)
								{
									double x = pointsArray.GetElementAsNumber(2 * j);
									double y = pointsArray.GetElementAsNumber((2 * j) + 1);
									// Without a page, the stored page-space coordinates are
									// returned unconverted.
									if(Page != null)
										list[i][j] = PageSpaceHelper.PageToVisual(new PdfPoint(x, y), Page);
									else
										list[i][j] = new PdfPoint(x, y);
								}
							}
						}
					}
				}

				return list;
			}
			set
			{
				// This check comes before the null case, so even clearing the strokes requires a
				// page.
				if(Page == null)
					throw new ArgumentException("You must add the annotation to a page before setting the Points property.");

				if (value == null)
				{
					// Clearing InkList leaves Rect as it was.
					AnnotationDictionary[PdfNames.InkList] = null;
					BuildAppearance();
					return;
				}

				// Sentinel extremes, so that the first real point replaces all four.
				double minx = 999999;
				double miny = 999999;
				double maxx = -999999;
				double maxy = -999999;
				bool has_points = false;

				// InkList is replaced before the loop. Null or empty strokes are skipped, so
				// stroke indices can shift. A stroke whose points are all null is still added as
				// an empty array.
				PdfCosArray ink_list = new PdfCosArray();
				AnnotationDictionary[PdfNames.InkList] = ink_list;

				for (int index = 0; index < value.Length; index++)
				{
					if (value[index] != null)
					{
						if (value[index].Length > 0)
						{
							PdfCosArray points = new PdfCosArray();
							for (int index2 = 0; index2 < value[index].Length; index2++)
							{
								if (value[index][index2] != null)
								{
									// The bounding box is tracked in page space, after conversion,
									// because Rect is stored in page space.
									PdfPoint point = PageSpaceHelper.VisualToPage(value[index][index2], Page);
									points.Add(new PdfCosNumber(point.X));
									points.Add(new PdfCosNumber(point.Y));
                                    
									if (point.X < minx)
									{
										minx = point.X;
									}

									if (point.X > maxx)
									{
										maxx = point.X;
									}

									if (point.Y < miny)
									{
										miny = point.Y;
									}

									if (point.Y > maxy)
									{
										maxy = point.Y;
									}

									has_points = true;
								}
							}

							ink_list.Add(points);
						}
					}
				}

				// With no points, the previous Rect is kept. For example, x from 10 to 110 and y
				// from 20 to 60 give Rect [-15, -5, 135, 85].
				if(has_points == true)
					AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { minx - 25, miny - 25, maxx + 25, maxy + 25 });

				BuildAppearance();
			}
		}

		/// <summary>
		/// Gets or sets a color of the ink strokes.
		/// Default is PdfRgbColor.Red.
		/// </summary>
		public PdfColor InkColor
		{
			get
			{
				PdfColor color = null;

				PdfCosArray inkColor = AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (inkColor != null)
				{
					double[] components = inkColor.GetDoubleArray();

					// The component count picks the colour type: 1 is gray, 3 is RGB and 4 is
					// CMYK. Any other count returns null.
					switch (components.Length)
					{
						case 1:
							color = new PdfGrayColor(components[0]);
							break;
						case 3:
							// Components in the range 0 to 1 are scaled to bytes with rounding, so
							// 0.5 gives 127.5 + 0.5, which casts to 128.
							color = new PdfRgbColor((byte)(255 * components[0] + 0.5), (byte)(255 * components[1] + 0.5), (byte)(255 * components[2] + 0.5));
							break;
						case 4:
							color = new PdfCmykColor(components[0], components[1], components[2], components[3]);
							break;
					}
				}

				return color;
			}
			set
			{
				if(value != null)
				{
					// Other colour spaces are rejected before anything is written.
					if(value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
						throw new ArgumentOutOfRangeException("InkColor", "InkColor must be Gray, RGB or CMYK.");
					
					double[] components = value.Components;
					AnnotationDictionary[PdfNames.C] = new PdfCosArray(components);
				}
				else
				{
					// Removing C makes BuildAppearance skip stroke drawing, because InkColor then
					// reads null.
					AnnotationDictionary[PdfNames.C] = null;
				}

				BuildAppearance();
			}
		}

		/// <summary>
		/// Gets or sets the line width of the ink strokes.
		/// Default is 1.0.
		/// </summary>
		public double InkWidth
		{
			get
			{
				// Defaults to 1.0 when there is no BS dictionary or it has no W entry.
				double width = 1.0;

				PdfCosDictionary borderStyle = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (borderStyle != null)
				{
					width = borderStyle.GetNumber("/W", 1.0);
				}

				return width;
			}
			set
			{
				// Zero is accepted; a zero width makes BuildAppearance emit no strokes.
				if (value < 0)
					throw new ArgumentOutOfRangeException("BorderWidth");

				// An unchanged width skips both the write and the appearance rebuild.
				if (value != InkWidth)
				{
					PdfCosDictionary borderStyle = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
					if (borderStyle == null)
					{
						borderStyle = new PdfCosDictionary();
						AnnotationDictionary[PdfNames.BS] = borderStyle;
						// A new border style dictionary gets the solid style name S.
						borderStyle[PdfNames.S] = PdfNames.S;
					}

					borderStyle[PdfNames.W] = new PdfCosNumber(value);

					BuildAppearance();
				}
			}
		}

		/// <summary>
		/// Gets or sets an annotation's visual rectangle.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">Ink annotation visual rectangle cannot be set explicitly.</exception>
		public override PdfVisualRectangle VisualRectangle
		{
			get
			{
				return base.VisualRectangle;
			}
			set
			{
				// Rect is derived from the stroke points by the Points setter and
				// EnsureRectCoversPoints, so setting it directly is refused.
				throw new InvalidOperationException("VisualRectangle property cannot be set for ink annotations, use the Points property instead.");
			}
		}

		/// <summary>
		/// Recomputes the bounding box from the stored page-space numbers and rewrites Rect, with
		/// the 25 padding, only when a corner falls outside the current rectangle. A Rect that
		/// already covers the points is left untouched, and the appearance is not rebuilt.
		/// </summary>
		internal void EnsureRectCoversPoints()
		{
			double minx = 999999;
			double miny = 999999;
			double maxx = -999999;
			double maxy = -999999;
			bool has_points = false;

			PdfCosArray ink_list = AnnotationDictionary[PdfNames.InkList] as PdfCosArray;
			if (ink_list != null)
			{
				if (ink_list.Length > 0)
				{
					for (int index = 0; index < ink_list.Length; index++)
					{
						PdfCosArray pointsArray = ink_list[index] as PdfCosArray;
						if (pointsArray != null)
						{
							// The loop condition stops before an odd trailing number, matching the
							// Points getter.
							for (int index2 = 0; index2 + 1 < pointsArray.Length; index2 += 2)
							{
								double x = pointsArray.GetElementAsNumber(index2);
								double y = pointsArray.GetElementAsNumber(index2 + 1);

								if (x < minx)
								{
									minx = x;
								}

								if (x > maxx)
								{
									maxx = x;
								}

								if (y < miny)
								{
									miny = y;
								}

								if (y > maxy)
								{
									maxy = y;
								}

								has_points = true;
							}
						}
					}
				}
			}

			PdfStandardRectangle rect = PageRectangle;

			// Only the minimum and maximum corners are tested; if both lie inside, the whole box
			// does.
			if (has_points == true && (rect.IsPointInRectangle(minx, miny) == false || rect.IsPointInRectangle(maxx, maxy) == false))
			{
				AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { minx - 25, miny - 25, maxx + 25, maxy + 25 });
			}
		}

		internal override void BuildAppearance()
		{
			PdfCosStream appearanceStream = new PdfCosStream();

			appearanceStream[PdfNames.Type] = PdfNames.XObject;
			appearanceStream[PdfNames.Subtype] = PdfNames.Form;
			appearanceStream[PdfNames.FormType] = new PdfCosNumber(1);

			PdfCosArray procSet = new PdfCosArray();
			procSet.Add(PdfNames.PDF);

			PdfCosDictionary resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = procSet;

			string opacityDefinition = "";


			// An opacity from 0 up to but excluding 1 adds an ExtGState named Opacity, setting
			// both stroke and fill alpha, and starts the content with a gs operator. Full opacity
			// writes no graphics state.
			if (Opacity < 1 && Opacity >= 0)
			{
				PdfCosDictionaryContainer extGState = new PdfCosDictionaryContainer();
				extGState[PdfNames.Type] = PdfNames.ExtGState;
				extGState[PdfNames.CA] = new PdfCosNumber(Opacity);
				extGState[PdfNames.ca] = new PdfCosNumber(Opacity);

				PdfCosDictionary extGStates = new PdfCosDictionary();
				extGStates["/Opacity"] = extGState;

				resources[PdfNames.ExtGState] = extGStates;

				opacityDefinition = "/Opacity gs\n";
			}

			appearanceStream[PdfNames.Resources] = resources;

			appearanceStream.InternalStream = new PdfBlockStream();
			NetStandard.PdfTokenWriter.WriteText(appearanceStream.InternalStream, opacityDefinition);

			PdfStandardRectangle rect = PageRectangle;
			double w = rect.Width;
			double h = rect.Height;
			int rotate = Rotation;

			// For quarter turns the BBox width and height are swapped and a scaling cm is written.
			// For example, a 200 by 100 rectangle gives w=100, h=200, sx=2, sy=0.5, and "0.5 0 0 2
			// 0 0 cm".
			if (rotate == 90 || rotate == -90 || rotate == 270 || rotate == -270)
			{
				w = rect.Height;
				h = rect.Width;

				double sx = rect.Width / w;
				double sy = rect.Height / h;

				NetStandard.PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, new double[] { sy, 0, 0, sx });
				NetStandard.PdfTokenWriter.WriteText(appearanceStream.InternalStream, "0 0 cm\n");
			}

			double[] bbox = new double[] { 0, 0, w, h };
			appearanceStream[PdfNames.BBox] = new PdfCosArray(bbox);
			double[] matrix = ContentOperatorWriter.AppearanceMatrix(bbox, rotate);
			appearanceStream[PdfNames.Matrix] = new PdfCosArray(matrix);

            double border_width = InkWidth;
			// Strokes are drawn only with a colour and a positive width. Otherwise the stream
			// holds just the opacity and transform setup, yet it is still stored as the
			// appearance.
			if (InkColor != null && border_width > 0)
			{
                int length = InkColor.WriteComponents(doubleBuffer, 0);
                NetStandard.PdfTokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, length, true);

				NetStandard.PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, new double[] { border_width });
				NetStandard.PdfTokenWriter.WriteText(appearanceStream.InternalStream, "w\n");

				// Round line joins and round line caps, so the freehand path has smooth corners
				// and ends.
				NetStandard.PdfTokenWriter.WriteText(appearanceStream.InternalStream, "1 j 1 J\n");

				PdfCosArray ink_list = AnnotationDictionary[PdfNames.InkList] as PdfCosArray;
				if (ink_list != null)
				{
					for (int index = 0; index < ink_list.Length; index++)
					{
						PdfCosArray pointsArray = ink_list[index] as PdfCosArray;
						if (pointsArray != null && pointsArray.Length > 0)
						{
							double[] points = pointsArray.GetDoubleArray();
							
							if(points.Length > 1)
							{
                                // Coordinates are shifted by the rectangle's lower-left corner so
                                // they are relative to the BBox origin. With LLX 100, x 130
                                // becomes 30.
                                double x0 = points[0] - rect.LLX;
                                double y0 = points[1] - rect.LLY;
                                NetStandard.PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, new double[] { x0, y0 });
								NetStandard.PdfTokenWriter.WriteText(appearanceStream.InternalStream, "m\n");
							}
							
							// Points are read in pairs; an odd trailing number is ignored.
							for (int pointIndex = 2; pointIndex + 1 < points.Length; pointIndex += 2)
							{
								double x = points[pointIndex] - rect.LLX;
								double y = points[pointIndex + 1] - rect.LLY;
								NetStandard.PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, new double[] { x, y });
								NetStandard.PdfTokenWriter.WriteText(appearanceStream.InternalStream, "l\n");
							}

							// The path is stroked only with at least two points, that is four
							// numbers. A single-point stroke gets a moveto but nothing is painted.
							if(points.Length > 3)
								NetStandard.PdfTokenWriter.WriteText(appearanceStream.InternalStream, "S\n");
						}
					}
				}
			}
			
			// Compression runs after all content has been written, and the Filter entry declares
			// the matching decoder.
			appearanceStream.InternalStream = Filter.Compress(appearanceStream.InternalStream);
			appearanceStream[PdfNames.Filter] = PdfNames.FlateDecode;

			var appearanceDictionary = new PdfCosDictionary();
			appearanceDictionary[PdfNames.N] = appearanceStream;

			// Replaces any existing AP entry with one holding only the normal appearance, and
			// caches a wrapper for it in the appearance field.
			AnnotationDictionary[PdfNames.AP] = appearanceDictionary;
			appearance = new PdfAnnotationAppearance(appearanceStream);
		}
	}
}
