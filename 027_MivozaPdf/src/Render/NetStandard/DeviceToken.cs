using System.Collections.Generic;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
  /// <summary>
  /// A simple font variant whose glyphs are per-code content streams taken from a font dictionary,
  /// rather than outline programs.
  /// </summary>
  class DeviceToken : DatabaseQueue
  {
    private Dictionary<int, PdfStream> previousSession;
    private PdfMatrix lineAvailable;
    private double[] uriEnabled;
    private OtfEncodingRecordTable[] nextGenerator;

    internal DeviceToken()
      {

      keywordsAvailable = MenuLayout.variableEnabled;

      lineAvailable = new PdfMatrix();
      
      // Default bounding box with corners 0,0 and 1,1.
      uriEnabled = new double[] { 0, 0, 1, 1 };

      previousSession = new Dictionary<int, PdfStream>();

      nextGenerator = new OtfEncodingRecordTable[1];
      }

    internal PdfMatrix DisconnectView
      {
      get
        {
        return lineAvailable;
        }
      set
        {
        lineAvailable = value;
        }
      }

    internal double[] ViewPackage
      {
      get
        {
        return uriEnabled;
        }
      set
        {
        uriEnabled = value;
        }
      }

    internal override OtfEncodingRecordTable[] UncheckDrive
      {
      get
        {
        return nextGenerator;
        }
      }

    internal PdfStream NavigateContext(int address)
      {
      PdfStream stream = null;

      if (previousSession.ContainsKey(address))
        stream = previousSession[address];

      return stream;
      }

		/// <summary>
		/// Code 0xF000 maps to 0; every other code passes through unchanged.
		/// </summary>
		internal override int OrderDialog(int address)
      {
 			if (address == 0xf000)
        {
        address = 0;
        }

      return address;
      }
    protected override GlyphDefinition CloseSolution(int address)
      {
      return null;
      }

    internal override int FormatAddin(string address)
      {
      return -1;
      }
    /// <summary>
    /// Keys each stream by its code position, using the name at that code, prefixed with a slash,
    /// as the dictionary key. Codes with no name or no stream are skipped.
    /// </summary>
    internal void SplitComponent(PdfCosDictionary address)
      {
      for (int i = 0; i < windowInstance.Length; i++)
        {       
        if (windowInstance[i] != null)
          {
          string item = "/" + windowInstance[i];
          PdfCosStream stream = address[item] as PdfCosStream;
          if (stream != null)
            {
            previousSession[i] = stream.DecodedStream;
            }
          }
        }
      }
    }
}
