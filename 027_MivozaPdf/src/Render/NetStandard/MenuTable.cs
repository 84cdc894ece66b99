using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Base class for image samplers. Its fields hold the image, the matrix stepper, the global
	/// alpha and a pixel-centre offset.
	/// </summary>
	internal class MenuTable
	{
		internal MenuTable(PdfVisualImage image, PackageToken mapper, byte alpha)
		{
			this.rootData = image;
			this.lockDisposed = mapper;
			this.idList = alpha;
			// A 0.5 offset samples at pixel centres. 128 is half a pixel in 8.8 fixed point and is
			// subtracted before bilinear interpolation.
			this.lockCollection = (this.managerID = 0.5);
			this.rootNode = (this.activeUserData = 128);
		}

		internal PackageToken GenerateBuilder
		{
			get
			{
				return this.lockDisposed;
			}
			set
			{
				this.lockDisposed = value;
			}
		}

		internal PdfVisualImage ConnectDockingPane
		{
			get
			{
				return this.rootData;
			}
		}

		internal virtual void ReduceForm()
		{
		}

		internal virtual void QuoteReference(int[] pixels, int offset, int x, int y, int count)
		{
		}

		/// <summary>
		/// 256 is one pixel in 8.8 fixed point, 8 is the number of fraction bits and 255 is the
		/// fraction mask.
		/// </summary>
		protected const int urlHandle = 256;

		protected const int containerInitialized = 8;

		protected const int generatorCount = 255;

		protected PackageToken lockDisposed;

		protected PdfVisualImage rootData;

		protected int rootNode;

		protected int activeUserData;

		protected double lockCollection;

		protected double managerID;

		protected int windowInstance;

		protected byte idList;
	}
}
