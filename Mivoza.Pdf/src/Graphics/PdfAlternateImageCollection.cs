using System;
using System.Collections.ObjectModel;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a collection of alternate images.
	/// </summary>
	public class PdfAlternateImageCollection: Collection<PdfAlternateImage>
	{
		/// <summary>
		/// Parallel array of each image's CosDictionary, kept in the same order as the collection; it
		/// is what the image dictionary's Alternates entry points to.
		/// </summary>
		private PdfCosArray cosArray;

		public PdfAlternateImageCollection()
		{
			/* Create Alternate images array */
			cosArray = new PdfCosArray();
		}

		/// <summary>
		/// Gets an alternate image collection join resource.
		/// </summary>
		internal PdfCosArray CosArray
		{
			get 	
			{ 
				return cosArray;
			}
		}

		/// <summary>
		/// Inserts an item to the System.Collections.ObjectModel.Collection T`1 at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param><param name="alternateImage">The object to insert into the Collection T`1.</param><exception cref="System.ArgumentOutOfRangeException">Index is less than 0. - or Index is greater than Count.</exception>
		protected override void InsertItem(int index, PdfAlternateImage alternateImage)
		{
			// An image whose CosDictionary is already in the join array is silently skipped, so
			// duplicates never enter either list and both lists stay index-aligned.
			if (cosArray.IndexOf(alternateImage.CosDictionary)==-1)
			{
				/* Insert an alternate image */
				base.InsertItem(index,alternateImage);
				
				/* Insert appropriate join object reference */
				cosArray.Insert(index,alternateImage.CosDictionary);
			}
		}

		/// <summary>
		/// Replaces the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to replace.</param><param name="alternateImage">The new value for the element at the specified index.</param><exception cref="System.ArgumentOutOfRangeException">Index is less than 0. - or index is greater than Count.</exception>
		protected override void SetItem(int index, PdfAlternateImage alternateImage)
		{
			/* Set an alternate image */
			base.SetItem(index,alternateImage);

			/* Set appropriate join object reference */
			cosArray[index] = alternateImage.CosDictionary;
		}

		/// <summary>
		/// Removes the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param><exception cref="System.ArgumentOutOfRangeException">Index is less than 0. - or index is greater than Count.</exception>
		protected override void RemoveItem(int index)
		{
			// The item is read before removal because base.RemoveItem drops it and its CosDictionary
			// is needed to find the matching join entry.
			PdfAlternateImage alternateImage = this[index];

			/* Remove an alternate image */
			base.RemoveItem(index);

			/* Remove appropriate join object reference */
			cosArray.Remove(alternateImage.CosDictionary);
		}

		/// <summary>
		/// Removes all items from the pdf alternate image collection.
		/// </summary>
		protected override void ClearItems()
		{
			/* Clear an alternate image list */
			base.ClearItems();

			/* Clear a join object list */
			cosArray.Clear();
		}
	}
}
