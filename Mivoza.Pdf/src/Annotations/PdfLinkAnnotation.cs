/*
 * Models a PDF link annotation that either runs an action or jumps to a destination, and keeps
 * each property in step with its /A, /Dest, /H and /BS entries in the annotation dictionary. The
 * loading constructor rebuilds the action, destination and border objects from an existing
 * dictionary. The Action and Destination setters exclude each other: a non-null value for one
 * clears the other. Changing the border or the page rectangle regenerates the normal appearance
 * stream through BuildAppearance, which draws the border from the current size, rotation, width,
 * style and color.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Actions;
using System.Resources;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    public class PdfLinkAnnotation : PdfAnnotation
    {
        private Mivoza.Pdf.Actions.PdfAction linkAction;
        private Mivoza.Pdf.Destinations.PdfDestination linkDestination;
        private PdfAnnotationBorder linkBorder;

        public PdfLinkAnnotation()
        {
            this.AnnotationDictionary[PdfNames.Subtype] = PdfNames.Link;
            // New links default to the invert highlight mode and start with a 1-by-1 rectangle at
            // the origin.
            this.AnnotationDictionary[PdfNames.H] = PdfNames.I;
            this.AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            this.annotationType = PdfAnnotationType.Link;
        }

        internal PdfLinkAnnotation(PdfCosDictionary dictionary) : base(dictionary)
        {
            PdfCosDictionary action = AnnotationDictionary[PdfNames.A] as PdfCosDictionary;
            if (action != null)
            {
                linkAction = Actions.PdfAction.CreateAction(action);
            }

            // The /Dest entry is read as an explicit array first, then as a string, then as a
            // name; any other value leaves linkDestination null.
            PdfCosArray destinationArray = AnnotationDictionary[PdfNames.Dest] as PdfCosArray;
            if (destinationArray != null)
            {
                // An array whose first element is a number is treated as a page-number
                // destination, and any other first element as a direct page destination.
                if (destinationArray[0] is PdfCosNumber)
                {
                    linkDestination = new Destinations.PdfPageNumberDestination(destinationArray);
                }
                else
                {
                    linkDestination = new Destinations.PdfPageDirectDestination(destinationArray);
                }
            }
            else
            {
                PdfCosString destName = AnnotationDictionary[PdfNames.Dest] as PdfCosString;
                if (destName != null)
                {
                    linkDestination = new PdfNamedDestination();
                    ((PdfNamedDestination)linkDestination).NameObject = destName;
                }
                else
                {
                    PdfCosName destStringName = AnnotationDictionary[PdfNames.Dest] as PdfCosName;
                    if (destStringName != null)
                    {
                        linkDestination = new PdfNamedDestination();
                        ((PdfNamedDestination)linkDestination).NameObject = destStringName;
                    }
                }
            }

            PdfCosDictionary border = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
            if (border != null)
            {
                linkBorder = new PdfAnnotationBorder(border);
                linkBorder.Annotation = this;
            }

            // annotationType is set last, after all three linked objects have been read from the
            // dictionary.
            annotationType = PdfAnnotationType.Link;
        }

        /// <summary>
        /// Gets or sets action that must be performed when annotation is activated.
        /// </summary>
        public Mivoza.Pdf.Actions.PdfAction Action
        {
            get
            {
                return this.linkAction;
            }
            set
            {
                if (this.linkAction != value)
                {
                    this.linkAction = value;
                    // A non-null action clears /Dest and the cached destination, so the link never
                    // carries both an action and a destination. Setting null clears only /A.
                    if (this.linkAction != null)
                    {
                        AnnotationDictionary[PdfNames.A] = this.linkAction.CosAction;
                        AnnotationDictionary[PdfNames.Dest] = null;
                        linkDestination = null;
                    }
                    else
                    {
                        AnnotationDictionary[PdfNames.A] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the destination to display when link annotation is activated.
        /// </summary>
        public Mivoza.Pdf.Destinations.PdfDestination Destination
        {
            get
            {
                return this.linkDestination;
            }
            set
            {
                if (this.linkDestination != value)
                {
                    this.linkDestination = value;
                    if (this.linkDestination == null)
                    {
                        AnnotationDictionary[PdfNames.Dest] = null;
                    }
                    else
                    {
                        // Named destinations are written as their name or string object; every
                        // other destination type is written as its explicit array.
                        if (this.linkDestination.Type == PdfDestinationType.NamedDestination)
                        {
                            AnnotationDictionary[PdfNames.Dest] = ((PdfNamedDestination)this.linkDestination).NameObject;

                        }
                        else
                        {
                            AnnotationDictionary[PdfNames.Dest] = this.linkDestination.DestinationArray;
                        }

                        // Assigning a destination removes any action, mirroring the Action setter.
                        AnnotationDictionary[PdfNames.A] = null;
                        linkAction = null;
                    }


                }
            }
        }
        /// <summary>
        /// Gets or sets style for link annotation highlighting.
        /// </summary>
        public PdfLinkAnnotationHighlightStyle HighlightStyle
        {
            get
            {
                PdfLinkAnnotationHighlightStyle hs = PdfLinkAnnotationHighlightStyle.None;
                // A missing or unknown /H value, including /N, maps to None.
                string h = AnnotationDictionary.GetString("/H", "");
                switch (h)
                {
                    case "/I":
                        hs = PdfLinkAnnotationHighlightStyle.Invert;
                        break;
                    case "/O":
                        hs = PdfLinkAnnotationHighlightStyle.Outline;
                        break;
                    case "/P":
                        hs = PdfLinkAnnotationHighlightStyle.Push;
                        break;
                }
                return hs;
            }
            set
            {
                // The first letter of the enum name becomes the PDF name: Invert gives /I, Outline
                // gives /O, Push gives /P and None gives /N.
                AnnotationDictionary[PdfNames.H] = new PdfCosName("/" + value.ToString().Substring(0, 1));
            }
        }

        /// <summary>
        /// Gets or sets annotation border.
        /// </summary>
        public PdfAnnotationBorder Border
        {
            get
            {
                return linkBorder;
            }
            set
            {
                linkBorder = value;
                if (linkBorder != null)
                {
                    // A new border replaces /BS and rebuilds the appearance at once; removing it
                    // deletes /BS and rebuilds the appearance too.
                    AnnotationDictionary[PdfNames.BS] = linkBorder.CosDictionary;
                    // The border keeps a back-reference to this annotation, as in the loading
                    // constructor.
                    linkBorder.Annotation = this;
                    BuildAppearance();
                }
                else
                {
                    AnnotationDictionary.RemoveKey("/BS");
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
                // The appearance is regenerated after every rectangle change, so BBox and border
                // geometry follow the new size.
                base.PageRectangle = value;
                BuildAppearance();
            }
        }

        /// <summary>
        /// Replaces /AP with a fresh form XObject holding only a normal (/N) appearance that
        /// strokes the border, or is empty when there is no visible border.
        /// </summary>
        internal override void BuildAppearance()
        {
            PdfCosStream stream = new PdfCosStream();
            stream[PdfNames.Type] = PdfNames.XObject;
            stream[PdfNames.Subtype] = PdfNames.Form;
            stream[PdfNames.FormType] = new PdfCosNumber(1);

            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);

            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSet;

            stream[PdfNames.Resources] = resources;

            PdfStandardRectangle i = PageRectangle;
            double w = i.Width;
            double h = i.Height;
            int f = this.Rotation;
            // For quarter-turn rotations the box is built in unrotated space, so width and height
            // swap. A 200x50 rectangle at rotation 90 gives BBox [0 0 50 200].
            if (f == 90 || f == -90 || f == 270 || f == -270)
            {
                w = i.Height;
                h = i.Width;
            }

            double[] BBox = { 0, 0, w, h };

            stream[PdfNames.BBox] = new PdfCosArray(BBox);

            // The form matrix is derived from the box and the rotation, which maps the unrotated
            // drawing onto the rotated page rectangle.
            double[] matrixArray = ContentOperatorWriter.AppearanceMatrix(BBox, f);

            stream[PdfNames.Matrix] = new PdfCosArray(matrixArray);

            stream.InternalStream = new PdfBlockStream();

            double border_w = 0;
            PdfAnnotationBorderStyle style = PdfAnnotationBorderStyle.Solid;
            double[] dashPattern = null;
            // A /BS border object takes precedence. Otherwise the width comes from the third
            // element of a /Border array, and style stays Solid without a dash pattern.
            if (linkBorder != null)
            {
                border_w = linkBorder.Width;
                style = linkBorder.Style;
                dashPattern = linkBorder.DashPattern;

            }
            else
            {
                PdfCosArray border = AnnotationDictionary[PdfNames.Border] as PdfCosArray;
                if (border != null)
                {
                    if (border.Length >= 3)
                    {
                        border_w = border.GetElementAsNumber(2);
                    }
                }
            }
            PdfColor border_color = GetBorderColor();
            
            // Nothing is drawn without a border color or with a zero or negative width, which
            // leaves an empty content stream.
            if (border_color != null && border_w > 0)
            {
                int index = border_color.WriteComponents(doubleBuffer, 0);

                PdfTokenWriter.WriteColor(stream.InternalStream, doubleBuffer, 0, index, true);
                PdfTokenWriter.WriteNumbers((Stream)stream.InternalStream, new double[] { border_w });
                PdfTokenWriter.WriteText(stream.InternalStream, "w\n");

                // The underline is centred on y = width/2 so the whole stroke stays inside the
                // box. With width 2 and box width 200 this writes "0 1 m 200 1 l S".
                if (style == PdfAnnotationBorderStyle.Underline)
                {
                    PdfTokenWriter.WriteNumbers((Stream)stream.InternalStream, new double[] { 0, border_w / 2 });
                    PdfTokenWriter.WriteText(stream.InternalStream, " m ");
                    PdfTokenWriter.WriteNumbers((Stream)stream.InternalStream, new double[] { w, border_w / 2 });
                    PdfTokenWriter.WriteText(stream.InternalStream, " l S\n");
                }
                else
                {
                    if (style == PdfAnnotationBorderStyle.Dashed)
                    {
                        if (dashPattern == null)
                        {
                            // A dashed border without its own pattern uses 3 units on and 3 off,
                            // with phase 0.
                            dashPattern = new double[] { 3, 3 };
                        }

                        PdfTokenWriter.WriteText(stream.InternalStream, "[");
                        PdfTokenWriter.WriteNumbers((Stream)stream.InternalStream, dashPattern);
                        PdfTokenWriter.WriteText(stream.InternalStream, "] 0 d\n");
                    }

                    // The rectangle is inset by half the line width so the stroke stays within the
                    // BBox. With width 2 and a 200x50 box this writes "1 1 198 48 re S".
                    PdfTokenWriter.WriteNumbers((Stream)stream.InternalStream, new double[] { border_w / 2, border_w / 2, w - border_w, h - border_w });
                    PdfTokenWriter.WriteText(stream.InternalStream, " re S\n");
                }
            }

            // The content is compressed, and /Filter is set to FlateDecode so readers decode it.
            stream.InternalStream = Filter.Compress(stream.InternalStream);

            stream[PdfNames.Filter] = PdfNames.FlateDecode;

            PdfCosDictionary appearances = new PdfCosDictionary();
            appearances[PdfNames.N] = stream;
            AnnotationDictionary[PdfNames.AP] = appearances;
            // The appearance object is rebuilt to wrap the new stream, so it and /AP refer to the
            // same form.
            appearance = new PdfAnnotationAppearance(stream);
        }
    }
}
