using System;
using System.Collections;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// The annotations of a page. The collection keeps the page's /Annots array in the same order:
    /// the annotation at index i is the i-th entry of /Annots.
    /// </summary>
    public class PdfAnnotationCollection : IEnumerable<PdfAnnotation>
    {
        private readonly List<PdfAnnotation> items = new List<PdfAnnotation>();
        private readonly PdfPage page;

        internal PdfAnnotationCollection(PdfPage page)
        {
            this.page = page;
        }

        /// <summary>
        /// Gets the number of annotations.
        /// </summary>
        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Gets the annotation at the index.
        /// </summary>
        public PdfAnnotation this[int index]
        {
            get
            {
                return items[index];
            }
            internal set
            {
                // The new annotation takes the place of the old one, in /Annots as well.
                items[index] = value;
                value.Page = page;
                PdfCosArray annots = GetAnnots(false);
                if (annots != null && index < annots.Length)
                {
                    annots[index] = value.AnnotationDictionary;
                }
            }
        }

        /// <summary>
        /// Adds an annotation at the end of the page's annotations.
        /// </summary>
        public void Add(PdfAnnotation annotation)
        {
            Insert(items.Count, annotation);
        }

        /// <summary>
        /// Inserts an annotation at the index.
        /// </summary>
        public void Insert(int index, PdfAnnotation annotation)
        {
            if (annotation == null)
            {
                throw new ArgumentNullException("annotation");
            }
            items.Insert(index, annotation);
            annotation.Page = page;
            PdfCosArray annots = GetAnnots(true);
            // Annotations read from the file are already in /Annots and stay where they are.
            if (annots != null && annots.IndexOf(annotation.AnnotationDictionary) < 0)
            {
                annotation.AnnotationDictionary[PdfNames.P] = page.ContentStreamContainer;
                annots.Insert(Math.Min(index, annots.Length), annotation.AnnotationDictionary);
            }
        }

        /// <summary>
        /// Gets the index of the annotation, or -1.
        /// </summary>
        public int IndexOf(PdfAnnotation annotation)
        {
            return items.IndexOf(annotation);
        }

        /// <summary>
        /// Removes the annotation from the page.
        /// </summary>
        public void Remove(PdfAnnotation annotation)
        {
            int index = items.IndexOf(annotation);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        /// <summary>
        /// Removes the annotation at the index from the page.
        /// </summary>
        public void RemoveAt(int index)
        {
            PdfAnnotation annotation = items[index];
            items.RemoveAt(index);
            PdfCosArray annots = GetAnnots(false);
            if (annots != null)
            {
                int position = annots.IndexOf(annotation.AnnotationDictionary);
                if (position >= 0)
                {
                    annots.RemoveAt(position);
                }
            }
            annotation.Page = null;
        }

        /// <summary>
        /// Moves the annotation by offset places (negative: towards the start).
        /// </summary>
        internal void MoveAnnotation(PdfAnnotation annotation, int offset)
        {
            int index = items.IndexOf(annotation);
            if (index < 0 || offset == 0)
            {
                return;
            }
            int newIndex = Math.Max(0, Math.Min(items.Count - 1, index + offset));
            items.RemoveAt(index);
            items.Insert(newIndex, annotation);
            PdfCosArray annots = GetAnnots(false);
            if (annots != null)
            {
                int position = annots.IndexOf(annotation.AnnotationDictionary);
                if (position >= 0)
                {
                    annots.RemoveAt(position);
                    annots.Insert(Math.Min(newIndex, annots.Length), annotation.AnnotationDictionary);
                }
            }
        }

        public IEnumerator<PdfAnnotation> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        private PdfCosArray GetAnnots(bool create)
        {
            if (page == null)
            {
                return null;
            }
            PdfCosObject entry = page.ContentStreamContainer[PdfNames.Annots];
            PdfCosArray annots = entry as PdfCosArray;
            // An /Annots given by reference was resolved when the page was read; the annotations
            // then stay in the referenced array.
            if (annots == null && entry == null && create)
            {
                annots = new PdfCosArray();
                page.ContentStreamContainer[PdfNames.Annots] = annots;
            }
            return annots;
        }
    }
}
