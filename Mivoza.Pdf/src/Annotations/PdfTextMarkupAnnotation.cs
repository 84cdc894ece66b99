/*
 * Keeps a text markup annotation (highlight, underline, strike-out or squiggly) in step with its
 * PDF dictionary, and redraws its normal appearance stream whenever something that affects the
 * drawing changes. The public constructor, the TextMarkupType, PageRectangle, VisualQuadPoints and
 * TextMarkupColor setters each write their entries (Subtype, Rect, QuadPoints, C) into
 * AnnotationDictionary first and then call BuildAppearance, which reads those same entries back.
 * This order matters: BuildAppearance takes its shape, bounds and color only from the dictionary.
 * QuadPoints hold eight numbers per quadrilateral, and BuildAppearance draws one mark per group of
 * eight, relative to the lower-left corner of PageRectangle.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    ///<summary>
    ///Represents a text markup annotation.</summary>
    public class PdfTextMarkupAnnotation : PdfMarkupAnnotation
    {
        ///<summary>
        ///Initializes a new instance of the PdfTextMarkupAnnotation class.</summary>
        public PdfTextMarkupAnnotation() : base()
        {
            // Defaults are a highlight over a 1 by 1 rectangle in RGB (1, 1, 0). No QuadPoints
            // exist yet, so the appearance built below uses the fallback branches that draw over
            // the whole box.
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Highlight;
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new Double[] { 0, 0, 1, 1 });
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new Double[] { 1, 1, 0 });
            annotationType = PdfAnnotationType.TextMarkup;
            BuildAppearance();
        }

        /// <summary>
        /// A loaded annotation keeps the appearance already stored in its dictionary; nothing is
        /// rebuilt until a setter runs.
        /// </summary>
        internal PdfTextMarkupAnnotation(PdfCosDictionary dictionary) : base(dictionary)
        {
            annotationType = PdfAnnotationType.TextMarkup;
        }

        ///<summary>
        ///Gets or sets the text markup type.</summary>
        public PdfTextMarkupAnnotationType TextMarkupType
        {
            get
            {
                // A missing or unrecognised Subtype falls through to Highlight, so callers always
                // get one of the four markup types.
                PdfTextMarkupAnnotationType returnValue = PdfTextMarkupAnnotationType.Highlight;
                String subtypeName = AnnotationDictionary.GetString("/Subtype", "");
                if (subtypeName == "/Highlight")
                {
                    returnValue = PdfTextMarkupAnnotationType.Highlight;
                }
                else if (subtypeName == "/Squiggly")
                {
                    returnValue = PdfTextMarkupAnnotationType.Squiggly;
                }
                else if (subtypeName == "/StrikeOut")
                {
                    returnValue = PdfTextMarkupAnnotationType.StrikeOut;
                }
                else if (subtypeName == "/Underline")
                {
                    returnValue = PdfTextMarkupAnnotationType.Underline;
                }
                return returnValue;
            }
            set
            {
                // Changing to the type already reported skips the rebuild. Because unknown
                // subtypes report Highlight, setting Highlight on such an annotation leaves its
                // Subtype as it is.
                if (value != TextMarkupType)
                {
                    // The enum member name becomes the PDF name, for example StrikeOut gives
                    // "/StrikeOut", which is exactly the string the getter compares against.
                    AnnotationDictionary[PdfNames.Subtype] = new PdfCosName("/" + value.ToString());
                    BuildAppearance();
                }
            }
        }

        internal override PdfStandardRectangle PageRectangle
        {
            get
            {
                return base.PageRectangle;
            }
            set
            {
                base.PageRectangle = value;
                // Any earlier set of quadrilaterals is replaced by a single one covering the
                // rectangle, in the order upper-left, upper-right, lower-left, lower-right. For
                // example LLX 10, LLY 20, URX 110, URY 40 gives 10 40 110 40 10 20 110 20.
                AnnotationDictionary[PdfNames.QuadPoints] = new PdfCosArray(new Double[] { value.LLX, value.URY, value.URX, value.URY, value.LLX, value.LLY, value.URX, value.LLY });
                BuildAppearance();
            }
        }

        ///<summary>
        ///Gets or sets the visual points where the annotation should be applied on the page. Every 4 consecutive elements specify the coordinates of one quadrilateral.</summary>
        public PdfPoint[] VisualQuadPoints
        {
            get
            {
                PdfPoint[] returnValue = null;
                PdfCosArray quadPointsArray = AnnotationDictionary[PdfNames.QuadPoints] as PdfCosArray;
                if (quadPointsArray != null)
                {
                    // Each pair of numbers becomes one point; with an odd count the trailing
                    // number is left out by the integer division.
                    returnValue = new PdfPoint[quadPointsArray.Length / 2];
                    for (int dataIndex = 0; dataIndex < returnValue.Length; dataIndex++)
                    {
                        returnValue[dataIndex] = new PdfPoint(quadPointsArray.GetElementAsNumber(2 * dataIndex), quadPointsArray.GetElementAsNumber(2 * dataIndex + 1));
                    }
                }
                // Points stay in the stored standard coordinates when the annotation has no page,
                // because the conversion needs the page.
                if ((page != null) && (returnValue != null))
                {
                    for (int dataIndex = 0; dataIndex < returnValue.Length; dataIndex++)
                    {
                        returnValue[dataIndex] = page.ConvertStandardPointToVisualPoint(returnValue[dataIndex]);
                    }
                }
                return returnValue;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // The page is required up front since every incoming point is converted through it
                // before being stored.
                if (page == null)
                {
                    throw new ArgumentException("The annotation must be added to a page before setting the DisplayQuadPoints property.");
                }
                if (value.Length % 4 != 0)
                {
                    throw new ArgumentException("The length of DisplayQuadPoints must be a multiple of 4.");
                }
                // The bounds start far outside any expected coordinate, so the first point sets
                // all four, and Rect ends up as the bounding box of every converted point.
                Double left = 999999;
                Double right = -999999;
                Double bottom = 999999;
                Double top = -999999;
                PdfCosArray elements = new PdfCosArray();
                for (int pointIndex = 0; pointIndex < value.Length; pointIndex++)
                {
                    PdfPoint currentPoint = page.ConvertVisualPointToStandardPoint(value[pointIndex]);
                    if (currentPoint.X < left)
                    {
                        left = currentPoint.X;
                    }
                    if (currentPoint.X > right)
                    {
                        right = currentPoint.X;
                    }
                    if (currentPoint.Y < bottom)
                    {
                        bottom = currentPoint.Y;
                    }
                    if (currentPoint.Y > top)
                    {
                        top = currentPoint.Y;
                    }
                    elements.Add(new PdfCosNumber(currentPoint.X));
                    elements.Add(new PdfCosNumber(currentPoint.Y));
                }
                // QuadPoints and Rect are both written before BuildAppearance, which offsets the
                // quad coordinates by Rect's lower-left corner.
                AnnotationDictionary[PdfNames.QuadPoints] = elements;
                AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new Double[] { left, bottom, right, top });
                BuildAppearance();
            }
        }

        ///<summary>
        ///Gets or sets the line color of the annotation.</summary>
        public PdfColor TextMarkupColor
        {
            get
            {
                PdfColor returnValue = null;
                PdfCosArray colorArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (colorArray != null)
                {
                    Double[] colorData = colorArray.GetDoubleArray();
                    // Only 1, 3 or 4 components map to gray, RGB or CMYK; any other length,
                    // including an empty array, yields null.
                    switch (colorData.Length)
                    {
                        case 1:
                            {
                                returnValue = new PdfGrayColor(colorData[0]);
                                break;
                            }
                        case 3:
                            {
                                // RGB components from 0 to 1 are scaled to bytes with rounding,
                                // for example 0.5 gives 255 * 0.5 + 0.5 = 128.
                                returnValue = new PdfRgbColor((Byte)(255 * colorData[0] + 0.5), (Byte)(255 * colorData[1] + 0.5), (Byte)(255 * colorData[2] + 0.5));
                                break;
                            }
                        case 4:
                            {
                                returnValue = new PdfCmykColor(colorData[0], colorData[1], colorData[2], colorData[3]);
                                break;
                            }
                    }
                }
                return returnValue;
            }
            set
            {
                if (value != null)
                {
                    // Only these three color spaces can be written to C, because the getter
                    // rebuilds colors from the component count alone.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("TextMarkupColor", "TextMarkupColor must be Gray, RGB or CMYK.");
                    }
                    Double[] colorData = value.Components;
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(colorData);
                }
                else
                {
                    // With no color, BuildAppearance writes only the graphics state prefix, so the
                    // annotation draws nothing.
                    AnnotationDictionary[PdfNames.C] = null;
                }
                BuildAppearance();
            }
        }

        override internal void BuildAppearance()
        {
            // A fresh form XObject replaces the previous appearance on every call rather than
            // editing it.
            PdfCosStream stream = new PdfCosStream();
            stream[PdfNames.Type] = PdfNames.XObject;
            stream[PdfNames.Subtype] = PdfNames.Form;
            stream[PdfNames.FormType] = new PdfCosNumber(1);

            PdfCosArray procSetArray = new PdfCosArray();
            procSetArray.Add(PdfNames.PDF);
            PdfCosDictionary formResourcesDictionary = new PdfCosDictionary();
            formResourcesDictionary[PdfNames.ProcSet] = procSetArray;

            PdfCosDictionaryContainer graphicsStateDictionary = new PdfCosDictionaryContainer();
            graphicsStateDictionary[PdfNames.Type] = PdfNames.ExtGState;
            // The CA and ca entries are written only for partial opacity, so a fully opaque
            // annotation has just the Type and blend mode.
            if (Opacity < 1)
            {
                graphicsStateDictionary[PdfNames.CA] = new PdfCosNumber(Opacity);
                graphicsStateDictionary[PdfNames.ca] = new PdfCosNumber(Opacity);
            }
            // Multiply blending is always set, letting the mark darken whatever lies underneath
            // it.
            graphicsStateDictionary[PdfNames.BM] = PdfNames.Multiply;
            PdfCosDictionary extGStateDictionary = new PdfCosDictionary();
            extGStateDictionary["/GS1"] = graphicsStateDictionary;
            formResourcesDictionary[PdfNames.ExtGState] = extGStateDictionary;
            // The content stream must start by selecting GS1, the name registered in the resources
            // just above.
            String contentPrefix = "/GS1 gs\r\n";
            stream[PdfNames.Resources] = formResourcesDictionary;

            // We need to take rotation into account
            PdfStandardRectangle bounds = PageRectangle;
            Double width = bounds.Width;
            Double height = bounds.Height;
            Int32 rotation = Rotation;
            // For quarter-turn rotations the form box is built with width and height swapped, and
            // the matrix below turns it back onto the page rectangle.
            if (((((rotation == 90) || (rotation == -90)) || (rotation == 270)) || (rotation == -270)))
            {
                width = bounds.Height;
                height = bounds.Width;
            }
            Double[] bboxValues = new Double[] { 0, 0, width, height };
            stream[PdfNames.BBox] = new PdfCosArray(bboxValues);

            Double[] matrixValues = ContentOperatorWriter.AppearanceMatrix(bboxValues, rotation);
            stream[PdfNames.Matrix] = new PdfCosArray(matrixValues);

            PdfBlockStream contentStream = new PdfBlockStream();
            stream.InternalStream = contentStream;
            PdfTokenWriter.WriteText(contentStream, contentPrefix);
            PdfColor color = TextMarkupColor;

            PdfCosArray quadPoints = AnnotationDictionary[PdfNames.QuadPoints] as PdfCosArray;
            Double[] points = null;
            Int32 pointCount = 0;
            Double left = 0;
            Double bottom = 0;
            if (quadPoints != null)
            {
                points = quadPoints.GetDoubleArray();
                // Eight numbers make one quadrilateral; extra numbers short of a full group are
                // ignored.
                pointCount = points.Length / 8;
                // Quad points are in page space, so subtracting this lower-left corner moves them
                // into the form's own space, whose box starts at 0 0.
                PdfStandardRectangle annotationRectangle = PageRectangle;
                left = annotationRectangle.LLX;
                bottom = annotationRectangle.LLY;
            }

            if (color != null)
            {
                // save color to temporaryDouble[]
                Int32 fillEnd = color.WriteComponents(doubleBuffer, 0);

                // The color components written into the shared doubleBuffer above are read back by
                // every branch, up to the position WriteComponents returned.
                switch (TextMarkupType)
                {
                    case PdfTextMarkupAnnotationType.Highlight:
                        {
                            // The last argument is false here, where the shape is filled with f;
                            // the stroking branches below pass true.
                            PdfTokenWriter.WriteColor(contentStream, doubleBuffer, 0, fillEnd, false);
                            if (pointCount > 0)
                            {
                                // The path visits points 1, 2, 4, 3 of each quadrilateral, going
                                // around its edge instead of crossing it diagonally, then closes
                                // and fills it.
                                for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
                                {
                                    Int32 baseIndex = pointIndex * 8;
                                    //"m x y l h f"
                                    PdfTokenWriter.WriteNumbers(contentStream, new Double[] { (points[baseIndex] - left), (points[baseIndex + 1] - bottom) });
                                    PdfTokenWriter.WriteText(contentStream, "m ");
                                    PdfTokenWriter.WriteNumbers(contentStream, new Double[] { (points[baseIndex + 2] - left), (points[baseIndex + 3] - bottom) });
                                    PdfTokenWriter.WriteText(contentStream, "l ");
                                    PdfTokenWriter.WriteNumbers(contentStream, new Double[] { (points[baseIndex + 6] - left), (points[baseIndex + 7] - bottom) });
                                    PdfTokenWriter.WriteText(contentStream, "l ");
                                    PdfTokenWriter.WriteNumbers(contentStream, new Double[] { (points[baseIndex + 4] - left), (points[baseIndex + 5] - bottom) });
                                    PdfTokenWriter.WriteText(contentStream, "l h f\r\n");
                                }
                            }
                            else
                            {
                                // With no quad points, the whole form box is filled instead.
                                PdfTokenWriter.WriteText(contentStream, "0 0 ");
                                PdfTokenWriter.WriteNumbers(contentStream, new[] { width, height });
                                PdfTokenWriter.WriteText(contentStream, "re f");
                            }
                            break;
                        }
                    case PdfTextMarkupAnnotationType.Underline:
                        {
                            // A line width of 1 is set here; the other stroking branches keep the
                            // default width.
                            PdfTokenWriter.WriteText(contentStream, "1 w ");
                            PdfTokenWriter.WriteColor(contentStream, doubleBuffer, 0, fillEnd, true);
                            if (pointCount > 0)
                            {
                                // Each line runs along the bottom edge (points 3 and 4), raised by
                                // 0.5 so the 1 unit line lies entirely above that edge.
                                for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
                                {
                                    Int32 baseIndex = pointIndex * 8;
                                    //"m x y l S"
                                    PdfTokenWriter.WriteNumbers(contentStream, new Double[] { (points[baseIndex + 4] - left), ((points[baseIndex + 5] - bottom) + 0.5) });
                                    PdfTokenWriter.WriteText(contentStream, "m ");
                                    PdfTokenWriter.WriteNumbers(contentStream, new Double[] { (points[baseIndex + 6] - left), ((points[baseIndex + 7] - bottom) + 0.5) });
                                    PdfTokenWriter.WriteText(contentStream, "l S\r\n");
                                }
                            }
                            else
                            {
                                PdfTokenWriter.WriteText(contentStream, "0 0.5 m ");
                                PdfTokenWriter.WriteNumbers(contentStream, new[] { width });
                                PdfTokenWriter.WriteText(contentStream, "0.5 l S");
                            }
                            break;
                        }
                    case PdfTextMarkupAnnotationType.StrikeOut:
                        {
                            PdfTokenWriter.WriteColor(contentStream, doubleBuffer, 0, fillEnd, true);
                            if (pointCount > 0)
                            {
                                // Each line joins the midpoint of the left edge (points 1 and 3)
                                // to the midpoint of the right edge (points 2 and 4). For example
                                // tops at y 40 and bottoms at y 20 put the line at y 30.
                                for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
                                {
                                    Int32 baseIndex = pointIndex * 8;
                                    //"m x y l S"
                                    Double lineStartPointX = ((points[baseIndex + 0] + points[baseIndex + 4]) / 2) - left;
                                    Double lineStartPointY = ((points[baseIndex + 1] + points[baseIndex + 5]) / 2) - bottom;
                                    Double lineEndPointX = ((points[baseIndex + 2] + points[baseIndex + 6]) / 2) - left;
                                    Double lineEndPointY = ((points[baseIndex + 3] + points[baseIndex + 7]) / 2) - bottom;
                                    PdfTokenWriter.WriteNumbers(contentStream, new Double[] { lineStartPointX, lineStartPointY });
                                    PdfTokenWriter.WriteText(contentStream, "m ");
                                    PdfTokenWriter.WriteNumbers(contentStream, new Double[] { lineEndPointX, lineEndPointY });
                                    PdfTokenWriter.WriteText(contentStream, "l S\r\n");
                                }
                            }
                            else
                            {
                                PdfTokenWriter.WriteText(contentStream, "0 ");
                                PdfTokenWriter.WriteNumbers(contentStream, new Double[] { (height / 2) });
                                PdfTokenWriter.WriteText(contentStream, "m ");
                                PdfTokenWriter.WriteNumbers(contentStream, new Double[] { width, (height / 2) });
                                PdfTokenWriter.WriteText(contentStream, " l S");
                            }
                            break;
                        }
                    case PdfTextMarkupAnnotationType.Squiggly:
                        {
                            PdfTokenWriter.WriteColor(contentStream, doubleBuffer, 0, fillEnd, true);
                            if (pointCount > 0)
                            {
                                for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
                                {
                                    Int32 baseIndex = pointIndex * 8;
                                    //"m x y l S;"
                                    Double startPointX = points[baseIndex + 4] - left;
                                    Double startPointY = points[baseIndex + 5] - bottom;
                                    Double endPointX = points[baseIndex + 6] - left;
                                    Double endPointY = points[baseIndex + 7] - bottom;

                                    // The zigzag is drawn only along a horizontal bottom edge,
                                    // stepping 2 units at a time and alternating between 0 and +2
                                    // in height. It is sized by the length of the edge. Sloped
                                    // edges get a straight line
                                    // instead.
                                    if (startPointY == endPointY)
                                    {
                                        PdfTokenWriter.WriteNumbers(contentStream, new Double[] { startPointX, startPointY });
                                        PdfTokenWriter.WriteText(contentStream, " m ");
                                        Boolean lineTopState = true;
                                        Double gap = 2;
                                        // Vertices are placed every 2 units while still short of
                                        // the edge end. An edge 7 long gets vertices at 2
                                        // (raised), 4 (flat) and 6 (raised), and one 2 or shorter
                                        // gets none after the move.
                                        for (Double xPointShift = 2; xPointShift < endPointX - startPointX; xPointShift += gap)
                                        {
                                            PdfTokenWriter.WriteNumbers(contentStream, new[] { startPointX + xPointShift, startPointY + (lineTopState ? gap : 0) });
                                            PdfTokenWriter.WriteText(contentStream, "l ");
                                            lineTopState = !lineTopState;
                                        }
                                        PdfTokenWriter.WriteText(contentStream, "S\r\n");
                                    }
                                    else
                                    {
                                        PdfTokenWriter.WriteNumbers(contentStream, new Double[] { startPointX, startPointY });
                                        PdfTokenWriter.WriteText(contentStream, "m ");
                                        PdfTokenWriter.WriteNumbers(contentStream, new Double[] { endPointX, endPointY });
                                        PdfTokenWriter.WriteText(contentStream, "l S\r\n");
                                    }
                                }
                            }
                            else
                            {
                                PdfTokenWriter.WriteText(contentStream, "0 0 m ");
                                Boolean lineTopState = true;
                                Double gap = 2;
                                // Without quad points the same zigzag runs along the bottom of the
                                // form box, sized by its width.
                                for (Double xPointShift = 2; xPointShift < width; xPointShift += gap)
                                {
                                    PdfTokenWriter.WriteNumbers(contentStream, new[] { xPointShift, lineTopState ? gap : 0 });
                                    PdfTokenWriter.WriteText(contentStream, "l ");
                                    lineTopState = !lineTopState;
                                }
                                PdfTokenWriter.WriteText(contentStream, "S");
                            }
                            break;
                        }
                }
            }
            // The content is compressed before the Filter entry is set, and the two must agree so
            // readers can decode the stream.
            stream.InternalStream = Filter.Compress(stream.InternalStream);
            stream[PdfNames.Filter] = PdfNames.FlateDecode;

            PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
            appearanceDictionary[PdfNames.N] = stream;
            // The stream becomes the normal appearance, and the appearance field is refreshed to
            // wrap the same stream so it matches the dictionary.
            AnnotationDictionary[PdfNames.AP] = appearanceDictionary;
            appearance = new PdfAnnotationAppearance(stream);
        }
    }
}
