namespace Mivoza.Pdf.Standards
{
	/// <summary>
	/// Specifies PDF/A errors.
	/// </summary>
	public enum PdfAError
	{
		/// <summary>
		/// Invalid PDF/A document.
		/// </summary>
		InvalidPdfADocument,
		/// <summary>
		/// Document attachments are not allowed.
		/// </summary>
		DocumentAttachmentsAreNotAllowed,
		/// <summary>
		/// Optional content is not allowed.
		/// </summary>
		OptionalContentIsNotAllowed,
		/// <summary>
		/// Document additional actions are not allowed.
		/// </summary>
		DocumentAdditionalActionsAreNotAllowed,
		/// <summary>
		/// Document OpenAction type is not allowed.
		/// </summary>
		DocumentOpenActionTypeIsNotAllowed,
		/// <summary>
		/// Document metadata is missing.
		/// </summary>
		DocumentMetadataIsMissing,
		/// <summary>
		/// Document acro form NeedAppearances key is not allowed.
		/// </summary>
		DocumentAcroFormNeedAppearancesKeyIsNotAllowed,
		/// <summary>
		/// Field widget action is not allowed.
		/// </summary>
		FieldWidgetActionIsNotAllowed,
		/// <summary>
		/// Field widget additional actions are not allowed.
		/// </summary>
		FieldWidgetAdditionalActionsAreNotAllowed,
		/// <summary>
		/// Field widget appearance is missing.
		/// </summary>
		FieldWidgetAppearanceIsMissing,
		/// <summary>
		/// Field additional actions are not allowed.
		/// </summary>
		FieldAdditionalActionsAreNotAllowed,
		/// <summary>
		/// Annotation type is not allowed. This member has no explicit value, so its number comes
		/// from its position. Inserting or reordering members above it shifts it and every later
		/// error code.
		/// </summary>
		AnnotationTypeIsNotAllowed,
		/// <summary>
		/// Annotation additional actions are not allowed.
		/// </summary>
		AnnotationAdditionalActionsAreNotAllowed,
		/// <summary>
		/// Annotation opacity is not allowed.
		/// </summary>
		AnnotationOpacityIsNotAllowed,
		/// <summary>
		/// Annotation F key is missing.
		/// </summary>
		AnnotationFKeyIsMissing,
		/// <summary>
		/// Annotation is not visible.
		/// </summary>
		AnnotationIsNotVisible,
		/// <summary>
		/// Annotation is hidden.
		/// </summary>
		AnnotationIsHidden,
		/// <summary>
		/// Annotation is not printable.
		/// </summary>
		AnnotationIsNotPrintable,
		/// <summary>
		/// Text annotation can be zoomed.
		/// </summary>
		TextAnnotationCanBeZoomed,
		/// <summary>
		/// Text annotation can be rotated.
		/// </summary>
		TextAnnotationCanBeRotated,
		/// <summary>
		/// Annotation color is not RGB.
		/// </summary>
		AnnotationColorIsNotRgb,
		/// <summary>
		/// Annotation interior color is not RGB.
		/// </summary>
		AnnotationInteriorColorIsNotRgb,
		/// <summary>
		/// Annotation normal appearance is missing.
		/// </summary>
		AnnotationNormalAppearanceIsMissing,
		/// <summary>
		/// Annotation appearances are not allowed.
		/// </summary>
		AnnotationAppearancesAreNotAllowed,
		/// <summary>
		/// Annotation appearance is invalid.
		/// </summary>
		AnnotationAppearanceIsInvalid,
		/// <summary>
		/// Annotation action type is not allowed.
		/// </summary>
		AnnotationActionTypeIsNotAllowed,
		/// <summary>
		/// XObject soft mask is not allowed.
		/// </summary>
		XObjectSoftMaskIsNotAllowed,
		/// <summary>
		/// XObject transparency group is not allowed.
		/// </summary>
		XObjectTransparencyGroupIsNotAllowed,
		/// <summary>
		/// Extended graphic state soft mask is not allowed.
		/// </summary>
		ExtendedGraphicStateSoftMaskIsNotAllowed,
		/// <summary>
		/// Extended graphic state blend mode is not allowed.
		/// </summary>
		ExtendedGraphicStateBlendModeIsNotAllowed,
		/// <summary>
		/// Extended graphic state alpha channel is not allowed.
		/// </summary>
		ExtendedGraphicStateAlphaChannelIsNotAllowed,
		/// <summary>
		/// Extended graphic state TR key is not allowed.
		/// </summary>
		ExtendedGraphicStateTRKeyIsNotAllowed,
		/// <summary>
		/// Extended graphic state TR2 key is not allowed.
		/// </summary>
		ExtendedGraphicStateTR2KeyIsNotAllowed,
		/// <summary>
		/// Extended graphic state rendering intent is not allowed.
		/// </summary>
		ExtendedGraphicStateRenderingIntentIsNotAllowed,
		/// <summary>
		/// Image alternates key is not allowed.
		/// </summary>
		ImageAlternatesKeyIsNotAllowed,
		/// <summary>
		/// Image OPI key is not allowed.
		/// </summary>
		ImageOPIKeyIsNotAllowed,
		/// <summary>
		/// Image interpolate key is not allowed.
		/// </summary>
		ImageInterpolateKeyIsNotAllowed,
		/// <summary>
		/// Image rendering intent is not allowed.
		/// </summary>
		ImageRenderingIntentIsNotAllowed,
		/// <summary>
		/// XObject OPI key is not allowed.
		/// </summary>
		XObjectOPIKeyIsNotAllowed,
		/// <summary>
		/// XObject subtype2 key is not allowed.
		/// </summary>
		XObjectSubtype2KeyIsNotAllowed,
		/// <summary>
		/// XObject PS key is not allowed.
		/// </summary>
		XObjectPSKeyIsNotAllowed,
		/// <summary>
		/// XObject Ref key is not allowed.
		/// </summary>
		XObjectRefKeyIsNotAllowed,
		/// <summary>
		/// PostScript form XObject is not allowed.
		/// </summary>
		PostScriptFormXObjectIsNotAllowed,
		/// <summary>
		/// Standard PDF font is not allowed.
		/// </summary>
		StandardPdfFontIsNotAllowed,
		/// <summary>
		/// Type 1 font is not embedded.
		/// </summary>
		Type1FontIsNotEmbedded,
		/// <summary>
		/// TrueType font is not embedded.
		/// </summary>
		TrueTypeFontIsNotEmbedded,
		/// <summary>
		/// Type 0 font is not embedded.
		/// </summary>
		Type0FontIsNotEmbedded,
		/// <summary>
		/// RGB, CMYK mix is not allowed.
		/// </summary>
		RgbCmykMixIsNotAllowed,
		/// <summary>
		/// RGB output profile does not match the documents.
		/// </summary>
		RgbOutputProfileDoesNotMatchDocumentContent,
		/// <summary>
		/// CMYK output profile does not match the documents.
		/// </summary>
		CmykOutputProfileDoesNotMatchDocumentContent
	}
}
