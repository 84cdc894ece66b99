using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// Represents a collection of child nodes contained in the PdfOptionalContentDisplayTree.
	/// </summary>
	public class PdfOptionalContentDisplayTreeNodeCollection : Collection<PdfOptionalContentDisplayTreeNode>
	{
		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.OptionalContent.PdfOptionalContentDisplayTreeNodeCollection class.
		/// </summary>
		public PdfOptionalContentDisplayTreeNodeCollection()
		{
		}

		/// <summary>
		/// Reads one Order sub-array. A string at index 0 names the parent, and the rest of the
		/// items are added under it instead of at this level.
		/// </summary>
		internal PdfOptionalContentDisplayTreeNodeCollection(PdfCosArray cosOrderArray, PdfOptionalContentGroupList ocgMap)
		{
			PdfOptionalContentDisplayTreeNodeCollection nodes = this;
			PdfOptionalContentDisplayTreeNode parentNode = null;
			for (int i = 0; i < cosOrderArray.Length; i++)
			{
				PdfCosDictionaryContainer cosOCG = cosOrderArray[i] as PdfCosDictionaryContainer;
				if (cosOCG != null)
				{
					PdfOptionalContentGroup optionalContentGroup = ocgMap.GetOptionalContentGroupForCosObject(cosOCG);
					if (optionalContentGroup != null)
					{
						parentNode = new PdfOptionalContentDisplayTreeNode(optionalContentGroup);
						nodes.Add(parentNode);
					}
				}

				PdfCosString cosLabel = cosOrderArray[i] as PdfCosString;
				if (cosLabel != null)
				{
					parentNode = new PdfOptionalContentDisplayTreeNode(cosLabel.Value);
					nodes.Add(parentNode);
					// Only a label in the first position is a parent; labels later in the array
					// stay plain siblings.
					if (i == 0)
					{
						// First item in array is the parent.
						nodes = parentNode.Nodes;
					}
				}

				PdfCosArray cosNodeArray = cosOrderArray[i] as PdfCosArray;
				// A nested array replaces the children of the node just before it. With no node
				// before it, the array is dropped.
				if (cosNodeArray != null && parentNode != null)
				{
					parentNode.Nodes = new PdfOptionalContentDisplayTreeNodeCollection(cosNodeArray, ocgMap);
				}
			}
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
		protected override void InsertItem(int index, PdfOptionalContentDisplayTreeNode newItem)
		{
			// Duplicates are found by reference equality, so adding the same node object twice is
			// ignored, but two equal nodes are both kept.
			if (IndexOf(newItem) == -1)
			{
				// Do not add the same node twice!
				base.InsertItem(index, newItem);
			}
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
		protected override void SetItem(int index, PdfOptionalContentDisplayTreeNode newItem)
		{
			base.SetItem(index, newItem);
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
			base.RemoveItem(index);
		}

		/// <summary>
		/// Removes all elements from the 
		/// Collection&lt;T&gt;.
		/// </summary>
		protected override void ClearItems()
		{
			base.ClearItems();
		}

		internal PdfCosArray ToCosArray()
		{
			PdfCosArray nodes = new PdfCosArray();
			for (int i = 0; i < Count; i++)
			{
                // Each node returns its entries unwrapped, so they are spliced in here to keep the
                // array flat.
                PdfCosArray tempNodes = this[i].ToCosArray();
				for (int j = 0; j < tempNodes.Length; j++)
				{
					nodes.Add(tempNodes[j]);
				}
			}

			return nodes;
		}
	}
}
