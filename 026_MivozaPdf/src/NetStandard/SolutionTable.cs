using System;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class SolutionTable : OtfTable
	{
		#region Private members

		private UInt16 address;
		private UInt16 previousAddress;
		private UInt16 propStoreHandle;
		private UInt16 syncObjectInstance;
		private UInt16 lineAvailable;

		private OtfScriptList childMessage;
		private ResourceContext currentKeywords;
		private OtfLookupList rootVersion;

		#endregion

		internal SolutionTable()
		{
			this.tag = 0x47535542; //GSUB
		}

		internal ushort AttachProcess { get { return this.address; } set { this.address = value; } }
		internal ushort JoinNetwork { get { return this.previousAddress; } set { this.previousAddress = value; } }
		internal ushort LoadPartition { get { return this.propStoreHandle; } set { this.propStoreHandle = value; } }
		internal ushort SearchControl { get { return this.syncObjectInstance; } set { this.syncObjectInstance = value; } }
		internal ushort FormatSelection { get { return this.lineAvailable; } set { this.lineAvailable = value; } }

		internal OtfScriptList ShowReference { get { return this.childMessage; } set { this.childMessage = value; } }
		internal ResourceContext ReduceAssembly { get { return this.currentKeywords; } set { this.currentKeywords = value; } }
		internal OtfLookupList FreeDialog { get { return this.rootVersion; } set { this.rootVersion = value; } }

		internal static SolutionTable InsertServer(Stream address, UInt32 previousAddress, PdfTrueTypeFontFeatures outputMap)
		{
			long y = address.Position;

			SolutionTable d = new SolutionTable();

			if (previousAddress > 0)
			{
				d.IsValid = y + previousAddress <= address.Length;
			}

			d.address = OtfTable.PublishDevice(address, ref d.isValid);
			d.previousAddress = OtfTable.PublishDevice(address, ref d.isValid);
			d.propStoreHandle = OtfTable.PublishDevice(address, ref d.isValid);
			d.syncObjectInstance = OtfTable.PublishDevice(address, ref d.isValid);
			d.lineAvailable = OtfTable.PublishDevice(address, ref d.isValid);

			long currentKeywords = address.Seek(y + d.propStoreHandle, SeekOrigin.Begin);
			d.childMessage = OtfScriptList.Read(address, 0);

			long rootVersion = address.Seek(y + d.syncObjectInstance, SeekOrigin.Begin);
			d.currentKeywords = ResourceContext.InsertServer(address, 0, outputMap);

			long userContext = address.Seek(y + d.lineAvailable, SeekOrigin.Begin);
			d.rootVersion = OtfLookupList.Read(address, 0, null, d);

			return d;
		}
	}
}
