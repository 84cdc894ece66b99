/*
 * Rewrites a content stream operator by operator so ReplaceImage subscribers can swap or delete
 * drawn images. For each image XObject operator, TransformOperator looks the image ID up in the
 * container's Resources/XObject dictionary and decodes the old image if DecodeOldImage is set. It
 * then raises the event and emits the original operator, one for the replacement, or nothing.
 */
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Transforms
{
	using System;
	using System.Collections.Generic;
	using Mivoza.Pdf.Content;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Imaging;

	public class PdfReplaceImageTransform : PdfPageTransform
	{
		private EventHandler<PdfReplaceImageEventArgs> replaceImageHandler;
		private bool decodeOldImage;

		public PdfReplaceImageTransform()
		{
			this.decodeOldImage = false;
		}

		public event EventHandler<PdfReplaceImageEventArgs> ReplaceImage
		{
			add
			{
                // Lock-free add: combine with the current delegate and retry through
                // CompareExchange until no other thread changed the field between the read and the
                // swap.
                EventHandler<PdfReplaceImageEventArgs> commentTimedOutHandler = replaceImageHandler;
                EventHandler<PdfReplaceImageEventArgs> commentModifiedHandler;
				do
				{
                    commentModifiedHandler = commentTimedOutHandler;
                    EventHandler<PdfReplaceImageEventArgs> combinedHandler = (EventHandler<PdfReplaceImageEventArgs>)Delegate.Combine(commentModifiedHandler, value);
                    commentTimedOutHandler = System.Threading.Interlocked.CompareExchange(ref replaceImageHandler, combinedHandler, commentModifiedHandler);
                }
                while ((object)commentTimedOutHandler != (object)commentModifiedHandler);
			}
            
			remove
			{
                EventHandler<PdfReplaceImageEventArgs> commentTimedOutHandler = replaceImageHandler;
                EventHandler<PdfReplaceImageEventArgs> commentModifiedHandler;
                do
                {
                    commentModifiedHandler = commentTimedOutHandler;
                    EventHandler<PdfReplaceImageEventArgs> combinedHandler = (EventHandler<PdfReplaceImageEventArgs>)Delegate.Remove(commentModifiedHandler, value);
                    commentTimedOutHandler = System.Threading.Interlocked.CompareExchange(ref replaceImageHandler, combinedHandler, commentModifiedHandler);
                }
                while ((object)commentTimedOutHandler != (object)commentModifiedHandler);
			}
		}

		public bool DecodeOldImage
		{
			get
			{
				return this.decodeOldImage;
			}

			set
			{
				this.decodeOldImage = value;
			}
		}

		protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
		{
			// Only image XObject draw operators are examined; every other operator, and any image
			// operator lacking Resources or XObject dictionaries, is added unchanged.
			PdfDisplayImageXObjectOperator oldresult = input as PdfDisplayImageXObjectOperator;

			if (oldresult != null)
			{
				PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
				if (resources != null)
				{
					PdfCosDictionary XObjects = resources[PdfNames.XObject] as PdfCosDictionary;
					if (XObjects != null)
					{
						PdfCosStream XObject;
						XObject = XObjects[oldresult.ImageID] as PdfCosStream;

						// An ID with no stream in the XObject dictionary drops the operator,
						// unless a handler supplies a replacement.
						if(XObject == null)
						{
							input = null;
						}

						// Decoding happens only when DecodeOldImage is set and the stream exists;
						// otherwise handlers get a null image.
						PdfVisualImage newBuilder = XObject != null ? this.decodeOldImage ? PdfImageDecoder.DecodeImage(XObject) : null : null;

						if (this.replaceImageHandler != null)
						{
							PdfReplaceImageEventArgs eargs = new PdfReplaceImageEventArgs(newBuilder, oldresult.ImageID);
							this.replaceImageHandler(this, eargs);
							// Nothing changes unless a handler sets UpdateImage; without it the
							// original operator is written back as is.
							if(eargs.UpdateImage)
							{
								if(eargs.NewImage != null)
								{
									// Only NewImageID is written, so the old entry stays unless
									// both IDs match.
									XObjects[eargs.NewImageID] = eargs.NewImage.ImageStream;
									input = new PdfDisplayImageXObjectOperator(eargs.NewImageID);
								}
								else
								{
									// UpdateImage without a new image drops the operator and sets
									// the old XObject entry to null.
									input = null;
									XObjects[oldresult.ImageID] = null;
								}
							}
						}
					}
				}
			}

			if(input != null)
			{
				output.Add(input);
			}
		}
	}
}
