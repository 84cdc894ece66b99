/*
 * Models the content-stream instruction that selects the fill colour space by resource name. When
 * a new colour-space object has been attached, it also registers that object in the container's
 * resources so the name resolves. Write first emits the name and the operator. Then, only if the
 * ColorSpace property was set to a different object and a Context is available, it creates the
 * Resources and ColorSpace dictionaries on demand and stores the colour space under the same name.
 * A null name suppresses all output, including the resource registration.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetFillColorSpaceOperator : PdfContentStreamOperator
    {
        private PdfCosName colorSpaceId;
        /// <summary>
        /// Set only by the ColorSpace setter; it tells Write whether the resource entry must be
        /// written.
        /// </summary>
        private bool colorSpaceChanged;
        private PdfColorSpace colorSpace;

        #region Constructors and Destructor

        public PdfSetFillColorSpaceOperator()
            : base(PdfContentStreamOperatorType.SetFillColorSpace)
        {
        }

        public PdfSetFillColorSpaceOperator(PdfCosName colorSpaceID)
            : base(PdfContentStreamOperatorType.SetFillColorSpace)
        {
            colorSpaceId = colorSpaceID;
        }

        /// <summary>
        /// Assigns the field directly, bypassing the setter, so colorSpaceChanged stays false and
        /// Write leaves the resources untouched.
        /// </summary>
        internal PdfSetFillColorSpaceOperator(PdfCosName colorSpaceID, PdfColorSpace colorSpace)
            : this(colorSpaceID)
        {
            this.colorSpace = colorSpace;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public PdfCosName ColorSpaceID
        {
            get
            {
                return colorSpaceId;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ColorSpaceID");
                }

                colorSpaceId = value;
            }
        }

        public PdfColorSpace ColorSpace
        {
            get
            {
                return colorSpace;
            }
            set
            {
                // The flag reflects only the latest assignment: true when the new value differs,
                // by the != operator, from the one it replaces.
                colorSpaceChanged = (value != colorSpace);
                colorSpace = value;
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            if (colorSpaceId != null)
            {
                PdfTokenWriter.WriteText(stream, colorSpaceId.Value);
                stream.WriteByte((byte)' ');

                // The operator bytes are written before the resource dictionary is updated; the
                // stream output does not depend on the registration.
                base.Write(stream);

                if (colorSpaceChanged && colorSpace != null)
                {
                    if (Context != null)
                    {
                        // A missing Resources entry, or one that is not a dictionary, is replaced
                        // with a fresh empty dictionary stored on the container.
                        PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                        if (resources == null)
                        {
                            resources = new PdfCosDictionary();
                            Context.ContentStreamContainer[PdfNames.Resources] = resources;
                        }

                        // The ColorSpace sub-dictionary is found or created the same way, one
                        // level down.
                        PdfCosDictionary colorSpaces = resources[PdfNames.ColorSpace] as PdfCosDictionary;
                        if (colorSpaces == null)
                        {
                            colorSpaces = new PdfCosDictionary();
                            resources[PdfNames.ColorSpace] = colorSpaces;
                        }

                        // Keyed by the same name written to the stream, so the operator resolves
                        // to this colour space; an existing entry under that name is overwritten.
                        colorSpaces[colorSpaceId] = colorSpace.CosColorSpace;
                    }
                }
            }
        }

        #endregion //Internal Methods
    }

}
