/*
 * Provides the shared base for markup annotations, storing the author, subject, opacity, creation
 * date and reply link directly as /T, /Subj, /CA, /CreationDate, /IRT and /RT entries of the
 * annotation dictionary. Newly created annotations get a creation timestamp and their runtime
 * class name as the subject. Linking a reply also hides it and fills in defaults for the reply
 * type and rectangle.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    public class PdfMarkupAnnotation : PdfAnnotation
    {
        protected PdfMarkupAnnotation()
        {
            AnnotationDictionary[PdfNames.CreationDate] = new PdfCosString(PdfValueConverter.FormatDate(DateTime.Now));
            // GetType returns the runtime subclass, so a new polygon annotation gets the subject
            // "PdfPolygonAnnotation".
            Subject = this.GetType().Name;
        }

        internal PdfMarkupAnnotation(PdfCosDictionary dictionary) : base(dictionary)
        {

        }

        /// <summary>
        /// Gets or sets the constant opacity value to be used in painting the annotation. 
        /// </summary>
        public virtual double Opacity
        {
            get
            {
                // Opacity defaults to 1 when /CA is missing and is clamped to [0, 1], so a stored
                // 1.5 reads back as 1.
                double o = AnnotationDictionary.GetNumber("/CA", 1d);
                if (o > 1) { o = 1; }
                if (o < 0) { o = 0; }
                return o;
            }
            set
            {
                // The comparison uses the clamped current value before the new value is clamped.
                // With a current opacity of 1, setting 1.5 still passes the check and rewrites 1
                // before rebuilding the appearance.
                if (Opacity != value)
                {
                    if (value > 1) { value = 1; }
                    if (value < 0) { value = 0; }
                    AnnotationDictionary[PdfNames.CA] = new PdfCosNumber(value);
                    BuildAppearance();
                }
            }
        }
        /// <summary>
        /// Gets or sets annotation author.
        /// </summary>
        public string Author
        {
            get
            {
                return AnnotationDictionary.GetString("/T", "");

            }
            set
            {
                // A missing /T reads as the empty string, so assigning "" to an annotation without
                // /T writes nothing.
                if (value != Author)
                {
                    AnnotationDictionary[PdfNames.T] = new PdfCosString(value);
                }
            }
        }
        /// <summary>
        /// Gets or sets the text representing a short description of the subject being addressed by the annotation.
        /// </summary>
        public string Subject
        {
            get
            {
                return AnnotationDictionary.GetString("/Subj", "");

            }
            set
            {
                if (value != Subject)
                {
                    AnnotationDictionary[PdfNames.Subj] = new PdfCosString(value);
                }
            }
        }


        private PdfAnnotation inReplyToAnnotation;

        /// <summary>
        /// Gets or sets annotation (known as the inreplyto annotation) that this annotation is "in reply to."
        /// </summary>
        public PdfAnnotation InReplyTo
        {
            get
            {
                return inReplyToAnnotation;
            }
            set
            {
                if (value != InReplyTo)
                {
                    inReplyToAnnotation = value;
                    // Clearing the reply sets both /IRT and /RT to null.
                    if (inReplyToAnnotation == null)
                    {
                        AnnotationDictionary[PdfNames.IRT] = null;
                        AnnotationDictionary[PdfNames.RT] = null;
                    }
                    else
                    {
                        AnnotationDictionary[PdfNames.IRT] = value.AnnotationDictionary;
                        // A reply is hidden, and /RT defaults to /R only when no reply type is
                        // already present.
                        Hidden = true;
                        if (AnnotationDictionary[PdfNames.RT] == null)
                        {
                            AnnotationDictionary[PdfNames.RT] = PdfNames.R;
                        }
                        // A reply without its own /Rect reuses the parent's /Rect object.
                        if (AnnotationDictionary[PdfNames.Rect] == null)
                        {
                            AnnotationDictionary[PdfNames.Rect] = inReplyToAnnotation.AnnotationDictionary[PdfNames.Rect];
                        }
                    }
                }
            }
        }
    }
}
