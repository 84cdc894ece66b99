using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class MethodInfo : ViewStream
	{
		private ushort pathToken;

		private ushort activeSession;

		private CoverageTable childWindow;

		private ushort[][] nameEnabled;

		public MethodInfo()
		{
		}

		internal ushort ClearDomain
		{
			get
			{
				return this.pathToken;
			}
			set
			{
				this.pathToken = value;
			}
		}

		internal CoverageTable OrderForm
		{
			get
			{
				return this.childWindow;
			}
			set
			{
				this.childWindow = value;
			}
		}

		internal ushort ShowVector
		{
			get
			{
				return this.activeSession;
			}
			set
			{
				this.activeSession = value;
			}
		}

		internal ushort[][] LoadComponent
		{
			get
			{
				return this.nameEnabled;
			}
			set
			{
				this.nameEnabled = value;
			}
		}

		internal override ushort[] CloneDevice(params ushort[] address)
		{
			List<ushort> glyphs = new List<ushort>((int)address.Length);
			if (this.childWindow != null)
			{
				for (int i = 0; i < (int)address.Length; i++)
				{
					int coverageIndex = this.childWindow.GetCoverageIndex(address[i]);
					if (coverageIndex < 0 || coverageIndex >= (int)this.nameEnabled.Length)
					{
						glyphs.Add(address[i]);
					}
					else
					{
						glyphs.AddRange(this.nameEnabled[coverageIndex]);
					}
				}
				address = glyphs.ToArray();
			}
			return address;
		}

		public virtual string DisablePlugin()
		{
			return "Alternate lookup";
		}

		internal static MethodInfo InsertServer(Stream address)
		{
			long position = address.Position;
			MethodInfo methodInfo = new MethodInfo();
			methodInfo.pathToken = OtfTable.PublishDevice(address, ref methodInfo.isValid);
			methodInfo.activeSession = OtfTable.PublishDevice(address, ref methodInfo.isValid);
			ushort alternateSetCount = OtfTable.PublishDevice(address, ref methodInfo.isValid);
			ushort[] alternateSetOffsets = new ushort[alternateSetCount];
			OtfTable.DisposeMethod(address, alternateSetOffsets, ref methodInfo.isValid);
			if (methodInfo.activeSession > 0)
			{
				address.Seek(position + (long)((ulong)methodInfo.activeSession), SeekOrigin.Begin);
				methodInfo.childWindow = CoverageTable.Read(address);
			}
			methodInfo.nameEnabled = new ushort[alternateSetCount][];
			for (int i = 0; i < (int)alternateSetCount; i++)
			{
				address.Seek(position + (long)((ulong)alternateSetOffsets[i]), SeekOrigin.Begin);
				ushort glyphCount = OtfTable.PublishDevice(address, ref methodInfo.isValid);
				methodInfo.nameEnabled[i] = new ushort[glyphCount];
				OtfTable.DisposeMethod(address, methodInfo.nameEnabled[i], ref methodInfo.isValid);
			}
			return methodInfo;
		}
	}
}
