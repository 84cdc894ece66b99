/*
 * Holds the widgets of one PdfField and keeps the PDF structure in step with list changes. On
 * insert it rejects widgets that already belong to a field and widget types that do not match the
 * field type, links the widget dictionary into the field's Kids and Parent, and then sets the
 * widget's Field. SetItem, RemoveItem and ClearItems reverse that linking; removal also takes the
 * widget off its page.
 */
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    /// <summary><para>
    /// Represents a collection of PdfFieldWidget objects.
    /// </para><para xml:lang="ru">
    /// Представляет коллекцию объектов PdfFieldWidget.
    /// </para></summary>
    public class PdfFieldWidgetCollection : Collection<PdfFieldWidget>
    {
        /// <summary>
        /// The owning field, fixed at construction; every Kids and Parent link made here points to
        /// its dictionary.
        /// </summary>
        PdfField field;

        internal PdfFieldWidgetCollection(PdfField field)
        {
            this.field = field;
        }

        protected override void InsertItem(int index, PdfFieldWidget newItem)
        {
            // A widget with any owner is rejected, including one already in this collection, so
            // each widget belongs to at most one field.
            if (newItem.Field != null)
            {
                if (newItem.Field == field)
                    throw new ArgumentException("The field widget cannot be added twice to the same field");
                else
                    throw new ArgumentException("The field widget already belongs to another field. First remove the widget from the first field and then add it to this field.");
            }

            // Each specialised widget type may only join a field of the matching type; a plain
            // PdfFieldWidget passes all of these checks.
            if (field.Type != PdfFieldType.Signature && newItem is PdfSignatureWidget)
                throw new ArgumentException("A PdfSignatureWidget can be added only to a PdfSignatureField.");
            if (field.Type != PdfFieldType.TextBox && newItem is PdfTextBoxWidget)
                throw new ArgumentException("A PdfTextBoxWidget can be added only to a PdfTextBoxField.");
            if (field.Type != PdfFieldType.PushButton && newItem is PdfPushButtonWidget)
                throw new ArgumentException("A PdfPushButtonWidget can be added only to a PdfPushButtonField.");
            if (field.Type != PdfFieldType.ComboBox && newItem is PdfComboBoxWidget)
                throw new ArgumentException("A PdfDropDownListWidget can be added only to a PdfDropDownListField.");
            if (field.Type != PdfFieldType.CheckBox && newItem is PdfCheckBoxWidget)
                throw new ArgumentException("A PdfCheckBoxWidget can be added only to a PdfCheckBoxField.");
            if (newItem is PdfRadioButtonWidget)
            {
                if (field.Type != PdfFieldType.RadioButton)
                    throw new ArgumentException("A PdfRadioButtonItem can be added only to a PdfRadioButtonListField.");
                // A radio widget is linked into Kids right away, but only when Kids already
                // exists; the general path below adds the link for other cases.
                PdfCosArray kids = field.FieldDictionary[PdfNames.Kids] as PdfCosArray;
                if (kids != null)
                {
                    if (kids.IndexOf(newItem.AnnotationDictionary) == -1)
                    {
                        kids.Add(newItem.AnnotationDictionary);
                        newItem.AnnotationDictionary[PdfNames.Parent] = field.FieldDictionary;
                    }
                }
            }

            if (IndexOf(newItem) == -1)
            {
                // When the widget dictionary is the field dictionary itself, the field and widget
                // share one dictionary, so no Kids or Parent link is made.
                if (newItem.AnnotationDictionary != field.FieldDictionary)
                {
                    // SeparateWidget runs before Kids is read; the next line uses Kids without a
                    // null check.
                    field.SeparateWidget();

                    PdfCosArray kids = field.FieldDictionary[PdfNames.Kids] as PdfCosArray;
                    // The IndexOf check stops a dictionary already in Kids, such as one the radio
                    // branch just added, from being listed twice.
                    if (kids.IndexOf(newItem.AnnotationDictionary) == -1)
                    {
                        kids.Add(newItem.AnnotationDictionary);
                        newItem.AnnotationDictionary[PdfNames.Parent] = field.FieldDictionary;
                    }
                }

                base.InsertItem(index, newItem);

                // Field is set only after the base insert, so the ownership check at the top sees
                // null until the widget is really in the list.
                newItem.Field = field;
                PdfAnnotationAppearance p = newItem.NormalAppearance;
            }
        }

        protected override void SetItem(int index, PdfFieldWidget newItem)
        {
            // The new widget is inserted through the usual checks and linking, then the replaced
            // widget is removed and unlinked from Kids and Parent.
            if (Items[index] == newItem)
                return;
            InsertItem(index, newItem);
            RemoveItem(index + 1);
        }

        protected override void RemoveItem(int index)
        {
            // Unlinking happens in this order: Field is cleared, the dictionary leaves Kids,
            // Parent is cleared, and the widget is taken off its page's annotations before it
            // leaves the list.
            PdfFieldWidget item = Items[index];
            // SeparateWidget runs while item.Field is still set, before it is cleared.
            item.Field.SeparateWidget();
            item.Field = null;
            PdfCosArray kids = field.FieldDictionary[PdfNames.Kids] as PdfCosArray;
            kids.Remove(item.AnnotationDictionary);
            item.AnnotationDictionary[PdfNames.Parent] = null;
            if (item.Page != null)
                item.Page.Annotations.Remove(item);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Each widget is removed in turn, so it leaves its Field, Kids entry and page.
            while (Count > 0)
                RemoveItem(Count - 1);
            // The loop has already emptied the list, so this call has nothing left to remove.
            base.ClearItems();
        }
    }
}
