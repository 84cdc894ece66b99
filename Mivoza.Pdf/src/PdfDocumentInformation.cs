using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
    /// <summary>
    /// The document information dictionary (/Info): title, author, subject, keywords, creator,
    /// producer and dates. Other entries can be set through CosDictionary.
    /// </summary>
    public class PdfDocumentInformation
    {
        private PdfCosDictionaryContainer cosDictionary;

        /// <summary>
        /// Initializes new document information with the creation and modification dates set to
        /// now.
        /// </summary>
        public PdfDocumentInformation()
        {
            cosDictionary = new PdfCosDictionaryContainer();
            CreationDate = DateTime.Now;
            ModifyDate = CreationDate;
        }

        /// <summary>
        /// Wraps the information dictionary of a loaded file.
        /// </summary>
        internal PdfDocumentInformation(PdfCosDictionaryContainer cosDictionary)
        {
            this.cosDictionary = cosDictionary;
        }

        /// <summary>
        /// Gets the underlying dictionary.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get
            {
                return cosDictionary;
            }
        }

        internal PdfCosDictionaryContainer Container
        {
            get
            {
                return cosDictionary;
            }
        }

        public string Title
        {
            get { return GetText("/Title"); }
            set { SetText("/Title", value); }
        }

        public string Author
        {
            get { return GetText("/Author"); }
            set { SetText("/Author", value); }
        }

        public string Subject
        {
            get { return GetText("/Subject"); }
            set { SetText("/Subject", value); }
        }

        public string Keywords
        {
            get { return GetText("/Keywords"); }
            set { SetText("/Keywords", value); }
        }

        public string Creator
        {
            get { return GetText("/Creator"); }
            set { SetText("/Creator", value); }
        }

        public string Producer
        {
            get { return GetText("/Producer"); }
            set { SetText("/Producer", value); }
        }

        /// <summary>
        /// Gets or sets the creation date; DateTime.MinValue when it is not set.
        /// </summary>
        public DateTime CreationDate
        {
            get { return PdfValueConverter.ParseDate(GetText(PdfNames.CreationDate)); }
            set { SetText(PdfNames.CreationDate, PdfValueConverter.FormatDate(value)); }
        }

        /// <summary>
        /// Gets or sets the modification date; DateTime.MinValue when it is not set.
        /// </summary>
        public DateTime ModifyDate
        {
            get { return PdfValueConverter.ParseDate(GetText(PdfNames.ModDate)); }
            set { SetText(PdfNames.ModDate, PdfValueConverter.FormatDate(value)); }
        }

        /// <summary>
        /// A missing entry reads as an empty string.
        /// </summary>
        private string GetText(PdfCosName key)
        {
            return cosDictionary.FetchText(key) ?? "";
        }

        private void SetText(PdfCosName key, string value)
        {
            cosDictionary[key] = value != null ? new PdfCosString(value) : null;
        }
    }
}
