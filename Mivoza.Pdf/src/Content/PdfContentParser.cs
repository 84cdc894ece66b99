/*
 * Parses a PDF content stream token by token, collecting numeric operands and object operands
 * until an operator keyword appears, then passes them to the virtual HandleOperator. Numbers go
 * into a double array whose slot 0 holds the count. Names, strings, arrays and dictionaries go
 * into a list of COS objects. Both are cleared after each operator. A stack of graphics states is
 * created here, and protected helpers let subclasses validate operand shapes, apply common
 * state-changing operators to a given state, and consume inline image data from the same reader
 * while ParseContent is running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents PDF content stream parser.
	/// </summary>
	public class PdfContentParser
	{
		/// <summary>
		/// Creates instance of PdfContentParser class.
		/// </summary>
		/// <param name="workBuffer">A work buffer.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfContentParser(PdfContentStreamContainer contentStreamContainer, byte[] workBuffer)
		{
			// The stack starts with exactly one state, so subclasses can read the current state
			// with Peek before any save operator has been seen.
			this.graphicsState = new Stack<PdfGraphicsState>();
			this.graphicsState.Push(new PdfGraphicsState());
			this.operands = new List<PdfCosObject>();
			// Slot 0 stores the number of numeric operands collected so far, and values occupy
			// slots 1..count. With 257 slots, 256 numbers fit before ParseContent has to grow the
			// array.
			this.doubleOperands = new double[257];
			this.doubleOperands[0] = 0;
            this.stop = false;

			// Without a caller-supplied buffer, a 1 MiB array is allocated. Every token is read
			// into this buffer, so passing one in lets callers share it between parser instances.
			if (workBuffer == null)
			{
				workBuffer = new byte[1048576];
			}
			this.workBuffer = workBuffer;

			this.contentStreamContainer = contentStreamContainer;
		}

        /// <summary>
        /// Creates instance of PdfContentParser class.
        /// </summary>
        /// <param name="workBuffer">A work buffer.</param>
        /// <param name="initialGraphicsState">Initial graphics state.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfContentParser(PdfContentStreamContainer contentStreamContainer, PdfGraphicsState initialGraphicsState, byte[] workBuffer)
        {
            this.graphicsState = new Stack<PdfGraphicsState>();
            // Unlike InitializeGraphicsState, the initial state is wrapped in a new
            // PdfGraphicsState built from the argument rather than pushed as given.
            this.graphicsState.Push(new PdfGraphicsState(initialGraphicsState));
            this.operands = new List<PdfCosObject>();
            this.doubleOperands = new double[257];
            this.doubleOperands[0] = 0;

            if (workBuffer == null)
            {
                workBuffer = new byte[1048576];
            }
            this.workBuffer = workBuffer;

            this.contentStreamContainer = contentStreamContainer;
        }

		/// <summary>
		/// Parses the content stream.
		/// </summary>
		/// <param name="clearOperandsList">Indicates whether to clear the list of operands.</param>
		/// <param name="notifyEndParsing">Indicates whether to call HandleEndParsing callback when parsing is ended.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void ParseContent(PdfStream stream, bool clearOperandsList, bool notifyEndParsing)
		{
			int tokenLength = 0;
			bool invalidToken = false;

			// The operator span is reset on every call, so offsets from a previous stream never
			// leak into the first operator of this one.
			this.operatorStartIndex = this.operatorEndIndex = 0;
            // Passing false keeps operands that were collected but not consumed by a previous
            // call, so they can be combined with operands from the next stream.
            if (clearOperandsList)
            {
                this.operands.Clear();
                this.doubleOperands[0] = 0;
            }

			PdfCosObject operand = null;
            // The COS reader is created per call and cleared at the end. HandleInlineImage relies
            // on it, so it only works when called from HandleOperator during parsing.
            this.cosReader = new PdfCosParser(stream);


			while (!invalidToken)
			{
				// The stop flag is checked once per token, so a Stop request from HandleOperator
				// or from another thread takes effect before the next token is read.
				if (this.stop)
				{
					break;
				}

                PdfTokenType tokenType;
                // ReadToken writes the token's bytes to the start of workBuffer and returns their
                // length. A negative length marks bytes that cannot form a token.
                tokenLength = this.cosReader.Parser.ReadToken(this.workBuffer, out tokenType);
					
				// For the error message, up to 32 bytes are re-read starting 16 bytes before the
				// current position, clamped at 0. For example, a failure at position 10 reads from
				// offset 0.
				if (tokenLength < 0)
				{
					//invalid chars exception
					long startPosition = stream.Position - 16;
					if (startPosition < 0)
					{
						startPosition = 0;
					}
					byte[] invalidCharsBuffer = new byte[32];
					stream.Position = startPosition;
					int cnt = stream.Read(invalidCharsBuffer, 0, invalidCharsBuffer.Length);
					// These bytes are decoded as UTF-8 only to make the exception text readable,
					// so a partial sequence may appear garbled.
					string invalidChars = Encoding.UTF8.GetString(invalidCharsBuffer, 0, cnt);

					throw new PdfInvalidPageContentException("Invalid token in page content stream.\r\n" + invalidChars);
				}

				switch (tokenType)
				{
					// End of input and a procedure-end token both end the loop. Any operands still
					// pending stay in the lists and are not passed to a handler.
					case PdfTokenType.EndOfFile:
					case PdfTokenType.ProcedureEnd:
						invalidToken = true;
						break;

					// Arrays and dictionaries are parsed whole by the COS reader, which continues
					// from the current stream position, so nested values become a single operand.
					case PdfTokenType.ArrayStart:
						operand = this.cosReader.ParseArray(this.workBuffer, 0, 0);
						this.operands.Add(operand);
						break;

					case PdfTokenType.DictionaryStart:
						operand = this.cosReader.ParseDictionary(this.workBuffer, 0, 0);
						this.operands.Add(operand);
						break;

					// The token bytes exclude the leading slash, so it is added back before
					// looking up the matching name object.
					case PdfTokenType.Name:
						operand = PdfNames.GetMatchingName("/" + SingleByteEncoding.Shared.Decode(this.workBuffer, 0, tokenLength));
						this.operands.Add(operand);
						break;

					// Integer, real and reference tokens are all stored as doubles in
					// doubleOperands rather than as COS objects in the operand list.
					case PdfTokenType.Integer:
					case PdfTokenType.Real:
					case PdfTokenType.Reference:
						// The array is grown before it would overflow. For example, when the count
						// reaches 256 in a 257-slot array, it is resized to 514 slots.
						if ((int)this.doubleOperands[0] + 1 >= this.doubleOperands.Length)
						{
							Array.Resize(ref this.doubleOperands, this.doubleOperands.Length * 2);
						}
						// The count in slot 0 is incremented first, then used as the index. For "1
						// 0 0 1 50 100 cm", the slots end as [6, 1, 0, 0, 1, 50, 100].
						this.doubleOperands[0] = this.doubleOperands[0] + 1;
						this.doubleOperands[(int)this.doubleOperands[0]] = PdfValueConverter.ParseNumber(this.workBuffer, 0, tokenLength);
						break;

					case PdfTokenType.String:	{
                        // The bytes are copied out because workBuffer is overwritten by the next
                        // token.
                        var binArr = new byte[tokenLength];
                        System.Array.Copy(this.workBuffer, binArr, tokenLength);

						operand = new PdfCosString();
						(operand as PdfCosString).BinaryValue = binArr;

						this.operands.Add(operand); }
						break;

					case PdfTokenType.Keyword:
						// The previous operator's end becomes this operator's start, so the pair
						// spans from just after the prior keyword to just after this one.
						this.operatorStartIndex = this.operatorEndIndex;
						this.operatorEndIndex = stream.Position;

						// Operator bytes are mapped to an enum value before dispatch, so handlers
						// never compare raw keyword text.
						PdfContentStreamOperatorType op = PdfContentStreamOperator.GetOperatorTypeFromBytes(this.workBuffer, tokenLength);
						this.HandleOperator(op, this.doubleOperands, this.operands);
						// Both collections are reused after the handler returns. An override that
						// needs the operands later must copy them instead of keeping the list or
						// array reference.
						this.operands.Clear();
						this.doubleOperands[0] = 0;
						break;
				}
			}

			// The end notification is skipped when Stop was requested, so HandleEndParsing only
			// runs after the input itself ran out.
			if (notifyEndParsing && !this.stop)
			{
				this.HandleEndParsing();
			}

            // Releasing the reader makes any later HandleInlineImage call outside ParseContent
            // fail instead of reading a stale stream.
            this.cosReader = null;
        }

		/// <summary>
		/// Occures while content operator is processed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{

		}

		/// <summary>
		/// Parsing is end.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void HandleEndParsing()
		{

		}

		/// <summary>
		/// Stop parsing.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Stop()
		{
			// Only sets the flag. Parsing ends at the next loop check, after the current
			// operator's handler has returned.
			this.stop = true;
		}

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object Context
        {
            get
            {
                return this.context;
            }

            set
            {
                this.context = value;
            }
        }

		//content stream parser
		protected PdfContentStreamContainer contentStreamContainer;
		/// <summary>
		/// The top of the stack is the current graphics state. Subclasses push and pop it for save
		/// and restore, and the Handle helpers change the state object passed to them.
		/// </summary>
		protected Stack<PdfGraphicsState> graphicsState;
	    /// <summary>
	    /// This is non-null only while ParseContent runs.
	    /// </summary>
	    internal PdfCosParser cosReader;
        /// <summary>
        /// The field is volatile so that a Stop call from another thread is seen by the parsing
        /// loop.
        /// </summary>
        private volatile bool stop;
		/// <summary>
		/// This value is stored and returned as-is through the Context property. The parser itself
		/// never reads it.
		/// </summary>
		protected object context;
		/// <summary>
		/// These are stream positions just after the previous keyword and just after the current
		/// one, so HandleOperator can locate the operator's source bytes.
		/// </summary>
		protected long
			operatorStartIndex;
		protected long
			operatorEndIndex;
	    /// <summary>
	    /// This list holds non-numeric operands in stream order. It is the same list passed to
	    /// HandleOperator and is cleared after each operator.
	    /// </summary>
	    private readonly List<PdfCosObject> operands;
        /// <summary>
        /// The array may be replaced when it grows, so handlers must use the array they receive in
        /// the call rather than caching it.
        /// </summary>
        private double[] doubleOperands;
		protected byte[] workBuffer;

		/// <summary>
		/// Determines whether operator has valid operands.
		/// </summary>
        protected bool IsValidOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Operators without a case below are reported as valid, so this checks only operand
            // counts and kinds for the listed operators.
            bool valid = true;

            switch (op)
                            {
                                case PdfContentStreamOperatorType.CCurveTo:
                valid = doubleOperands[0] == 6 && objectOperands.Count == 0;                                                                  
                                    break;
                                case PdfContentStreamOperatorType.ConcatenateMatrix:
                valid = doubleOperands[0] == 6 && objectOperands.Count == 0;                                                               
                                    break;
                                case PdfContentStreamOperatorType.DisplayXObject:
                // Operators that take a resource name must have no numbers and exactly one name
                // object, as in "/Im1 Do".
                valid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;                                                    
                                    break;
                                case PdfContentStreamOperatorType.LineTo:
                valid = doubleOperands[0] == 2 && objectOperands.Count == 0;                                                                      
                                    break;
                                case PdfContentStreamOperatorType.MoveTextPosition:
                valid = doubleOperands[0] == 2 && objectOperands.Count == 0;                                                                  
                                    break;
                                case PdfContentStreamOperatorType.MoveTextPositionSetLeading:
                valid = doubleOperands[0] == 2 && objectOperands.Count == 0;                    
                                    break;
                                case PdfContentStreamOperatorType.MoveTo:
                valid = doubleOperands[0] == 2 && objectOperands.Count == 0;                                                                      
                                    break;
                                case PdfContentStreamOperatorType.Rectangle:
                valid = doubleOperands[0] == 4 && objectOperands.Count == 0;                                                                      
                                    break;
                                case PdfContentStreamOperatorType.SetCharacterSpacing:
                valid = doubleOperands[0] == 1 && objectOperands.Count == 0;                        
                                    break;
                                case PdfContentStreamOperatorType.SetCmykFill:
                valid = doubleOperands[0] == 4 && objectOperands.Count == 0;                                                                      
                                    break;
                                case PdfContentStreamOperatorType.SetCmykStroke:
                valid = doubleOperands[0] == 4 && objectOperands.Count == 0;                                                                     
                                    break;
                                case PdfContentStreamOperatorType.SetFillColorSpace:
                valid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;                                                  
                                    break;
                                case PdfContentStreamOperatorType.SetFlatnessTolerance:
                valid = doubleOperands[0] == 1 && objectOperands.Count == 0;                                                                      
                                    break;
                                case PdfContentStreamOperatorType.SetGrayFill:
                valid = doubleOperands[0] == 1 && objectOperands.Count == 0;                            
                                    break;
                                case PdfContentStreamOperatorType.SetGrayStroke:
                valid = doubleOperands[0] == 1 && objectOperands.Count == 0;                                                                      
                                    break;
                                case PdfContentStreamOperatorType.SetGraphicsState:
                valid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;                                            
                                    break;
                                case PdfContentStreamOperatorType.SetLineCap:
                valid = doubleOperands[0] == 1 && objectOperands.Count == 0;                                                                      
                                    break;
                                case PdfContentStreamOperatorType.SetLineJoin:
                valid = doubleOperands[0] == 1 && objectOperands.Count == 0;                    
                                    break;  
                                case PdfContentStreamOperatorType.SetLineWidth:
                valid = doubleOperands[0] == 1 && objectOperands.Count == 0;                        
                                    break;
                                case PdfContentStreamOperatorType.SetMiterLimit:
                valid = doubleOperands[0] == 1 && objectOperands.Count == 0;                                                                      
                                    break;
                                case PdfContentStreamOperatorType.SetRgbFill:
                valid = doubleOperands[0] == 3 && objectOperands.Count == 0;                    
                                    break;
                                case PdfContentStreamOperatorType.SetRgbStroke:
                valid = doubleOperands[0] == 3 && objectOperands.Count == 0;                    
                                    break;
                                case PdfContentStreamOperatorType.SetShading:
                valid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;                                                    
                                    break;
                                case PdfContentStreamOperatorType.SetStrokeColorSpace:
                valid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;         
                                    break;
                                case PdfContentStreamOperatorType.SetTextFontAndSize:  
                // Font selection needs one name object and one number, as in "/F1 12 Tf", so the
                // font name and the size are held in different collections.
                valid = doubleOperands[0] == 1 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;                                                       
                                    break;
                                case PdfContentStreamOperatorType.SetTextHorizontalScaling:
                valid = doubleOperands[0] == 1 && objectOperands.Count == 0;                                                                      
                                    break;
                                case PdfContentStreamOperatorType.SetTextLeading:
                valid = doubleOperands[0] == 1 && objectOperands.Count == 0;                    
                                    break;
                                case PdfContentStreamOperatorType.SetTextMatrix:
                valid = doubleOperands[0] == 6 && objectOperands.Count == 0;                    
                                    break;
                                case PdfContentStreamOperatorType.SetTextRendering:
                valid = doubleOperands[0] == 1 && objectOperands.Count == 0;                                                                      
                                    break;
                                case PdfContentStreamOperatorType.SetTextRise:
                valid = doubleOperands[0] == 1 && objectOperands.Count == 0;                    
                                    break;
                                case PdfContentStreamOperatorType.SetWordSpacing:
                valid = doubleOperands[0] == 1 && objectOperands.Count == 0;                    
                                    break;
                                case PdfContentStreamOperatorType.ShowText:
                valid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosString;                                  
                                    break;
                                case PdfContentStreamOperatorType.ShowText2:
                valid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosArray;                    
                                    break;
                                case PdfContentStreamOperatorType.ShowText3:
                valid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosString;                    
                                    break;
                                case PdfContentStreamOperatorType.ShowText4:
                // This operator needs two numbers and one string, as in "2 0 (abc) \"".
                valid = doubleOperands[0] == 2 && objectOperands.Count == 1 && objectOperands[0] is PdfCosString;
                                    break;
                                case PdfContentStreamOperatorType.VCurveTo:
                valid = doubleOperands[0] == 4 && objectOperands.Count == 0;                                                                      
                                    break;
                                case PdfContentStreamOperatorType.YCurveTo:
                valid = doubleOperands[0] == 4 && objectOperands.Count == 0;                                          
                                    break;
                            }

            // The check is purely structural: numeric ranges such as negative widths are not
            // checked here.
            return valid;
        }

		/// <summary>
		/// Handles the ConcatenateMatrix operator.
		/// </summary>
		protected void HandleConcatenateMatrix(PdfGraphicsState gs, double[] doubleOperands)
		{
			// Operands 1 through 6 become the matrix entries in stream order. For "2 0 0 2 10 20
			// cm", the matrix is (2, 0, 0, 2, 10, 20).
			PdfMatrix matrix = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
			// The change is made directly on the CTM of the state passed in, so the caller decides
			// which stack entry is affected.
			gs.CTM.Multiply(matrix);
		}

		/// <summary>
		/// Handles the SetColorSpace operator.
		/// </summary>
		protected void HandleSetStrokeColorSpace(PdfGraphicsState gs, PdfCosDictionary container, PdfCosName colorSpaceID)
		{
			// The raw operand name is stored first. For device color spaces it is later replaced
			// with the device name, while other resolved spaces keep the resource name.
			gs.StrokeColorSpaceID = colorSpaceID.Value;
			// The name is looked up in the container's ColorSpace resources. Device names such as
			// /DeviceRGB usually have no entry and take the branch after this block.
			PdfCosObject colorSpaceCos = PdfContentStreamContainer.FindResource(container, PdfNames.ColorSpace, colorSpaceID);
			
			if (colorSpaceCos != null)
			{
				gs.StrokeColorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceCos);

				if(gs.StrokeColorSpace != null)				
				{
                    // The resolved color space keeps the name it was selected by, even when the ID
                    // is replaced below.
                    gs.StrokeColorSpace.Name = colorSpaceID.Value;

					// The stroke color is reset to that space's initial black: three zeros for
					// RGB, (0, 0, 0, 1) for CMYK and a single zero for gray.
					switch(gs.StrokeColorSpace.Type)
					{
						case PdfColorSpaceType.Rgb:
							gs.StrokeColorSpaceID = "/DeviceRGB";
							gs.StrokeColor = new double[]{0, 0, 0};
							break;
						case PdfColorSpaceType.Cmyk:
							gs.StrokeColorSpaceID = "/DeviceCMYK";
							gs.StrokeColor = new double[]{0, 0, 0, 1};
							break;
						case PdfColorSpaceType.Gray:
							gs.StrokeColorSpaceID = "/DeviceGray";
							gs.StrokeColor = new double[]{0};
							break;
						// Indexed spaces are initialised here and keep the current stroke color
						// array.
						case PdfColorSpaceType.Indexed:
							((PdfIndexedColorSpace)gs.StrokeColorSpace).Init();
							break;
						// ICC spaces take their initial color length from the alternate space
						// type. For any other alternate type, the previous stroke color stays.
						case PdfColorSpaceType.IccBased:
							PdfIccColorSpace cs = ((PdfIccColorSpace)gs.StrokeColorSpace);
							if (cs.AlternateColorSpace.Type == PdfColorSpaceType.Rgb)
							{
								gs.StrokeColor = new double[] { 0, 0, 0 };
							}
							else if (cs.AlternateColorSpace.Type == PdfColorSpaceType.Cmyk)
							{
								gs.StrokeColor = new double[] { 0, 0, 0, 1 };
							}
							else if (cs.AlternateColorSpace.Type == PdfColorSpaceType.Gray)
							{
								gs.StrokeColor = new double[] { 0 };
							}
							break;
						// For a Pattern resource, only the pattern marker is set, so later color
						// operators can tell pattern painting from plain components.
						case PdfColorSpaceType.Pattern:
							gs.StrokePatternColorID = "/Pattern";
							break;
					}
				}

                // A resolved resource always returns here, even if the color space could not be
                // created, so the name fallback below never runs for it.
                return;
			}
            
			// An unresolved "/Pattern" name gets a pattern color space with no pattern attached.
			// Any other unresolved name, such as /DeviceGray, changes only the ID and leaves the
			// color space object and color as they were.
			if (colorSpaceID.Value == "/Pattern")
			{
				gs.StrokePatternColorID = "/Pattern";
				gs.StrokeColorSpace = new PdfPatternColorSpace((PdfPattern)null);
                gs.StrokeColorSpace.Name = colorSpaceID.Value;
			}
		}

		/// <summary>
		/// Handles the SetColorSpace operator.
		/// </summary>
		protected void HandleSetFillColorSpace(PdfGraphicsState gs, PdfCosDictionary container, PdfCosName colorSpaceID)
		{
			// This mirrors HandleSetStrokeColorSpace step for step, but updates the fill fields of
			// the state.
			gs.FillColorSpaceID = colorSpaceID.Value;
			PdfCosObject colorSpaceCos = PdfContentStreamContainer.FindResource(container, PdfNames.ColorSpace, colorSpaceID);
						
			if (colorSpaceCos != null)
			{
				gs.FillColorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceCos);
				
				if(gs.FillColorSpace != null)				
				{			
                    gs.FillColorSpace.Name = colorSpaceID.Value;

					switch(gs.FillColorSpace.Type)
					{
						case PdfColorSpaceType.Rgb:
							gs.FillColorSpaceID = "/DeviceRGB";
							gs.FillColor = new double[]{0, 0, 0};
							break;
						case PdfColorSpaceType.Cmyk:
							gs.FillColorSpaceID = "/DeviceCMYK";
							gs.FillColor = new double[]{0, 0, 0, 1};
							break;
						case PdfColorSpaceType.Gray:
							gs.FillColorSpaceID = "/DeviceGray";
							gs.FillColor = new double[]{0};
							break;
						case PdfColorSpaceType.Indexed:
							((PdfIndexedColorSpace)gs.FillColorSpace).Init();
							break;
						case PdfColorSpaceType.IccBased:
							PdfIccColorSpace cs = ((PdfIccColorSpace)gs.FillColorSpace);
							if (cs.AlternateColorSpace.Type == PdfColorSpaceType.Rgb)
							{
								gs.FillColor = new double[] { 0, 0, 0 };
							}
							else if (cs.AlternateColorSpace.Type == PdfColorSpaceType.Cmyk)
							{
								gs.FillColor = new double[] { 0, 0, 0, 1 };
							}
							else if (cs.AlternateColorSpace.Type == PdfColorSpaceType.Gray)
							{
								gs.FillColor = new double[] { 0 };
							}
							break;
						case PdfColorSpaceType.Pattern:
							gs.FillPatternColorID = "/Pattern";
							break;
					}
				}

                return;
			}
            
			if (colorSpaceID.Value == "/Pattern")
			{
				gs.FillPatternColorID = "/Pattern";
				gs.FillColorSpace = new PdfPatternColorSpace((PdfPattern)null);
                gs.FillColorSpace.Name = colorSpaceID.Value;
			}
		}
		
        /// <summary>
		/// Handles the SetStrokeColor operator.
		/// </summary>
		protected void HandleSetStrokeColor(PdfGraphicsState gs, double[] operands)
		{
			// Setting components clears the pattern marker, so the state no longer reports pattern
			// painting after a plain color operator.
			gs.StrokePatternColorID = "";
			// The new color has as many components as there were numeric operands. "0.5 0.2 0.1
			// SC" gives {0.5, 0.2, 0.1}. A name-only operand list such as "/P1 SCN" gives an empty
			// array.
			int cnt = (int)operands[0];
			gs.StrokeColor = new double[cnt];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		/// <summary>
		/// Handles the SetFillColor operator.
		/// </summary>
		protected void HandleSetFillColor(PdfGraphicsState gs, double[] operands)
		{
			// This works like HandleSetStrokeColor but updates the fill color and the fill pattern
			// marker.
			gs.FillPatternColorID = "";
			int cnt = (int)operands[0];
			gs.FillColor = new double[cnt];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		/// <summary>
		/// Handles the SetRgbStroke operator.
		/// </summary>
		protected void HandleSetRgbStroke(PdfGraphicsState gs, double[] operands)
		{
			// Each call creates a fresh device color space and sets the ID to match, whatever
			// space was selected before.
			gs.StrokeColorSpaceID = "/DeviceRGB";
			gs.StrokeColorSpace = new PdfRgbColorSpace();
			// The array length follows the operand count rather than a fixed 3, which is why
			// IsValidOperator is used to check operand counts.
			gs.StrokeColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		/// <summary>
		/// Handles the SetRgbFill operator.
		/// </summary>
		protected void HandleSetRgbFill(PdfGraphicsState gs, double[] operands)
		{
			gs.FillColorSpaceID = "/DeviceRGB";
			gs.FillColorSpace = new PdfRgbColorSpace();
			gs.FillColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		/// <summary>
		/// Handles the SetCmykStroke operator.
		/// </summary>
		protected void HandleSetCmykStroke(PdfGraphicsState gs, double[] operands)
		{
			gs.StrokeColorSpaceID = "/DeviceCMYK";
			gs.StrokeColorSpace = new PdfCmykColorSpace();
            // As with RGB, the component count comes from slot 0, so a valid "0 0 0 1 K" yields
            // four values.
            gs.StrokeColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		/// <summary>
		/// Handles the SetCmykFill operator.
		/// </summary>
		protected void HandleSetCmykFill(PdfGraphicsState gs, double[] operands)
		{
			gs.FillColorSpaceID = "/DeviceCMYK";
			gs.FillColorSpace = new PdfCmykColorSpace();
			gs.FillColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		/// <summary>
		/// Handles the SetGrayStroke operator.
		/// </summary>
		protected void HandleSetGrayStroke(PdfGraphicsState gs, double[] operands)
		{
			// A gray operator yields a one-element color array when called with its single
			// operand, as in "0.5 G".
			gs.StrokeColorSpaceID = "/DeviceGray";
			gs.StrokeColorSpace = new PdfGrayColorSpace();
			gs.StrokeColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		/// <summary>
		/// Handles the SetGrayFill operator.
		/// </summary>
		protected void HandleSetGrayFill(PdfGraphicsState gs, double[] operands)
		{
			gs.FillColorSpaceID = "/DeviceGray";
			gs.FillColorSpace = new PdfGrayColorSpace();
			gs.FillColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}


		/// <summary>
		/// Handles the SetLineWidth operator.
		/// </summary>
		protected void HandleSetLineWidth(PdfGraphicsState gs, double[] operands)
		{
			// Single-operand setters read slot 1 because slot 0 holds the count.
			gs.LineWidth = operands[1];
		}

		/// <summary>
		/// Handles the SetLineCap operator.
		/// </summary>
		protected void HandleSetLineCap(PdfGraphicsState gs, double[] operands)
		{
			// The value is cast to int, which drops any fraction (1.7 becomes 1), and then cast to
			// the enum without a range check.
			gs.LineCap = (PdfLineCap)(int)operands[1];
		}

		/// <summary>
		/// Handles the SetLineJoin operator.
		/// </summary>
		protected void HandleSetLineJoin(PdfGraphicsState gs, double[] operands)
		{
			// The value is truncated and cast the same way as for the line cap.
			gs.LineJoin = (PdfLineJoin)(int)operands[1];
		}

		/// <summary>
		/// Handles the HandleSetLineDashPattern operator.
		/// </summary>
		protected void HandleSetLineDashPattern(PdfGraphicsState gs, double[] operands, List<PdfCosObject> objectOperands)
		{
            // The phase is set only when a number is present, so "[3 2] 0 d" gives phase 0 and
            // pattern {3, 2}.
            if(operands[0] > 0)
            {
                gs.DashPhase = operands[1];
            }
			if (objectOperands.Count > 0)
			{
				PdfCosArray da = objectOperands[0] as PdfCosArray;
				// Each array element is converted with GetElementAsNumber, so integer and real
				// entries both become doubles. An empty array "[] 0 d" gives an empty pattern.
				double[] dp = new double[da.Length];

				for (int i = 0; i < dp.Length; i++)
				{
					dp[i] = da.GetElementAsNumber(i);
				}

				gs.DashPattern = dp;
			}
		}

		/// <summary>
		/// Handles the HandleBeginText operator.
		/// </summary>
        protected void HandleBeginText(PdfGraphicsState gs)
		{
			// Beginning a text object replaces both text matrices with newly constructed default
			// matrices, so no text position carries over from an earlier text object.
			gs.Tm = new PdfMatrix();
			gs.Tlm = new PdfMatrix();
		}

		/// <summary>
		/// Handles the HandleSetTextMatrix operator.
		/// </summary>
		protected void HandleSetTextMatrix(PdfGraphicsState gs, double[] operands)
		{
			// Tlm gets its own copy, so later changes to Tm do not change the line matrix.
			gs.Tm = new PdfMatrix(operands[1], operands[2], operands[3], operands[4], operands[5], operands[6]);
			gs.Tlm = new PdfMatrix(gs.Tm);
		}

		/// <summary>
		/// Handles the HandleMoveTextPosition operator.
		/// </summary>
		protected void HandleMoveTextPosition(PdfGraphicsState gs, double[] operands)
		{
			// The offset is applied to the current text matrix, and the result becomes the new
			// line matrix.
			gs.Tm.Translate(operands[1], operands[2]);
			gs.Tlm = new PdfMatrix(gs.Tm);
		}

		/// <summary>
		/// Handles the HandleMoveTextPositionSetLeading operator.
		/// </summary>
		protected void HandleMoveTextPositionSetLeading(PdfGraphicsState gs, double[] operands)
		{
			HandleMoveTextPosition(gs, operands);
			// The leading is the negated y offset. For example, "0 -14 TD" moves down 14 units and
			// sets the leading to 14.
			gs.TextLeading = -operands[2];
		}

		/// <summary>
		/// Handles the HandleMoveStartNextTextLine operator.
		/// </summary>
		protected void HandleMoveStartNextTextLine(PdfGraphicsState gs)
		{
			// The next line is found by moving down by the current leading. A leading of 14
			// translates Tm by (0, -14).
			gs.Tm.Translate(0, -gs.TextLeading);
			gs.Tlm = new PdfMatrix(gs.Tm);
		}

		/// <summary>
		/// Handles the SetCharacterSpacing operator.
		/// </summary>
		protected void HandleSetCharacterSpacing(PdfGraphicsState gs, double[] operands)
		{
			gs.CharacterSpacing = operands[1];
		}

		/// <summary>
		/// Handles the HandleSetWordSpacing operator.
		/// </summary>
		protected void HandleSetWordSpacing(PdfGraphicsState gs, double[] operands)
		{
			gs.WordSpacing = operands[1];
		}

		/// <summary>
		/// Handles the HandleSetTextHorizontalScaling operator.
		/// </summary>
		protected void HandleSetTextHorizontalScaling(PdfGraphicsState gs, double[] operands)
		{
			// The operand is a percentage and is stored as a fraction, so 100 becomes 1.0 and 50
			// becomes 0.5.
			gs.HorizontalScaling = operands[1] / 100;
		}

		/// <summary>
		/// Handles the HandleSetTextLeading operator.
		/// </summary>
		protected void HandleSetTextLeading(PdfGraphicsState gs, double[] operands)
		{
			gs.TextLeading = operands[1];
		}

		/// <summary>
		/// Handles the HandleSetTextRendering operator.
		/// </summary>
		protected void HandleSetTextRendering(PdfGraphicsState gs, double[] operands)
		{
			// The mode number is truncated to int and cast without checking its range.
			gs.TextRenderingMode = (PdfTextRenderingMode)(int)operands[1];
		}

		/// <summary>
		/// Handles the HandleSetTextRise operator.
		/// </summary>
		protected void HandleSetTextRise(PdfGraphicsState gs, double[] operands)
		{
			gs.TextRise = operands[1];
		}

        /// <summary>
        /// This discards all saved states, so it is only suitable before parsing or between
        /// streams.
        /// </summary>
        internal void InitializeGraphicsState(PdfGraphicsState initialGraphicsState)
        {
            this.graphicsState.Clear();
            // The given object itself is pushed, so handler changes to the current state are
            // visible to whoever passed it in.
            this.graphicsState.Push(initialGraphicsState);
        }

		/// <summary>
		/// Handles the InlineImage operator.
		/// </summary>
        protected PdfVisualImage HandleInlineImage(PdfContentStreamContainer container, PdfCosDictionary imageDictionary, bool decodeImageData, PdfImageDecoderContext imageDecoderContext)
		{
            // With no dictionary supplied, the image parameters are parsed from the current reader
            // position.
            if (imageDictionary == null)
            {
                imageDictionary = this.cosReader.ParseDictionary(this.workBuffer, 0, 0);
            }

			// The single whitespace byte after the data marker is consumed here, so decoding
			// starts at the first data byte.
			int b = this.cosReader.Stream.Peek();

			// Accepted separators are LF, CR LF, space, space LF and space CR LF. For "ID \r\n",
			// all three bytes are consumed.
			if (b == '\r' || b == '\n' || b == ' ')
			{
				this.cosReader.Stream.ReadByte();
				int nextB = this.cosReader.Stream.Peek();
				if (nextB == '\n')
				{
					b = this.cosReader.Stream.ReadByte();
				}
				else if(b == ' ' && nextB == '\r')
				{
					this.cosReader.Stream.ReadByte();
					nextB = this.cosReader.Stream.Peek();
					if (nextB == '\n')
					{
						b = this.cosReader.Stream.ReadByte();
					}
				}
			}
            
            //change short names to normal
            PdfCosStream imageStream = imageDictionary.ToStream();
            // Inline images use short keys. Each one is moved to its full name and the short key
            // is set to null, so the image decoder sees regular image dictionary entries.
            if(imageStream[PdfNames.CS] != null)
            {
                imageStream[PdfNames.ColorSpace] = imageStream[PdfNames.CS];
                imageStream[PdfNames.CS] = null;
            }
            PdfCosName colorSpaceName = imageStream[PdfNames.ColorSpace] as PdfCosName;
            if(colorSpaceName != null)
            {
                // A named color space is replaced with the container's resource when one exists.
                // Otherwise the name is kept unchanged.
                PdfCosObject rh = container.GetColorSpaceResource(colorSpaceName);
                if (rh != null)
                {
                    imageStream[PdfNames.ColorSpace] = rh;
                }
            }
            if (imageStream[PdfNames.W] != null)
            {
                imageStream[PdfNames.Width] = imageStream[PdfNames.W];
                imageStream[PdfNames.W] = null;
            }
            if (imageStream[PdfNames.H] != null)
            {
                imageStream[PdfNames.Height] = imageStream[PdfNames.H];
                imageStream[PdfNames.H] = null;
            }
            if (imageStream["/BPC"] != null)
            {
                imageStream[PdfNames.BitsPerComponent] = imageStream["/BPC"];
                imageStream["/BPC"] = null;
            }
            if (imageStream[PdfNames.D] != null)
            {
                imageStream[PdfNames.Decode] = imageStream[PdfNames.D];
                imageStream[PdfNames.D] = null;
            }
            if (imageStream["/IM"] != null)
            {
                imageStream[PdfNames.ImageMask] = imageStream["/IM"];
                imageStream["/IM"] = null;
            }
            if (imageStream[PdfNames.DP] != null)
            {
                imageStream[PdfNames.DecodeParms] = imageStream[PdfNames.DP];
                imageStream[PdfNames.DP] = null;
            }
            if (imageStream[PdfNames.F] != null)            
            {
                imageStream[PdfNames.Filter] = imageStream[PdfNames.F];
                imageStream[PdfNames.F] = null;
            }

			// lastb holds the byte before a candidate 'E'. The end-marker scan below requires it
			// to be whitespace or a filter terminator.
			int lastb = 0;
            PdfVisualImage image = null;
			if (decodeImageData)
			{
                // The decoder reads directly from the content stream starting at the current
                // position, so a successful decode leaves the reader after the image data.
                imageStream.InternalStream = this.cosReader.Stream;
                imageStream.DecodeFromCurrentPosition = true;
                long position = this.cosReader.Stream.Position;
                image = PdfImageDecoder.Decode(imageStream, true, true, false, imageDecoderContext);
                long position2 = this.cosReader.Stream.Position;
                // An unchanged position means the decoder consumed nothing, so the reader skips
                // forward by the image stream's length instead.
                if(position == position2)
                {
                    //when image can not be decoded.
                    this.cosReader.Stream.Position += image.ImageStream.Length;
                }
                						
				b = this.cosReader.Stream.Peek();
				// If the next byte is 'I', the scan is set up as if 'E' had just been read after
				// whitespace, so the loop's next read checks that 'I'. If it is 'E', that byte is
				// consumed and lastb is set to a space.
				if (b == 'I')
				{
					b = 'E';
					lastb = ' ';
				}
				else if (b == 'E')
				{
					lastb = ' ';
					this.cosReader.Stream.ReadByte();
				}
			}
			else
			{
                // Without decoding, only unfiltered data with a known row size can be skipped
                // directly. Filtered data is found by scanning for the end marker.
                var filter = imageStream[PdfNames.Filter];
                if (filter == null)
                {
                    int imageWidth = imageStream.GetInt(PdfNames.Width, 0);
                    int imageHeight = imageStream.GetInt(PdfNames.Height, 0);
                    int bpc = imageStream.GetInt(PdfNames.BitsPerComponent, 0);
                    // The component count defaults to 1 when the dictionary has no color space.
                    int cc = 1;
                    if (imageStream[PdfNames.ColorSpace] != null)
                    {
                        cc = PdfColorSpace.CreateFromCosColorSpace(imageStream[PdfNames.ColorSpace]).ColorComponentCount;
                    }

                    int lineLength = 0;
                    // Only 1 and 8 bits per component are sized: 1-bit rows round up to whole
                    // bytes (width 10 gives 2 bytes), 8-bit rows use width times components (width
                    // 4 in RGB gives 12). Other depths leave lineLength at 0, so nothing is
                    // skipped.
                    switch (bpc)
                    {
                        case 1:
                            lineLength = (imageWidth + 7) / 8;
                            break;
                        case 8:
                            lineLength = imageWidth * cc;
                            break;
                    }

                    // The whole raster is skipped in one step. For example, 5 rows of 2 bytes move
                    // the position by 10.
                    this.cosReader.Stream.Position += imageHeight * lineLength;
                    // A space is used so that lastb counts as whitespace when the scan checks for
                    // the end marker right after the data.
                    b = ' ';
                }
            }

			// The scan stops at end of stream, where ReadByte returns -1, or when an end marker is
			// recognised.
			while (b != -1)
			{
			    if (b == 'E')
			    {
			        b = this.cosReader.Stream.ReadByte();
			        if (b == 'I')
			        {
			            var peek = this.cosReader.Stream.Peek();
			            // "EI" counts as the end marker only when followed by whitespace other
			            // than NUL, so bytes that happen to spell EI inside the data are less
			            // likely to match.
			            if ((PdfSyntaxHelper.IsWhiteSpace(peek)) && peek != 0x00)
			            {
			                // The byte before 'E' must be whitespace, '>' or '~'. The last two
			                // cover data ending with the PDF ASCIIHex '>' and ASCII85 '~>'
			                // end-of-data markers.
			                if ((PdfSyntaxHelper.IsWhiteSpace(lastb)) || lastb == '>' || lastb == '~') break;
			            }
			        }
			    }

			    // The previous byte is kept so the test on lastb applies to the byte just before
			    // the candidate 'E'.
			    lastb = b;
			    b = this.cosReader.Stream.ReadByte();
			}

            // The result is null when decodeImageData is false. In every case, the reader is left
            // just after the "EI" marker, or at end of stream.
            return image;
		}
	}
}
