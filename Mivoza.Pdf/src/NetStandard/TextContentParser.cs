/*
 * Extracts text from a PDF content stream by interpreting its operators against a stack of
 * graphics states inherited from PdfContentParser. Fonts named by Tf are resolved from the current
 * resources, and their decoders and metrics are cached in the shared TextExtractionContext.
 * Text-showing operators are decoded in one of two ways: as plain strings into TextItems, or, when
 * EnableExtendedInformation is set, as PdfTextFragment objects whose glyph boxes LayoutGlyphs
 * places in page space. Form XObjects are parsed by a child parser that shares the context, work
 * buffer and active-form list, and its output is appended where the Do operator occurred. In
 * extended mode the parser also tracks marked-content ids and text positioning, and LayoutGlyphs
 * advances the text line matrix, can clip glyphs to a rectangle, and inserts synthetic spaces at
 * wide gaps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Operator handler on top of PdfContentParser. The graphics-state stack, context, work buffer
    /// and content stream container it uses are inherited from that base, and the results are read
    /// through Fragments or TextItems after parsing.
    /// </summary>
    internal class TextContentParser : PdfContentParser
    {
        /// <summary>
        /// Top-level constructor with no container and no active marked-content id. Because
        /// inheritedMarkedContentId keeps its field default of -1, an EMC that returns to depth 0
        /// clears the id.
        /// </summary>
        public TextContentParser(byte[] buffer)
            : base(null, buffer)
        {
            this.fragments = new List<PdfTextFragment>();
            this.textItems = new List<string>();
            lastOperator = PdfContentStreamOperatorType.Stroke;
            this.markedContentId = -1;
            this.markedContentDepth = 0;
        }

        /// <summary>
        /// Constructor for nested form content. The parent's id becomes both the current and the
        /// inherited id, so closing marked content inside the form falls back to the parent's id
        /// instead of -1.
        /// </summary>
        internal TextContentParser(PdfContentStreamContainer container, PdfGraphicsState parentState, int markedContentId, byte[] buffer)
            : base(container, parentState, buffer)
        {
            this.fragments = new List<PdfTextFragment>();
            this.textItems = new List<string>();
            lastOperator = PdfContentStreamOperatorType.Stroke;
            this.markedContentId = markedContentId;
            this.inheritedMarkedContentId = markedContentId;
            this.markedContentDepth = 0;
        }

        /// <summary>
        /// Filled only in extended mode, one fragment per text-showing operator that has a cached
        /// decoder. Fragments from child forms are appended in the order their Do operators appear.
        /// </summary>
        protected List<PdfTextFragment> fragments;

        /// <summary>
        /// Filled only when extended information is off: one decoded string per Tj, ', " or TJ.
        /// </summary>
        protected List<string> textItems;

        private PdfContentStreamOperatorType lastOperator;

        /// <summary>
        /// Id stamped on each new fragment as MarkedContentIdentifier; -1 means no marked content
        /// is active.
        /// </summary>
        private int markedContentId;

        /// <summary>
        /// Counts the BDC/BMC sections opened since an id became active, so the matching EMC can
        /// tell when the outermost one closes.
        /// </summary>
        private int markedContentDepth;

        /// <summary>
        /// Value markedContentId returns to whenever markedContentDepth drops back to 0.
        /// </summary>
        private int inheritedMarkedContentId = -1;

        /// <summary>
        /// Form streams currently being parsed along the chain of nested Do calls. The same list
        /// object is handed to each child, so a form that draws itself, directly or through other
        /// forms, is found by reference and skipped instead of recursing without end.
        /// </summary>
        private List<PdfCosStream> activeForms = new List<PdfCosStream>();

        internal List<PdfTextFragment> Fragments
        {
            get { return this.fragments; }
        }

        internal List<string> TextItems
        {
            get { return this.textItems; }
        }

        /// <summary>
        /// Replaces the current id only; the inherited id and the depth counter are left as they
        /// are.
        /// </summary>
        internal void SetMarkedContentId(int markedContentId)
        {
            this.markedContentId = markedContentId;
        }

        /// <summary>
        /// Sets the container that later PdfTextFragment instances are constructed with.
        /// </summary>
        internal void SetContainer(PdfContentStreamContainer container)
        {
            contentStreamContainer = container;
        }

        /// <summary>
        /// Dispatches a single operator. State operators, Do, Tf and every text-showing operator
        /// are handled in both modes. Marked-content and text-positioning operators are handled
        /// only when extended information is on, because plain text output needs no positions.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Operators with unusable operands are dropped without any other effect.
            if (!IsValidOperator(op, doubleOperands, objectOperands))
            {
                return;
            }

            TextExtractionContext context = this.context as TextExtractionContext;
            // The top of the stack is the current state. Most branches below read it and write
            // their changes into it.
            PdfGraphicsState previousGraphicsState = this.graphicsState.Peek();
            if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // q pushes a copy of the current state, so that any changes made before the
                // matching Q are thrown away when it pops.
                this.graphicsState.Push(new PdfGraphicsState(previousGraphicsState));
            }
            else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                this.graphicsState.Pop();
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // Inline images go to the base handler using the current resources; no text is
                // taken from them.
                HandleInlineImage(new PdfContentStreamContainer((context.Resources as PdfCosDictionaryContainer)), null, false, null);
            }
            else if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                context = this.context as TextExtractionContext;

                PdfCosDictionary previousResources = context.Resources as PdfCosDictionary;

                PdfCosName name = objectOperands[0] as PdfCosName;

                // Looks up the operand name under /XObject in the resources that are active right
                // now, which are the form's own resources when this runs inside a nested form.
                PdfCosStream xObjectContainer = PdfContentStreamContainer.FindResource(previousResources, PdfNames.XObject, name) as PdfCosStream;

                if (xObjectContainer != null)
                {
                    // Only /Form subtypes are parsed; image XObjects are skipped. A form already
                    // in activeForms is skipped as well, which breaks cycles.
                    if (xObjectContainer.GetString("/Subtype", "") == "/Form" && !this.activeForms.Exists(s => ReferenceEquals(s, xObjectContainer)))
                    {
                        PdfCosArray formMatrixContainer = xObjectContainer[PdfNames.Matrix] as PdfCosArray;
                        PdfMatrix formMatrix;
                        // If the form has a /Matrix, a copy of the state gets its CTM multiplied
                        // by that matrix, so the caller's state stays unchanged. Without a /Matrix
                        // the current state is passed on as it is.
                        if (formMatrixContainer != null)
                        {
                            formMatrix = new PdfMatrix(formMatrixContainer.GetDoubleArray());
                            previousGraphicsState = new PdfGraphicsState(previousGraphicsState);
                            previousGraphicsState.CTM.Multiply(formMatrix);
                        }

                        // The child starts from the current marked-content id and shares the work
                        // buffer.
                        ColorTextContentParser childContainer = new ColorTextContentParser(new PdfFormXObject(xObjectContainer), previousGraphicsState, this.markedContentId, this.workBuffer);
                        // The form dictionary gets the enclosing resources as /Parent and becomes
                        // the context's resources while its stream is parsed, so lookups inside
                        // the form start at the form's own entries.
                        xObjectContainer[PdfNames.Parent] = previousResources;
                        context.Resources = xObjectContainer;

                        childContainer.Context = context;
                        childContainer.activeForms = this.activeForms;
                        // Push before parsing and pop right after, so the list always mirrors the
                        // current nesting of forms.
                        this.activeForms.Add(xObjectContainer);
                        childContainer.ParseContent(xObjectContainer.DecodedStream, true, true);
                        this.activeForms.RemoveAt(this.activeForms.Count - 1);
                        // Undoes the /Parent link and the resources swap once the child returns.
                        // The parent needs these restored before it handles any further operator.
                        xObjectContainer[PdfNames.Parent] = null;
                        context.Resources = previousResources;

                        // The child's results are merged in whichever of the two modes is active.
                        if (context.Options.EnableExtendedInformation)
                        {
                            for (int i = 0; i < childContainer.Fragments.Count; i++)
                            {
                                fragments.Add(childContainer.Fragments[i]);
                            }
                        }
                        else
                        {
                            textItems.AddRange(childContainer.TextItems);
                        }
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
            {
                context = this.context as TextExtractionContext;
                // Tf operands are a font resource name ([0]) and a size ([1]). A non-name first
                // operand leaves the font id empty.
                previousGraphicsState.FontSize = doubleOperands[1];
                PdfCosName fontControlSelection = objectOperands[0] as PdfCosName;
                previousGraphicsState.FontDictionaryID = fontControlSelection != null ? fontControlSelection.Value : "";
                previousGraphicsState.FontDictionary = PdfContentStreamContainer.FindResource(context.Resources, PdfNames.Font, fontControlSelection) as PdfCosDictionary;

                // If the font resource cannot be found, a Type1 Helvetica dictionary with
                // WinAnsiEncoding is built in its place, so text using this font can still be
                // decoded.
                if (previousGraphicsState.FontDictionary == null)
                {
                    previousGraphicsState.FontDictionary = new PdfCosDictionaryContainer();
                    previousGraphicsState.FontDictionary[PdfNames.Type] = PdfNames.Font;
                    previousGraphicsState.FontDictionary[PdfNames.Subtype] = PdfNames.Type1;
                    previousGraphicsState.FontDictionary[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                    previousGraphicsState.FontDictionary[PdfNames.BaseFont] = new PdfCosName("/Helvetica");
                }

                // One decoder is kept per font dictionary in the shared context, so later Tf
                // operators and nested forms that use the same dictionary reuse it.
                if (!context.FontDecoderCache.ContainsKey(previousGraphicsState.FontDictionary))
                {
                    context.FontDecoderCache[previousGraphicsState.FontDictionary] = new FontTextDecoder(previousGraphicsState.FontDictionary, context.Encodings);
                }

                if (context.Options.EnableExtendedInformation)
                {
                    // Metrics are built only in extended mode. FromDictionaries can return null;
                    // in that case nothing is cached, and fragments in this font keep their
                    // decoded glyphs but get no layout, no text and no advance of the text line
                    // matrix.
                    if (!context.FontMetricsCache.ContainsKey(previousGraphicsState.FontDictionary))
                    {
                        PdfFontMetrics symbolContainer = PdfFontMetrics.FromDictionaries(previousGraphicsState.FontDictionary, context.FontDecoderCache[previousGraphicsState.FontDictionary].Encoding);
                        if (symbolContainer != null)
                        {
                            context.FontMetricsCache[previousGraphicsState.FontDictionary] = symbolContainer;
                        }
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.ShowText)
            {
                // Tj: shows one string at the current position.
                PdfCosString s = objectOperands[0] as PdfCosString;
                ProcessTextString(previousGraphicsState, context as TextExtractionContext, s, op, markedContentId);
            }
            else if (op == PdfContentStreamOperatorType.ShowText3)
            {
                // The ' operator moves to the next line first and then shows its string.
                HandleMoveStartNextTextLine(previousGraphicsState);
                PdfCosString s = objectOperands[0] as PdfCosString;
                ProcessTextString(previousGraphicsState, context as TextExtractionContext, s, op, markedContentId);
            }
            else if (op == PdfContentStreamOperatorType.ShowText4)
            {
                // The " operator sets word spacing from its first number and character spacing
                // from its second, moves to the next line, and then shows its string.
                previousGraphicsState.WordSpacing = doubleOperands[0];
                previousGraphicsState.CharacterSpacing = doubleOperands[1];
                HandleMoveStartNextTextLine(previousGraphicsState);
                PdfCosString s = objectOperands[0] as PdfCosString;
                ProcessTextString(previousGraphicsState, context as TextExtractionContext, s, op, markedContentId);
            }
            else if (op == PdfContentStreamOperatorType.ShowText2)
            {
                // TJ: an array of strings and numeric adjustments. Nothing is produced if no font
                // is set or no decoder is cached for it.
                PdfCosArray array = objectOperands[0] as PdfCosArray;
                context = this.context as TextExtractionContext;
                if (previousGraphicsState.FontDictionary != null)
                {
                    if (context.FontDecoderCache.ContainsKey(previousGraphicsState.FontDictionary))
                    {
                        FontTextDecoder processToken = context.FontDecoderCache[previousGraphicsState.FontDictionary];
                        if (context.Options.EnableExtendedInformation)
                        {
                            // The text array mixes strings and numbers. Each number shifts the
                            // following glyphs, and the running total is stored as the first
                            // corner's X for LayoutGlyphs to subtract.
                            List<PdfTextGlyph> glyphs = new List<PdfTextGlyph>();
                            // Sum of every number seen so far, given to each glyph of the next
                            // string. For [(A) 100 (B)], A gets 0 and B gets 100; with A 600 units
                            // wide, LayoutGlyphs starts B at 600 - 100 = 500.
                            double glyphDisplacementAcum = 0;
                            // Reset whenever a string appears, so it ends up holding only the
                            // numbers that come after the last string.
                            double setCorners = 0;
                            for (int i = 0; i < array.Length; i++)
                            {
                                PdfCosString objectOperand = array[i] as PdfCosString;
                                if (objectOperand != null)
                                {
                                    List<PdfTextGlyph> glyphConfiguration = processToken.DecodeGlyphs(objectOperand.BinaryValue);
                                    for (int j = 0; j < glyphConfiguration.Count; j++)
                                    {
                                        glyphConfiguration[j].GlyphCorners[0].X = glyphDisplacementAcum;
                                    }
                                    setCorners = 0;
                                    glyphs.AddRange(glyphConfiguration);
                                }
                                else
                                {
                                    PdfCosNumber displacementValue = array[i] as PdfCosNumber;
                                    if (displacementValue != null)
                                    {
                                        glyphDisplacementAcum += displacementValue.Value;
                                        setCorners += displacementValue.Value;
                                    }
                                }
                            }
                            // The effective font size is the font size times the Y scale of CTM
                            // combined with Tm.
                            PdfMatrix matrix = new PdfMatrix(previousGraphicsState.CTM);
                            matrix.Multiply(previousGraphicsState.Tm);
                            PdfPoint transformedFontSize = matrix.GetScaleFactor();
                            // A TJ becomes one fragment covering all of its strings, with the id
                            // taken from the field.
                            PdfTextFragment processToken1 = new PdfTextFragment(contentStreamContainer);
                            processToken1.FontSize = previousGraphicsState.FontSize;
                            processToken1.TransformedFontSize = previousGraphicsState.FontSize * transformedFontSize.Y;
                            processToken1.PostScriptFontName = previousGraphicsState.GetFontNameWithoutSubsetTag();
                            processToken1.Font = previousGraphicsState.FontDictionary;
                            processToken1.Glyphs = new PdfTextGlyphCollection(glyphs);
                            processToken1.MarkedContentIdentifier = this.markedContentId;
                            fragments.Add(processToken1);
                            // Style is applied after the fragment has been added to the list and
                            // before layout fills in its text.
                            ApplyFragmentStyle(processToken1, previousGraphicsState);
                            if (context.FontMetricsCache.ContainsKey(previousGraphicsState.FontDictionary))
                            {
                                PdfFontMetrics processSymbol = context.FontMetricsCache[previousGraphicsState.FontDictionary];
                                LayoutGlyphs(processToken1, previousGraphicsState, processSymbol, context.Options);
                            }
                            // LayoutGlyphs moves the line matrix only to the end of the last
                            // glyph, so trailing numbers are applied here. For [(AB) -250] at size
                            // 12 with scaling 1, Tlm moves 250 * 12 / 1000 = 3 units to the right.
                            if (setCorners != 0d)
                            {
                                previousGraphicsState.Tlm.Translate(-setCorners * previousGraphicsState.FontSize / 1000.0 * previousGraphicsState.HorizontalScaling, 0);
                            }
                        }
                        else
                        {
                            // In plain mode the numbers are ignored and the strings are joined
                            // into one item, so no spaces are added for large adjustments.
                            StringBuilder builder = new StringBuilder();
                            for (int i = 0; i < array.Length; i++)
                            {
                                PdfCosString objectOperand = array[i] as PdfCosString;
                                if (objectOperand != null)
                                {
                                    var gcp = processToken.DecodeText(objectOperand.BinaryValue);
                                    builder.Append(gcp);
                                }
                            }
                            textItems.Add(builder.ToString());
                        }
                    }
                }
            }
            else if (context.Options.EnableExtendedInformation)
            {
                if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
                {
                    // BDC with an inline property dictionary. Its MCID is taken only when no id is
                    // active, so an id that is already current (including one inherited from a
                    // parent form) stays in effect for nested sections.
                    if (objectOperands.Count > 1)
                    {
                        PdfCosDictionary propertyCollection = objectOperands[1] as PdfCosDictionary;
                        if (propertyCollection != null)
                        {
                            int mcid = propertyCollection.GetInt(PdfNames.MCID, -1);
                            if (mcid != -1 && markedContentId == -1)
                            {
                                markedContentId = mcid;
                            }
                        }
                    }

                    // Depth grows only while some id is active, including an inherited one.
                    if (markedContentId != -1)
                    {
                        this.markedContentDepth++;
                    }
                }
                else if (op == PdfContentStreamOperatorType.BeginMarkedContent)
                {
                    // A BMC is counted only inside an id section, so its EMC does not close the
                    // outer section too early.
                    if (this.markedContentDepth > 0)
                    {
                        this.markedContentDepth++;
                    }
                }
                else if (op == PdfContentStreamOperatorType.EndMarkedContent)
                {
                    // Depth never drops below 0. If an EMC arrives with no open section, the id is
                    // still reset to the inherited value.
                    if (this.markedContentDepth > 0)
                    {
                        this.markedContentDepth--;
                    }

                    // Returning to depth 0 restores the id inherited from a parent form, or -1.
                    if (this.markedContentDepth == 0)
                    {
                        markedContentId = inheritedMarkedContentId;
                    }
                }
                else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
                {
                    HandleConcatenateMatrix(previousGraphicsState, doubleOperands);
                }
                else if (op == PdfContentStreamOperatorType.BeginText)
                {
                    HandleBeginText(previousGraphicsState);
                }
                else if (op == PdfContentStreamOperatorType.SetTextMatrix)
                {
                    HandleSetTextMatrix(previousGraphicsState, doubleOperands);
                }
                else if (op == PdfContentStreamOperatorType.MoveTextPosition)
                {
                    HandleMoveTextPosition(previousGraphicsState, doubleOperands);
                }
                else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
                {
                    HandleMoveTextPositionSetLeading(previousGraphicsState, doubleOperands);
                }
                else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
                {
                    HandleMoveStartNextTextLine(previousGraphicsState);
                }
                else if (op == PdfContentStreamOperatorType.SetCharacterSpacing)
                {
                    HandleSetCharacterSpacing(previousGraphicsState, doubleOperands);
                }
                else if (op == PdfContentStreamOperatorType.SetWordSpacing)
                {
                    HandleSetWordSpacing(previousGraphicsState, doubleOperands);
                }
                else if (op == PdfContentStreamOperatorType.SetTextHorizontalScaling)
                {
                    HandleSetTextHorizontalScaling(previousGraphicsState, doubleOperands);
                }
                else if (op == PdfContentStreamOperatorType.SetTextLeading)
                {
                    HandleSetTextLeading(previousGraphicsState, doubleOperands);
                }
                else if (op == PdfContentStreamOperatorType.SetTextRendering)
                {
                    HandleSetTextRendering(previousGraphicsState, doubleOperands);
                }
                else if (op == PdfContentStreamOperatorType.SetTextRise)
                {
                    HandleSetTextRise(previousGraphicsState, doubleOperands);
                }
            }

            lastOperator = op;
        }

        /// <summary>
        /// Decodes one string for Tj, ' and ", producing either a laid-out fragment or a plain text
        /// item. Nothing is produced if no font is set or no decoder is cached. Unlike TJ, no
        /// trailing adjustment exists, so the text line matrix is advanced only by LayoutGlyphs.
        /// </summary>
        protected internal virtual void ProcessTextString(PdfGraphicsState state, TextExtractionContext serializer, PdfCosString text, PdfContentStreamOperatorType operatorType, int markedContentId)
        {
            byte[] stringValue = text.BinaryValue;
            if (state.FontDictionary != null)
            {
                if (serializer.FontDecoderCache.ContainsKey(state.FontDictionary))
                {
                    FontTextDecoder processToken = serializer.FontDecoderCache[state.FontDictionary];
                    if (serializer.Options.EnableExtendedInformation)
                    {
                        List<PdfTextGlyph> glyphConfiguration = processToken.DecodeGlyphs(stringValue);
                        PdfMatrix matrix = new PdfMatrix(state.CTM);
                        matrix.Multiply(state.Tm);
                        // The same effective-size rule as in TJ: font size times the Y scale of
                        // CTM combined with Tm.
                        PdfPoint transformedFontSize = matrix.GetScaleFactor();
                        PdfTextFragment generatorText = new PdfTextFragment(contentStreamContainer);
                        generatorText.FontSize = state.FontSize;
                        generatorText.TransformedFontSize = state.FontSize * transformedFontSize.Y;
                        generatorText.PostScriptFontName = state.GetFontNameWithoutSubsetTag();
                        generatorText.Font = state.FontDictionary;
                        generatorText.Glyphs = new PdfTextGlyphCollection(glyphConfiguration);
                        generatorText.MarkedContentIdentifier = markedContentId;
                        fragments.Add(generatorText);
                        ApplyFragmentStyle(generatorText, state);
                        if (serializer.FontMetricsCache.ContainsKey(state.FontDictionary))
                        {
                            PdfFontMetrics processSymbol = serializer.FontMetricsCache[state.FontDictionary];
                            LayoutGlyphs(generatorText, state, processSymbol, serializer.Options);
                        }
                    }
                    else
                    {
                        string value = processToken.DecodeText(stringValue);
                        textItems.Add(value);
                    }
                }
            }
        }

        /// <summary>
        /// Hook for subclasses to copy style details from the state onto a fragment. It runs before
        /// LayoutGlyphs, so the fragment has no text or positions yet.
        /// </summary>
        protected virtual void ApplyFragmentStyle(PdfTextFragment fragment, PdfGraphicsState state)
        {
        }

        /// <summary>
        /// Turns decoded glyphs into boxes in page space and builds the fragment's text. Widths
        /// from the metrics are in thousandths of the font size, so glyphScalingFactor (FontSize /
        /// 1000) converts them to text space; a width of 500 at size 12 with scaling 1 gives 6
        /// units. A FontSize of 0 makes the divisions below yield infinity or NaN rather than
        /// throw.
        /// </summary>
        protected void LayoutGlyphs(PdfTextFragment fragment, PdfGraphicsState state, PdfFontMetrics fontMetrics, PdfTextExtractionOptions options)
        {
            fragment.FontMetrics = fontMetrics;

            PdfTextGlyphCollection glyphs = fragment.Glyphs;
            double setCorners = 0;
            double glyphBindProxy = 0d;
            double glyphDisplacement = 0;
            // Ascent falls back to 750 when the metric is 1 or less; descent is used only when it
            // is negative and is otherwise 0.
            double glyphAscent = fontMetrics.Ascent > 1 ? fontMetrics.Ascent : 750;
            double glyphDescent = fontMetrics.Descent < 0 ? fontMetrics.Descent : 0;
            double glyphScalingFactor = state.FontSize / 1000;
            // Holds a (start, advance) pair per glyph in thousandths. It drives the final advance,
            // the clipping, and the detection of gaps that need a space.
            double[] glyphDisplacements = new double[glyphs.Count * 2];
            // Glyphs are placed relative to the text line matrix (not Tm) combined with CTM,
            // shifted up by the text rise.
            PdfMatrix matrix = new PdfMatrix(state.CTM);
            matrix.Multiply(state.Tlm);
            matrix.Translate(0, state.TextRise);
            bool acm;
            // When UseKernTable is set, the second branch below is used: each box is centered on
            // the origin in X, and glyphs follow one another along Y instead of X.
            acm = fontMetrics.UseKernTable;
            fragment.SVGTextMatrixCorrectionFlag = acm;
            double glyphDisplacement2 = 0;
            for (int i = 0; i < glyphs.Count; i++)
            {
                PdfPoint[] glyphCorners = glyphs[i].GlyphCorners;
                PdfPoint[] glyphTypographicCorners = glyphs[i].TypographicGlyphCorners;
                if (!acm)
                {
                    // The value returned for the glyph's Offset is used as its advance. A glyph
                    // with Offset 32 whose text is a single space also gets word spacing converted
                    // to thousandths: Tw 2 at size 10 adds 200.
                    glyphDisplacement = fontMetrics.CharacterToGlyphIndex(glyphs[i].Offset);
                    if (glyphs[i].Offset == 32)
                    {
                        // heuristic
                        if (glyphs[i].Text == " ")
                        {
                            glyphDisplacement += state.WordSpacing * 1000 / state.FontSize;
                        }
                    }

                    // Start = pen position minus the TJ adjustment stored in corner 0 X.
                    glyphDisplacements[2 * i] = glyphBindProxy - glyphCorners[0].X;
                    glyphDisplacements[(2 * i) + 1] = glyphDisplacement;

                    // Corners 0 and 1 sit on the baseline and corners 2 and 3 at the ascent; the
                    // typographic box runs from descent to ascent at the same X.
                    glyphCorners[0].X = (glyphBindProxy - glyphCorners[0].X) * glyphScalingFactor * state.HorizontalScaling;
                    glyphCorners[0].Y = 0;
                    glyphCorners[1].X = glyphCorners[0].X + (glyphDisplacement * glyphScalingFactor * state.HorizontalScaling);
                    glyphCorners[1].Y = 0;
                    glyphCorners[2].X = glyphCorners[1].X;
                    glyphCorners[2].Y = glyphAscent * glyphScalingFactor;
                    glyphCorners[3].X = glyphCorners[0].X;
                    glyphCorners[3].Y = glyphAscent * glyphScalingFactor;

                    glyphTypographicCorners[0].X = glyphCorners[0].X;
                    glyphTypographicCorners[0].Y = glyphDescent * glyphScalingFactor;
                    glyphTypographicCorners[1].X = glyphCorners[1].X;
                    glyphTypographicCorners[1].Y = glyphDescent * glyphScalingFactor;
                    glyphTypographicCorners[2].X = glyphTypographicCorners[1].X;
                    glyphTypographicCorners[2].Y = glyphAscent * glyphScalingFactor;
                    glyphTypographicCorners[3].X = glyphTypographicCorners[0].X;
                    glyphTypographicCorners[3].Y = glyphAscent * glyphScalingFactor;

                    // The pen advances by the width plus character spacing in thousandths.
                    // Horizontal scaling is applied only when converting to text space.
                    glyphBindProxy = glyphBindProxy + glyphDisplacement + (state.CharacterSpacing * 1000 / state.FontSize);
                }
                else
                {
                    // Only entries [0], [1] and [2] of the returned array are used. The box spans
                    // from -[1] to +[1] in X, so its width is twice [1].
                    double[] displacementVector = fontMetrics.GetSidebearings(glyphs[i].Offset);
                    glyphDisplacement = displacementVector[1] * 2;
                    glyphDisplacements[2 * i] = 0;
                    glyphDisplacements[2 * i + 1] = glyphDisplacement;

                    // Here the TJ adjustment moves the glyph along Y instead of X.
                    glyphDisplacement2 = glyphCorners[0].X;
                    glyphCorners[0].X = -displacementVector[1] * glyphScalingFactor * state.HorizontalScaling;
                    glyphCorners[0].Y = ((-displacementVector[2]) + setCorners - glyphDisplacement2) * glyphScalingFactor;
                    glyphCorners[1].X = glyphCorners[0].X + (glyphDisplacement * glyphScalingFactor * state.HorizontalScaling);
                    glyphCorners[1].Y = glyphCorners[0].Y;
                    glyphCorners[2].X = glyphCorners[1].X;
                    glyphCorners[2].Y = glyphCorners[1].Y + (displacementVector[2] * glyphScalingFactor);
                    glyphCorners[3].X = glyphCorners[0].X;
                    glyphCorners[3].Y = glyphCorners[0].Y + (displacementVector[2] * glyphScalingFactor);

                    glyphTypographicCorners[0].X = glyphCorners[0].X;
                    glyphTypographicCorners[0].Y = glyphCorners[0].Y + ((displacementVector[0] + displacementVector[2]) * glyphScalingFactor);
                    glyphTypographicCorners[1].X = glyphCorners[1].X;
                    glyphTypographicCorners[1].Y = glyphCorners[0].Y + ((displacementVector[0] + displacementVector[2]) * glyphScalingFactor);
                    glyphTypographicCorners[2].X = glyphTypographicCorners[1].X;
                    glyphTypographicCorners[2].Y = glyphCorners[2].Y;
                    glyphTypographicCorners[3].X = glyphTypographicCorners[0].X;
                    glyphTypographicCorners[3].Y = glyphCorners[3].Y;

                    // The running Y offset grows by entry [0], or by -[2] when [0] is zero, plus
                    // character spacing in thousandths.
                    double verticalDisplacement = displacementVector[0];
                    if (verticalDisplacement == 0)
                    {
                        verticalDisplacement = -displacementVector[2];
                    }
                    setCorners = setCorners + verticalDisplacement + (state.CharacterSpacing * 1000 / state.FontSize);
                }

                // Corners are transformed in place, one glyph at a time, into the space given by
                // the matrix above.
                matrix.TransformPoints(glyphCorners);
                matrix.TransformPoints(glyphTypographicCorners);
            }

            double glyphArea = 0;
            if (glyphs.Count > 0)
            {
                // The run width is the last glyph's start plus its advance. Pairs (0,500) and
                // (500,600) at size 10 give 1100 * 0.01 = 11 units. With no glyphs the matrix does
                // not move.
                glyphArea = glyphDisplacements[glyphDisplacements.Length - 2] + glyphDisplacements[glyphDisplacements.Length - 1];
            }

            // The advance happens before any clipping, so glyphs removed by the bounds still move
            // later text.
            state.Tlm.Translate(glyphArea * glyphScalingFactor * state.HorizontalScaling, 0);

            if (options != null)
            {
                if (options.TextConsiderationBounds != null)
                {
                    // Removes glyphs outside the bounds and returns a shorter pair array that
                    // matches the glyphs left.
                    glyphDisplacements = ClipGlyphsToRectangle(glyphs, options.TextConsiderationBounds, options.IncludePartialMatches, glyphDisplacements);
                }
            }

            StringBuilder builder = new StringBuilder();

            List<int> interpreterValue = new List<int>();
            int i2;
            for (i2 = 0; i2 < glyphDisplacements.Length; i2 += 2)
            {
                // A gap of more than 170 thousandths between the previous glyph's end and this
                // glyph's start adds a space, unless either glyph is already a space. Pairs
                // (0,500) then start 700 give a gap of 200, so a space is added. A glyph removed
                // by clipping can widen a gap in the same way.
                if (i2 != 0 && (glyphDisplacements[i2] - (glyphDisplacements[i2 - 2] + glyphDisplacements[i2 - 1])) > 170)
                {
                    if (glyphs[i2 / 2].Text != " ")
                    {
                        if (glyphs[(i2 - 2) / 2].Text != " ")
                        {
                            builder.Append(" ");
                            // Records where the space goes in the original glyph order.
                            interpreterValue.Add(i2 / 2);
                        }
                    }
                }

                builder.Append(glyphs[i2 / 2].Text);
            }

            for (i2 = 0; i2 < interpreterValue.Count; i2++)
            {
                // Indices were recorded in ascending order, and each earlier insertion shifts
                // later glyphs right by one, hence the + i2.
                InsertSpaceGlyph(glyphs, interpreterValue[i2] + i2);
            }

            fragment.Text = builder.ToString();
        }

        /// <summary>
        /// Builds a space glyph whose box fills the gap between two neighbors. It runs from the
        /// previous glyph's right edge (corners 1 and 2) to the next glyph's left edge (corners 0
        /// and 3), matching the order in which LayoutGlyphs sets corners.
        /// </summary>
        private void InsertSpaceGlyph(PdfTextGlyphCollection glyphs, int index)
        {
            PdfTextGlyph newGlyph = new PdfTextGlyph();
            newGlyph.Text = " ";
            newGlyph.Offset = 0;
            newGlyph.Length = 1;

            newGlyph.GlyphCorners = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };
            // At index 0 the box runs from X 0 to the left edge of the first glyph.
            if (index == 0)
            {
                newGlyph.GlyphCorners[0].X = 0;
                newGlyph.GlyphCorners[0].Y = glyphs[0].GlyphCorners[0].Y;
                newGlyph.GlyphCorners[1].X = glyphs[0].GlyphCorners[0].X;
                newGlyph.GlyphCorners[1].Y = glyphs[0].GlyphCorners[0].Y;
                newGlyph.GlyphCorners[2].X = glyphs[0].GlyphCorners[3].X;
                newGlyph.GlyphCorners[2].Y = glyphs[0].GlyphCorners[3].Y;
                newGlyph.GlyphCorners[3].X = 0;
                newGlyph.GlyphCorners[3].Y = glyphs[0].GlyphCorners[3].Y;
                newGlyph.TypographicGlyphCorners[0].X = 0;
                newGlyph.TypographicGlyphCorners[0].Y = glyphs[0].TypographicGlyphCorners[0].Y;
                newGlyph.TypographicGlyphCorners[1].X = glyphs[0].TypographicGlyphCorners[0].X;
                newGlyph.TypographicGlyphCorners[1].Y = glyphs[0].TypographicGlyphCorners[0].Y;
                newGlyph.TypographicGlyphCorners[2].X = glyphs[0].TypographicGlyphCorners[3].X;
                newGlyph.TypographicGlyphCorners[2].Y = glyphs[0].TypographicGlyphCorners[3].Y;
                newGlyph.TypographicGlyphCorners[3].X = 0;
                newGlyph.TypographicGlyphCorners[3].Y = glyphs[0].TypographicGlyphCorners[3].Y;
            }
            else
            {
                newGlyph.GlyphCorners[0].X = glyphs[index - 1].GlyphCorners[1].X;
                newGlyph.GlyphCorners[0].Y = glyphs[index - 1].GlyphCorners[1].Y;
                newGlyph.GlyphCorners[1].X = glyphs[index].GlyphCorners[0].X;
                newGlyph.GlyphCorners[1].Y = glyphs[index].GlyphCorners[0].Y;
                newGlyph.GlyphCorners[2].X = glyphs[index].GlyphCorners[3].X;
                newGlyph.GlyphCorners[2].Y = glyphs[index].GlyphCorners[3].Y;
                newGlyph.GlyphCorners[3].X = glyphs[index - 1].GlyphCorners[2].X;
                newGlyph.GlyphCorners[3].Y = glyphs[index - 1].GlyphCorners[2].Y;
                newGlyph.TypographicGlyphCorners[0].X = glyphs[index - 1].TypographicGlyphCorners[1].X;
                newGlyph.TypographicGlyphCorners[0].Y = glyphs[index - 1].TypographicGlyphCorners[1].Y;
                newGlyph.TypographicGlyphCorners[1].X = glyphs[index].TypographicGlyphCorners[0].X;
                newGlyph.TypographicGlyphCorners[1].Y = glyphs[index].TypographicGlyphCorners[0].Y;
                newGlyph.TypographicGlyphCorners[2].X = glyphs[index].TypographicGlyphCorners[3].X;
                newGlyph.TypographicGlyphCorners[2].Y = glyphs[index].TypographicGlyphCorners[3].Y;
                newGlyph.TypographicGlyphCorners[3].X = glyphs[index - 1].TypographicGlyphCorners[2].X;
                newGlyph.TypographicGlyphCorners[3].Y = glyphs[index - 1].TypographicGlyphCorners[2].Y;
            }

            glyphs.InsertGlyph(index, newGlyph);
        }

        /// <summary>
        /// Keeps only glyphs whose transformed corners fall in the rectangle: all four corners are
        /// required, or any one corner when partial matches are allowed. It returns the kept pairs
        /// with their starts rebased.
        /// </summary>
        private double[] ClipGlyphsToRectangle(PdfTextGlyphCollection glyphs, PdfStandardRectangle rectangle, bool includePartialMatches, double[] displacements)
        {
            int i = 0;
            List<double> disp = new List<double>(displacements.Length);
            // Walks backward so that RemoveGlyph(j) cannot shift glyphs that have not been checked
            // yet. Inserting each kept pair at the front keeps the output in glyph order.
            for (int j = glyphs.Count - 1; j >= 0; j--)
            {
                i = 0;
                for (int k = 0; k < glyphs[j].GlyphCorners.Length; k++)
                {
                    if (rectangle.IsPointInRectangle(glyphs[j].GlyphCorners[k]))
                    {
                        i++;
                        // In partial mode one corner inside is enough, so counting stops early.
                        if (includePartialMatches)
                        {
                            break;
                        }
                    }
                }

                if (i == 4 || (i > 0 & includePartialMatches))
                {
                    disp.Insert(0, displacements[2 * j]);
                    disp.Insert(1, displacements[2 * j + 1]);
                }
                else
                {
                    glyphs.RemoveGlyph(j);
                }
            }

            displacements = disp.ToArray();

            // shift the displacements so that the first remaining glyph starts at zero
            if (displacements.Length > 0)
            {
                // Subtracts the first kept start from every start entry. Advances stay as they
                // are, so the differences between glyphs used for space detection do not change.
                // An empty result leaves the text empty.
                double posOffset = displacements[0];
                for (int i2 = 0; i2 < displacements.Length; i2 = i2 + 2)
                {
                    displacements[i2] = displacements[i2] - posOffset;
                }
            }

            return displacements;
        }
    }
}
