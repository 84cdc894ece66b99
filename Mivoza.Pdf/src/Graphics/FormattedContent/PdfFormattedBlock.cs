using Mivoza.Pdf.Actions;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
	/// <summary>
	/// Base class for the blocks that make up a formatted paragraph.
	/// </summary>
	public abstract class PdfFormattedBlock
	{
		/// <summary>
		/// The action run when the block is clicked.
		/// </summary>
		protected PdfAction action;

		private PdfStructureElement structureElement;
		private bool bullet;

		/// <summary>
		/// Gets or sets the action run when the block is clicked (a link around the block).
		/// </summary>
		public PdfAction Action
		{
			get { return action; }
			set { action = value; }
		}

		/// <summary>
		/// Gets or sets the logical structure element that contains the block.
		/// </summary>
		public PdfStructureElement StructureElement
		{
			get { return structureElement; }
			set { structureElement = value; }
		}

		/// <summary>
		/// True when the block is the bullet of a paragraph.
		/// </summary>
		internal bool IsBullet
		{
			get { return bullet; }
			set { bullet = value; }
		}

		/// <summary>
		/// The line height the block needs.
		/// </summary>
		internal virtual double LineHeight
		{
			get { return 0; }
		}

		/// <summary>
		/// The height of the block above the baseline.
		/// </summary>
		internal virtual double HeightAboveBaseline
		{
			get { return 0; }
		}

		/// <summary>
		/// The width of the block.
		/// </summary>
		internal virtual double Width
		{
			get { return 0; }
		}

		/// <summary>
		/// The width the block is stretched to in a justified line.
		/// </summary>
		internal virtual double JustifiedWidth
		{
			get { return 0; }
			set { }
		}

		/// <summary>
		/// True when the block holds a space that a justified line can stretch.
		/// </summary>
		internal virtual bool HasSpace
		{
			get { return false; }
		}

		/// <summary>
		/// True when the next block can be merged into this one.
		/// </summary>
		internal virtual bool CanMerge(PdfFormattedBlock nextBlock)
		{
			return false;
		}

		/// <summary>
		/// Merges the block into this one.
		/// </summary>
		internal virtual void Merge(PdfFormattedBlock block)
		{
		}
	}
}
