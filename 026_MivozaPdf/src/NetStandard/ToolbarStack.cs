using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ToolbarStack : OtfTable
	{
		#region Private members

		private UInt16 currentName;
		private UInt16 lastKeywords;
		private UInt16 childNode;
		private UInt16 dataToken;
		private UInt16 nextColor;
		private UInt16 syncObjectCount;

		#endregion

		internal ToolbarStack() : base()
		{
		}

		internal UInt16 InsertSolution { get { return this.currentName; } set { this.currentName = value; } }
		internal UInt16 BatchBuildToolbox { get { return this.lastKeywords; } set { this.lastKeywords = value; } }
		internal UInt16 OpenBookmark { get { return this.childNode; } set { this.childNode = value; } }
		internal UInt16 ChangeAssembly { get { return this.dataToken; } set { this.dataToken = value; } }
		internal UInt16 EditTextFile { get { return this.nextColor; } set { this.nextColor = value; } }
		internal UInt16 RegisterAddin { get { return this.syncObjectCount; } set { this.syncObjectCount = value; } }

		/// <summary>
		/// Reads one 12-byte name record: platform, encoding, language, name ID, string byte length
		/// and string offset, in that order. The offset is relative to the name table's string
		/// storage, not to this record. ContextToken passes 0, so no bounds check runs.
		/// </summary>
		internal static ToolbarStack InsertServer(Stream address, Int32 previousAddress)
		{
			long y = address.Position;
			
			ToolbarStack d = new ToolbarStack();

			if (previousAddress > 0)
			{
				d.IsValid = y + previousAddress <= address.Length;
			}

			d.currentName = OtfTable.PublishDevice(address, ref d.isValid);
			d.lastKeywords = OtfTable.PublishDevice(address, ref d.isValid);
			d.childNode = OtfTable.PublishDevice(address, ref d.isValid);
			d.dataToken = OtfTable.PublishDevice(address, ref d.isValid);
			d.nextColor = OtfTable.PublishDevice(address, ref d.isValid);
			d.syncObjectCount = OtfTable.PublishDevice(address, ref d.isValid);

			return d;
		}
	}
}
