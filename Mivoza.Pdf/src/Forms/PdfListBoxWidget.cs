/*
 * Builds the normal appearance stream of a list box widget from the item list and selection of its
 * owning PdfListBoxField, which it reaches through ListBoxField. The canvas takes the size of the
 * page rectangle, with width and height swapped for quarter turns. Background and border are drawn
 * first, then everything is clipped to the inner box. When a font is set, the font is registered
 * in DR and in the stream resources and DA is written. A run of rows is then chosen so that it
 * fits the box and shows the selection; selected rows get highlight bars and item names are
 * written as text. PdfListField's selection setters call BuildAppearance on every widget, so this
 * runs after each selection change.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
using System;

namespace Mivoza.Pdf.Forms;

public class PdfListBoxWidget : PdfFieldWidget
{
    public PdfListBoxWidget()
    {
    }

    internal PdfListBoxWidget(PdfCosDictionary dictionary)
        : base(dictionary)
    {
    }

    internal PdfListBoxField ListBoxField
    {
        get { return Field as PdfListBoxField; }
    }

    internal override void BuildAppearance()
    {
        // An empty page rectangle means the widget has no placement yet, so no appearance is built
        // and any earlier one is kept.
        if (PageRectangle.IsEmpty)
            return;

        PdfStandardRectangle bounds = PageRectangle;

        int rotation = Rotation;

        double iwidth = bounds.Width;
        double iheight = bounds.Height;

        // For quarter turns the canvas is laid out in the unrotated frame, so a 100×20 rectangle
        // at 90 degrees gives a 20×100 canvas; the matrix from GetRotationMatrix is stored as the
        // stream's Matrix.
        if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
        {
            double t = iwidth;
            iwidth = iheight;
            iheight = t;
        }

        NormalAppearance = new PdfAnnotationAppearance(iwidth, iheight);
        NormalAppearance.Graphics.Reset();

        PdfCosArray matrix = GetRotationMatrix();

        appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

        DrawBackground(appearance);

        // The returned insets are used below as left, bottom, right and top, as the clip rectangle
        // shows: x = margin[0], y = margin[1], width less margin[0] and margin[2], height less
        // margin[1] and margin[3].
        var margin = DrawBorder(appearance, false);

        // set border
        ContentOperatorWriter.Rectangle(appearance.Graphics.CosContentStream.InternalStream, margin[0], margin[1], iwidth - margin[0] - margin[2], iheight - margin[1] - margin[3], 0);

        // set decoration
        ContentOperatorWriter.Clip(appearance.Graphics.CosContentStream.InternalStream);

        // Without a font no text can be encoded, so the stream is finished with only background,
        // border and clip.
        if (Font == null)
        {
            appearance.Graphics.CompressAndClose();
            return;
        }

        PdfCosDictionary dr = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;

        if (dr == null)
        {
            dr = new PdfCosDictionary();
            AnnotationDictionary[PdfNames.DR] = dr;
        }

        // DR gets a fresh font dictionary holding only the current font under its base name
        // without subset tag, so fonts listed there before are dropped.
        PdfCosDictionary del = new PdfCosDictionary();
        dr[PdfNames.Font] = del;
        del[Font.BaseFontNameWithoutSubsetTag] = Font.FontDictionary;

        string initialValue = BuildDefaultAppearance(Font, TextColor);
        AnnotationDictionary[PdfNames.DA] = new PdfCosString(initialValue);

        PdfCosDictionary resources = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

        if (resources == null)
        {
            resources = new PdfCosDictionary();
            appearance.ContentStreamContainer[PdfNames.Resources] = resources;
        }

        PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;

        if (fonts == null)
        {
            fonts = new PdfCosDictionary();
            resources[PdfNames.Font] = fonts;
        }

        fonts[Font.BaseFontNameWithoutSubsetTag] = Font.FontDictionary;

        // ProcSet is replaced on every build rather than merged.
        PdfCosArray procSet = new PdfCosArray();
        procSet.Add(PdfNames.PDF);
        procSet.Add(PdfNames.Text);
        procSet.Add(PdfNames.ImageC);
        procSet.Add(PdfNames.ImageB);
        procSet.Add(PdfNames.ImageI);

        resources[PdfNames.ProcSet] = procSet;

        // Each row is 1.2 times the font size; at size 10 a row takes 12 units, and the first
        // baseline sits one font size below the top inset.
        double verticalMultiplier = 1.2f;

        double leading = Font.Size * verticalMultiplier;
        double initialY = iheight - margin[3] - Font.Size;

        // A box shorter than top inset plus font size would give a negative baseline, so it is
        // clamped to 1.
        if (initialY < 0.0d)
            initialY = 1.0d;

        // Counts whole rows between the bottom and top insets; a box 50 high with 1-unit insets at
        // size 10 holds 48 / 12 = 4 rows.
        int canDisplay = (int)((iheight - margin[1] - margin[3]) / leading);
        int start = 0;
        int end = ListBoxField.Items.Count - 1;

        // Only trims when items overflow. With 10 items, 4 rows and SelectedIndex 6: end = 6 and
        // start = 3, so items 3 to 6 show and the selection is the last row. A selection below 4,
        // or none, shows items 0 to 3.
        if (canDisplay < ListBoxField.Items.Count)
        {
            if (ListBoxField.SelectedIndex != -1)
            {
                if (ListBoxField.SelectedIndex >= canDisplay)
                {
                    end = ListBoxField.SelectedIndex;
                    start = end - canDisplay + 1;
                }
                else
                {
                    end = canDisplay - 1;
                }
            }
            else
            {
                end = canDisplay - 1;
            }
        }


        PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "/Tx BMC\n");
        
        int[] indexes = ListBoxField.SelectedIndexes;

        // SelectedIndexes can be null while SelectedIndex is set, so the single index is used for
        // highlighting then.
        if (indexes == null)
        {
            if (ListBoxField.SelectedIndex != -1)
                indexes = new int[] { ListBoxField.SelectedIndex };
        }

        if (indexes != null)
        {
            for (int index = 0; index < indexes.Length; index++)
            {
                // The row number is taken relative to the first shown item; with start 3 and index
                // 6 the row is 3, so the bar top is iheight minus twice the top inset minus 4
                // leadings. Each bar spans the full width and one leading in height.
                int item = indexes[index] - start;

                double itemTop = iheight - margin[3] * 2 - leading - item * leading;

                PdfBrush hilite = new PdfBrush(new PdfRgbColor(0, 0, 224));

                appearance.Graphics.DrawRectangle(hilite, 0, itemTop, iwidth, leading);
            }
        }

        PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "BT\n");

        string initial = BuildDefaultAppearance(Font, TextColor);

        PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, initial);
        PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "\n");

        // xPos carries the vertical offset and yPos the horizontal one. The first Td moves to
        // (max(2 × left inset, 2), initialY). Since Td is relative, later rows move down one
        // leading with no horizontal shift.
        double xPos = initialY;
        double yPos = Math.Max(margin[0] * 2, 2);

        for (int i = start; i <= end; i++)
        {
            PdfTokenWriter.WriteNumbers(appearance.Graphics.CosContentStream.InternalStream, new double[] { yPos, xPos });
            PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "Td\n");

            // Only the display Name is drawn; it is encoded through the font's own string operand
            // encoding.
            byte[] val = Font.EncodeStringOperand(ListBoxField.Items[i].Name, false);
                
            appearance.Graphics.CosContentStream.InternalStream.Write(val, 0, val.Length);
                
            PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, " Tj\n");

            yPos = 0;
            xPos = -Font.Size * verticalMultiplier;
        }

        PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "ET\n");

        PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "EMC\n");

        // Compressing and closing must come last, after all operators have been written.
        appearance.Graphics.CompressAndClose();
    }
}
