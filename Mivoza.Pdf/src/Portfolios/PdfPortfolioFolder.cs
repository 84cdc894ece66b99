/*
 * Wraps a portfolio folder dictionary, exposing its name, description, dates, thumbnail and
 * attributes as properties that read and write that dictionary directly. Each folder owns a
 * collection of child folders. The collection's constructor builds it from the dictionary's child
 * chain and sets each child's Parent as it adds it. The tree is numbered through id entries:
 * AssignIds hands out ids depth first, GetMaxId reports the largest id in a subtree, and
 * FindFolder looks a folder up by id, so it relies on ids having been assigned.
 */
using System;

using Mivoza.Pdf.Core.Cos;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioFolder
    {
        PdfCosDictionary cosDictionary;


        /// <summary>
        /// Set only through Parent, which also writes the parent's dictionary into this folder's
        /// dictionary.
        /// </summary>
        PdfPortfolioFolder parentFolder;

        PdfPortfolioFolderCollection subFolders;

        /// <summary>
        /// Create new portfolio folder.
        /// </summary>
        public PdfPortfolioFolder()
            : this(new PdfCosDictionaryContainer())
        {
            // Runs after the chained constructor has built the empty child collection, then marks
            // the dictionary as a folder and stamps both dates with the current time.
            cosDictionary[PdfNames.Type] = PdfNames.Folder;

            CreationDate = DateTime.Now;
            ModifyDate = DateTime.Now;

        }

        /// <summary>
        /// Create new portfolio folder.
        /// </summary>
        /// <param name="name">The name of the folder.</param>
        public PdfPortfolioFolder(string name)
            : this()
        {
            Name = name;
        }

        /// <summary>
        /// Create new portfolio folder.
        /// </summary>
        /// <param name="dictionary">Context object for the folder.</param>
        internal PdfPortfolioFolder(PdfCosDictionary dictionary)
        {
            // Must be assigned before the child collection is built, because that collection's
            // constructor reads this folder's dictionary to find the child chain.
            cosDictionary = dictionary;

            subFolders = new PdfPortfolioFolderCollection(this);
        }

        /// <summary>
        /// Gets or sets cos dictionary maintained by this folder.
        /// </summary>
        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return cosDictionary;
            }
            set
            {
                cosDictionary = value;
            }
        }

        /// <summary>
        /// Gets or sets folder id.
        /// </summary>
        internal int Id
        {
            get
            {
              // Returns -1 when the dictionary has no id entry, which GetMaxId treats as lower
              // than any assigned id.
              return cosDictionary.GetInt("/ID", -1);
            }
            set
            {
               cosDictionary[PdfNames.ID] = new PdfCosNumber(value);
            }
        }




        /// <summary>
        /// Gets or sets folder name.
        /// </summary>
        public string Name
        {
            get
            {
                return cosDictionary.GetString("/Name", "");

            }
            set
            {
                // Empty names are rejected as well, even though the getter returns an empty string
                // when the entry is missing.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Name");
                }


                cosDictionary[PdfNames.Name] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets folder description.
        /// </summary>
        public string Description
        {
            get
            {
              return cosDictionary.GetString("/Desc", "");
            }
            set
            {
                if (value != null)
                {
                 cosDictionary[PdfNames.Desc] = new PdfCosString(value);
                }
                else
                {
                 cosDictionary[PdfNames.Desc] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the creation date.
        /// </summary>
        public DateTime CreationDate
        {
            get
            {
                // Stays MinValue when the date entry is missing or holds an empty string, so
                // callers can tell an unset date apart.
                DateTime result = DateTime.MinValue;

              string dateText = cosDictionary.GetString("/CreationDate", "");
                if (dateText != "")
                {
                    result = PdfValueConverter.ParseDate(dateText);
                }

                return result;

            }
            set
            {

                // Stored as a PDF date string through the converter, so reading it back goes
                // through ParseDate.
                cosDictionary[PdfNames.CreationDate] = new PdfCosString(PdfValueConverter.FormatDate(value));

            }
        }

        /// <summary>
        /// Gets or sets the modification date.
        /// </summary>
        public DateTime ModifyDate
        {
            get
            {
                DateTime result = DateTime.MinValue;

                string dateText = cosDictionary.GetString("/ModDate", "");

                if (dateText != "")
                {
                    result = PdfValueConverter.ParseDate(dateText);
                }

                return result;

            }
            set
            {

                cosDictionary[PdfNames.ModDate] = new PdfCosString(PdfValueConverter.FormatDate(value));

            }
        }


        /// <summary>
        /// Gets or sets the parent folder.
        /// </summary>
        public PdfPortfolioFolder Parent
        {
            get
            {
                return parentFolder;
            }
            internal set
            {
                // Skips the dictionary write when the same parent is assigned again.
                if (value != parentFolder)
                {
                    parentFolder = value;

                    if (parentFolder != null)
                    {
                        // Stores the parent's dictionary itself, so the written file links each
                        // child back to its parent.
                        cosDictionary[PdfNames.Parent] = parentFolder.CosDictionary;
                    }
                    else
                    {
                        cosDictionary[PdfNames.Parent] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the collection of child folders.
        /// </summary>
        public PdfPortfolioFolderCollection Folders
        {
            get
            {
                return subFolders;
            }
        }

        PdfPortfolioItemAttributes attributes;

        /// <summary>
        /// Gets or sets the portfolio folder attributes.
        /// </summary>
        public PdfPortfolioItemAttributes PortfolioAttributes
        {
            get
            {
                return attributes;
            }
            set
            {
                // Only rewrites the attribute entry when a different attributes object is
                // assigned.
                if (attributes != value)
                {
                    attributes = value;

                    if (attributes != null)
                    {
                        cosDictionary[PdfNames.CI] = attributes.CosDictionary;
                    }
                    else
                    {

                        cosDictionary[PdfNames.CI] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the thumbnail.
        /// </summary>
        public PdfImage Thumbnail
        {
            get
            {
                return thumbnail;
            }

            set
            {
                if (thumbnail != value)
                {
                    thumbnail = value;

                    if (thumbnail != null)
                    {

                        // Stores the image's stream under the thumbnail entry, while the image
                        // object itself is kept in the field for the getter.
                        cosDictionary[PdfNames.Thumb] = thumbnail.ImageStream;
                    }
                    else
                    {

                        cosDictionary[PdfNames.Thumb] = null;
                    }
                }
            }
        }
        PdfImage thumbnail;


        /// <summary>
        /// Returns the largest id in this subtree, or -1 when no folder in it has an id. For a root
        /// with id 0 and children with ids 1 and 3, the result is 3.
        /// </summary>
        internal int GetMaxId()
        {
            int index = -1;

            if (index < Id)
            {
                index = Id;
            }

            for (int i = 0; i < subFolders.Count; i++)
            {
                int childIndex = subFolders[i].GetMaxId();
                if (index < childIndex)
                {
                    index = childIndex;
                }
            }

            return index;

        }

        /// <summary>
        /// Numbers the subtree depth first in pre-order, starting at nextId and leaving nextId one
        /// past the last id used. Starting at 0 for a root with children A (which has child C) and
        /// B gives root 0, A 1, C 2 and B 3, and nextId ends at 4.
        /// </summary>
        internal void AssignIds(ref int nextId)
        {
            Id = nextId;
            nextId++;

            for (int i = 0; i < subFolders.Count; i++)
            {
                subFolders[i].AssignIds(ref nextId);
            }
        }

        /// <summary>
        /// Searches the subtree depth first and returns the first folder whose id matches, or null.
        /// Folders without an id report -1, so a search for -1 can match one of them.
        /// </summary>
        internal PdfPortfolioFolder FindFolder(int id)
        {
            PdfPortfolioFolder getFolder = null;

            if (Id == id)
            {
                getFolder = this;
            }
            else
            {
                for (int i = 0; i < subFolders.Count; i++)
                {
                    getFolder = subFolders[i].FindFolder(id);
                    if (getFolder != null)
                    {
                        break;
                    }
                }
            }

            return getFolder;

        }

    }
}
