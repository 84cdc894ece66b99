using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents a PDF document's logical structure element.
    /// </summary>
    public class PdfStructureElement : IPdfStructureElement, IPdfStructureElementContent
    {
        private PdfCosDictionary dictionary;
        private PdfStructureElement parent;
        private IPdfStructureElementContent children;
        private PdfPage page;
        private PdfStructureElementCollection references;
        private PdfStructureElementAttributeCollection attributes;
        private PdfAttributeClassCollection classNames;
        private bool generateMarkedContentSequence;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfStructureElement"/> class.
        /// </summary>
        public PdfStructureElement()
        {
            // A new element owns a fresh dictionary whose Type is StructElem. Marked content
            // generation is on by default.
            dictionary = new PdfCosDictionaryContainer();
            dictionary[PdfNames.Type] = PdfNames.StructElem;
            generateMarkedContentSequence = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfStructureElement"/> class.
        /// </summary>
        /// <param name="type">Element type.</param>
        public PdfStructureElement(string type)
            : this()
        {
            Type = type;
        }

        /// <summary>
        /// Wraps an existing element dictionary read from a document, and rebuilds the page,
        /// children, references, attributes and classes from its keys.
        /// </summary>
        internal PdfStructureElement(PdfCosDictionary elementDictionary, PdfFixedDocument document)
        {
            dictionary = elementDictionary;
            // The dictionary is registered with the document before the children are loaded, so
            // nested loading can map this dictionary to this element.
            document.StructureElements[elementDictionary] = this;

            PdfCosDictionary pageDictionary = elementDictionary[PdfNames.Pg] as PdfCosDictionary;
            // The page is resolved by looking up the Pg dictionary in the document's pages. If it
            // is not found (-1), Page stays null.
            int pageIndex = document.Pages.IndexOf(pageDictionary);
            if (pageIndex != -1)
            {
                page = document.Pages[pageIndex];
            }

            // Children are loaded here, but Parent is not set from P. CreateContent sets the parent
            // only for children that are structure elements.
            LoadChildren(elementDictionary, document);

            PdfCosArray referencesArray = elementDictionary[PdfNames.Ref] as PdfCosArray;

            if (referencesArray != null)
            {
                references = new PdfStructureElementCollection(referencesArray, document);
            }

            PdfCosArray attributesArray = elementDictionary[PdfNames.A] as PdfCosArray;
            if (attributesArray != null)
            {
                attributes = new PdfStructureElementAttributeCollection(attributesArray);
            }

            // The C entry may be either an array of class names or a single name, and both forms
            // are accepted. With any other value, ClassNames stays null.
            PdfCosArray classNamesArray = elementDictionary[PdfNames.C] as PdfCosArray;
            if (classNamesArray != null)
            {
                classNames = new PdfAttributeClassCollection(classNamesArray);
            }
            else
            {
                PdfCosName singleClassName = elementDictionary[PdfNames.C] as PdfCosName;
                if (singleClassName != null)
                {
                    classNames = new PdfAttributeClassCollection(singleClassName);
                }
            }
        }

        /// <summary>
        /// Gets the structure element's dictionary.
        /// </summary>
        /// <value>
        /// The structure element's dictionary.
        /// </value>
        public PdfCosDictionary CosDictionary
        {
            get { return dictionary; }
        }

        /// <summary>
        /// Gets or sets the structure element's parent.
        /// </summary>
        /// <value>
        /// The structure element's parent.
        /// </value>
        public PdfStructureElement Parent
        {
            get { return parent; }
            internal set
            {
                parent = value;
                // Writing P keeps the dictionary's parent link in step with the managed parent.
                // Null removes the key.
                dictionary[PdfNames.P] = parent == null ? null : parent.CosDictionary as PdfCosObject;
            }
        }

        /// <summary>
        /// Sets the raw P value directly and clears the managed parent, so Parent reads null even
        /// while P points to a parent dictionary.
        /// </summary>
        internal PdfCosObject RawParent
        {
            get { return dictionary[PdfNames.P]; }
            set
            {
                parent = null;
                dictionary[PdfNames.P] = value;
            }
        }

        /// <summary>
        /// Gets the structure element's content dictionary.
        /// </summary>
        /// <value>
        /// The structure element's dictionary.
        /// </value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfCosObject CosContent
        {
            get { return dictionary; }
        }

        /// <summary>
        /// Gets or sets the structure element's children.
        /// </summary>
        /// <value>
        /// The structure element's children.
        /// </value>
        public IPdfStructureElementContent Children
        {
            get { return children; }
            set
            {
                children = value;
                // K is updated before the parent links are set, and null removes the children
                // entirely.
                dictionary[PdfNames.K] = children == null ? null : children.CosContent;

                PdfStructureElement structureElementValue = (children as PdfStructureElement);
                if (structureElementValue != null)
                {
                    structureElementValue.Parent = this;
                }
                else
                {
                    PdfStructureElementContentCollection contentCollectionValue = value as PdfStructureElementContentCollection;
                    if (contentCollectionValue != null)
                    {
                        // A collection gets this element as its owner, and every structure element
                        // already in it is reparented to this element.
                        contentCollectionValue.Parent = this;

                        for (int index = 0; index < contentCollectionValue.Count; index++)
                        {
                            structureElementValue = (contentCollectionValue[index] as PdfStructureElement);
                            if (structureElementValue != null)
                            {
                                structureElementValue.Parent = this;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the structure element's page.
        /// </summary>
        /// <value>
        /// The structure element's page.
        /// </value>
        public PdfPage Page
        {
            get { return page; }
            set
            {
                page = value;
                dictionary[PdfNames.Pg] = page == null ? null : page.CosDictionary;
            }
        }

        /// <summary>
        /// Gets or sets the structure element's type.
        /// </summary>
        /// <value>
        /// The structure element's type.
        /// </value>
        /// <seealso cref="Mivoza.Pdf.LogicalStructure.PdfStandardStructureTypes">
        /// Mivoza.Pdf.LogicalStructure.PdfStandardStructureTypes</seealso>
        public string Type
        {
            get
            {
                // The type is stored as a name. An absent S reads as "/", which strips down to an
                // empty string.
                string typeValue = dictionary.GetKeyValueAsString(PdfNames.S, "/");

                if (typeValue.StartsWith("/"))
                {
                    typeValue = typeValue.Substring(1);
                }

                typeValue = PdfSyntaxHelper.UnescapeName(typeValue);

                return typeValue;
            }

            set
            {
                // Null or empty removes S instead of writing an empty name.
                if (string.IsNullOrEmpty(value))
                {
                    dictionary[PdfNames.S] = null;
                    return;
                }

                // The value is trimmed and given a leading slash, so "P" and " /P " both store the
                // name /P.
                value = value.Trim();

                if (!value.StartsWith("/"))
                {
                    value = "/" + value;
                }

                value = PdfSyntaxHelper.EscapeName(value, true);

                dictionary[PdfNames.S] = new PdfCosName(value);
            }
        }

        /// <summary>
        /// Gets or sets the structure element's ID.
        /// </summary>
        /// <value>
        /// The structure element's ID.
        /// </value>
        public string ID
        {
            get { return dictionary.GetKeyValueAsString(PdfNames.ID, null); }
            // Null or empty removes the key. The same rule applies to Title, Language,
            // AlternateDescription and ExpandedForm.
            set { dictionary[PdfNames.ID] = string.IsNullOrEmpty(value) ? null : new PdfCosString(value); }
        }

        /// <summary>
        /// Gets or sets the structure element's references.
        /// </summary>
        /// <value>
        /// The structure element's references.
        /// </value>
        public PdfStructureElementCollection References
        {
            get { return references; }
            set
            {
                references = value;
                dictionary[PdfNames.Ref] = references == null ? null : references.CosArray;
            }
        }

        /// <summary>
        /// Gets or sets the structure element's attributes.
        /// </summary>
        /// <value>
        /// The structure element's attributes.
        /// </value>
        public PdfStructureElementAttributeCollection Attributes
        {
            get { return attributes; }
            set
            {
                attributes = value;
                dictionary[PdfNames.A] = attributes == null ? null : attributes.CosArray;
            }
        }

        /// <summary>
        /// Gets or sets the structure element's class names.
        /// </summary>
        /// <value>
        /// The structure element's class names.
        /// </value>
        public PdfAttributeClassCollection ClassNames
        {
            get { return classNames; }
            set
            {
                classNames = value;
                dictionary[PdfNames.C] = classNames == null ? null : classNames.CosObject;
            }
        }

        /// <summary>
        /// Gets or sets the structure element's revision.
        /// </summary>
        /// <value>
        /// The structure element's revision.
        /// </value>
        public int Revision
        {
            get { return dictionary.GetInt(PdfNames.R, 0); }
            // Negative values remove R. Zero is written and also matches the default read back.
            set { dictionary[PdfNames.R] = value < 0 ? null : new PdfCosNumber(value); }
        }

        /// <summary>
        /// Gets or sets the structure element's title.
        /// </summary>
        /// <value>
        /// The structure element's title.
        /// </value>
        public string Title
        {
            get { return dictionary.GetKeyValueAsString(PdfNames.T, null); }
            set { dictionary[PdfNames.T] = string.IsNullOrEmpty(value) ? null : new PdfCosString(value); }
        }

        /// <summary>
        /// Gets or sets the structure element's language.
        /// </summary>
        /// <value>
        /// The structure element's language.
        /// </value>
        public string Language
        {
            get { return dictionary.GetKeyValueAsString(PdfNames.Lang, null); }
            set { dictionary[PdfNames.Lang] = string.IsNullOrEmpty(value) ? null : new PdfCosString(value); }
        }

        /// <summary>
        /// Gets or sets the structure element's alternate description.
        /// </summary>
        /// <value>
        /// The structure element's alternate description.
        /// </value>
        /// <remarks>
        /// An alternate description of the structure element and its children 
        /// in human-readable form, which is useful when extracting the document’s 
        /// contents in support of accessibility to users with disabilities 
        /// or for other purposes
        /// </remarks>
        public string AlternateDescription
        {
            get { return dictionary.GetKeyValueAsString(PdfNames.Alt, null); }
            set { dictionary[PdfNames.Alt] = string.IsNullOrEmpty(value) ? null : new PdfCosString(value); }
        }

        /// <summary>
        /// Gets or sets the structure element's expanded form.
        /// </summary>
        /// <value>
        /// The structure element's expanded form.
        /// </value>
        /// <remarks>
        /// An expanded form of the structure element and its children in a human-readable form, which is useful
        /// when extracting a document’s contents in support of accessibility.
        /// </remarks>
        public string ExpandedForm
        {
            get { return dictionary.GetKeyValueAsString(PdfNames.E, null); }
            set { dictionary[PdfNames.E] = string.IsNullOrEmpty(value) ? null : new PdfCosString(value); }
        }

        /// <summary>
        /// Gets or sets the structure element's actual text.
        /// </summary>
        /// <value>
        /// The structure element's actual text.
        /// </value>
        /// <remarks>
        /// A replacement text representation of this structure element contents, 
        /// preserving the exact characters that would be extracted from the 
        /// document as part of the semantic stream, which is more useful than the original 
        /// if that replacement contains useful visual formatting characters such as ligatures.
        /// </remarks>
        public string ActualText
        {
            get { return dictionary.GetKeyValueAsString(PdfNames.ActualText, null); }
            // Unlike Alt, an empty ActualText string is kept, and only null removes the key.
            set { dictionary[PdfNames.ActualText] = value == null ? null : new PdfCosString(value); }
        }

        /// <summary>
        /// Gets or sets the structure element's phonetic alphabet.
        /// </summary>
        /// <value>
        /// The structure element's phonetic alphabet.
        /// </value>
        /// <remarks>
        /// The two-letter representation of a phonetic alphabet which is used in the Phoneme key to record
        /// the pronunciation of text. If not set, PDF document language (‘en’ - English ) will be used.
        /// </remarks>
        public string PhoneticAlphabet
        {
            get { return dictionary.GetKeyValueAsString(PdfNames.PhoneticAlphabet, null); }
            set { dictionary[PdfNames.PhoneticAlphabet] = value != null ? new PdfCosString(value) : null; }
        }

        /// <summary>
        /// Gets or sets the structure element's phoneme.
        /// </summary>
        /// <value>
        /// The structure element's phoneme.
        /// </value>
        /// <remarks>
        /// A phonetic transcription indicating how to pronounce the content of this structure element
        /// contains an entire piece of text, not just a single sound. The transcription shall use 
        /// the two-letter symbols of the current phonetic alphabet, represented as a PDF text string.
        /// </remarks>
        public string Phoneme
        {
            get { return dictionary.GetKeyValueAsString(PdfNames.Phoneme, null); }
            set { dictionary[PdfNames.Phoneme] = value != null ? new PdfCosString(value) : null; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a marked content sequence is generated for this <see cref="PdfStructureElement"/>.
        /// </summary>
        /// <value>
        /// <c>true</c> if a marked content sequence is generated; otherwise, <c>false</c>.
        /// </value>
        public bool GenerateMarkedContentSequence
        {
            get { return generateMarkedContentSequence; }
            set { generateMarkedContentSequence = value; }
        }

        /// <summary>
        /// Appends the child.
        /// </summary>
        /// <param name="child">The child.</param>
        public void AppendChild(IPdfStructureElementContent child)
        {
            // One child is stored directly. A second child promotes the existing one into a
            // collection, so single-child and multi-child elements differ in form.
            if (Children == null)
            {
                Children = child;
            }
            else
            {
                PdfStructureElementContentCollection childrenCollection = children as PdfStructureElementContentCollection;
                if (childrenCollection == null)
                {
                    childrenCollection = new PdfStructureElementContentCollection();
                    childrenCollection.Add(Children);
                    // Assigning through the Children setter rewrites K and reparents both the
                    // existing and the new child.
                    Children = childrenCollection;
                }

                // A child added to an existing collection goes through the collection's Add, so
                // its parent is not set here.
                childrenCollection.Add(child);
            }
        }

        private void LoadChildren(PdfCosDictionary elementDictionary, PdfFixedDocument document)
        {
            // An array in K becomes a content collection. Any other value is decoded as a single
            // item.
            PdfCosArray childrenArray = elementDictionary[PdfNames.K] as PdfCosArray;
            if (childrenArray != null)
            {
                children = new PdfStructureElementContentCollection(this, childrenArray, document);
            }
            else
            {
                children = CreateContent(this, elementDictionary[PdfNames.K], document);
            }
        }

        /// <summary>
        /// Decodes one K entry. A number becomes a marked content identifier, an /MCR or /OBJR
        /// dictionary becomes a reference, and any other dictionary becomes a child element. Any
        /// other value returns null.
        /// </summary>
        internal static IPdfStructureElementContent CreateContent(PdfStructureElement parentElement, PdfCosObject content, PdfFixedDocument document)
        {
            IPdfStructureElementContent tagValue = null;

            PdfCosNumber markedContentSequenceIdentifierValue = content as PdfCosNumber;
            if (markedContentSequenceIdentifierValue != null)
            {
                tagValue = new PdfMarkedContentSequenceIdentifier(markedContentSequenceIdentifierValue);
            }
            else
            {
                PdfCosDictionary elemRefContent = content as PdfCosDictionary;
                if (elemRefContent != null)
                {
                    string elemType = elemRefContent.GetKeyValueAsString(PdfNames.Type, "");

                    switch (elemType)
                    {
                        case "/MCR": tagValue = new PdfMarkedContentReference(elemRefContent, document);
                            break;

                        case "/OBJR": tagValue = new PdfObjectReference(elemRefContent);
                            break;

                        // Unknown dictionary types, including ones with no Type, are treated as
                        // nested structure elements.
                        default: tagValue = new PdfStructureElement(elemRefContent, document);
                            (tagValue as PdfStructureElement).Parent = parentElement;
                            break;
                    }
                }
            }

            return tagValue;
        }
    }
}
