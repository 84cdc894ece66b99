/*
 * Models a text form field: its value in V, its MaxLen limit and its field flags. The public
 * constructor builds a new field-and-widget dictionary with scrolling on, a 1-point solid border
 * and 10-point black Helvetica; the internal constructor wraps a parsed dictionary. The flag
 * properties keep the options consistent, because turning on Multiline, Password, Comb or
 * FileSelect switches off the options that clash with it. Setting the text rebuilds the appearance
 * of every widget, and the FDF and XFDF imports lift ReadOnly while they copy the value.
 */
using System;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	public class PdfTextBoxField : PdfField
	{
		public PdfTextBoxField(string name) : base(name)
		{
			ValidateName(name);
			Type = PdfFieldType.TextBox;
			FieldDictionary[PdfNames.FT] = PdfNames.Tx;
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
			FieldDictionary[PdfNames.T] = new PdfCosString(name);
			PdfCosDictionary pdfCosDictionary = new PdfCosDictionary();
			pdfCosDictionary[PdfNames.S] = PdfNames.S;
			pdfCosDictionary[PdfNames.W] = new PdfCosNumber(1.0);
			FieldDictionary[PdfNames.BS] = pdfCosDictionary;
			Scroll = true;
			ReadOnly = false;
			MergedDictionary = FormFieldHelper.ExpandDottedName(FieldDictionary);
			CreateWidgets();
			// Widget 0 exists only after CreateWidgets, so font and colour are set after it.
			Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10.0);
			Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
		}
		internal PdfTextBoxField(string fieldName, PdfCosDictionary dictionary, bool hasMergedWidget) : base(fieldName)
		{
			Type = PdfFieldType.TextBox;
			FieldDictionary = dictionary;
			if (hasMergedWidget)
			{
				name = fieldName;
				MergedDictionary = FormFieldHelper.ExpandDottedName(FieldDictionary);
				MergedDictionary[PdfNames.Parent] = dictionary[PdfNames.AcroForm];
			}
			CreateWidgets();
		}

		public string Text
		{
			get
			{
				return FieldDictionary.GetString("/V", null);
			}
			set
			{
				SetFieldValue(value);
			}
		}
		public bool Multiline
		{
			get
			{
				// The flag bits follow the PDF text field flags, and the setters clear a bit with
				// its complement; for example, -4097 is ~4096.
				return (Flags & 4096) == 4096;
			}
			set
			{
				int num = Flags;
				if (value)
				{
					num |= 4096;
				}
				else
				{
					num &= -4097;
				}
				Flags = num;
				// Multiline excludes Password and Comb, so both are cleared whenever the flag ends
				// up on.
				if (Multiline)
				{
					Password = false;
					Comb = false;
				}
			}
		}
		public bool Scroll
		{
			get
			{
				// The stored bit means do-not-scroll, so the property is its inverse: a set bit
				// reads false, and setting true clears the bit.
				return (Flags & 8388608) != 8388608;
			}
			set
			{
				int num = Flags;
				if (value)
				{
					num &= -8388609;
				}
				else
				{
					num |= 8388608;
				}
				Flags = num;
			}
		}
		public bool SpellCheck
		{
			get
			{
				// This works the same inverted way as Scroll: a set bit means spell checking is
				// off.
				return (Flags & 4194304) != 4194304;
			}
			set
			{
				int num = Flags;
				if (value)
				{
					num &= -4194305;
				}
				else
				{
					num |= 4194304;
				}
				Flags = num;
			}
		}
		public bool Password
		{
			get
			{
				return (Flags & 8192) == 8192;
			}
			set
			{
				int num = Flags;
				if (value)
				{
					num |= 8192;
				}
				else
				{
					num &= -8193;
				}
				Flags = num;
				if (Password)
				{
					Multiline = false;
					Comb = false;
				}
			}
		}
		public bool Comb
		{
			get
			{
				return (Flags & 16777216) == 16777216;
			}
			set
			{
				int num = Flags;
				if (value)
				{
					num |= 16777216;
				}
				else
				{
					num &= -16777217;
				}
				Flags = num;
				// Turning Comb on clears Multiline and Password; this branch tests the assigned
				// value rather than reading the flag again.
				if (value)
				{
					Multiline = false;
					Password = false;
				}
			}
		}
		public bool FileSelect
		{
			get
			{
				return (Flags & 1048576) == 1048576;
			}
			set
			{
				int num = Flags;
				if (value)
				{
					num |= 1048576;
				}
				else
				{
					num &= -1048577;
				}
				Flags = num;
				// A file-select field gets no spell check, always scrolls, and cannot be Password
				// or Multiline.
				if (FileSelect)
				{
					SpellCheck = false;
					Scroll = true;
					Password = false;
					Multiline = false;
				}
			}
		}
		internal bool RichText
		{
			get
			{
				return (Flags & 33554432) == 33554432;
			}
			set
			{
				int num = Flags;
				if (value)
				{
					num |= 33554432;
				}
				else
				{
					num &= -33554433;
				}
				Flags = num;
			}
		}
		public int MaxLength
		{
			get
			{
				return FieldDictionary.GetInt("/MaxLen", 0);
			}
			set
			{
				// The entry is written only when the value changes, so an unchanged limit adds no
				// entry; a missing MaxLen reads as 0.
				if (MaxLength != value)
				{
					FieldDictionary[PdfNames.MaxLen] = new PdfCosNumber((double)value);
				}
			}
		}

		protected override void SetFieldValue(object value)
		{
			if (value != Value)
			{
				if (value != null)
				{
					FieldDictionary[PdfNames.V] = new PdfCosString(value.ToString());
				}
				else
				{
					FieldDictionary[PdfNames.V] = null;
				}
				// After V changes, every widget redraws so that its appearance shows the new text;
				// an unchanged value skips both steps.
				for (int i = 0; i < Widgets.Count; i++)
				{
					Widgets[i].BuildAppearance();
				}
			}
		}

		internal override void ImportFdf(FdfField source)
		{
			// ReadOnly is lifted for the copy and then restored, so a read-only field still takes
			// imported values.
			bool flag = ReadOnly;
			ReadOnly = false;
			Value = source.Value;
			Text = source.Value;
			ReadOnly = flag;
			base.ImportFdf(source);
			// When FieldFlags is anything other than long.MaxValue, it replaces the five flags
			// outright and the set and clear lists are skipped; long.MaxValue means no full flag
			// set was given.
			if (source.FieldFlags != 9223372036854775807L)
			{
				Multiline = ((source.FieldFlags & 4096L) == 4096L);
				Password = ((source.FieldFlags & 8192L) == 8192L);
				SpellCheck = ((source.FieldFlags & 4194304L) != 4194304L);
				Scroll = ((source.FieldFlags & 8388608L) != 8388608L);
				Comb = ((source.FieldFlags & 16777216L) == 16777216L);
				return;
			}
			// The set and clear flag sets change only the bits they carry.
			if (source.SetFieldFlags != 9223372036854775807L)
			{
				if ((source.SetFieldFlags & 4096L) == 4096L) Multiline = true;
				if ((source.SetFieldFlags & 8192L) == 8192L) Password = true;
				if ((source.SetFieldFlags & 4194304L) == 4194304L) SpellCheck = false;
				if ((source.SetFieldFlags & 8388608L) == 8388608L) Scroll = false;
				if ((source.SetFieldFlags & 16777216L) == 16777216L) Comb = true;
			}
			if (source.ClearFieldFlags != 9223372036854775807L)
			{
				if ((source.ClearFieldFlags & 4096L) == 4096L) Multiline = false;
				if ((source.ClearFieldFlags & 8192L) == 8192L) Password = false;
				if ((source.ClearFieldFlags & 4194304L) == 4194304L) SpellCheck = true;
				if ((source.ClearFieldFlags & 8388608L) == 8388608L) Scroll = true;
				if ((source.ClearFieldFlags & 16777216L) == 16777216L) Comb = false;
			}
		}

		internal override void ImportXfdf(XfdfField source)
		{
			bool flag = ReadOnly;
			ReadOnly = false;
			Value = source.Value;
			Text = source.Value;
			ReadOnly = flag;
		}
	}
}
