using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Data for the current supported graphics state parameters
	/// </summary>
	internal class DrawingState
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DrawingState"/> class.
		/// </summary>
		internal DrawingState()
		{
			blendMode = PdfBlendMode.Normal;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DrawingState"/> class.
		/// </summary>
		internal DrawingState(DrawingState value)
		{
			clipState = new ClipState(value.clipState);
			blendMode = value.blendMode;
		}

		internal string name;

		/// <summary>
		/// Clipping region and soft mask.
		/// </summary>
		internal ClipState clipState;

		/// <summary>
		/// Blend mode
		/// </summary>
		internal PdfBlendMode blendMode;

	}
}
