using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class PageScope : OtfTable
{
	private ushort address;

	private ushort previousAddress;

	private OtfBitmapSize[] childUrl;

	internal PageScope()
	{
		tag = 1128418371u;
	}

	internal static PageScope InsertServer(Stream address, uint previousAddress)
	{
		long position = address.Position;
		PageScope pageScope = new PageScope();
		if (previousAddress > 0)
		{
			pageScope.IsValid = position + previousAddress <= address.Length;
		}
		pageScope.address = PublishDevice(address, ref pageScope.isValid);
		pageScope.previousAddress = PublishDevice(address, ref pageScope.isValid);
		uint tableCount = ExitNetwork(address, ref pageScope.isValid);
		long remaining = address.Length - address.Position;
		if (tableCount > remaining)
		{
			pageScope.isValid = false;
			tableCount = (uint)Math.Max(0L, remaining);
		}
		pageScope.childUrl = new OtfBitmapSize[tableCount];
		for (int i = 0; i < tableCount; i++)
		{
			pageScope.childUrl[i] = OtfBitmapSize.Read(address, 0u, (uint)position);
		}
		return pageScope;
	}

	internal void ProcessPage(ushort address, out uint previousAddress, out ushort outputMap)
	{
		previousAddress = 0u;
		outputMap = 0;
		for (int i = 0; i < childUrl.Length; i++)
		{
			if (childUrl[i].StartGlyphIndex <= address && address <= childUrl[i].EndGlyphIndex)
			{
				ResourceStack[] cleanCommand = childUrl[i].IndexSubtables;
				for (int j = 0; j < cleanCommand.Length; j++)
				{
					if (cleanCommand[j].SortAddin <= address && address <= cleanCommand[j].ListToolbar)
					{
						previousAddress = cleanCommand[j].CloseControl.OpenWindow.DetachOptions + cleanCommand[j].CloseControl.ReplaceNetwork(address, cleanCommand[j].SortAddin);
						outputMap = cleanCommand[j].CloseControl.OpenWindow.SaveForm;
						return;
					}
				}
			}
		}
	}
}
