/*
 * Builds the normal appearance stream of a combo box widget from its page rectangle, rotation,
 * border and the field's selected item. BuildAppearance sizes the appearance box and sets the
 * rotation matrix. It draws the background and border and clips to the area inside the border.
 * When a font is set and an item is selected, it registers the font in /DR, writes /DA and draws
 * the selected item's name as one line of text.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
  public class PdfComboBoxWidget : PdfFieldWidget
  {
    public PdfComboBoxWidget()
      : base()
    {
      // empty
    }

    internal PdfComboBoxWidget(PdfCosDictionary dictionary)
      : base(dictionary)
    {
      // empty
    }

    internal PdfComboBoxField ComboBoxField
    {
      get
      {
        return Field as PdfComboBoxField;
      }
    }

    internal override void BuildAppearance()
    {
      // An empty rectangle returns before NormalAppearance is replaced, so any existing appearance
      // stays.
      if (PageRectangle.IsEmpty) return;

      // create normal appearance
      PdfStandardRectangle rec = PageRectangle;
      int oldRotation = Rotation;
      double width = rec.Width;
      double height = rec.Height;
      // For quarter turns the box is built with width and height swapped: a 100 by 20 rectangle at
      // rotation 90 gives a 20 by 100 appearance, which the /Matrix then turns.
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

      // margins holds the left, bottom, right and top insets; with all four at 1 on a 100 by 20
      // box the clip rectangle is 1 1 98 18.
      double[] margins = DrawBorder(appearance, false);
      ContentOperatorWriter.Rectangle(appearance.Graphics.CosContentStream.InternalStream, margins[0], margins[1],
                              width - margins[0] - margins[2], height - margins[1] - margins[3], 0);
      ContentOperatorWriter.Clip(appearance.Graphics.CosContentStream.InternalStream);

      // do not generate text if no selection
      if (Font != null && ComboBoxField.SelectedIndex != -1)
      {
        // allocate default appearance resource containers
        PdfCosDictionary dr = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
        if (dr == null)
        {
          dr = new PdfCosDictionary();
          AnnotationDictionary[PdfNames.DR] = dr;
        }
        // A fresh /Font dictionary replaces any earlier one in /DR, so only the current font is
        // listed.
        PdfCosDictionary fonts = new PdfCosDictionary();
        dr[PdfNames.Font] = fonts;

        // write default appearance
        fonts[Font.BaseFontNameWithoutSubsetTag] = Font.FontDictionary;
        string da = BuildDefaultAppearance(Font, TextColor);
        AnnotationDictionary[PdfNames.DA] = new PdfCosString(da);

        // draw text
        string text = ComboBoxField.SelectedItem.Name;

        // aFont, returned by AppearanceTextFont, draws the text and feeds the inner DA, while the
        // field's own Font goes into /DR and the /DA entry.
        PdfFont aFont = AppearanceTextFont(text);

        // write PDF code
        PdfCosArray procSet = new PdfCosArray();
        procSet.Add(PdfNames.PDF);
        procSet.Add(PdfNames.Text);
        procSet.Add(PdfNames.ImageC);
        procSet.Add(PdfNames.ImageB);
        procSet.Add(PdfNames.ImageI);
        ((PdfCosDictionary)appearance.ContentStreamContainer[PdfNames.Resources])[PdfNames.ProcSet] = procSet;

        PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "/Tx BMC\nBT\n");

        string aDa = BuildDefaultAppearance(aFont, TextColor);
        if (aFont.Size == 0)
        {
          aFont.Size = 10; // do not need to correct because text is displayed without clipping
          aDa = BuildDefaultAppearance(aFont, TextColor);
          aFont.Size = 0; // switch to auto-size
        }
        PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, aDa);
        PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "\n");

        // Centres the cap height vertically: height 20 and CapHeight 7 give an offset of 6.5.
        double offset = (height - aFont.CapHeight) / 2d;
        if (offset < 0)
        {
          // if text does not fits height then shift to visible top text
          offset = 1; // 1 points away from field top, so top of text will be visible
        }
        // Text starts at twice the left inset, at least 2 points: an inset of 1 gives 2, and an
        // inset of 3 gives 6.
        double xOffset = System.Math.Max(margins[0] * 2, 2);
        PdfTokenWriter.WriteNumbers(appearance.Graphics.CosContentStream.InternalStream, new double[] { xOffset, offset });
        PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "Td\n");
        // The encoded operand bytes go straight into the stream; Tj, ET and EMC then close the /Tx
        // marked-content block opened above.
        byte[] bytes = aFont.EncodeStringOperand(text, false);
        appearance.Graphics.CosContentStream.InternalStream.Write(bytes, 0, bytes.Length);
        PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, " Tj\n");
        PdfTokenWriter.WriteText(appearance.Graphics.CosContentStream.InternalStream, "ET\nEMC\n");
      }
      // Runs on both paths, so the stream is finished even when no text was drawn.
      appearance.Graphics.CompressAndClose();
    }

  }
}
