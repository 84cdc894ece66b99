/*
 * Records one page's drawing into a RenderNodeRecorder tree and returns its head. RenderPage
 * builds pageMatrix from the crop box (or media box) and rotation. RecordPage then joins the page
 * content streams, runs them through a RenderingContentParser whose events AttachHandlers routes
 * to the handler methods, and draws visible annotations through their appearance forms. Most
 * handlers multiply a copy of the parser's CTM by pageMatrix before calling the recorder.
 * DrawForm, ApplySoftMask, ShowType3Text and SetTilingPattern parse nested content with further
 * parsers wired to the same handlers; activeForms keeps a form from re-entering itself, and Stop
 * halts the parsers listed in activeParsers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class PageContentRenderer
	{
		/// <summary>
		/// RecordPage sets this from the "Quadrifoglio" capability alone, overriding the value
		/// RenderPage chose. When true, DrawForm and ApplySoftMask leave boxes in form space
		/// instead of moving them by the CTM.
		/// </summary>
		private bool nextGenEngine;
		private PdfPage page;
		private int pageIndex;
		private List<PdfRenderingError> renderingErrors;
		private PdfRenderingErrorHandling errorHandling;
		/// <summary>
		/// Maps PDF user space to output space. Handlers multiply a copy of each CTM by it, so
		/// recorder calls receive output coordinates.
		/// </summary>
		private PdfMatrix pageMatrix;
		/// <summary>
		/// Receives all drawing calls. It is created by the first RecordPage overload, and its Head
		/// is what RenderPage returns.
		/// </summary>
		private RenderNodeRecorder recorder;
		/// <summary>
		/// Parsers currently running for the page and its forms, so Stop can reach them; each is
		/// added before parsing and removed after.
		/// </summary>
		private List<RenderingContentParser> activeParsers;
		/// <summary>
		/// Form streams currently being parsed, innermost last, compared by reference; DrawForm
		/// skips a form already in the list.
		/// </summary>
		private List<PdfCosStream> activeForms = new List<PdfCosStream>();
		private PdfImageDecoderContext imageDecoderContext;
		private PdfFontSubstitution fontSubstitution;
		/// <summary>
		/// Taken from settings.RenderingSettings and handed to every parser of this page.
		/// </summary>
		private Dictionary<long, object> sharedFontCache;
		/// <summary>
		/// Once Stop sets this, RenderPage records nothing, and RecordPage returns the partial tree
		/// at its next check.
		/// </summary>
		private bool stopRequested;
		/// <summary>
		/// errors is kept rather than copied. Generic failures are appended to it here, and every
		/// parser receives the same list.
		/// </summary>
		internal PageContentRenderer(PdfPage pdfPage, int index, List<PdfRenderingError> errors)
		{
			this.page = pdfPage;
			this.activeParsers = new List<RenderingContentParser>();
			this.stopRequested = false;
			this.nextGenEngine = false;
			this.pageIndex = index;
			this.renderingErrors = errors;
		}

		internal PdfRenderNode RenderPage(PdfTileRenderer tileRenderer, double dpiScaleX, double dpiScaleY, PdfRendererSettings settings, Dictionary<string, string> capabilities)
		{
			// CropBox wins; MediaBox is used only when the page has no crop box.
			PdfStandardRectangle pageBox = this.page.CropBox;
			if (pageBox == null)
			{
				pageBox = this.page.MediaBox;
			}
			var bounds = new BoundingBox(pageBox.LLX, pageBox.LLY, pageBox.URX, pageBox.URY);
			pageBox = new PdfStandardRectangle(bounds.X1, bounds.Y1, bounds.X2, bounds.Y2);
			this.pageMatrix = new PdfMatrix();
			// scaleX and scaleY stay at 1, so this matrix carries no resolution scaling.
			double scaleX = 1, scaleY = 1;
			// Example with a crop box of 0 0 612 792: translating by (0, -792) and then scaling y
			// by -1 sends the top-left corner (0, 792) to (0, 0) and the bottom-left (0, 0) to (0,
			// 792), so y grows downward. The page's Rotation is applied last.
			this.pageMatrix.Translate(-pageBox.LLX, -pageBox.URY);
			this.pageMatrix.Multiply(PdfMatrix.ScaledMatrix(scaleX, -scaleY), true);
			this.pageMatrix.Multiply(PdfMatrix.RotatedMatrix(this.page.Rotation), true);

			// Either capability key switches to the newer path. The surface's base bounds are
			// moved to the origin, keeping their width and height. With a tile renderer, its
			// graphic renderer supplies the page matrix in place of the one built above.
			if (capabilities.ContainsKey("Quadrifoglio") || capabilities.ContainsKey("Experimental"))
			{
				this.nextGenEngine = true;
				if (settings.RenderingSurface != null)
				{
					settings.RenderingSurface.BaseSurface.Bounds = new BoundingBox(0, 0, settings.RenderingSurface.BaseSurface.Bounds.Width, settings.RenderingSurface.BaseSurface.Bounds.Height);
				}
				if (tileRenderer != null)
				{
					this.pageMatrix = tileRenderer.GraphicRenderer.GetRenderingMatrix(pageBox.LLX, pageBox.LLY, pageBox.URX, pageBox.URY, this.page.Rotation);
				}
			}
			PdfRenderNode response = null;
			// A Stop that arrives before recording starts makes this return null.
			if (!this.stopRequested)
			{
				response = this.RecordPage(tileRenderer, dpiScaleX, dpiScaleY, settings, capabilities);
			}
			return response;
		}

		internal void Stop()
		{
			this.stopRequested = true;
			int index = 0;
			while (index < this.activeParsers.Count)
			{
				this.activeParsers[index].Stop();
				index++;
			}
		}

		/// <summary>
		/// With a tile renderer, "UseBuffer" is written into the caller's capabilities dictionary,
		/// which the decoder setup in the next overload reads. The recorder is then a
		/// TileForwardingTreeBuilder bound to that renderer.
		/// </summary>
		private PdfRenderNode RecordPage(PdfTileRenderer address, double dpiScaleX, double dpiScaleY, PdfRendererSettings settings, Dictionary<string, string> capabilities)
		{
			if (address != null)
			{
				capabilities["UseBuffer"] = "true";
				this.recorder = new TileForwardingTreeBuilder(address, settings);
			}
			else
			{
				this.recorder = new RenderNodeRecorder();
			}
			return this.RecordPage(this.recorder, dpiScaleX, dpiScaleY, settings, capabilities);
		}

		private PdfRenderNode RecordPage(RenderNodeRecorder address, double dpiScaleX, double dpiScaleY, PdfRendererSettings settings, Dictionary<string, string> capabilities)
		{
			this.fontSubstitution = settings.FontSubstitution;
			this.sharedFontCache = settings.RenderingSettings;
			// Recomputed here from "Quadrifoglio" alone, so a call carrying only "Experimental"
			// ends with the flag false even though RenderPage set it.
			this.nextGenEngine = capabilities.ContainsKey("Quadrifoglio");
			this.errorHandling = settings.ErrorHandling;

			PdfStandardRectangle pageBox = this.page.CropBox;
			if (pageBox == null)
			{
				pageBox = this.page.MediaBox;
			}

			// Only the presence of each capability key matters; the values are never read. One
			// decoder context is shared by the page parser and every nested parser.
			this.imageDecoderContext = new PdfImageDecoderContext();
			this.imageDecoderContext.UseBuffer = capabilities.ContainsKey("UseBuffer");
			this.imageDecoderContext.DecodeForRendering = capabilities.ContainsKey("FastJpegHandling");
			this.imageDecoderContext.DecodeForNextGenEngine = capabilities.ContainsKey("Quadrifoglio");
			this.imageDecoderContext.DecodeForNextGenNativeEngine = capabilities.ContainsKey("NativeQuadrifoglio");
            this.imageDecoderContext.DecodeToBgra = capabilities.ContainsKey("DecodeToBgra");
            this.imageDecoderContext.AlignStrideTo4Bytes = capabilities.ContainsKey("AlignStrideTo4Bytes");
            this.imageDecoderContext.Force32BitImages = capabilities.ContainsKey("Force32BitImages");

            PdfStream stream = null;
			// Contents may be an array of streams or a single stream. Any other value leaves
			// stream null, so page content is skipped and only annotations are drawn.
			PdfCosArray contentArray = this.page.CosDictionary[PdfNames.Contents] as PdfCosArray;
			if (contentArray != null)
			{
				stream = new PdfBlockStream();
				int index = 0;
				while (index < contentArray.Length)
				{
					// Stopping here returns the recorder's head before any content has been
					// parsed.
					if (this.stopRequested)
					{
						return address.Head;
					}
					PdfCosStream point = contentArray[index] as PdfCosStream;
					if (point != null)
					{
						// Each decoded stream is followed by a space so that tokens at the end of
						// one stream and the start of the next do not run together. Array entries
						// that are not streams are skipped.
						point.DecodedStream.WriteTo(stream);
						stream.WriteByte((byte) ' ');
					}
					index++;
				}
			}
			else
			{
				PdfCosStream point = this.page.CosDictionary[PdfNames.Contents] as PdfCosStream;
				
				if (point != null)
				{
					stream = point.DecodedStream;
				}
			}

			if (this.stopRequested)
			{
				return address.Head;
			}
			try
			{
				if (stream != null)
				{
					// Rewinds to the start, because after the writes above the block stream sits
					// at its end.
					stream.Position = 0;

					RenderingContentParser info = new RenderingContentParser(this.sharedFontCache, this.pageIndex, this.renderingErrors, null);
					info.FontSubstitution = this.fontSubstitution;
					info.ImageDecoderContext = this.imageDecoderContext;
					info.Context = this.page;
					info.ErrorHandling = this.errorHandling;
					// Registered only while parsing, so Stop can interrupt it. Its handlers are
					// detached afterwards so the parser no longer calls into the renderer.
					this.activeParsers.Add(info);
					this.AttachHandlers(info);
					info.ParseContent(stream, true, true);
					this.DetachHandlers(info);
					this.activeParsers.Remove(info);
				}

				// The text, image and graphics switches are saved and forced on so that annotation
				// appearances draw in full whatever those settings say. The finally block restores
				// them even on an exception or on the early return when stopped.
				bool containerHotMap = settings.RenderText;
				bool containerHot = settings.RenderImages;
				bool containerHotJavaObject = settings.RenderGraphics;
				settings.RenderText = true;
				settings.RenderImages = true;
				settings.RenderGraphics = true;
				int index = 0;
				try
				{
				while (index < this.page.Annotations.Count)
				{
					if (this.stopRequested)
					{
						return address.Head;
					}
					// Widgets are skipped when invisible or when form fields are off. Other
					// annotations are skipped when annotations are off or they are Hidden or
					// Invisible. Each skip must advance index itself, because continue bypasses
					// the increment at the end of the loop.
					if (this.page.Annotations[index].Type == PdfAnnotationType.Widget)
					{
						if ((this.page.Annotations[index] as PdfFieldWidget).Visibility == PdfFieldWidgetVisibility.Invisible)
						{
							index++;
							continue;
						}
						if (!settings.RenderFormFields)
						{
							index++;
							continue;
						}
					}
					else
					{
						if (!settings.RenderAnnotations || this.page.Annotations[index].Hidden || this.page.Annotations[index].Invisible)
						{
							index++;
							continue;
						}
					}

					this.DrawAnnotation(this.page.Annotations[index]);
					index++;
				}
				}
				finally
				{
				settings.RenderText = containerHotMap;
				settings.RenderImages = containerHot;
				settings.RenderGraphics = containerHotJavaObject;
				}

			}
			catch (PdfInvalidPageContentException)
			{
				// Page content errors are rethrown under both ThrowException and
				// ThrowExceptionForAnyErrors. Under other policies they are swallowed and nothing
				// is recorded.
				if (settings.ErrorHandling == PdfRenderingErrorHandling.ThrowException || settings.ErrorHandling == PdfRenderingErrorHandling.ThrowExceptionForAnyErrors)
				{
					throw;
				}
			}
			catch (PdfInvalidDataException)
			{
				// Invalid-data errors are rethrown only under ThrowExceptionForAnyErrors;
				// otherwise they are swallowed without a recorded error.
				if (settings.ErrorHandling == PdfRenderingErrorHandling.ThrowExceptionForAnyErrors)
				{
					throw;
				}
			}
			catch (Exception ex)
			{
				// Under any other policy, the failure is recorded as a GenericError for this page
				// and the partly recorded tree is still returned.
				if (settings.ErrorHandling == PdfRenderingErrorHandling.ThrowExceptionForAnyErrors)
				{
					throw;
				}
				PdfRenderingError error = new PdfRenderingError(this.pageIndex, PdfRenderingErrorType.GenericError, ex.Message);
				this.renderingErrors.Add(error);
			}
			return address.Head;
		}

		/// <summary>
		/// Chooses the appearance stream to draw. A check widget uses its checked or unchecked
		/// normal appearance according to Checked; any other annotation uses its NormalAppearance.
		/// Only a non-check annotation with no appearance and a visual rectangle of positive width
		/// and height gets one generated by CreateAppearance. A check widget without the matching
		/// appearance is not drawn.
		/// </summary>
		private void DrawAnnotation(PdfAnnotation annotation)
		{
			PdfCosStream stream = null;
			PdfCheckWidget widget = annotation as PdfCheckWidget;
			if (widget != null)
			{
				PdfAnnotationAppearance appearance = widget.Checked ? widget.CheckedStateNormalAppearance : widget.UncheckedStateNormalAppearance;
				if (appearance != null)
				{
					stream = appearance.CosDictionary as PdfCosStream;
				}
			}
			else if (annotation.NormalAppearance != null)
			{
				stream = annotation.NormalAppearance.CosDictionary as PdfCosStream;
			}
			if (stream == null && widget == null)
			{
				if (annotation.VisualRectangle != null)
				{
					PdfVisualRectangle visualRect = annotation.VisualRectangle;
					if (visualRect.Width > 0)
					{
						if (visualRect.Height > 0)
						{
							annotation.CreateAppearance(true);
							if (annotation.NormalAppearance != null)
							{
								stream = annotation.NormalAppearance.CosDictionary as PdfCosStream;
							}
						}

					}
				}
			}
			if (stream != null)
			{
				// The corners of Rect are put in order first, so a Rect given as 300 250 100 200
				// is treated as 100 200 300 250.
				PdfCosArray rect = annotation.CosDictionary[PdfNames.Rect] as PdfCosArray;
				if (rect != null)
				{
					double left = rect.GetElementAsNumber(0);
					double bottom = rect.GetElementAsNumber(1);
					double right = rect.GetElementAsNumber(2);
					double top = rect.GetElementAsNumber(3);
					if (right < left)
					{
						double swap = right;
						right = left;
						left = swap;
					}
					if (top < bottom)
					{
						double swap = top;
						top = bottom;
						bottom = swap;
					}
					double width = right - left;
					double height = top - bottom;
					PdfCosArray bboxArray = (stream[PdfNames.BBox] as PdfCosArray);
					// Nothing is drawn without a BBox, or when the rectangle has zero width or
					// height, or when either reaches 65535.
					if (bboxArray != null && width != 0 && height != 0 && width < 65535 && height < 65535)
					{
						double[] bbox = new double[]
						{
							bboxArray.GetElementAsNumber(0),
							bboxArray.GetElementAsNumber(1),
							bboxArray.GetElementAsNumber(2),
							bboxArray.GetElementAsNumber(3)
						};
						if (bbox[2] < bbox[0])
						{
							double swap = bbox[2];
							bbox[2] = bbox[0];
							bbox[0] = swap;
						}
						if (bbox[3] < bbox[1])
						{
							double swap = bbox[3];
							bbox[3] = bbox[1];
							bbox[1] = swap;
						}
						PdfCosArray matrixArray = (stream[PdfNames.Matrix] as PdfCosArray);
						// The box is transformed in place by the form's Matrix, or by identity
						// when it has none, before the fit is computed.
						BoxMatrixHelper.TransformBox((matrixArray != null) ? BoxMatrixHelper.MatrixFromArray(matrixArray) : new PdfMatrix(), bbox);
						// The transformed box is fitted onto Rect by scaling and translating.
						// Example: Rect 100 200 300 250 (width 200, height 50) and a box of 0 0
						// 100 25 give a = 2, d = 2, e = 100, f = 200, so the box corners land on
						// (100, 200) and (300, 250). A box with no width or height gives a scale
						// of 0.
						double matrixA = (bbox[2] == bbox[0]) ? 0 : (width / (bbox[2] - bbox[0]));
						double matrixD = (bbox[3] == bbox[1]) ? 0 : (height / (bbox[3] - bbox[1]));
						double matrixE = (left - (bbox[0] * matrixA));
						double matrixF = (bottom - (bbox[1] * matrixD));
						// A fresh state is used, so nothing from the page content's graphics state
						// carries into the annotation.
						var state = new PdfRenderingGraphicsState();
						state.CTM = new PdfMatrix(matrixA, 0, 0, matrixD, matrixE, matrixF);
						this.DrawForm(stream, state, false);
					}
				}
			}
		}

		/// <summary>
		/// Subscribes all sixteen renderer handlers to a parser's events; DetachHandlers must list
		/// the same ones.
		/// </summary>
		private void AttachHandlers(RenderingContentParser parser)
		{
			parser.SaveState += new SaveStateHandler(this.SaveState);
			parser.RestoreState += new RestoreStateHandler(this.RestoreState);
			parser.BlendModeChanged += new BlendModeHandler(this.SetBlendMode);
			parser.StrokePath += new StrokePathHandler(this.StrokePath);
			parser.FillPath += new FillPathHandler(this.FillPath);
			parser.FillStrokePath += new FillStrokePathHandler(this.FillStrokePath);
			parser.ClipPath += new ClipPathHandler(this.ClipPath);
			parser.PopClip += new PopClipHandler(this.PopClip);
			parser.PaintShading += new ShadingHandler(this.PaintShading);
			parser.AlphaChanged += new AlphaSoftMaskHandler(this.ApplySoftMask);
			parser.DrawImage += new ImageHandler(this.DrawImage);
			parser.DrawMaskedImage += new ImageHandler(this.DrawMaskedImage);
			parser.DrawImageMask += new ImageHandler(this.DrawImageMask);
			parser.DrawForm += new FormXObjectHandler(this.DrawForm);
			parser.SetPattern += new PatternHandler(this.SetTilingPattern);
			parser.ShowText += new ShowTextHandler(this.ShowText);
		}

		private void DetachHandlers(RenderingContentParser parser)
		{
			// New delegate instances unsubscribe correctly because C# delegates compare equal when
			// they share target and method.
			parser.SaveState -= new SaveStateHandler(this.SaveState);
			parser.RestoreState -= new RestoreStateHandler(this.RestoreState);
			parser.BlendModeChanged -= new BlendModeHandler(this.SetBlendMode);
			parser.StrokePath -= new StrokePathHandler(this.StrokePath);
			parser.FillPath -= new FillPathHandler(this.FillPath);
			parser.FillStrokePath -= new FillStrokePathHandler(this.FillStrokePath);
			parser.ClipPath -= new ClipPathHandler(this.ClipPath);
			parser.PopClip -= new PopClipHandler(this.PopClip);
			parser.PaintShading -= new ShadingHandler(this.PaintShading);
			parser.AlphaChanged -= new AlphaSoftMaskHandler(this.ApplySoftMask);
			parser.DrawImage -= new ImageHandler(this.DrawImage);
			parser.DrawMaskedImage -= new ImageHandler(this.DrawMaskedImage);
			parser.DrawImageMask -= new ImageHandler(this.DrawImageMask);
			parser.DrawForm -= new FormXObjectHandler(this.DrawForm);
			parser.SetPattern -= new PatternHandler(this.SetTilingPattern);
			parser.ShowText -= new ShowTextHandler(this.ShowText);
		}

		private void SaveState(PdfRenderingGraphicsState state)
		{
			// The CTM is copied before the page matrix is applied, so state.CTM stays in user
			// space for the parser while the recorder gets the output-space matrix.
			PdfMatrix ctm = new PdfMatrix(state.CTM);
			ctm.Multiply(this.pageMatrix, true);
			this.recorder.SaveGraphicsState(state, ctm);
		}

		private void RestoreState(PdfRenderingGraphicsState state)
		{
			PdfMatrix ctm = new PdfMatrix(state.CTM);
			ctm.Multiply(this.pageMatrix, true);
			this.recorder.RestoreGraphicsState(state, ctm);
		}

		private void SetBlendMode(PdfRenderingGraphicsState state)
		{
			this.recorder.SetBlendMode(state);
		}

		private void StrokePath(GraphicPath path, PdfRenderingGraphicsState state, bool isTextPath)
		{
			PdfMatrix ctm = new PdfMatrix(state.CTM);
			ctm.Multiply(this.pageMatrix, true);
			// With no stroke colour space nothing is drawn. A pattern colour space with a pattern
			// set is painted this way: clip to the stroke outline, fill the clip with the
			// pattern's shading or tiles, close the clip, lower ClipDepth by one, and restore
			// state. A pattern colour space without a pattern falls through to a plain stroke.
			if (state.StrokeColorSpace != null)
			{
				if (state.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
				{
					if (state.StrokePattern != null)
					{
						if (state.StrokePattern.Shading != null)
						{
							this.recorder.SaveGraphicsState(state, ctm);
							this.recorder.ClipStrokePath(path, state, ctm);
							// The shading and pattern calls receive pageMatrix rather than the
							// combined ctm.
							this.recorder.FillShading(state.StrokePattern.Shading, state, this.pageMatrix, false, true);
							this.recorder.EndClip();
							state.ClipDepth = (state.ClipDepth - 1);
							this.recorder.RestoreGraphicsState(state, ctm);
							return;
						}
						this.recorder.SaveGraphicsState(state, ctm);
						this.recorder.ClipStrokePath(path, state, ctm);
						this.recorder.RenderPattern(path, state, this.pageMatrix, true);
						this.recorder.EndClip();
						state.ClipDepth = (state.ClipDepth - 1);
						this.recorder.RestoreGraphicsState(state, ctm);
						return;
					}
				}
				this.recorder.StrokePath(path, state, ctm, isTextPath);
			}
		}

		private void FillPath(GraphicPath path, PdfRenderingGraphicsState state, PdfFillMode fillMode, bool isTextPath)
		{
			PdfMatrix ctm = new PdfMatrix(state.CTM);
			ctm.Multiply(this.pageMatrix, true);
			// Same structure as StrokePath, but the clip is the filled area under fillMode, and
			// the text flag is passed on to the shading and pattern calls.
			if (state.FillColorSpace != null)
			{
				if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern)
				{
					if (state.FillPattern != null)
					{
						if (state.FillPattern.Shading != null)
						{
							this.recorder.SaveGraphicsState(state, ctm);
							this.recorder.ClipPath(path, state, ctm, fillMode, isTextPath);
							this.recorder.FillShading(state.FillPattern.Shading, state, this.pageMatrix, isTextPath, false);
							this.recorder.EndClip();
							state.ClipDepth = (state.ClipDepth - 1);
							this.recorder.RestoreGraphicsState(state, ctm);
							return;
						}
						this.recorder.SaveGraphicsState(state, ctm);
						this.recorder.ClipPath(path, state, ctm, fillMode, isTextPath);
						this.recorder.RenderPattern(path, state, this.pageMatrix, isTextPath);
						this.recorder.EndClip();
						state.ClipDepth = (state.ClipDepth - 1);
						this.recorder.RestoreGraphicsState(state, ctm);
						return;
					}
				}
				this.recorder.FillPath(path, state, ctm, fillMode, isTextPath);
			}
		}

		private void FillStrokePath(GraphicPath path, PdfRenderingGraphicsState state, PdfFillMode fillMode, bool isTextPath)
		{
			// Fill runs first so the stroke is recorded on top of it.
			this.FillPath(path, state, fillMode, isTextPath);
			this.StrokePath(path, state, isTextPath);
		}

		private void ClipPath(GraphicPath path, PdfRenderingGraphicsState state, PdfFillMode fillMode, bool isTextPath)
		{
			PdfMatrix ctm = new PdfMatrix(state.CTM);
			ctm.Multiply(this.pageMatrix, true);
			// Closes the caller's path object itself, so the clip outline is a closed shape.
			path.ClosePath();
			this.recorder.ClipPath(path, state, ctm, fillMode, isTextPath);
		}

		private void PopClip()
		{
			// Only closes the recorder's clip. Unlike the pattern branches above, ClipDepth is not
			// changed here.
			this.recorder.EndClip();
		}

		private void PaintShading(GraphicShading shading, PdfRenderingGraphicsState state)
		{
			PdfMatrix ctm = new PdfMatrix(state.CTM);
			ctm.Multiply(this.pageMatrix, true);
			// Unlike the pattern fills, which pass pageMatrix, this passes the combined ctm.
			this.recorder.FillShading(shading, state, ctm, true, false);
		}

		private void DrawImage(GraphicImage image, PdfRenderingGraphicsState state)
		{
			// ctm keeps the user-space CTM and goes to the recorder as its matrix argument.
			// Meanwhile state.CTM itself is multiplied by pageMatrix for the call, so the recorder
			// reads the output-space matrix from the state. The six components are then written
			// back, returning the shared matrix object to its user-space values for the parser.
			PdfMatrix ctm = new PdfMatrix(state.CTM);
			PdfMatrix stateCtm = state.CTM;
			double m11 = stateCtm.M11;
			double m12 = stateCtm.M12;
			double m21 = stateCtm.M21;
			double m22 = stateCtm.M22;
			double tx = stateCtm.TX;
			double ty = stateCtm.TY;
			stateCtm.Multiply(this.pageMatrix, true);
			this.recorder.FillImage(image, state, ctm);
			stateCtm.M11 = m11;
			stateCtm.M12 = m12;
			stateCtm.M21 = m21;
			stateCtm.M22 = m22;
			stateCtm.TX = tx;
			stateCtm.TY = ty;
		}

		private void DrawMaskedImage(GraphicImage image, PdfRenderingGraphicsState state)
		{
			// Same CTM handling as DrawImage, forwarding to FillImageWithMask.
			PdfMatrix ctm = new PdfMatrix(state.CTM);
			PdfMatrix stateCtm = state.CTM;
			double m11 = stateCtm.M11;
			double m12 = stateCtm.M12;
			double m21 = stateCtm.M21;
			double m22 = stateCtm.M22;
			double tx = stateCtm.TX;
			double ty = stateCtm.TY;
			stateCtm.Multiply(this.pageMatrix, true);
			this.recorder.FillImageWithMask(image, state, ctm);
			stateCtm.M11 = m11;
			stateCtm.M12 = m12;
			stateCtm.M21 = m21;
			stateCtm.M22 = m22;
			stateCtm.TX = tx;
			stateCtm.TY = ty;
		}

		private void DrawImageMask(GraphicImage image, PdfRenderingGraphicsState state)
		{
			// Same CTM handling as DrawImage, forwarding to FillImageMask.
			PdfMatrix ctm = new PdfMatrix(state.CTM);
			PdfMatrix stateCtm = state.CTM;
			double m11 = stateCtm.M11;
			double m12 = stateCtm.M12;
			double m21 = stateCtm.M21;
			double m22 = stateCtm.M22;
			double tx = stateCtm.TX;
			double ty = stateCtm.TY;
			stateCtm.Multiply(this.pageMatrix, true);
			this.recorder.FillImageMask(image, state, ctm);
			stateCtm.M11 = m11;
			stateCtm.M12 = m12;
			stateCtm.M21 = m21;
			stateCtm.M22 = m22;
			stateCtm.TX = tx;
			stateCtm.TY = ty;
		}

		private void DrawForm(PdfCosStream formStream, PdfRenderingGraphicsState state, bool isType3Glyph)
		{
			// A form that draws itself, directly or through another form, is drawn only once.
			if (this.activeForms.Exists(s => ReferenceEquals(s, formStream)))
			{
				return;
			}
			// The form's Matrix, when present, is combined into a copy of the caller's CTM; the
			// caller's state is not changed.
			PdfMatrix ctm = new PdfMatrix(state.CTM);
			PdfFormXObject formXObject = new PdfFormXObject(formStream);
			PdfMatrix matrix = formXObject.Matrix;
			if (matrix != null)
			{
				ctm.Multiply(matrix, false);
			}
			// The form runs in a copy of the caller's state with OverPrint set, the combined CTM
			// and the rendering intent "FormXObjectGS".
			PdfRenderingGraphicsState formState = new PdfRenderingGraphicsState(state);
			formState.OverPrint = true;
			formState.CTM = ctm;
			formState.RenderingIntent = "FormXObjectGS";
			PdfCosArray bboxArray = (formStream[PdfNames.BBox] as PdfCosArray);
			if (bboxArray != null)
			{
				double[] bbox = NumberArrayReader.ToNumbers(bboxArray);
				// A form whose BBox is exactly 32768 32768 -32768 -32768 is not drawn, and a
				// missing BBox also draws nothing.
				if (bbox[0] == 32768.0 && bbox[1] == 32768.0 && bbox[2] == -32768.0 && bbox[3] == -32768.0)
				{
					return;
				}
				if (bbox.Length >= 4)
				{
					// The clip path is built from the box before TransformBox below changes bbox
					// in place. The clip therefore stays in form space, and ClipPath later maps it
					// by formState's CTM.
					GraphicPath path = this.BuildBoxPath(bbox);
					if (state.BlendMode != PdfBlendMode.Normal || state.SoftMask != null)
					{
						// When the flag is off, the box is moved by the CTM here. The page matrix
						// is then applied in BeginGroup or AllocateView.
						if (!this.nextGenEngine)
						{
							BoxMatrixHelper.TransformBox(ctm, bbox);
						}
						this.BeginGroup(bbox, formState);
					}
					PdfTransparencyGroup group = formXObject.TransparencyGroup as PdfTransparencyGroup;
					if (group != null)
					{
						// The CTM is applied to the box here only under Normal blend mode; for any
						// other mode it was applied above when the engine flag is off.
						if (state.BlendMode == PdfBlendMode.Normal)
						{
							if (!this.nextGenEngine)
							{
								BoxMatrixHelper.TransformBox(ctm, bbox);
							}
						}
						this.BeginTransparencyGroup(bbox, formState, group);
					}
					this.SaveState(formState);
					ctm = formState.CTM;
					this.ClipPath(path, formState, PdfFillMode.Winding, false);
					// The nested parser starts from formState and shares the page's error list,
					// font settings and decoder context. It is listed in activeParsers so Stop
					// reaches it.
					RenderingContentParser info = new RenderingContentParser(formState, this.sharedFontCache, this.pageIndex, this.renderingErrors, null);
					info.ErrorHandling = this.errorHandling;
					info.FontSubstitution = this.fontSubstitution;
					info.Context = new PdfFormXObject(formStream);
					info.ImageDecoderContext = this.imageDecoderContext;
					this.activeParsers.Add(info);
					this.AttachHandlers(info);
					// Pushed just before parsing and popped in the finally block, so the re-entry
					// check at the top stays accurate even when parsing throws. Nested DrawForm
					// calls push and pop in order, so removing the last entry removes this form.
					this.activeForms.Add(formStream);
					try
					{
						info.ParseContent(formStream.DecodedStream, true, false);
					}
					catch (PdfInvalidPageContentException)
					{
						// Page-content errors inside the form are rethrown under the two throwing
						// policies. Otherwise the rest of the form is abandoned and the closing
						// steps below still run.
						if (this.errorHandling == PdfRenderingErrorHandling.ThrowException || this.errorHandling == PdfRenderingErrorHandling.ThrowExceptionForAnyErrors)
						{
							throw;
						}
					}
					finally
					{
						this.activeForms.RemoveAt(this.activeForms.Count - 1);
					}
					// The closing steps run in reverse of the opening ones: clip, then state, then
					// the transparency group, then the blend group.
					info.HandleEndParsing();
					this.DetachHandlers(info);
					this.activeParsers.Remove(info);
					this.PopClip();
					this.RestoreState(formState);

					if (group != null)
					{
						this.EndTransparencyGroup(state, group);
					}
					if (state.BlendMode != PdfBlendMode.Normal || state.SoftMask != null)
					{
						this.EndGroup(state);
					}
				}
			}
		}

		/// <summary>
		/// Opens a soft mask from the mask form's BBox and Matrix, draws the mask form into it, and
		/// closes it.
		/// </summary>
		private void ApplySoftMask(PdfRenderingGraphicsState state)
		{
			if (state.SoftMask != null)
			{
				double[] bbox = NumberArrayReader.ToNumbers(state.SoftMask.Mask.CosDictionary[PdfNames.BBox] as PdfCosArray);
				// maskMatrix is the CTM combined with the mask form's Matrix. Without the engine
				// flag, the box is moved by it and then by pageMatrix. With the flag, the box
				// stays in form space, and state.CTM is swapped for maskMatrix just for
				// BeginSoftMask, then put back.
				PdfMatrix maskMatrix = new PdfMatrix(state.CTM);
				PdfMatrix savedCtm = state.CTM;
				if (state.SoftMask.Mask.Matrix != null)
				{
					maskMatrix.Multiply(state.SoftMask.Mask.Matrix, false);
				}
				if (!this.nextGenEngine)
				{
					BoxMatrixHelper.TransformBox(maskMatrix, bbox);
					BoxMatrixHelper.TransformBox(this.pageMatrix, bbox);
				}
				else
				{
					state.CTM = maskMatrix;
				}
				this.recorder.BeginSoftMask(bbox, state);
				state.CTM = savedCtm;
				// The mask is drawn in a copy of the state with no soft mask, Normal blend and
				// full fill and stroke alpha. The mask content is therefore not itself masked or
				// faded, and DrawForm opens no blend group for it.
				PdfRenderingGraphicsState maskState = new PdfRenderingGraphicsState(state);
				maskState.SoftMask = null;
				maskState.BlendMode = PdfBlendMode.Normal;
				maskState.FillAlpha = 1;
				maskState.StrokeAlpha = 1;
				PdfGroupXObject group = state.SoftMask.Mask.TransparencyGroup;
				// The mask's group is detached while the mask form is drawn, so DrawForm
				// does not open a second transparency group for it. It is reattached afterwards.
				state.SoftMask.Mask.TransparencyGroup = null;
				this.DrawForm(state.SoftMask.Mask.CosDictionary as PdfCosStream, maskState, false);
				state.SoftMask.Mask.TransparencyGroup = group;
				this.recorder.EndSoftMask(state);
			}
			// Runs on every call, including when SoftMask is null.
			this.recorder.SetSoftMask(state);
		}

		/// <summary>
		/// Builds a closed rectangle path from box, which holds x0 y0 x1 y1, visiting x0 y0, x1 y0,
		/// x1 y1 and x0 y1. Command 1 starts the path, each later corner uses command 2, and a
		/// final item with command 6 and no points ends it.
		/// </summary>
		private GraphicPath BuildBoxPath(double[] box)
		{
			GraphicPathItem moveTo = new GraphicPathItem();
			moveTo.ItemCommand = 1;
			moveTo.Points = new double[]
			{
				box[0],
				box[1]
			};
			GraphicPath path = new GraphicPath(moveTo);
			GraphicPathItem firstLine = new GraphicPathItem();
			firstLine.ItemCommand = 2;
			firstLine.Points = new double[]
			{
				box[2],
				box[1]
			};
			path.AddItem(firstLine);
			GraphicPathItem secondLine = new GraphicPathItem();
			secondLine.ItemCommand = 2;
			secondLine.Points = new double[]
			{
				box[2],
				box[3]
			};
			path.AddItem(secondLine);
			GraphicPathItem thirdLine = new GraphicPathItem();
			thirdLine.ItemCommand = 2;
			thirdLine.Points = new double[]
			{
				box[0],
				box[3]
			};
			path.AddItem(thirdLine);
			GraphicPathItem close = new GraphicPathItem();
			close.ItemCommand = 6;
			close.Points = new double[0];
			path.AddItem(close);
			return path;
		}

		private void BeginPatternTile(GraphicPattern pattern, PdfRenderingGraphicsState state)
		{
			// The tile begins with the output-space matrix derived from the pattern state's CTM.
			PdfMatrix ctm = new PdfMatrix(state.CTM);
			ctm.Multiply(this.pageMatrix, true);
			this.recorder.BeginPatternTile(pattern, state, ctm);
		}

		private void EndPatternTile(GraphicPattern pattern)
		{
			this.recorder.EndPatternTile(pattern);
		}

		private void SetTilingPattern(PdfCosDictionary dictionary, PdfRenderingGraphicsState state, bool isStroke)
		{
			// Handles only PatternType 1, which is also assumed when the key is missing. PaintType
			// 1 makes a coloured tile; any other value makes an uncoloured one.
			if ((int)dictionary.GetKeyValueAsNumber(PdfNames.PatternType, 1) == 1)
			{
				PdfTilingPattern tilingPattern = null;
				int paintType = (int)dictionary.GetKeyValueAsNumber(PdfNames.PaintType, 1);
				if (paintType == 1)
				{
					tilingPattern = new PdfColoredTilingPattern(1, 1);
				}
				else
				{
					tilingPattern = new PdfUncoloredTilingPattern(1, 1);
				}
				tilingPattern.PatternContainer = new PdfFormXObject(dictionary as PdfCosStream);
				GraphicPattern pattern = new GraphicPattern();
				// Steps default to 0, and Matrix defaults to identity when absent.
				pattern.XStep = dictionary.GetKeyValueAsNumber(PdfNames.XStep, 0);
				pattern.YStep = dictionary.GetKeyValueAsNumber(PdfNames.YStep, 0);
				double[] position = new double[]
				{
					1.0,
					0.0,
					0.0,
					1.0,
					0.0,
					0.0
				};
				PdfCosArray point = (dictionary[PdfNames.Matrix] as PdfCosArray);
				if (point != null)
				{
					position = NumberArrayReader.ToNumbers(point);
				}
				pattern.Matrix = new PdfMatrix(position[0], position[1], position[2], position[3], position[4], position[5]);
				// The tile content is parsed once, in a fresh state whose CTM is the pattern
				// Matrix, between BeginPatternTile and EndPatternTile. This happens only when BBox
				// has at least four numbers.
				PdfRenderingGraphicsState resource = new PdfRenderingGraphicsState();
				resource.CTM = new PdfMatrix(pattern.Matrix);
				PdfCosArray label = (dictionary[PdfNames.BBox] as PdfCosArray);
				if (label != null)
				{
					double[] bbox = NumberArrayReader.ToNumbers(label);
					if (bbox.Length >= 4)
					{
						pattern.Bbox = bbox;
						this.BeginPatternTile(pattern, resource);
						RenderingContentParser info = new RenderingContentParser(resource, this.sharedFontCache, this.pageIndex, this.renderingErrors, null);
						info.Context = tilingPattern.PatternContainer;
						info.ImageDecoderContext = this.imageDecoderContext;
						this.AttachHandlers(info);
						info.ParseContent((dictionary as PdfCosStream).DecodedStream, true, true);
						this.DetachHandlers(info);
						this.EndPatternTile(pattern);
					}
				}
				double[] color;
				PdfPatternColorSpace patternColorSpace;
				// The pattern becomes the current stroke or fill pattern, which StrokePath and
				// FillPath then paint with.
				if (isStroke)
				{
					color = state.StrokeColor;
					state.StrokePattern = pattern;
					patternColorSpace = (state.StrokeColorSpace as PdfPatternColorSpace);
				}
				else
				{
					color = state.FillColor;
					state.FillPattern = pattern;
					patternColorSpace = (state.FillColorSpace as PdfPatternColorSpace);
				}
				// For PaintType 2 the tile colour comes from the current colour, converted to RGB
				// through the base colour space named as the second element of the Pattern colour
				// space array. Only DeviceRGB, DeviceCMYK and DeviceGray are handled, and names
				// are compared with their leading slash.
				if (paintType == 2)
				{
					PdfColorSpace baseColorSpace = null;
					PdfCosArray colorSpaceArray = patternColorSpace.CosColorSpace as PdfCosArray;
					if (colorSpaceArray != null)
					{
						if (colorSpaceArray.Length > 1)
						{
							PdfCosName baseName = colorSpaceArray[1] as PdfCosName;
							if (baseName != null)
							{
								string name = baseName.Value;
								if (name == "/DeviceRGB")
								{
									baseColorSpace = new PdfRgbColorSpace();
								}
								else if (name == "/DeviceCMYK")
								{
									baseColorSpace = new PdfCmykColorSpace();
								}
								else if (name == "/DeviceGray")
								{
									baseColorSpace = new PdfGrayColorSpace();
								}
								if (baseColorSpace != null)
								{
									byte[] rgb = new byte[3];
									baseColorSpace.ConvertToRgb(color, 0, rgb, 0);
									// Packs opaque ARGB: -16777216 is 0xFF000000, so RGB 255 128 0
									// becomes 0xFFFF8000.
									pattern.ArgbFill = -16777216 + (rgb[0] << 16) + (rgb[1] << 8) + rgb[2];
								}
							}
						}
					}
				}
			}
		}

		private void ShowText(PdfRenderingGraphicsState state)
		{
			PdfMatrix graphicsAffected = new PdfMatrix(state.CTM);
			graphicsAffected.Multiply(this.pageMatrix, true);
			// Glyph-procedure fonts are drawn as forms by ShowType3Text; other fonts are turned
			// into one combined path.
			if (state.Font.Program.Program.GlyphLookup == GlyphMapping.GlyphProcedure)
			{
				this.ShowType3Text(state);
			}
			else
			{
				PdfMatrix glyphMatrix = null;
				GraphicPath textPath = new GraphicPath();
				int index = 0;
				while (index < state.GlyphRenderModes.Count)
				{
					// Each glyph's paths are copied and transformed by DeviceMatrix with its
					// translation replaced by the glyph position. Each copy is started with a move
					// to that position, closed, and appended to textPath.
					glyphMatrix = new PdfMatrix(state.DeviceMatrix);
					glyphMatrix.TX = state.GlyphRenderModes[index].X;
					glyphMatrix.TY = state.GlyphRenderModes[index].Y;
					if (state.GlyphRenderModes[index].VectorGlyph != null)
					{
						int pathIndex = 0;
						while (pathIndex < state.GlyphRenderModes[index].VectorGlyph.Paths.Count)
						{
							GraphicPath glyphPath = new GraphicPath(state.GlyphRenderModes[index].VectorGlyph.Paths[pathIndex]);
							glyphPath.Transform(glyphMatrix);
							glyphPath.PrependMoveTo(glyphMatrix.TX, glyphMatrix.TY);
							glyphPath.ClosePath();
							textPath.Append(glyphPath);
							pathIndex++;
						}
					}
					index++;
				}
				textPath.RemoveFirst();
				// A clip path collected from earlier clip-only text is applied and cleared before
				// text is drawn in any other mode.
				if (state.TextRenderingMode != PdfTextRenderingMode.AddTextToClipingPath)
				{
					if (state.ClipPath != null)
					{
						this.ClipPath(state.ClipPath, state, PdfFillMode.Winding, false);
						state.ClipPath = null;
					}
				}
				// Modes that also clip draw first and then add the text outline as a clip.
				// Clip-only text just accumulates in state.ClipPath until a later text show in
				// another mode applies it. Unlisted modes draw nothing.
				switch (state.TextRenderingMode)
				{
					case PdfTextRenderingMode.FillText:
						this.FillPath(textPath, state, PdfFillMode.Winding, true);
						return;
					case PdfTextRenderingMode.StrokeText:
						this.StrokePath(textPath, state, true);
						return;
					case PdfTextRenderingMode.FillThenStrokeText:
						this.FillPath(textPath, state, PdfFillMode.Winding, true);
						this.StrokePath(textPath, state, true);
						return;
					case PdfTextRenderingMode.FillTextAndAddToClipingPath:
						this.FillPath(textPath, state, PdfFillMode.Winding, true);
						this.ClipPath(textPath, state, PdfFillMode.Winding, true);
						return;
					case PdfTextRenderingMode.StrokeTextAndAddToClipingPath:
						this.StrokePath(textPath, state, true);
						this.ClipPath(textPath, state, PdfFillMode.Winding, true);
						return;
					case PdfTextRenderingMode.FillThenStrokeTextAndAddToClipingPath:
						this.FillPath(textPath, state, PdfFillMode.Winding, true);
						this.StrokePath(textPath, state, true);
						this.ClipPath(textPath, state, PdfFillMode.Winding, true);
						return;
					case PdfTextRenderingMode.AddTextToClipingPath:
						if (state.ClipPath != null)
						{
							state.ClipPath.Append(textPath);
							return;
						}
						state.ClipPath = textPath;
						return;
					default:
						return;
				}
			}
		}

		/// <summary>
		/// Draws each glyph of a glyph-procedure font by wrapping its procedure in a temporary form
		/// stream and passing that stream to DrawForm.
		/// </summary>
		private void ShowType3Text(PdfRenderingGraphicsState state)
		{
			PdfMatrix ctm = new PdfMatrix(state.CTM);
			PdfMatrix glyphMatrix = null;
			Type3FontProgram font = state.Font.Program.Program as Type3FontProgram;
			// A font without Resources is given the page's Resources, written into the font
			// dictionary itself.
			if (state.FontDictionary[PdfNames.Resources] == null)
			{
				state.FontDictionary[PdfNames.Resources] = this.page.CosDictionary[PdfNames.Resources];
			}
			// Works on a copy of the state with the stroke colour and colour space set to the fill
			// ones, so procedures that stroke paint in the fill colour.
			state = new PdfRenderingGraphicsState(state);
			state.StrokeColor = state.FillColor;
			state.StrokeColorSpace = state.FillColorSpace;
			double[] configuration = new double[3];
			int index = 0;
			while (index < state.GlyphRenderModes.Count)
			{
				glyphMatrix = new PdfMatrix(state.DeviceMatrix);
				glyphMatrix.TX = state.GlyphRenderModes[index].X;
				glyphMatrix.TY = state.GlyphRenderModes[index].Y;
				// Each glyph's CTM is the original CTM combined with DeviceMatrix moved to the
				// glyph position.
				state.CTM = new PdfMatrix(ctm);
				state.CTM.Multiply(glyphMatrix);
				PdfMatrix fontMatrix = font.FontMatrix;
				PdfStream decodedStream = font.GetCharProc(state.GlyphRenderModes[index].GlyphIndex);
				if (decodedStream != null)
				{
					state.Font.GetWidth(state.GlyphRenderModes[index].GlyphIndex, configuration);
					// The form box extends ten times the third value GetWidth writes in each
					// direction, with 0 replaced by 10. A value of 5 gives -50 -50 50 50, and a
					// value of 0 gives -100 -100 100 100.
					if (configuration[2] == 0.0)
					{
						configuration[2] = 10.0;
					}
					decodedStream.Position = 0L;
					byte[] data = new byte[decodedStream.Length];
					int read = decodedStream.Read(data, 0, data.Length);
					// A new stream is built for every glyph, so the activeForms check never blocks
					// a glyph that repeats.
					PdfCosStream glyphStream = new PdfCosStream();
					glyphStream.Stream = data;
					PdfCosArray bbox = new PdfCosArray();
					bbox.Add(new PdfCosNumber(-configuration[2] * 10.0));
					bbox.Add(new PdfCosNumber(-configuration[2] * 10.0));
					bbox.Add(new PdfCosNumber(configuration[2] * 10.0));
					bbox.Add(new PdfCosNumber(configuration[2] * 10.0));
					glyphStream[PdfNames.BBox] = bbox;
					PdfCosArray matrix = new PdfCosArray();
					matrix.Add(new PdfCosNumber(fontMatrix.M11));
					matrix.Add(new PdfCosNumber(fontMatrix.M12));
					matrix.Add(new PdfCosNumber(fontMatrix.M21));
					matrix.Add(new PdfCosNumber(fontMatrix.M22));
					matrix.Add(new PdfCosNumber(fontMatrix.TX));
					matrix.Add(new PdfCosNumber(fontMatrix.TY));
					// The font matrix becomes the form's Matrix, so DrawForm combines it with the
					// glyph CTM.
					glyphStream[PdfNames.Matrix] = matrix;
					glyphStream[PdfNames.Resources] = state.FontDictionary[PdfNames.Resources];
					this.DrawForm(glyphStream, state, true);
				}
				index++;
			}
		}

		/// <summary>
		/// Passes the recorder both the box as given and a copy moved by pageMatrix, plus the
		/// output-space CTM. Working on a copy leaves the caller's array unchanged.
		/// </summary>
		private void BeginTransparencyGroup(double[] bounds, PdfRenderingGraphicsState state, PdfTransparencyGroup group)
		{
			PdfMatrix ctm = new PdfMatrix(state.CTM);
			ctm.Multiply(this.pageMatrix, true);
			double[] transformedBox = new double[bounds.Length];
			Array.Copy(bounds, transformedBox, bounds.Length);
			BoxMatrixHelper.TransformBox(this.pageMatrix, transformedBox);
			this.recorder.BeginTransparencyGroup(bounds, transformedBox, state, ctm, group);
		}

		private void EndTransparencyGroup(PdfRenderingGraphicsState state, PdfTransparencyGroup group)
		{
			this.recorder.EndTransparencyGroup(state, group);
		}

		/// <summary>
		/// Like BeginTransparencyGroup, but only the copy moved by pageMatrix is passed.
		/// </summary>
		private void BeginGroup(double[] bounds, PdfRenderingGraphicsState state)
		{
			double[] transformedBox = new double[bounds.Length];
			Array.Copy(bounds, transformedBox, bounds.Length);
			BoxMatrixHelper.TransformBox(this.pageMatrix, transformedBox);
			this.recorder.BeginGroup(transformedBox, state);
		}

		private void EndGroup(PdfRenderingGraphicsState state)
		{
			this.recorder.EndGroup(state);
		}

	}
}
