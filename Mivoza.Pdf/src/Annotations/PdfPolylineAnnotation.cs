/*
 * Polyline markup annotation whose vertices live in the Vertices array of the annotation
 * dictionary, stored in page space and converted to or from visual coordinates through the owning
 * page. Setting Points recomputes Rect from the vertices, and setting Points, InteriorColor or
 * Border then rebuilds the normal appearance. BuildAppearance reads the vertices, the border and
 * the colors and writes them as a path in a compressed Form XObject under AP. The Points setter
 * needs the annotation to be on a page already.
 */
using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents Polyline (polygon) annotation.
	/// </summary>
	public class PdfPolylineAnnotation : PdfMarkupAnnotation
	{
		#region Members

		/// <summary>
		/// Backing field for Border; BuildAppearance takes width, style and dash pattern from it,
		/// and null means zero width and a solid style.
		/// </summary>
		protected PdfAnnotationBorder border;

		#endregion // Members

		#region Constructors

		public PdfPolylineAnnotation() : base()
		{
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.PolyLine;
			// Rect starts as a 1-unit box and is only widened once Points is set.
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(0, 0, 1, 1);
			AnnotationDictionary[PdfNames.C] = new PdfCosArray(1.0d, 0.0d, 0.0d);
			annotationType = PdfAnnotationType.Polyline;
			// Builds the appearance at once, so a new annotation has an AP entry even before it
			// has any vertices.
			BuildAppearance();
		}

		internal PdfPolylineAnnotation(PdfCosDictionary dictionary) : base(dictionary)
		{
			// A loaded annotation keeps the appearance its dictionary already holds; nothing is
			// rebuilt here.
			annotationType = PdfAnnotationType.Polyline;
		}

		#endregion // Constructors

		#region Properties

		public PdfPoint[] Points
		{
			get
			{
				PdfPoint[] points = null;

				PdfCosArray pointsArray = AnnotationDictionary[PdfNames.Vertices] as PdfCosArray;

				if (pointsArray != null)
				{
					if (pointsArray.Length > 0)
					{
						// Integer division drops an odd trailing number, so 5 numbers give 2
						// points; a missing or empty Vertices array gives null.
						points = new PdfPoint[pointsArray.Length / 2];
						for (int i = 0; i < points.Length; i++)
						{
							double x = pointsArray.GetElementAsNumber(2 * i);
							double y = pointsArray.GetElementAsNumber(2 * i + 1);

							// Without a page there is no conversion, so the raw page-space values
							// are returned.
							if (Page != null)
								points[i] = PageSpaceHelper.PageToVisual(new PdfPoint(x, y), Page);
							else
								points[i] = new PdfPoint(x, y);
						}
					}
				}
				return points;
			}
			set
			{
				// The page is required because VisualToPage needs it to convert every vertex.
				if (Page == null)
				{
					throw new ArgumentException("You must add the annotation to a page before setting the Points property.");
				}

				if (value == null)
				{
					// Clearing returns before Rect and the appearance are touched, so both keep
					// their previous values.
					AnnotationDictionary[PdfNames.Vertices] = null;
					return;
				}

				// Start values for the running min and max, replaced by the first non-null point.
				double x1 = 999999;
				double y1 = 999999;
				double x2 = -999999;
				double y2 = -999999;
				bool pointsAdded = false;
				PdfCosArray pointsArray = new PdfCosArray();
				AnnotationDictionary[PdfNames.Vertices] = pointsArray;
				for (int i = 0; i < value.Length; i++)
				{
					// Null entries are skipped and add nothing to Vertices or to the bounds.
					if (value[i] != null)
					{
						PdfPoint point = PageSpaceHelper.VisualToPage(value[i], Page);

						pointsArray.Add(new PdfCosNumber(point.X));
						pointsArray.Add(new PdfCosNumber(point.Y));
						
						if (point.X < x1)
							x1 = point.X;
						if (point.X > x2)
							x2 = point.X;
						if (point.Y < y1)
							y1 = point.Y;
						if (point.Y > y2)
							y2 = point.Y;
	
						pointsAdded = true;
					}
				}
				if (pointsAdded)
				{
					// Rect is the vertex bounding box grown by 25 on each side; (100,200) and
					// (300,250) give [75 175 325 275]. If every entry was null, Vertices is empty
					// and Rect is unchanged.
					AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(x1 - 25, y1 - 25, x2 + 25, y2 + 25);
				}
				BuildAppearance();
			}
		}

		public override PdfVisualRectangle VisualRectangle
		{
			get
			{
				return base.VisualRectangle;
			}
			set
			{
				// Rect is derived from the vertices, so it cannot be set on its own.
				throw new InvalidOperationException("VisualRectangle property cannot be set for polyline / polygon annotations, use the Points property instead.");
			}
		}

		public PdfColor InteriorColor
		{
			get
			{
				PdfColor color = null;

				PdfCosArray c = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
				if (c != null)
				{
					double[] colors = c.GetDoubleArray();

					// The number of IC components selects the color space; any other count yields
					// null.
					switch (colors.Length)
					{
						case 1:
							color = new PdfGrayColor(colors[0]);
							break;
						case 3:
							// Components are stored from 0 to 1 and rounded to bytes, so 0.5 gives
							// 128.
							color = new PdfRgbColor((byte)(255 * colors[0] + 0.5), (byte)(255 * colors[1] + 0.5), (byte)(255 * colors[2] + 0.5));
							break;
						case 4:
							color = new PdfCmykColor(colors[0], colors[1], colors[2], colors[3]);
							break;
						default:
							break;
					}
				}

				return color;
			}
			set
			{
				// IC is rewritten and the appearance rebuilt only when the new value differs from
				// the color read back from IC.
				if(InteriorColor != value)
				{
					if (value != null)
					{
						if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
						{
							throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
						}
						double[] components = value.Components;
						AnnotationDictionary[PdfNames.IC] = new PdfCosArray(components);
					}
					else
					{
						AnnotationDictionary[PdfNames.IC] = null;
					}
					BuildAppearance();
				}
			}
		}

		public PdfAnnotationBorder Border
		{
			get
			{
				return border;
			}
			set
			{
				border = value;
				if (border != null)
				{
					AnnotationDictionary[PdfNames.BS] = border.CosDictionary;
					// The border points back at this annotation.
					border.Annotation = this;
					BuildAppearance();
				}
				else
				{
					// Removing BS leaves the appearance with zero width and a solid style.
					AnnotationDictionary.RemoveKey("/BS");
					BuildAppearance();
				}
			}
		}

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Rebuilds the Form XObject. It writes, in order, opacity, the rotation scale, the colors,
		/// the line width, the dash pattern and then the path with its paint operator. It replaces
		/// AP with a dictionary holding only N.
		/// </summary>
		internal override void BuildAppearance()
		{
			PdfCosStream _as = new PdfCosStream();
			_as[PdfNames.Type] = PdfNames.XObject;
			_as[PdfNames.Subtype] = PdfNames.Form;
			_as[PdfNames.FormType] = new PdfCosNumber(1);

			PdfCosArray _procSet = new PdfCosArray();
			_procSet.Add(PdfNames.PDF);
			PdfCosDictionary _resources = new PdfCosDictionary();
			_resources[PdfNames.ProcSet] = _procSet;

			/* Write opacity graphical state if opacity is set. */
			string _opacityResource = "";
			// An ExtGState is written only for opacity in [0,1). CA and ca set stroke and fill
			// alike.
			if (Opacity < 1.0d && Opacity >= 0.0d)
			{
				PdfCosDictionaryContainer _graphicalState = new PdfCosDictionaryContainer();
				_graphicalState[PdfNames.Type] = PdfNames.ExtGState;
				_graphicalState[PdfNames.CA] = new PdfCosNumber(Opacity);
				_graphicalState[PdfNames.ca] = new PdfCosNumber(Opacity);
				PdfCosDictionary _extGState = new PdfCosDictionary();
				_extGState["/Opacity"] = _graphicalState;
				_resources[PdfNames.ExtGState] = _extGState;
				_opacityResource = "/Opacity gs\r\n";
			}
			_as[PdfNames.Resources] = _resources;

			_as.InternalStream = new PdfBlockStream();
			_as.InternalStream.WriteText(_opacityResource);

			PdfStandardRectangle _rect = PageRectangle;

			double width = _rect.Width;
			double height = _rect.Height;

			int rotation = Rotation;
			// Quarter turns swap width and height. For a 200x100 rect, width becomes 100 and
			// height 200, so sx is 2 and sy is 0.5, and "0.5 0 0 2 0 0 cm" is written.
			if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
			{
				width = _rect.Height;
				height = _rect.Width;

				double sx = _rect.Width / width;
				double sy = _rect.Height / height;

				_as.InternalStream.WriteNumbers(sy, 0, 0, sx);
				_as.InternalStream.WriteText("0 0 cm\n");
			}


			#region Write form dimensions

			double[] boundingBox = new double[] { 0.0d, 0.0d, width, height };
			_as[PdfNames.BBox] = new PdfCosArray(boundingBox);

			double[] transformationMatrix = ContentOperatorWriter.AppearanceMatrix(boundingBox, rotation);
			_as[PdfNames.Matrix] = new PdfCosArray(transformationMatrix);

			#endregion // Write form dimensions

			#region Draw line and fill path

			// Index 0 paints nothing, 1 fills, 2 strokes and 3 does both. A stroke sets 2 and an
			// interior color adds 1, so both together give B.
			string[] instruction = { "", "f", "S", "B" };
			int instructionIndex = 0;

			double borderWidth = 0.0d;
			PdfAnnotationBorderStyle style = PdfAnnotationBorderStyle.Solid;
			double[] dashPattern = null;

			if (border != null)
			{
				borderWidth = border.Width;
				style = border.Style;
				dashPattern = border.DashPattern;
			}

			PdfColor stroke = GetBorderColor();
			// Without a positive border width no stroke color is set, so only an interior color
			// can make the shape visible.
			if (stroke != null && borderWidth > 0)
			{
				int count = stroke.WriteComponents(doubleBuffer, 0);
				_as.InternalStream.WriteColor(doubleBuffer, 0, count, true);
				instructionIndex = 2;
			}

			if (InteriorColor != null)
			{
				int count = InteriorColor.WriteComponents(doubleBuffer, 0);
				_as.InternalStream.WriteColor(doubleBuffer, 0, count, false);
				instructionIndex++;
			}

			if (borderWidth > 0)
			{
				_as.InternalStream.WriteNumbers(borderWidth);
				_as.InternalStream.WriteText("w\n");
			}
			if (style == PdfAnnotationBorderStyle.Dashed)
			{
				if (dashPattern == null)
				{
					// Dashed style with no pattern falls back to 3 on, 3 off.
					dashPattern = new double[] { 3, 3 };
				}
				_as.InternalStream.WriteText("[");
				_as.InternalStream.WriteNumbers(dashPattern);
				_as.InternalStream.WriteText("] 0 d\n");
			}

			PdfCosArray pointsArray = AnnotationDictionary[PdfNames.Vertices] as PdfCosArray;
			if (pointsArray != null)
			{
				if (pointsArray.Length > 0)
				{
					double[] points = pointsArray.GetDoubleArray();

					if (points.Length > 1)
					{
						// Vertices are in page space; subtracting the rect's lower-left corner
						// moves them into form space, where the BBox starts at 0,0.
						double x = points[0] - _rect.LLX;
						double y = points[1] - _rect.LLY;
						_as.InternalStream.WriteNumbers(x, y);
						_as.InternalStream.WriteText("m\n");
					}
					// Only full x,y pairs become line segments; an odd trailing number is ignored.
					for (int i = 2; i + 1 < points.Length; i += 2)
					{
						double x = points[i] - _rect.LLX;
						double y = points[i + 1] - _rect.LLY;
						_as.InternalStream.WriteNumbers(x, y);
						_as.InternalStream.WriteText("l\n");
					}

					// The paint operator is written only for at least two points. The path is
					// closed with h only when annotationType is Polygon.
					if (points.Length > 3)
					{
						if (annotationType == PdfAnnotationType.Polygon)
						{
							_as.InternalStream.WriteText("h ");
						}
						_as.InternalStream.WriteText(instruction[instructionIndex] + "\n");
					}
				}
			}

			#endregion // Draw line and fill path

			// The content is compressed, and the Filter entry is set to FlateDecode to match.
			_as.InternalStream = Filter.Compress(_as.InternalStream);
			_as[PdfNames.Filter] = PdfNames.FlateDecode;

			PdfCosDictionary ap = new PdfCosDictionary();
			ap[PdfNames.N] = _as;
			AnnotationDictionary[PdfNames.AP] = ap;
			appearance = new PdfAnnotationAppearance(_as);
		}

		#endregion // Methods
	}
}
