/*
 * One entry of a singly linked list of render commands, carrying the command and the item to draw
 * together with the matrices, colour state, pattern, stroke settings, blend mode, soft mask, flags
 * and bounding box used to draw it. All state lives in public fields that callers set directly.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using Mivoza.Pdf.Graphics;
namespace Mivoza.Pdf.Rendering.Core
{
	[DebuggerDisplay("{Command}")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfRenderNode
	{

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfRenderCommand Command;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object DisplayItem;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfMatrix RenderingMatrix;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfMatrix CTM;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfColorSpace ColorSpace;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] Color;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public double Alpha;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicPattern Pattern;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StrokeContext StrokeCtx;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfBlendMode BlendMode;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicSoftMask SoftMask;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public uint Flags;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public double LLX;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public double LLY;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public double URX;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public double URY;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfRenderNode Next;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfRenderNode(PdfRenderCommand command)
		{
			this.Command = command;
			Flags = 0;
			// The defaults bound an open box, lower-left at -999999 and upper-right at 999999, the
			// reverse of the start values GraphicPath.GetBounds uses.
			LLX = -999999;
			LLY = -999999;
			URX = 999999;
			URY = 999999;
		}

		/// <summary>
		/// Shallow copy: the Color array and the Pattern and DisplayItem references are shared with
		/// the source, so changing one node's colour values changes both; Next is not copied,
		/// leaving the copy unlinked.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfRenderNode(PdfRenderNode source)
		{
			Command = source.Command;
			DisplayItem = source.DisplayItem;
			RenderingMatrix = source.RenderingMatrix;
			CTM = source.CTM;
			ColorSpace = source.ColorSpace;
			Color = source.Color;
			Alpha = source.Alpha;
			Pattern = source.Pattern;
			StrokeCtx = source.StrokeCtx;
			BlendMode = source.BlendMode;
			SoftMask = source.SoftMask;
			Flags = source.Flags;
			LLX = source.LLX;
			LLY = source.LLY;
			URX = source.URX;
			URY = source.URY;
		}
	} // class PdfRenderNode
} // namespace
