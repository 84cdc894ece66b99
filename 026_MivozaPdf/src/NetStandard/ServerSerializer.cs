using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard;

/// <summary>
/// Per-extraction context: the resource dictionary used for colour-space lookup, plus caches keyed
/// by dictionary.
/// </summary>
internal class ServerSerializer
{
  private PdfCosDictionary containerSet;
  /// <summary>
  /// Keyed by PdfCosDictionary reference, so one cached entry is reused each time the same
  /// dictionary object appears.
  /// </summary>
  private Dictionary<PdfCosDictionary, FontTextDecoder> variableEnabled;
  private Dictionary<PdfCosDictionary, PdfFontMetrics> parentContainer;
  private PdfEncodingCollection idHandle;
  private PdfTextExtractionOptions parentWindow;

  internal ServerSerializer(PdfCosDictionary address)
  {
    containerSet = address;
    variableEnabled = new Dictionary<PdfCosDictionary, FontTextDecoder>();
    parentContainer = new Dictionary<PdfCosDictionary, PdfFontMetrics>();
    // Extraction options start from their defaults, and the setter may replace them; the encoding
    // collection starts unset.
    parentWindow = new PdfTextExtractionOptions();
  }

  internal PdfCosDictionary FreeSelection
  {
    get => containerSet;
    set => containerSet = value;
  }

  internal Dictionary<PdfCosDictionary, FontTextDecoder> EditProcess => variableEnabled;

  internal Dictionary<PdfCosDictionary, PdfFontMetrics> ProcessSymbol => parentContainer;

  internal PdfEncodingCollection BuildNetwork
  {
    get => idHandle;
    set => idHandle = value;
  }

  internal PdfTextExtractionOptions SortQueue
  {
    get => parentWindow;
    set => parentWindow = value;
  }
}
