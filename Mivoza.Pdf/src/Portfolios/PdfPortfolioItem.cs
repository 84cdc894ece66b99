/*
 * Represents one file in a portfolio as a file specification holding an embedded files dictionary,
 * which in turn holds the embedded file stream that carries the bytes, mime type and dates.
 * Setters for the payload, mime type and dates create any missing link in that chain before
 * writing, while getters return null or DateTime.MinValue when a link is missing. The loading
 * constructor wraps an existing specification dictionary and its attributes. The public
 * constructor builds a fresh chain, and the byte-array one does the same and then stores the data.
 * Attributes are written into the specification's dictionary, while the Folder reference is kept
 * only on this object.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioItem
    {
        public PdfPortfolioItem() {
            // Builds the full chain up front so the getters below find every link.
            EmbeddedFileStream modified = new EmbeddedFileStream();

            EmbeddedFileDictionary arguments = new EmbeddedFileDictionary();

            arguments.EmbeddedFile = modified;

            fileSpecification = new MediaFileSpecification();
            fileSpecification.EmbeddedFiles = arguments;

            // Holds a copy of the display name, which FileName keeps in step with the
            // specification's file name.
            Name = new PdfCosString();
            DateTime now = DateTime.Now;
            // Both dates take the same captured time, so a new item starts with equal creation and
            // modification dates.
            CreationDate = now;
            ModifyDate = now;
        }

        internal PdfPortfolioItem(PdfCosDictionary context)
        {

            // Starts empty here; FileName fills it only when a different name is assigned.
            Name = new PdfCosString();

            // Wraps the loaded dictionary, so the properties below read and write the file's
            // existing entries.
            fileSpecification = new MediaFileSpecification(context);

            PdfCosDictionary attributeDictionary = context[PdfNames.CI] as PdfCosDictionary;
            if (attributeDictionary != null)
            {
                attributes = new PdfPortfolioItemAttributes(attributeDictionary);
            }

            // These setters fill in any dates the loaded file does not already have with the current time.
            DateTime now = DateTime.Now;
            if (CreationDate == DateTime.MinValue)
                CreationDate = now;
            if (ModifyDate == DateTime.MinValue)
                ModifyDate = now;

        }

        /// <summary>
        /// Chains to the public constructor first so the embedded file exists before the data is
        /// stored.
        /// </summary>
        internal PdfPortfolioItem(byte[] data) : this()
        {
            Payload = data;
        }

        MediaFileSpecification fileSpecification;

        internal MediaFileSpecification FileSpecification
        {
            get
            {
                return fileSpecification;
            }
            set
            {
                fileSpecification = value;
            }
        }

        /// <summary>
        /// Display-name string, exposed internally through NameString; FileName writes to it
        /// alongside the specification.
        /// </summary>
        PdfCosString Name;

        internal PdfCosString NameString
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
                if (fileSpecification != null)
                {
                    if (fileSpecification.EmbeddedFiles != null)
                    {
                        if (fileSpecification.EmbeddedFiles.EmbeddedFile != null)
                        {
                            data = fileSpecification.EmbeddedFiles.EmbeddedFile.Data;
                        }
                    }
                }

                return data;

            }
            set
            {
                // Null data is rejected; an empty array is accepted.
                if (value == null)
                {
                    throw new ArgumentNullException("Data");
                }

                if (fileSpecification == null)
                {
                    fileSpecification = new MediaFileSpecification();
                }

                if (fileSpecification.EmbeddedFiles == null)
                {
                    fileSpecification.EmbeddedFiles = new EmbeddedFileDictionary();
                }

                if (fileSpecification.EmbeddedFiles.EmbeddedFile == null)
                {
                    fileSpecification.EmbeddedFiles.EmbeddedFile = new EmbeddedFileStream();
                }

                // Setting the data also stamps both embedded file dates with the current time,
                // replacing any earlier values.
                fileSpecification.EmbeddedFiles.EmbeddedFile.Data = value;

                fileSpecification.EmbeddedFiles.EmbeddedFile.CreationDate = DateTime.Now;

                fileSpecification.EmbeddedFiles.EmbeddedFile.ModDate = DateTime.Now;

            }
        }

        /// <summary>
        /// Gets or sets file display name in portfolio.
        /// </summary>
        public string FileName
        {
            get
            {
                // Reads from the specification only; the separate name string is not consulted.
                return fileSpecification.FileName;
            }
            set
            {
                // Assigning the current name again changes nothing.
                if (value != FileName)
                {
                    fileSpecification.FileName = value;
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
                if (fileSpecification != null)
                {
                    if (fileSpecification.EmbeddedFiles != null)
                    {
                        if (fileSpecification.EmbeddedFiles.EmbeddedFile != null)
                        {
                            mimeType = fileSpecification.EmbeddedFiles.EmbeddedFile.Subtype;
                        }
                    }
                }

                return mimeType;
            }
            set
            {

                if (fileSpecification == null)
                {
                    fileSpecification = new MediaFileSpecification();
                }

                if (fileSpecification.EmbeddedFiles == null)
                {
                    fileSpecification.EmbeddedFiles = new EmbeddedFileDictionary();
                }

                if (fileSpecification.EmbeddedFiles.EmbeddedFile == null)
                {
                    fileSpecification.EmbeddedFiles.EmbeddedFile = new EmbeddedFileStream();
                }

                fileSpecification.EmbeddedFiles.EmbeddedFile.Subtype = value;

                // Changing the mime type counts as a modification, but the creation date is left
                // alone.
                fileSpecification.EmbeddedFiles.EmbeddedFile.ModDate = DateTime.Now;

            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get
            {
                return fileSpecification.Description;
            }
            set
            {
                fileSpecification.Description = value;

                // The description lives on the specification, but the modification date goes to
                // the embedded file stream through ModifyDate.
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
                // MinValue is returned when any link in the chain is missing; the loading
                // constructor relies on this to detect a missing date.
                DateTime result = DateTime.MinValue;
                if (fileSpecification != null)
                {
                    if (fileSpecification.EmbeddedFiles != null)
                    {
                        if (fileSpecification.EmbeddedFiles.EmbeddedFile != null)
                        {
                            result = fileSpecification.EmbeddedFiles.EmbeddedFile.CreationDate;
                        }
                    }
                }

                return result;

            }
            set
            {

                // Creates any missing link so the date always has a stream to land in.
                if (fileSpecification == null)
                {
                    fileSpecification = new MediaFileSpecification();
                }

                if (fileSpecification.EmbeddedFiles == null)
                {
                    fileSpecification.EmbeddedFiles = new EmbeddedFileDictionary();
                }

                if (fileSpecification.EmbeddedFiles.EmbeddedFile == null)
                {
                    fileSpecification.EmbeddedFiles.EmbeddedFile = new EmbeddedFileStream();
                }

                fileSpecification.EmbeddedFiles.EmbeddedFile.CreationDate = value;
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
                if (fileSpecification != null)
                {
                    if (fileSpecification.EmbeddedFiles != null)
                    {
                        if (fileSpecification.EmbeddedFiles.EmbeddedFile != null)
                        {
                            result = fileSpecification.EmbeddedFiles.EmbeddedFile.ModDate;
                        }
                    }
                }

                return result;

            }
            set
            {

                if (fileSpecification == null)
                {
                    fileSpecification = new MediaFileSpecification();
                }

                if (fileSpecification.EmbeddedFiles == null)
                {
                    fileSpecification.EmbeddedFiles = new EmbeddedFileDictionary();
                }

                if (fileSpecification.EmbeddedFiles.EmbeddedFile == null)
                {
                    fileSpecification.EmbeddedFiles.EmbeddedFile = new EmbeddedFileStream();
                }

                fileSpecification.EmbeddedFiles.EmbeddedFile.ModDate = value;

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
                // Only rewrites the specification's attribute entry when a different object is
                // assigned.
                if (attributes != value)
                {
                    attributes = value;

                    if (attributes != null)
                    {
                        fileSpecification.CosDictionary[PdfNames.CI] = attributes.CosDictionary;
                    }
                    else
                    {
                        fileSpecification.CosDictionary[PdfNames.CI] = null;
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
            set
            {
                // Only stores the reference; the folder's own dictionaries are not touched.
                folder = value;
            }
        }


    }
}
