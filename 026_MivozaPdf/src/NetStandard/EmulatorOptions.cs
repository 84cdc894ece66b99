#region Using directives

using System;
using System.ComponentModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

#endregion

namespace Mivoza.Pdf.NetStandard
{
	internal class EmulatorOptions : PdfCosObject, IIndirectObject
	{
		#region Public methods

		internal EmulatorOptions(PdfCosObject address)
		{
			this.pathMap = PdfCosObjectType.CosContainer;
			this.address = address;
		}

		#endregion

		#region Internal properties

		internal PdfCosObject ConnectMenu
		{
			get
			{
				return this.address;
			}
		}

		#endregion // Internal properties

		#region Mivoza.Pdf.IPdfObject Members

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long Number
		{
			get
			{
				return this.ViewDockingPane;
			}
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets the indirect object number.
		/// </summary>
		internal long ViewDockingPane
		{
			get
			{
				return this.previousAddress;
			}
			set
			{
				this.previousAddress = value;
			}
		}

		/// <summary>
		/// Gets or sets object sequence number.
		/// </summary>
		internal long NavigateAssembly
		{
			get
			{
				return this.outputMap;
			}
			set
			{
				this.outputMap = value;
			}
		}

		#endregion

		#region Mivoza.Pdf.Core.Serializable Members

		internal long RemoveFile(SaveContext address, long previousAddress)
		{
			if (address.SaveId != this.containerSet)
			{
				this.containerSet = address.SaveId;
				this.previousAddress = previousAddress;
				++previousAddress;
			}
			return previousAddress;
		}

		public bool ProcessObject(object saveContext)
		{
			SaveContext context = saveContext as SaveContext;
			bool valRet = this.parentContainer != context.SaveId;
			this.parentContainer = context.SaveId;
			return valRet;
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumber(object saveContext, long objectNumber)
		{
			return this.RemoveFile(saveContext as SaveContext, objectNumber);
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumberNoCheck(object saveContext, long objectNumber)
		{
			this.containerSet = (saveContext as SaveContext).SaveId;
			this.previousAddress = objectNumber;
			return ++objectNumber;
		}

		internal override void Save(SaveContext saveContext, long objectNumber)
		{
			if (saveContext.SaveId != this.variableEnabled)
			{
				this.variableEnabled = saveContext.SaveId;
				saveContext.Offsets[this.previousAddress] = saveContext.Output.Position;
				PathEventArgs.CloseBitmap(saveContext.Output, new long[]
				{
					this.previousAddress
				});
				saveContext.Output.Write(PdfCosObject.rootNode, 0, PdfCosObject.activeUserData);
				this.ConnectMenu.Save(saveContext, this.previousAddress);
				saveContext.Output.Write(PdfCosObject.lockCollection, 0, PdfCosObject.managerID);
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
			this.Save(saveContext as SaveContext, objectNumber);
		}

		#endregion

		#region Implementation

		private PdfCosObject address;

		private long previousAddress;

		private long outputMap;

		private int containerSet;

		private int variableEnabled;

		private int parentContainer;

		#endregion
	}
}
