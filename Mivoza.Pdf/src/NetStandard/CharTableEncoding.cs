using Mivoza.Pdf.Core.Encodings;
using System;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
	internal class CharTableEncoding : PdfEncoding
	{
		protected string charTable;

		protected byte[] byteTable;

		internal CharTableEncoding()
		{
			byteTable = new byte[256];
		}

		internal override void AddMapping(int address, string previousAddress)
		{
			int num = Array.IndexOf<byte>(byteTable, (byte)address);
			if (num != -1)
			{
				string text = charTable.Substring(0, num);
				string text2 = charTable.Substring(num + 1);
				charTable = text + previousAddress + text2;
			}
		}

		internal override int GetCode(char address)
		{
			return charTable.IndexOf(address);
		}

		internal override char[] GetCharacters(int address)
		{
			int num = Array.IndexOf<byte>(byteTable, (byte)address);
			return new char[]
			{
				charTable[num]
			};
		}

		internal override byte[] Encode(string address)
		{
			if (address == null)
			{
				return null;
			}
			byte[] array = new byte[address.Length];
			for (int i = 0; i < address.Length; i++)
			{
				int num = charTable.IndexOf(address[i]);
				array[i] = ((num >= 0) ? byteTable[num] : ((address[i] <= 'ÿ') ? ((byte)address[i]) : (byte)32));
			}
			return array;
		}

		internal override int Encode(string address, byte[] previousAddress, int outputMap)
		{
			if (string.IsNullOrEmpty(address))
			{
				return 0;
			}
			int num = Math.Min(address.Length, previousAddress.Length - outputMap);
			for (int i = 0; i < num; i++)
			{
				int num2 = charTable.IndexOf(address[i]);
				previousAddress[outputMap + i] = ((num2 >= 0) ? byteTable[num2] : ((address[i] <= 'ÿ') ? ((byte)address[i]) : (byte)32));
			}
			return num;
		}

		internal override string Decode(byte[] address, int previousAddress, int outputMap)
		{
			if (address == null)
			{
				return null;
			}
			char[] array = new char[outputMap];
			for (int i = previousAddress; i < previousAddress + outputMap; i++)
			{
				int num = Array.IndexOf<byte>(byteTable, address[i]);
				array[i - previousAddress] = charTable[num];
			}
			return new string(array);
		}

		internal override bool CanEncode(string address)
		{
			if (address != null)
			{
				for (int i = 0; i < address.Length; i++)
				{
					if (charTable.IndexOf(address[i]) == -1)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
