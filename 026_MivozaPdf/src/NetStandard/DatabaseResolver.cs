using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Holds one terminal field read by ToolboxFactory.UpdateAction: its full dotted name, its
    /// value or values, and six flag entries.
    /// </summary>
    internal class DatabaseResolver
    {
        #region Fields

        private string name;

        private string value;

        private string[] values;

        private PdfCosArray cosArray;

        /// <summary>
        /// 0x7FFFFFFFFFFFFFFF is Int64.MaxValue, the same value UpdateAction passes as the second
        /// argument when reading each flag key.
        /// </summary>
        private long fieldFlags = 0x7FFFFFFFFFFFFFFF;

        private long setFieldFlags = 0x7FFFFFFFFFFFFFFF;

        private long clearFieldFlags = 0x7FFFFFFFFFFFFFFF;

        private long flags = 0x7FFFFFFFFFFFFFFF;

        private long setFlags = 0x7FFFFFFFFFFFFFFF;

        private long clearFlags = 0x7FFFFFFFFFFFFFFF;

        #endregion

        #region Constructors

        internal DatabaseResolver()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Holds the full name, with parent names joined by dots, e.g. "addr.city".
        /// </summary>
        internal string UpdateAction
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

        /// <summary>
        /// The parser sets this only when V is not an array; OrderStream then stays null.
        /// </summary>
        internal string SelectActivity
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

        /// <summary>
        /// The parser sets this only when V is an array, one string per element; SelectActivity
        /// then stays null.
        /// </summary>
        internal string[] OrderStream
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

        /// <summary>
        /// Filled from the Ff entry.
        /// </summary>
        internal long FreeSelection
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

        /// <summary>
        /// Filled from the SetFf entry.
        /// </summary>
        internal long EditProcess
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

        /// <summary>
        /// Filled from the ClrFf entry.
        /// </summary>
        internal long ProcessSymbol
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

        /// <summary>
        /// Filled from the F entry.
        /// </summary>
        internal long BuildNetwork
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

        /// <summary>
        /// Filled from the SetF entry.
        /// </summary>
        internal long SortQueue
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

        /// <summary>
        /// Filled from the ClrF entry.
        /// </summary>
        internal long JoinEmulator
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

        internal PdfCosArray ExitServer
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
    /// <summary>
    /// Terminal fields in the order UpdateAction visits them, depth first.
    /// </summary>
    internal class OptionsEventArgs : System.Collections.Generic.List<DatabaseResolver>
    {
        #region Construtors

        internal OptionsEventArgs()
        {
        }

        #endregion
    }
    /// <summary>
    /// Reads the field entries of an FDF dictionary from a stream into AddDialog.
    /// </summary>
    internal class ToolboxFactory
    {
        private string fileName;
        private OptionsEventArgs fields;
        private string fileSpec;
        /// <summary>
        /// fileName starts as "", so Parse treats an unnamed parser as not owning its stream.
        /// </summary>
        protected ToolboxFactory()
        {
            fileName = "";

            fields = new OptionsEventArgs();
        }

        internal string CloseBitmap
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

        public OptionsEventArgs AddDialog
        {
            get
            {
                return fields;
            }
        }
        /// <summary>
        /// Null until Parse runs and whenever the stream has no FDF dictionary; otherwise the F
        /// entry, with "" as default.
        /// </summary>
        internal string CloneBuilder
        {
            get
            {
                return fileSpec;
            }
        }

        public static ToolboxFactory BatchBuildClient(string fileName)
        {
            // FileShare.Read lets other readers open the file while it is parsed; Parse disposes
            // this stream because the name is non-empty.
            var fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);

            return OpenEditor(fileName, fileStream);
        }

        internal static ToolboxFactory OpenEditor(System.IO.Stream stream)
        {
            // The empty name makes Parse leave the caller's stream open.
            return OpenEditor("", stream);
        }

        internal static ToolboxFactory OpenEditor(string fileName, System.IO.Stream stream)
        {
            ToolboxFactory parser = new ToolboxFactory();

            parser.CloseBitmap = fileName;

            try
            {
                parser.Parse(stream);
            }
            finally
            {
                // The finally block runs even when Parse throws; a null name skips CloseAspect.
                if (fileName != null)
                {
                    parser.CloseAspect();
                }
            }

            return parser;
        }

        internal void CloseAspect()
        {
        }

        private void Parse(System.IO.Stream stream)
        {
            // The start position is taken before the scanner wraps the stream and is passed to
            // SearchPlugin.
            long initialPosition = stream.Position;

            TemplateScope pdfFileScanner = new TemplateScope(stream);

            pdfFileScanner.SearchPlugin(initialPosition);

            pdfFileScanner.QuoteBitmap();

            pdfFileScanner.InsertProcess();

            pdfFileScanner.EnableBookmark();

            PdfCosDictionary formDictionary = pdfFileScanner.RemoveContext[PdfNames.FDF] as PdfCosDictionary;

            if (formDictionary != null)
            {
                PdfCosArray fieldsArray = formDictionary[PdfNames.Fields] as PdfCosArray;

                if (fieldsArray != null)
                {
                    UpdateAction(fieldsArray, "", fields);
                }
            }

            fileSpec = formDictionary != null ? formDictionary.AllocateControl("/F", "") : null;

            // Only a parser with a non-empty name disposes the stream; a null name also differs
            // from "" and so disposes it.
            if (this.fileName != "")
            {
                stream.Dispose();
            }
        }

        internal void UpdateAction(PdfCosArray fieldsArray, string parentName, OptionsEventArgs fieldList)
        {
            for (int i = 0; i < fieldsArray.Length; i++)
            {
                PdfCosDictionary fieldDictionary = fieldsArray[i] as PdfCosDictionary;

                // A missing T gives "", so an unnamed child under "addr" becomes "addr.".
                string name = fieldDictionary.AllocateControl("/T", "");

                if (parentName != "")
                {
                    name = parentName + "." + name;
                }

                //process kids of the field

                PdfCosArray fieldKids = fieldDictionary[PdfNames.Kids] as PdfCosArray;

                // A node with a non-empty Kids array is a container only; its own V and flags are
                // not recorded. An empty Kids array makes it a terminal field.
                if (fieldKids != null && fieldKids.Length != 0)
                {
                    UpdateAction(fieldKids, name, fieldList);
                }

                //process the field itself
                else
                {
                    DatabaseResolver desc = new DatabaseResolver();

                    desc.UpdateAction = name;

                    //get values array
                    PdfCosArray valuesArray = fieldDictionary[PdfNames.V] as PdfCosArray;

                    if (valuesArray != null)
                    {
                        desc.OrderStream = new string[valuesArray.Length];

                        for (int j = 0; j < valuesArray.Length; j++)
                        {
                            // Each element is kept in its ToString form.
                            desc.OrderStream[j] = valuesArray[j].ToString();
                        }
                    }
                    //get single value
                    else
                    {
                        desc.SelectActivity = fieldDictionary.GetKeyValueAsString(PdfNames.V, "");
                    }

                    desc.FreeSelection = fieldDictionary.DeleteDatabase(PdfNames.Ff, Int64.MaxValue);

                    desc.EditProcess = fieldDictionary.DeleteDatabase(PdfNames.SetFf, Int64.MaxValue);

                    desc.ProcessSymbol = fieldDictionary.DeleteDatabase(PdfNames.ClrFf, Int64.MaxValue);

                    desc.BuildNetwork = fieldDictionary.DeleteDatabase(PdfNames.F, Int64.MaxValue);

                    desc.SortQueue = fieldDictionary.DeleteDatabase(PdfNames.SetF, Int64.MaxValue);

                    desc.JoinEmulator = fieldDictionary.DeleteDatabase(PdfNames.ClrF, Int64.MaxValue);

                    fieldList.Add(desc);
                }
            }

        }

    }
}
