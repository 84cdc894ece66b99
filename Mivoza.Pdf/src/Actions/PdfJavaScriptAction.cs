/*
 * Keeps a JavaScript action's script in a /JS stream, encoded as UTF-16 big-endian with a byte
 * order mark and deflated when the bytes exceed 64. The Script getter reads /JS only as a stream.
 * The dictionary constructor therefore turns a /JS text string into such a stream, so a loaded
 * action also has one.
 */
using System.IO;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Actions
{
	public class PdfJavaScriptAction : PdfAction
	{
		public string Script
		{
			get
			{
				byte[] array = ((base.CosAction[PdfNames.JS] as PdfCosStream).DecodedStream as PdfBlockStream).ToArray();
				return PdfValueConverter.DecodeTextString(array, 0, array.Length);
			}
			set
			{
				if (value == null)
				{
					value = "";
				}
				PdfCosStream pdfCosStream = base.CosAction[PdfNames.JS] as PdfCosStream;
				if (pdfCosStream == null)
				{
					pdfCosStream = new PdfCosStream();
					base.CosAction[PdfNames.JS] = pdfCosStream;
				}
				// The mark counts toward the limit: 31 characters plus the mark make 64 bytes and
				// stay uncompressed, while 32 make 66 and are compressed.
				byte[] array = Encoding.BigEndianUnicode.GetBytes("\ufeff" + value);
				if (array.Length > 64)
				{
					pdfCosStream.InternalStream = Filter.Compress(new MemoryStream(array));
					// The filter entry is only written on the compressed path; the short path
					// starts from a fresh stream with no /Filter.
					pdfCosStream[PdfNames.Filter] = PdfNames.FlateDecode;
					return;
				}
				// A new stream replaces any existing one, so an earlier compressed body and its
				// /Filter entry are not carried over.
				pdfCosStream = new PdfCosStream();
				base.CosAction[PdfNames.JS] = pdfCosStream;
				pdfCosStream.InternalStream = new PdfBlockStream();
				pdfCosStream.InternalStream.Write(array, 0, array.Length);
			}
		}

		public PdfJavaScriptAction()
		{
			base.CosAction[PdfNames.S] = PdfNames.JavaScript;
		}

		internal PdfJavaScriptAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			if (!(dictionary[PdfNames.JS] is PdfCosStream pdfCosStream))
			{
				pdfCosStream = new PdfCosStream();
				string text = dictionary.GetString("/JS", "");
				if (text != "")
				{
					byte[] array = Encoding.BigEndianUnicode.GetBytes("\ufeff" + text);
					if (array.Length > 64)
					{
						pdfCosStream.InternalStream = Filter.Compress(new MemoryStream(array));
						pdfCosStream[PdfNames.Filter] = PdfNames.FlateDecode;
					}
					else
					{
						pdfCosStream.Stream = array;
					}
				}
				dictionary[PdfNames.JS] = pdfCosStream;
			}
		}
	}
}
