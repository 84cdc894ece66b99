/*
 * Walks a content stream and collects a PdfVisualImage for every image it paints: named image
 * XObjects, images inside form XObjects, and inline images. HandleOperator keeps its own stack of
 * graphics states for the save, restore and matrix operators. Each image's corners are therefore
 * the unit square mapped through the current transformation matrix. Form XObjects are parsed by a
 * child parser that shares the activeForms list, and its images are appended to this parser's list
 * once the child's run finishes.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
	class ImageExtractionParser : PdfContentParser
	{
		/// <summary>
		/// When true, image XObjects are fully decoded through the image decoder; when false, only
		/// their dictionary entries and the stream itself are kept.
		/// </summary>
		bool decodeImages;
		List<PdfVisualImage> images;
		/// <summary>
		/// Form streams currently being parsed on this branch. Child parsers receive the same list
		/// instance, so a form that paints itself directly or through other forms is skipped rather
		/// than entered again.
		/// </summary>
		List<PdfCosStream> activeForms = new List<PdfCosStream>();

		internal ImageExtractionParser(PdfContentStreamContainer pdfDocument, byte[] workBuffer)
			: base(pdfDocument, workBuffer)
		{
			images = new List<PdfVisualImage>();
		}

		internal ImageExtractionParser(PdfContentStreamContainer pdfDocument, PdfGraphicsState graphicsState, byte[] workBuffer)
			: base(pdfDocument, graphicsState, workBuffer)
		{
			images = new List<PdfVisualImage>();
		}

		internal bool DecodeImages
		{
			get
			{
				return decodeImages;
			}

			set
			{
				decodeImages = value;
			}
		}

		internal List<PdfVisualImage> Images
		{
			get
			{
				return images;
			}
		}

		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			if (op == PdfContentStreamOperatorType.SaveGraphicsState)
			{
				// The pushed state is a copy of the top one, so changes made after the save do not
				// touch the state that the matching restore brings back.
				PdfGraphicsState g = graphicsState.Peek();
				graphicsState.Push(new PdfGraphicsState(g));
			}
			else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
			{
				graphicsState.Pop();
			}
			else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
			{
				// The six matrix operands are read from positions 1 to 6 of doubleOperands. The
				// matrix is multiplied into the top state's CTM in place.
				PdfMatrix m = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
				graphicsState.Peek().CTM.Multiply(m);
			}
			else if (op == PdfContentStreamOperatorType.DisplayXObject)
			{
				PdfCosName name = objectOperands[0] as PdfCosName;
				// The name is looked up among the XObject resources of the current context. A name
				// that resolves to nothing, or to something other than a stream, is ignored.
				PdfCosStream xObject = PdfContentStreamContainer.FindResource(context as PdfCosDictionary, PdfNames.XObject, name) as PdfCosStream;

				if (xObject != null)
				{
					PdfGraphicsState g = graphicsState.Peek();
					string xObjectSubType = xObject.GetString("/Subtype", "");

					if (xObjectSubType == "/Image")
					{
						PdfVisualImage image = null;

						if (decodeImages)
						{
							image = Imaging.PdfImageDecoder.Decode(xObject, false, true, false, null);
						}
						else
						{
							// Without decoding, the image carries only the dictionary values and
							// the raw stream, so no pixel data is produced here.
							image = new PdfVisualImage();
							image.BitsPerComponent = xObject.GetInt(PdfNames.BitsPerComponent, 0);
							PdfCosObject csName = xObject[PdfNames.ColorSpace];

							if (csName != null)
							{
								image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(csName);
							}

							image.IsImageMask = xObject.GetKeyValueAsBool(PdfNames.ImageMask, false);
							image.CosStream = xObject;
						}

						image.ImageID = name.Value;

						// The corners of the unit square into which images are painted. Mapping
						// them through the CTM gives where the image lands on the page.
						PdfPoint[] corners = new PdfPoint[]
						{
							new PdfPoint(0, 0),
							new PdfPoint(1, 0),
							new PdfPoint(1, 1),
							new PdfPoint(0, 1),
						};

						g.CTM.TransformPoints(corners);
						image.ImageCorners = corners;
						image.Width = xObject.GetInt("/Width", 0);
						image.Height = xObject.GetInt("/Height", 0);

						// DPI is the pixel count per 72 display units. For example, Width 600 over
						// DisplayWidth 144 gives 300. A zero display size leaves the DPI unset
						// instead of dividing by zero.
						if (image.DisplayWidth != 0)
						{
							image.DpiX = image.Width * 72 / image.DisplayWidth;
						}

						if (image.DisplayHeight != 0)
						{
							image.DpiY = image.Height * 72 / image.DisplayHeight;
						}
						// A mask decoded along with the image gets the same display size, and its
						// own DPI computed from its own pixel dimensions.
						if (image.Mask != null)
						{
							image.Mask.DisplayWidth = image.DisplayWidth;
							image.Mask.DisplayHeight = image.DisplayHeight;
							image.ImageCorners = corners;
							if (image.Mask.DisplayWidth != 0)
							{
								image.Mask.DpiX = image.Mask.Width * 72 / image.Mask.DisplayWidth;
							}

							if (image.Mask.DisplayHeight != 0)
							{
								image.Mask.DpiY = image.Mask.Height * 72 / image.Mask.DisplayHeight;
							}
						}

						images.Add(image);
					}
					else if (xObjectSubType == "/Form" && !activeForms.Exists(s => ReferenceEquals(s, xObject)))
					{
						// Only forms not already on activeForms reach this point. A /Matrix entry
						// is applied to a copy of the state, so the caller's CTM is left
						// unchanged.
						PdfCosArray matrix = xObject[PdfNames.Matrix] as PdfCosArray;

						if (matrix != null)
						{
							PdfMatrix m = new PdfMatrix(matrix.GetDoubleArray());
							g = new PdfGraphicsState(g);
							g.CTM.Multiply(m);
						}

						ImageExtractionParser parser = new ImageExtractionParser(contentStreamContainer, g, workBuffer);
						// During the nested parse, the form's /Parent points at the current
						// context and the child parser's Context is the form. The entry is set
						// back to null once the child finishes.
						xObject[PdfNames.Parent] = context as PdfCosDictionary;
						parser.Context = xObject;
						parser.DecodeImages = decodeImages;
						parser.activeForms = activeForms;
						// The form is pushed before its content is parsed and removed afterwards,
						// so activeForms always holds exactly the chain of forms being parsed.
						activeForms.Add(xObject);
						parser.ParseContent(xObject.DecodedStream, false, true);
						activeForms.RemoveAt(activeForms.Count - 1);
						xObject[PdfNames.Parent] = null;

						for (int i = 0; i < parser.Images.Count; i++)
						{
							images.Add(parser.Images[i]);
						}
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginImage)
			{
				// The inline image dictionary is read straight from the content reader. An inline
				// image has no resource name, so its ImageID stays null.
				PdfCosDictionary imageDict = cosReader.ParseDictionary(workBuffer, 0, 0);
				PdfVisualImage image = new PdfVisualImage();
				image.ImageID = null;

				PdfPoint[] corners = new PdfPoint[]
				{
					new PdfPoint(0, 0),
					new PdfPoint(1, 0),
					new PdfPoint(1, 1),
					new PdfPoint(0, 1),
				};

				graphicsState.Peek().CTM.TransformPoints(corners);
				image.ImageCorners = corners;
				// Inline dictionaries may use abbreviated keys, so each value falls back from the
				// full key to the short key when the full one reads as zero.
				image.Width = imageDict.GetInt("/Width", 0);

				if (image.Width == 0)
				{
					image.Width = imageDict.GetInt("/W", 0);
				}

				image.Height = imageDict.GetInt("/Height", 0);

				if (image.Height == 0)
				{
					image.Height = imageDict.GetInt("/H", 0);
				}

				if (image.DisplayWidth != 0)
				{
					image.DpiX = image.Width * 72 / image.DisplayWidth;
				}

				if (image.DisplayHeight != 0)
				{
					image.DpiY = image.Height * 72 / image.DisplayHeight;
				}

				// One byte after the dictionary is consumed as the separator before the image
				// data. A CR followed by LF consumes both bytes.
				if (cosReader.Stream.ReadByte() == (int)'\r')
				{
					if (cosReader.Stream.Peek() == (int)'\n')
					{
						int b = cosReader.Stream.ReadByte();
					}
				}

				// HandleInlineImage reads the image data. If it returns nothing, the colour space
				// and bits per component come from the dictionary instead, again trying full keys
				// before abbreviations.
				PdfVisualImage tempImage = HandleInlineImage(new PdfContentStreamContainer(context as PdfCosDictionaryContainer), imageDict, decodeImages, null);

				if (tempImage != null)
				{
					image.ImageStream = tempImage.ImageStream;
					image.ColorSpace = tempImage.ColorSpace;
					image.BitsPerComponent = tempImage.BitsPerComponent;
				}
				else
				{
					PdfCosObject csName = imageDict[PdfNames.ColorSpace];

					if (csName == null)
					{
						csName = imageDict["/CS"];
					}

					if (csName != null)
					{
						image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(csName);
					}

					image.BitsPerComponent = imageDict.GetInt(PdfNames.BitsPerComponent, 0);

					if (image.BitsPerComponent == 0)
					{
						image.BitsPerComponent = imageDict.GetInt("/BPC", 0);
					}
				}

				images.Add(image);
			}
		}
	}
}
