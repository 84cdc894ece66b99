/*
 * Turns the operators of one content stream into a list of visual objects: paths, images,
 * shadings, text runs and, optionally, wrapped form objects. The base parser calls HandleOperator
 * once per operator. Path operators collect items in currentPath, and painting or clipping
 * operators turn them into one object and start a new path. Every emitted object copies the CTM,
 * alpha values, ExtGState name, current clip, MCID and optional content group in effect. Text
 * operators are relayed to a ColorTextContentParser that shares the context. A Do of a form runs a
 * child parser with the context's Resources swapped to the form and activeForms shared, then
 * merges or wraps its output.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Core;
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
	// Parses PDF content stream operators and generates content for rendering.
	internal class VisualObjectContentParser : PdfContentParser
	{
		/// <summary>
		/// Holds one entry per open BDC or BMC, with the inherited group at the bottom. EMC pops an
		/// entry, so the top is the group for content drawn now.
		/// </summary>
		private Stack<PdfOptionalContentGroup> optionalContentGroups;
		private ColorTextContentParser textParser;
		private List<PdfPathItem> currentPath;
		private List<PdfVisualObject> visualObjects;
		/// <summary>
		/// -1 means no MCID. Once a BDC sets an MCID, it holds until the matching EMC, and nested
		/// BDCs do not replace it.
		/// </summary>
		private int markedContentId;
		/// <summary>
		/// This counts the open marked-content levels since the MCID was set. When it drops back to
		/// zero, the MCID is reset to the value inherited from the parent stream.
		/// </summary>
		private int markedContentDepth;
		/// <summary>
		/// The MCID handed in by the parent stream, restored whenever the marked-content depth
		/// returns to 0.
		/// </summary>
		private int inheritedMarkedContentId;
		/// <summary>
		/// The form streams currently open along this chain of nested Do operators. Child parsers
		/// receive this same list, so a form reached again while it is still open is not entered.
		/// </summary>
		private List<PdfCosStream> activeForms = new List<PdfCosStream>();

		/// <summary>
		/// Starts from a fresh graphics state with no inherited optional content group.
		/// </summary>
		internal VisualObjectContentParser(PdfContentStreamContainer container, int mcid, byte[] buffer)
			: this(new PdfGraphicsState(), container, mcid, null, buffer)
		{
		}

		// initializes new instance of VisualObjectContentParser
		internal VisualObjectContentParser(PdfGraphicsState state, PdfContentStreamContainer container, int mcid, PdfOptionalContentGroup parentGroup, byte[] buffer)
			: base(container, state, buffer)
		{
			visualObjects = new List<PdfVisualObject>();
			// The text parser takes the same MCID here. It is handed the current top state again
			// before each text operator, since q pushes a new state object.
			textParser = new ColorTextContentParser(container, state, mcid, buffer);
			currentPath = new List<PdfPathItem>();
			markedContentId = mcid;
			inheritedMarkedContentId = mcid;
			markedContentDepth = 0;
			optionalContentGroups = new Stack<PdfOptionalContentGroup>();
			// The first entry must be pushed even when it is null. CurrentOptionalContentGroup then returns the
			// inherited group for content that sits outside any BDC.
			optionalContentGroups.Push(parentGroup); // add parent OC membership
		}

		/// <summary>
		/// Null when the parent group was null or when EMC operators have emptied the stack.
		/// </summary>
		internal PdfOptionalContentGroup CurrentOptionalContentGroup
		{
			get
			{
				PdfOptionalContentGroup ocMembership = null;

				if (optionalContentGroups.Count > 0)
				{
					ocMembership = optionalContentGroups.Peek();
				}

				return ocMembership;
			}
		}

		internal List<PdfVisualObject> VisualObjects
		{
			get { return visualObjects; }
		}

		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			// The text parser needs the same context as this parser so it resolves fonts from the
			// current resources. When a form is parsed, the context's Resources is the form's
			// dictionary.
			VisualObjectExtractionContext pdfContainer = context as VisualObjectExtractionContext;
			textParser.Context = pdfContainer;

			// Setter operators change this top entry in place, and a Q pops it together with those
			// changes.
			PdfGraphicsState state = graphicsState.Peek();

			if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList) // BDC operator
			{
				bool isOptionalContent = false;
				PdfOptionalContentGroup group = CurrentOptionalContentGroup;

				if (objectOperands.Count > 0)
				{
					PdfCosName tag = objectOperands[0] as PdfCosName;
					// Only the /OC tag makes the second operand name an optional content group;
					// any other tag keeps the enclosing group.
					isOptionalContent = tag != null && tag.Value == "/OC"; // OCG or OCMD
				}

				// get MCID
				if (objectOperands.Count > 1)
				{
					PdfCosDictionary properties = objectOperands[1] as PdfCosDictionary;
					if (properties != null)
					{
						int mcid = properties.GetInt(PdfNames.MCID, -1);

						if (mcid != -1 && markedContentId == -1) // if MCID is not defined use first defined value, because MCID could be already defined in substream
						{
							markedContentId = mcid;
						}
					}

					PdfCosName propertiesName = objectOperands[1] as PdfCosName;
					if (propertiesName != null && isOptionalContent)
					{
						string groupName = propertiesName.Value;

						group = contentStreamContainer.GetOptionalContentGroup(groupName);
					}
				}

				// Depth counts only levels opened while an MCID is in effect, whether this BDC set
				// it or it was inherited. A BDC that brings no MCID into effect is not counted.
				if (markedContentId != -1)
				{
					markedContentDepth++;
				}

				// A group is pushed for every BDC, even when it is unchanged, so each EMC pops
				// exactly its own entry.
				optionalContentGroups.Push(group);
			}
			else if (op == PdfContentStreamOperatorType.BeginMarkedContent) // BMC operator
			{
				// A BMC inside an MCID level is counted so that its EMC does not end that level
				// early. Example: BDC with MCID 3 (depth 1), BMC (2), EMC (1, still 3), EMC (0,
				// back to the inherited value).
				if (markedContentDepth > 0)
				{
					markedContentDepth++;
				}

				optionalContentGroups.Push(CurrentOptionalContentGroup);
			}
			else if (op == PdfContentStreamOperatorType.EndMarkedContent) // EMC operator
			{
				if (markedContentDepth > 0)
				{
					markedContentDepth--;
				}

				// At depth 0 the inherited MCID is restored. An EMC for an uncounted BDC or BMC
				// does the same.
				if (markedContentDepth == 0)
				{
					markedContentId = inheritedMarkedContentId; // end of marked content
				}

				// Guards against an EMC with no open level. Extra EMC operators can pop the
				// inherited group as well.
				if (optionalContentGroups.Count > 0)
				{
					optionalContentGroups.Pop();
				}
			}
			else if (op == PdfContentStreamOperatorType.SaveGraphicsState)
			{
				// The copy becomes the top, so later setters change it and Q leaves the earlier
				// entry as it was.
				graphicsState.Push(new PdfGraphicsState(state));
			}
			else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
			{
				graphicsState.Pop();
			}
			else if (op == PdfContentStreamOperatorType.SetGraphicsState)
			{
				PdfCosName extGStateName = objectOperands[0] as PdfCosName;

				// The label is kept even when the resource cannot be found.
				state.StateLabel = extGStateName.Value;

				PdfCosDictionary extGState = PdfContentStreamContainer.FindResource((context as VisualObjectExtractionContext).Resources, PdfNames.ExtGState, extGStateName) as PdfCosDictionary;

				if (extGState != null)
				{
					// ca sets the fill alpha and CA the stroke alpha; a missing key keeps the
					// current value.
					state.FillAlpha = extGState.GetKeyValueAsNumber(PdfNames.ca, state.FillAlpha);
					state.StrokeAlpha = extGState.GetKeyValueAsNumber(PdfNames.CA, state.StrokeAlpha);

					try
					{
						string blendName = extGState.GetKeyValueAsString(PdfNames.BM, "/Normal");
						// The leading slash is stripped and the name is matched
						// case-insensitively. A name that does not parse leaves BlendMode
						// unchanged.
						state.BlendMode = (PdfBlendMode)Enum.Parse(typeof(PdfBlendMode), blendName.Substring(1), true);
					}
					catch
					{
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
			{
				HandleConcatenateMatrix(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetLineWidth)
			{
				HandleSetLineWidth(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetLineCap)
			{
				HandleSetLineCap(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetLineJoin)
			{
				HandleSetLineJoin(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetLineDashPattern)
			{
				HandleSetLineDashPattern(state, doubleOperands, objectOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveTo || op == PdfContentStreamOperatorType.LineTo)
			{
				PdfPathItem pathItem = new PdfPathItem((op == PdfContentStreamOperatorType.MoveTo) ? PdfPathItemType.MoveTo : PdfPathItemType.LineTo);
				// Numeric operands are read from index 1. Points are kept in user space and are
				// transformed by the CTM only when the path is painted or clipped.
				pathItem.Points = new[] { new PdfPoint(doubleOperands[1], doubleOperands[2]) };
				currentPath.Add(pathItem);
			}
			else if (op == PdfContentStreamOperatorType.CCurveTo)
			{
				PdfPathItem pathItem = new PdfPathItem(PdfPathItemType.CCurveTo);
				pathItem.Points = new[] { new PdfPoint(doubleOperands[1], doubleOperands[2]), new PdfPoint(doubleOperands[3], doubleOperands[4]), new PdfPoint(doubleOperands[5], doubleOperands[6]) };
				currentPath.Add(pathItem);
			}
			else if (op == PdfContentStreamOperatorType.VCurveTo || op == PdfContentStreamOperatorType.YCurveTo)
			{
				PdfPathItem pathItem = new PdfPathItem((op == PdfContentStreamOperatorType.VCurveTo) ? PdfPathItemType.VCurveTo : PdfPathItemType.YCurveTo);
				pathItem.Points = new[] { new PdfPoint(doubleOperands[1], doubleOperands[2]), new PdfPoint(doubleOperands[3], doubleOperands[4]) };
				currentPath.Add(pathItem);
			}
			else if (op == PdfContentStreamOperatorType.Rectangle)
			{
				PdfPathItem pathItem = new PdfPathItem(PdfPathItemType.Rectangle);
				// re x y w h is stored as two opposite corners: re 10 20 30 40 gives (10,20) and
				// (40,60).
				pathItem.Points = new[] { new PdfPoint(doubleOperands[1], doubleOperands[2]), new PdfPoint(doubleOperands[1] + doubleOperands[3], doubleOperands[2] + doubleOperands[4]) };
				currentPath.Add(pathItem);
			}
			else if (op == PdfContentStreamOperatorType.CloseSubpath)
			{
				PdfPathItem pathItem = new PdfPathItem(PdfPathItemType.CloseSubpath);
				currentPath.Add(pathItem);
			}
			else if (op == PdfContentStreamOperatorType.Stroke)
			{
				StrokePath(state);
			}
			else if (op == PdfContentStreamOperatorType.CloseStroke)
			{
				// Close the subpath then stroke.
				PdfPathItem closeItem = new PdfPathItem(PdfPathItemType.CloseSubpath);
				currentPath.Add(closeItem);
				StrokePath(state);
			}
			else if (op == PdfContentStreamOperatorType.FillNonZero || op == PdfContentStreamOperatorType.FillNonZero2 || op == PdfContentStreamOperatorType.FillOddEven)
			{
				FillPath(state, op);
			}
			else if (op == PdfContentStreamOperatorType.FillNonZeroStroke || op == PdfContentStreamOperatorType.FillEvenOddStroke)
			{
				FillStrokePath(state, op);
			}
			else if (op == PdfContentStreamOperatorType.CloseFillNonZeroStroke || op == PdfContentStreamOperatorType.CloseFillEvenOddStroke)
			{
				// The path is filled after the subpath is closed.
				PdfPathItem closeItem = new PdfPathItem(PdfPathItemType.CloseSubpath);
				currentPath.Add(closeItem);
				FillStrokePath(state, op);
			}
			else if (op == PdfContentStreamOperatorType.EndPath)
			{
				EndPath(state);
			}
			else if (op == PdfContentStreamOperatorType.SetClipNonZero || op == PdfContentStreamOperatorType.SetClipEvenOdd)
			{
				// currentPath is left intact, so the following painting operator or n uses or
				// discards the same path.
				ClipPath(state, op);
			}
			else if (op == PdfContentStreamOperatorType.DisplayXObject) // Do operator
			{
				PdfCosName inCoord = objectOperands[0] as PdfCosName;

				PdfCosStream displayXObject = PdfContentStreamContainer.FindResource(pdfContainer.Resources, PdfNames.XObject, inCoord) as PdfCosStream;

				if (displayXObject != null)
				{
					string subtype = displayXObject.GetString("/Subtype", "");

					if (subtype == "/Image")
					{
						// Without IncludeImageData the image stream is not decoded, and only the
						// metadata set below is kept.
						PdfVisualImage image = pdfContainer.IncludeImageData ? PdfImageDecoder.Decode(displayXObject, false, true, false, null) : new PdfVisualImage();

						image.ImageID = inCoord.Value;

						// An image fills the unit square of its own space, so mapping these
						// corners through the CTM gives where it lands on the page.
						PdfPoint[] corners =
						{
							new PdfPoint(0, 0),
							new PdfPoint(1, 0),
							new PdfPoint(1, 1),
							new PdfPoint(0, 1)
						};

						state.CTM.TransformPoints(corners);

						image.ImageCorners = corners;

						image.Width = displayXObject.GetInt(PdfNames.Width, 0);
						image.Height = displayXObject.GetInt(PdfNames.Height, 0);

						// DPI is pixels per 72 display units: a Width of 600 shown over a
						// DisplayWidth of 144 gives 600*72/144 = 300.
						if (image.DisplayWidth != 0)
						{
							image.DpiX = image.Width*72/image.DisplayWidth;
						}

						if (image.DisplayHeight != 0)
						{
							image.DpiY = image.Height*72/image.DisplayHeight;
						}

						image.BitsPerComponent = displayXObject.GetInt(PdfNames.BitsPerComponent, 0);

						if (displayXObject[PdfNames.ColorSpace] != null)
						{
							image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(displayXObject[PdfNames.ColorSpace]);
						}

						PdfVisualObject imageObject = new PdfImageVisualObject(image, contentStreamContainer);
						// The CTM is copied so that later cm operators do not move an object
						// already emitted. The clip object is assigned by reference.
						imageObject.CTM = new PdfMatrix(state.CTM);
						imageObject.GraphicsState = new PdfVisualObjectGraphicsState();
						imageObject.GraphicsState.ClippingPath = state.PathVisualObject;
						imageObject.GraphicsState.FillAlpha = state.FillAlpha;
						imageObject.GraphicsState.StrokeAlpha = state.StrokeAlpha;
						imageObject.GraphicsState.ExtGStateName = state.StateLabel;
						imageObject.MarkedContentIdentifier = markedContentId;
						imageObject.OptionalContentGroup = CurrentOptionalContentGroup;
						visualObjects.Add(imageObject);
					}
					else if (subtype == "/Form" && !activeForms.Exists(f => ReferenceEquals(f, displayXObject)))
					{
						PdfCosArray matrixArray = displayXObject[PdfNames.Matrix] as PdfCosArray;

						if (matrixArray != null)
						{
							PdfMatrix matrix = new PdfMatrix(matrixArray.GetDoubleArray());

							// The state is copied before the form Matrix is applied, so the entry
							// on this parser's stack keeps its CTM. Without a Matrix, the child
							// parser gets that top entry itself.
							state = new PdfGraphicsState(state);
							state.CTM.Multiply(matrix);
						}

						// The child starts from the current MCID and optional content group and
						// reuses this parser's work buffer.
						VisualObjectContentParser parser = new VisualObjectContentParser(state, new PdfFormXObject(displayXObject), markedContentId, CurrentOptionalContentGroup, workBuffer);

						// The form points at the enclosing resources through /Parent while it is
						// parsed, and the link is cleared afterwards.
						displayXObject[PdfNames.Parent] = pdfContainer.Resources;

						PdfCosDictionary resources = pdfContainer.Resources;
						// Resource lookups through this context now resolve against the form; the
						// saved dictionary is put back once parsing ends.
						pdfContainer.Resources = displayXObject;

						parser.Context = pdfContainer;
						parser.activeForms = activeForms;

						// The form is added before parsing and removed in finally, so the list
						// matches the open forms even when parsing throws.
						activeForms.Add(displayXObject);
						try
						{
							parser.ParseContent(displayXObject.DecodedStream, true, true);
						}
						finally
						{
							activeForms.RemoveAt(activeForms.Count - 1);
						}

						displayXObject[PdfNames.Parent] = null;

						pdfContainer.Resources = resources;

						// With KeepGraphicContainers set, the form's output is wrapped in one form object.
						// Otherwise its objects are merged flat into this list.
						if (pdfContainer.KeepGraphicContainers)
						{
							PdfPoint[] formCorners = null;
							double left = 0;
							double bottom = 0;
							double right = 0;
							double top = 0;

							PdfCosArray bbox = displayXObject[PdfNames.BBox] as PdfCosArray;

							if (bbox != null)
							{
								double[] bboxValues = bbox.GetDoubleArray();

								// Min and Max order the corners, so a BBox of [100 50 0 0] gives
								// left 0, bottom 0, right 100, top 50. Without a BBox the corners
								// stay null and the size is 0 by 0.
								left = Math.Min(bboxValues[0], bboxValues[2]);
								bottom = Math.Min(bboxValues[1], bboxValues[3]);
								right = Math.Max(bboxValues[0], bboxValues[2]);
								top = Math.Max(bboxValues[1], bboxValues[3]);

								formCorners = new[]{ new PdfPoint(left, bottom), new PdfPoint(right, bottom), new PdfPoint(right, top), new PdfPoint(left, top) };

								// These corners go through the CTM that already includes the form
								// Matrix.
								state.CTM.TransformPoints(formCorners);
							}

							List<PdfVisualObject> visObjs = new List<PdfVisualObject>();

							// The child's objects are copied into a new list owned by the wrapper.
							for (int i = 0; i < parser.VisualObjects.Count; ++i)
							{
								visObjs.Add(parser.VisualObjects[i]);
							}

							PdfFormXObjectVisualObject formVisObj = new PdfFormXObjectVisualObject(contentStreamContainer);

							formVisObj.FormXObjectID = inCoord.Value;
							formVisObj.VisualObjects = new PdfVisualObjectCollection(visObjs);
							// The wrapper gets the CTM with the form Matrix applied; its children
							// keep the CTMs recorded during the child parse.
							formVisObj.CTM = new PdfMatrix(state.CTM);

							formVisObj.GraphicsState = new PdfVisualObjectGraphicsState();
							formVisObj.GraphicsState.FillAlpha = state.FillAlpha;
							formVisObj.GraphicsState.StrokeAlpha = state.StrokeAlpha;
							formVisObj.GraphicsState.ClippingPath = state.PathVisualObject;
							formVisObj.GraphicsState.ExtGStateName = state.StateLabel;
							formVisObj.FormXObjectCorners = formCorners;
							formVisObj.Width = right - left;
							formVisObj.Height = top - bottom;

							PdfCosDictionary groupDictionary = displayXObject[PdfNames.Group] as PdfCosDictionary;
							if (groupDictionary != null)
							{
								formVisObj.TransparencyGroup = PdfGroupXObject.Construct(groupDictionary);
							}

							formVisObj.MarkedContentIdentifier = markedContentId;
							formVisObj.OptionalContentGroup = CurrentOptionalContentGroup;

							visualObjects.Add(formVisObj);
						}
						else
						{
							// When flattened, the form's objects carry their own CTM, clip, MCID
							// and group from the child parse.
							for (int i = 0; i < parser.VisualObjects.Count; ++i)
							{
								visualObjects.Add(parser.VisualObjects[i]);
							}
						}
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginImage)
			{
				// The inline image dictionary is parsed out of the work buffer.
				PdfCosDictionary cleanup = cosReader.ParseDictionary(workBuffer, 0, 0);

				PdfVisualImage image = new PdfVisualImage();
				// Inline images have no resource name, so ImageID is null.
				image.ImageID = null;

				PdfPoint[] locA =
				{
					new PdfPoint(0, 0),
					new PdfPoint(1, 0),
					new PdfPoint(1, 1),
					new PdfPoint(0, 1)
				};

				state.CTM.TransformPoints(locA);

				image.ImageCorners = locA;

				// Inline images may use the abbreviated keys /W and /H; these are read only when
				// the full key gives 0.
				image.Width = cleanup.GetInt("/Width", 0);

				if (image.Width == 0)
				{
					image.Width = cleanup.GetInt("/W", 0);
				}

				image.Height = cleanup.GetInt("/Height", 0);
				if (image.Height == 0)
				{
					image.Height = cleanup.GetInt("/H", 0);
				}

				if (image.DisplayWidth != 0)
				{
					image.DpiX = image.Width*72/image.DisplayWidth;
				}

				if (image.DisplayHeight != 0)
				{
					image.DpiY = image.Height*72/image.DisplayHeight;
				}

				// The stream, color space and bit depth come from HandleInlineImage. When it
				// returns null, the object keeps only its placement and size.
				PdfVisualImage imReturned = HandleInlineImage(new PdfContentStreamContainer(pdfContainer.Resources as PdfCosDictionaryContainer), cleanup, pdfContainer.IncludeImageData, null);

				if (imReturned != null)
				{
					image.ImageStream = imReturned.ImageStream;
					image.ColorSpace = imReturned.ColorSpace;
					image.BitsPerComponent = imReturned.BitsPerComponent;
				}

				PdfVisualObject inlineImageObject = new PdfImageVisualObject(image, contentStreamContainer);
				inlineImageObject.CTM = new PdfMatrix(state.CTM);
				inlineImageObject.GraphicsState = new PdfVisualObjectGraphicsState();
				inlineImageObject.GraphicsState.ClippingPath = state.PathVisualObject;
				inlineImageObject.GraphicsState.FillAlpha = state.FillAlpha;
				inlineImageObject.GraphicsState.StrokeAlpha = state.StrokeAlpha;
				inlineImageObject.GraphicsState.ExtGStateName = state.StateLabel;
				inlineImageObject.MarkedContentIdentifier = markedContentId;
				inlineImageObject.OptionalContentGroup = CurrentOptionalContentGroup;

				visualObjects.Add(inlineImageObject);
			}
			else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
			{
				HandleSetStrokeColorSpace(state, pdfContainer.Resources as PdfCosDictionary, objectOperands[0] as PdfCosName);
			}
			else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
			{
				HandleSetFillColorSpace(state, pdfContainer.Resources as PdfCosDictionary, objectOperands[0] as PdfCosName);
			}
			else if (op == PdfContentStreamOperatorType.SetStrokeColor)
			{
				HandleSetStrokeColor(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetStrokeColorN)
			{
				// SCN first sets the numeric components, as SC does.
				HandleSetStrokeColor(state, doubleOperands);

				if (objectOperands.Count > 0)
				{
					// Under a Pattern color space, the name operand replaces the stroke color
					// space with a pattern color space that holds only the name and no PdfPattern,
					// so the pattern is known by its resource name alone.
					if (state.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
					{
						PdfCosName patternColor = objectOperands[0] as PdfCosName;

						state.StrokePatternColorID = patternColor.Value;
						state.StrokeColorSpace = new PdfPatternColorSpace((PdfPattern)null);
						state.StrokeColorSpace.Name = patternColor.Value;
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.SetFillColor)
			{
				HandleSetFillColor(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetFillColorN)
			{
				HandleSetFillColor(state, doubleOperands);

				if (objectOperands.Count > 0)
				{
					// As for stroking, the fill pattern is kept by name only.
					if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern)
					{
						PdfCosName patternColor = objectOperands[0] as PdfCosName;

						state.FillPatternColorID = patternColor.Value;
						state.FillColorSpace = new PdfPatternColorSpace((PdfPattern)null);
						state.FillColorSpace.Name = patternColor.Value;
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.SetRgbStroke)
			{
				HandleSetRgbStroke(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetRgbFill)
			{
				HandleSetRgbFill(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetCmykStroke)
			{
				HandleSetCmykStroke(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetCmykFill)
			{
				HandleSetCmykFill(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetGrayStroke)
			{
				HandleSetGrayStroke(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetGrayFill)
			{
				HandleSetGrayFill(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetShading)
			{
				if (objectOperands.Count > 0)
				{
					PdfCosName shadingName = objectOperands[0] as PdfCosName;

					// The shading is looked up in the current resources; an unknown name emits
					// nothing.
					PdfCosDictionaryContainer shDictContainer = PdfContentStreamContainer.FindResource(pdfContainer.Resources, PdfNames.Shading, shadingName) as PdfCosDictionaryContainer;

					if (shDictContainer != null)
					{
						PdfShading shading = PdfShading.CreateFromCosDictionary(shDictContainer);

						PdfShadingVisualObject shadObj = new PdfShadingVisualObject(contentStreamContainer);
						shadObj.Shading = shading;
						shadObj.ShadingID = shadingName.Value;
						shadObj.CTM = new PdfMatrix(state.CTM);
						shadObj.GraphicsState = new PdfVisualObjectGraphicsState();
						shadObj.GraphicsState.ClippingPath = state.PathVisualObject;
						shadObj.GraphicsState.FillAlpha = state.FillAlpha;
						shadObj.GraphicsState.StrokeAlpha = state.StrokeAlpha;
						shadObj.GraphicsState.ExtGStateName = state.StateLabel;
						shadObj.MarkedContentIdentifier = markedContentId;
						shadObj.OptionalContentGroup = CurrentOptionalContentGroup;

						visualObjects.Add(shadObj);
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginText)
			{
				HandleBeginText(state);
			}
			else if (op == PdfContentStreamOperatorType.SetTextMatrix)
			{
				HandleSetTextMatrix(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveTextPosition)
			{
				HandleMoveTextPosition(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
			{
				HandleMoveTextPositionSetLeading(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
			{
				HandleMoveStartNextTextLine(state);
			}
			else if (op == PdfContentStreamOperatorType.SetCharacterSpacing)
			{
				HandleSetCharacterSpacing(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetWordSpacing)
			{
				HandleSetWordSpacing(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextHorizontalScaling)
			{
				HandleSetTextHorizontalScaling(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextLeading)
			{
				HandleSetTextLeading(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextRendering)
			{
				HandleSetTextRendering(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextRise)
			{
				HandleSetTextRise(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
			{
				// The text parser is pointed at the current top state before it handles Tf, since
				// q and Q change which object that is.
				textParser.InitializeGraphicsState(state);
				textParser.HandleOperator(op, doubleOperands, objectOperands);
			}
			else if (op == PdfContentStreamOperatorType.ShowText || op == PdfContentStreamOperatorType.ShowText2 || op == PdfContentStreamOperatorType.ShowText3 ||
					 op == PdfContentStreamOperatorType.ShowText4)
			{
				textParser.InitializeGraphicsState(state);
				textParser.HandleOperator(op, doubleOperands, objectOperands);

				// Each fragment the show operator produced becomes one text object with a snapshot
				// of the text state, CTM and Tm.
				for (int i = 0; i < textParser.Fragments.Count; ++i)
				{
					PdfTextVisualObject textObject = new PdfTextVisualObject(textParser.Fragments[i], contentStreamContainer);
					textObject.RenderingMode = state.TextRenderingMode;
					textObject.CTM = new PdfMatrix(state.CTM);
					textObject.TextMatrix = new PdfMatrix(state.Tm);
					textObject.GraphicsState = new PdfVisualObjectGraphicsState();
					textObject.GraphicsState.ClippingPath = state.PathVisualObject;
					textObject.GraphicsState.FillAlpha = state.FillAlpha;
					textObject.GraphicsState.StrokeAlpha = state.StrokeAlpha;
					textObject.GraphicsState.ExtGStateName = state.StateLabel;
					textObject.CharacterSpacing = state.CharacterSpacing;
					textObject.WordSpacing = state.WordSpacing;
					textObject.HorizontalScaling = state.HorizontalScaling;
					textObject.TextLeading = state.TextLeading;
					textObject.TextRise = state.TextRise;
					textObject.Font = state.FontDictionary;
					textObject.FontKey = state.FontDictionaryID;
					textObject.MarkedContentIdentifier = markedContentId;
					textObject.OptionalContentGroup = CurrentOptionalContentGroup;
					visualObjects.Add(textObject);
				}

				// Cleared so that the next show operator does not emit these fragments again.
				textParser.Fragments.Clear();
			}
		}

		/// <summary>
		/// Builds the stroking pen: a PdfPatternPen for a Pattern stroke color space, otherwise a
		/// PdfPen from the stroke color. Cap, join, dash pattern and phase then come from the
		/// state.
		/// </summary>
		private void SetPen(PdfGraphicsState state, PdfPathVisualObject obj)
		{
			if (state.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
			{
				obj.Pen = new PdfPatternPen(state.StrokeColorSpace.CreateColor(state.StrokeColor) as PdfPatternColor, state.LineWidth);
			}
			else
			{
				obj.Pen = new PdfPen(state.StrokeColorSpace.CreateColor(state.StrokeColor), state.LineWidth);
			}

			obj.Pen.LineCap = state.LineCap;
			obj.Pen.LineJoin = state.LineJoin;
			obj.Pen.DashPattern = state.DashPattern;
			obj.Pen.DashOffset = state.DashPhase;
		}

		/// <summary>
		/// Returns a new list in which each item is rebuilt through the PdfPathItem copy
		/// constructor and has its points replaced by their images under the CTM at paint time.
		/// Items with no points, such as CloseSubpath, pass through unchanged.
		/// </summary>
		private List<PdfPathItem> TransformPathItems(PdfGraphicsState state)
		{
			List<PdfPathItem> objs = new List<PdfPathItem>();

			for (int i = 0; i < currentPath.Count; ++i)
			{
				PdfPathItem item = new PdfPathItem(currentPath[i]);

				if (item.Points != null)
				{
					for (int j = 0; j < item.Points.Length; ++j)
					{
						item.Points[j] = state.CTM.TransformPoint(item.Points[j]);
					}
				}

				objs.Add(item);
			}

			return objs;
		}

		/// <summary>
		/// Emits the path with a pen and no brush, then starts an empty path.
		/// </summary>
		private void StrokePath(PdfGraphicsState state)
		{
			var items = TransformPathItems(state);

			PdfPathVisualObject obj = new PdfPathVisualObject(contentStreamContainer);
			obj.PathItems = new PdfPathItemCollection(items);

			SetPen(state, obj);

			obj.CTM = new PdfMatrix(state.CTM);
			obj.GraphicsState = new PdfVisualObjectGraphicsState();
			obj.GraphicsState.ClippingPath = state.PathVisualObject;
			obj.GraphicsState.FillAlpha = state.FillAlpha;
			obj.GraphicsState.StrokeAlpha = state.StrokeAlpha;
			obj.GraphicsState.ExtGStateName = state.StateLabel;
			obj.MarkedContentIdentifier = markedContentId;
			obj.OptionalContentGroup = CurrentOptionalContentGroup;

			visualObjects.Add(obj);

			currentPath = new List<PdfPathItem>();
		}

		private void FillPath(PdfGraphicsState state, PdfContentStreamOperatorType op)
		{
			var items = TransformPathItems(state);

			PdfPathVisualObject obj = new PdfPathVisualObject(contentStreamContainer);
			obj.PathItems = new PdfPathItemCollection(items);

			// Only f* fills even-odd; f and F fill with nonzero winding.
			obj.FillMode = op == PdfContentStreamOperatorType.FillOddEven ? PdfFillMode.EvenOdd : PdfFillMode.NonZeroWinding;

			if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern)
			{
				obj.Brush = new PdfPatternBrush(state.FillColorSpace.CreateColor(state.FillColor) as PdfPatternColor);
			}
			else
			{
				obj.Brush = new PdfBrush(state.FillColorSpace.CreateColor(state.FillColor));
			}

			obj.CTM = new PdfMatrix(state.CTM);
			obj.GraphicsState = new PdfVisualObjectGraphicsState();
			obj.GraphicsState.ClippingPath = state.PathVisualObject;
			obj.GraphicsState.FillAlpha = state.FillAlpha;
			obj.GraphicsState.StrokeAlpha = state.StrokeAlpha;
			obj.GraphicsState.ExtGStateName = state.StateLabel;
			obj.MarkedContentIdentifier = markedContentId;
			obj.OptionalContentGroup = CurrentOptionalContentGroup;

			visualObjects.Add(obj);

			currentPath = new List<PdfPathItem>();
		}

		private void FillStrokePath(PdfGraphicsState state, PdfContentStreamOperatorType op)
		{
			var items = TransformPathItems(state);

			PdfPathVisualObject obj = new PdfPathVisualObject(contentStreamContainer);
			obj.PathItems = new PdfPathItemCollection(items);

			// B* and b* fill even-odd, B and b fill with nonzero winding; all four also stroke.
			obj.FillMode = (op == PdfContentStreamOperatorType.FillEvenOddStroke || op == PdfContentStreamOperatorType.CloseFillEvenOddStroke) ? PdfFillMode.EvenOdd : PdfFillMode.NonZeroWinding;

			SetPen(state, obj);

			if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern)
			{
				obj.Brush = new PdfPatternBrush(state.FillColorSpace.CreateColor(state.FillColor) as PdfPatternColor);
			}
			else
			{
				obj.Brush = new PdfBrush(state.FillColorSpace.CreateColor(state.FillColor));
			}

			obj.CTM = new PdfMatrix(state.CTM);
			obj.GraphicsState = new PdfVisualObjectGraphicsState();
			obj.GraphicsState.ClippingPath = state.PathVisualObject;
			obj.GraphicsState.FillAlpha = state.FillAlpha;
			obj.GraphicsState.StrokeAlpha = state.StrokeAlpha;
			obj.GraphicsState.ExtGStateName = state.StateLabel;
			obj.MarkedContentIdentifier = markedContentId;
			obj.OptionalContentGroup = CurrentOptionalContentGroup;

			visualObjects.Add(obj);

			currentPath = new List<PdfPathItem>();
		}

		/// <summary>
		/// Emits the path as a clip object whose own clip is the previous one. It then becomes the
		/// state's clip, so every later object drawn under this state refers to it.
		/// </summary>
		private void ClipPath(PdfGraphicsState state, PdfContentStreamOperatorType op)
		{
			var items = TransformPathItems(state);

			PdfPathVisualObject obj = new PdfPathVisualObject(contentStreamContainer);
			obj.PathItems = new PdfPathItemCollection(items);

			obj.FillMode = op == PdfContentStreamOperatorType.SetClipEvenOdd ? PdfFillMode.EvenOdd : PdfFillMode.NonZeroWinding;
			obj.IsClippingPath = true;
			obj.CTM = new PdfMatrix(state.CTM);
			obj.GraphicsState = new PdfVisualObjectGraphicsState();
			obj.GraphicsState.ClippingPath = state.PathVisualObject;
			obj.GraphicsState.FillAlpha = state.FillAlpha;
			obj.GraphicsState.StrokeAlpha = state.StrokeAlpha;
			obj.GraphicsState.ExtGStateName = state.StateLabel;
			obj.MarkedContentIdentifier = markedContentId;
			obj.OptionalContentGroup = CurrentOptionalContentGroup;

			visualObjects.Add(obj);

			state.PathVisualObject = obj;
		}

		/// <summary>
		/// An empty path produces nothing. When the most recent object is a clip path, as after W
		/// n, the path is dropped without output. Otherwise it is emitted as an object with neither
		/// pen nor brush.
		/// </summary>
		private void EndPath(PdfGraphicsState state)
		{
			if (currentPath.Count == 0)
			{
				return;
			}

			PdfPathVisualObject obj = null;
			if (visualObjects.Count > 0)
			{
				obj = visualObjects[visualObjects.Count - 1] as PdfPathVisualObject;
				if (obj != null)
				{
					if (obj.IsClippingPath)
					{
						// clip object that was created by previous operator
						currentPath = new List<PdfPathItem>();
						return;
					}
				}
			}

			var items = TransformPathItems(state);

			obj = new PdfPathVisualObject(contentStreamContainer);
			obj.PathItems = new PdfPathItemCollection(items);

			obj.CTM = new PdfMatrix(state.CTM);
			obj.GraphicsState = new PdfVisualObjectGraphicsState();
			obj.GraphicsState.ClippingPath = state.PathVisualObject;
			obj.GraphicsState.FillAlpha = state.FillAlpha;
			obj.GraphicsState.StrokeAlpha = state.StrokeAlpha;
			obj.GraphicsState.ExtGStateName = state.StateLabel;
			obj.MarkedContentIdentifier = markedContentId;
			obj.OptionalContentGroup = CurrentOptionalContentGroup;

			visualObjects.Add(obj);

			currentPath = new List<PdfPathItem>();
		}
	}
}
