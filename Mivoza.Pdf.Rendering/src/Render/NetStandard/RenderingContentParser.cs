/*
 * Interprets a content stream for rendering. PdfContentParser hands each operator to
 * HandleOperator, which updates a stack of PdfRenderingGraphicsState objects, builds the current
 * path and forwards drawing work through the delegate fields, which are invoked without null
 * checks. A clip operator only records a pending clip, and the next painting or path-ending
 * operator applies it after painting. Showing text turns string bytes into positioned glyphs on
 * the state and advances LastMatrix by widths and spacing. Fonts are cached per parser by resource
 * name and across parsers by object number, and problems are logged or thrown according to
 * ErrorHandling.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal partial class RenderingContentParser : PdfContentParser
	{
		/// <summary>
		/// Page index stored in every PdfRenderingError this parser adds.
		/// </summary>
		private int pageIndex;

		/// <summary>
		/// The error list is supplied by the caller and only appended to, so several parsers given
		/// the same list collect their errors together.
		/// </summary>
		private List<PdfRenderingError> renderingErrors;

		private string parserId;

		private double[] glyphMetrics;

		/// <summary>
		/// The path under construction. ResetPath replaces it after every painting or path-ending
		/// operator.
		/// </summary>
		private GraphicPath currentPath;

		/// <summary>
		/// The path recorded by a clip operator. The next painting or path-ending operator applies
		/// it and clears it; a state restore also drops it.
		/// </summary>
		private GraphicPath pendingClipPath;

		/// <summary>
		/// Winding rule recorded together with pendingClipPath and passed to ClipPath when that
		/// clip is applied.
		/// </summary>
		private PdfFillMode pendingClipFillMode;

		/// <summary>
		/// Clip depth at entry. HandleEndParsing pops clips only down to this level, so clips that
		/// were open before this parser started remain.
		/// </summary>
		private int initialClipDepth;

		/// <summary>
		/// Counts text objects. Each branch that resets Tm, Tlm and LastMatrix increments it and
		/// stores the new value in the state's OverPrintMode.
		/// </summary>
		private int textObjectCount;

		/// <summary>
		/// Passed to every image decode. Its DecodeForNextGenEngine flag decides whether an XObject
		/// image that has a Mask is drawn through DrawImage.
		/// </summary>
		protected PdfImageDecoderContext imageDecoderContext;

		/// <summary>
		/// Both constructors start with IgnorePageContentErrors. The branches below compare against
		/// it to decide whether to log, throw, or log and then throw.
		/// </summary>
		private PdfRenderingErrorHandling errorHandling;

		/// <summary>
		/// Handed to FontLoader for simple and Type0 fonts; Type3 loading does not use it.
		/// </summary>
		internal PdfFontSubstitution FontSubstitution;

		/// <summary>
		/// Each handler from here down is invoked directly when its operator arrives, so the owner
		/// must assign every handler that the parsed content can reach.
		/// </summary>
		internal StrokePathHandler StrokePath;

		internal FillPathHandler FillPath;

		internal FillStrokePathHandler FillStrokePath;

		internal ClipPathHandler ClipPath;

		internal PopClipHandler PopClip;

		internal SaveStateHandler SaveState;

		internal RestoreStateHandler RestoreState;

		internal ShadingHandler PaintShading;

		internal AlphaSoftMaskHandler AlphaChanged;

		internal BlendModeHandler BlendModeChanged;

		internal ImageHandler DrawImage;

		internal ImageHandler DrawMaskedImage;

		internal ImageHandler DrawImageMask;

		internal FormXObjectHandler DrawForm;

		internal PatternHandler SetPattern;

		internal ShowTextHandler ShowText;

		/// <summary>
		/// Per-parser font cache keyed by "F:" plus the resource name.
		/// </summary>
		private Dictionary<string, object> localFontCache;

		/// <summary>
		/// Caller-supplied cache keyed by the original object number of the font dictionary, so
		/// parsers that share it reuse fonts already loaded. Object number 0 is never stored.
		/// </summary>
		private Dictionary<long, object> sharedFontCache;

		internal int InitialClipDepth
		{
			get { return initialClipDepth; }

			set { initialClipDepth = value; }
		}

		/// <summary>
		/// The second constructor seeds this value from the state's OverPrintMode, so text-object
		/// numbering continues from the state it starts with.
		/// </summary>
		internal int TextObjectCount
		{
			get { return textObjectCount; }

			set { textObjectCount = value; }
		}

		internal PdfImageDecoderContext ImageDecoderContext
		{
			get { return imageDecoderContext; }

			set { imageDecoderContext = value; }
		}

		internal PdfRenderingErrorHandling ErrorHandling
		{
			get { return errorHandling; }

			set { errorHandling = value; }
		}

		/// <summary>
		/// Sets up a parser with a fresh rendering state, clip depth 0 and text-object count 0.
		/// previousAddress becomes pageIndex, outputMap the error list and fontCache the shared
		/// font cache.
		/// </summary>
		internal RenderingContentParser(Dictionary<long, object> fontCache, int previousAddress, List<PdfRenderingError> outputMap, byte[] containerSet) : base(null, containerSet)
		{
			parserId = Guid.NewGuid().ToString();

			// The state on the stack is replaced by a PdfRenderingGraphicsState because
			// HandleOperator casts the top state to that type.
			graphicsState.Pop();

			graphicsState.Push(new PdfRenderingGraphicsState());

			ResetPath();

			localFontCache = new Dictionary<string, object>();

			sharedFontCache = fontCache;

			// This is a scratch buffer for glyph metrics. AddGlyph reads indices 2 to 4 after
			// each metrics call, so it must hold at least 5 values.
			glyphMetrics = new double[64];

			initialClipDepth = 0;

			textObjectCount = 0;

			errorHandling = PdfRenderingErrorHandling.IgnorePageContentErrors;

			pageIndex = previousAddress;

			renderingErrors = outputMap;
		}

		/// <summary>
		/// Sets up a parser that starts from an existing rendering state. The stack gets a new
		/// PdfRenderingGraphicsState built from state, and initialClipDepth takes state.ClipDepth,
		/// so HandleEndParsing pops only the clips added by this parser. previousAddress becomes
		/// the shared font cache, outputMap the page index and containerSet the error list.
		/// </summary>
		internal RenderingContentParser(PdfRenderingGraphicsState state, Dictionary<long, object> previousAddress, int outputMap, List<PdfRenderingError> containerSet, byte[] buffer) : base(null,  state, buffer)
		{
			parserId = Guid.NewGuid().ToString();

			graphicsState.Pop();

			graphicsState.Push(new PdfRenderingGraphicsState(state));

			ResetPath();

			localFontCache = new Dictionary<string, object>();

			sharedFontCache = previousAddress;

			glyphMetrics = new double[64];

			initialClipDepth = state.ClipDepth;

			textObjectCount = state.OverPrintMode;

			errorHandling = PdfRenderingErrorHandling.IgnorePageContentErrors;

			pageIndex = outputMap;

			renderingErrors = containerSet;
		}

		/// <summary>
		/// The new path holds a single MoveTo to (0,0), since a new double[2] is zero-filled. The
		/// clip branches treat a path with PointCount 2 that starts with MoveTo as this empty
		/// state.
		/// </summary>
		private void ResetPath()
		{
			GraphicPathItem f = new GraphicPathItem();

			f.ItemCommand = GraphicPathItemCommand.MoveTo;

			f.Points = new double[2];

			currentPath = new GraphicPath(f);
		}

		/// <summary>
		/// Dispatches one operator by comparing its enum value. Numeric operands are read starting
		/// at index 1 in every branch, and names, arrays and strings come from objectOperands. Enum
		/// members that no branch handles are ignored.
		/// </summary>
		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			if (!IsValidOperator(op, doubleOperands, objectOperands))
			{
				string message = string.Format("Invalid page content. Incorrect operator definition. Op: {0}; Double operands: {1}; Object operands: {2}", op, doubleOperands[0], objectOperands.Count);

				// ThrowException and ThrowExceptionForAnyErrors throw before logging. The other
				// modes log the error first, and IgnorePageContentErrors and IgnoreAllErrors then
				// throw as well.
				if (errorHandling == PdfRenderingErrorHandling.ThrowException || errorHandling == PdfRenderingErrorHandling.ThrowExceptionForAnyErrors)
				{
					throw new Core.Exceptions.PdfInvalidPageContentException(message);
				}

				PdfRenderingError renderingerror = new PdfRenderingError(pageIndex, PdfRenderingErrorType.InvalidPageContentOperator, message);

				renderingErrors.Add(renderingerror);

				if (errorHandling == PdfRenderingErrorHandling.IgnorePageContentErrors || errorHandling == PdfRenderingErrorHandling.IgnoreAllErrors)
				{
					throw new Core.Exceptions.PdfInvalidPageContentException(renderingerror.Message);
				}
			}
			else if ((int) op == 113 || (int) op == 29041)
			{
				// Pushes a new state built from the current one and passes the new top of the
				// stack to SaveState, so later changes go to the pushed state.
				PdfGraphicsState state = graphicsState.Peek();

				graphicsState.Push(new PdfRenderingGraphicsState(state as PdfRenderingGraphicsState));

				SaveState.Invoke(graphicsState.Peek() as PdfRenderingGraphicsState);
			}
			else if ((int) op == 81)
			{
				// A clip that no painting operator has applied yet is dropped here, so it never
				// reaches ClipPath.
				pendingClipPath = null;

				// The bottom state is never popped. A restore when only one state remains is
				// reported as too many restores, and the modes decide whether that throws.
				if (graphicsState.Count > 1)
				{
					PdfGraphicsState state = graphicsState.Peek();

					int clipdepth = state.ClipDepth;

					graphicsState.Pop();

					state = graphicsState.Peek();

					// Pops each clip added since the matching save. For example, depth 3 before
					// the restore and depth 1 after it gives two PopClip calls. RestoreState then
					// receives the state that is now on top.
					while (clipdepth > state.ClipDepth)
					{
						PopClip.Invoke();

						clipdepth--;
					}

					RestoreState.Invoke(state as PdfRenderingGraphicsState);
				}
				else
				{
					if (errorHandling == PdfRenderingErrorHandling.ThrowException || errorHandling == PdfRenderingErrorHandling.ThrowExceptionForAnyErrors)
					{
						throw new Core.Exceptions.PdfInvalidPageContentException("Invalid page content. Too many restore graphics state operations");
					}

					PdfRenderingError renderingerror = new PdfRenderingError(pageIndex, PdfRenderingErrorType.TooManyGraphicsStateRestores, "Invalid page content. Too many restore graphics state operations");

					renderingErrors.Add(renderingerror);

					if (errorHandling == PdfRenderingErrorHandling.IgnorePageContentErrors || errorHandling == PdfRenderingErrorHandling.IgnoreAllErrors)
					{
						throw new Core.Exceptions.PdfInvalidPageContentException(renderingerror.Message);
					}
				}
			}
			else if ((int) op == 26483)
			{
				PdfCosName name = objectOperands[0] as PdfCosName;

				ApplyExtGState(name, graphicsState.Peek());
			}
			else if ((int) op == 17235)
			{
				PdfCosName name = objectOperands[0] as PdfCosName;

				SetStrokeColorSpace(name);
			}
			else if ((int) op == 25459)
			{
				PdfCosName name = objectOperands[0] as PdfCosName;

				SetFillColorSpace(name);
			}
			else if ((int) op == 21315)
			{
				// The component count comes from the current stroking colour space, so the space
				// must be set first. Operands beyond that count are ignored.
				PdfGraphicsState state = graphicsState.Peek();

				double[] colorcomponents = new double[state.StrokeColorSpace.ColorComponentCount];

				Array.Copy(doubleOperands, 1, colorcomponents, 0, colorcomponents.Length);

				state.StrokeColor = colorcomponents;
			}
			else if ((int) op == 5456718)
			{
				PdfGraphicsState state = graphicsState.Peek();

				// Without a stroking colour space this branch changes nothing.
				if (state.StrokeColorSpace != null)
				{
					if (state.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
					{
						// For a Pattern space, the operand name is kept as the space ID and looked
						// up in the container's pattern resources. An unknown name changes only
						// the ID.
						state.StrokeColorSpaceID = objectOperands[0].ToString();

						PdfCosDictionary usepattern = (context as PdfContentStreamContainer).GetPatternResource(objectOperands[0] as PdfCosName);

						if (usepattern != null)
						{
							int patterntype = (int) usepattern.GetKeyValueAsNumber(PdfNames.PatternType, 0);

							// PatternType 1 (tiling) goes to SetPattern with true for stroking.
							// PatternType 2 (shading) becomes a GraphicPattern whose Shading comes
							// from LoadShading. Other types are ignored.
							if (patterntype == 1)
							{
								// A PaintType 2 (uncoloured) pattern also takes colour operands.
								// Four values are copied whatever the underlying space is.
								if ((int) usepattern.GetKeyValueAsNumber(PdfNames.PaintType, 1) == 2)
								{
									double[] colorcomponents = new double[4];

									Array.Copy(doubleOperands, 1, colorcomponents, 0, colorcomponents.Length);

									state.StrokeColor = colorcomponents;
								}

								SetPattern.Invoke(usepattern, state as PdfRenderingGraphicsState, true);
							}
							else if (patterntype == 2)
							{
								((PdfRenderingGraphicsState) state).StrokePattern = new GraphicPattern();

								((PdfRenderingGraphicsState) state).StrokePattern.Shading = LoadShading(state, usepattern);
							}
						}
					}
					else
					{
						double[] colorcomponents = new double[state.StrokeColorSpace.ColorComponentCount];

						Array.Copy(doubleOperands, 1, colorcomponents, 0, colorcomponents.Length);

						state.StrokeColor = colorcomponents;
					}
				}
			}
			else if ((int) op == 29539)
			{
				// Does for the fill colour what the plain stroking colour branch does, sizing the
				// copy from the fill colour space.
				PdfGraphicsState state = graphicsState.Peek();

				double[] colorcomponents = new double[state.FillColorSpace.ColorComponentCount];

				Array.Copy(doubleOperands, 1, colorcomponents, 0, colorcomponents.Length);

				state.FillColor = colorcomponents;
			}
			else if ((int) op == 7562094)
			{
				// Fill counterpart of the stroking pattern branch above; SetPattern receives false
				// for non-stroking.
				PdfGraphicsState state = graphicsState.Peek();

				if (state.FillColorSpace != null)
				{
					if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern)
					{
						state.FillColorSpaceID = objectOperands[0].ToString();

						PdfCosDictionary pattern = (context as PdfContentStreamContainer).GetPatternResource(objectOperands[0] as PdfCosName);

						if (pattern != null)
						{
							int patterntype = (int) pattern.GetKeyValueAsNumber(PdfNames.PatternType, 0);

							if (patterntype == 1)
							{
								if ((int) pattern.GetKeyValueAsNumber(PdfNames.PaintType, 1) == 2)
								{
									double[] colorcomponents = new double[4];

									Array.Copy(doubleOperands, 1, colorcomponents, 0, colorcomponents.Length);

									state.FillColor = colorcomponents;
								}

								SetPattern.Invoke(pattern, state as PdfRenderingGraphicsState, false);
							}
							else if (patterntype == 2)
							{
								((PdfRenderingGraphicsState) state).FillPattern = new GraphicPattern();

								((PdfRenderingGraphicsState) state).FillPattern.Shading = LoadShading(state, pattern);
							}
						}
					}
					else
					{
						double[] colorcomponents = new double[state.FillColorSpace.ColorComponentCount];

						Array.Copy(doubleOperands, 1, colorcomponents, 0, colorcomponents.Length);

						state.FillColor = colorcomponents;
					}
				}
			}
			else if ((int) op == 21063)
			{
				// Selecting DeviceRGB first resets the colour to black through InitialColor. The
				// three operands then overwrite it.
				SetStrokeColorSpace(PdfNames.DeviceRGB);

				PdfGraphicsState state = graphicsState.Peek();

				double[] colorcomponents = new double[state.StrokeColorSpace.ColorComponentCount];

				Array.Copy(doubleOperands, 1, colorcomponents, 0, colorcomponents.Length);

				state.StrokeColor = colorcomponents;
			}
			else if ((int) op == 29287)
			{
				SetFillColorSpace(PdfNames.DeviceRGB);

				PdfGraphicsState state = graphicsState.Peek();

				double[] colorcomponents = new double[state.FillColorSpace.ColorComponentCount];

				Array.Copy(doubleOperands, 1, colorcomponents, 0, colorcomponents.Length);

				state.FillColor = colorcomponents;
			}
			else if (op == PdfContentStreamOperatorType.StrokingColorCMYK)
			{
				// InitialColor first sets K to 1, and the four operands overwrite all of it right
				// away.
				SetStrokeColorSpace(PdfNames.DeviceCMYK);

				PdfGraphicsState state = graphicsState.Peek();

				double[] colorcomponents = new double[state.StrokeColorSpace.ColorComponentCount];

				Array.Copy(doubleOperands, 1, colorcomponents, 0, colorcomponents.Length);

				state.StrokeColor = colorcomponents;
			}
			else if (op == PdfContentStreamOperatorType.NonStrokingColorCMYK)
			{
				SetFillColorSpace(PdfNames.DeviceCMYK);

				PdfGraphicsState state = graphicsState.Peek();

				double[] colorcomponents = new double[state.FillColorSpace.ColorComponentCount];

				Array.Copy(doubleOperands, 1, colorcomponents, 0, colorcomponents.Length);

				state.FillColor = colorcomponents;
			}
			else if (op == PdfContentStreamOperatorType.StrokingColorGray)
			{
				SetStrokeColorSpace(PdfNames.DeviceGray);

				PdfGraphicsState state = graphicsState.Peek();

				double[] colorcomponents = new double[state.StrokeColorSpace.ColorComponentCount];

				Array.Copy(doubleOperands, 1, colorcomponents, 0, colorcomponents.Length);

				state.StrokeColor = colorcomponents;
			}
			else if (op == PdfContentStreamOperatorType.NonStrokingColorGray)
			{
				SetFillColorSpace(PdfNames.DeviceGray);

				PdfGraphicsState state = graphicsState.Peek();

				double[] colorcomponents = new double[state.FillColorSpace.ColorComponentCount];

				Array.Copy(doubleOperands, 1, colorcomponents, 0, colorcomponents.Length);

				state.FillColor = colorcomponents;
			}
			else if ((int) op == 25453)
			{
				// Updates the CTM of the top state in place, so the change lasts until that state
				// is restored.
				PdfMatrix m = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);

				PdfGraphicsState state = graphicsState.Peek();

				state.CTM.Multiply(m, false);
			}
			else if (op == PdfContentStreamOperatorType.MoveTo)
			{
				// Consecutive moves collapse: a trailing MoveTo is overwritten rather than
				// followed by another, so only the last move before drawing survives. This
				// includes the MoveTo that ResetPath creates.
				if (currentPath.End.ItemCommand == GraphicPathItemCommand.MoveTo)
				{
					currentPath.End.Points = new[] {doubleOperands[1], doubleOperands[2]};
				}
				else
				{
					GraphicPathItem item = new GraphicPathItem();

					item.ItemCommand = GraphicPathItemCommand.MoveTo;

					item.Points = new[] {doubleOperands[1], doubleOperands[2]};

					currentPath.AddItem(item);
				}
			}
			else if (op == PdfContentStreamOperatorType.LineTo)
			{
				GraphicPathItem item = new GraphicPathItem();

				item.ItemCommand = GraphicPathItemCommand.LineTo;

				item.Points = new[] {doubleOperands[1], doubleOperands[2]};

				currentPath.AddItem(item);
			}
			else if ((int) op == 29285)
			{
				// Builds a rectangle as move, three lines and close, then adds a MoveTo back to
				// the corner. For example, x=10, y=20, width=5, height=3 gives (10,20), (15,20),
				// (15,23), (10,23), close, then move to (10,20).
				double x = doubleOperands[1];

				double y = doubleOperands[2];

				double width = doubleOperands[3];

				double height = doubleOperands[4];

				GraphicPathItem item = null;

				if (currentPath.End.ItemCommand == GraphicPathItemCommand.MoveTo)
				{
					currentPath.End.Points = new[] {x, y};
				}
				else
				{
					item = new GraphicPathItem();

					item.ItemCommand = GraphicPathItemCommand.MoveTo;

					item.Points = new[] {x, y};

					currentPath.AddItem(item);
				}

				item = new GraphicPathItem();

				item.ItemCommand = GraphicPathItemCommand.LineTo;

				item.Points = new[] {x + width, y};

				currentPath.AddItem(item);

				item = new GraphicPathItem();

				item.ItemCommand = GraphicPathItemCommand.LineTo;

				item.Points = new[] {x + width, y + height};

				currentPath.AddItem(item);

				item = new GraphicPathItem();

				item.ItemCommand = GraphicPathItemCommand.LineTo;

				item.Points = new[] {x, y + height};

				currentPath.AddItem(item);

				item = new GraphicPathItem();

				item.ItemCommand = GraphicPathItemCommand.Close;

				item.Points = new double[0];

				currentPath.AddItem(item);

				item = new GraphicPathItem();

				item.ItemCommand = GraphicPathItemCommand.MoveTo;

				item.Points = new[] {x, y};

				currentPath.AddItem(item);
			}
			else if (op == PdfContentStreamOperatorType.CurveTo)
			{
				GraphicPathItem item = new GraphicPathItem();

				// Stored as a CCurve with all six operand values.
				item.ItemCommand = GraphicPathItemCommand.CCurve;

				item.Points = new[] {doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]};

				currentPath.AddItem(item);
			}
			else if (op == PdfContentStreamOperatorType.CurveTo2)
			{
				GraphicPathItem item = new GraphicPathItem();

				// Stored as a VCurve with four values instead of six.
				item.ItemCommand = GraphicPathItemCommand.VCurve;

				item.Points = new[] {doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4]};

				currentPath.AddItem(item);
			}
			else if (op == PdfContentStreamOperatorType.CurveTo3)
			{
				GraphicPathItem item = new GraphicPathItem();

				// Stored as a YCurve with four values.
				item.ItemCommand = GraphicPathItemCommand.YCurve;

				item.Points = new[] {doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4]};

				currentPath.AddItem(item);
			}
			else if (op == PdfContentStreamOperatorType.ClosePath)
			{
				GraphicPathItem item = new GraphicPathItem();

				item.ItemCommand = GraphicPathItemCommand.Close;

				item.Points = new double[0];

				currentPath.AddItem(item);
			}
			else if (op == PdfContentStreamOperatorType.EndPath)
			{
				// Ends the path without painting. It still applies a pending clip before resetting
				// the path.
				if (pendingClipPath != null)
				{
					ClipPath.Invoke(pendingClipPath, (PdfRenderingGraphicsState) graphicsState.Peek(), pendingClipFillMode, false);

					pendingClipPath = null;
				}

				ResetPath();
			}
			else if (op == PdfContentStreamOperatorType.SetLineWidth)
			{
				PdfGraphicsState state = graphicsState.Peek();

				state.LineWidth = doubleOperands[1];
			}
			else if (op == PdfContentStreamOperatorType.SetLineJoin)
			{
				PdfGraphicsState state = graphicsState.Peek();

				state.LineJoin = (PdfLineJoin) doubleOperands[1];
			}
			else if (op == PdfContentStreamOperatorType.SetLineCap)
			{
				PdfGraphicsState state = graphicsState.Peek();

				state.LineCap = (PdfLineCap) doubleOperands[1];
			}
			else if (op == PdfContentStreamOperatorType.SetDashPattern)
			{
				PdfGraphicsState state = graphicsState.Peek();

				state.DashPhase = doubleOperands[1];

				state.DashPattern = NumberArrayReader.ToNumbers(objectOperands[0] as PdfCosArray);
			}
			else if (op == PdfContentStreamOperatorType.StrokePath)
			{
				// The path is painted first and the pending clip applied second, so the clip
				// affects only later operators and not this stroke.
				StrokePath.Invoke(currentPath,  (PdfRenderingGraphicsState) graphicsState.Peek(), false);

				if (pendingClipPath != null)
				{
					ClipPath.Invoke(pendingClipPath, (PdfRenderingGraphicsState) graphicsState.Peek(), pendingClipFillMode, false);

					pendingClipPath = null;
				}

				// Every painting branch resets the path, so the next path starts again from a lone
				// MoveTo.
				ResetPath();
			}
			else if (op == PdfContentStreamOperatorType.CloseStrokePath)
			{
				// A Close item is appended before stroking, so the stroke includes the closing
				// segment.
				GraphicPathItem item = new GraphicPathItem();

				item.ItemCommand = GraphicPathItemCommand.Close;

				item.Points = new double[0];

				currentPath.AddItem(item);

				StrokePath.Invoke(currentPath, (PdfRenderingGraphicsState) graphicsState.Peek(), false);

				if (pendingClipPath != null)
				{
					ClipPath.Invoke(pendingClipPath, (PdfRenderingGraphicsState) graphicsState.Peek(), pendingClipFillMode, false);

					pendingClipPath = null;
				}

				ResetPath();
			}
			else if (op == PdfContentStreamOperatorType.FillPath1 || op == PdfContentStreamOperatorType.FillPath2)
			{
				// Both enum members fill with the nonzero winding rule.
				FillPath.Invoke(currentPath, (PdfRenderingGraphicsState) graphicsState.Peek(), PdfFillMode.NormalWinding,false);

				if (pendingClipPath != null)
				{
					ClipPath.Invoke(pendingClipPath, (PdfRenderingGraphicsState) graphicsState.Peek(), pendingClipFillMode, false);

					pendingClipPath = null;
				}

				ResetPath();
			}
			else if ((int) op == 26154)
			{
				// Same as the nonzero fill, but with the even-odd rule.
				FillPath.Invoke(currentPath, (PdfRenderingGraphicsState) graphicsState.Peek(), PdfFillMode.EvenOdd,false);

				if (pendingClipPath != null)
				{
					ClipPath.Invoke(pendingClipPath, (PdfRenderingGraphicsState) graphicsState.Peek(), pendingClipFillMode, false);

					pendingClipPath = null;
				}

				ResetPath();
			}
			else if (op == PdfContentStreamOperatorType.CloseFillStrokePath)
			{
				// Closes the path, then fills and strokes it in one FillStrokePath call with
				// nonzero winding.
				GraphicPathItem item = new GraphicPathItem();

				item.ItemCommand = GraphicPathItemCommand.Close;

				item.Points = new double[0];

				currentPath.AddItem(item);

				FillStrokePath.Invoke(currentPath, (PdfRenderingGraphicsState) graphicsState.Peek(), PdfFillMode.NormalWinding,false);

				if (pendingClipPath != null)
				{
					ClipPath.Invoke(pendingClipPath, (PdfRenderingGraphicsState) graphicsState.Peek(), pendingClipFillMode, false);

					pendingClipPath = null;
				}

				ResetPath();
			}
			else if ((int) op == 25130)
			{
				// Closes the path, then fills and strokes it with the even-odd rule.
				GraphicPathItem item = new GraphicPathItem();

				item.ItemCommand = GraphicPathItemCommand.Close;

				item.Points = new double[0];

				currentPath.AddItem(item);

				FillStrokePath.Invoke(currentPath, (PdfRenderingGraphicsState) graphicsState.Peek(), PdfFillMode.EvenOdd,false);

				if (pendingClipPath != null)
				{
					ClipPath.Invoke(pendingClipPath, (PdfRenderingGraphicsState) graphicsState.Peek(), pendingClipFillMode, false);

					pendingClipPath = null;
				}

				ResetPath();
			}
			else if (op == PdfContentStreamOperatorType.FillStrokePath1)
			{
				// Fills and strokes without closing, using nonzero winding.
				FillStrokePath.Invoke(currentPath, (PdfRenderingGraphicsState) graphicsState.Peek(), PdfFillMode.NormalWinding,false);

				if (pendingClipPath != null)
				{
					ClipPath.Invoke(pendingClipPath,

						(PdfRenderingGraphicsState) graphicsState.Peek(),

						pendingClipFillMode, false);

					pendingClipPath = null;
				}

				ResetPath();
			}
			else if ((int) op == 16938)
			{
				// Fills and strokes without closing, using the even-odd rule.
				FillStrokePath.Invoke(currentPath,  (PdfRenderingGraphicsState) graphicsState.Peek(), PdfFillMode.EvenOdd,false);

				if (pendingClipPath != null)
				{
					ClipPath.Invoke(pendingClipPath, (PdfRenderingGraphicsState) graphicsState.Peek(), pendingClipFillMode, false);

					pendingClipPath = null;
				}

				ResetPath();
			}
			else if (op == PdfContentStreamOperatorType.Clip1)
			{
				// A path of one move and nothing else encloses no area and leaves the pending clip
				// unchanged. ResetPath always creates such a path, so clipping an empty path is
				// a no-op.
				if (currentPath.PointCount == 2)
				{
					if (currentPath.Start.ItemCommand == GraphicPathItemCommand.MoveTo)
					{
						return;
					}
				}

				// The path object itself is stored, not a snapshot, so segments added before the
				// painting operator become part of the clip too.
				pendingClipPath = currentPath;

				pendingClipFillMode = PdfFillMode.NormalWinding;
			}
			else if ((int) op == 22314)
			{
				// Even-odd counterpart of the clip branch above, with the same empty-path test.
				if (currentPath.PointCount == 2)
				{
					if (currentPath.Start.ItemCommand == GraphicPathItemCommand.MoveTo)
					{
						return;
					}
				}

				pendingClipPath = currentPath;

				pendingClipFillMode = PdfFillMode.EvenOdd;
			}
			else if ((int) op == 29544)
			{
				PdfCosName name = objectOperands[0] as PdfCosName;

				// LoadShading returns null when the shading resource is missing or cannot be
				// built, and PaintShading receives that null as is.
				GraphicShading shading = LoadShading(graphicsState.Peek(), name);

				PaintShading.Invoke(shading, (PdfRenderingGraphicsState) graphicsState.Peek());
			}
			else if ((int) op == 17519)
			{
				// Resolves a named XObject from the container's resources. Images are decoded and
				// drawn, forms go to DrawForm, and other subtypes are skipped.
				PdfCosName xobjectresourcename = objectOperands[0] as PdfCosName;

				PdfCosObject resource = (context as PdfContentStreamContainer).GetXObjectResource( xobjectresourcename);

				if (resource != null)
				{
					PdfCosStream stream = resource as PdfCosStream;

					if (stream == null)
					{
						// For a resource that is not a stream, every mode except
						// ThrowExceptionForAnyErrors logs the error, and only IgnoreAllErrors then
						// throws. Nothing is drawn in either case.
						switch (errorHandling)
						{
							case PdfRenderingErrorHandling.IgnorePageContentErrorsAndContinue:
							case PdfRenderingErrorHandling.IgnoreAllErrorsAndContinue:
							case PdfRenderingErrorHandling.ThrowException:
							case PdfRenderingErrorHandling.IgnorePageContentErrors:
							case PdfRenderingErrorHandling.IgnoreAllErrors:
								PdfRenderingError renderingerror = new PdfRenderingError(pageIndex, PdfRenderingErrorType.InvalidObjectType, string.Format("XObject {0} is not a stream object", xobjectresourcename.Value));

								renderingErrors.Add(renderingerror);

								if(errorHandling == PdfRenderingErrorHandling.IgnoreAllErrors)
								{
									throw new Core.Exceptions.PdfInvalidDataException(renderingerror.Message);
								}
								break;
							case PdfRenderingErrorHandling.ThrowExceptionForAnyErrors:
								throw new Core.Exceptions.PdfInvalidDataException("XObject " + xobjectresourcename.Value + " is not a stream object");
						}

						return;
					}
					else if (stream.InternalStream == null || stream.InternalStream.Length == 0)
					{
						// Unlike the non-stream case, there is no return here. After logging,
						// processing continues with the Subtype check.
						switch (errorHandling)
						{
							case PdfRenderingErrorHandling.IgnorePageContentErrorsAndContinue:
							case PdfRenderingErrorHandling.IgnoreAllErrorsAndContinue:
							case PdfRenderingErrorHandling.ThrowException:
							case PdfRenderingErrorHandling.IgnorePageContentErrors:
							case PdfRenderingErrorHandling.IgnoreAllErrors:
								PdfRenderingError renderingerror = new PdfRenderingError(pageIndex, PdfRenderingErrorType.MissingImageData, string.Format("Missing data for XObject {0}", xobjectresourcename.Value));

								renderingErrors.Add(renderingerror);

								if (errorHandling == PdfRenderingErrorHandling.IgnoreAllErrors)
								{
									throw new Core.Exceptions.PdfInvalidDataException(renderingerror.Message);
								}
								break;
							case PdfRenderingErrorHandling.ThrowExceptionForAnyErrors:
								throw new Core.Exceptions.PdfInvalidDataException("Missing data for XObject " + xobjectresourcename.Value);
						}
					}

					PdfCosName resourceType = stream[PdfNames.Subtype] as PdfCosName;

					if (resourceType != null)
					{
						if (resourceType.Value == "/Image")
						{
							// Decoding uses the parser's imageDecoderContext.
							PdfVisualImage decodedimage = PdfImageDecoder.Decode(stream, true, true, false, imageDecoderContext);

							if (decodedimage != null)
							{
								if (decodedimage.ImageStream != null)
								{
									// Image masks are checked first and drawn through
									// DrawImageMask, with a surface whose second argument is true.
									if (decodedimage.IsImageMask)
									{
										DrawImageMask.Invoke(new GraphicImage(new ImageRenderingSurface(decodedimage, true)), (PdfRenderingGraphicsState) graphicsState.Peek());

										return;
									}

									// An image with a Mask is still drawn unmasked through
									// DrawImage when the context sets DecodeForNextGenEngine.
									// Otherwise DrawMaskedImage is used only if the mask has data.
									// With neither, the image is skipped without an error.
									if (decodedimage.Mask == null || (decodedimage.Mask != null && imageDecoderContext.DecodeForNextGenEngine))
									{
										DrawImage.Invoke(new GraphicImage(new ImageRenderingSurface(decodedimage, false)), (PdfRenderingGraphicsState) graphicsState.Peek());

										return;
									}
									else if (decodedimage.Mask.ImageStream != null)
									{
										DrawMaskedImage.Invoke(new GraphicImage(new ImageRenderingSurface(decodedimage, false)), (PdfRenderingGraphicsState) graphicsState.Peek());

										return;
									}

									return;
								}
							}

							// Reached only when decoding returned null or produced no ImageStream,
							// because every successful path above returns.
							switch (errorHandling)
							{
								case PdfRenderingErrorHandling.IgnorePageContentErrorsAndContinue:
								case PdfRenderingErrorHandling.IgnoreAllErrorsAndContinue:
								case PdfRenderingErrorHandling.ThrowException:
								case PdfRenderingErrorHandling.IgnorePageContentErrors:
								case PdfRenderingErrorHandling.IgnoreAllErrors:
									PdfRenderingError renderingerror = new PdfRenderingError(pageIndex, PdfRenderingErrorType.MissingImageData, string.Format("Data for XObject {0} could not be decoded", xobjectresourcename.Value));

									renderingErrors.Add(renderingerror);

									if (errorHandling == PdfRenderingErrorHandling.IgnoreAllErrors)
									{
										throw new Core.Exceptions.PdfInvalidDataException(renderingerror.Message);
									}
									break;
								case PdfRenderingErrorHandling.ThrowExceptionForAnyErrors:
									throw new Core.Exceptions.PdfInvalidDataException("Data for XObject " + xobjectresourcename.Value + " could not be decoded");
							}
						}
						else if (resourceType.Value == "/Form")
						{
							// The form stream gets the current container as Parent only while
							// DrawForm runs, and the entry is cleared afterwards.
							stream[PdfNames.Parent] = (context as PdfContentStreamContainer).ContentStreamContainer;

							DrawForm.Invoke(stream, graphicsState.Peek() as PdfRenderingGraphicsState, false);

							stream[PdfNames.Parent] = null;
						}
					}
				}
				else
				{
					// The resource name was not found. The logging and throwing rules match the
					// other XObject errors.
					switch (errorHandling)
					{
						case PdfRenderingErrorHandling.IgnorePageContentErrorsAndContinue:
						case PdfRenderingErrorHandling.IgnoreAllErrorsAndContinue:
						case PdfRenderingErrorHandling.ThrowException:
						case PdfRenderingErrorHandling.IgnorePageContentErrors:
						case PdfRenderingErrorHandling.IgnoreAllErrors:
							PdfRenderingError renderingerror = new PdfRenderingError(pageIndex, PdfRenderingErrorType.MissingObject, string.Format("XObject {0} could not be found", xobjectresourcename.Value));

							renderingErrors.Add(renderingerror);

							if (errorHandling == PdfRenderingErrorHandling.IgnoreAllErrors)
							{
								throw new Core.Exceptions.PdfInvalidDataException(renderingerror.Message);
							}
							break;
						case PdfRenderingErrorHandling.ThrowExceptionForAnyErrors:
							throw new Core.Exceptions.PdfInvalidDataException("XObject " + xobjectresourcename.Value + " could not be found");
					}
				}
			}
			else if ((int) op == 16969)
			{
				// Unlike XObject images, a masked inline image always goes to DrawMaskedImage.
				// Neither DecodeForNextGenEngine nor the mask's data is checked.
				PdfVisualImage decodedimage = HandleInlineImage(context as PdfContentStreamContainer, null, true, imageDecoderContext);
				if (decodedimage != null)
				{
					if (decodedimage.ImageStream != null)
					{
						if (decodedimage.IsImageMask)
						{
							DrawImageMask.Invoke(new GraphicImage(new ImageRenderingSurface(decodedimage, true)), (PdfRenderingGraphicsState) graphicsState.Peek());

							return;
						}
						else if (decodedimage.Mask == null)
						{
							DrawImage.Invoke(new GraphicImage(new ImageRenderingSurface(decodedimage, false)), (PdfRenderingGraphicsState) graphicsState.Peek());

							return;
						}
						else
						{
							DrawMaskedImage.Invoke(new GraphicImage(new ImageRenderingSurface(decodedimage, false)), (PdfRenderingGraphicsState) graphicsState.Peek());

							return;
						}
					}
				}

				// Reached when the inline image did not decode or produced no ImageStream.
				switch (errorHandling)
				{
					case PdfRenderingErrorHandling.IgnorePageContentErrorsAndContinue:
					case PdfRenderingErrorHandling.IgnoreAllErrorsAndContinue:
					case PdfRenderingErrorHandling.ThrowException:
					case PdfRenderingErrorHandling.IgnorePageContentErrors:
					case PdfRenderingErrorHandling.IgnoreAllErrors:
						PdfRenderingError renderingerror = new PdfRenderingError(pageIndex, PdfRenderingErrorType.MissingImageData, "Data for inline image could not be decoded");

						renderingErrors.Add(renderingerror);

						if (errorHandling == PdfRenderingErrorHandling.IgnoreAllErrors)
						{
							throw new Core.Exceptions.PdfInvalidDataException(renderingerror.Message);
						}
						break;
					case PdfRenderingErrorHandling.ThrowExceptionForAnyErrors:
						throw new Core.Exceptions.PdfInvalidDataException("Data for inline image could not be decoded");
				}
			}
			else if ((int) op == 16980)
			{
				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState) graphicsState.Peek();

				// Numbers the new text object and resets the matrices. Tm and Tlm start as the
				// same object; the line-moving branches later give Tm a new matrix, which ends the
				// sharing.
				state.OverPrintMode = ++textObjectCount;

				state.Tm = new PdfMatrix();

				state.Tlm = state.Tm;

				state.LastMatrix = new PdfMatrix();
			}
			else if ((int) op == 17748)
			{
				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState) graphicsState.Peek();

				// The text-ending branch passes the state's ClipPath, if any, to ClipPath with
				// nonzero winding and true as the last argument.
				if (state.ClipPath != null)
				{
					ClipPath.Invoke(state.ClipPath, state, PdfFillMode.NormalWinding, true);
				}
			}
			else if ((int) op == 21613)
			{
				PdfMatrix tm = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);

				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState) graphicsState.Peek();

				// Tm and Tlm share one matrix, while LastMatrix gets its own, so moving the pen
				// for each glyph leaves the line matrix alone.
				state.Tm = tm;

				state.Tlm = tm;

				state.LastMatrix = new PdfMatrix(tm);
			}
			else if ((int) op == 21618)
			{
				PdfGraphicsState state = graphicsState.Peek();

				state.TextRenderingMode = (PdfTextRenderingMode) doubleOperands[1];
			}
			else if ((int) op == 21626)
			{
				PdfGraphicsState state = graphicsState.Peek();

				// Stored as a fraction: an operand of 100 gives 1.0 and 50 gives 0.5.
				// AdvanceTextPosition and AddGlyph multiply by it.
				state.HorizontalScaling = doubleOperands[1] / 100;
			}
			else if ((int) op == 21619)
			{
				PdfGraphicsState state = graphicsState.Peek();

				state.TextRise = doubleOperands[1];
			}
			else if ((int) op == 21603)
			{
				PdfGraphicsState state = graphicsState.Peek();

				state.CharacterSpacing = doubleOperands[1];
			}
			else if ((int) op == 21623)
			{
				PdfGraphicsState state = graphicsState.Peek();

				state.WordSpacing = doubleOperands[1];
			}
			else if ((int) op == 21580)
			{
				PdfGraphicsState state = graphicsState.Peek();

				state.TextLeading = doubleOperands[1];
			}
			else if ((int) op == 21604)
			{
				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState) graphicsState.Peek();

				// Translates the line matrix in place, then restarts Tm and LastMatrix from it as
				// separate matrices.
				state.Tlm.Translate(doubleOperands[1], doubleOperands[2]);

				state.Tm = new PdfMatrix(state.Tlm);

				state.LastMatrix = new PdfMatrix(state.Tlm);
			}
			else if ((int) op == 21572)
			{
				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState) graphicsState.Peek();

				// Also sets the leading to the negated vertical offset. Moving by (0, -14) gives
				// TextLeading 14, which later next-line moves reuse.
				state.TextLeading = -doubleOperands[2];

				state.Tlm.Translate(doubleOperands[1], doubleOperands[2]);

				state.Tm = new PdfMatrix(state.Tlm);

				state.LastMatrix = new PdfMatrix(state.Tlm);
			}
			else if ((int) op == 21546)
			{
				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState) graphicsState.Peek();

				// Next line: translates by (0, -TextLeading). With leading 14, the line moves down
				// 14 units in text space.
				state.Tlm.Translate(0, -state.TextLeading);

				state.Tm = new PdfMatrix(state.Tlm);

				state.LastMatrix = new PdfMatrix(state.Tlm);
			}
			else if ((int) op == 21606)
			{
				PdfCosName name = objectOperands[0] as PdfCosName;

				double fontsize = doubleOperands[1];

				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState) graphicsState.Peek();

				// LoadFont also stores the font dictionary on the state. A missing resource is
				// replaced by a Helvetica dictionary, so Font is null only when a loader returns
				// null.
				state.Font = LoadFont(state, name);

				state.FontSize = fontsize;
			}
			else if ((int) op == 21610 || (int) op == 21578)
			{
				// Both values share one handler, which accepts a single string or an array of
				// strings and numbers.
				ShowTextOperand(objectOperands[0]);
			}
			else if (op == PdfContentStreamOperatorType.NextLineStringDisplay)
			{
				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState) graphicsState.Peek();

				state.Tlm.Translate(0, -state.TextLeading);

				state.Tm = new PdfMatrix(state.Tlm);

				state.LastMatrix = new PdfMatrix(state.Tlm);

				ShowTextOperand(objectOperands[0]);
			}
			else if (op == PdfContentStreamOperatorType.NextLineStringDisplayMinor)
			{
				PdfRenderingGraphicsState state = (PdfRenderingGraphicsState) graphicsState.Peek();

				// The spacings are set before the move and the show, so they already apply to this
				// string.
				state.WordSpacing = doubleOperands[1];

				state.CharacterSpacing = doubleOperands[2];

				state.Tlm.Translate(0, -state.TextLeading);

				state.Tm = new PdfMatrix(state.Tlm);

				state.LastMatrix = new PdfMatrix(state.Tlm);

				ShowTextOperand(objectOperands[0]);
			}
			else if (!Enum.IsDefined(typeof(PdfContentStreamOperatorType), op))
			{
				string message = "Invalid token in page content stream";

				switch (errorHandling)
				{
					case PdfRenderingErrorHandling.ThrowException:
					case PdfRenderingErrorHandling.ThrowExceptionForAnyErrors:
						throw new Core.Exceptions.PdfInvalidPageContentException(message);
					case PdfRenderingErrorHandling.IgnorePageContentErrorsAndContinue:
					case PdfRenderingErrorHandling.IgnoreAllErrorsAndContinue:
					case PdfRenderingErrorHandling.IgnorePageContentErrors:
					case PdfRenderingErrorHandling.IgnoreAllErrors:
						PdfRenderingError renderingerror = new PdfRenderingError(pageIndex, PdfRenderingErrorType.InvalidPageContentToken, message);

						renderingErrors.Add(renderingerror);

						// After logging, IgnoreAllErrors and IgnorePageContentErrors still throw;
						// the Continue modes go on with the next operator.
						if (errorHandling == PdfRenderingErrorHandling.IgnoreAllErrors || errorHandling == PdfRenderingErrorHandling.IgnorePageContentErrors)
						{
							throw new Core.Exceptions.PdfInvalidPageContentException(message);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Pops the clips still open at the end, down to initialClipDepth. For example, top depth 4
		/// and initial depth 1 give three PopClip calls. The state stack itself is not unwound.
		/// </summary>
		public override void HandleEndParsing()
		{
			int clipdepth = graphicsState.Peek().ClipDepth;

			while (clipdepth > initialClipDepth)
			{
				PopClip.Invoke();

				clipdepth--;
			}
		}

		/// <summary>
		/// Sets the stroking colour space: a device space named directly, with its initial colour
		/// black, or a colour space resource.
		/// </summary>
		private void SetStrokeColorSpace(PdfCosName name)
		{
			PdfGraphicsState state = graphicsState.Peek();
			// /Pattern is never treated as a device space here. It goes to
			// HandleSetStrokeColorSpace, as does any name that CreateFromCosColorSpace cannot
			// build.
			PdfColorSpace device = name.Value == "/Pattern" ? null : PdfColorSpace.CreateFromCosColorSpace(name);
			if (device != null)
			{
				state.StrokeColorSpaceID = name.Value;
				state.StrokeColorSpace = device;
				// A newly chosen device space starts with its initial colour from InitialColor.
				state.StrokeColor = InitialColor(device);
			}
			else
			{
				HandleSetStrokeColorSpace(state, (context as PdfContentStreamContainer).ContentStreamContainer, name);
			}
		}

		/// <summary>
		/// Sets the non-stroking colour space, as SetStrokeColorSpace does for stroking.
		/// </summary>
		private void SetFillColorSpace(PdfCosName name)
		{
			PdfGraphicsState state = graphicsState.Peek();
			PdfColorSpace device = name.Value == "/Pattern" ? null : PdfColorSpace.CreateFromCosColorSpace(name);
			if (device != null)
			{
				state.FillColorSpaceID = name.Value;
				state.FillColorSpace = device;
				state.FillColor = InitialColor(device);
			}
			else
			{
				HandleSetFillColorSpace(state, (context as PdfContentStreamContainer).ContentStreamContainer, name);
			}
		}

		/// <summary>
		/// All components are zero except K, which is 1 for CMYK: DeviceCMYK gives (0,0,0,1) and
		/// DeviceRGB gives (0,0,0), black in both cases.
		/// </summary>
		private static double[] InitialColor(PdfColorSpace colorSpace)
		{
			double[] color = new double[colorSpace.ColorComponentCount];
			if (colorSpace.Type == PdfColorSpaceType.Cmyk)
			{
				color[3] = 1;
			}
			return color;
		}

		/// <summary>
		/// Copies alpha, soft mask and blend mode from a named graphics-state resource into the
		/// given state. A missing resource changes nothing and raises no event.
		/// </summary>
		private void ApplyExtGState(PdfCosName resourceName, PdfGraphicsState state)
		{
			PdfCosDictionary graphicsstate = (context as PdfContentStreamContainer).GetGraphicsStateResource(resourceName);

			if (graphicsstate != null)
			{
				// The current value serves as the default, so an absent key leaves that alpha
				// unchanged.
				state.FillAlpha = graphicsstate.GetKeyValueAsNumber(PdfNames.ca, state.FillAlpha);

				state.StrokeAlpha = graphicsstate.GetKeyValueAsNumber(PdfNames.CA, state.StrokeAlpha);

				// A soft-mask dictionary replaces the current mask, the name /None clears it, and
				// any other value leaves it as it is.
				PdfCosDictionary smask = graphicsstate[PdfNames.SMask] as PdfCosDictionary;

				if (smask != null)
				{
					((PdfRenderingGraphicsState) state).SoftMask = GraphicSoftMask.CreateFromCosDictionary(smask);
				}
				else
				{
					PdfCosName name = graphicsstate[PdfNames.SMask] as PdfCosName;

					if (name != null)
					{
						if (name.Value == "/None")
						{
							((PdfRenderingGraphicsState) state).SoftMask = null;
						}
					}
				}

				// AlphaChanged is raised whenever the resource exists, even when no alpha or mask
				// value changed.
				AlphaChanged.Invoke(state as PdfRenderingGraphicsState);

				try
				{
					// /Compatible is read as /Normal. After the leading slash is removed, the name
					// is parsed as PdfBlendMode ignoring case, so /Multiply becomes Multiply.
					string blendmode = graphicsstate.GetKeyValueAsString(PdfNames.BM, "/Normal");

					if (blendmode == "/Compatible")
					{
						blendmode = "/Normal";
					}

					// A name that is not in PdfBlendMode makes Enum.Parse throw. The empty catch
					// then leaves BlendMode unchanged, and BlendModeChanged is not raised.
					state.BlendMode = (PdfBlendMode) Enum.Parse(typeof(PdfBlendMode), blendmode.Substring(1), true);

					BlendModeChanged.Invoke(state as PdfRenderingGraphicsState);
				}
				catch
				{
				}
			}
		}

		private GraphicShading LoadShading(PdfGraphicsState state, PdfCosName resourceName)
		{
			PdfCosDictionary shadingdictionary = (context as PdfContentStreamContainer).GetShadingResource(resourceName);

			return LoadShading(state, shadingdictionary);
		}

		/// <summary>
		/// Accepts a shading dictionary or a pattern dictionary. A PatternType key means the
		/// shading comes from the Shading entry, and the pattern's Matrix, if present, becomes both
		/// Matrix and CTM of the result. Otherwise Matrix is a new PdfMatrix and CTM is built from
		/// the current CTM.
		/// </summary>
		private GraphicShading LoadShading(PdfGraphicsState state, PdfCosDictionary dictionary)
		{
			GraphicShading f = null;

			PdfMatrix item = null;

			if (dictionary != null)
			{
				if (dictionary[PdfNames.PatternType] != null)
				{
					PdfCosArray registryKeys = dictionary[PdfNames.Matrix] as PdfCosArray;

					if (registryKeys != null)
					{
						double[] settingvalues = NumberArrayReader.ToNumbers(registryKeys);

						// Uses the first six numbers of the pattern's Matrix array.
						item = new PdfMatrix(settingvalues[0], settingvalues[1], settingvalues[2], settingvalues[3], settingvalues[4], settingvalues[5]);
					}

					dictionary = dictionary[PdfNames.Shading] as PdfCosDictionary;
				}

				if (dictionary != null)
				{
					f = GraphicShading.CreateFromCosShadingDictionary(dictionary);
				}
			}

			if (f != null)
			{
				if (item != null)
				{
					f.Matrix = item;

					f.CTM = item;
				}
				else
				{
					f.Matrix = new PdfMatrix();

					f.CTM = new PdfMatrix(state.CTM);
				}
			}

			return f;
		}

		/// <summary>
		/// Resolves a font resource to a RenderFont. It checks the local cache by name first, then
		/// the shared cache by object number, and otherwise loads the font according to its
		/// Subtype.
		/// </summary>
		private RenderFont LoadFont(PdfGraphicsState state, PdfCosName resourceName)
		{
			RenderFont result = null;

			string fontresourcename = "F:" + resourceName.Value;

			long resourceobjectnumber = 0;

			PdfCosDictionary fontdictionary = (context as PdfContentStreamContainer).GetFontResource(resourceName);

			if (fontdictionary == null)
			{
				string message = string.Format("Font {0} cannot be found", resourceName.Value);

				switch (errorHandling)
				{
					case PdfRenderingErrorHandling.ThrowExceptionForAnyErrors:
						throw new Core.Exceptions.PdfInvalidPageContentException(message);
					case PdfRenderingErrorHandling.IgnorePageContentErrorsAndContinue:
					case PdfRenderingErrorHandling.IgnoreAllErrorsAndContinue:
					case PdfRenderingErrorHandling.ThrowException:
					case PdfRenderingErrorHandling.IgnorePageContentErrors:
					case PdfRenderingErrorHandling.IgnoreAllErrors:
						PdfRenderingError renderingerror = new PdfRenderingError(pageIndex, PdfRenderingErrorType.MissingObject, message);

						renderingErrors.Add(renderingerror);

						if (errorHandling == PdfRenderingErrorHandling.IgnoreAllErrors)
						{
							throw new Core.Exceptions.PdfInvalidPageContentException(message);
						}
						break;
				}

				// After the error is handled, a Type1 Helvetica dictionary with WinAnsiEncoding is
				// used instead, so the text still renders. Its object number stays 0, so it is
				// never put in the shared cache.
				fontdictionary = new PdfCosDictionaryContainer();

				fontdictionary[PdfNames.Type] = PdfNames.Font;

				fontdictionary[PdfNames.Subtype] = PdfNames.Type1;

				fontdictionary[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;

				fontdictionary[PdfNames.BaseFont] = new PdfCosName("/Helvetica");
			}
			else
			{
				PdfCosDictionaryContainer dictionaryContainer = fontdictionary as PdfCosDictionaryContainer;

				if (dictionaryContainer != null)
				{
					// Only a PdfCosDictionaryContainer has an object number. Any other dictionary
					// stays at 0 and uses the local cache only.
					resourceobjectnumber = dictionaryContainer.OriginalObjectNumber;
				}
			}

			// Set on every call, cache hits included, so the state always carries the dictionary
			// of the selected resource.
			state.FontDictionary = fontdictionary;

			if (localFontCache.ContainsKey(fontresourcename))
			{
				result = (RenderFont) localFontCache[fontresourcename];
			}
			else if (resourceobjectnumber != 0 && sharedFontCache.ContainsKey(resourceobjectnumber))
			{
				result = (RenderFont) sharedFontCache[resourceobjectnumber];
			}
			else
			{
				PdfCosName type = fontdictionary[PdfNames.Subtype] as PdfCosName;

				PdfCosObject descendantfonts = fontdictionary[PdfNames.DescendantFonts];

				PdfCosObject charprocs = fontdictionary[PdfNames.CharProcs];

				// Unknown subtypes fall back to LoadSimpleFont. Without a Subtype, CharProcs
				// selects the Type3 loader, DescendantFonts the Type0 loader, and anything else a
				// simple font.
				if (type != null)
				{
					if (type.Value == "/Type0")
					{
						result = FontLoader.LoadType0Font(fontdictionary, FontSubstitution);
					}
					else if (type.Value == "/Type1")
					{
						result = FontLoader.LoadSimpleFont(fontdictionary, FontSubstitution);
					}
					else if (type.Value == "/MMType1")
					{
						result = FontLoader.LoadSimpleFont(fontdictionary, FontSubstitution);
					}
					else if (type.Value == "/TrueType")
					{
						result = FontLoader.LoadSimpleFont(fontdictionary, FontSubstitution);
					}
					else if (type.Value == "/Type3")
					{
						result = FontLoader.LoadType3Font(fontdictionary);
					}
					else
					{
						result = FontLoader.LoadSimpleFont(fontdictionary, FontSubstitution);
					}
				}
				else if (charprocs != null)
				{
					result = FontLoader.LoadType3Font(fontdictionary);
				}
				else if (descendantfonts != null)
				{
					result = FontLoader.LoadType0Font(fontdictionary, FontSubstitution);
				}
				else
				{
					result = FontLoader.LoadSimpleFont(fontdictionary, FontSubstitution);
				}

				// A null result is not cached, so the same resource is loaded again on each later
				// selection.
				if (result != null)
				{
					localFontCache[fontresourcename] = result;

					if (resourceobjectnumber != 0)
					{
						sharedFontCache[resourceobjectnumber] = result;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Builds the glyph list for one show operator and passes the state to ShowText once. An
		/// array number n moves the pen by -n times the font size times 0.001: with n=250 and size
		/// 12 the pen moves back 3 units.
		/// </summary>
		private void ShowTextOperand(PdfCosObject cosObject)
		{
			PdfRenderingGraphicsState state = graphicsState.Peek() as PdfRenderingGraphicsState;

			// With no font selected, nothing is shown and ShowText is not called.
			if (state.Font == null)
			{
				return;
			}

			// A new list for each operator. AddGlyph treats an empty list as the first glyph and
			// sets DeviceMatrix from it.
			state.GlyphRenderModes = new List<GlyphDisplayContext>();

			if (cosObject.Type == PdfCosObjectType.Array)
			{
				PdfCosArray displayarray = cosObject as PdfCosArray;

				for (int i = 0; i < displayarray.Length; i++)
				{
					if (displayarray[i].Type == PdfCosObjectType.String)
					{
						AddStringGlyphs(state, displayarray[i] as PdfCosString);
					}
					else if (displayarray[i].Type == PdfCosObjectType.Number)
					{
						AdvanceTextPosition(state, -((PdfCosNumber) displayarray[i]).Value * state.FontSize * 0.001);
					}
				}
			}
			else if (cosObject.Type == PdfCosObjectType.String)
			{
				PdfCosString singledisplay = cosObject as PdfCosString;

				AddStringGlyphs(state, singledisplay);
			}

			ShowText.Invoke(state);
		}

		/// <summary>
		/// ReadCode returns one code and its byte length, and CodeCMap.Lookup maps the code to a
		/// CID. A negative CID adds no glyph and no width, but its bytes are still consumed.
		/// </summary>
		private void AddStringGlyphs(PdfRenderingGraphicsState state, PdfCosString text)
		{
			byte[] data = text.BinaryValue;

			int nextPos = 0;

			int charcode = 0, currentsize = 0, wordindex = -1;

			while (nextPos < data.Length)
			{
				charcode = state.Font.CodeCMap.ReadCode(data, nextPos, out currentsize);

				wordindex = state.Font.CodeCMap.Lookup(charcode);

				if (wordindex >= 0)
				{
					AddGlyph(state, wordindex);
				}

				// Word spacing applies only to the single-byte code 32 and is added unscaled by
				// font size. It is multiplied by HorizontalScaling only in horizontal writing.
				if (charcode == 32 && currentsize == 1)
				{
					AdvanceTextPosition(state, state.WordSpacing);
				}

				nextPos += currentsize;
			}
		}

		/// <summary>
		/// Moves LastMatrix in place. In horizontal writing the advance is multiplied by
		/// HorizontalScaling; in vertical writing it is applied along y unscaled.
		/// </summary>
		private void AdvanceTextPosition(PdfRenderingGraphicsState state, double advance)
		{
			if (state.Font.IsHorizontal)
			{
				state.LastMatrix.Translate(advance * state.HorizontalScaling, 0);
			}
			else
			{
				state.LastMatrix.Translate(0, advance);
			}
		}

		/// <summary>
		/// Places one glyph, where charCode holds the CID from the CMap lookup. The glyph position
		/// is LastMatrix times a size, scaling and rise matrix, and the pen then advances by the
		/// glyph's width or vertical advance.
		/// </summary>
		private void AddGlyph(PdfRenderingGraphicsState state, int charCode)
		{
			// For example, size 10, scaling 1 and rise 2 give (10,0,0,10,0,2), which scales glyph
			// space by 10 and lifts it by 2.
			PdfMatrix textmatrix = new PdfMatrix(state.FontSize * state.HorizontalScaling, 0, 0, state.FontSize, 0, state.TextRise);

			int glyphindex = state.Font.GlyphOf(charCode);

			PdfMatrix matriximage = null;

			if (!state.Font.IsHorizontal)
			{
				// For vertical writing the pen is saved, then shifted by the position vector, and
				// the saved matrix is restored after the glyph. With default metrics and width
				// 1000, the vector is (500,880), so at size 10 the shift is (-5,-8.8).
				matriximage = new PdfMatrix(state.LastMatrix);

				state.Font.GetVerticalMetrics(charCode, glyphMetrics);

				double x = glyphMetrics[3] * 0.001;
				double y = glyphMetrics[4] * 0.001;

				double x2 = x * state.FontSize;
				double y2 = y * state.FontSize;

				state.LastMatrix.Translate(-x2, -y2);
			}

			PdfMatrix newctm = new PdfMatrix(state.LastMatrix);

			newctm.Multiply(textmatrix);

			// DeviceMatrix keeps the first glyph's transform without its translation. Each glyph
			// then records only its own X and Y.
			if (state.GlyphRenderModes.Count == 0)
			{
				state.DeviceMatrix = new PdfMatrix(newctm);

				state.DeviceMatrix.TX = 0;

				state.DeviceMatrix.TY = 0;
			}

			GlyphDisplayContext positionedglyph = new GlyphDisplayContext();

			positionedglyph.GlyphIndex = glyphindex;

			positionedglyph.X = newctm.TX;

			positionedglyph.Y = newctm.TY;

			state.GlyphRenderModes.Add(positionedglyph);

			// Outlines are registered unless the program uses glyph procedures. A code 32 that
			// maps to glyph 0 in a CMap named /WinAnsiEncoding gets no outline.
			if (state.Font.Program.Program.GlyphLookup != GlyphMapping.GlyphProcedure)
			{
				if (!(charCode == 32 && glyphindex == 0 && state.Font.CodeCMap.Name == "/WinAnsiEncoding"))
				{
					GlyphDefinition glyphdef = state.Font.Program.Program.RegisterOutline(glyphindex, state.Font);

					positionedglyph.VectorGlyph = glyphdef;
				}
			}

			if (state.Font.IsHorizontal)
			{
				state.Font.GetWidth(charCode, glyphMetrics);

				// For example, width 500, size 12 and character spacing 1 give 500 × 0.001 × 12 +
				// 1 = 7, which is then multiplied by HorizontalScaling.
				double glyphwidth = glyphMetrics[2] * 0.001 * state.FontSize + state.CharacterSpacing;

				state.LastMatrix.Translate(glyphwidth * state.HorizontalScaling, 0);
			}
			else
			{
				state.Font.GetVerticalMetrics(charCode, glyphMetrics);

				double glyphheight = glyphMetrics[2] * 0.001 * state.FontSize + state.CharacterSpacing;

				// Restores the pen from before the position shift, then moves it by the vertical
				// advance. The default advance of -1000 at size 10 with no spacing moves the pen
				// -10 along y.
				state.LastMatrix = matriximage;

				state.LastMatrix.Translate(0, glyphheight);
			}

		}
	}
}
