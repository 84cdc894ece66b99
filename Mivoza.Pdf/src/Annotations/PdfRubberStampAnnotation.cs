/*
 * Models a rubber stamp annotation whose entries (Subtype, Name, Rect, C and opacity) live
 * directly in the annotation dictionary and whose normal appearance is generated by
 * BuildAppearance. The StampName, Opacity, Color and PageRectangle setters call BuildAppearance
 * only when the current name is one that PdfRubberStampAnnotationName.IsValidStampName accepts.
 * Any other name is stored escaped, and whatever appearance already exists is left as it is.
 * BuildAppearance draws the upper-cased name in bold Helvetica into a form XObject sized to the
 * text. It then writes an outer stream that strokes a rounded frame inside the rectangle and
 * scales that text form into it, with an ExtGState when opacity is below 1.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents rubber stamp annotation.
	/// </summary>
	public class PdfRubberStampAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// Creates instance of PdfRubberStampAnnotation class.
		/// </summary>
		public PdfRubberStampAnnotation()
		{
			// The name is set to Draft here, but no appearance is built until one of the
			// rebuilding setters runs.
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Stamp;
			AnnotationDictionary[PdfNames.Name] = PdfNames.Draft;
			// The rectangle is a placeholder of one unit square; BuildAppearance sizes the frame and
			// text from the Rect in force when it runs.
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0.0, 0.0, 1.0, 1.0 });
			// The default colour is the three-component array 1 0 0, which the Color getter reads
			// back as RGB red.
			AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1.0, 0, 0 });
			annotationType = PdfAnnotationType.RubberStamp;
		}

		/// <summary>
		/// A loaded dictionary keeps all of its existing entries; only the local type tag is set.
		/// </summary>
		internal PdfRubberStampAnnotation(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			annotationType = PdfAnnotationType.RubberStamp;
		}

		/// <summary>
		/// Gets or set a name of a supported standard stamp. 
		/// This property can be set to value from <see cref="PdfRubberStampAnnotationName"/> class.
		/// </summary>
		public string StampName
		{
			get
			{
				// The stored name carries its leading slash, which Substring(1) strips. A missing
				// Name falls back to "/", so the result is then an empty string.
				return PdfSyntaxHelper.UnescapeName(AnnotationDictionary.GetString("/Name", "/").Substring(1));
			}
			set
			{
				// Both null and empty are rejected with the same exception type.
				if (value == null || value == "")
				{
					throw new ArgumentNullException("StampName cannot be null or empty.");
				}
				// Assigning the current name again does nothing, so no rebuild happens.
				if (value != this.StampName)
				{
					// Standard names are stored unescaped and immediately get a regenerated
					// appearance.
					if (PdfRubberStampAnnotationName.IsValidStampName(value))
					{
						AnnotationDictionary[PdfNames.Name] = PdfNames.GetMatchingName("/" + value);
						BuildAppearance();
					}
					else
					{
						// A custom name is escaped before being stored, and BuildAppearance is not
						// called, so any earlier appearance stays in place.
						AnnotationDictionary[PdfNames.Name] = PdfNames.GetMatchingName("/" + PdfSyntaxHelper.EscapeName(value));
					}
				}
			}
		}

		/// <summary>
		/// Specifies the opacity value for the annotation when it is not in it is normal state. 
		/// </summary>
		public override double Opacity
		{
			get
			{
				return base.Opacity;
			}
			set
			{
				// An unchanged value skips both the store and the rebuild.
				if (this.Opacity != value)
				{
					base.Opacity = value;
					if (PdfRubberStampAnnotationName.IsValidStampName(this.StampName))
					{
						BuildAppearance();
					}
				}
			}
		}

		/// <summary>
		/// Specifies color of the stamp.
		/// </summary>
		public PdfColor Color
		{
			get
			{
				PdfColor color = null;
				PdfCosArray array = AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (array != null)
				{
					double[] color_components = array.ToArray();
					// The number of components selects the colour type: 1 gives gray, 3 gives RGB
					// and 4 gives CMYK. Any other count yields null.
					switch (color_components.Length)
					{
						case 1:
							color = new PdfGrayColor(color_components[0]);
							break;
						case 3:
							// Each 0–1 component is scaled to a byte with rounding; for example,
							// 0.5 × 255 + 0.5 = 128.0, which becomes 128.
							color = new PdfRgbColor((byte)(color_components[0] * 255 + 0.5), (byte)(color_components[1] * 255 + 0.5), (byte)(color_components[2] * 255 + 0.5));
							break;
						case 4:
							color = new PdfCmykColor(color_components[0], color_components[1], color_components[2], color_components[3]);
							break;
						default:
							break;
					}
				}
				return color;
			}
			set
			{
				if (value != null)
				{
					// Only gray, RGB and CMYK colours are accepted, matching the three cases the
					// getter can read back.
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("Color", "Color must be Gray, RGB or CMYK.");
					}
					double[] color_components = value.Components;
					AnnotationDictionary[PdfNames.C] = new PdfCosArray(color_components);
				}
				else
				{
					// With no colour, BuildAppearance later skips the frame-and-text block and
					// writes only the optional opacity operator.
					AnnotationDictionary[PdfNames.C] = null;
				}
				// Like Opacity and Rect, this setter rebuilds the appearance only for standard
				// names.
				if (PdfRubberStampAnnotationName.IsValidStampName(this.StampName))
				{
					BuildAppearance();
				}
			}
		}

		/// <summary>
		/// Gets or sets the annotation rectangle defining the location of the annotation on the page in default user space units.
		/// </summary>
		internal override PdfStandardRectangle PageRectangle
		{
			get
			{
				return base.PageRectangle;
			}
			set
			{
				// The base rectangle is stored first, because BuildAppearance derives its BBox
				// from PageRectangle.
				base.PageRectangle = value;
				if (PdfRubberStampAnnotationName.IsValidStampName(this.StampName))
				{
					BuildAppearance();
				}
			}
		}

		internal override void BuildAppearance()
		{

			// Marks the appearance as one generated by this class.
			isStandardAppearance = true;

			var stamp_name = this.StampName ?? " ";
			// Create the form xobject holding the stamp text.
			stamp_name = stamp_name.ToUpper();
			var font = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
			// The text form is exactly as wide as the text and as tall as the 10-point font size.
			var form_xobject = new PdfFormXObject(font.GetTextWidth(stamp_name), font.Size);
			var options = new PdfStringAppearanceOptions();
			options.Font = font;
			options.Brush = new PdfBrush(this.Color);
			var layout_options = new PdfStringLayoutOptions();
			// Centring at half the form's width and height, with centre/middle alignment, places
			// the text in the middle of its own form.
			layout_options.X = form_xobject.Width / 2;
			layout_options.Y = form_xobject.Height / 2;
			layout_options.HorizontalAlign = PdfStringHorizontalAlign.Center;
			layout_options.VerticalAlign = PdfStringVerticalAlign.Middle;
			form_xobject.Graphics.DrawString(stamp_name, options, layout_options);
			// The text form is closed before its container is placed in the resources below.
			form_xobject.Graphics.CompressAndClose();

			// Build the appearance stream.
			var appearance_stream = new PdfCosStream();
			appearance_stream[PdfNames.Type] = PdfNames.XObject;
			appearance_stream[PdfNames.Subtype] = PdfNames.Form;
			appearance_stream[PdfNames.FormType] = new PdfCosNumber(1.0);

			var xobjects = new PdfCosDictionary();
			// The key /StampText must match the name used by DrawXObject further down.
			xobjects["/StampText"] = form_xobject.ContentStreamContainer;
			var proc_set = new PdfCosArray();
			proc_set.Add(PdfNames.PDF);
			var resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = proc_set;
			resources[PdfNames.XObject] = xobjects;

			string opacity_operator = "";
			// Only opacities in [0, 1) add an ExtGState. A value of 1, or one outside that range,
			// writes no gs operator.
			if (this.Opacity < 1 && this.Opacity >= 0)
			{
				var extended_state_container = new PdfCosDictionaryContainer();
				extended_state_container[PdfNames.Type] = PdfNames.ExtGState;
				extended_state_container[PdfNames.CA] = new PdfCosNumber(this.Opacity);
				extended_state_container[PdfNames.ca] = new PdfCosNumber(this.Opacity);
				var extended_state = new PdfCosDictionary();
				extended_state["/Opacity"] = extended_state_container;
				resources[PdfNames.ExtGState] = extended_state;
				// The gs operator is written first, so it applies to the frame and the text that
				// follow.
				opacity_operator = "/Opacity gs\r\n";
			}
			appearance_stream[PdfNames.Resources] = resources;
			appearance_stream.InternalStream = new PdfBlockStream();
			PdfTokenWriter.WriteText(appearance_stream.InternalStream, opacity_operator);

			double[] rect = this.PageRectangle.ToArray();
			// The BBox uses absolute width and height, so a rectangle with reversed corners still
			// gives positive sizes.
			double[] bbox = new double[] { 0, 0, Math.Abs(rect[2] - rect[0]), Math.Abs(rect[3] - rect[1]) };
			// Quarter-turn rotations swap width and height; for example, Rect 0 0 200 50 with
			// Rotation 90 gives BBox 0 0 50 200.
			if (Rotation == 90 || Rotation == -90 || Rotation == 270 || Rotation == -270)
			{
				double temp = bbox[2];
				bbox[2] = bbox[3];
				bbox[3] = temp;
			}
			appearance_stream[PdfNames.BBox] = new PdfCosArray(bbox);
			double[] matrix = ContentOperatorWriter.AppearanceMatrix(bbox, Rotation);
			appearance_stream[PdfNames.Matrix] = new PdfCosArray(matrix);

			if (this.Color != null)
			{
				int component_count = this.Color.WriteComponents(doubleBuffer, 0);
				ContentOperatorWriter.SetStrokeColorSpace(appearance_stream.InternalStream, this.Color.ColorSpace.Name);
				ContentOperatorWriter.SetStrokeColor(appearance_stream.InternalStream, this.Color.ColorSpace, doubleBuffer, 0, component_count);
				ContentOperatorWriter.SetFillColorSpace(appearance_stream.InternalStream, this.Color.ColorSpace.Name);
				ContentOperatorWriter.SetFillColor(appearance_stream.InternalStream, this.Color.ColorSpace, doubleBuffer, 0, component_count);
				ContentOperatorWriter.SetLineWidth(appearance_stream.InternalStream, 1);
				// The frame is inset 1 unit with corner radius 5; for a 200×50 box this draws a
				// 198×48 rectangle at (1, 1).
				ContentOperatorWriter.RoundedRectangle(appearance_stream.InternalStream, 1, 1, bbox[2] - 2, bbox[3] - 2, 5, 5, 0);
				ContentOperatorWriter.Stroke(appearance_stream.InternalStream);
				// This matrix maps y to 10 − y for everything drawn after it.
				ContentOperatorWriter.ConcatMatrix(appearance_stream.InternalStream, 1, 0, 0, -1, 0, 10);
				// The horizontal scale is (BBox width − 8) / text width and the vertical scale is
				// BBox height / text height. For a 200×50 box and the 10-unit-high text form, the
				// vertical factor is 5.
				ContentOperatorWriter.DrawXObject(appearance_stream.InternalStream, "/StampText", 4, 0, form_xobject.Width, form_xobject.Height, 0, (bbox[2] - 8) / form_xobject.Width, bbox[3] / form_xobject.Height, 1, 1, false);
				// Compression happens only in the coloured branch, and the Filter entry is set to
				// match it.
				appearance_stream.InternalStream = Filter.FlateEncode(appearance_stream.InternalStream);
				appearance_stream[PdfNames.Filter] = PdfNames.FlateDecode;
			}

			// A new appearance dictionary replaces any earlier AP entry, holding only the normal
			// appearance.
			var appearance_dictionary = new PdfCosDictionary();
			appearance_dictionary[PdfNames.N] = appearance_stream;
			AnnotationDictionary[PdfNames.AP] = appearance_dictionary;
			appearance = new PdfAnnotationAppearance(appearance_stream);
		}
	}
}
