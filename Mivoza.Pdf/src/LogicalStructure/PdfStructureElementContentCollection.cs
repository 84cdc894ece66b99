using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// Represents PDF structure element content collection.
	/// </summary>
	public class PdfStructureElementContentCollection : Collection<IPdfStructureElementContent>, IPdfStructureElement, IPdfStructureElementContent
	{
		#region Constructors

		/// <summary>
		/// Initializes new instance of <see cref="PdfStructureElementContentCollection"/> class.
		/// </summary>
		public PdfStructureElementContentCollection()
		{
			this.cosArray = new PdfCosArray();
		}

		/// <summary>
		/// Wraps an existing kids array read from a document; the array is shared, not copied, so
		/// edits through this collection write straight into it.
		/// </summary>
		internal PdfStructureElementContentCollection(PdfStructureElement parent, PdfCosArray structElementCosArray, PdfFixedDocument document)
		{
			this.parent = parent;
			this.cosArray = structElementCosArray;

			for (int i = 0; i < structElementCosArray.Length; i++)
			{
				// Children that yield null are skipped, so each child is appended at the
				// current wrapper count rather than at the array index.
				IPdfStructureElementContent child = PdfStructureElement.CreateContent(parent, structElementCosArray[i], document);
				if (child != null)
				{
					// NOTE: Avoid double insert (this.InsertItem(index, newItem)).
					base.InsertItem(this.Count, child);
				}
			}
		}

		#endregion // Constructors

		#region Methods

		/// <summary>
		/// Inserts an element into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="newItem">The object to insert.</param>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="Collection&lt;T&gt;.Count"/>.</exception>
		protected override void InsertItem(int index, IPdfStructureElementContent newItem)
		{
			// Nesting is refused because CosContent of a collection is an array, and an array
			// inside a kids array would not be one structure child.
			if (newItem is PdfStructureElementContentCollection)
			{
				throw (new ArgumentOutOfRangeException("A collection cannot be child of another collection."));
			}

			// The wrapper list is updated first so an out-of-range index throws before the
			// underlying array is touched, keeping both in step.
			base.InsertItem(index, newItem);

			this.cosArray.Insert(index, newItem.CosContent);

			PdfStructureElement structChild = newItem as PdfStructureElement;
			if (structChild != null)
			{
				// Children take this collection's parent, not the collection, since the collection
				// has no dictionary of its own in the tree.
				structChild.Parent = this.parent;
			}
		}

		/// <summary>
		/// Sets an element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to set.</param>
		/// <param name="newItem">The new value for the element at specified index.</param>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="Collection&lt;T&gt;.Count"/>.</exception>
		protected override void SetItem(int index, IPdfStructureElementContent newItem)
		{
			base.SetItem(index, newItem);

			// Replaces the entry in place; the replaced child keeps its old Parent value.
			this.cosArray[index] = newItem.CosContent;

			PdfStructureElement structChild = newItem as PdfStructureElement;
			if (structChild != null)
			{
				structChild.Parent = this.parent;
			}
		}

		/// <summary>
		/// Removes the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="Collection&lt;T&gt;.Count"/>.</exception>
		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);

			// Removal mirrors the wrapper index into the array, which holds only when both were
			// filled in the same order.
			this.cosArray.RemoveAt(index);
		}

		/// <summary>
		/// Removes all elements from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			base.ClearItems();

			this.cosArray.Clear();
		}

		#endregion // Methods

		#region Properties

		internal PdfStructureElement Parent
		{
			get
			{
				return this.parent;
			}
			set
			{
				this.parent = value;
			}
		}

		/// <summary>
		/// Gets the content of the element.
		/// </summary>
		public PdfCosObject CosContent
		{
			get
			{
				return this.cosArray;
			}
		}

		#endregion // Properties

		#region Fields

		private PdfCosArray cosArray;

		private PdfStructureElement parent;

		#endregion // Fields
	}
}
