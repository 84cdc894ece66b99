/*
 * Wraps a PDF URI action dictionary and exposes its /URI entry as a string. The public
 * constructors set /S to URI, and the string constructor chains to the parameterless one so that
 * /S is set before the URI is stored. The internal constructor takes an existing dictionary as it
 * is.
 */
using System;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// Represents URI action.
    /// </summary>
    public class PdfUriAction : PdfAction
    {
        #region Constructor

        /// <summary>
        /// Creates new <see cref="PdfUriAction"/> class instance.
        /// </summary>
        public PdfUriAction()
        {
            CosAction[PdfNames.S] = PdfNames.URI;
        }

        /// <summary>
        /// Creates new <see cref="PdfUriAction"/> class instance with specified URI.
        /// </summary>
        /// <param name="uri">URI.</param>
        public PdfUriAction(string uri)
            : this()
        {
            URI = uri;
        }

        internal PdfUriAction(PdfCosDictionary dictionary)
            : base(dictionary)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// URI.
        /// </summary>
        public string URI
        {
            get
            {
                string result = "";
                // A missing or non-string /URI yields "". When the string carries raw bytes, they
                // are decoded as UTF-8; otherwise its Value text is returned.
                var cosString = CosAction[PdfNames.URI] as PdfCosString;
                if (cosString != null)
                {
                    if (cosString.BinaryValue != null)
                        result = Encoding.UTF8.GetString(cosString.BinaryValue, 0, cosString.BinaryValue.Length);
                    else
                        result = cosString.Value;
                }
                return result;
            }
            set
            {
                // Null is rejected with ArgumentNullException, so after a successful set /URI
                // holds a string object.
                if (value == null)
                    throw new ArgumentNullException("URI");

                CosAction[PdfNames.URI] = new PdfCosString(value);
            }
        }

        #endregion
    }
}
