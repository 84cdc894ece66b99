using Mivoza.Pdf.Core.Encodings;
using System.Collections.Generic;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
	internal class ConfigStream : DriveSerializer
	{
		private Dictionary<int, char[]> sessionEnabled;

		internal ConfigStream()
		{
			sessionEnabled = new Dictionary<int, char[]>();
		}

		/// <summary>
		/// One-character mappings go to the base encoding. Longer strings are kept here, and
		/// FreeSelection checks them first.
		/// </summary>
		internal override void SortQueue(int address, string previousAddress)
		{
			if (previousAddress.Length == 1)
			{
				base.SortQueue(address, previousAddress);
				return;
			}
			sessionEnabled[address] = previousAddress.ToCharArray();
		}

		internal override char[] FreeSelection(int address)
		{
			if (sessionEnabled.ContainsKey(address))
			{
				return sessionEnabled[address];
			}
			return base.FreeSelection(address);
		}
	}
}
