using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents 'BI' - Image begin operator.
	/// </summary>
public class PdfBeginImageDataOperator : PdfContentStreamOperator
	{
		private PdfCosDictionary mImageDictionary;
		private PdfCosName mOriginalColorSpaceID;
		private PdfCosObject mOriginalColorSpace;
		private byte[] mImageData;

		/// <summary>
		/// Initializes new instance of PdfBeginImageDataOperator class.
		/// </summary>
		public PdfBeginImageDataOperator()
			: base(PdfContentStreamOperatorType.BeginImageData)
		{
		}

		/// <summary>
		/// Initializes new instance of PdfBeginImageDataOperator class.
		/// </summary>
		public PdfBeginImageDataOperator(PdfCosDictionary imageDictionary, byte[] imageData)
			: base(PdfContentStreamOperatorType.BeginImageData)
		{
			mImageDictionary = imageDictionary;
			mImageData = imageData;
		}

		/// <summary>
		/// Gets or sets the image dictionary.
		/// </summary>
		public PdfCosDictionary ImageDictionary
		{
			get
			{
				return mImageDictionary;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("ImageDictionary");

				mImageDictionary = value;
			}
		}

		/// <summary>
		/// Gets or sets the original color space resource name.
		/// </summary>
		public PdfCosName OriginalColorSpaceID
		{
			get
			{
				return mOriginalColorSpaceID;
			}
			set
			{
				mOriginalColorSpaceID = value;
			}
		}

		/// <summary>
		/// Gets or sets the original indexed color space.
		/// </summary>
		public PdfCosObject OriginalColorSpace
		{
			get
			{
				return mOriginalColorSpace;
			}
			set
			{
				mOriginalColorSpace = value;
			}
		}

		/// <summary>
		/// Gets or sets the image data.
		/// </summary>
		public byte[] ImageData
		{
			get
			{
				return mImageData;
			}
			set
			{
				mImageData = value;
			}
		}

		/// <summary>
		/// Writes an inline image as BI, then key/value lines, then ID, the raw data and EI.
		/// </summary>
		internal override void Write(Stream stream)
		{
			if(mImageDictionary != null)
			{
				// If the color space is still the one that was replaced, the original resource
				// name is put back, so the inline image refers to the named resource.
				if (mImageDictionary[PdfNames.ColorSpace] == mOriginalColorSpace && mOriginalColorSpaceID != null)
				{
					mImageDictionary[PdfNames.ColorSpace] = mOriginalColorSpaceID;
				}

				PdfTokenWriter.WriteText(stream, "BI\n");
				PassThroughSecurityHandler pictures = new PassThroughSecurityHandler();
				// A separate writer context at offset 0 is used so that values are written
				// straight to this stream.
				SaveContext configDictionary = new SaveContext(0, stream, pictures, false);

				foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in mImageDictionary.Entries)
				{
					PdfCosDictionaryContainer keyValuePair = pair.Value as PdfCosDictionaryContainer;
					PdfTokenWriter.WriteText(stream, pair.Key.Value);
					stream.WriteByte(32); // 'space'

					// For image dictionaries, objects can only be references in the dictionary context.
					if (keyValuePair != null)
					{
						// Container values are written as indirect references, "n 0 R", never
						// inline.
						PdfTokenWriter.WriteIntegers(stream, keyValuePair.AssignedObjectNumber);
						PdfTokenWriter.WriteText(stream, "0 R");
					}
					else
					{
						pair.Value.Save(configDictionary, 0);
					}

					stream.WriteByte(10); // 'newline'
				}

				PdfTokenWriter.WriteText(stream, "ID\n");
				// Throws if ImageData is null, even when the dictionary is set.
				stream.Write(mImageData, 0, mImageData.Length);

				// A newline comes before EI so that the closing operator is set apart from the
				// binary data.
				stream.WriteByte(10); // 'newline'
				PdfTokenWriter.WriteText(stream, "EI\n");
			}
		}
	}
}
