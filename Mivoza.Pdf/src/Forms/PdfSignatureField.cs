/*
 * Represents a signature form field whose value is a signature dictionary. The public constructor
 * builds a new combined field-and-widget dictionary with a solid 1-point border and then creates
 * the widgets. The internal constructor wraps a parsed dictionary and picks up its lock
 * dictionary. For three recognised SubFilter values it also picks up the existing signature.
 * Setting Signature writes or clears V and then redraws widget 0 through CreateAppearance.
 */
using System;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	public class PdfSignatureField : PdfField
	{
		public PdfSignatureField(string name) : base(name)
		{
			ValidateName(name);
			Type = PdfFieldType.Signature;
			FieldDictionary[PdfNames.FT] = PdfNames.Sig;
			FieldDictionary[PdfNames.T] = new PdfCosString(name);
			FieldDictionary[PdfNames.Type] = PdfNames.Annot;
			FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
			FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[]
			{
				0.0,
				0.0,
				1.0,
				1.0
			});
			FieldDictionary[PdfNames.F] = new PdfCosNumber(4.0);
			PdfCosDictionary pdfCosDictionary = new PdfCosDictionary();
			// Border style S with width 1 gives a solid 1-point border.
			pdfCosDictionary[PdfNames.S] = PdfNames.S;
			pdfCosDictionary[PdfNames.W] = new PdfCosNumber(1.0);
			FieldDictionary[PdfNames.BS] = pdfCosDictionary;
			MergedDictionary = FormFieldHelper.ExpandDottedName(FieldDictionary);
			CreateWidgets();
		}

		internal PdfSignatureField(string fieldName, PdfCosDictionary dictionary, bool hasMergedWidget) : base(fieldName)
		{
			Type = PdfFieldType.Signature;
			FieldDictionary = dictionary;
			PdfCosDictionary pdfCosDictionary = FieldDictionary[PdfNames.Lock] as PdfCosDictionary;
			if (pdfCosDictionary != null)
			{
				lockFieldAction = new PdfSignatureLockFieldAction(pdfCosDictionary);
			}
			if (hasMergedWidget)
			{
				MergedDictionary = FormFieldHelper.ExpandDottedName(FieldDictionary);
			}
			PdfCosDictionary pdfCosDictionary2 = FieldDictionary[PdfNames.V] as PdfCosDictionary;
			if (pdfCosDictionary2 != null)
			{
				string keyValueAsString = pdfCosDictionary2.GetKeyValueAsString(PdfNames.SubFilter, "");
				// Only these three SubFilter values produce a signature object; any other value,
				// or a missing one, leaves Signature null while V stays in the dictionary.
				if (keyValueAsString == "/adbe.pkcs7.detached" || keyValueAsString == "/adbe.pkcs7.sha1" || keyValueAsString == "/ETSI.CAdES.detached")
				{
					signature = new PdfComputedDigitalSignature(pdfCosDictionary2);
				}
			}
			CreateWidgets();
		}

		public PdfBaseDigitalSignature Signature
		{
			get
			{
				return signature;
			}
			set
			{
				signature = value;
				if (signature == null)
				{
					FieldDictionary[PdfNames.V] = null;
				}
				else
				{
					FieldDictionary[PdfNames.V] = signature.SignatureDictionary;
				}
				// The appearance is rebuilt after V changes, so assigning null also clears the
				// widget's normal appearance.
				CreateAppearance();
			}
		}
		public PdfSignatureLockFieldAction LockFieldAction
		{
			get
			{
				return lockFieldAction;
			}
			set
			{
				lockFieldAction = value;
				if (lockFieldAction == null)
				{
					// Assigning null removes the Lock entry from the field dictionary.
					FieldDictionary[PdfNames.Lock] = null;
					return;
				}
				FieldDictionary[PdfNames.Lock] = lockFieldAction.CosDictionary;
			}
		}

		protected internal override void CreateAppearance()
		{
			// The cast expects widget 0 to be a PdfSignatureWidget, and only that first widget
			// gets an appearance.
			PdfSignatureWidget pdfSignatureWidget = Widgets[0] as PdfSignatureWidget;
			if (signature == null)
			{
				pdfSignatureWidget.NormalAppearance = null;
				return;
			}
			pdfSignatureWidget.BuildAppearance();
		}

		private PdfBaseDigitalSignature signature;

		private PdfSignatureLockFieldAction lockFieldAction;
	}
}
