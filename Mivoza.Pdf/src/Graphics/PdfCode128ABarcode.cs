/*
 * Sets up one variant of Code 128 by filling in its start character, its accepted characters and
 * its per-character symbol table, and passes input data through unchanged. Both constructors clear
 * the mixed-barcode flag. The Initialize override runs the base setup first. It then sets
 * startSymbol, the allowedSymbols string and a SymbolTable entry for every accepted character,
 * plus four characters that cannot appear in data. GetDataToEncode hands the data back as given,
 * so any later checking or drawing depends only on the allowedSymbols and SymbolTable filled in
 * here.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents ANSI/AIM BC4 - 2000 standard Code-128A Barcode.
	/// </summary>
	public class PdfCode128ABarcode : PdfCode128Barcode
	{
		/// <summary>
		/// These three characters are also keys written into SymbolTable in Initialize, with values
		/// 98, 99 and 100. Only pathToken's character is also listed in allowedSymbols, so the
		/// other two can be looked up but are not accepted as input data.
		/// </summary>
		internal const char pathToken = 'ô';
		internal const char nextGenerator = 'ü';
		internal const char rootContainer = 'û';

		/// <summary>
		/// Initializes new instance of the PdfCode128ABarcode class.
		/// </summary>
		public PdfCode128ABarcode()
		{
			// Marks this instance as not mixed. It uses only the single character set defined in
			// Initialize.
			this.isMixedBarcode = false;
		}

		/// <summary>
		/// Initializes new instance of the PdfCode128ABarcode class that will generate this specific data.
		/// </summary>
		/// <param name="data">Data to be encoded into the code-128 barcode.</param>
		public PdfCode128ABarcode(string data) : base(data)
		{
			// Clears the same flag as the parameterless constructor. The data string itself goes
			// unchanged to the base constructor.
			this.isMixedBarcode = false;
		}

		/// <summary>
		/// Builds the lookup data for this variant. Both startSymbol and every character listed in
		/// allowedSymbols have a SymbolTable entry written below, so any accepted character can be
		/// looked up.
		/// </summary>
		protected override void Initialize()
		{
			// The base setup runs before the assignments below. Any SymbolTable keys it wrote that
			// are reused here end up holding the values set in this method.
			base.Initialize();

			// 'ù' has its own SymbolTable entry, with value 103, but it is not in allowedSymbols,
			// so it never appears as a data character.
			startSymbol = 'ù';

			// Holds 101 characters: the 96 codes from 0x00 through '_' (0x5F), followed by the
			// five characters ð, ñ, ò, ó and ô.
			allowedSymbols = "\x0000\x0001\x0002\x0003\x0004\x0005\x0006\x0007\x0008\x0009\x000A\x000B\x000C\x000D\x000E\x000F\x0010\x0011\x0012\x0013\x0014\x0015\x0016\x0017\x0018\x0019\x001A\x001B\x001C\x001D\x001E\x001F !\"#$%&\'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_ðñòóô";

			// Control characters 0x00 through 0x1F get the values 64 through 95 in the same order,
			// so each value is the character code plus 64; for example 0x0D gets 77.
			SymbolTable['\x0000'] = new BarcodeSymbol('\x0000', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
			SymbolTable['\x0001'] = new BarcodeSymbol('\x0001', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
			SymbolTable['\x0002'] = new BarcodeSymbol('\x0002', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
			SymbolTable['\x0003'] = new BarcodeSymbol('\x0003', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
			SymbolTable['\x0004'] = new BarcodeSymbol('\x0004', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
			SymbolTable['\x0005'] = new BarcodeSymbol('\x0005', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
			SymbolTable['\x0006'] = new BarcodeSymbol('\x0006', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
			SymbolTable['\x0007'] = new BarcodeSymbol('\x0007', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
			SymbolTable['\x0008'] = new BarcodeSymbol('\x0008', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
			SymbolTable['\x0009'] = new BarcodeSymbol('\x0009', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
			SymbolTable['\x000A'] = new BarcodeSymbol('\x000A', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
			SymbolTable['\x000B'] = new BarcodeSymbol('\x000B', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
			SymbolTable['\x000C'] = new BarcodeSymbol('\x000C', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
			SymbolTable['\x000D'] = new BarcodeSymbol('\x000D', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
			SymbolTable['\x000E'] = new BarcodeSymbol('\x000E', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
			SymbolTable['\x000F'] = new BarcodeSymbol('\x000F', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
			SymbolTable['\x0010'] = new BarcodeSymbol('\x0010', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
			SymbolTable['\x0011'] = new BarcodeSymbol('\x0011', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
			SymbolTable['\x0012'] = new BarcodeSymbol('\x0012', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
			SymbolTable['\x0013'] = new BarcodeSymbol('\x0013', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
			SymbolTable['\x0014'] = new BarcodeSymbol('\x0014', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
			SymbolTable['\x0015'] = new BarcodeSymbol('\x0015', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
			SymbolTable['\x0016'] = new BarcodeSymbol('\x0016', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
			SymbolTable['\x0017'] = new BarcodeSymbol('\x0017', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
			SymbolTable['\x0018'] = new BarcodeSymbol('\x0018', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
			SymbolTable['\x0019'] = new BarcodeSymbol('\x0019', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
			SymbolTable['\x001A'] = new BarcodeSymbol('\x001A', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
			SymbolTable['\x001B'] = new BarcodeSymbol('\x001B', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
			SymbolTable['\x001C'] = new BarcodeSymbol('\x001C', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
			SymbolTable['\x001D'] = new BarcodeSymbol('\x001D', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
			SymbolTable['\x001E'] = new BarcodeSymbol('\x001E', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
			SymbolTable['\x001F'] = new BarcodeSymbol('\x001F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
			// Space (0x20) through '_' (0x5F) get the values 0 through 63, so each value is the
			// character code minus 0x20; for example 'A' (0x41) gets 33 and '0' (0x30) gets 16.
			SymbolTable['\x0020'] = new BarcodeSymbol('\x0020', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
			SymbolTable['\x0021'] = new BarcodeSymbol('\x0021', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
			SymbolTable['\x0022'] = new BarcodeSymbol('\x0022', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
			SymbolTable['\x0023'] = new BarcodeSymbol('\x0023', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
			SymbolTable['\x0024'] = new BarcodeSymbol('\x0024', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
			SymbolTable['\x0025'] = new BarcodeSymbol('\x0025', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
			SymbolTable['\x0026'] = new BarcodeSymbol('\x0026', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
			SymbolTable['\x0027'] = new BarcodeSymbol('\x0027', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
			SymbolTable['\x0028'] = new BarcodeSymbol('\x0028', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
			SymbolTable['\x0029'] = new BarcodeSymbol('\x0029', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
			SymbolTable['\x002A'] = new BarcodeSymbol('\x002A', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
			SymbolTable['\x002B'] = new BarcodeSymbol('\x002B', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
			SymbolTable['\x002C'] = new BarcodeSymbol('\x002C', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
			SymbolTable['\x002D'] = new BarcodeSymbol('\x002D', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
			SymbolTable['\x002E'] = new BarcodeSymbol('\x002E', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
			SymbolTable['\x002F'] = new BarcodeSymbol('\x002F', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
			SymbolTable['\x0030'] = new BarcodeSymbol('\x0030', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
			SymbolTable['\x0031'] = new BarcodeSymbol('\x0031', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
			SymbolTable['\x0032'] = new BarcodeSymbol('\x0032', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
			SymbolTable['\x0033'] = new BarcodeSymbol('\x0033', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
			SymbolTable['\x0034'] = new BarcodeSymbol('\x0034', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
			SymbolTable['\x0035'] = new BarcodeSymbol('\x0035', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
			SymbolTable['\x0036'] = new BarcodeSymbol('\x0036', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
			SymbolTable['\x0037'] = new BarcodeSymbol('\x0037', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
			SymbolTable['\x0038'] = new BarcodeSymbol('\x0038', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
			SymbolTable['\x0039'] = new BarcodeSymbol('\x0039', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
			SymbolTable['\x003A'] = new BarcodeSymbol('\x003A', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
			SymbolTable['\x003B'] = new BarcodeSymbol('\x003B', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
			SymbolTable['\x003C'] = new BarcodeSymbol('\x003C', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
			SymbolTable['\x003D'] = new BarcodeSymbol('\x003D', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
			SymbolTable['\x003E'] = new BarcodeSymbol('\x003E', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
			SymbolTable['\x003F'] = new BarcodeSymbol('\x003F', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
			SymbolTable['\x0040'] = new BarcodeSymbol('\x0040', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
			SymbolTable['\x0041'] = new BarcodeSymbol('\x0041', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
			SymbolTable['\x0042'] = new BarcodeSymbol('\x0042', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
			SymbolTable['\x0043'] = new BarcodeSymbol('\x0043', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
			SymbolTable['\x0044'] = new BarcodeSymbol('\x0044', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
			SymbolTable['\x0045'] = new BarcodeSymbol('\x0045', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
			SymbolTable['\x0046'] = new BarcodeSymbol('\x0046', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
			SymbolTable['\x0047'] = new BarcodeSymbol('\x0047', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
			SymbolTable['\x0048'] = new BarcodeSymbol('\x0048', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
			SymbolTable['\x0049'] = new BarcodeSymbol('\x0049', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
			SymbolTable['\x004A'] = new BarcodeSymbol('\x004A', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
			SymbolTable['\x004B'] = new BarcodeSymbol('\x004B', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
			SymbolTable['\x004C'] = new BarcodeSymbol('\x004C', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
			SymbolTable['\x004D'] = new BarcodeSymbol('\x004D', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
			SymbolTable['\x004E'] = new BarcodeSymbol('\x004E', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
			SymbolTable['\x004F'] = new BarcodeSymbol('\x004F', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
			SymbolTable['\x0050'] = new BarcodeSymbol('\x0050', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
			SymbolTable['\x0051'] = new BarcodeSymbol('\x0051', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
			SymbolTable['\x0052'] = new BarcodeSymbol('\x0052', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
			SymbolTable['\x0053'] = new BarcodeSymbol('\x0053', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
			SymbolTable['\x0054'] = new BarcodeSymbol('\x0054', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
			SymbolTable['\x0055'] = new BarcodeSymbol('\x0055', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
			SymbolTable['\x0056'] = new BarcodeSymbol('\x0056', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
			SymbolTable['\x0057'] = new BarcodeSymbol('\x0057', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
			SymbolTable['\x0058'] = new BarcodeSymbol('\x0058', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
			SymbolTable['\x0059'] = new BarcodeSymbol('\x0059', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
			SymbolTable['\x005A'] = new BarcodeSymbol('\x005A', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
			SymbolTable['\x005B'] = new BarcodeSymbol('\x005B', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
			SymbolTable['\x005C'] = new BarcodeSymbol('\x005C', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
			SymbolTable['\x005D'] = new BarcodeSymbol('\x005D', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
			SymbolTable['\x005E'] = new BarcodeSymbol('\x005E', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
			SymbolTable['\x005F'] = new BarcodeSymbol('\x005F', 63, new byte[] { 1, 1, 1, 2, 2, 4 });

			// The five extra accepted characters do not follow character order in their values: ò
			// gets 96, ñ gets 97, ô gets 98, ó gets 101 and ð gets 102.
			SymbolTable['ð'] = new BarcodeSymbol('ð', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
			SymbolTable['ñ'] = new BarcodeSymbol('ñ', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
			SymbolTable['ò'] = new BarcodeSymbol('ò', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
			SymbolTable['ó'] = new BarcodeSymbol('ó', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
			SymbolTable['ô'] = new BarcodeSymbol('ô', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
			// The keys 'ü' and 'û' match the nextGenerator and rootContainer constants and carry
			// the values 99 and 100. They sit in the table without being accepted as data.
			SymbolTable['ü'] = new BarcodeSymbol('ü', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
			SymbolTable['û'] = new BarcodeSymbol('û', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
			SymbolTable['ù'] = new BarcodeSymbol('ù', 103, new byte[] { 2, 1, 1, 4, 1, 2 });
			// 'ÿ' is the only entry with the value -1 and the only one whose byte array has seven
			// elements instead of six. It is also absent from allowedSymbols.
			SymbolTable['ÿ'] = new BarcodeSymbol('ÿ', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
		}

		/// <summary>
		/// Returns the input as it is, with no filtering or conversion; a null argument comes back
		/// as null.
		/// </summary>
		protected override string GetDataToEncode(string originalData)
		{
			return originalData;
		}
	}
}
