/*
 * Tag numbers, each built from bit shifts or as an offset from the member before it. Changing one
 * member therefore moves every later member defined from it.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal enum TiffTag
	{
		/// <summary>
		/// Bits 1 through 7 sum to 2+4+8+16+32+64+128 = 254, which makes SubfileType 255.
		/// </summary>
		NewSubfileType = 1 << 7 | 1 << 6 | 1 << 5 | 1 << 4 | 1 << 3 | 1 << 2 | 1 << 1,
		SubfileType = NewSubfileType + 1,
		ImageWidth = 1 << 8,
		ImageLength = ImageWidth + 1,
		BitsPerSample = ImageLength + 1,
		Compression = BitsPerSample + 1,
		/// <summary>
		/// 256 + 4 + 2 = 262, so FillOrder lands on 266.
		/// </summary>
		PhotometricInterpretation = 1 << 8 | 1 << 2 | 1 << 1,
		Threshholding = PhotometricInterpretation + 1,
		CellWidth = Threshholding + 1,
		CellLength = CellWidth + 1,
		FillOrder = CellLength + 1,
		/// <summary>
		/// 256 + 8 + 4 + 1 = 269; the chain then runs to StripOffsets 273 and Orientation 274.
		/// </summary>
		DocumentName = 1 << 8 | 1 << 3 | 1 << 2 | 1,
		ImageDescription = DocumentName + 1,
		Make = ImageDescription + 1,
		Model = Make + 1,
		StripOffsets = Model + 1,
		Orientation = StripOffsets + 1,
		/// <summary>
		/// 0x115 is 277; counting on from it gives T6Options 293.
		/// </summary>
		SamplesPerPixel = 0x115,
		RowsPerStrip = SamplesPerPixel + 1,
		StripByteCounts = RowsPerStrip + 1,
		MinSampleValue = StripByteCounts + 1,
		MaxSampleValue = MinSampleValue + 1,
		XResolution = MaxSampleValue + 1,
		YResolution = XResolution + 1,
		PlanarConfiguration = YResolution + 1,
		PageName = PlanarConfiguration + 1,
		XPosition = PageName + 1,
		YPosition = XPosition + 1,
		FreeOffsets = YPosition + 1,
		FreeByteCounts = FreeOffsets + 1,
		GrayResponseUnit = FreeByteCounts + 1,
		GrayResponseCurve = GrayResponseUnit + 1,
		T4Options = GrayResponseCurve + 1,
		T6Options = T4Options + 1,
		/// <summary>
		/// Offsets larger than one leave gaps: 293 + 3 = 296, then PageNumber 297, TransferFunction
		/// 301 and Software 305.
		/// </summary>
		ResolutionUnit = T6Options + 3,
		PageNumber = ResolutionUnit + 1,
		TransferFunction = PageNumber + 4,
		Software = TransferFunction + 4,
		DateTime = Software + 1,
		/// <summary>
		/// DateTime is 306, so Artist is 315.
		/// </summary>
		Artist = DateTime + 9,
		HostComputer = Artist + 1,
		Predictor = HostComputer + 1,
		WhitePoint = Predictor + 1,
		PrimaryChromaticities = WhitePoint + 1,
		ColorMap = PrimaryChromaticities + 1,
		HalftoneHints = ColorMap + 1,
		TileWidth = HalftoneHints + 1,
		TileLength = TileWidth + 1,
		TileOffsets = TileLength + 1,
		TileByteCounts = TileOffsets + 1,
		InkSet = 0x14C,
		InkNames = InkSet + 1,
		NumberOfInks = InkNames + 1,
		DotRange = 0x150,
		TargetPrinter = 0x151,
		ExtraSamples = TargetPrinter + 1,
		SampleFormat = ExtraSamples + 1,
		SMinSampleValue = SampleFormat + 1,
		SMaxSampleValue = SMinSampleValue + 1,
		TransferRange = SMaxSampleValue + 1,
		JpegProc = 1 << 9,
		JpegInterchangeFormat = JpegProc + 1,
		JpegInterchangeFormatLength = JpegInterchangeFormat + 1,
		JpegRestartInterval = JpegInterchangeFormatLength + 1,
		/// <summary>
		/// 515 + 2 = 517, which skips 516.
		/// </summary>
		JpegLosslessPredictors = JpegRestartInterval + 2,
		JpegPointTransforms = JpegLosslessPredictors + 1,
		JpegQTables = JpegPointTransforms + 1,
		JpegDCTables = JpegQTables + 1,
		JpegACTables = JpegDCTables + 1,
		YCbCrCoefficients = 0x211,
		YCbCrSubSampling = YCbCrCoefficients + 1,
		YCbCrPositioning = YCbCrSubSampling + 1,
		ReferenceBlackWhite = YCbCrPositioning + 1,
		/// <summary>
		/// Set directly, far past ReferenceBlackWhite at 532.
		/// </summary>
		Copyright = 33432
	}
}
