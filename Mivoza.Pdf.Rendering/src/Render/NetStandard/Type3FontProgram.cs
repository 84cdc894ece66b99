/*
 * Holds the glyph procedures of a Type 3 font: ReadCharProcs maps each character code named in the
 * encoding vector to the decoded stream of its procedure, and GetCharProc hands that stream back
 * by code. Glyph numbers are the character codes themselves, so GetGlyphForCode passes codes
 * through, and no outlines or name lookups are supplied.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
  class Type3FontProgram : FontProgram
  {
    private Dictionary<int, PdfStream> charProcs;
    private PdfMatrix fontMatrix;
    private double[] fontBBox;
    private OtfEncodingRecordTable[] encodingRecords;

    internal Type3FontProgram()
      {

      glyphLookup = GlyphMapping.GlyphProcedure;

      fontMatrix = new PdfMatrix();
      
      fontBBox = new double[] { 0, 0, 1, 1 };

      charProcs = new Dictionary<int, PdfStream>();

      // A single slot, left null here.
      encodingRecords = new OtfEncodingRecordTable[1];
      }

    internal PdfMatrix FontMatrix
      {
      get
        {
        return fontMatrix;
        }
      set
        {
        fontMatrix = value;
        }
      }

    internal double[] FontBBox
      {
      get
        {
        return fontBBox;
        }
      set
        {
        fontBBox = value;
        }
      }

    internal override OtfEncodingRecordTable[] CmapRecords
      {
      get
        {
        return encodingRecords;
        }
      }

    /// <summary>
    /// Null when ReadCharProcs stored no stream for the code.
    /// </summary>
    internal PdfStream GetCharProc(int code)
      {
      PdfStream stream = null;

      if (charProcs.ContainsKey(code))
        stream = charProcs[code];

      return stream;
      }

		internal override int GetGlyphForCode(int code)
      {
 			// Code 0xf000 is folded onto code 0, so both reach the same procedure.
 			if (code == 0xf000)
        {
        code = 0;
        }

      return code;
      }
    protected override GlyphDefinition ReadOutline(int glyph)
      {
      return null;
      }

    internal override int GetGlyphForName(string name)
      {
      return -1;
      }
    /// <summary>
    /// encodingVector must be filled before this call; names without a stream entry in the
    /// dictionary are skipped.
    /// </summary>
    internal void ReadCharProcs(PdfCosDictionary dictionary)
      {
      for (int i = 0; i < encodingVector.Length; i++)
        {       
        if (encodingVector[i] != null)
          {
          string item = "/" + encodingVector[i];
          PdfCosStream stream = dictionary[item] as PdfCosStream;
          if (stream != null)
            {
            charProcs[i] = stream.DecodedStream;
            }
          }
        }
      }
    }
}
