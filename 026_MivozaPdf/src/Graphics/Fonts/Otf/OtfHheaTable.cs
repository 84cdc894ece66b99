using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// Represents a OpenType horizontal header table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OtfHheaTable : OtfTable
	{
		#region Private members

		/// <summary>
		/// Units per em supplied by the caller. It is the divisor for every scaled property below,
		/// so zero makes them throw DivideByZeroException.
		/// </summary>
		private int pathAvailable;

		private UInt16 address;
		private UInt16 previousAddress;
		private Int16 lastUserData;
		private Int16 nameToken;
		private Int16 uriCount;
		private UInt16 sessionCount;
		private Int16 linePosition;
		private Int16 namesSet;
		private Int16 timerCache;
		private Int16 childUri;
		private Int16 lastCaption;
		private Int16 currentColor;
		private Int16 activeVariable;
		private Int16 timerMap;
		private Int16 addressCount;
		private Int16 propStoreCache;
		private Int16 lockList;
		private UInt16 lastLog;

		#endregion

		internal OtfHheaTable(int address) : base()
		{
			this.tag = 0x68686561;  // "hhea"

			this.pathAvailable = address;
		}

		internal ushort AttachProcess { get { return this.address; } set { this.address = value; } }
		internal ushort JoinNetwork { get { return this.previousAddress; } set { this.previousAddress = value; } }

		/// <summary>
		/// Ascender value. Indicates distance above the baseline for the highest ascender.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Int16 Ascender { get { return this.lastUserData; } set { this.lastUserData = value; } }
		/// <summary>
		/// Scales to the 1000-unit PDF text space with integer division, which truncates toward
		/// zero: ascender 1854 at 2048 units per em gives 1854000 / 2048 = 905. The product is
		/// computed in int, so no Int16 value overflows.
		/// </summary>
		internal int QuoteControl { get { return (this.lastUserData * 1000 / pathAvailable); } }

		/// <summary>
		/// Descender value. Indicates distance below baseline for the lowest descender.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Int16 Descender { get { return this.nameToken; } set { this.nameToken = value; } }
		/// <summary>
		/// Truncation toward zero shrinks negative values: a descender of -434 at 2048 units gives
		/// -211, not -212.
		/// </summary>
		internal int DisposeContext { get { return (this.nameToken * 1000) / pathAvailable; } }

		/// <summary>
		/// Line gap value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Int16 LineGap { get { return this.uriCount; } set { this.uriCount = value; } }
		internal int DisconnectMenuItem { get { return (this.uriCount * 1000) / pathAvailable; } }

		/// <summary>
		/// Maximum advanced width value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public UInt16 AdvanceWidthMax { get { return this.sessionCount; } set { this.sessionCount = value; } }
		internal int ConnectStream { get { return (this.sessionCount * 1000) / pathAvailable; } }

		internal Int16 SelectRegistry { get { return this.linePosition; } set { this.linePosition = value; } }
		internal int ClearMemory { get { return (this.linePosition * 1000) / pathAvailable; } }

		internal Int16 ExtractImage { get { return this.namesSet; } set { this.namesSet = value; } }
		internal int AddConnection { get { return (this.namesSet * 1000) / pathAvailable; } }

		internal Int16 CloneTextFile { get { return this.timerCache; } set { this.timerCache = value; } }
		internal int ToggleMemory { get { return (this.timerCache * 1000) / pathAvailable; } }

		internal Int16 ClearPciture { get { return this.childUri; } set { this.childUri = value; } }
		internal Int16 BatchBuildMemory { get { return this.lastCaption; } set { this.lastCaption = value; } }
		internal Int16 SaveCondition { get { return this.currentColor; } set { this.currentColor = value; } }
		internal Int16 RemoveMethod { get { return this.activeVariable; } set { this.activeVariable = value; } }
		internal Int16 PublishForm { get { return this.timerMap; } set { this.timerMap = value; } }
		internal Int16 BuildConfig { get { return this.addressCount; } set { this.addressCount = value; } }
		internal Int16 ReplaceEditor { get { return this.propStoreCache; } set { this.propStoreCache = value; } }
		internal Int16 ChangeBookmark { get { return this.lockList; } set { this.lockList = value; } }
		internal UInt16 OrderEditor { get { return this.lastLog; } set { this.lastLog = value; } }

		/// <summary>
		/// Reads hhea from the current position. previousAddress is the table length in bytes (zero
		/// skips the bounds check), and outputMap is the units per em used by the scaled
		/// properties.
		/// </summary>
		internal static OtfHheaTable InsertServer(Stream address, uint previousAddress, int outputMap)
		{
			long y = address.Position;

			OtfHheaTable d = new OtfHheaTable(outputMap);

			if (previousAddress > 0)
			{
				d.IsValid = y + previousAddress <= address.Length;
			}

			d.address = PublishDevice(address, ref d.isValid);
			d.previousAddress = PublishDevice(address, ref d.isValid);
			d.lastUserData = ConnectAddin(address, ref d.isValid);
			d.nameToken = ConnectAddin(address, ref d.isValid);
			d.uriCount = ConnectAddin(address, ref d.isValid);
			d.sessionCount = PublishDevice(address, ref d.isValid);
			// Eleven Int16 fields follow in the standard order: min side bearings, max extent,
			// caret slope and offset, four reserved words and the metric data format. All of them
			// must be read to reach the last field.
			d.linePosition = ConnectAddin(address, ref d.isValid);
			d.namesSet = ConnectAddin(address, ref d.isValid);
			d.timerCache = ConnectAddin(address, ref d.isValid);
			d.childUri = ConnectAddin(address, ref d.isValid);
			d.lastCaption = ConnectAddin(address, ref d.isValid);
			d.currentColor = ConnectAddin(address, ref d.isValid);
			d.activeVariable = ConnectAddin(address, ref d.isValid);
			d.timerMap = ConnectAddin(address, ref d.isValid);
			d.addressCount = ConnectAddin(address, ref d.isValid);
			d.propStoreCache = ConnectAddin(address, ref d.isValid);
			d.lockList = ConnectAddin(address, ref d.isValid);
			// In the standard layout this is the count of full metric records in hmtx.
			d.lastLog = PublishDevice(address, ref d.isValid);

			return d;
		}
	}
}
