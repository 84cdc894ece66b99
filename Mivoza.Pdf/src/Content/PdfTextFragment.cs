using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents a PDF text fragment in the page content stream.
	/// </summary>
	public sealed class PdfTextFragment
	{
		/// <summary>
		/// Every fragment built by the constructor belongs to this container, and StructureElement
		/// walks up from it to find the page.
		/// </summary>
		PdfContentStreamContainer parentContainer;
		string text;
		string postScriptFontName;
		double fontSize;
		double transformedFontSize;
		PdfPoint[] fragmentCorners;
		PdfPoint[] typographicFragmentCorners;
		PdfTextGlyphCollection glyphs;
		PdfPen pen;
		PdfBrush brush;
		PdfFontMetrics fontMetrics;
		int markedContentIdentifier;
		PdfStructureElement structureElement;
		PdfCosDictionary cosFont;
		bool svgMatrixCorrectionFlag;

		internal PdfTextFragment(PdfContentStreamContainer parentContainer)
		{
			// Both corner arrays start with four points so UpdateFragmentCorners can assign by
			// index without allocating; the order is 0 and 3 on the start side, 1 and 2 on the end
			// side.
			this.fragmentCorners = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };
			this.typographicFragmentCorners = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };
			this.svgMatrixCorrectionFlag = false;
			// A value of -1 marks a fragment outside any marked content; StructureElement then
			// falls back to the dictionary form of the parent tree entry.
			this.markedContentIdentifier = -1;
			this.parentContainer = parentContainer;
		}

		/// <summary>
		/// Gets the text content of this fragment.
		/// </summary>
		public string Text
		{
			get { return this.text; }
			internal set { this.text = value; }
		}

		/// <summary>
		/// Gets the PostScript name (style) of the font used for drawing this text fragment.
		/// </summary>
		public string PostScriptFontName
		{
			get { return this.postScriptFontName; }
			internal set { this.postScriptFontName = value; }
		}

		/// <summary>
		/// Gets the friendly name (style) of the font used for drawing this text fragment.
		/// Typically, one will want to use this property instead of PostScriptFontName to get the user-friendly name of the font.
		/// </summary>
		public string FriendlyFontName
		{
			get
			{
				string friendlyFontName = null;
				if (this.postScriptFontName != null)
				{
					friendlyFontName = this.postScriptFontName;

					bool bold = false;
					bool italic = false;
					bool semibold = false;

					// "-BoldOblique" is rewritten before "-Oblique" so that "-BoldItalic" is
					// matched as a whole by the suffix check below.
					if (friendlyFontName.IndexOf("-BoldOblique") != -1)
					{
						friendlyFontName = friendlyFontName.Replace("-BoldOblique", "-BoldItalic");
					}

					if (friendlyFontName.IndexOf("-Oblique") != -1)
					{
						friendlyFontName = friendlyFontName.Replace("-Oblique", "-Italic");
					}

					// The suffix checks run in order, so "X-BoldItalic" gives bold and italic, but
					// "X-Italic-Bold" only strips "-Bold" and keeps "-Italic" inside the name.
					if (friendlyFontName.EndsWith("-BoldItalic"))
					{
						bold = true;
						italic = true;
						friendlyFontName = friendlyFontName.Remove(friendlyFontName.Length - "-BoldItalic".Length);
					}

					if (friendlyFontName.EndsWith("-Bold"))
					{
						bold = true;
						friendlyFontName = friendlyFontName.Remove(friendlyFontName.Length - "-Bold".Length);
					}

					if (friendlyFontName.EndsWith("-SemiBold"))
					{
						semibold = true;
						friendlyFontName = friendlyFontName.Remove(friendlyFontName.Length - "-SemiBold".Length);
					}

					if (friendlyFontName.EndsWith("-Italic"))
					{
						italic = true;
						friendlyFontName = friendlyFontName.Remove(friendlyFontName.Length - "-Italic".Length);
					}

					// For example, "ArialMT-BoldItalic" becomes "Arial/Bold/Italic", and
					// "TimesNewRomanPS-BoldMT" becomes "TimesNewRomanPS/Bold" because "PS" is no
					// longer at the end once "MT" is removed.
					if (friendlyFontName.EndsWith("MT"))
					{
						friendlyFontName = friendlyFontName.Remove(friendlyFontName.Length - 2);
					}

					if (friendlyFontName.EndsWith("PS"))
					{
						friendlyFontName = friendlyFontName.Remove(friendlyFontName.Length - 2);
					}

					// Only the first "MT-" is removed, and three characters are cut at that
					// position.
					int mtIndex = friendlyFontName.IndexOf("MT-");
					if (mtIndex != -1)
					{
						friendlyFontName = friendlyFontName.Remove(mtIndex, 3);
					}

					if (bold)
					{
						friendlyFontName += "/Bold";
					}

					if (semibold)
					{
						friendlyFontName += "/SemiBold";
					}

					if (italic)
					{
						friendlyFontName += "/Italic";
					}
				}

				return friendlyFontName;
			}
		}

		/// <summary>
		/// Gets the font size (in document units)
		/// </summary>
		public double FontSize
		{
			get { return this.fontSize; }
			internal set
			{
				this.fontSize = value;
				// Setting FontSize also resets TransformedFontSize, so a transformed size must be
				// set after FontSize or it is lost.
				this.transformedFontSize = this.fontSize;
			}
		}

		/// <summary>
		/// This property works in specific case only. 
		/// Page content can have an transformation matrix before text operation which may scale the text, 
		/// the property returns the scaled value in this case which may be the value that user expects.
		/// </summary>
		public double TransformedFontSize
		{
			get { return this.transformedFontSize; }
			internal set { this.transformedFontSize = value; }
		}

		/// <summary>
		/// Gets the list of points that represent fragment corners. Points are in device coordiantes.
		/// </summary>
		public PdfPoint[] FragmentCorners
		{
			get { return this.fragmentCorners; }
			internal set { this.fragmentCorners = value; }
		}

		/// <summary>
		/// Gets the list of points that represent typographic fragment corners. Points are in device coordiantes.
		/// Typographic corners are usually calculated from fonts metrics.
		/// </summary>
		public PdfPoint[] TypographicFragmentCorners
		{
			get { return this.typographicFragmentCorners; }
			internal set { this.typographicFragmentCorners = value; }
		}

		/// <summary>
		/// Gets the visual bounds of this text fragment.
		/// </summary>
		public PdfVisualRectangle VisualBounds
		{
			get
			{
				PdfVisualRectangle visualBounds = null;

				if (this.fragmentCorners != null)
				{
					// Corners are read in the order 0, 3, 1, 2, but only the min and max are used,
					// so the order does not affect the result; the rectangle is axis-aligned even
					// for rotated text.
					PdfPoint p0 = this.fragmentCorners[0];
					PdfPoint p1 = this.fragmentCorners[3];
					PdfPoint p2 = this.fragmentCorners[1];
					PdfPoint p3 = this.fragmentCorners[2];

					double left = Math.Min(Math.Min(p0.X, p2.X), Math.Min(p3.X, p1.X));
					double top = Math.Min(Math.Min(p0.Y, p2.Y), Math.Min(p3.Y, p1.Y));
					double right = Math.Max(Math.Max(p0.X, p2.X), Math.Max(p3.X, p1.X));
					double bottom = Math.Max(Math.Max(p0.Y, p2.Y), Math.Max(p3.Y, p1.Y));

					// For example, corners (10,20), (50,20), (50,32), (10,32) give left 10, top
					// 20, width 40 and height 12.
					visualBounds = new PdfVisualRectangle(left, top, right - left, bottom - top);
				}

				return visualBounds;
			}
		}

		/// <summary>
		/// Gets the visual bounds of this text fragment typographic bonds.
		/// Typographic bonds are the bonds around the line of text that take into account text descender which some text has, e.g. letter p
		/// </summary>
		public PdfVisualRectangle TypographicVisualBounds
		{
			get
			{
				PdfVisualRectangle visualBounds = null;

				if (this.typographicFragmentCorners != null)
				{
					PdfPoint p0 = this.typographicFragmentCorners[0];
					PdfPoint p1 = this.typographicFragmentCorners[3];
					PdfPoint p2 = this.typographicFragmentCorners[1];
					PdfPoint p3 = this.typographicFragmentCorners[2];

					double left = Math.Min(Math.Min(p0.X, p2.X), Math.Min(p3.X, p1.X));
					double top = Math.Min(Math.Min(p0.Y, p2.Y), Math.Min(p3.Y, p1.Y));
					double right = Math.Max(Math.Max(p0.X, p2.X), Math.Max(p3.X, p1.X));
					double bottom = Math.Max(Math.Max(p0.Y, p2.Y), Math.Max(p3.Y, p1.Y));

					visualBounds = new PdfVisualRectangle(left, top, right - left, bottom - top);
				}

				return visualBounds;
			}
		}

		/// <summary>
		/// Gets the list of glyphs that comprise this text fragment.
		/// </summary>
		public PdfTextGlyphCollection Glyphs
		{
			get { return this.glyphs; }
			internal set
			{
				// Text is rebuilt from the glyphs, so assigning Glyphs overwrites any Text set
				// earlier; a null collection throws here.
				this.glyphs = value;

				var tempValue = new System.Text.StringBuilder();
				for (int i = 0; i < this.glyphs.Count; ++i)
				{
					tempValue.Append(this.glyphs[i].Text);
				}

				this.text = tempValue.ToString();
			}
		}

		/// <summary>
		/// Gets the pen used for drawing the outlined text.
		/// </summary>
		public PdfPen Pen
		{
			get { return this.pen; }
			internal set { this.pen = value; }
		}

		/// <summary>
		/// Gets the brush used for drawing the filled text.
		/// </summary>
		public PdfBrush Brush
		{
			get { return this.brush; }
			internal set { this.brush = value; }
		}

		/// <summary>
		/// Gets the font metrics used by this text fragment.
		/// </summary>
		public PdfFontMetrics FontMetrics
		{
			get { return this.fontMetrics; }
			internal set { this.fontMetrics = value; }
		}

		/// <summary>
		/// Gets a value that indicates if this text fragment belongs to marked content group of items.
		/// </summary>
		public int MarkedContentIdentifier
		{
			get { return this.markedContentIdentifier; }
			internal set { this.markedContentIdentifier = value; }
		}

		/// <summary>
		/// Gets the structure element that contains this text fragment in its content.
		/// </summary>
		public PdfStructureElement StructureElement
		{
			get
			{
				// The lookup is cached only once it finds an element; a null result is recomputed
				// on every call.
				if (this.structureElement == null)
				{
					if (this.parentContainer != null)
					{
						PdfContentStreamContainer rootContainer = this.parentContainer;
						while (rootContainer.LinkedContainer != null)
						{
							rootContainer = rootContainer.LinkedContainer;
						}

						// This assumes the root container is a PdfPage; any other root gives a
						// null page and the next line throws.
						PdfPage page = rootContainer as PdfPage;

						PdfStructureTree structureTree = page.Document.StructureTree;
						if (structureTree != null)
						{
							int structureParentsEntry = this.parentContainer.StructureParent;
							PdfNumberTree structureParentsTree = structureTree.ParentTree;
							if (structureParentsTree != null)
							{
								// Here -1 means the container has no StructParents entry, so there
								// is no lookup.
								if (structureParentsEntry != -1)
								{
									PdfCosObject structureParentObject = structureParentsTree.Find(structureParentsEntry);

									PdfCosDictionary structureParentObjectDict = structureParentObject as PdfCosDictionary;
									PdfCosArray structureParentObjectArray = structureParentObject as PdfCosArray;

									if (structureParentObjectArray != null)
									{
										// For an array entry, the marked content identifier
										// indexes the array; an identifier outside the array
										// leaves the dictionary null, so the result is null.
										if (this.markedContentIdentifier >= 0 && this.markedContentIdentifier < structureParentObjectArray.Length)
										{
											structureParentObjectDict = structureParentObjectArray[this.markedContentIdentifier] as PdfCosDictionary;
										}
									}

									if (structureParentObjectDict != null)
									{
										page.Document.StructureElements.TryGetValue(structureParentObjectDict, out this.structureElement);
									}
								}
							}
						}
					}
				}

				return this.structureElement;
			}
		}

		internal PdfCosDictionary Font
		{
			get { return this.cosFont; }
			set { this.cosFont = value; }
		}

		internal bool SVGTextMatrixCorrectionFlag
		{
			get { return this.svgMatrixCorrectionFlag; }
			set { this.svgMatrixCorrectionFlag = value; }
		}

		/// <summary>
		/// Returns a text fragment as a string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this.text;
		}

		/// <summary>
		/// Returns embedded font data (if any).
		/// </summary>
		/// <returns></returns>
		public byte[] GetEmbeddedFontData()
		{
			byte[] fontData = null;

			// Font must be set before this is called; a null dictionary throws on the indexer. For
			// composite fonts, the first descendant font carries the descriptor.
			PdfCosDictionary fontDict = this.cosFont;
			PdfCosArray descendantFonts = fontDict[PdfNames.DescendantFonts] as PdfCosArray;
			if (descendantFonts != null && descendantFonts.Length > 0)
			{
				fontDict = descendantFonts[0] as PdfCosDictionary;
			}

			if (fontDict != null)
			{
				PdfCosDictionary fontDescriptor = fontDict[PdfNames.FontDescriptor] as PdfCosDictionary;
				if (fontDescriptor != null)
				{
					// FontFile, FontFile2 and FontFile3 are tried in that order, and the first
					// stream present is returned.
					PdfCosStream fontFileStreamObject = fontDescriptor[PdfNames.FontFile] as PdfCosStream;

					if (fontFileStreamObject == null)
					{
						fontFileStreamObject = fontDescriptor[PdfNames.FontFile2] as PdfCosStream;

						if (fontFileStreamObject == null)
						{
							fontFileStreamObject = fontDescriptor[PdfNames.FontFile3] as PdfCosStream;
						}
					}

					if (fontFileStreamObject != null)
					{
						PdfStream fontFileStream = fontFileStreamObject.DecodedStream;
						fontData = new byte[fontFileStream.Length];
						// A single Read is assumed to fill the buffer, and the position is rewound
						// so the shared decoded stream can be read again.
						int bytesRead = fontFileStream.Read(fontData, 0, fontData.Length);
						fontFileStream.Position = 0;
					}
				}
			}

			return fontData;
		}

		/// <summary>
		/// Position is clamped to 0 and count to the end of the glyphs; when the range covers every
		/// glyph, the same instance is returned instead of a copy.
		/// </summary>
		internal PdfTextFragment CreateSubFragment(int position, int count)
		{
			if (position < 0)
			{
				position = 0;
			}

			if (position + count > this.glyphs.Count)
			{
				count = this.glyphs.Count - position;
			}

			if (position == 0 && count == this.glyphs.Count)
			{
				return this;
			}

			PdfTextFragment newFragment = new PdfTextFragment(this.parentContainer);
			// Only the font name, size, pen and brush are copied; metrics, the marked content
			// identifier, Font and the correction flag keep their defaults on the new fragment.
			newFragment.PostScriptFontName = this.postScriptFontName;
			newFragment.FontSize = this.fontSize;
			newFragment.Pen = this.pen;
			newFragment.Brush = this.brush;

			List<PdfTextGlyph> newFragmentGlyphs = new List<PdfTextGlyph>();
			for (int i = position; i < position + count; ++i)
			{
				newFragmentGlyphs.Add(this.glyphs[i]);
			}

			newFragment.Glyphs = new PdfTextGlyphCollection(newFragmentGlyphs);
			newFragment.UpdateFragmentCorners();
			return newFragment;
		}

		internal void UpdateFragmentCorners()
		{
			if (this.glyphs.Count > 0)
			{
				// With the correction flag set, the glyph order runs opposite to the drawing
				// direction, so the last glyph provides the leading corners 0 and 1 and the first
				// glyph provides 2 and 3.
				if (this.svgMatrixCorrectionFlag)
				{
					// Corner points are copied from the glyph arrays into this fragment's own
					// arrays, which are never replaced here.
					this.fragmentCorners[0] = this.glyphs[this.glyphs.Count - 1].GlyphCorners[0];
					this.fragmentCorners[1] = this.glyphs[this.glyphs.Count - 1].GlyphCorners[1];
					this.fragmentCorners[2] = this.glyphs[0].GlyphCorners[2];
					this.fragmentCorners[3] = this.glyphs[0].GlyphCorners[3];

					this.typographicFragmentCorners[0] = this.glyphs[this.glyphs.Count - 1].TypographicGlyphCorners[0];
					this.typographicFragmentCorners[1] = this.glyphs[this.glyphs.Count - 1].TypographicGlyphCorners[1];
					this.typographicFragmentCorners[2] = this.glyphs[0].TypographicGlyphCorners[2];
					this.typographicFragmentCorners[3] = this.glyphs[0].TypographicGlyphCorners[3];
				}
				else
				{
					this.fragmentCorners[0] = this.glyphs[0].GlyphCorners[0];
					this.fragmentCorners[1] = this.glyphs[this.glyphs.Count - 1].GlyphCorners[1];
					this.fragmentCorners[2] = this.glyphs[this.glyphs.Count - 1].GlyphCorners[2];
					this.fragmentCorners[3] = this.glyphs[0].GlyphCorners[3];

					this.typographicFragmentCorners[0] = this.glyphs[0].TypographicGlyphCorners[0];
					this.typographicFragmentCorners[1] = this.glyphs[this.glyphs.Count - 1].TypographicGlyphCorners[1];
					this.typographicFragmentCorners[2] = this.glyphs[this.glyphs.Count - 1].TypographicGlyphCorners[2];
					this.typographicFragmentCorners[3] = this.glyphs[0].TypographicGlyphCorners[3];
				}
			}
			else
			{
				// A fragment with no glyphs collapses to the origin, so its bounds become a
				// zero-size rectangle at (0,0).
				this.fragmentCorners[0] = new PdfPoint(0, 0);
				this.fragmentCorners[1] = new PdfPoint(0, 0);
				this.fragmentCorners[2] = new PdfPoint(0, 0);
				this.fragmentCorners[3] = new PdfPoint(0, 0);

				this.typographicFragmentCorners[0] = new PdfPoint(0, 0);
				this.typographicFragmentCorners[1] = new PdfPoint(0, 0);
				this.typographicFragmentCorners[2] = new PdfPoint(0, 0);
				this.typographicFragmentCorners[3] = new PdfPoint(0, 0);
			}
		}
	}
}
