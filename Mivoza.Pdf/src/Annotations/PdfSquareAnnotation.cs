/*
 * Models a Square annotation that draws its own appearance: a rectangle filled with the interior
 * color, stroked with the border color, or both. Every change to the interior color, border or
 * page rectangle calls BuildAppearance. That method regenerates a compressed Form XObject sized to
 * the current rectangle and stores it both as /AP N and as the cached appearance object. Rotation
 * swaps the box dimensions, opacity below 1 adds a graphics state, and a dashed border adds a dash
 * pattern before the rectangle is painted.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    public class PdfSquareAnnotation
           : PdfMarkupAnnotation
    {
        /// <summary>
        /// The border whose width, style and dash pattern BuildAppearance reads; null means no
        /// border, so nothing is stroked.
        /// </summary>
        protected PdfAnnotationBorder border;

        /// <summary>
        /// New squares start as a 1 by 1 rectangle with red under /C, and get a generated
        /// appearance at once.
        /// </summary>
        public PdfSquareAnnotation()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Square;
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray( new double[] { 0, 0, 1, 1 } );
            AnnotationDictionary[PdfNames.C] = new PdfCosArray( new double[] { 1, 0, 0 } );
            annotationType = PdfAnnotationType.Square;

            BuildAppearance();
        }

        /// <summary>
        /// Wraps an existing dictionary without regenerating its appearance.
        /// </summary>
        internal PdfSquareAnnotation( PdfCosDictionary dictionary )
            : base( dictionary )
        {
            annotationType = PdfAnnotationType.Square;
        }

        public PdfColor InteriorColor
        {
            get
            {
                PdfColor result = null;

                // The fill color is read from /IC; null is returned when it is missing or its
                // length is not 1, 3 or 4.
                PdfCosArray colorComponents = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
                if( colorComponents != null )
                {
                    double[] components = colorComponents.GetDoubleArray();
                    switch( components.Length )
                    {
                    case 1:
                        result = new PdfGrayColor( components[0] );
                        break;

                    case 3:
                        result = new PdfRgbColor( (byte)( 255 * components[0] + 0.5 ),
                            (byte)( 255 * components[1] + 0.5 ), (byte)( 255 * components[2] + 0.5 ) );
                        break;

                    case 4:
                        result = new PdfCmykColor( components[0], components[1], components[2], components[3] );
                        break;
                    }
                }

                return result;
            }

            set
            {
                // Skips the write and the rebuild when the new value compares equal to what the
                // getter returns.
                if( InteriorColor != value )
                {
                    if( value != null )
                    {
                        if( value.ColorSpace.Type != PdfColorSpaceType.Gray
                         && value.ColorSpace.Type != PdfColorSpaceType.Rgb
                         && value.ColorSpace.Type != PdfColorSpaceType.Cmyk )
                        {
                            throw new System.ArgumentOutOfRangeException( "InteriorColor", "InteriorColor must be Gray, RGB or CMYK." );
                        }

                        double[] components = value.Components;
                        AnnotationDictionary[PdfNames.IC] = new PdfCosArray( components );
                    }
                    else
                    {
                        // Null removes the fill, so BuildAppearance no longer adds 1 to the paint
                        // operator index.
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

                if( border != null )
                {
                    // The border's own dictionary becomes /BS, and the border is linked back to
                    // this annotation.
                    AnnotationDictionary[PdfNames.BS] = border.CosDictionary;
                    border.Annotation = this;
                    BuildAppearance();
                }
                else
                {
                    // Removing /BS and rebuilding leaves borderWidth at 0, so no border is
                    // stroked.
                    AnnotationDictionary.RemoveKey( "/BS" );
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
                // The appearance is rebuilt after each rectangle change so that its bounding box
                // follows the new size.
                base.PageRectangle = value;
                BuildAppearance();
            }
        }

        internal override void BuildAppearance()
        {
            PdfCosStream ds = new PdfCosStream();
            ds[PdfNames.Type] = PdfNames.XObject;
            ds[PdfNames.Subtype] = PdfNames.Form;
            ds[PdfNames.FormType] = new PdfCosNumber( 1 );

            PdfCosArray procSet = new PdfCosArray();
            procSet.Add( PdfNames.PDF );

            PdfCosDictionary res = new PdfCosDictionary();
            res[PdfNames.ProcSet] = procSet;

            string extState = "";

            // for setting opacity
            if( Opacity < 1.0 && Opacity >= 0 )
            {
                PdfCosDictionaryContainer opacityContainer = new PdfCosDictionaryContainer();
                opacityContainer[PdfNames.Type] = PdfNames.ExtGState;
                opacityContainer[PdfNames.CA] = new PdfCosNumber( Opacity );
                opacityContainer[PdfNames.ca] = new PdfCosNumber( Opacity );

                PdfCosDictionary opacityOuter = new PdfCosDictionary();
                opacityOuter["/Opacity"] = opacityContainer;
                res[PdfNames.ExtGState] = opacityOuter;
                extState = "/Opacity gs\r\n";
            }

            ds[PdfNames.Resources] = res;

            PdfStandardRectangle irect = PageRectangle;

            double width = irect.Width;
            double height = irect.Height;
            int rot = this.Rotation;
            // Quarter-turn rotations swap the box sides: a 100 by 50 page rectangle at 90 degrees
            // gives a bounding box of 0 0 50 100.
            if( rot == 90 || rot == -90 || rot == 270 || rot == -270 )
            {
                width = irect.Height;
                height = irect.Width;
            }

            double[] bbox = new double[ 4 ] { 0, 0, width, height };
            ds[PdfNames.BBox] = new PdfCosArray( bbox );

            double[] matrix = NetStandard.ContentOperatorWriter.AppearanceMatrix( bbox, rot );
            ds[PdfNames.Matrix] = new PdfCosArray( matrix );

            ds.InternalStream = new PdfBlockStream();
            NetStandard.PdfTokenWriter.WriteText( ds.InternalStream, extState );

            // The index is built bit by bit: +2 for stroke, +1 for fill. So 0 paints nothing, 1
            // fills (f), 2 strokes (S) and 3 does both (B).
            string[] fillOrStroke = new string[4] { "", "f", "S", "B" };
            int shapeType = 0;

            double borderWidth = 0;
            PdfAnnotationBorderStyle borderStyle = PdfAnnotationBorderStyle.Solid;
            double[] borderDashPattern = null;

            if( border != null )
            {
                borderWidth = border.Width;
                borderStyle = border.Style;
                borderDashPattern = border.DashPattern;
            }

            PdfColor lineColor = GetBorderColor();
            // Stroking needs both a border color and a positive width; WriteComponents puts the
            // components into doubleBuffer and returns how many it wrote.
            if( lineColor != null && borderWidth > 0 )
            {
                int strokeWriteLength = lineColor.WriteComponents( doubleBuffer, 0 );
                NetStandard.PdfTokenWriter.WriteColor( ds.InternalStream, doubleBuffer, 0, strokeWriteLength, true );
                shapeType += 2;
            }

            if( InteriorColor != null )
            {
                int fillWriteLength = InteriorColor.WriteComponents( doubleBuffer, 0 );
                NetStandard.PdfTokenWriter.WriteColor( ds.InternalStream, doubleBuffer, 0, fillWriteLength, false );
                shapeType++;
            }

            if( borderWidth > 0 )
            {
                // set 'w'
                NetStandard.PdfTokenWriter.WriteNumbers( ds.InternalStream, new double[] { borderWidth } );
                NetStandard.PdfTokenWriter.WriteText( ds.InternalStream, "w\n" );
            }

            if( borderStyle == PdfAnnotationBorderStyle.Dashed )
            {
                if( borderDashPattern == null )
                {
                    // A dashed border without its own pattern uses 3 on, 3 off; the pattern is
                    // always written with phase 0.
                    borderDashPattern = new double[] { 3, 3 };
                }

                NetStandard.PdfTokenWriter.WriteText( ds.InternalStream, "[" );
                NetStandard.PdfTokenWriter.WriteNumbers( ds.InternalStream, borderDashPattern );
                NetStandard.PdfTokenWriter.WriteText( ds.InternalStream, "] 0 d\n" );
            }

            // The rectangle is inset by half the border width so the stroke stays inside the box:
            // in a 20 by 20 box, a width of 2 gives 1 1 18 18 re.
            double x = borderWidth / 2;
            double y = borderWidth / 2;
            double w = width - borderWidth;
            double h = height - borderWidth;

            NetStandard.PdfTokenWriter.WriteNumbers( ds.InternalStream, new double[] { x, y, w, h } );
            NetStandard.PdfTokenWriter.WriteText( ds.InternalStream, "re\n" );
            NetStandard.PdfTokenWriter.WriteText( ds.InternalStream, fillOrStroke[shapeType] + "\n" );

            // Compression and the FlateDecode filter are set together, after all operators have
            // been written.
            ds.InternalStream = Filter.Compress( ds.InternalStream );
            ds[PdfNames.Filter] = PdfNames.FlateDecode;

            PdfCosDictionary apDic = new PdfCosDictionary();
            apDic[PdfNames.N] = ds;

            // A fresh /AP holding only N replaces any appearance stored earlier, and the cached
            // appearance object is updated to the same stream.
            AnnotationDictionary[PdfNames.AP] = apDic;

            appearance = new PdfAnnotationAppearance( ds );
        }
    }
}
