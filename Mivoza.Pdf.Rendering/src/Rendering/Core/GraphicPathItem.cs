/*
 * One node of a path's linked list: a command byte, a flat array of x,y pairs and a link to the
 * next node, which a path walks to transform or print its items.
 */
using System.ComponentModel;
using System.Text;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering;
namespace Mivoza.Pdf.Rendering.Core
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicPathItem
	{

		byte _itemCommand;
		double[] _points;
		GraphicPathItem _next;
		internal const int MoveTo = 0;
		internal const int LineTo = 16;
		internal const int CurveTo = 32;
		internal const int CurveToC = 64;
		internal const int CurveToV = 128;
		internal const int CurveToY = 240;

		internal GraphicPathItem()
		{
		}

		/// <summary>
		/// Clones Points but leaves Next null, so the copy is not linked to anything.
		/// </summary>
		internal GraphicPathItem(GraphicPathItem source)
		{
			_itemCommand = source._itemCommand;
			_points = (double[])source.Points.Clone();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte ItemCommand
		{
			get
			{
				return _itemCommand;
			}
			set
			{
				_itemCommand = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] Points
		{
			get
			{
				return _points;
			}
			set
			{
				_points = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicPathItem Next
		{
			get
			{
				return _next;
			}
			set
			{
				_next = value;
			}
		}

		/// <summary>
		/// Maps each pair through the affine matrix as x' = M11*x + M21*y + TX and y' = M12*x +
		/// M22*y + TY, reading both originals before writing. With M11 = M22 = 2 and TX = 5, (1,1)
		/// becomes (7,2).
		/// </summary>
		internal void Transform(PdfMatrix ctm)
		{
			if (_points != null)
			{
				double origX, origY;
				for (int i = 0; i < _points.Length - 1; i += 2)
				{

					origX = ctm.M11 * _points[i] + ctm.M21 * _points[i + 1] + ctm.TX;
					origY = ctm.M12 * _points[i] + ctm.M22 * _points[i + 1] + ctm.TY;
					_points[i] = origX;
					_points[i + 1] = origY;
				}
			}
		}

		/// <summary>
		/// Writes each value with up to six decimals, then the command byte unless it is 255.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sbr = new StringBuilder();
			for (int i = 0; i < _points.Length; i++)
			{
				sbr.AppendFormat("{0:0.######} ", _points[i]);
			}
			if (_itemCommand != 255) sbr.Append(_itemCommand);
			return sbr.ToString();
		}
	} // class GraphicPathItem
} // namespace
