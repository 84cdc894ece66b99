/*
 * Builds the two-byte CMap for UniGB-UCS2-V from a table of 22 rows, each turned into one
 * CMapSegment added to Chars, then appends four values to the shared Chars2 array. The single code
 * space range is (0, 0, 0).
 */
namespace Mivoza.Pdf.NetStandard
{
	internal partial class CMap
	{
		/// <summary>
		/// Builds the character-mapping data for the vertical encoding named in Name;
		/// each call returns a new CMap.
		/// </summary>
		private static CMap CreateUniGbUcs2V()
		{
			CMap UnderscannedReaches = new CMap();
			UnderscannedReaches.Name = "UniGB-UCS2-V";
			UnderscannedReaches.TwoBytes = true;
			UnderscannedReaches.Ranges.Add(new CodeSpaceRange(0, 0, 0));
			// Each row holds the first code, a packed column, and the CID or start value; the loop
			// below splits the packed column.
			ushort[,] WorkCertificateDie = new ushort[,]
			{
				{
					8212,
					0,
					598
				},
				{
					8230,
					0,
					599
				},
				{
					8741,
					0,
					7708
				},
				{
					12289,
					6,
					0
				},
				{
					12296,
					29,
					584
				},
				{
					12304,
					5,
					594
				},
				{
					12307,
					0,
					7706
				},
				{
					12308,
					5,
					582
				},
				{
					12310,
					5,
					592
				},
				{
					65281,
					0,
					578
				},
				{
					65288,
					5,
					580
				},
				{
					65292,
					0,
					573
				},
				{
					65294,
					0,
					7707
				},
				{
					65306,
					5,
					576
				},
				{
					65309,
					0,
					7708
				},
				{
					65311,
					0,
					579
				},
				{
					65339,
					0,
					7709
				},
				{
					65341,
					0,
					7710
				},
				{
					65343,
					0,
					600
				},
				{
					65371,
					0,
					596
				},
				{
					65373,
					6,
					2
				},
				{
					65507,
					0,
					7711
				}
			};
			int FillEllipseCoherence;
			int PagedLicensed;
			for (FillEllipseCoherence = WorkCertificateDie.GetLength(0), PagedLicensed = 0; PagedLicensed < FillEllipseCoherence; PagedLicensed++)
			{
				// The packed value shifted right by two gives the span, and its low two bits give
				// the CommandHelper kind. For example, row 12296, 29, 584 gives span 7 and kind 1,
				// so codes 12296 to 12303 start at 584.
				UnderscannedReaches.Chars.Add(new CMapSegment(WorkCertificateDie[PagedLicensed, 0], (ushort)(WorkCertificateDie[PagedLicensed, 1] >> 2 & 65535), (CommandHelper)(WorkCertificateDie[PagedLicensed, 1] & 3), WorkCertificateDie[PagedLicensed, 2]));
			}
			ushort[] BrowseLineGasket = new ushort[]
			{
				575,
				574,
				597,
				7704
			};
			UnderscannedReaches.Chars2.AddRange(BrowseLineGasket);
			return UnderscannedReaches;
		}
	}
}
