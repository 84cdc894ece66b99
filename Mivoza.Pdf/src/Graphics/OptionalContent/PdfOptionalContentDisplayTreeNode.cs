using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// Represents a node in the display tree of optional content of the document.
	/// </summary>
	public class PdfOptionalContentDisplayTreeNode
	{
		private string mLabel;
		private PdfOptionalContentGroup mGroup;
		private PdfOptionalContentDisplayTreeNodeCollection mNodes;

		/// <summary>
		/// Initializes new instance of PdfOptionalContentDisplayTreeNode class.
		/// </summary>
		public PdfOptionalContentDisplayTreeNode(PdfOptionalContentGroup group)
		{
			Group = group;
			mLabel = null;
			mNodes = new PdfOptionalContentDisplayTreeNodeCollection();
		}

		/// <summary>
		/// Initializes new instance of PdfOptionalContentDisplayTreeNode class.
		/// </summary>
		public PdfOptionalContentDisplayTreeNode(string label)
		{
			Label = label;
			mGroup = null;
			mNodes = new PdfOptionalContentDisplayTreeNodeCollection();
		}

		/// <summary>
		/// Gets or sets text description for the particular node in the display tree.
		/// </summary>
		public string Label
		{
			get
			{
				return mLabel;
			}
			// A node holds either a label or a group, never both, so setting one clears the other.
			set
			{
				if (value == null)
					throw new ArgumentNullException("Label");

				mLabel = value;
				mGroup = null;
			}
		}

		/// <summary>
		/// Gets or sets the optional content group referenced by this display tree node.
		/// </summary>
		public PdfOptionalContentGroup Group
		{
			get
			{
				return mGroup;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("Group");

				mGroup = value;
				mLabel = null;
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
			internal set
			{
				mNodes = value;
			}
		}

		/// <summary>
		/// A group node writes the group followed by a child array, if it has children. A label
		/// node with children writes one array that starts with the label string. A label node
		/// without children writes just the string.
		/// </summary>
		internal PdfCosArray ToCosArray()
		{
			PdfCosArray cosResult = new PdfCosArray();
			if (mGroup != null)
			{
				cosResult.Add(mGroup.CosDictionary);
				if (mNodes.Count > 0)
				{
					// Children are nested as one array right after the group, matching how the
					// reader attaches a following array to the node before it.
					cosResult.Add(mNodes.ToCosArray());
				}
			}
			else if (mNodes.Count > 0)
			{
				PdfCosArray parentNode = new PdfCosArray();
				parentNode.Add(new PdfCosString(mLabel));

                PdfCosArray tempNodes = mNodes.ToCosArray();
				for (int i = 0; i < tempNodes.Length; i++)
				{
					parentNode.Add(tempNodes[i]);
				}
				cosResult.Add(parentNode);
			}
			else
			{
				cosResult.Add(new PdfCosString(mLabel));
			}

			return cosResult;
		}
	}
}
