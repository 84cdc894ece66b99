namespace Mivoza.Pdf.NetStandard
{
	internal partial class CMap
	{
		/// <summary>
		/// Builds a fresh instance on every call, so callers never share the lists it fills.
		/// </summary>
		private static CMap CreateUniJisUcs2HwH()
		{
			CMap r = new CMap();
			r.Name = "UniJIS-UCS2-HW-H";
			r.TwoBytes = true;
			r.Ranges.Add(
				new CodeSpaceRange(0x0, 0x0, 0x0) );

			ushort[,] values = {
				{ 0x20, 0xED, 0xE7 },
				{ 0x5C, 0x0, 0x220F },
				{ 0x5D, 0x85, 0x124 },
				{ 0xA5, 0x0, 0x123 }
			};
			// Column 1 packs two fields: bits above the low two give the CMapSegment's second
			// argument, the low two bits the CommandHelper value; e.g. 0xED yields 0x3B and 1.
			for ( int i = 0, count = values.GetLength( 0 ); i < count; i++ )
				r.Chars.Add(
					new CMapSegment(
						values[ i, 0 ],
						(ushort)( values[ i, 1 ] >> 2 ),
						(CommandHelper)( values[ i, 1 ] & 0x3 ),
						values[ i, 2 ] ) );
			
			ushort[] values1 = { 0x0 };
			r.Chars2.AddRange( values1 );

			return r;
		}
	}
}
