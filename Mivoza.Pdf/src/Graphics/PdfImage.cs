using System;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Spatial;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Defines a base functionality for all image formats that can be included as an PdfImage object.
	/// </summary>
	public class PdfImage
	{
		private PdfCosStream imageStream; // image object

		private PdfImageOrientation orientation;
		/// <summary>
		/// Protected so loaders can set the field directly without going through the ColorSpace
		/// setter, which would rewrite the dictionary entry.
		/// </summary>
		protected PdfColorSpace colorSpace; // color space of an image

		private PdfImageMask currentMask; // current mask
		private PdfAlternateImageCollection altimages;

        private PdfMeasure measure;
        private PdfPointData pointdata;

		private PdfStructureElement structelement;

		/// <summary>
		/// Every image starts as a stream dictionary with Subtype Image and TopLeft orientation;
		/// loaders may replace the whole stream afterwards.
		/// </summary>
		internal PdfImage()
		{
			/*
			 * Initialize an image
			 */

			/* Create image dictionary */
			imageStream=new PdfCosStream();

			/* Set image subtype to image */
			imageStream[PdfNames.Subtype]=PdfNames.Image;

			/* Defualt orientation value */
			orientation=PdfImageOrientation .TopLeft ;
		}

		/// <summary>
		/// Gets or sets an internal image stream.
		/// </summary>
		internal PdfCosStream ImageStream
		{
			get
			{
				return imageStream;
			}
			set
			{
				imageStream=value;
			}
		}

		/// <summary>
		/// Gets or sets an image orientation.
		/// </summary>
		public PdfImageOrientation Orientation
		{
			get
			{
				return orientation;
			}
			internal set
			{
				orientation=value;
			}
		}

		/// <summary>
		/// Gets the image logical width.
		/// </summary>
		public int LogicalWidth
		{
			get
			{
				// The four Left and Right orientations are rotated a quarter turn, so width and
				// height swap; for example a 640x480 image with RightTop reports logical width
				// 480.
				switch(orientation )
				{
					case PdfImageOrientation.TopRight:
					case PdfImageOrientation.BottomRight:
					case PdfImageOrientation.BottomLeft:
					case PdfImageOrientation.TopLeft:return Width;
					case PdfImageOrientation .LeftTop :
					case PdfImageOrientation.LeftBottom:
					case PdfImageOrientation.RightTop:
					case PdfImageOrientation.RightBottom:return Height;
					default:return Width;
				}
			}
		}

		/// <summary>
		/// Gets the image logical height.
		/// </summary>
		public int LogicalHeight
		{
			get
			{
				switch(orientation)
				{
					case PdfImageOrientation.TopRight:
					case PdfImageOrientation.BottomRight:
					case PdfImageOrientation.BottomLeft:
					case PdfImageOrientation.TopLeft:return Height;
					case PdfImageOrientation .LeftTop :
					case PdfImageOrientation.LeftBottom:
					case PdfImageOrientation.RightTop:
					case PdfImageOrientation.RightBottom:return Width;
					default:return Height;
				}
			}
		}

		/// <summary>
		/// Gets the internal image cos dictionary.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get 	
			{ 
				return imageStream;
			}
		}

		
		/// <summary>
		/// Gets or sets an image width.
		/// </summary>
		public virtual int Width
		{
			get 	
			{ 
				// Missing Width entry reads as 0; the base setter ignores the value, only the
				// format subclasses store it.
				return imageStream.GetInt("/Width", 0);
			}
			set
			{
			}
		}
	
		/// <summary>
		/// Gets or sets an image height.
		/// </summary>
		public virtual int Height
		{
			get 	
			{ 
				return imageStream.GetInt("/Height", 0);
			}
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets an image interpolate modifier. With some exceptions, image data that is supplied 
		/// to the image operator is normally subsampled to the resolution of the output device. 
		/// The purpose of this subsampling is to avoid ugly aliasing artifacts that tend to occur with simpler 
		/// image rendering algorithms. The disadvantage of subsampling is that it may cause the output to be 
		/// blurry, as well as to discard image details that are needed by the application.
		/// </summary>
		public bool Interpolate
		{
			get
			{
				return imageStream.GetBool("/Interpolate", false);
			}
			set
			{
				imageStream[PdfNames.Interpolate] = new PdfCosBoolean(value);
			}
		}

		/// <summary>
		/// Gets or sets an image color space.
		/// </summary>
		/// <remarks>
		/// ImageMask and Mask cannot specify colorspace, set ImageMask attribute to true to ignore color space.
		/// </remarks>
		public PdfColorSpace ColorSpace
		{
			get 	
			{ 
				return colorSpace;
			}
			set
			{
				colorSpace = value;

				if (colorSpace != null)
					ImageStream[PdfNames.ColorSpace] = colorSpace.CosColorSpace;
				else
					ImageStream[PdfNames.ColorSpace]=null;
			}
		}

		/// <summary>
		/// Gets or sets a bits per component number of an image. Option BistPerComponent can be 1,2,4,8,16.
		/// </summary>
		/// <remarks>
		/// ImageMask and Mask cannot specify colorspace, set ImageMask attribute to true to ignore color space.
		/// </remarks>
		public int BitsPerComponent
		{
			get 	
			{ 
				return imageStream.GetInt("/BitsPerComponent", 0);
			}
			set
			{
				switch (value)
				{
					case 1:
					case 2:
					case 4:
					case 8:
					case 16:break;
					default:throw new ArgumentOutOfRangeException("BitsPerComponent","BitsPerComponent must be 1, 2, 4, 8 or 16.");
				}// switch

				imageStream[PdfNames.BitsPerComponent] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets an PdfImage mask.
		/// </summary>
		public PdfImageMask Mask
		{
			get 	
			{ 
				return currentMask;
			}
			set
			{
				// Both Mask and SMask are cleared first so that an image never carries both, and
				// assigning null leaves no mask at all.
				imageStream[PdfNames.Mask]=null;
				imageStream[PdfNames.SMask]=null;

				currentMask=value;

				if (currentMask!=null)
				{
					// If the mask has no generated object yet, neither entry is written even
					// though currentMask still holds the mask.
					PdfCosObject cosMask=currentMask.GetMaskObject();

					/* Check that stream have been generated */
					if (cosMask!=null)
					{
						if (currentMask is PdfSoftMask)
						{
							/* Set soft mask to stream */
							imageStream[PdfNames.SMask] = cosMask;
						}
						else
						{
							PdfCosStream maskStream= cosMask as PdfCosStream;

							// A hard mask stream is forced to ImageMask true with no ColorSpace,
							// since the two cannot coexist; this changes the mask's own stream.
							if (maskStream!=null)
							{
								/* Force image mask flag */
								maskStream[PdfNames.ImageMask]= new PdfCosBoolean(true);

								/* Remove parameter that are ignored for the image masks */
								maskStream[PdfNames.ColorSpace]= null;
							}

							/* Set mask to stream */
							imageStream[PdfNames.Mask] = cosMask;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets an alternate images of an PdfImage.
		/// </summary>
		public PdfAlternateImageCollection AlternateImages
		{
			get 	
			{ 
				return altimages;
			}
			set
			{
				altimages=value;

				// The dictionary stores the collection's live join array, so later adds and
				// removes show up without setting the property again.
				if (altimages == null)
					imageStream[PdfNames.Alternates] = null;
				else
					imageStream[PdfNames.Alternates] = altimages.CosArray;
			}
		}


        /// <summary>
        /// Gets or sets a measure dictionary of an PdfImage.
        /// </summary>
        public PdfMeasure Measure
        {
            get
            {
                return measure;
            }
            set
            {
                measure = value;

                if (measure != null)
                    imageStream[PdfNames.Measure] = measure.CosMeasure;
                else
                    imageStream[PdfNames.Measure] = null;
            }
        }

		/// <summary>
		/// Gets or sets an PointData dictionary of an PdfImage.
		/// </summary>
		public PdfPointData PointData 
		{
			get 	
			{ 
				return pointdata;
			}
			set
			{
				pointdata=value;

				if (pointdata!=null)
					imageStream[PdfNames.PtData]=pointdata.CosPointData;
				else
					imageStream[PdfNames.PtData]=null;
			}
		}

		/// <summary>
		/// Gets or sets a structure element to which image belongs to.
		/// </summary>
		public PdfStructureElement StructureElement 
		{
			get 	
			{ 
				return structelement;
			}
			set
			{
				structelement=value;
			}
		}


		/// <summary>
		/// Creates a PdfImage from a stream.
		/// </summary>
		/// <param name="stream">Stream that contains image to load.</param>
		/// <returns>PdfImage that was created from stream.</returns>
		public static PdfImage Load(Stream stream)
		{
			// Detection order matters: each check reads from the current position and rewinds.
			// Returns null when no format matches.
			PdfImage pdfimage = null;

			/* Check Gif image */
			if (PdfGifImage.IsGif(stream)==true)
				pdfimage = new PdfGifImage(stream,0);

			/* Check Jpeg image */
			else if (PdfJpegImage.IsJpeg(stream) == true)
				pdfimage = new PdfJpegImage(stream);

			/* Check Jpeg2000 image */
			else if (PdfJpeg2000Image.IsJpeg2000(stream)==true)
				pdfimage = new PdfJpeg2000Image (stream);

			/* Check Png image */
			else if (PdfPngImage.IsPngImage(stream)==true)
				pdfimage = new PdfPngImage(stream);

			/* Check Tiff image */
			else if (PdfTiffImage.IsTiffImage(stream)==true)
				pdfimage = new PdfTiffImage(stream);

			/* Check Bmp image */
			else if (PdfBmpImage.IsBmp(stream)==true)
				pdfimage = new PdfBmpImage(stream);

			return pdfimage;
		}

		
		/// <summary>
		/// Loads an image from a file.
		/// </summary>
		/// <param name="fileName">Image file to load.</param>
		public static PdfImage Load(string fileName)
		{
			/* Create Stream and read file */
			using(Stream inStream=File.OpenRead(fileName))
			{
				/* Load Image from stream */
				return PdfImage.Load(inStream);
			}
		}

		/// <summary>
		/// Applies a filter to an image.
		/// </summary>
		/// <param name="pdfFilter">Pdf filter to apply.</param>
		public virtual void ApplyFilter(PdfFilterType pdfFilter)
		{
			PdfCosName filterName = null;

			/* Set internal image stream position to the first bit */
			imageStream.InternalStream.Position=0;

			switch (pdfFilter)
			{
				/* Create flate decode filter applying construct */
				case PdfFilterType.FlateDecode:
					filterName=PdfNames.FlateDecode;							
					imageStream.InternalStream = Filter.Compress(imageStream.InternalStream);
					break;

				/* Create LZW decode filter apply construct */
				case PdfFilterType.LZWDecode:
					filterName=PdfNames.LZWDecode;				
					LzwFilter lzwFilter = new LzwFilter(new PdfCosDictionary());
					PdfBlockStream encodedStream = new PdfBlockStream();
					lzwFilter.Encode(imageStream.InternalStream, encodedStream);
					imageStream.InternalStream = encodedStream;
					break;
			}

			// A single Filter name is promoted to an array so the new filter can be prepended; the
			// newest encoding must be first in the list because it is undone first.
			PdfCosArray filterArray = imageStream[PdfNames.Filter] as PdfCosArray;

			if (filterArray == null)
			{
				filterArray = new PdfCosArray();

				PdfCosName nameObject = imageStream[PdfNames.Filter] as PdfCosName;

				if (nameObject != null)
					filterArray.Add(nameObject);

				imageStream[PdfNames.Filter] = filterArray;
			}

			// For any filter type other than the two cases, filterName stays null and a null is
			// still inserted.
			filterArray.Insert(0, filterName);
		}
	}
}
