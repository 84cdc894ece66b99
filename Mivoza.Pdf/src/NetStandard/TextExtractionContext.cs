/*
 * Bundles the state one context carries: a resource dictionary, two caches keyed by font
 * dictionary (one of decoders, one of metrics), an encoding collection and options. The
 * constructor takes the resources, starts both caches empty and the options at their defaults, and
 * leaves the encoding collection null until it is set. Assigning new Resources leaves both caches
 * as they are.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard;

internal class TextExtractionContext
{
  private PdfCosDictionary resources;
  private Dictionary<PdfCosDictionary, FontTextDecoder> fontDecoders;
  private Dictionary<PdfCosDictionary, PdfFontMetrics> fontMetrics;
  private PdfEncodingCollection encodings;
  private PdfTextExtractionOptions options;

  internal TextExtractionContext(PdfCosDictionary dictionary)
  {
    resources = dictionary;
    fontDecoders = new Dictionary<PdfCosDictionary, FontTextDecoder>();
    fontMetrics = new Dictionary<PdfCosDictionary, PdfFontMetrics>();
    options = new PdfTextExtractionOptions();
  }

  internal PdfCosDictionary Resources
  {
    get => resources;
    set => resources = value;
  }

  internal Dictionary<PdfCosDictionary, FontTextDecoder> FontDecoderCache => fontDecoders;

  internal Dictionary<PdfCosDictionary, PdfFontMetrics> FontMetricsCache => fontMetrics;

  internal PdfEncodingCollection Encodings
  {
    get => encodings;
    set => encodings = value;
  }

  internal PdfTextExtractionOptions Options
  {
    get => options;
    set => options = value;
  }
}
