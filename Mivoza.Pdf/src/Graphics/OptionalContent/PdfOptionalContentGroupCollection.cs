using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// Represents a collection of optional content in a PdfOptionalContentProperties.
	/// </summary>
	public class PdfOptionalContentGroupCollection : Collection<PdfOptionalContentGroup>
	{
		private bool mAllowChanges;
		private Dictionary<string, PdfOptionalContentGroup> mReferenceStrings;

		internal PdfOptionalContentGroupCollection()
		{
			mAllowChanges = false;
			mReferenceStrings = new Dictionary<string, PdfOptionalContentGroup>();
		}

		/// <summary>
		/// Gets or sets a value indicating whether the optional content group contents may change.
		/// </summary>
		internal bool AllowChanges
		{
			get
			{
				return mAllowChanges;
			}
			set
			{
				mAllowChanges = value;
			}
		}
        
		/// <summary>
		/// Returns null for an unknown reference instead of throwing.
		/// </summary>
		internal PdfOptionalContentGroup this[string reference]
		{
			get
			{
				PdfOptionalContentGroup result = null;
				mReferenceStrings.TryGetValue(reference, out result);

				return result;
			}
		}

		/// <summary>
		/// Add goes through InsertItem, so this throws unless AllowChanges is set. The reference
		/// map is only updated when the add succeeds.
		/// </summary>
		internal void AddWithReference(string reference, PdfOptionalContentGroup value)
		{
			Add(value);
			mReferenceStrings[reference] = value;
		}

		/// <summary>
		/// Inserts an element into the 
		/// Collection&lt;T&gt; at the
		/// specified index.
		/// </summary>
		/// <param name="index">
		/// The zero-based index at which item should be inserted.
		/// </param>
		/// <param name="item">
		/// The object to insert.
		/// </param>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// index is less than zero- or -index is
		/// greater than System.Collections.Generic.Collection<t>.Count.
		/// </t></exception>
		protected override void InsertItem(int index, PdfOptionalContentGroup item)
		{
			if (!mAllowChanges)
			{
				throw new InvalidOperationException("Optional content groups cannot be inserted in the collection.");
			}

			base.InsertItem(index, item);
		}

		/// <summary>
		/// Replaces the element at the specified index.
		/// </summary>
		/// <param name="index">
		/// The zero-based index of the element to replace.
		/// </param>
		/// <param name="item">
		/// The new value for the element at the specified index.
		/// </param>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// index in less than zero.-or-index is greater than System.Collections.ObjectModel.Collection<t>.Count.
		/// </t></exception>
		protected override void SetItem(int index, PdfOptionalContentGroup item)
		{
			if (!mAllowChanges)
			{
				throw new InvalidOperationException("Optional content groups cannot be inserted in the collection.");
			}

			base.SetItem(index, item);
		}

		/// <summary>
		/// Removes all elements from the 
		/// Collection&lt;T&gt;.
		/// </summary>
		protected override void ClearItems()
		{
			// Both Clear and RemoveItem always throw, whatever AllowChanges is set to.
			throw new InvalidOperationException("Optional content groups cannot be removed.");
		}

		/// <summary>
		/// Removes the element at the specified index of the 
		/// Collection&lt;T&gt;.
		/// </summary>
		/// <param name="index">
		/// The zero-based index of the element to remove.
		/// </param>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// index is less than zero.-or-index is greater than or equal to
		/// <see cref="P:System.Collections.ObjectModel.Collection`1.Count"/>.
		/// </exception>
		protected override void RemoveItem(int index)
		{
			throw new InvalidOperationException("Optional content groups cannot be removed.");
		}
	}
}
