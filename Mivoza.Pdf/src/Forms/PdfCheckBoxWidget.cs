using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents widget (part of the PdfCheckBoxField) with cross.
    /// </summary>
    /// <example>
    /// PdfDocument doc = new PdfDocument();
    /// PdfPage page = doc.Pages.Add();
    /// 
    /// //create field
    /// PdfCheckBoxField cb = new PdfCheckBoxField("CheckBoxField");
    /// doc.Form.Fields.Add(cb);          
    /// 
    /// //create 1st widget and associate it with the field        
    /// PdfCheckBoxWidget widget = new PdfCheckBoxWidget()
    /// {
    ///     Location = new PdfPoint(100, 100)                  
    /// };
    /// cb.Widgets.Add(widget);            
    ///
    /// //create 2nd widget and associate it with the field
    /// PdfCheckBoxWidget widget2 = new PdfCheckBoxWidget()
    /// {
    ///     Location = new PdfPoint(100, 200)                                         
    /// };            
    /// cb.Widgets.Add(widget2);
    /// 
    /// //check - uncheck the widgets 
    /// cb.Checked = true;
    /// widget.Checked = false;
    /// 
    /// doc.Save("PdfCheckBoxWidget.pdf");
    /// </example>
    public class PdfCheckBoxWidget : PdfCheckWidget
    {         
        /// <summary>
        /// Initializes a new instance of the PdfCheckBoxWidget.
        /// </summary>
        public PdfCheckBoxWidget()
            : base()
        {}

        /// <summary>
        /// Wraps a widget dictionary read from an existing document; the public constructor instead
        /// makes a new widget.
        /// </summary>
        internal PdfCheckBoxWidget(PdfCosDictionary cosDictionary)
            : base(cosDictionary)
        {}
    }
}
