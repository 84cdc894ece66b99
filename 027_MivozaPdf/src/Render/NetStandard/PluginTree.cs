using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Data for the current supported graphics state parameters
	/// </summary>
	internal class PluginTree
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PluginTree"/> class.
		/// </summary>
		internal PluginTree()
		{
			blendMode = PdfBlendMode.Normal;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PluginTree"/> class.
		/// </summary>
		internal PluginTree(PluginTree value)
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
