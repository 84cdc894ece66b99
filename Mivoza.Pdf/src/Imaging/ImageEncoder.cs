using System;
using System.ComponentModel;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Imaging
{
	/// <summary>
	/// When overriden in derived class encodes a bitmap image.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ImageEncoder
	{
		/// <summary>
		/// Initializes a new instance of <see cref="ImageEncoder"/> class.
		/// </summary>
		/// <param name="width">The width. </param>
		/// <param name="height">The height. </param>
		/// <param name="input">The input stream. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ImageEncoder(int width, int height, PdfStream input)
		{
			this.width = width;
			this.height = height;

			this.input = input;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ImageEncoder"/> class.
		/// </summary>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="imageDataProvider">Provider of the image data.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ImageEncoder(int width, int height, IImageDataProvider imageDataProvider)
		{
			this.width = width;
			this.height = height;
			this.imageDataProvider = imageDataProvider;
		}

		/// <summary>
		/// Gets or sets image width.
		/// </summary>
		/// <returns>A System.Int32 value.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value;
			}
		}

		/// <summary>
		/// Gets or sets image height.
		/// </summary>
		/// <returns>A System.Int32 value.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Height
		{
			get
			{
				return this.height;
			}
			set
			{
				this.height = value;
			}
		}

		/// <summary>
		/// Gets or sets bits per component.
		/// </summary>
		/// <returns>A System.Int32 value.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int BitsPerComponent
		{
			get
			{
				// Never set by either constructor, so it is 0 until assigned.
				return this.bitsPerComponent;
			}
			set
			{
				this.bitsPerComponent = value;
			}
		}

		/// <summary>
		/// Gets or sets the input stream.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfStream Input
		{
			get
			{
				return this.input;
			}
			set
			{
				this.input = value;
			}
		}

		/// <summary>
		/// When overridden in derived class Encodes specified bitmap.
		/// </summary>
		/// <param name="outputStream">The output stream. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void Encode(Stream outputStream)
		{
		}

		#region Fields

		/// <summary>
		/// The input stream.
		/// </summary>
		protected PdfStream input;

		/// <summary>
		/// Image width.
		/// </summary>
		protected int width;

		/// <summary>
		/// Image height.
		/// </summary>
		protected int height;

		/// <summary>
		/// Number of bits per component.
		/// </summary>
		protected int bitsPerComponent;

		/// <summary>
		/// The image data provider.
		/// </summary>
		protected IImageDataProvider imageDataProvider;

		#endregion // Fields
	}
}
