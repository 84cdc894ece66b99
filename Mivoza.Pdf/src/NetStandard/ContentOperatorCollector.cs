using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Transforms;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.NetStandard
{
	///<summary>
	/// Collects the content stream operators of a container, including those of its form XObjects.
	///</summary>
	internal class ContentOperatorCollector : PdfPageTransform
	{
		// Collected content stream operators.
		private PdfContentStreamOperatorCollection operators;

		///<summary>Initializes a new instance of the ContentOperatorCollector class.</summary>
		internal ContentOperatorCollector()
		{
			this.operators = new PdfContentStreamOperatorCollection();
		}

		/// <summary>Gets the collected content stream operators.</summary>
		internal PdfContentStreamOperatorCollection Operators
		{
			get
			{
				return this.operators;
			}
		}

		/// <summary>Parses all content streams of the current container.</summary>
		internal override void TransformContent()
		{
			this.transformedStreams.Push(new PdfBlockStream());
			this.outputOperators = new List<PdfContentStreamOperator>();

			this.Setup();

			var contents = this.context.ContentStreamContainer[PdfNames.Contents];
			PdfCosArray cosArray = contents as PdfCosArray;
			PdfCosStream singleStream = contents as PdfCosStream;

			// Content arrays and single content streams are parsed.
			if (cosArray != null || singleStream != null)
			{
				// Parse each content stream of the array in sequence.
				PageTransformContentParser parser = new PageTransformContentParser(null, this, this.workBuffer);
				parser.Context = this.context;
				if (singleStream != null)
				{
					parser.ParseContent(singleStream.DecodedStream, false, false);
				}
				for (int i = 0; cosArray != null && i < cosArray.Length; i++)
				{
					PdfCosStream cosStream = cosArray[i] as PdfCosStream;
					if (cosStream != null)
					{
						parser.ParseContent(cosStream.DecodedStream, false, false);
					}
				}
				parser.HandleEndParsing();
			}

			this.CleanUp();
		}

		/// <summary>Collects the operator and passes form XObject display operators on for processing.</summary>
		protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
		{
			this.operators.Add(input);
			PdfDisplayFormXObjectOperator displayOperator = input as PdfDisplayFormXObjectOperator;
			if (displayOperator != null)
			{
				output.Add(displayOperator);
			}
		}
	}
}
