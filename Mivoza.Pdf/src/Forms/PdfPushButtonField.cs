/*
 * Defines push button fields. The public constructor fills a new dictionary with FT Btn, the push
 * button bit 1 << 16 in Ff, highlight mode I, a 1×1 placeholder Rect, F 4, the name in T and a
 * 1-wide border, then creates widgets and gives the first one Helvetica 10 in black. The internal
 * constructor adopts an existing dictionary as it is and sets the name and MergedDictionary only
 * when attach is true. Caption and the caption fallback of AlternateName both go through the first
 * widget.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms;

public class PdfPushButtonField : PdfField
{
    public PdfPushButtonField(string name)
        : base(name)
    {
        ValidateName(name);

        // field type is push button
        Type = PdfFieldType.PushButton;

        // insert field type
        FieldDictionary[PdfNames.FT] = PdfNames.Btn;

        // field is push button
        FieldDictionary[PdfNames.Ff] = new PdfCosNumber(1 << 16);

        // set annotation dictionary fields
        FieldDictionary[PdfNames.Type] = PdfNames.Annot;
        FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
        FieldDictionary[PdfNames.H] = PdfNames.I;
        FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
        FieldDictionary[PdfNames.F] = new PdfCosNumber(4);
        FieldDictionary[PdfNames.T] = new PdfCosString(name);
        PdfCosDictionary bs = new PdfCosDictionary();
        bs[PdfNames.S] = PdfNames.S;
        bs[PdfNames.W] = new PdfCosNumber(1);
        FieldDictionary[PdfNames.BS] = bs;

        MergedDictionary = FormFieldHelper.ExpandDottedName(FieldDictionary);

        // update form path
        CreateWidgets();

        // set default appearance
        Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
        Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
    }

    internal PdfPushButtonField(string name, PdfCosDictionary dictionary, bool attach)
        : base(name)
    {
        // field type is push button
        Type = PdfFieldType.PushButton;

        // No defaults are added to an adopted dictionary; its existing entries stand.
        FieldDictionary = dictionary;

        if (attach)
        {
            // copy name to the member
            this.name = name;

            MergedDictionary = FormFieldHelper.ExpandDottedName(FieldDictionary);
        }

        // update form path
        CreateWidgets();
    }

    #region Public Properties

    public string Caption
    {
        // Widgets[0] must be a PdfPushButtonWidget; otherwise the as cast yields null and the
        // access throws.
        get { return (Widgets[0] as PdfPushButtonWidget).Caption; }
        set { (Widgets[0] as PdfPushButtonWidget).Caption = value; }
    }

    public override string AlternateName
    {
        get
        {
            string alternateName = base.AlternateName;
            
            // Only an empty alternate name falls back to the caption; any other value, including
            // null, is returned unchanged.
            if (alternateName == "")
                alternateName = Caption;

            return alternateName;
        }
        set
        {
            base.AlternateName = value;
        }
    }
    #endregion
}
