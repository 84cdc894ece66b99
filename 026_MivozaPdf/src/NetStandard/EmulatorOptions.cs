#region Using directives

using System;
using System.ComponentModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

#endregion

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Wraps another object so it can be written as a separate numbered object. The number is held
	/// in previousAddress.
	/// </summary>
	internal class EmulatorOptions : PdfCosObject, ControlTable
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

		/// <summary>
		/// Assigns a number only on the first call in a save pass. For example, a first call with 7
		/// stores 7 and returns 8, and a second call in the same pass returns 7 unchanged.
		/// </summary>
		internal long RemoveFile(ConfigDictionary address, long previousAddress)
		{
			if (address.CloseAspect != this.containerSet)
			{
				this.containerSet = address.CloseAspect;
				this.previousAddress = previousAddress;
				++previousAddress;
			}
			return previousAddress;
		}

		public bool ProcessObject(object saveContext)
		{
			ConfigDictionary context = saveContext as ConfigDictionary;
			// True only the first time it is called in each save pass.
			bool valRet = this.parentContainer != context.CloseAspect;
			this.parentContainer = context.CloseAspect;
			return valRet;
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumber(object saveContext, long objectNumber)
		{
			return this.RemoveFile(saveContext as ConfigDictionary, objectNumber);
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumberNoCheck(object saveContext, long objectNumber)
		{
			// Always reassigns the number and advances the counter, whatever pass it is.
			this.containerSet = (saveContext as ConfigDictionary).CloseAspect;
			this.previousAddress = objectNumber;
			return ++objectNumber;
		}

		/// <summary>
		/// Writes once per pass. variableEnabled is kept apart from containerSet so that numbering
		/// and writing are tracked independently.
		/// </summary>
		internal override void Save(ConfigDictionary saveContext, long objectNumber)
		{
			if (saveContext.CloseAspect != this.variableEnabled)
			{
				this.variableEnabled = saveContext.CloseAspect;
				saveContext.SelectActivity[this.previousAddress] = saveContext.ExitActivity.Position;
				PathEventArgs.CloseBitmap(saveContext.ExitActivity, new long[]
				{
					this.previousAddress
				});
				saveContext.ExitActivity.Write(PdfCosObject.rootNode, 0, PdfCosObject.activeUserData);
				// The wrapped object is saved under the wrapper's number.
				this.ConnectMenu.Save(saveContext, this.previousAddress);
				saveContext.ExitActivity.Write(PdfCosObject.lockCollection, 0, PdfCosObject.managerID);
			}
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Write(object saveContext, long objectNumber)
		{
			this.Save(saveContext as ConfigDictionary, objectNumber);
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void WriteNoCheck(object saveContext, long objectNumber)
		{
			// Still goes through Save, so the once-per-pass check applies.
			this.Save(saveContext as ConfigDictionary, objectNumber);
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
