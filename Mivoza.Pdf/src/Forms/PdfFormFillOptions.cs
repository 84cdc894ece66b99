namespace Mivoza.Pdf.Forms
{
    /// <summary><para>
    /// Specifies options for a form fill operation.
    /// </para><para xml:lang="ru">
    /// Определяет параметры и способ заполнения для формы.
    /// </para>
    /// </summary>
    public class PdfFormFillOptions
    {
        bool paddingForMultilineTextBoxFields;
        /// <summary>
        /// Initializes a new instance of the PdfFormFillOptions class with the default settings.
        /// </summary>
        public PdfFormFillOptions()
        {
            // Padding is on by default.
            paddingForMultilineTextBoxFields = true;
        }
        /// <summary>
        /// Gets or sets whether a new line that is added at the begining and at the end of multiline text of the multiline text box fields. By default is true.
        /// </summary>
        public bool PaddingForMultilineTextBoxFields
        {
            get
            {
                return paddingForMultilineTextBoxFields;
            }

            set
            {
                paddingForMultilineTextBoxFields = value;
            }
        }
    }
}
