using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// Base class of the tables and records of an OpenType / TrueType font, with the big-endian
	/// readers they are parsed with. A read past the end of the data clears the valid flag it is
	/// given and returns 0.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OtfTable
	{
		/// <summary>
		/// The table tag, e.g. 0x68656164 for "head".
		/// </summary>
		internal uint tag;

		/// <summary>
		/// False once the table data was found short or inconsistent.
		/// </summary>
		internal bool isValid = true;

		/// <summary>
		/// The raw bytes of tables that are kept as they are (glyf, CFF, bitmaps).
		/// </summary>
		internal byte[] tableData;

		internal OtfTable()
		{
		}

		/// <summary>
		/// Gets whether the table was read completely.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsValid
		{
			get { return isValid; }
			internal set { isValid = value; }
		}

		/// <summary>
		/// The raw bytes of the table.
		/// </summary>
		internal byte[] TableData
		{
			get { return tableData; }
		}

		private static bool ReadBytes(Stream stream, byte[] buffer, int count, ref bool isValid)
		{
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(buffer, read, count - read);
				if (n <= 0)
				{
					isValid = false;
					return false;
				}
				read += n;
			}
			return true;
		}

		/// <summary>
		/// Reads a uint8.
		/// </summary>
		internal static byte ReadByte(Stream stream, ref bool isValid)
		{
			int value = stream.ReadByte();
			if (value < 0)
			{
				isValid = false;
				return 0;
			}
			return (byte)value;
		}

		/// <summary>
		/// Reads a big-endian uint16.
		/// </summary>
		internal static ushort ReadUInt16(Stream stream, ref bool isValid)
		{
			byte[] buffer = new byte[2];
			if (!ReadBytes(stream, buffer, 2, ref isValid))
			{
				return 0;
			}
			return (ushort)((buffer[0] << 8) | buffer[1]);
		}

		/// <summary>
		/// Reads a big-endian int16.
		/// </summary>
		internal static short ReadInt16(Stream stream, ref bool isValid)
		{
			return (short)ReadUInt16(stream, ref isValid);
		}

		/// <summary>
		/// Reads a big-endian uint32.
		/// </summary>
		internal static uint ReadUInt32(Stream stream, ref bool isValid)
		{
			byte[] buffer = new byte[4];
			if (!ReadBytes(stream, buffer, 4, ref isValid))
			{
				return 0;
			}
			return ((uint)buffer[0] << 24) | ((uint)buffer[1] << 16) | ((uint)buffer[2] << 8) | buffer[3];
		}

		/// <summary>
		/// Reads a 16.16 fixed-point number.
		/// </summary>
		internal static double ReadFixed(Stream stream, ref bool isValid)
		{
			return (int)ReadUInt32(stream, ref isValid) / 65536.0;
		}

		/// <summary>
		/// Reads a 2.14 fixed-point number.
		/// </summary>
		internal static double ReadF2Dot14(Stream stream, ref bool isValid)
		{
			return ReadInt16(stream, ref isValid) / 16384.0;
		}

		/// <summary>
		/// Fills the array with the next bytes.
		/// </summary>
		internal static void ReadByteArray(Stream stream, byte[] values, ref bool isValid)
		{
			ReadBytes(stream, values, values.Length, ref isValid);
		}

		/// <summary>
		/// Fills the array with big-endian uint16 values.
		/// </summary>
		internal static void ReadUInt16Array(Stream stream, ushort[] values, ref bool isValid)
		{
			for (int i = 0; i < values.Length && isValid; i++)
			{
				values[i] = ReadUInt16(stream, ref isValid);
			}
		}

		/// <summary>
		/// Fills the array with big-endian uint32 values.
		/// </summary>
		internal static void ReadUInt32Array(Stream stream, uint[] values, ref bool isValid)
		{
			for (int i = 0; i < values.Length && isValid; i++)
			{
				values[i] = ReadUInt32(stream, ref isValid);
			}
		}
	}
}
