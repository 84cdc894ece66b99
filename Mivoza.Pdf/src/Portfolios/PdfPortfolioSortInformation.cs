/*
 * Reads and writes the entries of a collection sort dictionary: A holds ascending flags and S
 * holds the names of the fields to sort by. Either entry may be stored as a single value or as an
 * array; the getters turn both forms into arrays, and the setters always write an array.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// Represents the collection sort dictionary used to specify the initial sort of child collections.
    /// </summary>
    public class PdfPortfolioSortInformation
    {
        #region Fields

        private PdfCosDictionary cosDictionary;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfPortfolioSortInformation class.
        /// </summary>
        public PdfPortfolioSortInformation()
        {
            cosDictionary = new PdfCosDictionary();
            cosDictionary[PdfNames.Type] = PdfNames.CollectionSort;
        }

        #endregion Constructors

        #region Internal constructors

        internal PdfPortfolioSortInformation(PdfCosDictionary dictionary)
        {
            this.cosDictionary = dictionary;
        }

        #endregion Internal constructors

        #region Internal properties

        internal PdfCosDictionary CosDictionary => cosDictionary;

        #endregion Internal properties

        #region Public properties

        /// <summary>
        /// Gets or sets ascending property.
        /// </summary>
        public bool[] Ascending
        {
            get
            {
                bool[] ascending = null;
                // A may be an array or a lone boolean; a lone boolean is wrapped in a temporary
                // array so both forms go through the same loop.
                var asc = cosDictionary[PdfNames.A] as PdfCosArray;
                if (asc == null)
                {
                    var boolean = cosDictionary[PdfNames.A] as PdfCosBoolean;
                    if (boolean != null)
                    {
                        asc = new PdfCosArray();
                        asc.Add(boolean);
                    }
                }

                // When A is missing or is neither form, the getter returns null rather than an
                // empty array.
                if (asc != null)
                {
                    ascending = new bool[asc.Length];
                    for (var i = 0; i < ascending.Length; i++)
                    {
                        var boolean = asc[i] as PdfCosBoolean;
                        if (boolean != null)
                        {
                            ascending[i] = boolean.Value;
                        }
                        else
                        {
                            // Elements that are not booleans read as true; e.g. [false 5] gives
                            // {false, true}.
                            ascending[i] = true;
                        }
                    }
                }

                return ascending;
            }

            set
            {
                // A null or empty value sets A to null instead of writing an empty array.
                if (value == null || value.Length == 0)
                {
                    cosDictionary[PdfNames.A] = null;
                    return;
                }

                // Even one flag is written as a one-element array, not as a lone boolean.
                var asc = new PdfCosArray();
                for (var i = 0; i < value.Length; i++)
                {
                    asc.Add(new PdfCosBoolean(value[i]));
                }

                cosDictionary[PdfNames.A] = asc;
            }
        }

        /// <summary>
        /// Gets or sets sort fileds property.
        /// </summary>
        public string[] SortFields
        {
            get
            {
                string[] sort = null;
                var sortFields = cosDictionary[PdfNames.S] as PdfCosArray;
                // S may be a lone name or an array; a lone name is wrapped so both forms go
                // through the same loop.
                if (sortFields == null)
                {
                    var sortField = cosDictionary[PdfNames.S] as PdfCosName;
                    if (sortField != null)
                    {
                        sortFields = new PdfCosArray();
                        sortFields.Add(sortField);
                    }
                }

                if (sortFields != null)
                {
                    sort = new string[sortFields.Length];
                    for (var i = 0; i < sort.Length; i++)
                    {
                        var str = sortFields.GetElementAsString(i);
                        // Stored names begin with a slash, which is removed before unescaping;
                        // e.g. a stored /Size gives Size.
                        if (str.StartsWith("/"))
                        {
                            str = str.Substring(1);
                        }
                        str = PdfSyntaxHelper.UnescapeName(str);
                        sort[i] = str;
                    }
                }

                return sort;
            }

            set
            {
                if (value == null || value.Length == 0)
                {
                    // Unlike Ascending, S cannot be cleared through this setter: a null or empty
                    // value throws.
                    throw new ArgumentNullException("SortFields", "SortFields property cannot be null or empty.");
                }

                var sortFields = new PdfCosArray();
                for (var i = 0; i < value.Length; i++)
                {
                    // Each field is escaped first and then prefixed with a slash, the reverse of
                    // the getter's order.
                    var name = '/' + PdfSyntaxHelper.EscapeName(value[i]);
                    sortFields.Add(new PdfCosName(name));
                }

                cosDictionary[PdfNames.S] = sortFields;
            }
        }

        #endregion Public properties
    }
}
