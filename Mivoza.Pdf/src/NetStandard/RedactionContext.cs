/*
 * Extends the text extraction context with three lists that callers fill: rectangles, content
 * redact types and partial flags. Each list is created empty in the constructor and handed out by
 * reference, so callers add to it directly. The class itself does not tie an entry in one list to
 * an entry in another.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Redaction;

namespace Mivoza.Pdf.NetStandard
{
    class RedactionContext : TextExtractionContext
    {
        private List<PdfStandardRectangle> rectangles;

        private List<PdfContentRedactType> redactTypes;

        private List<bool> partialFlags;

        internal RedactionContext( PdfCosDictionary resources)
            : base(resources)
        {
            this.rectangles = new List<PdfStandardRectangle>();

            // The inherited Encodings property gets a new collection for each context.
            this.Encodings = new PdfEncodingCollection();

            this.redactTypes = new List<PdfContentRedactType>();

            this.partialFlags = new List<bool>();
        }

        internal List<PdfStandardRectangle> Rectangles
        {
            get { return this.rectangles; }
        }

        internal List<PdfContentRedactType> RedactTypes
        {
            get { return this.redactTypes; }
        }

        internal List<bool> PartialFlags
        {
            get { return this.partialFlags; }
        }
    }
}
