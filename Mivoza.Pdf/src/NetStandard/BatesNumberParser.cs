/*
 * Walks a page or form content stream in one of two modes chosen by RemoveMode, which must be set
 * before ParseContent calls HandleOperator for each operator. In collect mode it gathers the
 * /Contents text of marked-content blocks whose property dictionary has /Subtype /BatesN, and
 * descends into form XObjects through child parsers that share one set of forms being parsed. In
 * remove mode it copies each operator's raw bytes to OutputStream, except the bytes of such
 * blocks. The collected numbers are read from BatesNumbers after parsing.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
    internal class BatesNumberParser : PdfContentParser
    {
        /// <summary>
        /// Selects which of the two handlers HandleOperator calls; child parsers for forms copy it
        /// from their parent.
        /// </summary>
        private bool removeMode;
        private byte[] copyBuffer;
        private PdfBlockStream outputStream;
        /// <summary>
        /// Nesting depth counted only from the opening of a Bates block: 1 right after its BDC,
        /// raised by any nested BDC or BMC and lowered by EMC. Operators are copied only while it
        /// is 0.
        /// </summary>
        private int markedContentDepth;
        /// <summary>
        /// Start offset of the open Bates block's BDC, or -1 when none is open; it keeps the
        /// closing EMC, which brings the depth back to 0, from being copied.
        /// </summary>
        private long batesStartIndex;
        private List<string> batesNumbers;
        /// <summary>
        /// Forms being parsed on this chain of nested parsers. Parent and children share one set,
        /// so a form that draws itself, directly or through others, is not entered again.
        /// </summary>
        private HashSet<PdfCosStream> activeForms;

        internal BatesNumberParser(PdfContentStreamContainer container, byte[] buffer) : base(container, buffer)
        {
            this.batesNumbers = new List<string>();
            this.activeForms = new HashSet<PdfCosStream>();
            this.outputStream = new PdfBlockStream();
            // 16 KB buffer for copying operator bytes in RemoveBatesNumbers.
            this.copyBuffer = new byte[16384];
            this.markedContentDepth = 0;
            this.batesStartIndex = -1;
        }

        internal bool RemoveMode
        {
            get
            {
                return removeMode;
            }
            set
            {
                this.removeMode = value;
            }
        }

        /// <summary>
        /// Destination of the rewritten content in remove mode; it can be replaced before parsing.
        /// </summary>
        internal PdfBlockStream OutputStream
        {
            get
            {
                return outputStream;
            }
            set
            {
                this.outputStream = value;
            }
        }

        internal List<string> BatesNumbers
        {
            get
            {
                return batesNumbers;
            }
        }

        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            if (removeMode)
            {
                RemoveBatesNumbers(op, doubleOperands, objectOperands);
            }
            else
            {
                CollectBatesNumbers(op, doubleOperands, objectOperands);
            }
        }

        internal void CollectBatesNumbers(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Collects the Bates numbers from form xobjects and marked content, skipping inline image data.
            if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                // The operand is the XObject name, looked up in the resources of the current
                // context; a missing or non-stream entry leaves xform null and the operator is
                // ignored.
                PdfCosName name = objectOperands[0] as PdfCosName;
                PdfCosStream xform = PdfContentStreamContainer.FindResource(context as PdfCosDictionary, PdfNames.XObject, name) as PdfCosStream;
                if (xform != null && !this.activeForms.Contains(xform))
                {
                    if (xform.GetString("/Subtype", "") == "/Form")
                    {
                        // A child parser with its own number list works on the form; its numbers
                        // are appended after it finishes, so they follow the numbers already found
                        // in this stream.
                        BatesNumberParser hiParser = new BatesNumberParser(contentStreamContainer, workBuffer);
                        hiParser.activeForms = this.activeForms;
                        this.activeForms.Add(xform);
                        // While the child parses, the form's /Parent points at the current
                        // context. The finally block removes that link and takes the form out of
                        // the active set even when parsing throws, so a form drawn twice in
                        // sequence is parsed both times.
                        xform[PdfNames.Parent] = context as PdfCosDictionary;
                        hiParser.Context = xform;
                        hiParser.RemoveMode = this.removeMode;
                        try
                        {
                            hiParser.ParseContent(xform.DecodedStream, false, true);
                        }
                        finally
                        {
                            xform[PdfNames.Parent] = null;
                            this.activeForms.Remove(xform);
                        }

                        for (int index = 0; index < hiParser.BatesNumbers.Count; index++)
                        {
                            this.batesNumbers.Add(hiParser.BatesNumbers[index]);
                        }
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // For an inline image the dictionary is parsed, then the raw image data is skipped
                // byte by byte so it is not read as operators.
                cosReader.ParseDictionary(workBuffer, 0, 0);
                // One whitespace byte follows ID; a CR LF pair counts as one.
                int hiByte = cosReader.Stream.ReadByte();
                if (hiByte == '\r')
                {
                    if (cosReader.Stream.Peek() == '\n')
                    {
                        hiByte = cosReader.Stream.ReadByte();
                    }
                }
                int hiPrev = 0;
                // The data ends at an EI that is followed by whitespace and preceded by
                // whitespace, '>' or '~'. The scan stops there, just after the I, or at the end of
                // the stream (-1).
                while (hiByte != -1)
                {
                    if (hiByte == 'E')
                    {
                        hiByte = cosReader.Stream.ReadByte();
                        if (hiByte == 'I')
                        {
                            if (PdfSyntaxHelper.IsWhiteSpace(cosReader.Stream.Peek()))
                            {
                                if (PdfSyntaxHelper.IsWhiteSpace(hiPrev))
                                {
                                    break;
                                }
                                if (hiPrev == '>' || hiPrev == '~')
                                {
                                    break;
                                }
                            }
                        }
                    }
                    hiPrev = hiByte;
                    hiByte = cosReader.Stream.ReadByte();
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
            {
                // Operand 0 is the tag and operand 1 the properties; only an inline dictionary is
                // examined, as a name operand casts to null and is skipped.
                if (objectOperands.Count > 1)
                {
                    PdfCosDictionary hiDict = objectOperands[1] as PdfCosDictionary;
                    if (hiDict != null && hiDict.GetString("/Subtype", "") == "/BatesN")
                    {
                        string batesNumberText = hiDict.GetString("/Contents", "");
                        // An empty or absent /Contents adds nothing.
                        if (batesNumberText != "")
                        {
                            this.batesNumbers.Add(batesNumberText);
                        }
                    }
                }
            }
        }

        internal void RemoveBatesNumbers(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Byte length of the current operator with its operands, taken before any branch so
            // the copy below knows how much to write.
            long size = this.operatorEndIndex - this.operatorStartIndex;
            if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
            {
                // Inside a Bates block every nested BDC deepens the count, whatever its subtype.
                if (markedContentDepth > 0)
                {
                    markedContentDepth++;
                }
                else if (objectOperands.Count > 1)
                {
                    PdfCosDictionary areaDictionary = objectOperands[1] as PdfCosDictionary;
                    if (areaDictionary != null)
                    {
                        if (areaDictionary.GetString("/Subtype", "") == "/BatesN")
                        {
                            markedContentDepth++;
                            batesStartIndex = this.operatorStartIndex;
                        }
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginMarkedContent)
            {
                if (markedContentDepth > 0)
                {
                    markedContentDepth++;
                }
            }
            else if (op == PdfContentStreamOperatorType.EndMarkedContent)
            {
                if (markedContentDepth > 0)
                {
                    markedContentDepth--;
                }
            }

            // Trace: a BDC with /BatesN sets the depth to 1 and is not copied, and the operators
            // inside are not copied either. The matching EMC drops the depth to 0, but
            // batesStartIndex >= 0 keeps it out too and is then reset to -1. A stray EMC outside
            // any Bates block is copied.
            if (markedContentDepth == 0)
            {
                // The condition reduces to: any operator but EMC, or an EMC when no Bates block
                // was open.
                if (op != PdfContentStreamOperatorType.EndMarkedContent || op == PdfContentStreamOperatorType.EndMarkedContent && batesStartIndex < 0)
                {
                    // Only operators that are kept get the base handling. The reader then moves
                    // back to the operator's start and its raw bytes are copied in buffer-sized
                    // pieces, which leaves the reader at operatorEndIndex once all are read.
                    base.HandleOperator(op, doubleOperands, objectOperands);
                    cosReader.Stream.Position = this.operatorStartIndex;
                    while (size > 0)
                    {
                        int count = (int)Math.Min(size, this.copyBuffer.Length);
                        count = cosReader.Stream.Read(this.copyBuffer, 0, count);
                        this.outputStream.Write(copyBuffer, 0, count);
                        size -= count;
                    }
                }
                if (op == PdfContentStreamOperatorType.EndMarkedContent && this.batesStartIndex >= 0)
                {
                    this.batesStartIndex = -1;
                }
            }
        }
    }
}
