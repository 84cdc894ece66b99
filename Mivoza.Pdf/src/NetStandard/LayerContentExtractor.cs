/*
 * Walks a content stream as a parser and copies out only the content of one optional-content
 * layer: the marked-content sequences whose /OC properties dictionary has a /Name equal to
 * LayerName. HandleOperator tracks the graphics state for every operator and collects the named
 * resources the copied content needs into a Resources dictionary. While inside the layer, it
 * re-serializes each operator into ContentStream. When a layer opens at top level, the state stack
 * built so far is written first so the copy draws as it does on the page, and the closing EMC
 * undoes it with Q operators.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.NetStandard
{
    internal class LayerContentExtractor : PdfContentParser
    {
        #region Fields

        /// <summary>
        /// Compared with the /Name entry of each /OC property list, so it has to be set before
        /// parsing starts.
        /// </summary>
        private string layerName;
        /// <summary>
        /// Receives the extracted operators; the constructor also binds objectWriter to this stream
        /// for writing operands.
        /// </summary>
        private PdfBlockStream contentStream;
        /// <summary>
        /// Nesting count of marked-content sequences inside the layer. It is 0 outside the layer,
        /// rises with each BDC or BMC met inside and falls with EMC. Operators are copied only
        /// while it is above 0.
        /// </summary>
        private int layerDepth;
        /// <summary>
        /// Holds the seven category dictionaries below, so entries added to them appear here under
        /// /XObject, /Font, /ColorSpace and the rest.
        /// </summary>
        private PdfCosDictionary resources;
        /// <summary>
        /// True between BT and ET. It tells whether a layer opening needs a fresh BT and whether
        /// its closing needs an ET.
        /// </summary>
        private bool insideText;
        /// <summary>
        /// Writes COS operands such as names, arrays and inline image dictionaries into
        /// contentStream.
        /// </summary>
        private SaveContext objectWriter;
        private PdfCosDictionary xObjects;
        private PdfCosDictionary fonts;
        private PdfCosDictionary colorSpaces;
        private PdfCosDictionary extGStates;
        private PdfCosDictionary shadings;
        private PdfCosDictionary patterns;
        private PdfCosDictionary propertyLists;

        #endregion

        #region Constructors

        /// <summary>
        /// Starts from a default graphics state.
        /// </summary>
        internal LayerContentExtractor(PdfContentStreamContainer container, byte[] buffer): this(container, new PdfGraphicsState(), buffer)
        {            
        }

        internal LayerContentExtractor(PdfContentStreamContainer container, PdfGraphicsState initialState, byte[] buffer) : base(container, initialState, buffer)
        {
            this.contentStream = new PdfBlockStream();
            objectWriter = new SaveContext(0, this.contentStream, new PassThroughSecurityHandler(), false);
            this.layerDepth = 0;
            this.insideText = false;
            xObjects = new PdfCosDictionary();
            fonts = new PdfCosDictionary();
            colorSpaces = new PdfCosDictionary();
            extGStates = new PdfCosDictionary();
            shadings = new PdfCosDictionary();
            patterns = new PdfCosDictionary();
            propertyLists = new PdfCosDictionary();
            resources = new PdfCosDictionary();
            // The category dictionaries are linked here once, and later additions go into them
            // rather than into resources itself.
            resources[PdfNames.XObject] = xObjects;
            resources[PdfNames.Font] = fonts;
            resources[PdfNames.ColorSpace] = colorSpaces;
            resources[PdfNames.ExtGState] = extGStates;
            resources[PdfNames.Shading] = shadings;
            resources[PdfNames.Pattern] = patterns;
            resources[PdfNames.Properties] = propertyLists;            
        }

        #endregion

        #region Properties
        internal string LayerName
        {
            get
            {
                return this.layerName;
            }

            set
            {
                this.layerName = value;
            }
        }

        internal PdfBlockStream ContentStream
        {
            get
            {
                return this.contentStream;
            }

            set
            {
                this.contentStream = value;
            }
        }

        internal PdfCosDictionary Resources
        {
            get
            {
                return resources;
            }

            set
            {
                resources = value;
            }
        }
        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// First updates the tracked state or collects resources for op. Then, if layerDepth is
        /// above 0 afterwards, it writes the operator with its operands to contentStream. Because
        /// the depth is checked after the branch, the BDC that opens the layer is copied by that
        /// final step, while the EMC that closes it is not and is written in its own branch.
        /// doubleOperands[0] holds the count of numeric operands that follow: '1 0 0 1 50 60 cm'
        /// gives 6 followed by the six values.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Taken before q or Q changes the stack, so the branches below work on the state that
            // was current when the operator appeared.
            PdfGraphicsState state = graphicsState.Peek();

            if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // Pushes a copy, so changes made inside the q/Q pair do not alter the saved state.
                graphicsState.Push(new PdfGraphicsState(state));
            }
            else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                graphicsState.Pop();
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
            else if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                // XObjects are gathered only when invoked inside the layer. Fonts, colour spaces
                // and patterns are gathered at any depth, because the state written when a layer
                // opens can name them; graphics state dictionaries are also gathered at any depth.
                if (this.layerDepth > 0)
                {
                    PdfCosName name = objectOperands[0] as PdfCosName;
                    PdfCosStream stream = PdfContentStreamContainer.FindResource(context as PdfCosDictionary, PdfNames.XObject, name) as PdfCosStream;

                    if (stream != null)
                    {
                        xObjects[name] = stream;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginText)
            {
                insideText = true;
                // BT resets the text matrix to identity. The CTM is written separately when a
                // layer opens mid-text.
                state.Tm = new PdfMatrix();
            }
            else if (op == PdfContentStreamOperatorType.EndText)
            {
                insideText = false;
            }
            else if (op == PdfContentStreamOperatorType.SetTextRendering)
            {
                HandleSetTextRendering(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextMatrix)
            {
                HandleSetTextMatrix(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
            {
                HandleMoveStartNextTextLine(state);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPosition)
            {
                HandleMoveTextPosition(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
            {
                HandleMoveTextPositionSetLeading(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
            {
                PdfCosName name = objectOperands[0] as PdfCosName;                
                PdfCosDictionary stream = PdfContentStreamContainer.FindResource(context as PdfCosDictionary, PdfNames.Font, name) as PdfCosDictionary;

                if (stream != null)
                {
                    fonts[name] = stream;
                }

                // doubleOperands[1] is the first numeric operand, the size, because index 0 holds
                // the count. The font name is kept so a layer opening can repeat Tf.
                state.FontSize = doubleOperands[1];
                state.FontDictionaryID = name.Value;
            }
            else if (op == PdfContentStreamOperatorType.SetGraphicsState)
            {
                PdfCosName name = objectOperands[0] as PdfCosName;
                PdfCosDictionary stream = PdfContentStreamContainer.FindResource(context as PdfCosDictionary, PdfNames.ExtGState, name) as PdfCosDictionary;

                if (stream != null)
                {
                    extGStates[name] = stream;
                }
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
            {
                HandleSetStrokeColorSpace(state, context as PdfCosDictionary, objectOperands[0] as PdfCosName);
                PdfCosName name = objectOperands[0] as PdfCosName;
                state.StrokeColorSpaceID = name.Value;

                // Device colour spaces need no resource entry; any other name, such as /CS0, is
                // looked up in the ColorSpace resources.
                if (name.Value != "/DeviceRGB" && name.Value != "/DeviceCMYK" && name.Value != "/DeviceGray")
                {
                    PdfCosObject stream = PdfContentStreamContainer.FindResource(context as PdfCosDictionary, PdfNames.ColorSpace, name);

                    if (stream != null)
                    {
                        colorSpaces[name] = stream;
                    }
                }                
            }
            else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                HandleSetFillColorSpace(state, context as PdfCosDictionary, objectOperands[0] as PdfCosName);
                PdfCosName name = objectOperands[0] as PdfCosName;
                state.FillColorSpaceID = name.Value;

                if (name.Value != "/DeviceRGB" && name.Value != "/DeviceCMYK" && name.Value != "/DeviceGray")
                {
                    PdfCosObject stream = PdfContentStreamContainer.FindResource(context as PdfCosDictionary, PdfNames.ColorSpace, name);

                    if (stream != null)
                    {
                        colorSpaces[name] = stream;
                    }
                }    
            }           
            else if (op == PdfContentStreamOperatorType.SetShading)
            {
                // Shadings painted by sh are collected only inside the layer.
                if (this.layerDepth > 0)
                {
                    PdfCosName name = objectOperands[0] as PdfCosName;
                    PdfCosDictionary stream = PdfContentStreamContainer.FindResource(context as PdfCosDictionary, PdfNames.Shading, name) as PdfCosDictionary;

                    if (stream != null)
                    {
                        shadings[name] = stream;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // The inline image dictionary is parsed from the work buffer, and the image data
                // is then read directly from the underlying stream. BI, the entries and ID are
                // written by hand, and the generic write below skips this operator.
                PdfCosDictionary dic = this.cosReader.ParseDictionary(this.workBuffer, 0, 0);

                if (this.layerDepth > 0)
                {
                    PdfTokenWriter.WriteText(this.contentStream, "\nBI\n");
                    dic.WriteEntries(objectWriter);
                    PdfTokenWriter.WriteText(this.contentStream, "\nID");
                }

                // The single whitespace byte after ID is consumed and copied, and a CR followed by
                // LF is taken as one end of line.
                int b = this.cosReader.Stream.ReadByte();

                if (this.layerDepth > 0)
                {
                    this.contentStream.WriteByte((byte)b);
                }

                if (b == '\r')
                {
                    if (this.cosReader.Stream.Peek() == '\n')
                    {
                        b = this.cosReader.Stream.ReadByte();

                        if (this.layerDepth > 0)
                        {
                            this.contentStream.WriteByte((byte)b);
                        }
                    }
                }

                long length = 0;
                // Reads the abbreviated inline-image keys /W, /H, /BPC and /CS.
                int w = dic.GetInt(PdfNames.W);
                int h = dic.GetInt(PdfNames.H);
                int c = dic.GetInt("/BPC");
                // A missing /CS defaults to /Mask, so a 1-bit image without a colour space is
                // sized as a mask.
                string cs = dic.GetString("/CS", "/Mask");

                // The data length is known up front only for unfiltered images in the forms
                // handled below; all others are scanned for EI. For W=10 and H=4, 8-bit /RGB gives
                // 120 bytes and 1-bit gives (10+7)/8 × 4 = 8 bytes.
                if ((w > 0) && (h > 0) && (c != 0) && dic[PdfNames.F] == null && dic[PdfNames.Filter] == null)
                {
                    if (c == 8)
                    {
                        switch (cs)
                        {
                            case "/RGB":
                                {
                                    length = (long)w * h * 3;
                                    break;
                                }
                            case "/CMYK":
                                {
                                    length = (long)w * h * 4;
                                    break;
                                }
                            case "/Gray":
                                {
                                    length = (long)w * h;
                                    break;
                                }
                        }
                    }

                    if (c == 1)
                    {
                        if (cs == "/Gray" || cs == "/Mask")
                        {
                            length = ((long)w + 7) / 8 * h;
                        }
                    }
                }

                if (length > 0)
                {
                    // Copies in chunks of at most 81920 bytes.
                    byte[] buff = new byte[(int)Math.Min(length, 81920L)];
                    long remaining = length;

                    while (remaining > 0)
                    {
                        int t = this.cosReader.Stream.Read(buff, 0, (int)Math.Min(remaining, (long)buff.Length));

                        // At end of stream the copy stops early.
                        if (t <= 0)
                        {
                            break;
                        }

                        if (this.layerDepth > 0)
                        {
                            this.contentStream.Write(buff, 0, t);
                        }

                        remaining -= t;
                    }
                }
                else
                {
                    // With no known length, reading starts with the first data byte and the loop
                    // below finds the end.
                    b = this.cosReader.Stream.ReadByte();

                    if (this.layerDepth > 0)
                    {
                        this.contentStream.WriteByte((byte)b);
                    }
                }

                int prevChar = 0;

                while (b != -1)
                {
                    if (b == 'E')
                    {
                        b = this.cosReader.Stream.ReadByte();

                        if (this.layerDepth > 0)
                        {
                            this.contentStream.WriteByte((byte)b);
                        }

                        if (b == 'I')
                        {
                            if (PdfSyntaxHelper.IsWhiteSpace(this.cosReader.Stream.Peek()))
                            {
                                if (PdfSyntaxHelper.IsWhiteSpace(prevChar) || prevChar == '>' || prevChar == '~')
                                {
                                    if (this.layerDepth > 0)
                                    {
                                        // Ends the copied EI with a newline; the whitespace still
                                        // waiting in the stream is left to the parser.
                                        this.contentStream.WriteByte((byte)'\n');
                                    }

                                    break;
                                }
                            }
                        }
                    }

                    prevChar = b;
                    b = this.cosReader.Stream.ReadByte();

                    if (this.layerDepth > 0)
                    {
                        this.contentStream.WriteByte((byte)b);
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColor)
            {
                HandleSetStrokeColor(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                // scn and SCN carry numbers and, optionally, a pattern name. The name is kept so a
                // layer opening can restore the pattern.
                HandleSetStrokeColor(state, doubleOperands);

                if (objectOperands.Count > 0)
                {
                    PdfCosName name = objectOperands[0] as PdfCosName;
                    PdfCosDictionary stream = PdfContentStreamContainer.FindResource(context as PdfCosDictionary, PdfNames.Pattern, name) as PdfCosDictionary;

                    if (stream != null)
                    {
                        patterns[name] = stream;
                    }

                    state.StrokePatternColorID = name.Value;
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
                    PdfCosName name = objectOperands[0] as PdfCosName;
                    PdfCosDictionary stream = PdfContentStreamContainer.FindResource(context as PdfCosDictionary, PdfNames.Pattern, name) as PdfCosDictionary;

                    if (stream != null)
                    {
                        patterns[name] = stream;
                    }

                    state.FillPatternColorID = name.Value;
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
            else if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
            {
                // Inside the layer every BDC deepens the nesting, whatever its tag, so that its
                // EMC is matched.
                bool containsOptionalContent = this.layerDepth > 0;

                PdfCosDictionary properties = null;

                PdfCosName pn = objectOperands[0] as PdfCosName;
                PdfCosName propertiesName = objectOperands[1] as PdfCosName;

                // Only a named property list can be resolved. An inline dictionary operand leaves
                // properties null, so the sequence counts as part of the layer only when already
                // inside it.
                if (propertiesName != null)
                {
                    properties = PdfContentStreamContainer.FindResource(context as PdfCosDictionary, PdfNames.Properties, propertiesName) as PdfCosDictionary;
                }

                if ((pn.Value == "/OC") && (properties != null))
                {
                    string editorName = properties.GetString("/Name", string.Empty);

                    // The comparison is ordinal string equality, and a property list without /Name
                    // is compared as the empty string.
                    if (editorName == this.layerName)
                    {
                        containsOptionalContent = true;
                        
                        // Opening at top level replays the saved states so the copy renders with
                        // the same state. With three states on the stack it writes state 1, q,
                        // state 2, q, then the current state. Inside text, it also reopens BT with
                        // the font, rendering mode and text matrix.
                        if (this.layerDepth == 0)
                        {
                            PdfTokenWriter.WriteText(this.contentStream, "\n");
                            int graphicsStateCount = this.graphicsState.Count;

                            //store current state in correct order.
                            List<PdfGraphicsState> tempStorage = new List<PdfGraphicsState>();

                            // Popping yields the top first, so inserting at index 0 leaves
                            // tempStorage ordered bottom to top; pushing it back in that order
                            // restores the stack unchanged.
                            while (this.graphicsState.Count > 0)
                            {
                                tempStorage.Insert(0, this.graphicsState.Pop());
                            }

                            // Every state except the top one is followed by q, and the top one is
                            // written afterwards from state.
                            for (int i = 0; i < graphicsStateCount - 1; i++)
                            {
                                this.WriteGraphicsState(this.contentStream, tempStorage[i]);
                                PdfTokenWriter.WriteText(this.contentStream, "q\n");
                            }

                            int k = 0;

                            while (k < tempStorage.Count)
                            {
                                this.graphicsState.Push(tempStorage[k]);
                                k++;
                            }

                            this.WriteGraphicsState(this.contentStream, state);

                            if (this.insideText)
                            {
                                PdfTokenWriter.WriteText(this.contentStream, "BT\n");

                                if (!string.IsNullOrEmpty(state.FontDictionaryID))
                                {
                                    PdfTokenWriter.WriteText(this.contentStream, state.FontDictionaryID + " ");
                                    PdfTokenWriter.WriteNumbers(this.contentStream, state.FontSize);
                                    PdfTokenWriter.WriteText(this.contentStream, "Tf\n");
                                }

                                PdfTokenWriter.WriteIntegers(this.contentStream, (int)state.TextRenderingMode);
                                PdfTokenWriter.WriteText(this.contentStream, "Tr\n");
                                PdfTokenWriter.WriteNumbers(this.contentStream, state.Tm.M11, state.Tm.M12, state.Tm.M21, state.Tm.M22, state.Tm.TX, state.Tm.TY);
                                PdfTokenWriter.WriteText(this.contentStream, "Tm\n");
                            }
                        }
                    }
                }

                if (containsOptionalContent)
                {
                    this.layerDepth++;
                }

                // Each property list used by or within the layer goes into Resources under its
                // name.
                if ((this.layerDepth > 0) && (properties != null))
                {
                    propertyLists[propertiesName] = properties;
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginMarkedContent)
            {
                // A plain BMC inside the layer raises the depth so that its EMC does not close the
                // layer early.
                if (this.layerDepth > 0)
                {
                    this.layerDepth++;
                }
            }
            else if (op == PdfContentStreamOperatorType.EndMarkedContent)
            {
                // Closing the layer first ends the BT that the opening may have written. It writes
                // EMC here because the depth reaches 0 before the generic copy. It then emits one
                // Q per state above the bottom of the stack, matching the q operators written at
                // opening when the stack depth is unchanged.
                if (this.layerDepth == 1)
                {
                    if (insideText)
                    {
                        PdfTokenWriter.WriteText(this.contentStream, "ET\n");
                    }

                    PdfTokenWriter.WriteText(this.contentStream, "\nEMC\n");

                    for (int i = 0; i < this.graphicsState.Count - 1; i++)
                    {
                        PdfTokenWriter.WriteText(this.contentStream, "Q\n");
                    }
                }

                if (this.layerDepth > 0)
                {
                    this.layerDepth--;
                }
            }

            // Generic copy for every operator seen inside the layer; BI is excluded because its
            // branch already wrote it.
            if (this.layerDepth > 0 && op != PdfContentStreamOperatorType.BeginImage)
            {
                // scn and SCN are written numbers first, then the name, as in '0.5 /P1 scn'. Other
                // operators put object operands first, as in '/F1 12 Tf' or '/Im1 Do'.
                if ((op == PdfContentStreamOperatorType.SetStrokeColorN) || (op == PdfContentStreamOperatorType.SetFillColorN))
                {
                    if (doubleOperands[0] > 0)
                    {
                        PdfTokenWriter.WriteNumbers(this.contentStream, new ArraySegment<double>(doubleOperands, 1, (int)doubleOperands[0]).ToArray());
                    }

                    for (int i = 0; i < objectOperands.Count; i++)
                    {
                        objectOperands[i].Save(this.objectWriter);
                        this.contentStream.WriteByte((byte)' ');
                    }
                }
                else
                {
                    for (int i = 0; i < objectOperands.Count; i++)
                    {
                        objectOperands[i].Save(this.objectWriter);
                        this.contentStream.WriteByte((byte)' ');
                    }

                    if (doubleOperands[0] > 0)
                    {
                        PdfTokenWriter.WriteNumbers(this.contentStream, new ArraySegment<double>(doubleOperands, 1, (int)doubleOperands[0]).ToArray());
                    }
                }

                string opString = PdfContentStreamOperator.GetOpCode(op);
                PdfTokenWriter.WriteText(this.contentStream, opString + "\n");
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Writes one tracked state as operators: the CTM through cm, the line settings, the stroke
        /// and fill colour spaces and colours, and the dash pattern. It ends with a BT…ET block
        /// carrying the font, rendering mode and text matrix, since Tm is valid only inside a text
        /// object. Colours use the pattern form when the colour space ID is /Pattern or the
        /// resolved space is a pattern space.
        /// </summary>
        private void WriteGraphicsState(Stream stream, PdfGraphicsState gs)
        {
            ContentOperatorWriter.ConcatMatrix(stream, gs.CTM.M11, gs.CTM.M12, gs.CTM.M21, gs.CTM.M22, gs.CTM.TX, gs.CTM.TY);
            ContentOperatorWriter.SetLineCap(stream, (int)gs.LineCap);
            ContentOperatorWriter.SetLineJoin(stream, (int)gs.LineJoin);
            ContentOperatorWriter.SetLineWidth(stream, gs.LineWidth);
            ContentOperatorWriter.SetMiterLimit(stream, gs.MiterLimit);
            ContentOperatorWriter.SetStrokeColorSpace(stream, gs.StrokeColorSpaceID);

            if ((gs.StrokeColorSpaceID == "/Pattern") || (gs.StrokeColorSpace != null && gs.StrokeColorSpace.Type == PdfColorSpaceType.Pattern))
            {
                ContentOperatorWriter.SetStrokePattern(stream, gs.StrokeColorSpace, gs.StrokePatternColorID, gs.StrokeColor, 0, gs.StrokeColor.Length);
            }
            else
            {
                ContentOperatorWriter.SetStrokeColor(stream, gs.StrokeColorSpace, gs.StrokeColor, 0, gs.StrokeColor.Length);
            }

            ContentOperatorWriter.SetFillColorSpace(stream, gs.FillColorSpaceID);

            if ((gs.FillColorSpaceID == "/Pattern") || (gs.FillColorSpace != null && gs.FillColorSpace.Type == PdfColorSpaceType.Pattern))
            {
                ContentOperatorWriter.SetFillPattern(stream, gs.FillColorSpace, gs.FillPatternColorID, gs.FillColor, 0, gs.FillColor.Length);
            }
            else
            {
                ContentOperatorWriter.SetFillColor(stream, gs.FillColorSpace, gs.FillColor, 0, gs.FillColor.Length);
            }

            ContentOperatorWriter.SetDash(stream, gs.DashPattern, gs.DashPhase);

            PdfTokenWriter.WriteText(stream, "BT\n");

            if (!string.IsNullOrEmpty(gs.FontDictionaryID))
            {
                PdfTokenWriter.WriteText(stream, gs.FontDictionaryID + " ");
                PdfTokenWriter.WriteNumbers(stream, gs.FontSize);
                PdfTokenWriter.WriteText(stream, "Tf\n");
            }

            PdfTokenWriter.WriteIntegers(stream, (int)gs.TextRenderingMode);
            PdfTokenWriter.WriteText(stream, "Tr\n");
            PdfTokenWriter.WriteNumbers(stream, gs.Tm.M11, gs.Tm.M12, gs.Tm.M21, gs.Tm.M22, gs.Tm.TX, gs.Tm.TY);
            PdfTokenWriter.WriteText(stream, "Tm\n");
            PdfTokenWriter.WriteText(stream, "ET\n");
        }
        #endregion


        #endregion
    }
}
