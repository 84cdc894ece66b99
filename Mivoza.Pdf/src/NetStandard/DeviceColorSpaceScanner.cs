/*
 * Scans content through the base parser's operator callbacks and records whether any device RGB,
 * CMYK or gray color is used. Use counts when a device space is named by cs/CS or when a direct
 * color operator is used. For each form XObject drawn by Do, a child scanner is created that
 * shares the work buffer and the list of forms being scanned; the child's flags are OR-ed into the
 * parent's. Inline image bytes are skipped up to EI so they are not parsed as operators. The flags
 * only ever turn on, so read them after parsing ends.
 */
using Mivoza.Pdf;
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
    class DeviceColorSpaceScanner : PdfContentParser
    {
        private bool usesRgb;
        private bool usesCmyk;
        private bool usesGray;
        /// <summary>
        /// Forms currently open along the chain of nested Do calls. It is shared by reference with
        /// every child scanner, so a form that draws itself, directly or through other forms, is
        /// skipped rather than scanned again.
        /// </summary>
        private List<PdfCosStream> activeForms = new List<PdfCosStream>();

        internal DeviceColorSpaceScanner(PdfContentStreamContainer container, byte[] buffer) : base(container, buffer)
        { }

        internal bool UsesRgb
        {
            get { return this.usesRgb; }
        }

        internal bool UsesCmyk
        {
            get { return this.usesCmyk; }
        }

        internal bool UsesGray
        {
            get { return this.usesGray; }
        }

        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                PdfCosName name = objectOperands[0] as PdfCosName;

                // The name is looked up among the XObject resources of the current context. A
                // missing name or a non-stream value leaves the flags unchanged.
                PdfCosStream stream = PdfContentStreamContainer.FindResource(context as PdfCosDictionary, PdfNames.XObject, name) as PdfCosStream;
                if (stream != null)
                {
                    // Only forms are scanned. Image XObjects drawn by Do do not change the flags
                    // here.
                    if (stream.GetString("/Subtype", "") == "/Form" && !this.activeForms.Exists(s => ReferenceEquals(s, stream)))
                    {
                        DeviceColorSpaceScanner helper = new DeviceColorSpaceScanner(new PdfFormXObject(stream), this.workBuffer);
                        // The child uses the parent's list object, so forms it enters are visible
                        // to the parent's check and to further nested children.
                        helper.activeForms = this.activeForms;
                        this.activeForms.Add(stream);
                        // Parent links the form to the calling context only for the nested parse.
                        // It is cleared again right after the parse returns.
                        stream[PdfNames.Parent] = context as PdfCosDictionary;
                        helper.Context = stream;
                        helper.ParseContent(stream.DecodedStream, false, true);
                        stream[PdfNames.Parent] = null;
                        // Pops the form pushed before the parse, so the list is back to the state
                        // the caller saw.
                        this.activeForms.RemoveAt(this.activeForms.Count - 1);
                        this.usesRgb |= helper.UsesRgb;
                        this.usesCmyk |= helper.UsesCmyk;
                        this.usesGray |= helper.UsesGray;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // Reads the inline image dictionary. What follows is the single separator byte and
                // then the raw image data.
                this.cosReader.ParseDictionary(this.workBuffer, 0, 0);

                // The separator is read here. A CR directly followed by LF is consumed as one
                // separator, so the LF is not taken as data.
                int current = this.cosReader.Stream.ReadByte();
                if (current == '\r')
                {
                    if (this.cosReader.Stream.Peek() == '\n')
                    {
                        current = this.cosReader.Stream.ReadByte();
                    }
                }

                // The separator stays in current when the loop starts, so it becomes the first
                // previous byte. With empty data, EI right after the separator still ends the
                // scan.
                int previous = 0;

                // End of stream (-1) stops the scan even when no EI was found.
                while (current != -1)
                {
                    if (current == 'E')
                    {
                        current = this.cosReader.Stream.ReadByte();
                        if (current == 'I')
                        {
                            // EI ends the data only when both the next byte and the preceding byte
                            // pass the PdfSyntaxHelper check, or the preceding byte is '>' or '~';
                            // otherwise the bytes are image data.
                            if (PdfSyntaxHelper.IsWhiteSpace(this.cosReader.Stream.Peek()))
                            {
                                if (PdfSyntaxHelper.IsWhiteSpace(previous) || previous == '>' || previous == '~')
                                {
                                    // Example: for data bytes ending in "...\nEI Q", the 'E' is
                                    // followed by 'I' and a space, and previous is '\n'. The scan
                                    // stops with the stream positioned just after 'I'.
                                    break;
                                }
                            }
                        }
                    }

                    // previous always holds the last byte consumed before current, which the EI
                    // test needs.
                    previous = current;
                    current = this.cosReader.Stream.ReadByte();
                }

            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
            {
                PdfCosName name = objectOperands[0] as PdfCosName;
                // The operand is matched as a full name with its slash. A color space given by a
                // resource name, such as one from the ColorSpace dictionary, is not resolved and
                // sets no flag.
                this.usesRgb = this.usesRgb || name.Value == "/DeviceRGB";
                this.usesCmyk = this.usesCmyk || name.Value == "/DeviceCMYK";
                this.usesGray = this.usesGray || name.Value == "/DeviceGray";
            }
            else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                PdfCosName name = objectOperands[0] as PdfCosName;
                this.usesRgb = this.usesRgb || name.Value == "/DeviceRGB";
                this.usesCmyk = this.usesCmyk || name.Value == "/DeviceCMYK";
                this.usesGray = this.usesGray || name.Value == "/DeviceGray";
            }
            else if (op == PdfContentStreamOperatorType.SetRgbStroke || op == PdfContentStreamOperatorType.SetRgbFill)
            {
                // rg/RG, k/K and g/G select their device space implicitly, so each sets its flag
                // without a color space operand.
                this.usesRgb = true;
            }
            else if (op == PdfContentStreamOperatorType.SetCmykStroke || op == PdfContentStreamOperatorType.SetCmykFill)
            {
                this.usesCmyk = true;
            }
            else if (op == PdfContentStreamOperatorType.SetGrayStroke || op == PdfContentStreamOperatorType.SetGrayFill)
            {
                this.usesGray = true;
            }
        }
    }
}
