/*
 * Keeps the list of form fields for either a whole form or a single page, and keeps the two kinds
 * in step. A page collection, where Page is set, is where fields are added. Inserting a field puts
 * its widgets on the page's annotations. It then either merges them into a field of the same name
 * already on the page or in the document's form, or registers the field with that form through
 * AddDocumentField. Removing and clearing go the other way, taking widgets off pages and dropping
 * fields from the form, while the Direct methods change only the list.
 */
using System;

using System.Collections.Generic;
using System.Collections.ObjectModel;

using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a collection of the PdfFields that are in a document.
    /// </summary>
    public class PdfFieldCollection : Collection<PdfField>
    {
        private PdfForm m_parent;
        /// <summary>
        /// When true, widgets keep their own rotation when inserted instead of taking the page's
        /// rotation.
        /// </summary>
        private bool m_makingAcroForm;
        /// <summary>
        /// Null for the document-level collection and set for a page's collection; this choice
        /// selects the branch taken in insertion, removal and clearing.
        /// </summary>
        private PdfPage m_page;

        /// <summary>
        /// Initializes a new instance of the PdfFieldCollection class.
        /// </summary>
        internal PdfFieldCollection(PdfForm parent)
        {
            m_parent = parent;

            // Makes sure the parent dictionary has a Fields array, creating an empty one if the
            // entry is missing or is not an array; the array itself is not kept.
            if (parent != null)
            {
                PdfCosArray childrenArray = parent.CosDictionary[PdfNames.Fields] as PdfCosArray;

                if (childrenArray == null)
                {
                    childrenArray = new PdfCosArray();
                    parent.CosDictionary[PdfNames.Fields] = childrenArray;
                }
            }
        }

        internal bool MakingAcroForm
        {
            get
            {
                return m_makingAcroForm;
            }
            set
            {
                m_makingAcroForm = value;
            }
        }

        internal PdfPage Page
        {
            get
            {
                return m_page;
            }
            set
            {
                m_page = value;
            }
        }

        /// <summary>
        /// Registers the field with the form under its name, then appends it unless a field of that
        /// name is already listed, so names in this list stay unique. Calling it on a page
        /// collection throws.
        /// </summary>
        internal void AddDocumentField(PdfField field)
        {
            if (m_page != null)
            {
                throw new System.InvalidOperationException("This method can be called only for document Fields.");
            }

            field.Form = m_parent;

            m_parent.AddField(field, field.Name);

            if (this[field.Name] == null)
            {
                base.InsertItem(Count, field);
            }
        }

        protected override void InsertItem(int index, PdfField newItem)
        {
            // Add on the document-level collection throws here; document fields come in through
            // AddDocumentField, called from a page collection.
            if (m_page == null)
            {
                throw new ArgumentException("A form field can be added only to the Fields collection of a PdfPage.");
            }

            for (int i = 0; i < newItem.Widgets.Count; i++)
            {
                // Example: on a page with Rotation 90, a widget at 0 gets 90 and a widget already
                // at 180 keeps 180; no widget changes while MakingAcroForm is set.
                if (newItem.Widgets[i].Rotation == 0 && !m_makingAcroForm)
                {
                    newItem.Widgets[i].Rotation = m_page.Rotation;
                }

                m_page.Annotations.Add(newItem.Widgets[i]);
            }

            bool isExistingField = false;

            // A field of the same name on this page takes the new field's widgets, and the new
            // field itself is never listed. Setting Field to null first detaches each widget from
            // the new field.
            if (this[newItem.Name] != null)
            {
                newItem.SeparateWidget();
                this[newItem.Name].SeparateWidget();

                for (int i = 0; i < newItem.Widgets.Count; i++)
                {
                    newItem.Widgets[i].Field = null;
                    this[newItem.Name].Widgets.Add(newItem.Widgets[i]);
                }

                isExistingField = true;
            }

            // Otherwise a same-named field in the document's form takes the widgets and goes into
            // this page's list in place of the new field. With no match, the new field becomes a
            // document field.
            if (m_page.Document != null && !isExistingField)
            {
                PdfField documentField = m_page.Document.Form.Fields[newItem.Name];

                if (documentField != null)
                {
                    newItem.SeparateWidget();
                    documentField.SeparateWidget();

                    for (int i = 0; i < newItem.Widgets.Count; i++)
                    {
                        newItem.Widgets[i].Field = null;
                        documentField.Widgets.Add(newItem.Widgets[i]);
                    }

                    newItem = documentField;
                }
                else
                {
                    m_page.Document.Form.Fields.AddDocumentField(newItem);
                }
            }

            // The IndexOf check keeps a document field that is already on this page from being
            // listed twice.
            if (!isExistingField && IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);
            }
        }

        protected override void RemoveItem(int index)
        {
            PdfField removedField = this[index];

            if (m_page != null)
            {
                // Walks backwards because widgets are removed during the loop, and only widgets on
                // this page are removed. The field leaves the form only when it has no widgets
                // left and the page has a document.
                for (int i = removedField.Widgets.Count - 1; i >= 0; i--)
                {
                    if (removedField.Widgets[i].Page == m_page)
                    {
                        removedField.Widgets.Remove(removedField.Widgets[i]);
                    }
                }

                if (removedField.Widgets.Count == 0 && m_page.Document != null)
                {
                    m_page.Document.Form.Fields.Remove(removedField);
                }
            }
            else
            {
                // Document-level removal takes every widget off the page that holds it before
                // dropping the field from the form.
                for (int i = removedField.Widgets.Count - 1; i >= 0; i--)
                {
                    if (removedField.Widgets[i].Page != null)
                    {
                        removedField.Widgets[i].Page.Annotations.Remove(removedField.Widgets[i]);
                    }
                }

                m_parent.RemoveField(removedField);
            }

            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            int fieldCount = Count;

            if (m_page != null)
            {
                // Removes fields one at a time through RemoveAt so each gets the cleanup in
                // RemoveItem; starting from the end keeps the remaining indexes valid.
                for (int i = fieldCount - 1; i >= 0; i--)
                {
                    RemoveAt(i);
                }
            }
            else
            {
                // Clearing the form first clears each page's collection, so the page-level cleanup
                // runs for every field.
                for (int i = 0; i < m_parent.Document.Pages.Count; i++)
                {
                    if (m_parent.Document.Pages[i].Fields != null)
                    {
                        m_parent.Document.Pages[i].Fields.Clear();
                    }
                }
            }

            base.ClearItems();
        }

        /// <summary>
        /// The Direct methods change only this list, with no widget, page or form side effects, and
        /// each one ignores an item that is missing or already present.
        /// </summary>
        internal void RemoveDirect(PdfField item)
        {
            int index = IndexOf(item);

            if (index != -1)
            {
                base.RemoveItem(index);
            }
        }

        internal void AddDirect(PdfField item)
        {
            if (IndexOf(item) == -1)
            {
                base.InsertItem(Count, item);

                if (m_parent != null)
                {
                    item.Form = m_parent;
                }
            }
        }

        internal void InsertDirect(int index, PdfField item)
        {
            if (IndexOf(item) == -1)
            {
                base.InsertItem(index, item);
            }
        }

        /// <summary>
        /// Finds the widget whose AnnotationDictionary is this dictionary, by reference. Returns null
        /// when no widget matches.
        /// </summary>
        internal PdfFieldWidget FindWidget(PdfCosDictionary item)
        {
            for (int i = 0; i < Count; i++)
            {
                PdfFieldWidgetCollection widgets = this[i].Widgets;

                for (int j = 0; j < widgets.Count; j++)
                {
                    if (widgets[j].AnnotationDictionary == item)
                    {
                        return widgets[j];
                    }
                }
            }

            return null;
        }

        #region Public methods

        /// <summary>
        /// Gets the field with the specified name.
        /// </summary>
        public PdfField this[string name]
        {
            get
            {
                // Linear scan that returns the first field whose Name equals name exactly, or
                // null; insertion relies on that null to recognise a new name.
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].Name == name)
                    {
                        return this[i];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Removes the field with the specified name.
        /// </summary>
        public void Remove(string name)
        {
            // A name with no match is ignored; otherwise removal goes through RemoveItem with its
            // page and form cleanup.
            PdfField item = this[name];

            if (item != null)
            {
                Remove(item);
            }
        }

        #endregion
    }
}
