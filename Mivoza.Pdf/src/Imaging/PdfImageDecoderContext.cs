using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Imaging
{
	/// <summary>
	/// Specifies image decoder context.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfImageDecoderContext
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of <see cref="PdfImageDecoderContext"/> class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfImageDecoderContext()
		{
			// Starts with an empty buffer rather than null, so readers can take its length without
			// a null check. UseBuffer defaults to false, so the buffer is ignored until enabled.
			this.buffer = new byte[0];
			this.decodeForRendering = false;
			this.decodeForNextGenEngine = false;
			this.decodeForNextGenNativeEngine = false;
			this.decodeToBgra = false;
			this.force32BitImages = false;
			this.nativeJpegSupportAvailable = false;
		}

		#endregion // Constructors

		#region Properties

		/// <summary>
		/// Gets or sets buffer where to store decoded data.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] Buffer
		{
			get
			{
				return this.buffer;
			}
			set
			{
				this.buffer = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating to use <see cref="PdfImageDecoderContext.Buffer"/> for decoded data.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool UseBuffer
		{
			get
			{
				return this.useBuffer;
			}
			set
			{
				this.useBuffer = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating that data should be decoded for rendering purposes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DecodeForRendering
		{
			get
			{
				return this.decodeForRendering;
			}
			set
			{
				this.decodeForRendering = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating that native JPEG support available.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsNativeJpegSupportAvailable
		{
			get
			{
				return this.nativeJpegSupportAvailable;
			}
			set
			{
				this.nativeJpegSupportAvailable = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating to decode for new graphics engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DecodeForNextGenEngine
		{
			get
			{
				return this.decodeForNextGenEngine;
			}
			set
			{
				this.decodeForNextGenEngine = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating that next gen engine using native Windows Imaging component.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DecodeForNextGenNativeEngine
		{
			get
			{
				return this.decodeForNextGenNativeEngine;
			}
			set
			{
				this.decodeForNextGenNativeEngine = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating that image should be decoded into BGRA format.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DecodeToBgra
		{
			get
			{
				return this.decodeToBgra;
			}
			set
			{
				this.decodeToBgra = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating to align stride to 4 bytes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool AlignStrideTo4Bytes
		{
			get
			{
				return this.alignStrideTo4Bytes;
			}
			// When true, each row is padded to a multiple of 4 bytes. Example: width 3 at 3 bytes
			// per pixel gives 9 bytes, padded to 12.
			set
			{
				this.alignStrideTo4Bytes = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating that 32 bit color are used to decode and render transparent images.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Force32BitImages
		{
			get
			{
				return this.force32BitImages;
			}
			set
			{
				this.force32BitImages = value;
			}
		}

		#endregion // Properties

		#region Fields

		private byte[] buffer;

		private bool useBuffer;

		private bool decodeForRendering;

		private bool nativeJpegSupportAvailable;

		private bool decodeForNextGenEngine;

		private bool decodeForNextGenNativeEngine;

		private bool decodeToBgra;

		private bool alignStrideTo4Bytes;

		private bool force32BitImages;

		#endregion // Fields
	}
}
