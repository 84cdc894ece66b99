/*
 * Models a PDF redaction annotation. The constructors either set up a fresh dictionary with a unit
 * rectangle and black colour arrays, or wrap a loaded dictionary and pick up its RO overlay form.
 * Setters for interior colour, border colour, border width and page rectangle write their
 * dictionary entries and then call BuildAppearance, which regenerates the AP dictionary from the
 * current values. BuildAppearance writes the normal stream itself and gets the rollover and down
 * stream from BuildOverlayStream. That stream draws the RO form when one is set, or otherwise a
 * rectangle in the interior colour.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    public class PdfRedactionAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Form drawn by the overlay stream in place of the plain rectangle. The OverlayAppearance
        /// setter mirrors it into the RO entry, and the loading constructor fills it from RO.
        /// </summary>
        private PdfFormXObject overlayAppearance;

        public PdfRedactionAnnotation()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Redact;
            // A unit rectangle gives the first BuildAppearance a nonzero size to work with.
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            // C and IC start as three zeros, which the getters read back as black RGB, since
            // (byte)(0 * 255 + 0.5) is 0.
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[3]);
            AnnotationDictionary[PdfNames.IC] = new PdfCosArray(new double[3]);
            annotationType = PdfAnnotationType.Redaction;
            // Runs last because it reads the colour entries set above.
            BuildAppearance();
        }

        /// <summary>
        /// Wraps a loaded dictionary without rebuilding its appearance; an RO stream, if present,
        /// becomes the overlay form.
        /// </summary>
        internal PdfRedactionAnnotation(PdfCosDictionary dictionary)
            : base(dictionary)
        {
            annotationType = PdfAnnotationType.Redaction;
            PdfCosStream stream = dictionary[PdfNames.RO] as PdfCosStream;
            if (stream != null)
            {
                overlayAppearance = new PdfFormXObject(stream);
            }
        }

        /// <summary>
        /// Reads IC by component count: one value is a grey level copied to all three channels,
        /// three or four values supply red, green and blue from the first three, and any other
        /// count gives null. Each value is scaled to 0 to 255 with rounding, so 0.5 becomes
        /// (byte)(127.5 + 0.5) = 128.
        /// </summary>
        public PdfRgbColor OverlayInteriorColor
        {
            get
            {
                PdfRgbColor result = null;
                var IC = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
                if (IC != null)
                {
                    var coordinates = IC.GetDoubleArray();
                    switch (coordinates.Length)
                    {
                        case 1:
                            result =
                                new PdfRgbColor((byte)(255 * coordinates[0] + 0.5),
                                    (byte)(255 * coordinates[0] + 0.5),
                                    (byte)(255 * coordinates[0] + 0.5));
                            break;
                        case 3:
                        case 4:
                            result =
                                new PdfRgbColor((byte)(255 * coordinates[0] + 0.5),
                                    (byte)(255 * coordinates[1] + 0.5),
                                    (byte)(255 * coordinates[2] + 0.5));
                            break;
                    }
                }
                return result;
            }
            set
            {
                // Writes and rebuilds only when the new value compares unequal to the one read
                // back from IC. Null removes the entry, and the overlay stream then leaves its
                // rectangle unpainted.
                if (OverlayInteriorColor != value)
                {
                    if (value != null)
                    {
                        var array = value.Components;
                        AnnotationDictionary[PdfNames.IC] = new PdfCosArray(array);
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
        /// Unlike the interior colour, C is read back in its own colour space: one component as
        /// grey, three as RGB bytes, four as CMYK, and other counts as null.
        /// </summary>
        public PdfColor BorderColor
        {
            get
            {
                PdfColor result = null;
                var C = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (C != null)
                {
                    var coordinates = C.GetDoubleArray();
                    switch (coordinates.Length)
                    {
                        case 1:
                            result = new PdfGrayColor(coordinates[0]);
                            break;
                        case 3:
                            result =
                                new PdfRgbColor((byte)(255 * coordinates[0] + 0.5),
                                    (byte)(255 * coordinates[1] + 0.5),
                                    (byte)(255 * coordinates[2] + 0.5));
                            break;
                        case 4:
                            result = new PdfCmykColor(coordinates[0], coordinates[1], coordinates[2], coordinates[3]);
                            break;
                    }
                }
                return result;
            }
            set
            {
                if (value != null)
                {
                    // Only these three spaces are accepted, matching the 1, 3 and 4 component
                    // counts the getter can read back.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
                    }
                    var array = value.Components;
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(array);
                }
                else
                {
                    AnnotationDictionary[PdfNames.C] = null;
                }
                // Rebuilds on every set, even when the colour is unchanged.
                BuildAppearance();
            }
        }

        /// <summary>
        /// Comes from the W entry of the BS border style dictionary, defaulting to 1.0 when BS or W
        /// is absent.
        /// </summary>
        public double BorderWidth
        {
            get
            {
                var borderWidth = 1.0;
                var BS = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (BS != null)
                {
                    borderWidth = BS.GetNumber("/W", 1.0);
                }
                return borderWidth;
            }

            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }

                // The rebuild is skipped when the width is unchanged; a BS dictionary is created
                // on first use.
                if (value != BorderWidth)
                {
                    var BS = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    if (BS == null)
                    {
                        BS = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = BS;
                        BS[PdfNames.S] = PdfNames.S;
                    }
                    BS[PdfNames.W] = new PdfCosNumber(value);
                    BuildAppearance();
                }
            }
        }

        /// <summary>
        /// Setting this updates RO but does not rebuild. The rollover and down streams show the new
        /// form only after the next BuildAppearance call, such as one made by a colour, width or
        /// rectangle setter.
        /// </summary>
        public PdfFormXObject OverlayAppearance
        {
            get
            {
                return overlayAppearance;
            }
            set
            {
                overlayAppearance = value;
                if (overlayAppearance != null)
                {
                    AnnotationDictionary[PdfNames.RO] = overlayAppearance.ContentStreamContainer;
                }
                else
                {
                    AnnotationDictionary[PdfNames.RO] = null;
                }
            }
        }

        /// <summary>
        /// Overridden so that moving or resizing the annotation regenerates both appearance streams
        /// at the new size.
        /// </summary>
        internal override PdfStandardRectangle PageRectangle
        {
            get 
            { 
                return base.PageRectangle; 
            }
            set
            {
                base.PageRectangle = value;
                BuildAppearance();
            }
        }


        /// <summary>
        /// Builds the normal appearance from border width, border colour and opacity, and puts the
        /// rollover and down appearances on one shared stream from BuildOverlayStream. Both streams are
        /// written Flate-compressed.
        /// </summary>
        internal override void BuildAppearance()
        {
            var normalAppearance = new PdfCosStream();
            normalAppearance[PdfNames.Type] = PdfNames.XObject;
            normalAppearance[PdfNames.Subtype] = PdfNames.Form;
            normalAppearance[PdfNames.FormType] = new PdfCosNumber(1);
            var procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);
            var resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSet;
            var opacityOperator = "";
            // Opacity goes into a named graphics state only when it lies in [0, 1). At 1.0 or
            // outside that range, no ExtGState resource or gs operator is written.
            if (this.Opacity < 1.0 && this.Opacity >= 0.0)
            {
                var extGState = new PdfCosDictionaryContainer();
                extGState[PdfNames.Type] = PdfNames.ExtGState;
                extGState[PdfNames.CA] = new PdfCosNumber(this.Opacity);
                extGState[PdfNames.ca] = new PdfCosNumber(this.Opacity);
                var extGStates = new PdfCosDictionary();
                extGStates["/Opacity"] = extGState;
                resources[PdfNames.ExtGState] = extGStates;
                opacityOperator = "/Opacity gs\r\n";
            }
            normalAppearance[PdfNames.Resources] = resources;
            var insertProcess = this.PageRectangle;
            var width = insertProcess.Width;
            var height = insertProcess.Height;
            var rotation = this.Rotation;
            // For quarter-turn rotations width and height swap, so a 200 by 100 page rectangle at
            // 90 degrees gives BBox 0 0 100 200. The matrix from AppearanceMatrix is then computed
            // from that box and the rotation.
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                width = insertProcess.Height;
                height = insertProcess.Width;
            }
            var bbox = new double[]
            {
                0.0, 0.0, width, height
            };
            normalAppearance[PdfNames.BBox] = new PdfCosArray(bbox);
            var matrix = ContentOperatorWriter.AppearanceMatrix(bbox, rotation);
            normalAppearance[PdfNames.Matrix] = new PdfCosArray(matrix);
            normalAppearance.InternalStream = new PdfBlockStream();
            PdfTokenWriter.WriteText(normalAppearance.InternalStream, opacityOperator);
            var borderWidth = BorderWidth;
            // Painting operators by index: 0 writes none, 1 fills, 2 strokes, 3 fills and strokes.
            // The normal appearance uses only 0 or 2.
            var operators = new string[]
            {
                "", "f", "S", "B"
            };
            var operatorIndex = 0;
            int colorCount;
            // The border is stroked only when there is both a colour and a positive width.
            // Otherwise the rectangle path is followed by an empty operator.
            if (this.BorderColor != null && borderWidth > 0.0)
            {
                colorCount = this.BorderColor.WriteComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(normalAppearance.InternalStream, doubleBuffer, 0, colorCount, true);
                operatorIndex = 2;
            }
            if (borderWidth > 0.0)
            {
                PdfTokenWriter.WriteNumbers(normalAppearance.InternalStream, new double[] { borderWidth });
                PdfTokenWriter.WriteText(normalAppearance.InternalStream, "w\n");
            }
            // The rectangle is inset by half the line width so the stroke stays inside the BBox.
            // For example, width 100, height 50 and border 2 give 1 1 98 48 re, whose stroke spans
            // 0 to 100 and 0 to 50.
            PdfTokenWriter.WriteNumbers(normalAppearance.InternalStream,
                new double[] { borderWidth / 2.0, borderWidth / 2.0, width - borderWidth, height - borderWidth });
            PdfTokenWriter.WriteText(normalAppearance.InternalStream, "re\n");
            PdfTokenWriter.WriteText(normalAppearance.InternalStream, operators[operatorIndex] + "\n");
            // Compression runs only after all content is written, and Filter is set to match the
            // compressed data.
            normalAppearance.InternalStream = Core.Filters.Filter.Compress(normalAppearance.InternalStream);
            normalAppearance[PdfNames.Filter] = PdfNames.FlateDecode;
            var appearanceDictionary = new PdfCosDictionary();
            appearanceDictionary[PdfNames.N] = normalAppearance;
            // The overlay stream is rebuilt on each call, so it reflects the IC and RO values
            // current at rebuild time.
            var formStream = BuildOverlayStream();
            appearanceDictionary[PdfNames.R] = formStream;
            appearanceDictionary[PdfNames.D] = formStream;
            AnnotationDictionary[PdfNames.AP] = appearanceDictionary;
            // The cached appearance wraps the new normal stream so it agrees with the AP entry
            // just written.
            appearance = new PdfAnnotationAppearance(normalAppearance);
        }

        /// <summary>
        /// Uses the same BBox swap and matrix rules as the normal appearance, so both streams cover
        /// the same area.
        /// </summary>
        internal PdfCosStream BuildOverlayStream()
        {
            PdfCosStream stream = new PdfCosStream();
            stream[PdfNames.Type] = PdfNames.XObject;
            stream[PdfNames.Subtype] = PdfNames.Form;
            stream[PdfNames.FormType] = new PdfCosNumber(1);
            PdfCosArray listBuffer = new PdfCosArray();
            listBuffer.Add(PdfNames.PDF);

            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = listBuffer;

            stream[PdfNames.Resources] = resources;

            PdfStandardRectangle rectangle = this.PageRectangle;
            double width = rectangle.Width;
            double height = rectangle.Height;
            int rotation = Rotation;
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                width = rectangle.Height;
                height = rectangle.Width;
            }
            double[] bboxCoordinates = new double[] { 0, 0, width, height };
            stream[PdfNames.BBox] = new PdfCosArray(bboxCoordinates);
            double[] mtxCoordinates = ContentOperatorWriter.AppearanceMatrix(bboxCoordinates, rotation);
            stream[PdfNames.Matrix] = new PdfCosArray(mtxCoordinates);

            stream.InternalStream = new PdfBlockStream();

            // With an overlay form set, the form is registered as the XObject /OverlayAppearance
            // and scaled to fill the box. For example, a 200 by 100 box and a 50 by 25 form give 4
            // 0 0 4 0 0 cm before Do.
            if (overlayAppearance != null)
            {
                PdfCosDictionary xObject = new PdfCosDictionary();
                resources[PdfNames.XObject] = xObject;
                xObject["/OverlayAppearance"] = overlayAppearance.ContentStreamContainer;

                PdfTokenWriter.WriteNumbers(stream.InternalStream, new double[] { width / overlayAppearance.Width, 0, 0, height / overlayAppearance.Height, 0, 0 });

                PdfTokenWriter.WriteText(stream.InternalStream, " cm\n/OverlayAppearance Do");
            }
            else
            {
                // Without an overlay form the whole box is one rectangle, filled with the interior
                // colour when one is set and left unpainted otherwise. The offset stays 0, so the
                // rectangle is 0 0 width height.
                double offset = 0;
                string[] operators = { "", "f", "S", "B" };
                int operatorIndex = 0;

                if (OverlayInteriorColor != null)
                {
                    int fillColorStart = OverlayInteriorColor.WriteComponents(doubleBuffer, 0);
                    PdfTokenWriter.WriteColor(stream.InternalStream, doubleBuffer, 0, fillColorStart, false);
                    operatorIndex++;
                }
                PdfTokenWriter.WriteNumbers(stream.InternalStream, new double[] { offset / 2, offset / 2, width - offset, height - offset });
                PdfTokenWriter.WriteText(stream.InternalStream, "re\n");
                PdfTokenWriter.WriteText(stream.InternalStream, operators[operatorIndex] + "\n");
            }

            stream.InternalStream = Core.Filters.Filter.Compress(stream.InternalStream);
            stream[PdfNames.Filter] = PdfNames.FlateDecode;
            return stream;
        }
    }
}
