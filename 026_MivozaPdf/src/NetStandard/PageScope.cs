using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class PageScope : OtfTable
{
	private ushort address;

	private ushort previousAddress;

	private BuilderTree[] childUrl;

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
		// Each record reads several fields, so capping the count at the bytes left bounds the
		// allocation. A capped table is marked invalid.
		long remaining = address.Length - address.Position;
		if (tableCount > remaining)
		{
			pageScope.isValid = false;
			tableCount = (uint)Math.Max(0L, remaining);
		}
		pageScope.childUrl = new BuilderTree[tableCount];
		for (int i = 0; i < tableCount; i++)
		{
			// Every record gets this table's start as the base for its offsets.
			pageScope.childUrl[i] = BuilderTree.InsertServer(address, 0u, (uint)position);
		}
		return pageScope;
	}

	/// <summary>
	/// Finds the first record whose range holds address, then the first entry in it whose range
	/// does. Both outputs stay 0 when nothing matches. A record with a matching range but no
	/// matching entry does not stop the search.
	/// </summary>
	internal void ProcessPage(ushort address, out uint previousAddress, out ushort outputMap)
	{
		previousAddress = 0u;
		outputMap = 0;
		for (int i = 0; i < childUrl.Length; i++)
		{
			if (childUrl[i].ClearStream <= address && address <= childUrl[i].SplitSolution)
			{
				ResourceStack[] cleanCommand = childUrl[i].CleanCommand;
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
