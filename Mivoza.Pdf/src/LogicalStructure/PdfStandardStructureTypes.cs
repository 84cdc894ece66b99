namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Defines PDF content structure element types, the standard structure type set.
    /// </summary>
    public class PdfStandardStructureTypes
    {
        #region Structure Element Types

        #region Grouping Elements

        /// <summary>
        /// Document Structure type.
        /// Unlimited complexity Grouping Element: The entire document. The area outside 
        /// of the Document element (if any) is considered to contain PDF artifacts.
        /// </summary>
        public const string Document = "Document";

        /// <summary>
        /// Document Fragment Structure type.
        /// Unlimited complexity Grouping Element: A grouping of some content elements that are 
        /// the direct results of a process that may have more results that are not represented in the document. 
        /// DocumentFragment does not imply any particular structure other than a grouping element.
        /// </summary>
        public const string DocumentFragment = "DocumentFragment";

        /// <summary>
        /// Part Structure type.
        /// Unlimited complexity Grouping Element: A large-scale division of a document. 
        /// This type is useful primarily for grouping together large sections of 
        /// a document, such as chapters in a book.
        /// </summary>
        public const string Part = "Part";

        /// <summary>
        /// Article Structure type.
        /// Unlimited complexity Grouping Element: A relatively self-contained body of text constituting a single 
        /// narrative or exposition. An article is distinguished 
        /// from a Section primarily in that it is intended to be the entire text, as might be in a complete stand-alone 
        /// publication rather than a smaller unit of it.
        /// </summary>
        public const string Article = "Art";

        /// <summary>
        /// Section Structure type.
        /// Unlimited complexity Grouping Element: A container for a section of a PDF document.
        /// </summary>
        public const string Section = "Sect";

        /// <summary>
        /// Block Quote Structure type.
        /// Unlimited complexity Grouping Element: A portion of text consisting of one or more paragraphs attributed to someone other than the author of the 
        /// surrounding text.
        /// </summary>
        public const string BlockQuote = "BlockQuote";

        /// <summary>
        /// Quote Structure type.
        /// Unlimited complexity Grouping Element: Used for very short quotations, particularly those that do not require block-level formatting.
        /// </summary>
        public const string Quote = "Quote";

        /// <summary>
        /// Table of contents Structure type.
        /// Unlimited complexity Grouping Element: A list made up of table of contents item entries (structure type TOCI)
        /// or other nested TOC entries (structure type TOC).
        /// </summary>
        public const string TableOfContents = "TOC";

        /// <summary>
        /// TOC item Structure type.
        /// Unlimited complexity Grouping Element: An individual member of a table of contents structure 
        /// (structure type TOC). The item may have an Artifact structure type or one or more 
        /// illustration-like elements containing a description, page number, and leader, along with reference 
        /// elements that identify the titles or sections being referenced.
        /// </summary>
        public const string TableOfContentsItem = "TOCI";

        /// <summary>
        /// Reference Structure type.
        /// Unlimited complexity Grouping Element: A citation to content elsewhere in this or another 
        /// document. A Reference element contains non-Link content that 
        /// together with its nested reference to another document—typically expressed using a Link element— 
        /// constitutes the entire citation.
        /// </summary>
        public const string Reference = "Reference";

        /// <summary>
        /// Index Structure Type.
        /// Unlimited complexity Grouping Element: A list of associations between labels and 
        /// their elements in a document along with pointers to those elements.
        /// </summary>
        public const string Index = "Index";

        /// <summary>
        /// Non-structural Element Structure Type.
        /// Unlimited complexity Grouping Element: A content grouping element that has no inherent semantics but serves to group components 
        /// of content for authoring purposes. 
        /// It is expected that the contents of this element type are emitted in 
        /// the structure hierarchy to manage their use at a granularity that is finer than the hierarchy element that holds them.
        /// </summary>
        public const string NonStructuralElement = "NonStruct";

        /// <summary>
        /// Generic Structure type.
        /// Unlimited complexity Grouping Element: A generic grouping element whose meaning is indicated by its RoleMap entry.
        /// </summary>
        public const string Div = "Div";

        /// <summary>
        /// Aside Structure type.
        /// Unlimited complexity Grouping Element: It denotes content that is parenthetic or tangential to the main content. Although secondary, 
        /// that content is closely associated with the main content. If a single Aside structure element contains several 
        /// items, it represents items of a single topic. A restrictive Aside structure element is frequently set within 
        /// a Sect.
        /// </summary>
        public const string Aside = "Aside";

        #endregion

        #region Block level Structure Elements

        /// <summary>
        /// Paragraph Structure type.
        /// Unlimited complexity Block-level Structure Element: A paragraph, which is a grouping of chunks of text and any necessary 
        /// inline level elements.
        /// </summary>
        public const string Paragraph = "P";

        /// <summary>
        /// Heading Level 1 structure type.
        /// Unlimited complexity Block-level Structure Element: Identifies a heading.
        /// Structure elements of type H1 represent the top level heading of the document.
        /// </summary>
        public const string Heading1 = "H1";

        /// <summary>
        /// Heading Level 2 structure type.
        /// Unlimited complexity Block-level Structure Element: Identifies a heading.
        /// Structure elements of type H2 represent the next most important heading lower in 
        /// the document’s structure level.
        /// </summary>
        public const string Heading2 = "H2";

        /// <summary>
        /// Heading Level 3 structure type.
        /// Unlimited complexity Block-level Structure Element: Identifies a heading.
        /// Structure elements of type H3 represent the next most important heading lower in 
        /// the document’s structure level.
        /// </summary>
        public const string Heading3 = "H3";

        /// <summary>
        /// Heading Level 4 structure type.
        /// Unlimited complexity Block-level Structure Element: Identifies a heading.
        /// Structure elements of type H4 represent the next most important heading lower in 
        /// the document’s structure level.
        /// </summary>
        public const string Heading4 = "H4";

        /// <summary>
        /// Heading Level 5 structure type.
        /// Unlimited complexity Block-level Structure Element: Identifies a heading.
        /// Structure elements of type H5 represent the next most important heading lower in 
        /// the document’s structure level.
        /// </summary>
        public const string Heading5 = "H5";

        /// <summary>
        /// Heading Level 6 structure type.
        /// Unlimited complexity Block-level Structure Element: Identifies a heading.
        /// Structure elements of type H6 represent the next most important heading lower in 
        /// the document’s structure level.
        /// </summary>
        public const string Heading6 = "H6";

        /// <summary>
        /// Heading structure type.
        /// Special block level element of all levels.
        /// </summary>
        public const string Heading = "H";

        /// <summary>
        /// Title structure type.
        /// Unlimited complexity Block-level Structure Element: An appellation with which a document can be referred to.
        /// </summary>
        public const string Title = "Title";

        /// <summary>
        /// Foot note or End note structure type.
        /// Unlimited complexity block-level Structure Element: Zero or more elements, 
        /// preferably including labels, that represent the content of a footnote or endnote.
        /// The element may be an illustration-like element that might include reference elements
        /// identifying the reference item.
        /// </summary>
        public const string FENote = "FENote";

        /// <summary>
        /// Subdivision structure type.
        /// Unlimited complexity block-level Structure Element: 
        /// A subdivision of a prior grouping element
        /// </summary>
        public const string Subdivision = "Sub";

        /// <summary>
        /// Label structure type.
        /// Unlimited complexity block-level Structure Element: 
        /// A short text string not necessarily representing a complete paragraph
        /// it is frequently used to represent a sequence number or designator 
        /// for a set of list items that form a bibliographic list or footnote.
        /// </summary>
        public const string Label = "Lbl";

        #endregion

        #region Inline-level Structure Elements

        /// <summary>
        /// Emphasis structure type.
        /// Inline-level Structure Element: Denotes text emphasis.
        /// </summary>
        public const string Emphasis = "Em";

        /// <summary>
        /// Strong structure type.
        /// Inline-level Structure Element: Denotes strong text emphasis.
        /// It is frequently shown by using a bolder font.
        /// </summary>
        public const string Strong = "Strong";

        /// <summary>
        /// Span structure type.
        /// Inline-level Structure Element: A generic inline portion of text.
        /// Its manner of formatting, if any, is unspecified.
        /// </summary>
        public const string Span = "Span";

        /// <summary>
        /// Note Structure type.
        /// Inline-level Structure Element: A note has a unique label or serial number that most commonly 
        /// appears at the point of reference and again preceding the note itself. 
        /// For footnotes and endnotes, position might determine the Note’s label.
        /// Bibligraphic entries also appear to have this structure.
        /// </summary>
        public const string Note = "Note";

        /// <summary>
        /// Code structure type.
        /// Inline-level Structure Element: Represents a fragment of computer code.
        /// </summary>
        public const string Code = "Code";

        /// <summary>
        /// Link structure type. :Inline-level 
        /// Structure Element  : Identifies a link.
        /// </summary>
        public const string Link = "Link";

        /// <summary>
        /// Annotation Structure type.
        /// Inline-level Structure Element: An Annotation involves a piece of text highlighted in a visually distinct way.
        /// The Annotation can have associated text, often found in a yellow "sticky note" attached to the highlighted text.
        /// </summary>
        public const string Annotation = "Annot";

        /// <summary>
        /// Form structure type.
        /// Inline-level Structure Element: Denotes a widget annotation representing 
        /// an interactive form field.
        /// </summary>
        public const string Form = "Form";

        /// <summary>
        /// Ruby structure type.
        /// Inline-level element: Denotes a “ruby” annotation: a mini-run of text
        /// that appears next to a base text and serves as an aid to pronunciation or as an annotation.
        /// </summary>
        public const string Ruby = "Ruby";

        /// <summary>
        /// Ruby BaseText structure type.
        /// A portion of text to which ruby text (type RT) is applied as an aid to pronunciation or as an annotation.
        /// </summary>
        public const string RubyBaseText = "RB";

        /// <summary>
        /// Ruby AnnotationText structure type.
        /// The ruby text applied to a base text (type RB) as an aid to pronunciation or as an annotation.
        /// </summary>
        public const string RubyAnnotationText = "RT";

        /// <summary>
        /// Ruby Punctuation structure type.
        /// Punctuation surrounding ruby text (RT), typically the parentheses that are often used to surround ruby text in line. 
        /// Only one RP element should appear before and after the RT.
        /// </summary>
        public const string RubyPunctuation = "RP";

        /// <summary>
        /// Warichu structure type.
        /// Inline-level Structure Element: Represents a "warichu" annotation, which places two lines of smaller-than-normal glyphs along side a base text glyph 
        /// string to serve as an annotation. 
        /// </summary>
        public const string Warichu = "Warichu";

        /// <summary>
        /// Warichu text structure type.
        /// A group of glyphs forming one line of warichu (smaller-than-normal) text.
        /// </summary>
        public const string WarichuText = "WT";

        /// <summary>
        /// Warichu punctuation structure type.
        /// Punctuation surrounding warichu (smaller-than-normal) text (WT), typically the parentheses 
        /// </summary>
        public const string WarichuPunctuation = "WP";

        #endregion

        #region Grouping Structure Elements

        /// <summary>
        /// List structure type. :Grouping 
        /// Structure Element : A list labeled with consecutive words or numbers. 
        /// Structure types that are nested to any depth within a list element are restricted at the top level 
        /// to those of ListItem.
        /// </summary>
        public const string List = "L";

        /// <summary>
        /// List item structure type.
        /// Grouping Structure Element: An individual member of a list.
        /// </summary>
        public const string ListItem = "LI";

        /// <summary>
        /// List item body structure type.
        /// Grouping Structure Element: The descriptive content of a list item.
        /// </summary>
        public const string ListItemBody = "LBody";
        #endregion

        #region Table Structure Elements

        /// <summary>
        /// Table structure type.
        /// Table Structure Element: A two-dimensional layout of rectangular data cells, possibly 
        /// having a complex substructure. The children of the Table element may be of type TBody, 
        /// THead, TFoot, TR, TH, TR.
        /// </summary>
        public const string Table = "Table";

        /// <summary>
        /// Table row Structure type.
        /// Table Structure Element: A row element of type TR that encloses table header and data cells elements.
        /// </summary>
        public const string TableRow = "TR";

        /// <summary>
        /// Table header cell Structure type.
        /// Table Structure Element: A table cell type that encloses table header data of type TH that 
        /// applies to the row or column in which it is contained.
        /// </summary>
        public const string TableHeaderCell = "TH";

        /// <summary>
        /// Table data cell Structure type.
        /// Table Structure Element: A table cell type whose content is part of the table’s data and 
        /// is not a header.
        /// </summary>
        public const string TableDataCell = "TD";

        /// <summary>
        /// Table header Structure type.
        /// Unlimited complexity table Structure Element: A grouping element that can be used 
        /// to group together any rows that are part of the table header. 
        /// The THead element shall be an immediate child of the Table element whose header it represents.
        /// </summary>
        public const string TableHeader = "THead";

        /// <summary>
        /// Table body Structure type.
        /// Unlimited complexity table Structure Element: A grouping element that can be used 
        /// to group together any rows that are not part of the 
        /// table header or the table footer. The TBody element shall be an immediate child of the Table element whose 
        /// body it represents.
        /// </summary>
        public const string TableBody = "TBody";

        /// <summary>
        /// Table footer Structure type.
        /// Unlimited complexity table Structure Element: A grouping element that can be used 
        /// to group together any rows that are part of the table footer. 
        /// The TFooter element shall be an immediate child of the Table element whose footer it represents.
        /// </summary>
        public const string TableFooter = "TFoot";

        #endregion

        #region Illustration Structure Elements

        /// <summary>
        /// Caption structure type.
        /// Illustration-like Element Structure Element: A line or brief paragraph of descriptive text explaining some aspect of the content 
        /// it accompanies.
        /// </summary>
        public const string Caption = "Caption";

        /// <summary>
        /// Figure Structure type.
        /// Illustration-like Element Structure Element: An item of graphical content whose primary meaning is conveyed graphically.
        /// </summary>
        public const string Figure = "Figure";

        /// <summary>
        /// Formula structure type.
        /// It denotes text that represents a mathematical equation.
        /// </summary>
        public const string Formula = "Formula";
        #endregion

        #region Artifact Structure Elements

        /// <summary>
        /// Artifact structure type.
        /// Artifact: An artifact (one that is not part of the logical structure of a content stream). 
        /// </summary>
        public const string Artifact = "Artifact";

        #endregion

        #endregion
    }
}
