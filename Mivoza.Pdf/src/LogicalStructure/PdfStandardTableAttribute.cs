using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents Table standard structure attribute.
    /// </summary>
    public class PdfStandardTableAttribute : PdfStructureElementAttribute
    {
        private PdfStringCollection headers;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfStandardTableAttribute"/> class.
        /// </summary>
        public PdfStandardTableAttribute()
        {
            // The owner key O marks this dictionary as a Table attribute.
            CosDictionary[PdfNames.O] = PdfNames.Table;
            // The Headers array is created and attached up front, so additions to the collection
            // appear in the dictionary without a separate assignment.
            headers = new PdfStringCollection();
            CosDictionary[PdfNames.Headers] = headers.CosArray;
        }

        /// <summary>
        /// Gets or sets the row span.
        /// </summary>
        /// <value>
        /// The row span.
        /// </value>
        /// <remarks>Default value: 1.
        /// The number of rows in the enclosing table that a table header 
        /// cell or data cell spans (including itself). The table element shall be 
        /// considered to have as many rows as needed so that every cell fills its entire rectangle. For example, 
        /// a RowSpan of 2 means that the cell spans two rows of a table while a RowSpan of 0 means that 
        /// the cell spans all of the remaining rows of the table. 
        /// Useful for TH and TD elements. 
        /// Minimum value: 0.
        /// </remarks>
        public int RowSpan
        {
            // An absent RowSpan reads as the documented default of 1.
            get { return CosDictionary.GetInt(PdfNames.RowSpan, 1); }
            // Negative values remove the key, so a span of 0 is stored explicitly.
            // Only values of 0 or more are written.
            set { CosDictionary[PdfNames.RowSpan] = value >= 0 ? new PdfCosNumber(value) : null; }
        }

        /// <summary>
        /// Gets or sets gets the col span.
        /// </summary>
        /// <value>
        /// The col span.
        /// </value>
        /// <remarks>Default value: 1.
        /// The number of columns in the enclosing table that a table header 
        /// cell or data cell spans (including itself). The table element shall be 
        /// considered to have as many columns as needed so that every cell fills its entire rectangle. 
        /// For example, a ColSpan of 2 means that the cell spans two columns of a table while a
        /// ColSpan of 0 means that the cell spans all of the remaining columns of the table. 
        /// Useful for TH and TD elements. 
        /// Minimum value: 0.
        /// </remarks>
        public int ColSpan
        {
            // An absent ColSpan reads as the documented default of 1.
            get { return CosDictionary.GetInt(PdfNames.ColSpan, 1); }
            // As with RowSpan, only non-negative spans are written, and anything else removes the key.
            set { CosDictionary[PdfNames.ColSpan] = value >= 0 ? new PdfCosNumber(value) : null; }
        }

        /// <summary>
        /// Gets the table header attributes.
        /// </summary>
        /// <value>
        /// The table header attributes.
        /// </value>
        /// <remarks>
        /// A PdfStringCollection a single unique element 
        /// identifier, specified by the value of the ID
        /// attribute of an element specifying a header applic-
        /// able to the current cell.
        /// Useful for TH and TD elements.
        /// </remarks>
        public PdfStringCollection Headers
        {
            get { return headers; }
        }

        /// <summary>
        /// Gets or sets the table header scope.
        /// </summary>
        /// <value>
        /// The table header scope.
        /// </value>
        /// <remarks>Default value: Both.
        /// The scope of the header represented by a TH element. Useful only for TH elements.
        /// </remarks>
        public PdfStandardTableScope Scope
        {
            // A missing key reads as an empty string, which maps to the Both default.
            get { return PdfSyntaxHelper.ParseEnum(CosDictionary.GetKeyValueAsString(PdfNames.Scope, ""), PdfStandardTableScope.Both); }
            // Scope is written as a name built from the enum member's name.
            set { CosDictionary[PdfNames.Scope] = new PdfCosName("/" + value.ToString()); }
        }

        /// <summary>
        /// Gets or sets the short header.
        /// </summary>
        /// <value>
        /// The short header.
        /// </value>
        /// <remarks>Optional.
        /// A name that can be used to refer to the header cell.
        /// </remarks>
        public string Short
        {
            get { return CosDictionary.GetKeyValueAsString(PdfNames.Short, ""); }
            set { CosDictionary[PdfNames.Short] = value == null ? null : new PdfCosString(value); }
        }
    }
}
