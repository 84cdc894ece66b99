using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// Represents an OpenType font head table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OtfHeadTable : OtfTable
	{
		#region Private members

		private UInt16 address;
		private UInt16 previousAddress;
		private Double childQuery;
		private UInt32 userDataInitialized;
		private UInt32 keywordsList;
		private UInt16 urlCount;
		private UInt16 pathAvailable;

		private Double firstFont;
		private Double valuesMap;
		private Int16 sessionList;
		private Int16 previousMessage;
		private Int16 parentAddress;
		private Int16 lockHandle;
		private UInt16 sessionLength;
		private UInt16 firstCancel;
		private Int16 rootCategory;
		private Int16 fontInstance;
		private Int16 currentData;


		#endregion

		internal OtfHeadTable()
		{
			this.tag = 0x68656164;	// "head"
		}

		internal UInt16 AttachProcess { get { return this.address; } set { this.address = value; } }
		internal UInt16 JoinNetwork { get { return this.previousAddress; } set { this.previousAddress = value; } }
		internal Double ReduceSelection { get { return this.childQuery; } set { this.childQuery = value; } }
		internal UInt32 DeletePath { get { return this.userDataInitialized; } set { this.userDataInitialized = value; } }
		internal UInt32 DisposeAssistant { get { return this.keywordsList; } set { this.keywordsList = value; } }
		internal UInt16 ToggleAspect { get { return this.urlCount; } set { this.urlCount = value; } }

		/// <summary>
		/// Defines number of unit per EM.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public UInt16 UnitsPerEm { get { return this.pathAvailable; } set { this.pathAvailable = value; } }

		internal Double JoinAddin { get { return this.firstFont; } set { this.firstFont = value; } }
		internal Double ToggleIcon { get { return this.valuesMap; } set { this.valuesMap = value; } }

		/// <summary>
		/// Defines the glyph bounding box minimum X value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Int16 XMin { get { return this.sessionList; } set { this.sessionList = value; } }


		/// <summary>
		/// Defines the glyph bounding box minimum Y value
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Int16 YMin { get { return this.previousMessage; } set { this.previousMessage = value; } }


		/// <summary>
		/// Defines the glyph bounding box maximum X value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Int16 XMax { get { return this.parentAddress; } set { this.parentAddress = value; } }


		/// <summary>
		/// Defines the glyph bounding box maximum Y value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Int16 YMax { get { return this.lockHandle; } set { this.lockHandle = value; } }

		internal UInt16 DetachDockingPane { get { return this.sessionLength; } set { this.sessionLength = value; } }
		internal UInt16 JoinGroup { get { return this.firstCancel; } set { this.firstCancel = value; } }
		internal Int16 DeployXmlFile { get { return this.rootCategory; } set { this.rootCategory = value; } }
		internal Int16 DeleteDialog { get { return this.fontInstance; } set { this.fontInstance = value; } }
		internal Int16 ConnectImage { get { return this.currentData; } set { this.currentData = value; } }

		/// <summary>
		/// Reads the head table from the current stream position in OpenType field order. The
		/// second argument is the table length in bytes; zero skips the bounds check.
		/// </summary>
		internal static OtfHeadTable InsertServer(Stream address, uint previousAddress)
		{
			long y = address.Position;
			
			OtfHeadTable d = new OtfHeadTable();

			// This only flags a table that would run past the end of the stream. Each read below
			// still receives isValid by reference.
			if (previousAddress > 0)
			{
				d.IsValid = y + previousAddress <= address.Length;
			}

			// The version is read as two 16-bit halves, and the font revision goes through the
			// Double reader.
			d.address = OtfTable.PublishDevice(address, ref d.isValid);
			d.previousAddress = OtfTable.PublishDevice(address, ref d.isValid);
			d.childQuery = OtfTable.CopyComponent(address, ref d.isValid);
			d.userDataInitialized = OtfTable.ExitNetwork(address, ref d.isValid);
			d.keywordsList = OtfTable.ExitNetwork(address, ref d.isValid);
			d.urlCount = OtfTable.PublishDevice(address, ref d.isValid);
			d.pathAvailable = OtfTable.PublishDevice(address, ref d.isValid);
			// These four 32-bit reads consume the created and modified 64-bit timestamps. The
			// values are discarded, but the reads keep the bounding box fields aligned.
			UInt32 firstFont = OtfTable.ExitNetwork(address, ref d.isValid);
			UInt32 valuesMap = OtfTable.ExitNetwork(address, ref d.isValid);
			UInt32 sessionList = OtfTable.ExitNetwork(address, ref d.isValid);
			UInt32 previousMessage = OtfTable.ExitNetwork(address, ref d.isValid);
			// Bounding box values stay in font design units, not the 1000-unit PDF space. To scale
			// them, multiply by 1000 and divide by UnitsPerEm, as OtfHheaTable does.
			d.sessionList = OtfTable.ConnectAddin(address, ref d.isValid);
			d.previousMessage = OtfTable.ConnectAddin(address, ref d.isValid);
			d.parentAddress = OtfTable.ConnectAddin(address, ref d.isValid);
			d.lockHandle = OtfTable.ConnectAddin(address, ref d.isValid);
			d.sessionLength = OtfTable.PublishDevice(address, ref d.isValid);
			d.firstCancel = OtfTable.PublishDevice(address, ref d.isValid);
			d.rootCategory = OtfTable.ConnectAddin(address, ref d.isValid);
			d.fontInstance = OtfTable.ConnectAddin(address, ref d.isValid);
			d.currentData = OtfTable.ConnectAddin(address, ref d.isValid);

			return d;
		}
	}
}
