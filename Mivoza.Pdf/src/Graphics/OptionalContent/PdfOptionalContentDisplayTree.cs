/*
 * Turns the order array of an optional content configuration into a tree of display nodes, and
 * back into a cos array. Entries are read in sequence. A dictionary that resolves to a known
 * group, or a string label, becomes a new top-level node and the current parent. A nested array
 * becomes the child collection of that parent.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// Represents the display tree of cos objects in pdf content.
	/// </summary>
	public class PdfOptionalContentDisplayTree
	{
		private PdfOptionalContentDisplayTreeNodeCollection mNodes;

		/// <summary>
		/// Initializes new instance of PdfOptionalContentDisplayTree class.
		/// </summary>
		public PdfOptionalContentDisplayTree()
		{
			mNodes = new PdfOptionalContentDisplayTreeNodeCollection();
		}

		internal PdfOptionalContentDisplayTree(PdfCosArray cosOrderArray, PdfOptionalContentGroupList ocgMap)
			: this()
		{
			// Holds the most recently added top-level node, so a following nested array becomes
			// its children. A dictionary that ocgMap cannot resolve leaves it unchanged.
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
						mNodes.Add(parentNode);
					}
				}

				PdfCosString cosLabel = cosOrderArray[i] as PdfCosString;
				if (cosLabel != null)
				{
					parentNode = new PdfOptionalContentDisplayTreeNode(cosLabel.Value);
					mNodes.Add(parentNode);
				}

				PdfCosArray cosNodeArray = cosOrderArray[i] as PdfCosArray;
				if (cosNodeArray != null)
				{
					if (parentNode != null)
					{
						parentNode.Nodes = new PdfOptionalContentDisplayTreeNodeCollection(cosNodeArray, ocgMap);
					}
					else
					{
						// Add node of invalid PdfOptionalContentGroup.
						PdfOptionalContentDisplayTreeNodeCollection tempNodes = new PdfOptionalContentDisplayTreeNodeCollection(cosNodeArray, ocgMap);
						if (tempNodes.Count > 0)
						{
							mNodes.Add(tempNodes[0]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the collection of child nodes.
		/// </summary>
		public PdfOptionalContentDisplayTreeNodeCollection Nodes
		{
			get
			{
				return mNodes;
			}
		}

		/// <summary>
		/// The node collection flattens each node's own cos array into a single array.
		/// </summary>
		internal PdfCosArray ToCosArray()
		{
			return mNodes.ToCosArray();
		}
	}
}
