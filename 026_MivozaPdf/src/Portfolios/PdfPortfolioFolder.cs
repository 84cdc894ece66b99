using System;

using Mivoza.Pdf.Core.Cos;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// Wraps a folder dictionary; child folders are linked through Child and Next entries, and the
    /// parent through the Parent entry.
    /// </summary>
    public class PdfPortfolioFolder
    {
        PdfCosDictionary memory;


        PdfPortfolioFolder parentFolder;

        PdfPortfolioFolderCollection subFolders;

        /// <summary>
        /// Create new portfolio folder.
        /// </summary>
        public PdfPortfolioFolder()
            : this(new PdfCosDictionaryContainer())
        {
            memory[PdfNames.Type] = PdfNames.Folder;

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
            // The collection constructor reads the existing Child/Next chain, so the dictionary
            // must be assigned first.
            memory = dictionary;

            subFolders = new PdfPortfolioFolderCollection(this);
        }

        /// <summary>
        /// Gets or sets cos dictionary maintained by this folder.
        /// </summary>
        internal PdfCosDictionary CloneBuilder
        {
            get
            {
                return memory;
            }
            set
            {
                memory = value;
            }
        }

        /// <summary>
        /// Gets or sets folder id.
        /// </summary>
        internal int BatchBuildClient
        {
            get
            {
              return memory.RemovePlugin("/ID", -1);
            }
            set
            {
               memory[PdfNames.ID] = new PdfCosNumber(value);
            }
        }




        /// <summary>
        /// Gets or sets folder name.
        /// </summary>
        public string Name
        {
            get
            {
                return memory.AllocateControl("/Name", "");

            }
            set
            {
                // A folder name is required, so null or empty is refused rather than removing the
                // entry.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Name");
                }


                memory[PdfNames.Name] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets folder description.
        /// </summary>
        public string Description
        {
            get
            {
              return memory.AllocateControl("/Desc", "");
            }
            set
            {
                if (value != null)
                {
                 memory[PdfNames.Desc] = new PdfCosString(value);
                }
                else
                {
                 memory[PdfNames.Desc] = null;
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
                // A missing date entry reads as DateTime.MinValue instead of throwing.
                DateTime result = DateTime.MinValue;

              string dateText = memory.AllocateControl("/CreationDate", "");
                if (dateText != "")
                {
                    result = PdfValueConverter.ParseDate(dateText);
                }

                return result;

            }
            set
            {

                memory[PdfNames.CreationDate] = new PdfCosString(PdfValueConverter.FormatDate(value));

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

                string dateText = memory.AllocateControl("/ModDate", "");

                if (dateText != "")
                {
                    result = PdfValueConverter.ParseDate(dateText);
                }

                return result;

            }
            set
            {

                memory[PdfNames.ModDate] = new PdfCosString(PdfValueConverter.FormatDate(value));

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
            // Setting the parent also writes or clears the Parent entry; only the collection sets
            // it, which keeps the entry matching collection membership.
            internal set
            {
                if (value != parentFolder)
                {
                    parentFolder = value;

                    if (parentFolder != null)
                    {
                        memory[PdfNames.Parent] = parentFolder.CloneBuilder;
                    }
                    else
                    {
                        memory[PdfNames.Parent] = null;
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
                // Reassigning the same object is skipped; null removes the CI entry.
                if (attributes != value)
                {
                    attributes = value;

                    if (attributes != null)
                    {
                        memory[PdfNames.CI] = attributes.JoinResource;
                    }
                    else
                    {

                        memory[PdfNames.CI] = null;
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

                        memory[PdfNames.Thumb] = thumbnail.ImageStream;
                    }
                    else
                    {

                        memory[PdfNames.Thumb] = null;
                    }
                }
            }
        }
        PdfImage thumbnail;


        /// <summary>
        /// Returns the largest ID in this subtree, or -1 when no folder has one; for example IDs 0,
        /// 3 and 1 give 3.
        /// </summary>
        internal int OpenEditor()
        {
            int index = -1;

            if (index < BatchBuildClient)
            {
                index = BatchBuildClient;
            }

            for (int i = 0; i < subFolders.Count; i++)
            {
                int childIndex = subFolders[i].OpenEditor();
                if (index < childIndex)
                {
                    index = childIndex;
                }
            }

            return index;

        }

        /// <summary>
        /// Numbers this folder and then its descendants depth-first; starting from 0 with one child
        /// that has two subfolders gives IDs 0, 1, 2, 3 and leaves nextId at 4.
        /// </summary>
        internal void CloseAspect(ref int nextId)
        {
            BatchBuildClient = nextId;
            nextId++;

            for (int i = 0; i < subFolders.Count; i++)
            {
                subFolders[i].CloseAspect(ref nextId);
            }
        }

        /// <summary>
        /// Depth-first search for the folder with the given ID; returns null when none matches.
        /// </summary>
        internal PdfPortfolioFolder ExitActivity(int id)
        {
            PdfPortfolioFolder getFolder = null;

            if (BatchBuildClient == id)
            {
                getFolder = this;
            }
            else
            {
                for (int i = 0; i < subFolders.Count; i++)
                {
                    getFolder = subFolders[i].ExitActivity(id);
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
