using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
    /// <summary>
    /// The output intents of a document, kept in step with the catalog's /OutputIntents array
    /// (<see cref="CosArray"/>).
    /// </summary>
    public class PdfOutputIntentCollection
    {
        private readonly List<PdfOutputIntent> items = new List<PdfOutputIntent>();
        private readonly PdfCosArray cosArray;

        public PdfOutputIntentCollection()
        {
            cosArray = new PdfCosArray();
        }

        /// <summary>
        /// Wraps the /OutputIntents array of a loaded document.
        /// </summary>
        internal PdfOutputIntentCollection(PdfCosArray cosArray)
        {
            this.cosArray = cosArray;
            for (int i = 0; i < cosArray.Length; i++)
            {
                PdfCosDictionary intent = cosArray[i] as PdfCosDictionary;
                if (intent != null)
                {
                    items.Add(new PdfOutputIntent(intent));
                }
            }
        }

        /// <summary>
        /// The array written as the catalog's /OutputIntents.
        /// </summary>
        internal PdfCosArray CosArray
        {
            get { return cosArray; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public void Add(PdfOutputIntent outputIntent)
        {
            if (outputIntent == null)
            {
                throw new ArgumentNullException("outputIntent");
            }
            items.Add(outputIntent);
            cosArray.Add(outputIntent.CosDictionary);
        }
    }
}
