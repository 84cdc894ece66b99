using Mivoza.Pdf.Core.Encodings;
using System;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// A single-byte table in which the character at uriList[i] stands for the byte
	/// versionCount[i]. Both must stay aligned.
	/// </summary>
	internal class PartitionSerializer : PdfEncoding
	{
		protected string uriList;

		protected byte[] versionCount;

		internal PartitionSerializer()
		{
			versionCount = new byte[256];
		}

		internal override void SortQueue(int address, string previousAddress)
		{
			// Replaces the character at the code's table position. Codes not in the table are
			// ignored.
			int num = Array.IndexOf<byte>(versionCount, (byte)address);
			if (num != -1)
			{
				string text = uriList.Substring(0, num);
				string text2 = uriList.Substring(num + 1);
				uriList = text + previousAddress + text2;
			}
		}

		internal override int OrderStream(char address)
		{
			return uriList.IndexOf(address);
		}

		internal override char[] FreeSelection(int address)
		{
			int num = Array.IndexOf<byte>(versionCount, (byte)address);
			return new char[]
			{
				uriList[num]
			};
		}

		internal override byte[] EditProcess(string address)
		{
			if (address == null)
			{
				return null;
			}
			byte[] array = new byte[address.Length];
			for (int i = 0; i < address.Length; i++)
			{
				int num = uriList.IndexOf(address[i]);
				// A character missing from the table becomes its own byte if it is at most U+00FF,
				// and a space (32) otherwise.
				array[i] = ((num >= 0) ? versionCount[num] : ((address[i] <= 'ÿ') ? ((byte)address[i]) : (byte)32));
			}
			return array;
		}

		internal override int EditProcess(string address, byte[] previousAddress, int outputMap)
		{
			if (string.IsNullOrEmpty(address))
			{
				return 0;
			}
			// Writes no more than the room left after outputMap and returns the count. For
			// example, 10 characters into an 8-byte buffer at offset 5 writes 3.
			int num = Math.Min(address.Length, previousAddress.Length - outputMap);
			for (int i = 0; i < num; i++)
			{
				int num2 = uriList.IndexOf(address[i]);
				previousAddress[outputMap + i] = ((num2 >= 0) ? versionCount[num2] : ((address[i] <= 'ÿ') ? ((byte)address[i]) : (byte)32));
			}
			return num;
		}

		internal override string ProcessSymbol(byte[] address, int previousAddress, int outputMap)
		{
			if (address == null)
			{
				return null;
			}
			char[] array = new char[outputMap];
			for (int i = previousAddress; i < previousAddress + outputMap; i++)
			{
				int num = Array.IndexOf<byte>(versionCount, address[i]);
				array[i - previousAddress] = uriList[num];
			}
			return new string(array);
		}

		/// <summary>
		/// True only if every character is in the table. A null string counts as true.
		/// </summary>
		internal override bool ExitServer(string address)
		{
			if (address != null)
			{
				for (int i = 0; i < address.Length; i++)
				{
					if (uriList.IndexOf(address[i]) == -1)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
