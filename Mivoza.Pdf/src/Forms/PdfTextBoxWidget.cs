using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Widget of a text box field; draws the field's text into the normal appearance, one line for
    /// a single-line field and line by line from the top for a multiline one.
    /// </summary>
    public class PdfTextBoxWidget : PdfFieldWidget
    {
        internal PdfTextBoxWidget(PdfCosDictionary dictionary)
            : base(dictionary)
        {
        }

        internal PdfTextBoxField TextBoxField
        {
            get { return Field as PdfTextBoxField; }
        }

        /// <summary>
        /// Rebuilds the normal appearance: border and background first, then the text when a font
        /// and a value exist. The layout follows the combo box widget.
        /// </summary>
        internal override void BuildAppearance()
        {
            if (PageRectangle.IsEmpty) return;

            PdfStandardRectangle rec = PageRectangle;
            int oldRotation = Rotation;
            double width = rec.Width;
            double height = rec.Height;
            // At 90 or 270 degrees the form box is drawn unrotated, so width and height swap.
            if ((oldRotation == 90) || (oldRotation == 270) || (oldRotation == -90) || (oldRotation == -270))
            {
                double tmp = width;
                width = height;
                height = tmp;
            }
            NormalAppearance = new PdfAnnotationAppearance(width, height);
            NormalAppearance.Graphics.Reset();
            PdfCosArray matrix = GetRotationMatrix();
            appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
            DrawBackground(appearance);

            double[] margins = DrawBorder(appearance, false);
            ContentOperatorWriter.Rectangle(appearance.Graphics.CosContentStream.InternalStream, margins[0], margins[1],
                                    width - margins[0] - margins[2], height - margins[1] - margins[3], 0);
            ContentOperatorWriter.Clip(appearance.Graphics.CosContentStream.InternalStream);

            string text = TextBoxField != null ? TextBoxField.Text : null;
            if (Font != null && !string.IsNullOrEmpty(text))
            {
                SetDefaultAppearance(Font, TextColor);

                // A password field shows one asterisk per character.
                if (TextBoxField.Password)
                {
                    text = new string('*', text.Length);
                }

                PdfFont aFont = AppearanceTextFont(text);

                System.IO.Stream content = appearance.Graphics.CosContentStream.InternalStream;
                PdfTokenWriter.WriteText(content, "/Tx BMC\nBT\n");
                // Size 0 means auto-size; the text is then written at 10 points.
                string aDa = BuildDefaultAppearance(aFont, TextColor);
                if (aFont.Size == 0)
                {
                    aFont.Size = 10;
                    aDa = BuildDefaultAppearance(aFont, TextColor);
                    aFont.Size = 0;
                }
                PdfTokenWriter.WriteText(content, aDa);
                PdfTokenWriter.WriteText(content, "\n");

                double xOffset = Math.Max(margins[0] * 2, 2);
                double lineHeight = aFont.CapHeight;
                string[] lines = TextBoxField.Multiline
                    ? text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n')
                    : new string[] { text.Replace("\r", " ").Replace("\n", " ") };
                double y;
                if (TextBoxField.Multiline)
                {
                    // Lines run down from the top edge.
                    y = height - Math.Max(margins[3] * 2, 2) - lineHeight;
                }
                else
                {
                    // A single line is centered vertically; taller text than the box starts 1
                    // point above the bottom.
                    y = (height - lineHeight) / 2d;
                    if (y < 0)
                    {
                        y = 1;
                    }
                }
                PdfTokenWriter.WriteNumbers(content, new double[] { xOffset, y });
                PdfTokenWriter.WriteText(content, "Td\n");
                for (int i = 0; i < lines.Length; i++)
                {
                    if (i > 0)
                    {
                        PdfTokenWriter.WriteNumbers(content, new double[] { 0, -lineHeight });
                        PdfTokenWriter.WriteText(content, "Td\n");
                    }
                    byte[] bytes = aFont.EncodeStringOperand(lines[i], false);
                    content.Write(bytes, 0, bytes.Length);
                    PdfTokenWriter.WriteText(content, " Tj\n");
                }
                PdfTokenWriter.WriteText(content, "ET\nEMC\n");
            }
            appearance.Graphics.CompressAndClose();
        }
    }
}
