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
	/// <summary>
	/// A stream object whose data is copied from an external Stream while the object is written.
	/// </summary>
	internal class DatabaseProvider : PdfCosStream
	{
		#region Ctor

		internal DatabaseProvider(Stream address, bool previousAddress)
		{
			this.idHandle = address;
			this.parentWindow = previousAddress;
			// Length is wrapped in EmulatorOptions so it is written as its own object. Its value
			// is filled in only after the data has been written.
			EmulatorOptions pdfCosInteger = new EmulatorOptions(new PdfCosNumber());
			this[PdfNames.Length] = pdfCosInteger;
		}

		#endregion // Ctor

		#region Internal properties

		internal bool NavigateToolbox
		{
			get
			{
				return this.parentWindow;
			}
			set
			{
				this.parentWindow = value;
			}
		}

		#endregion

		#region Mivoza.Pdf.Core.Objects.PdfCosObject Members

		/// <summary>
		/// For internal use only.
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1} obj\r\n{2}\r\nstream\r\n...\r\nendstream\r\nendobj", this.ViewDockingPane, this.SequenceNumber, base.ToString());
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		internal override void Save(ConfigDictionary saveContext, long objectNumber)
		{
			// Written only when SortGroup is set or FreeSelection is false, and at most once per
			// save pass, identified by CloseAspect.
			if (this.SortGroup || !saveContext.FreeSelection)
			{
				if (saveContext.CloseAspect != this.saveContextID)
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
			ConfigDictionary context = saveContextObj as ConfigDictionary;
			this.saveContextID = context.CloseAspect;
			// Records this object's output offset under its object number.
			context.SelectActivity[this.ViewDockingPane] = context.ExitActivity.Position;
			PathEventArgs.CloseBitmap(context.ExitActivity, new long[]
			{
				this.ViewDockingPane
			});
			context.ExitActivity.Write(PdfCosObject.rootNode, 0, PdfCosObject.activeUserData);
			this.ViewDisk(context, this.ViewDockingPane);
			context.ExitActivity.Write(PdfCosObject.windowInstance, 0, PdfCosObject.idList);
			// The positions before and after the delegate bracket the stream data, and their
			// difference becomes Length. For example, 1000 to 1250 gives 250. With no delegate,
			// Length is 0.
			long position = context.ExitActivity.Position;
			if (this.parentUrl != null)
			{
				this.parentUrl.Invoke(this.idHandle, context, this.ViewDockingPane);
			}
			long position2 = context.ExitActivity.Position;
			context.ExitActivity.Write(PdfCosObject.childUrl, 0, PdfCosObject.propStoreCount);

			((this[PdfNames.Length] as EmulatorOptions).ConnectMenu as PdfCosNumber).Value = position2 - position;

			context.ExitActivity.Write(PdfCosObject.lockCollection, 0, PdfCosObject.managerID);
			// The source stream is disposed here only when the constructor flag was true.
			// Otherwise its owner keeps it.
			if (this.parentWindow)
			{
				idHandle.Dispose();
			}
		}
		#endregion // Mivoza.Pdf.IPdfObject Members

		#region Implementation

		protected Stream idHandle;

		private bool parentWindow;

		internal AssemblyTree parentUrl;

		#endregion
	}
}
