/*
 * Builds a square annotation whose border is drawn as a cloud. The cloud effect lives in the
 * annotation's BE dictionary as style C plus an intensity I, and an appearance form XObject is
 * regenerated from it. Setting Intensity clamps the value to 1..2, creates the BE dictionary if it
 * is missing and rebuilds the appearance at once. BuildAppearance reads Intensity back to size the
 * scallops. It sizes the stream's bounding box and matrix from the page rectangle and rotation,
 * applies opacity through an ExtGState, and compresses the stream with Flate.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
using System;
using System.Linq;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a cloud square annotation.
    /// </summary>
    public class PdfCloudSquareAnnotation : PdfSquareAnnotation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCloudSquareAnnotation"/> class.
        /// </summary>
        public PdfCloudSquareAnnotation()
        {
            annotationType = PdfAnnotationType.CloudSquare;
            var dictionary = new PdfCosDictionary();
            // New annotations default to a cloud effect at intensity 2.
            dictionary[PdfNames.S] = PdfNames.C;
            dictionary[PdfNames.I] = new PdfCosNumber(2);
            AnnotationDictionary[PdfNames.BE] = dictionary;
        }

        /// <summary>
        /// Initializes cloud square annotation with existing dictionary
        /// </summary>
        internal PdfCloudSquareAnnotation(PdfCosDictionary dictionary)
            : base(dictionary)
        {
            // An existing dictionary keeps whatever BE entry it already has; none is added here.
            annotationType = PdfAnnotationType.CloudSquare;
        }

        public int Intensity
        {
            get
            {
                var ret = -1;
                var temp = AnnotationDictionary[PdfNames.BE] as PdfCosDictionary;
                if (temp != null)
                {
                    ret = temp.GetInt(PdfNames.I, -1);
                }
                return ret;
            }
            set
            {
                // Clamps out-of-range values rather than rejecting them: 0 becomes 1 and 5 becomes
                // 2.
                if (value < 1)
                {
                    value = 1;
                }
                if (value > 2)
                {
                    value = 2;
                }
                var temp = AnnotationDictionary[PdfNames.BE] as PdfCosDictionary;
                if (temp == null)
                {
                    temp = new PdfCosDictionary();
                    // A newly created BE entry gets style C so that it describes a cloud effect.
                    temp[PdfNames.S] = PdfNames.C;
                    AnnotationDictionary[PdfNames.BE] = temp;
                }
                temp[PdfNames.I] = new PdfCosNumber(value);
                // Every assignment regenerates the appearance stream.
                BuildAppearance();
            }
        }

        internal override void BuildAppearance()
        {
            var Resultstream = new PdfCosStream();

            #region Heading
            Resultstream[PdfNames.Type] = PdfNames.XObject;
            Resultstream[PdfNames.Subtype] = PdfNames.Form;
            Resultstream[PdfNames.FormType] = new PdfCosNumber(1);
            var procset = new PdfCosArray();
            procset.Add(PdfNames.PDF);
            var resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procset;
            var endsnippet = "";
            // An opacity of 1 or more, or a negative opacity, leaves endsnippet empty, so no
            // graphics state is applied.
            if ((Opacity < 1) && (Opacity >= 0))
            {
                var db = new PdfCosDictionaryContainer();
                db[PdfNames.Type] = PdfNames.ExtGState;
                db[PdfNames.CA] = new PdfCosNumber(Opacity);
                db[PdfNames.ca] = new PdfCosNumber(Opacity);
                var db1 = new PdfCosDictionary();
                db1["/Opacity"] = db;
                resources[PdfNames.ExtGState] = db1;
                // This gs operator is written first into the content stream, so it affects
                // everything drawn after it.
                endsnippet = "/Opacity" + " gs\r\n";
            }
            Resultstream[PdfNames.Resources] = resources;
            #endregion

            #region sizes
            var size = PageRectangle;
            var wr = size.Width;
            var hr = size.Height;
            var r = Rotation;
            // A quarter-turn rotation swaps width and height. For example, a 200x100 rectangle at
            // 90 degrees gives a BBox of 0 0 100 200.
            if (r == 90 || r == -90 || r == 270 || r == -270)
            {
                wr = size.Height;
                hr = size.Width;
            }
            var listM = new double[] { 0, 0, wr, hr };
            Resultstream[PdfNames.BBox] = new PdfCosArray(listM);
            // The matrix is derived from the same box and the rotation, so the drawing below can
            // use unrotated coordinates.
            var action = ContentOperatorWriter.AppearanceMatrix(listM, r);
            Resultstream[PdfNames.Matrix] = new PdfCosArray(action);
            #endregion

            #region dictionary
            Resultstream.InternalStream = new PdfBlockStream();
            PdfTokenWriter.WriteText(Resultstream.InternalStream, endsnippet);

            var graph = new PdfFormXObject(Resultstream);
            #endregion

            #region cloud
            var w = 0d;
            var s = PdfAnnotationBorderStyle.Solid;
            double[] d = null;
            // Without a border the width stays 0, so no pen is created and only the interior fill
            // is drawn.
            if (border != null)
            {
                w = border.Width;
                s = border.Style;
                d = border.DashPattern;
            }

            PdfPen pen = null;
            var o = GetBorderColor();
            if ((o != null) && (w > 0))
            {
                pen = new PdfPen(o, w);
                if (s == PdfAnnotationBorderStyle.Dashed)
                {
                    if (d == null)
                    {
                        // A dashed style with no pattern falls back to 3 units on and 3 off.
                        d = new double[] { 3, 3 };
                    }
                    pen.DashPattern = d;
                }
            }

            PdfBrush b = null;
            if (InteriorColor != null)
            {
                b = new PdfBrush(InteriorColor);
            }

            var intensity = Intensity;
            // A missing intensity (-1) or intensity 2 gives 10, and intensity 1 gives 5. The
            // result is then capped at a fifth of the smaller side, so a 30x100 box gives min(6,
            // 20, 10) = 6.
            double k = intensity == -1 || intensity == 2 ? 10 : 5;
            k = Math.Min(Math.Min(wr / 5, hr / 5), k);
            // Corners are inset by k plus half the stroke width so the cloud stays inside the box.
            // With k=10 and w=2, the first corner is (11,11).
            var e1 = new PdfPoint[] {
                new PdfPoint(k + w / 2, k + w / 2),
                new PdfPoint(wr - k - w / 2, k + w / 2),
                new PdfPoint(wr - k - w / 2, hr - k - w / 2),
                new PdfPoint(k + w / 2, hr - k - w / 2)
            };
            graph.Graphics.DrawCloud(pen, b, e1, k, 25, true);
            #endregion

            #region stream
            // Compression must come after all drawing, since it replaces the stream that holds the
            // gs text and the cloud.
            Resultstream.InternalStream = Core.Filters.Filter.Compress(Resultstream.InternalStream);
            Resultstream[PdfNames.Filter] = PdfNames.FlateDecode;

            var des = new PdfCosDictionary();
            // Only a normal appearance (N) is set, and it replaces any earlier AP entry.
            des[PdfNames.N] = Resultstream;
            AnnotationDictionary[PdfNames.AP] = des;
            #endregion

            appearance = new PdfAnnotationAppearance(Resultstream);
        }
    }
}
