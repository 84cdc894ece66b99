/*
 * Holds one pattern's rendering settings: bounding box, area, tile spacing, matrix, a fill colour
 * as an int, an optional shading, and a rendering surface with an untyped canvas object for the
 * tile. Every property is a plain field accessor with no checks, and only GetBboxClippedByPage
 * derives a value.
 */
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
namespace Mivoza.Pdf.Rendering.Core
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicPattern
	{

		internal GraphicPattern()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] Bbox
		{
			get
			{
				return _bbox;
			}
			set
			{
				_bbox = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] Area
		{
			get
			{
				return _area;
			}
			set
			{
				_area = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfRenderingSurface Tile
		{
			get
			{
				return _tile;
			}
			set
			{
				_tile = value;
			}
		}

		/// <summary>
		/// Stored as object, so callers must cast it to the type they expect.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object Canvas
		{
			get
			{
				return _tileBitmap;
			}
			set
			{
				_tileBitmap = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicShading Shading
		{
			get
			{
				return _shading;
			}
			set
			{
				_shading = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double XStep
		{
			get
			{
				return _horizontalIncrement;
			}
			set
			{
				_horizontalIncrement = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double YStep
		{
			get
			{
				return _verticalIncrement;
			}
			set
			{
				_verticalIncrement = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfMatrix Matrix
		{
			get
			{
				return _matrix;
			}
			set
			{
				_matrix = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int ArgbFill
		{
			get
			{
				return _argbFill;
			}
			set
			{
				_argbFill = value;
			}
		}

		double[] _bbox;
		double[] _area;
		PdfRenderingSurface _tile;
		object _tileBitmap;
		GraphicShading _shading;
		double _horizontalIncrement;
		double _verticalIncrement;
		PdfMatrix _matrix;
		int _argbFill;

		/// <summary>
		/// Returns a new array, leaving Bbox unchanged; Bbox needs at least four values. Only the
		/// third and fourth are capped, at four times the page's URX and URY: with URX 600, a third
		/// value of 3000 becomes 2400.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] GetBboxClippedByPage(PdfStandardRectangle pageBox)
		{
			double[] res = new double[4];
			res[0] = _bbox[0];
			res[1] = _bbox[1];
			res[2] = _bbox[2];
			if (res[2] > 4 * pageBox.URX) res[2] = 4 * pageBox.URX;
			res[3] = _bbox[3];
			if (res[3] > 4 * pageBox.URY) res[3] = 4 * pageBox.URY;
			return res;
		}

	} // class GraphicPattern
} // namespace
