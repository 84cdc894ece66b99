/*
 * Parses an FDF file into a flat list of form fields. FdfReader.Read builds a document parser over
 * the stream, rebuilds its cross-reference data from the current position, and loads and resolves
 * all objects. It then reads the /Fields array of the catalog's /FDF dictionary. ReadFields walks
 * that tree recursively, joining ancestor /T names with dots and turning each leaf into an
 * FdfField with its value or values and six flag entries. The stream is disposed after parsing
 * only when a non-empty file name was given, so a caller passing just a stream keeps ownership of
 * it.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
namespace Mivoza.Pdf.NetStandard
{
    internal class FdfField
    {
        #region Fields

        private string name;

        /// <summary>
        /// Value and Values are exclusive after ReadFields: an array /V fills Values and leaves
        /// Value null, and anything else fills Value and leaves Values null.
        /// </summary>
        private string value;

        private string[] values;

        private PdfCosArray cosArray;

        /// <summary>
        /// Int64.MaxValue is the default for all six flag fields and for every flag key ReadFields
        /// finds missing, so that value means the entry was absent rather than a set of flags.
        /// </summary>
        private long fieldFlags = 0x7FFFFFFFFFFFFFFF;

        private long setFieldFlags = 0x7FFFFFFFFFFFFFFF;

        private long clearFieldFlags = 0x7FFFFFFFFFFFFFFF;

        private long flags = 0x7FFFFFFFFFFFFFFF;

        private long setFlags = 0x7FFFFFFFFFFFFFFF;

        private long clearFlags = 0x7FFFFFFFFFFFFFFF;

        #endregion

        #region Constructors

        internal FdfField()
        {
        }

        #endregion

        #region Properties

        internal string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        internal string Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }

        internal string[] Values
        {
            get
            {
                return values;
            }
            set
            {
                values = value;
            }
        }

        internal long FieldFlags
        {
            get
            {
                return fieldFlags;
            }
            set
            {
                fieldFlags = value;
            }
        }

        internal long SetFieldFlags
        {
            get
            {
                return setFieldFlags;
            }
            set
            {
                setFieldFlags = value;
            }
        }

        internal long ClearFieldFlags
        {
            get
            {
                return clearFieldFlags;
            }
            set
            {
                clearFieldFlags = value;
            }
        }

        internal long Flags
        {
            get
            {
                return flags;
            }
            set
            {
                flags = value;
            }
        }

        internal long SetFlags
        {
            get
            {
                return setFlags;
            }
            set
            {
                setFlags = value;
            }
        }

        internal long ClearFlags
        {
            get
            {
                return clearFlags;
            }
            set
            {
                clearFlags = value;
            }
        }

        internal PdfCosArray CosArray
        {
            get
            {
                return cosArray;
            }
            set
            {
                cosArray = value;
            }
        }

        #endregion
    }
    internal class FdfFieldCollection : System.Collections.Generic.List<FdfField>
    {
        #region Construtors

        internal FdfFieldCollection()
        {
        }

        #endregion
    }
    /// <summary>
    /// Open and Read construct the reader and parse before returning it; the constructor alone
    /// leaves Fields empty and FileSpec null.
    /// </summary>
    internal class FdfReader
    {
        private string fileName;
        private FdfFieldCollection fields;
        private string fileSpec;
        protected FdfReader()
        {
            fileName = "";

            fields = new FdfFieldCollection();
        }

        internal string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        public FdfFieldCollection Fields
        {
            get
            {
                return fields;
            }
        }
        internal string FileSpec
        {
            get
            {
                return fileSpec;
            }
        }

        public static FdfReader Open(string fileName)
        {
            // The file is opened for reading with shared read access; because the file name is
            // non-empty, Parse disposes this stream after a successful parse.
            var fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);

            return Read(fileName, fileStream);
        }

        internal static FdfReader Read(System.IO.Stream stream)
        {
            return Read("", stream);
        }

        internal static FdfReader Read(string fileName, System.IO.Stream stream)
        {
            FdfReader parser = new FdfReader();

            parser.FileName = fileName;

            try
            {
                parser.Parse(stream);
            }
            finally
            {
                if (fileName != null)
                {
                    parser.Close();
                }
            }

            return parser;
        }

        internal void Close()
        {
        }

        private void Parse(System.IO.Stream stream)
        {
            long initialPosition = stream.Position;

            PdfDocumentParser pdfFileScanner = new PdfDocumentParser(stream);

            // Cross-reference data is rebuilt from the position the stream had on entry, not from
            // its start.
            pdfFileScanner.RecoverXref(initialPosition);

            pdfFileScanner.LoadAllObjects();

            pdfFileScanner.ResolveAllReferences();

            // These steps run in this order so the catalog is read after every object is loaded
            // and every reference resolved; the casts below expect direct dictionaries and arrays.
            pdfFileScanner.ReloadCatalog();

            PdfCosDictionary formDictionary = pdfFileScanner.Catalog[PdfNames.FDF] as PdfCosDictionary;

            if (formDictionary != null)
            {
                PdfCosArray fieldsArray = formDictionary[PdfNames.Fields] as PdfCosArray;

                if (fieldsArray != null)
                {
                    ReadFields(fieldsArray, "", fields);
                }
            }

            // FileSpec is null when there is no /FDF dictionary, and an empty string when that
            // dictionary has no /F entry.
            fileSpec = formDictionary != null ? formDictionary.GetString("/F", "") : null;

            // Only a named file is disposed here; Read(stream) passes an empty name and so leaves
            // the caller's stream open.
            if (this.fileName != "")
            {
                stream.Dispose();
            }
        }

        internal void ReadFields(PdfCosArray fieldsArray, string parentName, FdfFieldCollection fieldList)
        {
            for (int i = 0; i < fieldsArray.Length; i++)
            {
                PdfCosDictionary fieldDictionary = fieldsArray[i] as PdfCosDictionary;

                string name = fieldDictionary.GetString("/T", "");

                // Names are full paths: parent "a" and /T "b" give "a.b"; an empty parent name, as
                // at the top level or under a top-level node without /T, adds no prefix.
                if (parentName != "")
                {
                    name = parentName + "." + name;
                }

                //process kids of the field

                PdfCosArray fieldKids = fieldDictionary[PdfNames.Kids] as PdfCosArray;

                // A node with a non-empty /Kids array yields no entry of its own and only passes
                // its name down; an empty /Kids makes it a leaf.
                if (fieldKids != null && fieldKids.Length != 0)
                {
                    ReadFields(fieldKids, name, fieldList);
                }

                //process the field itself
                else
                {
                    FdfField desc = new FdfField();

                    desc.Name = name;

                    //get values array
                    PdfCosArray valuesArray = fieldDictionary[PdfNames.V] as PdfCosArray;

                    if (valuesArray != null)
                    {
                        desc.Values = new string[valuesArray.Length];

                        for (int j = 0; j < valuesArray.Length; j++)
                        {
                            // Each array element is stored as its ToString text.
                            desc.Values[j] = valuesArray[j].ToString();
                        }
                    }
                    //get single value
                    else
                    {
                        desc.Value = fieldDictionary.GetKeyValueAsString(PdfNames.V, "");
                    }

                    desc.FieldFlags = fieldDictionary.GetLong(PdfNames.Ff, Int64.MaxValue);

                    desc.SetFieldFlags = fieldDictionary.GetLong(PdfNames.SetFf, Int64.MaxValue);

                    desc.ClearFieldFlags = fieldDictionary.GetLong(PdfNames.ClrFf, Int64.MaxValue);

                    desc.Flags = fieldDictionary.GetLong(PdfNames.F, Int64.MaxValue);

                    desc.SetFlags = fieldDictionary.GetLong(PdfNames.SetF, Int64.MaxValue);

                    desc.ClearFlags = fieldDictionary.GetLong(PdfNames.ClrF, Int64.MaxValue);

                    // Leaves are appended depth-first, so the list follows the order of the
                    // /Fields and /Kids arrays.
                    fieldList.Add(desc);
                }
            }

        }

    }
}
