/*
 * Wraps a signature field lock dictionary, which lists the fields that signing locks. A new
 * instance starts as type SigFieldLock with Action All. The internal constructor adopts an
 * existing dictionary. The properties read and write that dictionary directly, so changes made
 * through them alter the same object a field stores under Lock.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
	public class PdfSignatureLockFieldAction
	{
		public PdfSignatureLockFieldAction() : this(new PdfCosDictionaryContainer())
		{
			dictionary[PdfNames.Type] = PdfNames.SigFieldLock;
			dictionary[PdfNames.Action] = PdfNames.All;
		}

		internal PdfSignatureLockFieldAction(PdfCosDictionary dictionary)
		{
			this.dictionary = dictionary;
		}

		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return dictionary;
			}
		}
		public PdfSignatureLockType SignatureLockType
		{
			get
			{
				// A missing or unrecognised Action value reads as All.
				PdfSignatureLockType result = PdfSignatureLockType.All;
				string text = dictionary.GetString("/Action", "/All");
				if (text == "/All")
				{
					result = PdfSignatureLockType.All;
				}
				else if (text == "/Exclude")
				{
					result = PdfSignatureLockType.Exclude;
				}
				else if (text == "/Include")
				{
					result = PdfSignatureLockType.Include;
				}
				return result;
			}
			set
			{
				// The enum name becomes the PDF name, so Exclude writes /Exclude, which the getter
				// reads back.
				dictionary[PdfNames.Action] = new PdfCosName("/" + value.ToString());
			}
		}

		public string[] Fields
		{
			get
			{
				// Returns an empty array, not null, when Fields is absent; in the setter, null
				// removes the entry.
				List<string> list = new List<string>();
				PdfCosArray pdfCosArray = dictionary[PdfNames.Fields] as PdfCosArray;
				if (pdfCosArray != null)
				{
					for (int i = 0; i < pdfCosArray.Length; i++)
					{
						list.Add(pdfCosArray.GetElementAsString(i));
					}
				}
				return list.ToArray();
			}
			set
			{
				if (value == null)
				{
					dictionary[PdfNames.Fields] = null;
					return;
				}
				PdfCosArray pdfCosArray = new PdfCosArray();
				for (int i = 0; i < value.Length; i++)
				{
					pdfCosArray.Add(new PdfCosString(value[i]));
				}
				dictionary[PdfNames.Fields] = pdfCosArray;
			}
		}

		private PdfCosDictionary dictionary;
	}
}
