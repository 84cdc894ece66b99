using System;
using System.IO;
using System.Text;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ContextToken : OtfTable
	{
		#region Private members

		private String timerInitialized;
		private String lockLength;
		private UInt16 uriList;
		private UInt16 messageInstance;
		private UInt16 captionCache;
		private ToolbarStack[] currentUserData;

		#endregion

		internal ContextToken() : base()
		{
			this.tag = 0x6E616D65;  // "name"
			// "Unknown" marks a name not yet found, so a font string equal to "Unknown" is treated
			// as missing.
			this.timerInitialized = "Unknown";
			this.lockLength = "Unknown";
		}

		internal String EditOutline { get { return this.timerInitialized; } set { this.timerInitialized = value; } }
		internal String AddFile { get { return this.lockLength; } set { this.lockLength = value; } }
		internal UInt16 UpdateSymbol { get { return this.uriList; } set { this.uriList = value; } }
		internal UInt16 SelectConfig { get { return this.messageInstance; } set { this.messageInstance = value; } }
		internal UInt16 SearchAssembly { get { return this.captionCache; } set { this.captionCache = value; } }
		internal ToolbarStack[] OpenQueue { get { return this.currentUserData; } set { this.currentUserData = value; } }

		internal static ContextToken InsertServer(Stream address, uint previousAddress)
		{
			long y = address.Position;
			
			ContextToken d = new ContextToken();

			if (previousAddress > 0)
			{
				d.IsValid = y + previousAddress <= address.Length;
			}

			d.uriList = OtfTable.PublishDevice(address, ref d.isValid);
			d.messageInstance = OtfTable.PublishDevice(address, ref d.isValid);
			d.captionCache = OtfTable.PublishDevice(address, ref d.isValid);

			// All records are read before any string because fetching a string seeks away from the
			// record list.
			d.currentUserData = new ToolbarStack[d.messageInstance];
			for (int i = 0; i < d.messageInstance; i++)
			{
				d.currentUserData[i] = ToolbarStack.InsertServer(address, 0);
			}
			for (int i = 0; i < d.messageInstance; i++)
			{
				int a = d.currentUserData[i].InsertSolution;
				UInt16 b = d.currentUserData[i].ChangeAssembly;
				int c = d.currentUserData[i].EditTextFile;
				int f = d.currentUserData[i].RegisterAddin;
				// String data sits at table start + storage offset + record offset.
				address.Seek(y + d.captionCache + f, SeekOrigin.Begin);
				byte[] g = new byte[c];
				int e = address.Read(g, 0, c);
				// Platforms 0 and 3 with an even byte count decode as UTF-16 big-endian.
				// Everything else goes through DriveSerializer.RebuildPath.ProcessSymbol.
				string str = a == 0 || a == 3 ? (c % 2 == 0 ? Encoding.BigEndianUnicode.GetString(g, 0, g.Length) : DriveSerializer.RebuildPath.ProcessSymbol(g, 0, g.Length)) : DriveSerializer.RebuildPath.ProcessSymbol(g, 0, g.Length);
				// Name ID 1 is the family and 6 the PostScript name. The first record found for
				// each wins, and the loop stops once both are set.
				if (b == 1 && d.lockLength == "Unknown")
				{
					d.lockLength = str;
				}
				if (b == 6 && d.timerInitialized == "Unknown")
				{
					d.timerInitialized = str;
				}
				if (d.lockLength != "Unknown" && d.timerInitialized != "Unknown")
				{
					break;
				}
			}

			// Without name ID 6 the family name is used. Spaces are then removed, so "Big Serif"
			// becomes "BigSerif".
			if (d.timerInitialized == "Unknown")
			{
				d.timerInitialized = d.lockLength;
			}

			d.timerInitialized = d.timerInitialized.Replace(" ", "");

			return d;
		}
	}
}
