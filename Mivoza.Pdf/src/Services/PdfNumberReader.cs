using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Services
{
	/// <summary>
	/// Defines methods to read numbers from stream
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfNumberReader
	{
		/// <summary>
		/// Reads byte from specified stream
		/// </summary>
		public static int ReadByte(Stream stream)
		{
			return stream.ReadByte();
		}
		/// <summary>
		/// Reads a signed 2.14 fixed point number from the specified stream
		/// </summary>
		public static double ReadF2Dot14(Stream stream, byte[] buffer)
		{
			ushort number = ReadUShort(stream, buffer);
			ushort num2 = (ushort)(number >> 14);
			// Bit 1 of the integer part is its sign, so all higher bits are set to sign-extend it.
			if ((num2 & 2) == 2)
			{
				num2 |= 65534;
			}
			return ((short)num2) + ((number & 16383) / 16384f);
		}

		/// <summary>
		/// Reads unsigned int from the specified stream
		/// </summary>
		public static uint ReadUInt(Stream stream, byte[] buffer)
		{
			return (uint)ReadInt(stream, buffer);
		}

		/// <summary>
		/// Reads a signed int from the specified stream
		/// </summary>
		public static int ReadInt(Stream stream, byte[] buffer)
		{
			// Reads four bytes big-endian. A short read is not checked, so bytes left over in the
			// buffer from an earlier call become part of the value.
			int count = stream.Read(buffer, 0, 4);
			return (buffer[0] << 0x18) + (buffer[1] << 0x10) + (buffer[2] << 0x8) + buffer[3];
		}


		/// <summary>
		/// Reads a unsigned 24 bit int from the specified stream
		/// </summary>
		public static uint ReadUInt24(Stream stream, byte[] buffer)
		{
			int count = stream.Read(buffer, 0, 3);
			return (uint)((buffer[0] << 0x10) + (buffer[1] << 0x8) + buffer[2]);
		}

		/// <summary>
		/// Reads a 32 bit fixed point number value from the specified stream. 
		/// </summary>
		public static double ReadFixed(Stream stream, byte[] buffer)
		{
			// Reads a signed 16.16 fixed value, so the result may be negative.
			// For example, 0x00018000 is 1.5.
			return (float)ReadInt(stream, buffer) / 65536f;
		}

		/// <summary>
		/// Reads an unsigned short from the specified stream.
		/// </summary>
		public static ushort ReadUShort(Stream stream, byte[] buffer)
		{
			int count = stream.Read(buffer, 0, 2);
			return (ushort)((buffer[0] << 8) + buffer[1]);
		}

		/// <summary>
		/// Reads a signed short from the specified stream.
		/// </summary>
		public static short ReadShort(Stream stream, byte[] buffer)
		{
			return (short)ReadUShort(stream, buffer);
		}
	}
}
