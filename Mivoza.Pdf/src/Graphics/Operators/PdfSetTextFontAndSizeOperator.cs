/*
 * Models the content-stream instruction that selects a font by resource name together with a size.
 * Write emits the name, the size and the operator. Then, only if the Font property was last set to
 * a different object and a Context exists, it creates the Resources and Font dictionaries on
 * demand and stores the font's dictionary under the same name. A null name writes nothing and
 * skips the registration. The internal constructor attaches a font without marking it changed, so
 * that path never edits resources.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetTextFontAndSizeOperator : PdfContentStreamOperator
    {
        private PdfCosName fontId;
        private double fontSize;
        /// <summary>
        /// Set by the Font setter; the internal constructor leaves it false.
        /// </summary>
        private bool fontChanged;
        private PdfFont font;

        #region Constructors and Destructor

        public PdfSetTextFontAndSizeOperator()
            : base(PdfContentStreamOperatorType.SetTextFontAndSize)
        {
        }

        public PdfSetTextFontAndSizeOperator(PdfCosName fontID, double fontSize)
            : base(PdfContentStreamOperatorType.SetTextFontAndSize)
        {
            fontId = fontID;
            this.fontSize = fontSize;
        }

        /// <summary>
        /// Stores the font directly rather than through Font, so the resources are left as they are
        /// when this operator is written.
        /// </summary>
        internal PdfSetTextFontAndSizeOperator(PdfCosName fontID, double fontSize, PdfFont font)
            : this(fontID, fontSize)
        {
            this.font = font;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public PdfCosName FontID
        {
            get
            {
                return fontId;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FontID");
                }
                fontId = value;
            }
        }

        public double FontSize
        {
            get
            {
                return fontSize;
            }
            set
            {
                // Not validated; the number is written as given.
                fontSize = value;
            }
        }

        public PdfFont Font
        {
            get
            {
                return font;
            }
            set
            {
                // True only when the new font differs, by the != operator, from the previous one;
                // assigning the same object leaves it false.
                fontChanged = (value != font);
                font = value;
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            if (fontId != null)
            {
                PdfTokenWriter.WriteText(stream, fontId.Value);
                stream.WriteByte((byte)' ');
                // The size follows the name because the PDF operator takes the font name first and
                // the size second.
                PdfTokenWriter.WriteNumbers(stream, new double[] { fontSize });
                
                // The operator is emitted before the resources are touched, so the bytes written
                // are the same whether or not registration happens.
                base.Write(stream);

                if (fontChanged && font != null)
                {
                    if (Context != null)
                    {
                        // Reuses the container's Resources dictionary, or creates and attaches one
                        // when it is absent or not a dictionary.
                        PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                        if (resources == null)
                        {
                            resources = new PdfCosDictionary();
                            Context.ContentStreamContainer[PdfNames.Resources] = resources;
                        }

                        // The Font sub-dictionary is found or created the same way inside
                        // Resources.
                        PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;
                        if (fonts == null)
                        {
                            fonts = new PdfCosDictionary();
                            resources[PdfNames.Font] = fonts;
                        }

                        // Keyed by fontId so the name just written resolves to this font's
                        // dictionary; an existing entry under that name is replaced.
                        fonts[fontId] = font.FontDictionary;
                    }
                }
            }
        }

        #endregion //Internal Methods
    }

}
