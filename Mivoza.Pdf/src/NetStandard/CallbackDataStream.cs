/*
 * Represents a PDF stream object whose body is produced at save time by the DataWriter delegate
 * from a source stream, instead of being held in memory. The body length is known only after
 * writing, so Length is an indirect number that WriteNoCheck fills in from the output positions
 * around the body. The dictionary is written before that happens, which is why it must refer to
 * Length indirectly.
 */
#region Using directives

using System.IO;
using Mivoza.Pdf.Core;
using System.Globalization;
using System.ComponentModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

#endregion

namespace Mivoza.Pdf.NetStandard
{
	internal class CallbackDataStream : PdfCosStream
	{
		#region Ctor

		internal CallbackDataStream(Stream stream, bool disposeStream)
		{
			this.source = stream;
			this.disposeSource = disposeStream;
			IndirectObjectWrapper pdfCosInteger = new IndirectObjectWrapper(new PdfCosNumber());
			this[PdfNames.Length] = pdfCosInteger;
		}

		#endregion // Ctor

		#region Internal properties

		internal bool DisposeSource
		{
			get
			{
				return this.disposeSource;
			}
			set
			{
				this.disposeSource = value;
			}
		}

		#endregion

		#region Mivoza.Pdf.Core.Objects.PdfCosObject Members

		/// <summary>
		/// For internal use only.
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1} obj\r\n{2}\r\nstream\r\n...\r\nendstream\r\nendobj", this.AssignedObjectNumber, this.SequenceNumber, base.ToString());
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		internal override void Save(SaveContext saveContext, long objectNumber)
		{
			// Writes only when the object has changed or the save is not incremental, and at most
			// once per save, because WriteNoCheck records the save's SaveId.
			if (this.IsModified || !saveContext.Incremental)
			{
				if (saveContext.SaveId != this.saveContextID)
				{
					this.WriteNoCheck(saveContext, objectNumber);
				}
			}
		}

		#endregion

		#region Mivoza.Pdf.IPdfObject Members

		/// <summary>
		/// For internal use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void WriteNoCheck(object saveContextObj, long objectNumber)
		{
			SaveContext context = saveContextObj as SaveContext;
			this.saveContextID = context.SaveId;
			// Records where the object starts so the cross-reference data can point to it.
			context.Offsets[this.AssignedObjectNumber] = context.Output.Position;
			PdfTokenWriter.WriteIntegers(context.Output, new long[]
			{
				this.AssignedObjectNumber
			});
			context.Output.Write(PdfCosObject.ObjectHeader, 0, PdfCosObject.ObjectHeaderLength);
			this.SaveAsDirect(context, this.AssignedObjectNumber);
			context.Output.Write(PdfCosObject.StreamKeyword, 0, PdfCosObject.StreamKeywordLength);
			long position = context.Output.Position;
			if (this.DataWriter != null)
			{
				this.DataWriter.Invoke(this.source, context, this.AssignedObjectNumber);
			}
			// The body length is the distance between the output positions before and after the
			// writer ran: 1000 and 1250 give a Length of 250, and with no DataWriter it is 0.
			long position2 = context.Output.Position;
			context.Output.Write(PdfCosObject.EndStreamKeyword, 0, PdfCosObject.EndStreamKeywordLength);

			((this[PdfNames.Length] as IndirectObjectWrapper).WrappedObject as PdfCosNumber).Value = position2 - position;

			context.Output.Write(PdfCosObject.ObjectTrailer, 0, PdfCosObject.ObjectTrailerLength);
			if (this.disposeSource)
			{
				source.Dispose();
			}
		}
		#endregion // Mivoza.Pdf.IPdfObject Members

		#region Implementation

		protected Stream source;

		private bool disposeSource;

		internal StreamDataWriter DataWriter;

		#endregion
	}
}
