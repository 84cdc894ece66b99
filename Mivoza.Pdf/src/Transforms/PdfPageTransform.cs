/*
 * Runs a content transform over a page or another content container. The container's content
 * streams are joined and parsed; ProcessOperator passes each parsed operator to the overridable
 * TransformOperator and writes what it returns to the stream on top of transformedStreams, which
 * at the end becomes the container's only content, compressed if longer than 16 bytes. Forms drawn
 * with Do and tiling patterns selected with SCN or scn are transformed in turn by the same
 * instance, by swapping context and calling TransformContent recursively, while shading patterns
 * go to TransformShading. Setup and CleanUp bracket each container.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// Base class for page transforms.
    /// </summary>
    public class PdfPageTransform
    {
        // Context object to work with during transformation.
        protected PdfContentStreamContainer context;

        // Collection of PdfContentStreamOperator instances.
        protected List<PdfContentStreamOperator> outputOperators;

        // Transform streams stack.
        protected Stack<PdfBlockStream> transformedStreams;

        // Work buffer.
        protected byte[] workBuffer;

        /// <summary>
        /// Create new instance of PdfPageTransform class.
        /// </summary>
        public PdfPageTransform()
        {
            // Each TransformContent call pushes its own output stream, nested calls for forms and
            // patterns push above it, and ProcessOperator always writes to the top one, so nested
            // output never mixes into the outer stream.
            transformedStreams = new Stack<PdfBlockStream>();
            // 8192-byte scratch buffer handed to the parser and used by subclasses, which keep
            // color conversion results in its first bytes.
            workBuffer = new byte[8192];
        }

        /// <summary>
        /// Gets or sets context for transform.
        /// </summary>
        public PdfContentStreamContainer Context
        {
            get { return context; }
            internal set { context = value; }
        }

        /// <summary>
        /// Parses and transforms the content of the current context.
        /// </summary>
        internal virtual void TransformContent()
        {
            transformedStreams.Push(new PdfBlockStream());
            outputOperators = new List<PdfContentStreamOperator>();

            Setup();

            // Contents may be an array of streams or a single stream; when it is neither, the
            // container itself is taken as the stream, as for a form XObject or a pattern.
            PdfCosArray contents = context.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            PdfCosStream singleContents = context.ContentStreamContainer[PdfNames.Contents] as PdfCosStream;

            // The container itself is the content stream.
            if (contents == null)
            {
                contents = new PdfCosArray();
                if (singleContents != null)
                    contents.Add(singleContents);
                else
                    contents.Add(this.Context.ContentStreamContainer);
            }

            if (contents != null)
            {
                PageTransformContentParser parser = new PageTransformContentParser(null, this, workBuffer);
                parser.Context = context;

                // Joins all content streams into a single stream.
                PdfBlockStream contentStream = new PdfBlockStream();

                for (int i = 0; i < contents.Length; i++)
                {
                    PdfCosStream contentCosStream = contents[i] as PdfCosStream;
                    if (contentCosStream != null)
                    {
                        contentStream.AppendFrom(contentCosStream.DecodedStream);
                        // A space after each part keeps the last token of one stream from running
                        // into the first token of the next.
                        contentStream.WriteByte((byte)' ');
                    }
                }

                contentStream.Position = 0;
                parser.ParseContent(contentStream, false, false);
                parser.HandleEndParsing();
            }

            PdfBlockStream updatedFile = transformedStreams.Pop();

            PdfCosName filter = null;

            // Output of 16 bytes or less is stored without a filter, with filter left null.
            if (updatedFile.Length > 16)
            {
                // Only compress content of significant length.
                updatedFile = Filter.Compress(updatedFile);
                filter = PdfNames.FlateDecode;
            }

            PdfPage workPage = context as PdfPage;
            if (workPage != null)
            {
                // Replace the page contents with a single stream.
                PdfCosStream tempStream = new PdfCosStream();
                tempStream[PdfNames.Filter] = filter;
                tempStream.InternalStream = updatedFile;
                context.ContentStreamContainer[PdfNames.Contents] = tempStream;

                workPage.CreateGraphicsStreams(3);
            }
            else
            {
                ((context.ContentStreamContainer as PdfCosStream)).InternalStream = updatedFile;
                context.ContentStreamContainer[PdfNames.Filter] = filter;
            }

            CleanUp();
        }

        /// <summary>
        /// Transforms a parsed operator and writes the result to the current output stream.
        /// </summary>
        internal void ProcessOperator(PdfContentStreamOperator operator_)
        {
            // Sets the operator's Context to the container being parsed, which changes while
            // nested forms and patterns are processed.
            operator_.Context = context;

            // Transform the operator in the transform override method.
            TransformOperator(operator_, outputOperators);

            PdfBlockStream updatedContentsStream=transformedStreams.Peek();
            for (int i = 0; i < outputOperators.Count; i++)
            {
                // Each output operator is written as its own line in the current output stream.
                outputOperators[i].Write(updatedContentsStream);

                updatedContentsStream.WriteByte((byte)'\n');
            }

            PdfDisplayFormXObjectOperator displayOperator = operator_ as PdfDisplayFormXObjectOperator;
            // A form is followed only when the transform emitted something for it. The context is
            // swapped for the nested TransformContent and restored afterwards, so the outer parse
            // goes on against its own container.
            if (displayOperator != null && outputOperators.Count > 0)
            {
                //Updates form contents.
                outputOperators.Clear();
                PdfContentStreamContainer tempContext = context;
                context = displayOperator.FormXObject;
                TransformContent();
                context = tempContext;
            }

            PdfSetStrokeColorNOperator setStrokeColorOperator = operator_ as PdfSetStrokeColorNOperator;
            if (setStrokeColorOperator != null)
            {
                // The pattern is followed only when this same operator object survived
                // TransformOperator into the output.
                if (outputOperators.IndexOf(setStrokeColorOperator) != -1)
                {
                    // The operator was used to add TilingPattern.
                    if (setStrokeColorOperator.PatternID != null)
                    {
                        PdfTilingPattern tilingPattern = PdfPattern.CreateFromCosDictionary(context.GetPatternResource(setStrokeColorOperator.PatternID)) as
                            PdfTilingPattern;

                        if (tilingPattern != null)
                        {
                            outputOperators.Clear();

                            PdfContentStreamContainer tempContext = context;
                            context = tilingPattern.PatternContainer;
                            TransformContent();
                            context = tempContext;
                        }
                    }
                }
            }

            PdfSetFillColorNOperator setFillColorOperator = operator_ as PdfSetFillColorNOperator;
            if (setFillColorOperator != null)
            {
                if (outputOperators.IndexOf(setFillColorOperator) != -1)
                {
                    // The operator was used to add TilingPattern.
                    if (setFillColorOperator.PatternID != null)
                    {
                        PdfPattern pattern = PdfPattern.CreateFromCosDictionary(context.GetPatternResource(setFillColorOperator.PatternID));
                        PdfTilingPattern tilingPattern = pattern as PdfTilingPattern;
                        if (tilingPattern != null)
                        {
                            outputOperators.Clear();

                            PdfContentStreamContainer tempContext = context;
                            context = tilingPattern.PatternContainer;
                            TransformContent();
                            context = tempContext;
                        }
                        else
                        {
                            PdfShadingPattern shadingPattern = pattern as PdfShadingPattern;
                            if (shadingPattern != null)
                            {
                                // A shading pattern has no content stream of its own; it is handed
                                // to TransformShading, which does nothing unless overridden.
                                TransformShading(shadingPattern.Shading);
                            }
                        }
                    }
                }
            }

            // Cleared so the next operator starts with an empty output list.
            outputOperators.Clear();
        }

        /// <summary>
        /// Allows to perform an arbitrary transform of content stream operator.
        /// </summary>
        /// <param name="input">Input content stream operator.</param>
        /// <param name="output">Output with content stream operators.</param>
        protected virtual void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            output.Add(input);
        }

        protected virtual void TransformShading(PdfShading shading)
        {
        }

        /// <summary>
        /// Called before parsing of each container starts.
        /// </summary>
        protected virtual void Setup()
        {
        }

        /// <summary>
        /// Called after parsing of each container completes.
        /// </summary>
        protected virtual void CleanUp()
        {
        }
    }
}
