using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// One file entry; the data, MIME type and dates live in nested objects that the setters create
    /// on demand.
    /// </summary>
    public class PdfPortfolioItem
    {
        public PdfPortfolioItem() {
            BuilderLoader modified = new BuilderLoader();

            ActionEventArgs arguments = new ActionEventArgs();

            arguments.CloseBitmap = modified;

            DomainContext = new DomainList();
            DomainContext.CloneBuilder = arguments;

            Name = new PdfCosString();
            DateTime now = DateTime.Now;
            CreationDate = now;
            ModifyDate = now;
        }

        internal PdfPortfolioItem(PdfCosDictionary context)
        {

            // Name stays a separate string object that the FileName setter keeps equal to the file
            // name.
            Name = new PdfCosString();

            DomainContext = new DomainList(context);

            PdfCosDictionary attributeDictionary = context[PdfNames.CI] as PdfCosDictionary;
            if (attributeDictionary != null)
            {
                attributes = new PdfPortfolioItemAttributes(attributeDictionary);
            }

            // These setters overwrite any dates the loaded file already had with the current time.
            DateTime now = DateTime.Now;
            CreationDate = now;
            ModifyDate = now;

        }

        internal PdfPortfolioItem(byte[] data) : this()
        {
            Payload = data;
        }

        DomainList DomainContext;

        internal DomainList AddDialog
        {
            get
            {
                return DomainContext;
            }
            set
            {
                DomainContext = value;
            }
        }

        PdfCosString Name;

        internal PdfCosString CloneBuilder
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        /// <summary>
        /// Gets or sets the file's data.
        /// </summary>
        public byte[] Payload
        {
            get
            {
                byte[] data = null;
                if (DomainContext != null)
                {
                    if (DomainContext.CloneBuilder != null)
                    {
                        if (DomainContext.CloneBuilder.CloseBitmap != null)
                        {
                            data = DomainContext.CloneBuilder.CloseBitmap.ListMemory;
                        }
                    }
                }

                return data;

            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Data");
                }

                if (DomainContext == null)
                {
                    DomainContext = new DomainList();
                }

                if (DomainContext.CloneBuilder == null)
                {
                    DomainContext.CloneBuilder = new ActionEventArgs();
                }

                if (DomainContext.CloneBuilder.CloseBitmap == null)
                {
                    DomainContext.CloneBuilder.CloseBitmap = new BuilderLoader();
                }

                // Storing new data also sets both dates on the nested object to the current time.
                DomainContext.CloneBuilder.CloseBitmap.ListMemory = value;

                DomainContext.CloneBuilder.CloseBitmap.AddDialog = DateTime.Now;

                DomainContext.CloneBuilder.CloseBitmap.CloneBuilder = DateTime.Now;

            }
        }

        /// <summary>
        /// Gets or sets file display name in portfolio.
        /// </summary>
        public string FileName
        {
            get
            {
                return DomainContext.CloseBitmap;
            }
            set
            {
                // Skips the write when the name is unchanged, so the two stored names only change
                // together.
                if (value != FileName)
                {
                    DomainContext.CloseBitmap = value;
                    Name.Value = value;
                }
            }
        }


        /// <summary>
        /// Gets or sets the mime type of the file.
        /// </summary>
        public string MimeType
        {
            get
            {
                string mimeType = null;
                if (DomainContext != null)
                {
                    if (DomainContext.CloneBuilder != null)
                    {
                        if (DomainContext.CloneBuilder.CloseBitmap != null)
                        {
                            mimeType = DomainContext.CloneBuilder.CloseBitmap.CloseBitmap;
                        }
                    }
                }

                return mimeType;
            }
            set
            {

                if (DomainContext == null)
                {
                    DomainContext = new DomainList();
                }

                if (DomainContext.CloneBuilder == null)
                {
                    DomainContext.CloneBuilder = new ActionEventArgs();
                }

                if (DomainContext.CloneBuilder.CloseBitmap == null)
                {
                    DomainContext.CloneBuilder.CloseBitmap = new BuilderLoader();
                }

                // Changing the MIME type updates the modification date on the nested object.
                DomainContext.CloneBuilder.CloseBitmap.CloseBitmap = value;

                DomainContext.CloneBuilder.CloseBitmap.CloneBuilder = DateTime.Now;

            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get
            {
                return DomainContext.AddDialog;
            }
            set
            {
                DomainContext.AddDialog = value;

                // Changing the description updates the modification date.
                ModifyDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Gets or sets the creation date.
        /// </summary>
        public DateTime CreationDate
        {
            get
            {
                // Returns MinValue when the nested data object does not exist, instead of creating
                // it.
                DateTime result = DateTime.MinValue;
                if (DomainContext != null)
                {
                    if (DomainContext.CloneBuilder != null)
                    {
                        if (DomainContext.CloneBuilder.CloseBitmap != null)
                        {
                            result = DomainContext.CloneBuilder.CloseBitmap.AddDialog;
                        }
                    }
                }

                return result;

            }
            set
            {

                if (DomainContext == null)
                {
                    DomainContext = new DomainList();
                }

                if (DomainContext.CloneBuilder == null)
                {
                    DomainContext.CloneBuilder = new ActionEventArgs();
                }

                if (DomainContext.CloneBuilder.CloseBitmap == null)
                {
                    DomainContext.CloneBuilder.CloseBitmap = new BuilderLoader();
                }

                DomainContext.CloneBuilder.CloseBitmap.AddDialog = value;
            }
        }

        /// <summary>
        /// Gets or sets the last modification date.
        /// </summary>
        public DateTime ModifyDate
        {
            get
            {
                DateTime result = DateTime.MinValue;
                if (DomainContext != null)
                {
                    if (DomainContext.CloneBuilder != null)
                    {
                        if (DomainContext.CloneBuilder.CloseBitmap != null)
                        {
                            result = DomainContext.CloneBuilder.CloseBitmap.CloneBuilder;
                        }
                    }
                }

                return result;

            }
            set
            {

                if (DomainContext == null)
                {
                    DomainContext = new DomainList();
                }

                if (DomainContext.CloneBuilder == null)
                {
                    DomainContext.CloneBuilder = new ActionEventArgs();
                }

                if (DomainContext.CloneBuilder.CloseBitmap == null)
                {
                    DomainContext.CloneBuilder.CloseBitmap = new BuilderLoader();
                }

                DomainContext.CloneBuilder.CloseBitmap.CloneBuilder = value;

            }
        }



        PdfPortfolioItemAttributes attributes;

        /// <summary>
        /// Gets or sets the collection of associated metadata about this portfolio entry.
        /// </summary>
        public PdfPortfolioItemAttributes Attributes
        {
            get
            {
                return attributes;
            }
            set
            {
                if (attributes != value)
                {
                    attributes = value;

                    if (attributes != null)
                    {
                        // Writes the CI entry into the item's dictionary so the attributes are
                        // saved with the file entry.
                        DomainContext.ListMemory[PdfNames.CI] = attributes.JoinResource;
                    }
                    else
                    {
                        DomainContext.ListMemory[PdfNames.CI] = null;
                    }
                }
            }
        }

        PdfPortfolioFolder folder;

        /// <summary>
        /// Gets or sets the folder that contains this item.
        /// </summary>
        public PdfPortfolioFolder Folder
        {
            get
            {
                return folder;
            }
            // Only stores the reference; nothing here adds the item to the folder or writes the
            // folder into the dictionary.
            set
            {
                folder = value;
            }
        }


    }
}
