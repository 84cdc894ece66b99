/*
 * Wraps any COS object so that it can be written as a numbered indirect object. Each save pass
 * carries a SaveId, and the wrapper remembers the last SaveId under which it was numbered,
 * processed and written. Within one pass it therefore gets one number, reports itself as new once,
 * and is written once. AssignNumber or AssignObjectNumberNoCheck must run before Save, because
 * Save writes and records the offset under objectNumber.
 */
#region Using directives

using System;
using System.ComponentModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

#endregion

namespace Mivoza.Pdf.NetStandard
{
	internal class IndirectObjectWrapper : PdfCosObject, IIndirectObject
	{
		#region Public methods

		internal IndirectObjectWrapper(PdfCosObject cosObject)
		{
			this.ObjectType = PdfCosObjectType.CosContainer;
			this.wrappedObject = cosObject;
		}

		#endregion

		#region Internal properties

		internal PdfCosObject WrappedObject
		{
			get
			{
				return this.wrappedObject;
			}
		}

		#endregion // Internal properties

		#region Mivoza.Pdf.IPdfObject Members

		/// <summary>
		/// The setter discards its value; the number only changes through the assign methods.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long Number
		{
			get
			{
				return this.ObjectNumber;
			}
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets the indirect object number.
		/// </summary>
		internal long ObjectNumber
		{
			get
			{
				return this.objectNumber;
			}
			set
			{
				this.objectNumber = value;
			}
		}

		/// <summary>
		/// Gets or sets object sequence number.
		/// </summary>
		internal long GenerationNumber
		{
			get
			{
				return this.generationNumber;
			}
			set
			{
				this.generationNumber = value;
			}
		}

		#endregion

		#region Mivoza.Pdf.Core.Serializable Members

		/// <summary>
		/// Returns the next free number. On the first call in a save pass, the object takes
		/// nextObjectNumber and the method returns it plus one, so 7 becomes this object's number
		/// and 8 is returned. Later calls in the same pass return the argument unchanged.
		/// </summary>
		internal long AssignNumber(SaveContext context, long nextObjectNumber)
		{
			if (context.SaveId != this.numberedSaveId)
			{
				this.numberedSaveId = context.SaveId;
				this.objectNumber = nextObjectNumber;
				++nextObjectNumber;
			}
			return nextObjectNumber;
		}

		public bool ProcessObject(object saveContext)
		{
			SaveContext context = saveContext as SaveContext;
			// True only on the first call for a given SaveId, which lets a caller visit a shared
			// object once per pass.
			bool valRet = this.processedSaveId != context.SaveId;
			this.processedSaveId = context.SaveId;
			return valRet;
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumber(object saveContext, long objectNumber)
		{
			return this.AssignNumber(saveContext as SaveContext, objectNumber);
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumberNoCheck(object saveContext, long objectNumber)
		{
			// Assigns the number even if one was already given in this pass, and returns the
			// following number.
			this.numberedSaveId = (saveContext as SaveContext).SaveId;
			this.objectNumber = objectNumber;
			return ++objectNumber;
		}

		internal override void Save(SaveContext saveContext, long objectNumber)
		{
			if (saveContext.SaveId != this.writtenSaveId)
			{
				this.writtenSaveId = saveContext.SaveId;
				// The output position where the object starts is recorded under its number before
				// anything is written. The number, header, wrapped body and trailer follow in that
				// order.
				saveContext.Offsets[this.objectNumber] = saveContext.Output.Position;
				PdfTokenWriter.WriteIntegers(saveContext.Output, new long[]
				{
					this.objectNumber
				});
				saveContext.Output.Write(PdfCosObject.ObjectHeader, 0, PdfCosObject.ObjectHeaderLength);
				this.WrappedObject.Save(saveContext, this.objectNumber);
				saveContext.Output.Write(PdfCosObject.ObjectTrailer, 0, PdfCosObject.ObjectTrailerLength);
			}
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Write(object saveContext, long objectNumber)
		{
			this.Save(saveContext as SaveContext, objectNumber);
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void WriteNoCheck(object saveContext, long objectNumber)
		{
			// Takes the same path as Write, including the once-per-save check inside Save.
			this.Save(saveContext as SaveContext, objectNumber);
		}

		#endregion

		#region Implementation

		private PdfCosObject wrappedObject;

		private long objectNumber;

		private long generationNumber;

		private int numberedSaveId;

		private int writtenSaveId;

		private int processedSaveId;

		#endregion
	}
}
