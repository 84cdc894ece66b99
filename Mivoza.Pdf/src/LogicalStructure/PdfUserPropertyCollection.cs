/*
 * Keeps a list of PdfUserProperty wrappers in step with a COS array of their dictionaries. Insert,
 * set, remove and clear each change the list first and then apply the same change at the same
 * index to the array, so list position i matches array element i.
 */
using System.Collections.ObjectModel;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
	public class PdfUserPropertyCollection : Collection<PdfUserProperty>
	{
		#region Constructors

		public PdfUserPropertyCollection()
		{
			this.cosArray = new PdfCosArray();
		}

		/// <summary>
		/// Wraps an existing array and lists its property dictionaries; loading calls
		/// base.InsertItem, so they are not written to the array again.
		/// </summary>
		internal PdfUserPropertyCollection(PdfCosArray cosArray)
		{
			this.cosArray = cosArray;

			for (int index = 0; index < cosArray.Length; index++)
			{
				// An element that is not a dictionary still gets a wrapper, holding null, so list
				// positions keep matching array positions.
				base.InsertItem(index, new PdfUserProperty(cosArray[index] as PdfCosDictionary));
			}
		}

		#endregion // Constructors

		#region Methods

		protected override void InsertItem(int index, PdfUserProperty newItem)
		{
			base.InsertItem(index, newItem);

			this.cosArray.Insert(index, newItem.CosDictionary);
		}

		protected override void SetItem(int index, PdfUserProperty newItem)
		{
			base.SetItem(index, newItem);

			this.cosArray[index] = newItem.CosDictionary;
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);

			this.cosArray.RemoveAt(index);
		}

		protected override void ClearItems()
		{
			base.ClearItems();

			this.cosArray.Clear();
		}

		#endregion // Methods

		#region Properties

		internal PdfCosObject CosArray
		{
			// PdfUserProperties stores this array as its P entry.
			get
			{
				return this.cosArray;
			}
		}

		#endregion // Properties

		#region Fields

		private PdfCosArray cosArray;

		#endregion // Fields
	}
}
