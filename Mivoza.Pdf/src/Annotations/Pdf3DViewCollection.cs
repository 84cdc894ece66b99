/*
 * Keeps a list of 3D views in step with the underlying COS array. The constructor wraps each
 * dictionary entry, and every insert, replace, remove or clear is applied to both the list and the
 * array.
 */
using System.Collections.ObjectModel;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	///<summary>
	///Represents a collecton of PDF 3D views.
	///</summary>
	public class Pdf3DViewCollection : Collection<Pdf3DView>
	{
		private PdfCosArray cosArray;

		internal Pdf3DViewCollection(PdfCosArray cosArray)
		{
			this.cosArray = cosArray;

			// Entries that are not dictionaries are skipped, so a list index can differ from the
			// array position of the same view.
			for (int i = 0; i < cosArray.Length; i++)
			{
				if (cosArray[i] is PdfCosDictionary dictionary)
				{
					Pdf3DView view = new Pdf3DView(dictionary);
					// Adding through Items bypasses InsertItem, so loading does not write the
					// dictionaries back into the array.
					this.Items.Add(view);
				}
			}
		}

		/// <inheritdoc/>
		protected override void InsertItem(int index, Pdf3DView newItem)
		{
			// A view whose dictionary is already in the array is ignored, so adding it a second
			// time changes nothing.
			if (this.cosArray.IndexOf(newItem.CosDictionary) == -1)
			{
				base.InsertItem(index, newItem);
				this.cosArray.Insert(index, newItem.CosDictionary);
			}
		}

		/// <inheritdoc/>
		protected override void SetItem(int index, Pdf3DView newItem)
		{
			base.SetItem(index, newItem);
			this.cosArray[index] = newItem.CosDictionary;
		}

		/// <inheritdoc/>
		protected override void RemoveItem(int index)
		{
			Pdf3DView removedItem = this[index];
			base.RemoveItem(index);
			// Removal from the array matches the dictionary, not the list index.
			this.cosArray.Remove(removedItem.CosDictionary);
		}

		/// <inheritdoc/>
		protected override void ClearItems()
		{
			base.ClearItems();
			this.cosArray.Clear();
		}
	}
}
