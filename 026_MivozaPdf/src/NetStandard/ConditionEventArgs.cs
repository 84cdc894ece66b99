using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ConditionEventArgs : OtfTable
	{
		#region Private members

		private UInt16 uriList;
		private ActionQueue[] rootFilter;

		#endregion

		internal ConditionEventArgs() : base()
		{
			this.tag = 0x6B65726E;  // "kern"
		}

		internal ActionQueue[] AllocateMenu { get { return this.rootFilter; } }

		/// <summary>
		/// True when any subtable has coverage bit 2 set, and false for zero subtables. Valid only
		/// after InsertServer has filled the array.
		/// </summary>
		internal bool SelectTreeNode { get { for (int i = 0; i < rootFilter.Length; i++) { if (rootFilter[i].EditLine) { return true; } } return false; } }

		/// <summary>
		/// Reads the version, the subtable count, then each subtable back to back. Subtables get
		/// length 0, so only the table as a whole is bounds checked.
		/// </summary>
		internal static ConditionEventArgs InsertServer(Stream address, uint previousAddress, UInt16 outputMap)
		{
			long y = address.Position;
			
			ConditionEventArgs d = new ConditionEventArgs();

			if (previousAddress > 0)
			{
				d.IsValid = y + previousAddress <= address.Length;
			}

			d.uriList = OtfTable.PublishDevice(address, ref d.isValid);
			UInt16 lookupCount = OtfTable.PublishDevice(address, ref d.isValid);
			d.rootFilter = new ActionQueue[lookupCount];
			for (int i = 0; i < lookupCount; i++)
			{
				d.rootFilter[i] = ActionQueue.InsertServer(address, 0, outputMap);
			}

			return d;
		}
	}
}
