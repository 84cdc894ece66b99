/*
 * Keeps a list of groups in step with a cos array of their dictionaries, applying every insert,
 * replace, remove and clear to both. Loading from an OCProperties dictionary uses its OCGs array,
 * creating and storing an empty one if absent, and wraps each dictionary entry in a new group.
 * GetOptionalContentGroupForCosObject finds a cos object's position in the array and returns the
 * group at that same position.
 */
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
	internal class PdfOptionalContentGroupList : Collection<PdfOptionalContentGroup>
	{
		private PdfCosArray mCosOCGArray;

		internal PdfOptionalContentGroupList()
			: base()
		{
			mCosOCGArray = new PdfCosArray();
		}

		internal PdfOptionalContentGroupList(PdfCosDictionary cosOCPropertiesDictionary)
			: base()
		{
			mCosOCGArray = cosOCPropertiesDictionary[PdfNames.OCGs] as PdfCosArray;
			if (mCosOCGArray == null)
			{
				mCosOCGArray = new PdfCosArray();
				cosOCPropertiesDictionary[PdfNames.OCGs] = mCosOCGArray;
			}

			for (int i = 0; i < mCosOCGArray.Length; i++)
			{
				// Entries that are not dictionaries get no group.
				PdfCosDictionary cosOCGDictionary = mCosOCGArray[i] as PdfCosDictionary;
				if (cosOCGDictionary != null)
				{
					PdfOptionalContentGroup optionalContentGroup = new PdfOptionalContentGroup(cosOCGDictionary);
					// Calls the base directly because the dictionary is already in the array and
					// must not be inserted again.
					base.InsertItem(Count, optionalContentGroup);
				}
			}
		}

		internal PdfCosArray CosOCGArray
		{
			get
			{
				return mCosOCGArray;
			}
			set
			{
				mCosOCGArray = value;
			}
		}

		protected override void InsertItem(int index, PdfOptionalContentGroup newItem)
		{
			// A group already in the list is not added twice. The array check below runs
			// regardless, so its dictionary is still added if missing.
			if (IndexOf(newItem) == -1)
			{
				// Do not add the same OCG twice.
				base.InsertItem(index, newItem);
			}

			if (mCosOCGArray.IndexOf(newItem.CosDictionary) == -1)
			{
				// Make sure that the cos object is not already in array.
				if (index > mCosOCGArray.Length)
				{
					mCosOCGArray.Add(newItem.CosDictionary);
				}
				else
				{
					mCosOCGArray.Insert(index, newItem.CosDictionary);
				}
			}
		}

		protected override void SetItem(int index, PdfOptionalContentGroup newItem)
		{
			base.SetItem(index, newItem);
			mCosOCGArray[index] = newItem.CosDictionary;
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			mCosOCGArray.RemoveAt(index);
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			mCosOCGArray.Clear();
		}

		internal PdfOptionalContentGroup GetOptionalContentGroupForCosObject(PdfCosObject cosOCG)
		{
			PdfOptionalContentGroup optionalContentGroup = null;

			// Matches by position in the cos array and returns the list item at the same index.
			int indexOf = mCosOCGArray.IndexOf(cosOCG);
			if (indexOf != -1)
			{
				optionalContentGroup = this[indexOf];
			}

			return optionalContentGroup;
		}
	}
}
