using System;
using System.Collections.Generic;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts;
using Mivoza.Pdf.Rendering.Core;
using GlyphDefinitionType = Mivoza.Pdf.Rendering.Core.Fonts.GlyphDefinition;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Runs a glyph outline program from the MenuStream against an operand stack and builds a path;
    /// one instance keeps state across nested subroutine and accent calls.
    /// </summary>
    class PluginToken
  {
    /// <summary>
    /// Subroutine indices currently being executed; an index already present is not entered again,
    /// which stops direct or mutual recursion.
    /// </summary>
    Dictionary<int, int> address;
    /// <summary>
    /// Nesting depth of accent composition; AllocateView refuses to go deeper than seven levels.
    /// </summary>
    int previousAddress = 0;
    byte[] outputMap;

    MenuStream containerSet;
    /// <summary>
    /// Sixty-four storage slots read and written by index; out-of-range indices are ignored rather
    /// than throwing.
    /// </summary>
    double[] variableEnabled;

    /// <summary>
    /// True while flex points are being collected; moveto operators then record points into
    /// idHandle instead of moving the pen.
    /// </summary>
    bool parentContainer = false;
    /// <summary>
    /// Holds the seven flex points; ConnectMenu draws them only once all seven slots have been
    /// filled.
    /// </summary>
    PdfPoint[] idHandle;
    int parentWindow = 0;


    internal PluginToken(MenuStream address)
    {

      containerSet = address;
      outputMap = new byte[32];
      variableEnabled = new double[64];
      idHandle = new PdfPoint[7];
      this.address = new Dictionary<int,int>();

    }

    /// <summary>
    /// Returns an empty definition for codes of 256 or more, or when the stream yields no program
    /// bytes.
    /// </summary>
    internal GlyphDefinitionType CloseAspect(int address)
    {
			
      GlyphDefinitionType glyphDefinitionType = new GlyphDefinitionType();
      if (address >= 256)
        return glyphDefinitionType;
      byte[] buffer = containerSet.ProcessBitmap(address);
      if (buffer != null)
      {
        // Per-glyph state must be reset here, because a program that aborted mid-flex or
        // mid-subroutine would otherwise leak into the next glyph.
        this.address.Clear();
        previousAddress = 0;
        parentContainer = false;
        parentWindow = 0;
        var cmd = new GraphicPathItem() { ItemCommand = 1, Points = new double[] { 0, 0 } };
        GraphicPath path = new GraphicPath(cmd);
        
        SolutionStream stack = new SolutionStream();
        SolutionStream subsr = new SolutionStream();
        ExitActivity(buffer, 0, stack, subsr, path,this.address);
        // Program coordinates are in font units; scaling by 1/ReduceLine maps them to glyph space,
        // so 1000 units become 1.0 when ReduceLine is 1000.
        PdfMatrix pdfMatrix = new PdfMatrix(1.0 / containerSet.UnitsPerEm, 0, 0, 1.0 / containerSet.UnitsPerEm, 0, 0);
        path.GeneratePartition(pdfMatrix);
        
        
        glyphDefinitionType.JoinResource.Add(path);
      }
      return glyphDefinitionType;
    }

    /// <summary>
    /// Decodes one program; bytes below 32 are operators and higher bytes are operand encodings. A
    /// truncated operand or escape at the end clears the stack, and for the short forms it also
    /// stops execution.
    /// </summary>
    private void ExitActivity(byte[] address, int previousAddress, SolutionStream outputMap, SolutionStream containerSet, GraphicPath variableEnabled, Dictionary<int,int> parentContainer)
    {
      bool reset = true;
      int num = 0;
      double operand;
      for (int i = 0; i < address.Length; i++)
      {
        num = address[i];
				if (num >= 32 && num <= 246)
        {
          // Single-byte operand: 32 maps to -107 and 246 maps to 107.
          operand = num - 139;
          outputMap.CloneBuilder(operand);
          continue;
        }
        else if (num >= 247 && num <= 250)
        {
          if (i + 1 < address.Length)
          {
            int num3 = address[i + 1];
            // Two-byte positive operand in the range 108 to 1131; for example 247 followed by 0
            // gives 108, and 250 followed by 255 gives 1131.
            operand = ((num - 247) * 256) + num3 + 108;
            outputMap.CloneBuilder(operand);
            i++;
            continue;
          }
          else
          {
            outputMap.ExitActivity();
            return;
          }
        }
        else if (num >= 251 && num <= 254)
        {
          if (i + 1 < address.Length)
          {
            int num4 = address[i + 1];
            // Two-byte negative operand in the range -108 to -1131; for example 251 followed by 0
            // gives -108.
            operand = ((-(num - 251) * 256) - num4) - 108;
            outputMap.CloneBuilder(operand);
            i++;
            continue;
          }
          else
          {
            outputMap.ExitActivity();
            return;
          }
        }
        switch (num)
        {        
          case 2:
            break;
          case 15:
            break;
          case 16:
            break;
          case 17:
            break;
          case 1:
            UpdateAction(outputMap);
            break;
          case 3:
            OrderStream(outputMap);
            break;
          case 4:
            AttachMemory(outputMap, variableEnabled, ref reset);
            break;
          case 5:
            RebuildPath(outputMap, variableEnabled);
            break;
          case 6:
            GeneratePartition(outputMap, variableEnabled);
            break;
          case 7:
            QuoteOptions(outputMap, variableEnabled);
            break;
          case 8:
            UncheckStore(outputMap, variableEnabled);
            break;
          case 9:
            ConnectDeployment(outputMap, variableEnabled);
            break;
          case 19:
            break;
          case 20:
            break;
          case 23:
            break;
          case 24:
            break;
          case 25:
            break;
          case 26:
            break;
          case 27:
            break;
          case 28:
            if (i + 2 < address.Length)
            {
              // The cast to short sign-extends the 16-bit value, so 0xFF 0xFF gives -1 and not
              // 65535.
              operand = (short)((address[i + 1] << 8) + address[i + 2]);
              outputMap.CloneBuilder(operand);
              i += 2;
            }
            else
            {
              outputMap.ExitActivity();
            }
            break;
          case 29:
            break;
          case 10:
            RemoveFile(previousAddress, outputMap, containerSet, variableEnabled, parentContainer);
            break;

          case 11:
            FindPage();
            break;

          case 12:
            if (i + 1 < address.Length)
            {
              switch (address[i + 1])
              {         

                case 1:
                  FreeSelection(outputMap);
                  break;
                case 2:
                  SelectActivity(outputMap);
                  break;
                case 6:
                  AllocateView(outputMap, containerSet, variableEnabled, parentContainer);
                  break;
                case 7:
                  JoinEmulator(outputMap, variableEnabled);
                  break;
                case 12:
                  NavigateNetwork(outputMap);
                  break;
                case 16:
                  ConnectMenu(outputMap, containerSet, variableEnabled);
                  break;
                case 17:
                  ViewDockingPane(outputMap,containerSet);
                  break;
                case 33:
                  BuildNetwork(outputMap, variableEnabled);
                  break;

                default:
                  break;
              }
              // Skips the escape's second byte whether or not the escape is recognized, so unknown
              // escapes still keep the decoder aligned.
              i++;
            }
            else
            {
              outputMap.ExitActivity();
            }
            break;
          case 13:
            SortQueue(outputMap, variableEnabled);
            break;
          case 14:
            SearchWindow(outputMap, variableEnabled);
            break;         
          case 18:
            UpdateAction(outputMap);
            break;
          case 21:
            ExitServer(outputMap, variableEnabled, ref reset);
            break;
          case 22:
            RebuildTextFile(outputMap, variableEnabled, ref reset);
            break;
          case 30:
            ConnectBuilder(outputMap, variableEnabled);
            break;
					case 255:
						if (i + 4 < address.Length)
							operand = (address[i + 1] << 24) + (address[i + 2] << 16) + (address[i + 3] << 8) + address[i + 4];
						else
						{
							outputMap.ExitActivity();
							break;
						}
						outputMap.CloneBuilder(operand);
						i += 4;
						break;
					default:
            if (num == 31)
              AllocateAssistant(outputMap, variableEnabled);
            break;
        }
      }
    }

    /// <summary>
    /// Hint operators only consume their operands, because hints have no effect on the outline.
    /// </summary>
    private void UpdateAction(SolutionStream address)
    {
      double offset = address.OpenEditor();
      address.OpenEditor();
      address.ExitActivity();
    }

    private void SelectActivity(SolutionStream address)
    {
      double Point1X = address.OpenEditor();
      double Point1Y = address.OpenEditor();
      double offset = address.OpenEditor();
      double index = address.OpenEditor();
      double destinationIndex = address.OpenEditor();
      double sourceIndex = address.OpenEditor();
      address.ExitActivity();
    }

    private void OrderStream(SolutionStream address)
    {
      double offset = address.OpenEditor();
      address.OpenEditor();
      address.ExitActivity();
    }


    private void FreeSelection(SolutionStream address)
    {
      address.OpenEditor();
      double offset = address.OpenEditor();
      address.OpenEditor();
      double index = address.OpenEditor();
      double destinationIndex = address.OpenEditor();
      double sourceIndex = address.OpenEditor();
      address.ExitActivity();
    }

    /// <summary>
    /// Returns the hint mask length in bytes, with one byte per eight hints rounded up; 9 hints
    /// need 2 bytes and 0 hints need 0 bytes.
    /// </summary>
    private int EditProcess(SolutionStream address, ref int previousAddress, ref bool outputMap)
    {
      int result = 0;
      if (address.AddDialog > 0)
      {
        OrderStream(address);
      }
      if (previousAddress > 0)
      {
        result = ((previousAddress - 1) / 8) + 1;
      }
      address.ExitActivity();
      return result;

    }

    private int ProcessSymbol(SolutionStream address, ref int previousAddress, ref bool outputMap)
    {
      int result = 0;
      if (address.AddDialog > 0)
      {
        OrderStream(address);
      }
      if (previousAddress > 0)
      {
        result = ((previousAddress - 1) / 8) + 1;
      }
      address.ExitActivity();
      return result;
    }

    private void BuildNetwork(SolutionStream address, GraphicPath previousAddress)
    {
      double destinationIndex = address.OpenEditor();
      double sourceIndex = address.OpenEditor();
      address.ExitActivity();
    }

    private void SortQueue(SolutionStream address, GraphicPath previousAddress)
    {
      double sourceIndex = address.OpenEditor();
      double destinationIndex = address.OpenEditor();
      previousAddress.ProcessSymbol(destinationIndex, 0);
      address.ExitActivity();
    }

    private void JoinEmulator(SolutionStream address, GraphicPath previousAddress)
    {
      double Point3X = address.OpenEditor();
      double Point3Y = address.OpenEditor();
      double sourceIndex = address.OpenEditor();
      double destinationIndex = address.OpenEditor();
      previousAddress.ProcessSymbol(destinationIndex, sourceIndex);
      address.ExitActivity();
    }

    /// <summary>
    /// rmoveto: inside a flex the point is stored in the current slot rather than moved to. The
    /// values are popped y first and then x.
    /// </summary>
    private void ExitServer(SolutionStream address, GraphicPath previousAddress, ref bool outputMap)
    {
      double valueY = address.OpenEditor();
      double value = address.OpenEditor();
      if (parentContainer && parentWindow >= 0 && parentWindow < 7)
      {
        idHandle[parentWindow] = new PdfPoint();
        idHandle[parentWindow].X = value;
        idHandle[parentWindow].Y = valueY;
      }
      else
      {
        previousAddress.SortQueue(value, valueY);
      }

      address.ExitActivity();
    }

    private void RebuildTextFile(SolutionStream address, GraphicPath previousAddress, ref bool outputMap)
    {
      double sourceIndex = address.OpenEditor();
      if (parentContainer && parentWindow >= 0 && parentWindow < 7)
      {
        idHandle[parentWindow] = new PdfPoint();
        idHandle[parentWindow].X = (float)sourceIndex;
        idHandle[parentWindow].Y = 0;
      }
      else
      {
        previousAddress.SortQueue(sourceIndex, 0);
      }

      address.ExitActivity();
    }

    /// <summary>
    /// vmoveto: only a vertical offset is taken, and the horizontal one is fixed at 0.
    /// </summary>
    private void AttachMemory(SolutionStream address, GraphicPath previousAddress, ref bool outputMap)
    {
      double sourceIndex = address.OpenEditor();
      if (parentContainer && parentWindow >= 0 && parentWindow < 7)
      {
        idHandle[parentWindow] = new PdfPoint();
        idHandle[parentWindow].X = 0;
        idHandle[parentWindow].Y = sourceIndex;
      }
      else
      {
        previousAddress.SortQueue(0, sourceIndex);
      }

      address.ExitActivity();
    }

    private void RebuildPath(SolutionStream address, GraphicPath previousAddress)
    {
      double destinationIndex = address.OpenEditor();
      double sourceIndex = address.OpenEditor();
      previousAddress.ExitServer(sourceIndex, destinationIndex);
      address.ExitActivity();
    }

    private void GeneratePartition(SolutionStream address, GraphicPath previousAddress)
    {
      double sourceIndex = address.OpenEditor();
      previousAddress.ExitServer(sourceIndex, 0);
      address.ExitActivity();
    }

    /// <summary>
    /// Unlike its siblings, this handler leaves the stack uncleared.
    /// </summary>
    private void QuoteOptions(SolutionStream address, GraphicPath previousAddress)
    {
      double sourceIndex = address.OpenEditor();
      previousAddress.ExitServer(0, sourceIndex);
    }

    /// <summary>
    /// Operands are popped last-first, so the path receives them in reverse of their push order.
    /// </summary>
    private void UncheckStore(SolutionStream address, GraphicPath previousAddress)
    {
      double Point1X = address.OpenEditor();
      double Point1Y = address.OpenEditor();
      double Point2X = address.OpenEditor();
      double Point2Y = address.OpenEditor();
      double Point3X = address.OpenEditor();
      double Point3Y = address.OpenEditor();
      previousAddress.AttachMemory(Point3Y, Point3X, Point2Y, Point2X, Point1Y, Point1X);
      address.ExitActivity();
    }

    /// <summary>
    /// Reads operands from the bottom of the stack in push order, unlike the popping handlers.
    /// </summary>
    private void AllocateDockingPane(SolutionStream address, GraphicPath previousAddress)
    {
      while (address.AddDialog >= 8)
      {
        double Point1X = address.CloseAspect();
        double Point1Y = address.CloseAspect();
        double Point2X = address.CloseAspect();
        double Point2Y = address.CloseAspect();
        double Point3X = address.CloseAspect();
        double Point3Y = address.CloseAspect();
        previousAddress.AttachMemory(Point1X, Point1Y, Point2X, Point2Y, Point3X, Point3Y);
      }
      double sourceIndex = address.CloseAspect();
      double destinationIndex = address.CloseAspect();
      previousAddress.ExitServer(sourceIndex, destinationIndex);
      address.ExitActivity();
    }

    private void AttachProject(SolutionStream address, GraphicPath previousAddress)
    {
      while (address.AddDialog >= 8)
      {
        double sourceIndex = address.CloseAspect();
        double destinationIndex = address.CloseAspect();
        previousAddress.ExitServer(sourceIndex, destinationIndex);
      }
      double index = address.CloseAspect();
      double offset = address.CloseAspect();
      double Point1X = address.CloseAspect();
      double Point1Y = address.CloseAspect();
      double Point2X = address.CloseAspect();
      double Point2Y = address.CloseAspect();
      previousAddress.AttachMemory(index, offset, Point1X, Point1Y, Point2X, Point2Y);
      address.ExitActivity();
    }

    /// <summary>
    /// An odd operand count means the first value is an extra leading offset; it applies only to
    /// the first curve and is reset to 0 afterwards.
    /// </summary>
    private void QuoteBitmap(SolutionStream address, GraphicPath previousAddress)
    {
      double value = 0;
      if (address.AddDialog % 2 == 1)
      {
        value = address.CloseAspect();
      }
      while (address.AddDialog >= 4)
      {
        double Point1Y = address.CloseAspect();
        double Point2X = address.CloseAspect();
        double Point2Y = address.CloseAspect();
        double Point3Y = address.CloseAspect();
        previousAddress.AttachMemory(value, Point1Y, Point2X, Point2Y, 0, Point3Y);
        value = 0;
      }
      address.ExitActivity();
    }

    private void SplitPciture(SolutionStream address, GraphicPath previousAddress)
    {
      double value = 0;
      if (address.AddDialog % 2 == 1)
      {
        value = address.CloseAspect();
      }
      while (address.AddDialog >= 4)
      {
        double Point1X = address.CloseAspect();
        double Point2X = address.CloseAspect();
        double Point2Y = address.CloseAspect();
        double Point3X = address.CloseAspect();
        previousAddress.AttachMemory(Point1X, value, Point2X, Point2Y, Point3X, 0);
        value = 0;
      }
      address.ExitActivity();
    }

    private void ConnectBuilder(SolutionStream address, GraphicPath previousAddress)
    {
      double sourceIndex = address.OpenEditor();
      double destinationIndex = address.OpenEditor();
      double index = address.OpenEditor();
      double offset = address.OpenEditor();
      previousAddress.AttachMemory(0, offset, index, destinationIndex, sourceIndex, 0);
      address.ExitActivity();
    }

    private void AllocateAssistant(SolutionStream address, GraphicPath previousAddress)
    {
      double sourceIndex = address.OpenEditor();
      double destinationIndex = address.OpenEditor();
      double index = address.OpenEditor();
      double offset = address.OpenEditor();
      previousAddress.AttachMemory(offset, 0, index, destinationIndex, 0, sourceIndex);
	
      address.ExitActivity();
    }

    private void QuoteReference(SolutionStream address, GraphicPath previousAddress)
      {
      double Point1X = address.CloseAspect();
      double Point1Y = address.CloseAspect();
      double Point2X = address.CloseAspect();
      double Point2Y = address.CloseAspect();
      double Point3X = address.CloseAspect();
      double Point3Y = address.CloseAspect();
      previousAddress.AttachMemory(Point1X, Point1Y, Point2X, Point2Y, Point3X, Point3Y);
      Point1X = address.CloseAspect();
      Point1Y = address.CloseAspect();
      Point2X = address.CloseAspect();
      Point2Y = address.CloseAspect();
      Point3X = address.CloseAspect();
      Point3Y = address.CloseAspect();
      previousAddress.AttachMemory(Point1X, Point1Y, Point2X, Point2Y, Point3X, Point3Y);
      address.ExitActivity();
      }

    private void ReduceForm(SolutionStream address, GraphicPath previousAddress)
      {
      double Point1X = address.CloseAspect();
      double Point1Y = address.CloseAspect();
      double Point2X = address.CloseAspect();
      double Point2Y = address.CloseAspect();
      double Point3X = address.CloseAspect();
      double Point3Y = address.CloseAspect();
      double Point3X2 = address.CloseAspect();
      previousAddress.AttachMemory(Point1X, 0, Point1Y, Point2X, Point2Y, 0);
      previousAddress.AttachMemory(Point3X, 0, Point3Y, 0, Point3X2, 0);
      address.ExitActivity();
      }

    /// <summary>
    /// Curve endpoint direction follows the dominant total offset: if the x sums exceed the y sums,
    /// the last value is taken as an x offset, otherwise as a y offset.
    /// </summary>
    private void GenerateBuilder(SolutionStream address, GraphicPath previousAddress)
      {
      double value1 = address.CloseAspect();
      double value2 = address.CloseAspect();
      double value3 = address.CloseAspect();
      double value4 = address.CloseAspect();
      double value5 = address.CloseAspect();
      double value6 = address.CloseAspect();
      double value7 = address.CloseAspect();
      double value8 = address.CloseAspect();
      double value9 = address.CloseAspect();
      double value10 = address.CloseAspect();
      double sum1 = value1 + value3 + value5 + value7 + value9;
      double sum2 = value2 + value4 + value6 + value8 + value10;
      double value11 = address.CloseAspect();
      double Point3X = 0;
      double Point3Y = 0;
      if (Math.Abs(sum1) > Math.Abs(sum2))
        Point3X = value11;
      else
        Point3Y = value11;
      previousAddress.AttachMemory(value1, value2, value3, value4, value5, value6);
      previousAddress.AttachMemory(value7, value8, value9, value10, Point3X, Point3Y);
      address.ExitActivity();
      }

    private void ConnectDockingPane(SolutionStream address, GraphicPath previousAddress)
      {
      double Point1X = address.CloseAspect();
      double Point1Y = address.CloseAspect();
      double Point2X = address.CloseAspect();
      double Point2Y = address.CloseAspect();
      double Point3X = address.CloseAspect();
      double Point3Y = address.CloseAspect();
      double value1 = address.CloseAspect();
      double value2 = address.CloseAspect();
      double value3 = address.CloseAspect();
      previousAddress.AttachMemory(Point1X, Point1Y, Point2X, Point2Y, Point3X, 0);
      previousAddress.AttachMemory(Point3Y, 0, value1, value2, value3, 0);
      address.ExitActivity();
      }

    private void ConnectDeployment(SolutionStream address, GraphicPath previousAddress)
      {
      previousAddress.FreeSelection();
      }

    private void SearchWindow(SolutionStream address, GraphicPath previousAddress)
      {
      previousAddress.FreeSelection();
      }

    /// <summary>
    /// seac-style accent: draws the base glyph, shifts by the accent offset, then draws the accent.
    /// The depth counter is always restored, except on the early return where it is left
    /// incremented.
    /// </summary>
    private void AllocateView(SolutionStream address, SolutionStream previousAddress, GraphicPath outputMap, Dictionary<int, int> containerSet)
    {


			this.previousAddress++;
      if (this.previousAddress >= 8)
        return;

			byte[] address1;
			byte[] address2;
			double index;
			double result;

			// A missing base or accent program means nothing is drawn.
			OpenVector(address, out address1, out address2, out index, out result);
      if (address1 != null)
      {
        if (address2 != null)
        {
          ExitActivity(address2, 0, address, previousAddress, outputMap, containerSet);
          outputMap.BuildNetwork(index, result);
          ExitActivity(address1, 0, address, previousAddress, outputMap, containerSet);
        }
      }
      this.previousAddress--;
    }

    /// <summary>
    /// Uses the last four stack values; any extra operands below them are discarded from the bottom
    /// first.
    /// </summary>
    private void OpenVector(SolutionStream address, out byte[] value1, out byte[] value2, out double value3, out double value4)
    {
      int num2;
			int num1;
      value4 = value3 = 0;
      value2 = value1 = null;
      if (address.AddDialog >= 4)
        {
        while (address.AddDialog >= 5)
          {
          address.CloseAspect();
          }
        value3 = address.CloseAspect();
        value4 = address.CloseAspect();
        num2 = (int)address.CloseAspect();
        num1 = (int)address.CloseAspect();
        value2 = this.containerSet.ReplaceResource(num2);          
        value1 = this.containerSet.ReplaceResource(num1);
        }
      }

    private void FindPage()
    {
    }

    /// <summary>
    /// Calls a subroutine by popped index. The index is marked before the call and removed
    /// afterwards, so the same subroutine may run again later but not while it is still active.
    /// </summary>
    private void RemoveFile(int address, SolutionStream previousAddress, SolutionStream outputMap, GraphicPath containerSet, Dictionary<int, int> variableEnabled)
    {
			int subr_index = (int)previousAddress.OpenEditor();
      if (variableEnabled.ContainsKey(subr_index))
        return;
			
			variableEnabled[subr_index] = subr_index;
			byte[] subr = this.containerSet.ResolveStub(subr_index);
			if (subr != null)
			{
				ExitActivity(subr, address, previousAddress, outputMap, containerSet, variableEnabled);
			}

			bool removed = variableEnabled.Remove(subr_index);
		}

    /// <summary>
    /// OtherSubr dispatcher. 1 starts flex, 2 advances the flex slot, and 0 ends flex by emitting
    /// two curves from the seven collected points and then pushes two values back for the following
    /// pop operators.
    /// </summary>
    private void ConnectMenu(SolutionStream address, SolutionStream previousAddress, GraphicPath outputMap)
    {
      int operand = (int)address.OpenEditor();
      double count = address.OpenEditor();

			switch (operand)
			{
				case 0:
					int y = (int)address.OpenEditor();
					int x = (int)address.OpenEditor();
					double height = address.OpenEditor();
					if (parentWindow == 7)
					{
						var x1 = idHandle[0].X;
						var y1 = idHandle[0].Y;

						// The second flex point is made relative to the first point's coordinates.
						var x2 = x1 + idHandle[1].X;
						var y2 = y1 + idHandle[1].Y;
						var x3 = idHandle[2].X;
						var y3 = idHandle[2].Y;
						var x4 = idHandle[3].X;
						var y4 = idHandle[3].Y;
						outputMap.AttachMemory(x2, y2, x3, y3, x4, y4);

						x2 = idHandle[4].X;
						y2 = idHandle[4].Y;
						x3 = idHandle[5].X;
						y3 = idHandle[5].Y;
						x4 = idHandle[6].X;
						y4 = idHandle[6].Y;
						outputMap.AttachMemory(x2, y2, x3, y3, x4, y4);
					}
					parentContainer = false;
					parentWindow = 0;

					previousAddress.CloneBuilder(y);
					previousAddress.CloneBuilder(x);
					break;
				case 1:
					parentContainer = true;
					parentWindow = 0;
					break;
				case 2:
					parentWindow++;
					break;
				case 3:
					previousAddress.CloneBuilder(3);
					break;
				default:
					break;
			}
		}

    /// <summary>
    /// Moves one value from the subroutine result stack to the operand stack, pushing 0 when that
    /// stack is empty.
    /// </summary>
    private void ViewDockingPane(SolutionStream address, SolutionStream previousAddress)
    {
      if (previousAddress.AddDialog > 0)
      {
        double value = previousAddress.OpenEditor();
        address.CloneBuilder(value);
      }
      else
      {
        address.CloneBuilder(0);
      }

    }

    private void NavigateAssembly(SolutionStream address)
    {
      double destinationIndex = address.OpenEditor();
      double sourceIndex = address.OpenEditor();
      if ((sourceIndex != 0) && (destinationIndex != 0))
      {
        address.CloneBuilder(1);
      }
      else
      {
        address.CloneBuilder(0);
      }

    }

    private void NavigateToolbox(SolutionStream address)
    {
      double destinationIndex = address.OpenEditor();
      double sourceIndex = address.OpenEditor();
      if ((sourceIndex != 0) || (destinationIndex != 0))
      {
        address.CloneBuilder(1);
      }
      else
      {
        address.CloneBuilder(0);
      }

    }

    private void SortGroup(SolutionStream address)
    {
      double offset = address.OpenEditor();
      if (offset == 0)
      {
        address.CloneBuilder(1);
      }
      else
      {
        address.CloneBuilder(0);
      }

    }

    private void RemoveContext(SolutionStream address)
    {
      double destinationIndex = address.OpenEditor();
      double sourceIndex = address.OpenEditor();
      if (sourceIndex == destinationIndex)
      {
        address.CloneBuilder(1);
      }
      else
      {
        address.CloneBuilder(0);
      }
    }

    private void AttachMethod(SolutionStream address)
    {
      double destinationIndex = address.OpenEditor();
			double sourceIndex = address.OpenEditor();
			double sss = address.OpenEditor();
			double ddd = address.OpenEditor();
			if (sourceIndex <= destinationIndex)
			{
        address.CloneBuilder(ddd);
      }
      else
      {
        address.CloneBuilder(sss);
      }
    }

    private void DetachMenu(SolutionStream address)
    {
      int index = (int)address.OpenEditor();
      double value = address.OpenEditor();
      if (index >= 0 && index < variableEnabled.Length)
      {
        variableEnabled[index] = value;
      }
    }

    private void ConnectRegistry(SolutionStream address)
    {
      int index = (int)address.OpenEditor();
      if (index >= 0 && index < variableEnabled.Length)
      {
        address.CloneBuilder(variableEnabled[index]);
      }
    }

    /// <summary>
    /// Returns a value in (0,1], with 0 replaced by 1 so that the result is never zero.
    /// </summary>
    private void HideOptions(SolutionStream address)
    {
      double interim = (float)new Random().NextDouble();
      if (interim == 0)
        interim = 1;

      address.CloneBuilder(interim);
    }

    private void ResolveConfig(SolutionStream address)
      {
      double value = address.OpenEditor();
      if (value < 0)
        value = 0;
      address.CloneBuilder((float)Math.Sqrt(value));
      }

    private void InsertPath(SolutionStream address)
      {
      address.OpenEditor();
      }

    private void HideImage(SolutionStream address)
      {
      double value = address.OpenEditor();
      address.CloneBuilder(Math.Abs(value));
      }

    private void InsertComponent(SolutionStream address)
      {
      double destinationIndex = address.OpenEditor();
      double sourceIndex = address.OpenEditor();
      address.CloneBuilder(sourceIndex + destinationIndex);
      }

    private void EditPartition(SolutionStream address)
      {
      double destinationIndex = address.OpenEditor();
      double sourceIndex = address.OpenEditor();
      address.CloneBuilder(destinationIndex);
      address.CloneBuilder(sourceIndex);
      }

    private void EnableDevice(SolutionStream address)
      {
      double destinationIndex = address.OpenEditor();
      double sourceIndex = address.OpenEditor();
      address.CloneBuilder(sourceIndex - destinationIndex);
      }

    /// <summary>
    /// Division by zero yields 0 rather than infinity.
    /// </summary>
    private void NavigateNetwork(SolutionStream address)
      {
      double destinationIndex = address.OpenEditor();
      double sourceIndex = address.OpenEditor();
      if (destinationIndex == 0)
        {
        address.CloneBuilder(0);
        }
      else
        {
        address.CloneBuilder(sourceIndex / destinationIndex);
        }
      }

    private void ViewDisk(SolutionStream address)
      {
      double value = address.OpenEditor();
      address.CloneBuilder(-value);
      }

    private void ExtractSolution(SolutionStream address)
      {
      double value1 = address.OpenEditor();
      double value2 = address.OpenEditor();
      address.CloneBuilder(value2 * value1);
      }

    /// <summary>
    /// Index copy: an out-of-range index falls back to 0, which duplicates the top of the stack.
    /// </summary>
    private void EnableDialog(SolutionStream address)
      {
      int index = (int)address.OpenEditor();
      if (index < 0 || index >= address.AddDialog)
        index = 0;
      address.CloneBuilder(address[address.AddDialog - index - 1]);
      }

    private void RemovePlugin(SolutionStream address)
      {
      int shift = (int)address.OpenEditor();
      int count = (int)address.OpenEditor();
      if (count > 0)
        address.SelectActivity(count, shift);
      }

    private void DeleteDatabase(SolutionStream address)
      {
      address.CloneBuilder(address.BatchBuildClient());
      }
  }


}
