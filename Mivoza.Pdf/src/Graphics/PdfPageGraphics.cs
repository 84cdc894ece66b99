using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Gives the ability to draw on a PDF page.
    /// </summary>
    public class PdfPageGraphics : PdfGraphics
    {
        internal PdfPageGraphics(PdfPage page, bool isUnicodeStrict, bool showInvisibleText) : base(page)
        {
            // New page graphics start a fresh PageContentStream content stream; the flags come
            // straight from the page.
            this.cosContentStream.InternalStream = new PageContentStream(true, isUnicodeStrict, showInvisibleText);
        }

        internal void SetPageTransform(PdfStandardRectangle rect)
        {
            PdfPage page = this.graphicsContainer as PdfPage;
            // Requires the container to be a PdfPage; any other container throws
            // NullReferenceException here.
            int rotation = page.Rotation;

            MemoryStream ms = new MemoryStream(128);
            // Writes the transform for the rectangle and page rotation into a buffer, then adds
            // only the used bytes (GetBuffer can be longer than Length).
            ContentOperatorWriter.PageTransform(ms, rect.LLX, rect.LLY, rect.URX, rect.URY, rotation);
            (this.cosContentStream.InternalStream as PageContentStream).SetTransform(ms.GetBuffer(), 0, (int)ms.Length);
        }

        internal override void Reset()
        {
            // reset flag
            ((PdfPage)this.graphicsContainer).InsertComponent = false;

            ((PdfPage)this.graphicsContainer).SetGraphicsPosition(PdfPageGraphicsPosition.UnderExistingPageContent);
            ((PdfPage)this.graphicsContainer).Graphics = null;

            // Empties the page Contents array and puts a single new block stream in it; this
            // requires Contents to be an array.
            PdfCosArray array = this.graphicsContainer.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            array.Clear();

            this.CosContentStream = new PdfCosStream();
            this.CosContentStream.InternalStream = new PdfBlockStream();
            this.CosContentStream.IsGeneratedContent = true;
            array.Add(this.CosContentStream);
            
        }

        /// <summary>
        /// Compresses subsequent drawing containeld on <see cref="PdfPage"/>.
        /// </summary>
        public void Compress()
        {
            // Requires the current stream to be a PageContentStream; otherwise stream1 is null and
            // throws.
            PageContentStream stream1 = this.CosContentStream.InternalStream as PageContentStream;
            stream1.PrepareContinuation();
            this.CosContentStream[PdfNames.Filter] = PdfNames.FlateDecode;

            this.CosContentStream.InternalStream = stream1.Compress();

            PdfCosArray array = this.graphicsContainer.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            // Later drawing goes into a new stream placed right after the one just compressed, so
            // the drawing order stays the same.
            int index = array.IndexOf(this.CosContentStream);

            this.CosContentStream = new PdfCosStream();
            // The new stream carries over stream1's IsContinued setting.
            this.CosContentStream.InternalStream = new PageContentStream(false, stream1.IsContinued, false);
            this.CosContentStream.IsGeneratedContent = true;
            array.Insert(index + 1, this.CosContentStream);
        }

        /// <summary>
        /// Compresses all previous graphics operators defined in the current graphics page.
        /// Does nothing if there are no operators containeld in the internal content stream.
        /// </summary>
        public override void CompressAndClose()
        {
            PageContentStream stream1 = this.CosContentStream.InternalStream as PageContentStream;

            // Does nothing unless the current stream is a PageContentStream.
            if (stream1 != null)
            {
                this.cosContentStream[PdfNames.Filter] = PdfNames.FlateDecode;
                this.cosContentStream.InternalStream = stream1.Compress();
            }
        }

        /// <summary>
        /// Clears the content of the page.
        /// </summary>
        public void Clear()
        {
            // The pushed state uses values no real setting will match, so the next pen or dash
            // setting is always written out.
            this.graphicsState.Clear();

            PdfGraphicsState state = new PdfGraphicsState();
            state.DashPhase = 99999999;
            state.DashPattern = new double[] { };
            state.LineCap = (PdfLineCap)99999;
            state.LineJoin = (PdfLineJoin)99999;

            this.mcidCount = 0;
            this.graphicsState.Push(state);

            this.CosContentStream = new PdfCosStream();
            this.CosContentStream.InternalStream = new PageContentStream(true, false, false);
            this.CosContentStream.IsGeneratedContent = true;

            PdfCosArray ary = new PdfCosArray();
            // Replaces Contents and Resources outright, dropping the page's existing content and
            // resources.
            this.graphicsContainer.ContentStreamContainer[PdfNames.Contents] = ary;
            ary.Add(this.CosContentStream);
            this.graphicsContainer.ContentStreamContainer[PdfNames.Resources] = new PdfCosDictionary();
        }

        /// <summary>
        /// Begins drawing of optional content group (OGC).
        /// </summary>
        public void BeginOptionalContentGroup(PdfOptionalContentGroup ocg)
        {
            PdfPage page = this.graphicsContainer as PdfPage;
            // Optional content is registered with the document, so a page without one is rejected.
            if (page.Document == null)
            {
                throw new InvalidOperationException("The page must be included in a document before creating optional content.");
            }

            PdfCosDictionary resources = this.graphicsContainer.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if(resources == null)
            {
                resources = new PdfCosDictionary();
                this.graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resources;
            }

            PdfCosDictionary properties = resources[PdfNames.Properties] as PdfCosDictionary;
            if(properties == null)
            {
                properties = new PdfCosDictionary();
                resources[PdfNames.Properties] = properties;
            }

            // Links the group's resource name to its dictionary, so the marked-content operator
            // below can refer to it.
            properties[ocg.ReferenceString] = ocg.CosDictionary;


            page.Document.OptionalContentProperties.AllGroups.Add(ocg);
            // Adds each group to the page list once; AllowChanges is on only during the add.
            if (page.OptionalContentGroups.IndexOf(ocg) == -1)
            {
                page.OptionalContentGroups.AllowChanges = true;
                page.OptionalContentGroups.Add(ocg);
                page.OptionalContentGroups.AllowChanges = false;
            }

            ContentOperatorWriter.BeginOptionalContent(this.CosContentStream.InternalStream, ocg.ReferenceString);
        }

        /// <summary>
        /// Ends drawing of optional content group (OGC).
        /// </summary>
        public void EndOptionalContentGroup()
        {
            // Closes the group opened by BeginOptionalContentGroup; calls must pair up in order.
            ContentOperatorWriter.EndMarkedContent(this.CosContentStream.InternalStream);
        }
    }
}
