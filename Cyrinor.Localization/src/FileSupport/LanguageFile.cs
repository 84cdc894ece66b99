/*
 * Converts a translation XML document to an object tree with XmlSerializer, and converts that tree
 * back to XML. Deserialize passes the bytes to DoDeserialize, which replaces each top-level
 * collection and each Items array left null by missing elements with an empty array. Deserialize
 * then calls Sort, which orders every form's items and the string items by name using
 * LocalizableObjectComparer. Serialize writes the same tree as indented UTF-8. In the helper
 * classes, forms and Strings hold named items, and each item holds one value per language.
 * DefinedLanguages lists the languages, and LanguageCodes maps application names to an integer per
 * language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Cyrinor.Localization.FileSupport
{
    /// <summary>
    /// XML root of the translation file; element order is fixed by the Order values, which both
    /// reading and writing follow.
    /// </summary>
    [Serializable()]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class LanguageFile
    {

        private LocalizationLanguages definedLanguages;

        private LocalizableObjects[] formField;

        private LocalizableObjects stringsField;

        private LocalizationCodes languageCodesField;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public LocalizationLanguages DefinedLanguages
        {
            get
            {
                return this.definedLanguages;
            }
            set
            {
                this.definedLanguages = value;
            }
        }

        /// <summary>
        /// XmlElement on an array writes each Form as a direct child of the root, with no wrapper
        /// element. A file with no Form elements leaves this null until DoDeserialize replaces it.
        /// </summary>
        [XmlElement("Form", Form = XmlSchemaForm.Unqualified, Order = 1)]
        public LocalizableObjects[] Forms
        {
            get
            {
                return this.formField;
            }
            set
            {
                this.formField = value;
            }
        }

        /// <summary>
        /// Strings is a single element with the same shape as a Form. DoDeserialize guarantees that
        /// it and its Items exist, and Sort orders its items.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public LocalizableObjects Strings
        {
            get
            {
                return this.stringsField;
            }
            set
            {
                this.stringsField = value;
            }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 3)]
        public LocalizationCodes LanguageCodes
        {
            get
            {
                return this.languageCodesField;
            }
            set
            {
                this.languageCodesField = value;
            }
        }

        #region Static methods (create from XML to object structure)

       /// <summary>
       /// Fills every collection the XML left out with an empty array, so callers can loop over
       /// them without checking for null.
       /// </summary>
       private static LanguageFile DoDeserialize(byte[] xml)
        {
            // Serialize builds a serializer for the same type, so reading and writing follow the
            // same element mapping and Order values.
            XmlSerializer ser = new XmlSerializer(typeof(LanguageFile));
            using (MemoryStream ms = new MemoryStream(xml))
            {
                XmlReaderSettings readerSetting = new XmlReaderSettings();
                // No schema or DTD validation is done, so the serializer's mapping is the only
                // structural check, and elements it does not know are skipped.
                readerSetting.ValidationType = ValidationType.None;
                // No limit - really
                readerSetting.MaxCharactersInDocument = 0;

                XmlReader r = XmlReader.Create(ms, readerSetting);

                // Malformed XML, or a value that does not convert (for example a Code text that is
                // not an int), makes this throw InvalidOperationException wrapping the cause.
                LanguageFile lang_file = (LanguageFile)ser.Deserialize(r);

                // Empty node(s) gets NULL values - do proper checking
                if (lang_file.DefinedLanguages == null)
                {
                    lang_file.DefinedLanguages = new LocalizationLanguages();
                    lang_file.DefinedLanguages.Items = new LocalizationLanguageObject[0];
                }
                else
                {
                    // Covers a DefinedLanguages element that is present but has no Item children.
                    if (lang_file.DefinedLanguages.Items == null)
                    {
                        lang_file.DefinedLanguages.Items = new LocalizationLanguageObject[0];
                    }
                }

                if (lang_file.Forms == null)
                {
                    lang_file.Forms = new LocalizableObjects[0];
                }

                // Forms is non-null by this point. For example, <Form Name="x"/> comes in with
                // Items null and leaves with a zero-length array. Only Items arrays are defaulted:
                // an Item with no Value children keeps LocalizedValues null, and an Application
                // with no Code children keeps Code null.
                foreach (LocalizableObjects form in lang_file.Forms)
                {
                    if (form.Items == null)
                    {
                        form.Items = new LocalizableObjectsItem[0];
                    }
                }

                // Same defaulting as DefinedLanguages: both a missing element and an element with
                // no children end as an empty Items array.
                if (lang_file.Strings == null)
                {
                    lang_file.Strings = new LocalizableObjects();
                    lang_file.Strings.Items = new LocalizableObjectsItem[0];
                }
                else
                {
                    if (lang_file.Strings.Items == null)
                    {
                        lang_file.Strings.Items = new LocalizableObjectsItem[0];
                    }
                }

                // A missing LanguageCodes element gives an empty Application array, so a loop over
                // codes runs zero times.
                if (lang_file.LanguageCodes == null)
                {
                    lang_file.LanguageCodes = new LocalizationCodes();
                    lang_file.LanguageCodes.Application = new LocalizationCodesApplication[0];
                }
                else
                {
                    if (lang_file.LanguageCodes.Application == null)
                    {
                        lang_file.LanguageCodes.Application = new LocalizationCodesApplication[0];
                    }
                }

                return lang_file;
            }
        }

        /// <summary>
        /// The items are sorted after reading because LocalizeString relies on a binary search by
        /// Name.
        /// </summary>
        public static LanguageFile Deserialize(byte[] xml)
        {
            LanguageFile lf = DoDeserialize(xml);
            // Sort must run after DoDeserialize, because it loops over Forms and reads
            // Strings.Items, and both are null when the XML omits them.
            lf.Sort();
            return lf;
        }

        /// <summary>
        /// Each Form must have a non-null Items array, otherwise Array.Sort throws; DoDeserialize
        /// supplies empty defaults for the forms themselves.
        /// </summary>
        private void Sort()
        {
            foreach (LocalizableObjects lo in Forms)
            {
                // Array.Sort is not stable. Names that differ only in case, such as "OK" and "ok",
                // compare equal, so their relative order after sorting is not fixed.
                Array.Sort<LocalizableObjectsItem>(lo.Items, LocalizableObjectComparer.LOICompare);
            }
            Array.Sort<LocalizableObjectsItem>(Strings.Items, LocalizableObjectComparer.LOICompare);
        }

        #endregion

        #region Object serializer method


        /// <summary>
        /// Writes tab-indented UTF-8 XML; line breaks inside values are written as entities so that
        /// reading the file back keeps them exactly.
        /// </summary>
        public byte[] Serialize()
        {
            // Create an instance of the XmlSerializer specifying type.
            XmlSerializer ser = new XmlSerializer(typeof(LanguageFile));
            // 4096 is only the starting capacity; the stream grows as the serializer writes.
            using (MemoryStream ms = new MemoryStream(4096))
            {
                XmlWriterSettings writerSetting = new XmlWriterSettings();
                writerSetting.Indent = true;
                writerSetting.IndentChars = "\t";
                // Encoding.UTF8 has a byte-order mark preamble, so the returned bytes begin with
                // it, and the XML declaration names utf-8.
                writerSetting.Encoding = Encoding.UTF8;
                // Attributes stay on their element's line; only elements are placed on new,
                // tab-indented lines.
                writerSetting.NewLineOnAttributes = false;
                writerSetting.NewLineHandling = NewLineHandling.Entitize;

                // The writer is never closed or flushed before ToArray, so buffered output can be
                // missing from the result.
                XmlWriter w = XmlWriter.Create(ms, writerSetting);

                // No namespace set is passed, so the serializer adds its default xsi and xsd
                // namespace declarations to the root element.
                ser.Serialize(w, this);

                return ms.ToArray();
            }
        }

        #endregion

    }

    #region Helper classes


    /// <summary>
    /// Used both for each Form and for Strings. The Name attribute identifies a form and is null
    /// when the attribute is absent.
    /// </summary>
    [Serializable()]
    public class LocalizableObjects
    {

        private LocalizableObjectsItem[] itemField;

        private string nameField;

        /// <summary>
        /// Item elements are written directly inside the form. The order of this array after
        /// Deserialize is the sorted order, not the file order.
        /// </summary>
        [XmlElement("Item", Form = XmlSchemaForm.Unqualified, Order = 0)]
        public LocalizableObjectsItem[] Items
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }

        [XmlAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

    }

    /// <summary>
    /// A named entry holding one value per language. Name is the key that Sort orders by and that
    /// binary search compares.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class LocalizableObjectsItem
    {

        private LocalizableObjectsItemValue[] valueField;

        private string nameField;

        /// <summary>
        /// Grows the array by one on each call, so adding n values costs O(n^2); if
        /// LocalizedValues is null a new one-element array is created.
        /// </summary>
        public void Add(LocalizableObjectsItemValue item)
        {
            // Example: with two values present, Resize copies them into a new three-element array,
            // and the new value is stored at index 2. The field then points to the new array, so a
            // caller still holding the old LocalizedValues array does not see the addition.
            Array.Resize<LocalizableObjectsItemValue>(ref valueField, valueField == null ? 1 : valueField.Length + 1);
            valueField[valueField.Length - 1] = item;
        }

        [XmlElement("Value", Form = XmlSchemaForm.Unqualified, Order = 0)]
        public LocalizableObjectsItemValue[] LocalizedValues
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        [XmlAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
    }

    /// <summary>
    /// A single translation: the language is an attribute and the translated text is the element
    /// content.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class LocalizableObjectsItemValue
    {

        private string languageField;

        private string valueField;

        /// <summary>
        /// Defaults to true, so values read from XML without the attribute count as translated.
        /// </summary>
        private bool isTranslate = true;

        /// <summary>
        /// No default is declared to the serializer, so this attribute is written on every value.
        /// When read, it accepts xsd boolean text such as true, false, 1 or 0.
        /// </summary>
        [XmlAttribute()]
        public bool IsTranslate
        {
            get
            {
                return this.isTranslate;
            }
            set
            {
                this.isTranslate = value;
            }
        }

        [XmlAttribute()]
        public string Language
        {
            get
            {
                return this.languageField;
            }
            set
            {
                this.languageField = value;
            }
        }

        /// <summary>
        /// The text content of the element. For example, &lt;Value
        /// Language="en"&gt;Save&lt;/Value&gt; gives Language "en" and Value "Save".
        /// </summary>
        [XmlText()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    /// <summary>
    /// Container for the language list. After Deserialize its Items is never null, but it may be
    /// empty.
    /// </summary>
    [System.SerializableAttribute()]
    public class LocalizationLanguages
    {

        private LocalizationLanguageObject[] itemsField;

        [XmlElement("Item", Form = XmlSchemaForm.Unqualified, Order = 0)]
        public LocalizationLanguageObject[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class LocalizationLanguageObject
    {

        private string languageField;

        private string displayedField;

        private string nameField;

        /// <summary>
        /// Like IsTranslate, this starts as true, so only an explicit false in the XML turns a
        /// language off.
        /// </summary>
        private bool enabledField = true;

        [XmlAttribute()]
        public string Language
        {
            get
            {
                return this.languageField;
            }
            set
            {
                this.languageField = value;
            }
        }

        [XmlAttribute()]
        public string Displayed
        {
            get
            {
                return this.displayedField;
            }
            set
            {
                this.displayedField = value;
            }
        }

        [XmlAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [XmlAttribute()]
        public bool Enabled
        {
            get
            {
                return this.enabledField;
            }
            set
            {
                this.enabledField = value;
            }
        }
    }


    /// <summary>
    /// Container for per-application code tables. After Deserialize its Application array is never
    /// null.
    /// </summary>
    [System.SerializableAttribute()]
    public class LocalizationCodes
    {

        private LocalizationCodesApplication[] applicationField;

        [XmlElement("Application", Form = XmlSchemaForm.Unqualified, Order = 0)]
        public LocalizationCodesApplication[] Application
        {
            get
            {
                return this.applicationField;
            }
            set
            {
                this.applicationField = value;
            }
        }
    }

    /// <summary>
    /// Groups codes under an application Name. Code stays null when the element has no Code
    /// children.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class LocalizationCodesApplication
    {

        private LocalizationCodesApplicationCode[] codeField;

        private string nameField;

        [XmlElement("Code", Form = XmlSchemaForm.Unqualified, Order = 0)]
        public LocalizationCodesApplicationCode[] Code
        {
            get
            {
                return this.codeField;
            }
            set
            {
                this.codeField = value;
            }
        }

        [XmlAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class LocalizationCodesApplicationCode
    {

        private string languageField;

        /// <summary>
        /// Read from the element text as an int. It stays 0 only if the text parses to 0.
        /// </summary>
        private int valueField;

        [XmlAttribute()]
        public string Language
        {
            get
            {
                return this.languageField;
            }
            set
            {
                this.languageField = value;
            }
        }

        /// <summary>
        /// The XML text must parse as an int, or deserialization fails.
        /// </summary>
        [XmlText()]
        public int Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    /// <summary>
    /// Compares names by invariant culture ignoring case; sorting and binary search must use this
    /// same ordering to agree.
    /// </summary>
    public struct LocalizableObjectComparer : IComparer<LocalizableObjectsItem>
    {
        /// <summary>
        /// String.Compare orders null before any name and treats two nulls as equal. "Cancel" and
        /// "cancel" return 0, so sorting and searching treat them as the same key.
        /// </summary>
        public static int LOICompare(LocalizableObjectsItem x,LocalizableObjectsItem y)
        {
            return String.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Lets the struct be passed where an IComparer is required, for example to
        /// Array.BinarySearch. It gives exactly the ordering that Sort uses through the static
        /// method.
        /// </summary>
        public int Compare(LocalizableObjectsItem x, LocalizableObjectsItem y)
        {
            return LOICompare(x, y);
        }
    }


    #endregion

}
