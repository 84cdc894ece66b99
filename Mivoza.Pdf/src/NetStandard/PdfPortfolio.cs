/*
 * Keeps a collection dictionary in step with typed wrappers for its Sort, Schema and Folders
 * entries. The first constructor builds a new dictionary with Type Collection and an empty root
 * folder. The second wraps an existing dictionary and turns its sub-dictionaries into wrapper
 * objects. Afterwards, each wrapper setter writes the wrapper's own CosDictionary into the
 * matching entry, so edits made through a wrapper reach the collection dictionary directly.
 * ViewMode is not cached and goes to the dictionary on every access.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

using Mivoza.Pdf.Portfolios;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Wraps the collection dictionary, which holds the view mode, sort, schema and root folder.
    /// </summary>
    class PdfPortfolio
    {
        /// <summary>
        /// The single dictionary that every property reads and writes; CosDictionary exposes it
        /// unchanged.
        /// </summary>
        PdfCosDictionary collectionDictionary;

        internal PdfPortfolio()
        {
            collectionDictionary = new PdfCosDictionary();

            collectionDictionary[PdfNames.Type] = PdfNames.Collection;

            // Assigned through the setter so that the new folder's dictionary is stored under
            // Folders.
            RootFolder = new PdfPortfolioFolder();
        }
        internal PdfPortfolio(PdfCosDictionary dictionary)
        {
            collectionDictionary = dictionary;
            // A missing entry, or one of another type, leaves the matching field null.
            PdfCosDictionary sortDictionary = dictionary[PdfNames.Sort] as PdfCosDictionary;
            if (sortDictionary != null)
            {
                // Fields are assigned directly here so that entries already present in the
                // dictionary are not written back.
                sortInformation = new PdfPortfolioSortInformation(sortDictionary);
            }

            PdfCosDictionary schemaDictionary = dictionary[PdfNames.Schema] as PdfCosDictionary;
            if (schemaDictionary != null)
            {
                attributeDefinitions = new PdfPortfolioAttributeDefinitions(schemaDictionary);
            }

            PdfCosDictionary folderDictionary = dictionary[PdfNames.Folders] as PdfCosDictionary;
            if (folderDictionary != null)
            {
                rootFolder = new PdfPortfolioFolder(folderDictionary);
            }
            else
            {
                // A dictionary with no Folders entry gets a new root folder, and the setter writes
                // it into the dictionary.
                RootFolder = new PdfPortfolioFolder();
            }
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return collectionDictionary;
            }
        }

        /// <summary>
        /// The View string is read on every call, so a View entry changed directly in the
        /// dictionary is seen at once.
        /// </summary>
        internal PdfPortfolioDisplayMode ViewMode
        {
            get
            {
                PdfPortfolioDisplayMode result = PdfPortfolioDisplayMode.Details;

                // A missing or unknown View value falls back to Details.
                switch (collectionDictionary.GetString("/View", "/D"))
                {
                    case "/D":
                        result = PdfPortfolioDisplayMode.Details;
                        break;
                    case "/T":
                        result = PdfPortfolioDisplayMode.Tile;
                        break;
                    case "/H":
                        result = PdfPortfolioDisplayMode.Hidden;
                        break;

                }

                return result;
            }
            set
            {
                // Stores the first letter of the enum name, so Details, Tile and Hidden become /D,
                // /T and /H, which the getter maps back.
                string name = "/" + value.ToString().Substring(0, 1);
                collectionDictionary[PdfNames.View] = PdfNames.GetMatchingName(name);
            }
        }


        /// <summary>
        /// Kept only in this object; no setter writes it into the collection dictionary.
        /// </summary>
        PdfPortfolioItem portfolioItem;

        internal PdfPortfolioItem PortfolioItem
        {
            get
            {
                return portfolioItem;
            }
            set
            {
                portfolioItem = value;
            }
        }


        PdfPortfolioSortInformation sortInformation;

        internal PdfPortfolioSortInformation SortInformation
        {
            get
            {
                return sortInformation;
            }
            set
            {
                // Setting the same object again is skipped; null removes the Sort entry.
                if (sortInformation != value)
                {
                    sortInformation = value;

                    if (sortInformation != null)
                    {
                        // The wrapper's dictionary itself is stored, so later changes made through
                        // the sort object show up in the collection without reassigning it.
                        collectionDictionary[PdfNames.Sort] = sortInformation.CosDictionary;
                    }
                    else
                    {
                        collectionDictionary[PdfNames.Sort] = null;
                    }
                }
            }
        }

        PdfPortfolioAttributeDefinitions attributeDefinitions;

        internal PdfPortfolioAttributeDefinitions AttributeDefinitions
        {
            get
            {
                return attributeDefinitions;
            }
            set
            {
                // Follows the same pattern as SortInformation: a different object replaces the
                // Schema entry, null writes null, and the same object does nothing.
                if (attributeDefinitions != value)
                {
                    attributeDefinitions = value;

                    if (attributeDefinitions != null)
                    {
                        collectionDictionary[PdfNames.Schema] = attributeDefinitions.CosDictionary;
                    }
                    else
                    {
                        collectionDictionary[PdfNames.Schema] = null;
                    }
                }
            }
        }




        PdfPortfolioFolder rootFolder;

        internal PdfPortfolioFolder RootFolder
        {
            get
            {
                return rootFolder;
            }
            set
            {
                // The comparison is by reference only, so assigning a new folder with the same
                // content still replaces the Folders entry.
                if (rootFolder != value)
                {
                    rootFolder = value;
                    if (rootFolder != null)
                    {
                        collectionDictionary[PdfNames.Folders] = rootFolder.CosDictionary;
                    }
                    else
                    {
                        collectionDictionary[PdfNames.Folders] = null;
                    }
                }
            }
        }



    }
}
