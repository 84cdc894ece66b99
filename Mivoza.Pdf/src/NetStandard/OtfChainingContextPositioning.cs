using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// A chaining context positioning lookup subtable (GPOS lookup type 8); format 3 is read by
	/// ChainContextPositioningFormat3, the coverage-based formats 1 and 2 are not supported.
	/// </summary>
	internal class OtfChainingContextPositioning : PositioningSubtable
	{
		protected ushort pathToken;

		internal static PositioningSubtable Read(Stream stream, OtfGsubTable previousAddress)
		{
			bool valid = true;
			ushort format = ReadUInt16(stream, ref valid);
			stream.Seek(-2, SeekOrigin.Current);
			return valid && format == 3 ? ChainContextPositioningFormat3.Read(stream) : null;
		}

		public virtual string GetDescription()
		{
			return "Chaining context lookup";
		}
	}
}
