/*
 * Extension methods that turn HTML nodes and CSS-like strings into settings on Mivoza.Pdf flow and
 * formatted objects. Style reads a node's inline style attribute into a map from property to
 * values. The other helpers take such string values and apply them as alignment, brushes, image
 * sizes in millimetres and fonts. Colour, alignment and font lookup go through Utils, and unit
 * conversion goes through PDFPaperDimension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Cyrinor.HtmlToPDF;
using System.Net;
using HtmlAgilityPack;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.FlowDocument;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Cyrinor.HtmlToPDF
{
	internal static class HtmlNodeEx
	{
		/// <summary>
		/// Returns true when at least one child is not a "#text" node, so a node with no children
		/// or only text children gives false.
		/// </summary>
		public static bool HasChildNodesValid(this HtmlNode content)
		{
			if (content.ChildNodes.FirstOrDefault(i => i.Name != "#text") == null) return false;

			return true;
		}

		/// <summary>
		/// Parses the inline style into a map from property name to its comma-separated values. For
		/// example, "font-family: 'Noto Sans', Arial; width: 10px" gives font-family → ["Noto
		/// Sans", "Arial"] and width → ["10"]. The cleaning steps write back into the attribute, so
		/// the node itself is changed.
		/// </summary>
		public static Dictionary<string, List<string>> Style(this HtmlNode content)
		{
			var rtn = new Dictionary<string, List<string>>();
			// The attribute name is matched case-insensitively; with no style attribute an empty
			// map is returned.
			var styleAttr = (from a in content.Attributes where a.Name.ToLower() == "style" select a).FirstOrDefault();

			if (styleAttr == null) return rtn;

			if (!styleAttr.Value.EndsWith(";")) styleAttr.Value = styleAttr.Value + ";";

			styleAttr.Value = WebUtility.HtmlDecode(styleAttr.Value);
			styleAttr.Value = Regex.Replace(styleAttr.Value, @"(?<!\"")\/\*.+?\*\/(?!\"")", string.Empty, RegexOptions.Multiline);
			// Removes every "px" anywhere in the text, not only after numbers, so lengths become
			// bare numbers.
			styleAttr.Value = styleAttr.Value.Replace("px", string.Empty);

			// Group 1 is the property name (word characters and hyphens), and group 2 is
			// everything up to the next semicolon.
			Regex r = new Regex("([\\w-]+)\\s*:\\s*([^;]+)");
			var match = r.Match(styleAttr.Value);

			while (match.Success)
			{
				if (match.Groups.Count >= 3)
				{
					string key = match.Groups[1].Value;
					string subValue = match.Groups[2].Value;
					// Values with parentheses, such as function-style colours, are kept whole so
					// the commas inside them are not split.
					if (!subValue.Contains('('))
					{
						var cs = subValue.Split(',');
						for (int j = 0; j < cs.Length; j++)
						{
							cs[j] = cs[j].Trim();
							cs[j] = cs[j].Replace("'", string.Empty);
						}
						// Dictionary.Add throws ArgumentException if the same property appears
						// twice in one style attribute.
						rtn.Add(key.Trim(), cs.ToList());
					}
					else
					{
						//This values are already decoded. 
						rtn.Add(key, new List<string> { subValue.Trim() });
					}
					match = match.NextMatch();
				}
			}
			return rtn;
		}

	}//HtmlNodeEx

	internal static class PdfFlowTableCellEx
	{
		/// <summary>
		/// Null leaves the alignment untouched, an empty string means left, and any value other
		/// than left or right gives Center.
		/// </summary>
		public static void Align(this PdfFlowTableCell content, string align)
		{
			if (align == null) return;
			if (align.Length == 0) align = "left";
			switch (align)
			{
				case "left":
					content.HorizontalAlign = PdfGraphicAlign.Left;
					break;
				case "right":
					content.HorizontalAlign = PdfGraphicAlign.Right;
					break;
				case "center":
				default:
					content.HorizontalAlign = PdfGraphicAlign.Center;
					break;
			}
		}

		public static void Background(this PdfFlowTableCell content, string color)
		{
			if (color == null) return;
			// An empty colour falls back to black; null keeps the current background.
			if (color.Length == 0) color = "black";
			content.Background = new PdfBrush(Utils.ColorKnow(color));
		}

	}//PdfFlowTableCellEx

	internal static class PdfFlowTableImageCellEx
	{
		/// <summary>
		/// Millimetres are converted to PDF points before being set, e.g. 50 mm becomes about
		/// 141.7.
		/// </summary>
		public static void ImageWidthMm(this PdfFlowTableImageCell content, int widthMm) => content.ImageWidth = PDFPaperDimension.MMtoPDFpixel(widthMm);

		public static void ImageHeightMm(this PdfFlowTableImageCell content, int heighMm) => content.ImageHeight = PDFPaperDimension.MMtoPDFpixel(heighMm);
	}

	internal static class PdfFlowTableStringCellEx
	{
		public static void Color(this PdfFlowTableStringCell content, string color)
		{
			if (color == null) return;
			if (color.Length == 0) color = "black";
			content.Color = new PdfBrush(Utils.ColorKnow(color));
		}
	}

	namespace Extension
	{
		internal static class PdfFlowImageContentEx
		{
			public static void ImageWidthMm(this PdfFlowImageContent content, int widthMm)
			{
				content.ImageWidth = PDFPaperDimension.MMtoPDFpixel(widthMm);
			}

			public static void ImageHeightMm(this PdfFlowImageContent content, int heighMm)
			{
				content.ImageHeight = PDFPaperDimension.MMtoPDFpixel(heighMm);
			}

			public static void VerticalAlign(this PdfFlowImageContent content, string align)
			{
				// Null or empty leaves the alignment unchanged; only top, bottom and middle are
				// mapped.
				if (align == null || align.Length == 0) return;
				if (align.Length == 0) align = "left";
				// Horizontal values (left, right, center) leave the vertical alignment as it is.
				switch (align)
				{
					case "top":
						content.VerticalAlign = PdfGraphicAlign.Near;
						break;
					case "bottom":
						content.VerticalAlign = PdfGraphicAlign.Far;
						break;
					case "middle":
						content.VerticalAlign = PdfGraphicAlign.Center;
						break;
				}
			}

			public static void HorizontalAlign(this PdfFlowImageContent content, string align)
			{
				if (align == null) return;
				if (align.Length == 0) align = "left";
				switch (align)
				{
					case "left":
						content.HorizontalAlign = PdfGraphicAlign.Left;
						break;
					case "right":
						content.HorizontalAlign = PdfGraphicAlign.Right;
						break;
					case "center":
					default:
						content.HorizontalAlign = PdfGraphicAlign.Center;
						break;
				}
			}
		}

		internal static class PdfFormattedParagraphEx
		{
			public static void HorizontalAlign(this PdfFormattedParagraph content, string align)
			{
				// The mapping from string to alignment is left entirely to Utils.AlignKnow.
				content.HorizontalAlign = Utils.AlignKnow(align);
			}
		}
	}

	internal static class PdfFormattedTextBlockEx
	{
		public static void TextColor(this PdfFormattedTextBlock content, string color)
		{
			if (color == null) return;
			if (color.Length == 0) color = "black";
			content.TextColor = new PdfBrush(Utils.ColorKnow(color));
		}

		/// <summary>
		/// Missing font, size and weight default to NotoSans-Regular, 12 and normal; underline and
		/// italic are set only by the exact values "underline" and "italic".
		/// </summary>
		public static void Font(this PdfFormattedTextBlock content, string font, string size, string weight, string decoration, string style, Dictionary<string, Stream> fontStreams)
		{
			if (font == null || font.Length == 0) font = "NotoSans-Regular";
			if (size == null || size.Length == 0) size = "12";
			if (weight == null || weight.Length == 0) weight = "normal";

			int xy = 0;
			bool yy = false;

			// A numeric weight counts as bold only above 500 (600 is bold, 500 is not); otherwise
			// only "bold" and "bolder" are bold.
			if (Int32.TryParse(weight, out xy))
			{
				if (xy > 500) yy = true;
			}
			else if (weight == "bold" || weight == "bolder")
			{
				yy = true;
			}

			int xx = 0;

			// Size must be a whole integer. Otherwise "small" becomes 8, "medium" becomes 12 and
			// anything else becomes 14, so "12.5" and "large" both become 14.
			if (!Int32.TryParse(size, out xx))
			{
				if (size == "small") size = "8";
				else if (size == "medium") size = "12";
				else size = "14"; //Set the default font size
			}

			bool udl = false;
			if (decoration == "underline") udl = true;

			bool it = false;
			if (style == "italic") it = true;

			// The bold flag is passed to the font lookup and also set on the resulting font
			// afterwards.
			PdfFont pdffont = Utils.FontKnow(font, double.Parse(size), fontStreams, yy);
			content.Font = pdffont;
			content.Font.Bold = yy;
			content.Font.Underline = udl;
			content.Font.Italic = it;
		}
	}//PdfFormattedTextBlockEx
}
