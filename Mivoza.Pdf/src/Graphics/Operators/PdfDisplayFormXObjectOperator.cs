/*
 * Draws a form XObject by name: Write emits the name followed by the Do code, and the FormXObject
 * getter resolves that name to a form object. The lookup starts at the container from Context,
 * walks up through Parent entries to the nearest Resources dictionary, and checks its XObject
 * dictionary for the name; if the name is not there, it keeps climbing. A found stream is wrapped
 * and cached, while a failed search returns null and runs again on the next get.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF display form XObject operator.
    /// </summary>
    public class PdfDisplayFormXObjectOperator : PdfContentStreamOperator
    {
        #region Private Fields

        /// <summary>
        /// The name written to the stream and the key used to find the form in an XObject
        /// dictionary.
        /// </summary>
        private PdfCosName formXObjectId;
        /// <summary>
        /// Cache for the resolved form. The FormXObject setter can also fill it directly; that does
        /// not change formXObjectId, so Write keeps emitting the stored name.
        /// </summary>
        private PdfFormXObject formXObject;
        
        #endregion
        #region Constructors
            
        /// <summary>
        /// Create new instance of the PdfDisplayFormXObjectOperator class.
        /// </summary>
        public 
        PdfDisplayFormXObjectOperator()
            :
            base(PdfContentStreamOperatorType.DisplayXObject)
        {
        }
            
        /// <summary>
        /// Create new instance of the PdfDisplayFormXObjectOperator class.
        /// </summary>
        /// <param name="formXObjectID">Form XObject ID.</param>
        public 
        PdfDisplayFormXObjectOperator(PdfCosName formXObjectID)
            :
            base(PdfContentStreamOperatorType.DisplayXObject)
        {
            formXObjectId = formXObjectID;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets Form XObject ID.
        /// <para>Should not be null.</para>
        /// </summary>
        public PdfCosName
        FormXObjectID
        {
            get { return formXObjectId; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FormXObjectID");
                }

                formXObjectId = value;
            }
        }

        /// <summary>
        /// Gets a Form XObject instance. 
        /// </summary>
        public PdfFormXObject
        FormXObject
        {
            get
            {
                if (formXObject == null)
                {
                    Boolean searching = true;
                    // Needs Context to be set; with no cached form and a null Context, this throws
                    // NullReferenceException.
                    PdfCosDictionary container = Context.ContentStreamContainer;
                    while (searching)
                    {
                        PdfCosDictionary resources = container[PdfNames.Resources] as PdfCosDictionary;
                        while ((searching) && (resources == null))
                        {
                            // Comparing Parent with the container itself stops a dictionary that
                            // names itself as parent from looping here, and a Parent that is not a
                            // dictionary ends the climb. A page without Resources under a node
                            // that has them is passed over in one step.
                            container = container[PdfNames.Parent] != container ? container[PdfNames.Parent] as PdfCosDictionary : null;
                            if (container == null)
                            {
                                searching = false;
                            }
                            else
                            {
                                resources = container[PdfNames.Resources] as PdfCosDictionary;
                            }
                        }

                        if (resources != null)
                        {
                            PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;
                            if (xObjects != null)
                            {
                                // The entry must be a stream; an absent name or a name bound to
                                // another object leaves formXObject null, and the search moves up.
                                PdfCosStream formStream = xObjects[formXObjectId] as PdfCosStream;
                                if (formStream != null)
                                {
                                    formXObject = new PdfFormXObject(formStream);
                                    searching = false;
                                }
                            }
                        }

                        // Resources were found but did not hold the name, so the search continues
                        // at the parent; when no parent is left, the outer loop ends and null is
                        // returned.
                        if ((formXObject == null) && (container != null))
                        {
                            container = container[PdfNames.Parent] != container ? container[PdfNames.Parent] as PdfCosDictionary : null;
                            searching = container != null;
                        }
                    }
                }

                return formXObject;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FormXObject");
                }

                formXObject = value;
            }
        }

        #endregion

        #region Internal Methods
            
        /// <summary>
        /// Returns the PDF syntax presentation of the current content stream operator.
        /// </summary>
        /// <param name="stream">The stream where PDF syntax presentation of the operator will be saved.</param>
        internal 
        override 
        void
        Write(Stream stream)
        {
            // With no name, nothing is written at all, not even the operator code.
            if (formXObjectId != null)
            {
                PdfTokenWriter.WriteText(stream, formXObjectId.Value);
                stream.WriteByte((byte)' ');

                base.Write(stream);
            }
        }

        #endregion
    }
}
