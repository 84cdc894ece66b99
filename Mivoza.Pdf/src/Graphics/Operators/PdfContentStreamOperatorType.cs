namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Content stream operators. Each value packs the characters of the operator code, the last
	/// character in the lowest byte ("cm" = 99 * 256 + 109 = 25453), as PdfContentStreamOperator.SearchPlugin does.
	/// </summary>
	public enum PdfContentStreamOperatorType
	{
		/// <summary>
		/// b
		/// </summary>
		CloseFillNonZeroStroke = 98,
		/// <summary>
		/// B
		/// </summary>
		FillNonZeroStroke = 66,
		/// <summary>
		/// b*
		/// </summary>
		CloseFillEvenOddStroke = 25130,
		/// <summary>
		/// B*
		/// </summary>
		FillEvenOddStroke = 16938,
		/// <summary>
		/// BDC
		/// </summary>
		BeginMarkedContentPropertyList = 4342851,
		/// <summary>
		/// BI
		/// </summary>
		BeginImage = 16969,
		/// <summary>
		/// BMC
		/// </summary>
		BeginMarkedContent = 4345155,
		/// <summary>
		/// BT
		/// </summary>
		BeginText = 16980,
		/// <summary>
		/// BX
		/// </summary>
		BeginCompatibilitySection = 16984,
		/// <summary>
		/// c
		/// </summary>
		CCurveTo = 99,
		/// <summary>
		/// cm
		/// </summary>
		ConcatenateMatrix = 25453,
		/// <summary>
		/// cs
		/// </summary>
		SetFillColorSpace = 25459,
		/// <summary>
		/// CS
		/// </summary>
		SetStrokeColorSpace = 17235,
		/// <summary>
		/// d
		/// </summary>
		SetLineDashPattern = 100,
		/// <summary>
		/// d0
		/// </summary>
		SetType3GlyphWidth = 25648,
		/// <summary>
		/// d1
		/// </summary>
		SetType3GlyphWidthAndBoundingBox = 25649,
		/// <summary>
		/// Do
		/// </summary>
		DisplayXObject = 17519,
		/// <summary>
		/// DP
		/// </summary>
		DefineMarkedContentPropertyList = 17488,
		/// <summary>
		/// EI
		/// </summary>
		EndImage = 17737,
		/// <summary>
		/// EMC
		/// </summary>
		EndMarkedContent = 4541763,
		/// <summary>
		/// ET
		/// </summary>
		EndText = 17748,
		/// <summary>
		/// EX
		/// </summary>
		EndCompatibilitySection = 17752,
		/// <summary>
		/// f
		/// </summary>
		FillNonZero = 102,
		/// <summary>
		/// F
		/// </summary>
		FillNonZero2 = 70,
		/// <summary>
		/// f*
		/// </summary>
		FillOddEven = 26154,
		/// <summary>
		/// g
		/// </summary>
		SetGrayFill = 103,
		/// <summary>
		/// G
		/// </summary>
		SetGrayStroke = 71,
		/// <summary>
		/// gs
		/// </summary>
		SetGraphicsState = 26483,
		/// <summary>
		/// h
		/// </summary>
		CloseSubpath = 104,
		/// <summary>
		/// i
		/// </summary>
		SetFlatnessTolerance = 105,
		/// <summary>
		/// ID
		/// </summary>
		BeginImageData = 18756,
		/// <summary>
		/// j
		/// </summary>
		SetLineJoin = 106,
		/// <summary>
		/// J
		/// </summary>
		SetLineCap = 74,
		/// <summary>
		/// k
		/// </summary>
		SetCmykFill = 107,
		/// <summary>
		/// K
		/// </summary>
		SetCmykStroke = 75,
		/// <summary>
		/// l
		/// </summary>
		LineTo = 108,
		/// <summary>
		/// m
		/// </summary>
		MoveTo = 109,
		/// <summary>
		/// M
		/// </summary>
		SetMiterLimit = 77,
		/// <summary>
		/// MP
		/// </summary>
		DefineMarkedContent = 19792,
		/// <summary>
		/// n
		/// </summary>
		EndPath = 110,
		/// <summary>
		/// q
		/// </summary>
		SaveGraphicsState = 113,
		/// <summary>
		/// Q
		/// </summary>
		RestoreGraphicsState = 81,
		/// <summary>
		/// re
		/// </summary>
		Rectangle = 29285,
		/// <summary>
		/// rg
		/// </summary>
		SetRgbFill = 29287,
		/// <summary>
		/// RG
		/// </summary>
		SetRgbStroke = 21063,
		/// <summary>
		/// ri
		/// </summary>
		SetRenderingIntent = 29289,
		/// <summary>
		/// s
		/// </summary>
		CloseStroke = 115,
		/// <summary>
		/// S
		/// </summary>
		Stroke = 83,
		/// <summary>
		/// sc
		/// </summary>
		SetFillColor = 29539,
		/// <summary>
		/// SC
		/// </summary>
		SetStrokeColor = 21315,
		/// <summary>
		/// scn
		/// </summary>
		SetFillColorN = 7562094,
		/// <summary>
		/// SCN
		/// </summary>
		SetStrokeColorN = 5456718,
		/// <summary>
		/// sh
		/// </summary>
		SetShading = 29544,
		/// <summary>
		/// T*
		/// </summary>
		MoveStartNextTextLine = 21546,
		/// <summary>
		/// Tc
		/// </summary>
		SetCharacterSpacing = 21603,
		/// <summary>
		/// Td
		/// </summary>
		MoveTextPosition = 21604,
		/// <summary>
		/// TD
		/// </summary>
		MoveTextPositionSetLeading = 21572,
		/// <summary>
		/// Tf
		/// </summary>
		SetTextFontAndSize = 21606,
		/// <summary>
		/// Tj
		/// </summary>
		ShowText = 21610,
		/// <summary>
		/// TJ
		/// </summary>
		ShowText2 = 21578,
		/// <summary>
		/// TL
		/// </summary>
		SetTextLeading = 21580,
		/// <summary>
		/// Tm
		/// </summary>
		SetTextMatrix = 21613,
		/// <summary>
		/// Tr
		/// </summary>
		SetTextRendering = 21618,
		/// <summary>
		/// Ts
		/// </summary>
		SetTextRise = 21619,
		/// <summary>
		/// Tw
		/// </summary>
		SetWordSpacing = 21623,
		/// <summary>
		/// Tz
		/// </summary>
		SetTextHorizontalScaling = 21626,
		/// <summary>
		/// v
		/// </summary>
		VCurveTo = 118,
		/// <summary>
		/// w
		/// </summary>
		SetLineWidth = 119,
		/// <summary>
		/// W
		/// </summary>
		SetClipNonZero = 87,
		/// <summary>
		/// W*
		/// </summary>
		SetClipEvenOdd = 22314,
		/// <summary>
		/// y
		/// </summary>
		YCurveTo = 121,
		/// <summary>
		/// '
		/// </summary>
		ShowText3 = 39,
		/// <summary>
		/// &quot;
		/// </summary>
		ShowText4 = 34,
		Clip1 = SetClipNonZero,
		CloseFillStrokePath = CloseFillNonZeroStroke,
		ClosePath = CloseSubpath,
		CloseStrokePath = CloseStroke,
		CurveTo = CCurveTo,
		CurveTo2 = VCurveTo,
		CurveTo3 = YCurveTo,
		FillPath1 = FillNonZero,
		FillPath2 = FillNonZero2,
		FillStrokePath1 = FillNonZeroStroke,
		NextLineStringDisplay = ShowText3,
		NextLineStringDisplayMinor = ShowText4,
		NonStrokingColorCMYK = SetCmykFill,
		NonStrokingColorGray = SetGrayFill,
		SetDashPattern = SetLineDashPattern,
		StrokePath = Stroke,
		StrokingColorCMYK = SetCmykStroke,
		StrokingColorGray = SetGrayStroke
	}
}
