/*
 * Wraps an existing page's content as a form XObject so the page can be drawn like any other form.
 * The internal constructor gives the stream a unique name and then calls LoadPage, which fills it
 * from the page dictionary. LoadPage merges or shares the page's content streams, uses the crop
 * box (or the media box) as the bounding box, carries over the resources and the group, and picks
 * a matrix from the page's /Rotate value. Width and Height read back the source size that LoadPage
 * stores, and they give 0 when that key is absent.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    #region Mivoza.Pdf.Graphics.PdfPageContent

    /// <summary>
    /// Represents the content stream of a PDF page.
    /// </summary>
    public class PdfPageContent : PdfFormXObject
    {
        #region PdfPageContent()

        internal PdfPageContent(PdfCosDictionary pageDictionary)
            : base(new PdfCosStream())
        {
            // The "N" format gives 32 hex digits with no hyphens, so each instance gets its own
            // /Name.
            Guid id = Guid.NewGuid();
            string idText = id.ToString("N").ToUpper();

            ContentStreamContainer[PdfNames.Subtype] = PdfNames.Form;
            ContentStreamContainer[PdfNames.Name] = new PdfCosName("/PageContent_" + idText);

            LoadPage(pageDictionary);
        }

        #endregion
        #region LoadPage()

        private void LoadPage(PdfCosDictionary pageDictionary)
        {
            PdfCosArray contents = null;
            // /Contents may be a single stream or an array, so both are turned into one array. A
            // page without contents gets a single empty stream, so the steps below still find a
            // first element.
            PdfCosStream contentStream = pageDictionary[PdfNames.Contents] as PdfCosStream;
            if (contentStream == null)
            {
                contents = pageDictionary[PdfNames.Contents] as PdfCosArray;

                if (contents == null)
                {
                    PdfCosStream emptyStream = new PdfCosStream();
                    emptyStream.InternalStream = new PdfBlockStream();

                    contents = new PdfCosArray();
                    contents.Add(emptyStream);
                }
            }
            else
            {
                contents = new PdfCosArray();
                contents.Add(contentStream);
            }

            PdfCosArray mediaBox = pageDictionary[PdfNames.MediaBox] as PdfCosArray;
            PdfCosArray cropBox = pageDictionary[PdfNames.CropBox] as PdfCosArray;

            // When the page has no crop box, the media box bounds the form.
            if (cropBox == null)
            {
                cropBox = mediaBox;
            }

            PdfCosStream formStream = ContentStreamContainer as PdfCosStream;

            formStream[PdfNames.Type] = PdfNames.XObject;
            formStream[PdfNames.Subtype] = PdfNames.Form;
            formStream[PdfNames.BBox] = cropBox;
            formStream[PdfNames.Group] = pageDictionary[PdfNames.Group];

            // Several streams are decoded and joined, with a space (byte 32) after each one so
            // that tokens at stream ends do not run together, and the result is then
            // Flate-compressed. A single stream's encoded bytes are shared as they are, together
            // with its own /Filter.
            if (contents.Length > 1)
            {
                formStream.InternalStream = new PdfBlockStream();

                for (int index = 0; index < contents.Length; index++)
                {
                    contentStream = contents[index] as PdfCosStream;
                    contentStream.DecodedStream.WriteTo(formStream.InternalStream);
                    formStream.InternalStream.WriteByte(32);
                }

                formStream.InternalStream = Core.Filters.Filter.Compress(formStream.InternalStream);
                formStream[PdfNames.Filter] = PdfNames.FlateDecode;
            }
            else
            {
                formStream.InternalStream = (contents[0] as PdfCosStream).InternalStream;
                formStream[PdfNames.Filter] = (contents[0] as PdfCosStream)[PdfNames.Filter];
            }

            PdfCosDictionary resources = pageDictionary[PdfNames.Resources] as PdfCosDictionary;

            if (resources != null)
            {
                formStream[PdfNames.Resources] = resources;
            }

            // For example, a crop box of [0 0 612 792] gives left 0, bottom 0, right 612 and top
            // 792.
            double left = cropBox.GetElementAsNumber(0);
            double bottom = cropBox.GetElementAsNumber(1);
            double right = cropBox.GetElementAsNumber(2);
            double top = cropBox.GetElementAsNumber(3);

            double[] bbox = new double[4];
            double[] matrix = null;

            bbox[0] = left;
            bbox[1] = bottom;
            bbox[2] = right;
            bbox[3] = top;

            int rotateValue = pageDictionary.GetInt("/Rotate", 0);
            // C#'s % keeps the sign, so 450 becomes 90 and -90 stays -90; this is why each angle
            // has both a positive and a negative case.
            rotateValue %= 360;

            switch (rotateValue)
            {
                case 90:
                case -270:

                    formStream["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(top - bottom));
                    formStream["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(right - left));

                    // With the box above, (x, y) maps to (y, 612 - x), so the 612×792 page becomes
                    // 792 wide and 612 high, which matches the swapped source sizes.
                    matrix = new double[6] { 0, -1, 1, 0, -bottom, right };

                    break;

                case 180:
                case -180:

                    formStream["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(right - left));
                    formStream["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(top - bottom));

                    matrix = new double[6] { -1, 0, 0, -1, right, top };

                    break;

                case 270:
                case -90:

                    formStream["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(top - bottom));
                    formStream["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(right - left));

                    matrix = new double[6] { 0, 1, -1, 0, top, -left };

                    break;

                case 0:

                    formStream["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(right - left));
                    formStream["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(top - bottom));

                    // Moves the box's lower-left corner to the origin.
                    matrix = new double[6] { 1, 0, 0, 1, -left, -bottom };

                    break;
            }

            // Replaces the crop-box reference set earlier with a new array built from the same
            // four values.
            formStream[PdfNames.BBox] = new PdfCosArray(bbox);
            formStream[PdfNames.Matrix] = new PdfCosArray(matrix);
        }

        #endregion
        #region Width, Height

        /// <summary>
        /// Gets the width of the content stream.
        /// </summary>
        public override double Width
        {
            get
            {
                // This is the size after any 90/270 swap, not the raw box width.
                return contentStreamContainer.GetNumber("/XFSPDF:SourceWidth", 0);
            }
        }

        /// <summary>
        /// Gets the height of the content stream.
        /// </summary>
        public override double Height
        {
            get
            {
                return contentStreamContainer.GetNumber("/XFSPDF:SourceHeight", 0);
            }
        }

        #endregion

        #region SeparationInfo

        private PdfSeparationInfo separationInfo;

        /// <summary>
        /// Gets separation information for the page.
        /// </summary>
        public PdfSeparationInfo SeparationInfo
        {
            get
            {
                return separationInfo;
            }
            internal set
            {
                separationInfo = value;
            }
        }

        #endregion
    }

    #endregion
}
