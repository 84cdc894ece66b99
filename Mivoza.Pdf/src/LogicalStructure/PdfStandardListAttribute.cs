using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents List standard structure attribute.
    /// </summary>
    public class PdfStandardListAttribute : PdfStructureElementAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfStandardListAttribute"/> class.
        /// </summary>
        public PdfStandardListAttribute()
        {
            // The owner key O marks this dictionary as a List attribute; readers use it to pick
            // how the other keys are interpreted.
            CosDictionary[PdfNames.O] = PdfNames.List;
        }

        /// <summary>
        /// Gets or sets the list numbering.
        /// </summary>
        /// <value>
        /// List numbering.
        /// </value>
        /// <remarks>Optional; PDF 1.6
        /// The numbering style that shall be used for the labels of a List structure element’s list items. 
        /// Default value: None.</remarks>
        public PdfStandardListNumbering ListNumbering
        {
            // A missing key reads as an empty string, which maps to the None default.
            get { return PdfSyntaxHelper.ParseEnum(CosDictionary.GetKeyValueAsString(PdfNames.ListNumbering, ""), PdfStandardListNumbering.None); }
            // Numbering is written as a name built from the enum member's name, so renaming an
            // enum member changes what is written to the file.
            set { CosDictionary[PdfNames.ListNumbering] = new PdfCosName("/" + value.ToString()); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether list is continued list.
        /// </summary>
        /// <value>
        /// <c>true</c> if list is continued list; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>Optional; PDF 1.6
        /// A flag specifying that the list is a continuation of a list in a prior containing structure element 
        /// that was interrupted by (not nested within) the containing element (for example, a list interrupted by a sidebar). 
        /// A reader can use this information to determine whether list labels should restart or continue from the prior containing element. 
        /// Default value: false.</remarks>
        public bool IsContinuedList
        {
            // An absent key reads as false, matching the documented default.
            get { return CosDictionary.GetKeyValueAsBool(PdfNames.ContinuedList, false); }
            set { CosDictionary[PdfNames.ContinuedList] = new PdfCosBoolean(value); }
        }

        /// <summary>
        /// Gets or sets the continued from.
        /// </summary>
        /// <value>
        /// The continued from.
        /// </value>
        /// <remarks>Required if ContinuedList is true; otherwise, optional; 
        /// An element identifier identifying a prior List structure element.
        /// A reader can use this structural element to determine list numbering. 
        /// Meaningful only if ContinuedList is true</remarks>
        public string ContinuedFrom
        {
            // Null is returned when the key is absent, unlike most string properties here, which
            // fall back to an empty string.
            get { return CosDictionary.GetKeyValueAsString(PdfNames.ContinuedFrom, null); }
            // Assigning null removes the key rather than storing an empty string.
            set { CosDictionary[PdfNames.ContinuedFrom] = value == null ? null : new PdfCosString(value); }
        }
    }
}
