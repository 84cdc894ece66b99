/*
 * Converts points and rectangles between PDF page space and a visual space that, on an unrotated
 * page, starts at the crop box's top-left corner with y growing downward. EmbedFonts walks a
 * resource dictionary and the Form XObjects below it, writing font files, CIDSet and ToUnicode
 * streams for fonts that have a pending font program. MergeResources combines two resource
 * dictionaries. GetInheritedAttribute and GetCropBox read values inherited through the page tree's
 * Parent chain.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class PageSpaceHelper
	{
		#region DriveDesigner

        public PageSpaceHelper()
        {
        }

		#endregion


		#region Static Methods

		static internal PdfPoint PageToVisual(PdfPoint source, PdfPage page)
		{
			// With no crop box the media box is used, because PDF defines the crop box to default
			// to it.
			PdfStandardRectangle cropBox = page.CropBox;
			if (cropBox == null)
			{
				cropBox = page.MediaBox;
			}
			// The point is copied because the overload below overwrites the coordinates of the
			// point it receives.
			PdfPoint point = new PdfPoint(source.X, source.Y);
			PageToVisual(point, cropBox.LLX, cropBox.LLY, cropBox.URX, cropBox.URY, page.Rotation);
			return point;
		}


		static internal void PageToVisual(PdfPoint point, double llx, double lly, double urx, double ury, int rotation)
		{
			double x = 0.0;
			double y = 0.0;
			// Each rotation and its negative counterpart map the same way, and any other value
			// leaves both coordinates at 0. Example: at rotation 0 with box (0, 0, 612, 792), page
			// point (100, 700) becomes visual (100, 92).
			switch (rotation)
			{
				case -270:
				case 90:
					// At 90 degrees the axes swap, so page point (100, 700) in box (0, 0, 612,
					// 792) becomes (700, 100).
					x = point.Y - lly;
					y = point.X - llx;
					break;

				case -180:
				case 180:
					x = urx - point.X;
					y = point.Y - lly;
					break;

				case -90:
				case 270:
					x = ury - point.Y;
					y = urx - point.X;
					break;

				case 0:
					x = point.X - llx;
					y = ury - point.Y;
					break;
			}

			point.X = x;
			point.Y = y;
		}


		static internal PdfPoint VisualToPage(PdfPoint point, PdfPage page)
		{
			PdfStandardRectangle cropBox = page.CropBox;
			if (cropBox == null)
			{
				cropBox = page.MediaBox;
			}

			double llx = cropBox.LLX;
			double lly = cropBox.LLY;
			double urx = cropBox.URX;
			double ury = cropBox.URY;
			int rotation = page.Rotation;

			return VisualToPage(point, llx, lly, urx, ury, rotation);
		}


		/// <summary>
		/// Reverses PageToVisual for the same box and rotation and returns a new point. At rotation
		/// 0, visual (100, 92) in box (0, 0, 612, 792) gives back (100, 700).
		/// </summary>
		static internal PdfPoint VisualToPage(PdfPoint point, double llx, double lly, double urx, double ury, int rotation)
		{
			double x = 0d;
			double y = 0d;
			switch (rotation)
			{
				case -270:
				case 90:
					x = llx + point.Y;
					y = lly + point.X;
					break;

				case -180:
				case 180:
					x = urx - point.X;
					y = lly + point.Y;
					break;

				case -90:
				case 270:
					x = urx - point.Y;
					y = ury - point.X;
					break;

				case 0:
					x = llx + point.X;
					y = ury - point.Y;
					break;
			}

			return new PdfPoint(x, y);
		}


		/// <summary>
		/// The corners are converted separately and then ordered with Min and Abs, because rotation
		/// can move the page's lower-left corner to any visual corner. At rotation 0 the
		/// upper-right corner has the smaller visual y and becomes the top.
		/// </summary>
		static internal PdfVisualRectangle PageToVisualRectangle(PdfStandardRectangle rectangle, PdfPage page)
		{
			PdfPoint point1 = PageToVisual(rectangle.LL, page);
			PdfPoint point2 = PageToVisual(rectangle.UR, page);

			double left = Math.Min(point1.X, point2.X);
			double top = Math.Min(point1.Y, point2.Y);
			double width = Math.Abs(point2.X - point1.X);
			double height = Math.Abs(point2.Y - point1.Y);

			return new PdfVisualRectangle(left, top, width, height);
		}


		static internal PdfStandardRectangle VisualToPageRectangle(PdfVisualRectangle rectangle, PdfPage page)
		{
			PdfPoint point = VisualToPage(new PdfPoint(rectangle.Left, rectangle.Top), page);
			PdfPoint point2 = VisualToPage(new PdfPoint(rectangle.Left + rectangle.Width, rectangle.Top + rectangle.Height), page);

			// The constructor normalizes the corners, so the lower-left value never exceeds the
			// upper-right one.
			return new PdfStandardRectangle(point.X, point.Y, point2.X, point2.Y);
		}


		/// <summary>
		/// visited records each resource dictionary already handled. A dictionary reached through
		/// several forms, or through a form that refers back to it, is processed once, which also
		/// ends the recursion.
		/// </summary>
		static internal void EmbedFonts(PdfCosDictionary resources, Dictionary<PdfCosDictionary, PdfCosDictionary> visited, int saveId)
		{
			if (visited.ContainsKey(resources))
			{
				return;
			}

			visited[resources] = resources;

			PdfCosDictionary font = resources[PdfNames.Font] as PdfCosDictionary;
			if (font != null)
			{
				foreach (string key in font.Keys)
				{
					PdfCosName name = PdfNames.GetMatchingName(key);
					PdfCosDictionary fontDictionary = font[name] as PdfCosDictionary;
					if (fontDictionary != null)
					{
						PendingFontProgram settings = fontDictionary[PrivateNames.FontProgram] as PendingFontProgram;
						if (settings != null)
						{
							PdfCosNumber number = fontDictionary[PrivateNames.SaveId] as PdfCosNumber;
							// A font already stamped with this saveId was written earlier in this
							// save and is skipped.
							if ((number != null) && (number.Value == saveId))
							{
								continue;
							}

							OtfFont otfFont = settings.FontProgram as OtfFont;

							// Only Identity-H encoded fonts receive a ToUnicode stream.
							if (fontDictionary.GetString("/Encoding", "") == "/Identity-H")
							{
								fontDictionary["/ToUnicode"] = otfFont.CreateToUnicodeStream();
							}

							if (otfFont.Embedded)
							{
								PdfBlockStream cidSetData = new PdfBlockStream();
								PdfBlockStream fontData = otfFont.CreateSubsetFontStream(cidSetData);

								bool isSubset = otfFont.SubsetBuildFlag;

								string baseFont = fontDictionary.GetString("/BaseFont", "");
								// A subset-tagged name on a font that is not subset loses its tag.
								// For example, Substring(8) drops "/ABCDEF+" from "/ABCDEF+Name",
								// and the slash is put back to give "/Name".
								if (!isSubset && (baseFont.IndexOf("+") != -1))
								{
									baseFont = "/" + baseFont.Substring(8);
									fontDictionary[PdfNames.BaseFont] = new PdfCosName(baseFont);
								}

								PdfCosDictionary fontDescriptor = fontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
								if (fontDescriptor == null)
								{
									// Type0 fonts keep their descriptor on the first descendant
									// font.
									PdfCosArray array = fontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
									if (array != null)
									{
										PdfCosDictionary descendantFont = array[0] as PdfCosDictionary;
										if (descendantFont != null)
										{
											fontDescriptor = descendantFont[PdfNames.FontDescriptor] as PdfCosDictionary;
										}
									}
								}

								if (fontDescriptor != null)
								{
									fontDescriptor[PdfNames.FontName] = new PdfCosName(baseFont);

									// Length1 records the program's length before compression, as
									// PDF requires for FontFile2.
									PdfCosStream fontFile = new PdfCosStream();
									fontFile.InternalStream = Filter.Compress(fontData);
									fontFile[PdfNames.Filter] = PdfNames.FlateDecode;
									fontFile[PdfNames.Length1] = new PdfCosNumber(fontData.Length);
									fontDescriptor[PdfNames.FontFile2] = fontFile;

									// A CIDSet is written only when subsetting produced data for
									// it.
									if (cidSetData.Length > 0L)
									{
										PdfCosStream cidSet = new PdfCosStream();
										cidSet.InternalStream = Filter.Compress(cidSetData);
										cidSet[PdfNames.Filter] = PdfNames.FlateDecode;
										fontDescriptor[PdfNames.CIDSet] = cidSet;
									}
								}

								// The stamp marks this font as handled for saveId, so a later
								// visit in the same save skips it.
								fontDictionary[PrivateNames.SaveId] = new PdfCosNumber(saveId);
							}
						}
					}
				}
			}

			PdfCosDictionary xObject = resources[PdfNames.XObject] as PdfCosDictionary;
			if (xObject != null)
			{			
				string[] keys = xObject.Keys;
				PdfCosName xObjectName = null;
				// Only Form XObjects carry their own resources, so other XObject kinds are passed
				// over.
				for (int i = 0; i < keys.Length; i++)
				{
					xObjectName = PdfNames.GetMatchingName(keys[i]);

					PdfCosDictionary formObject = xObject[xObjectName] as PdfCosDictionary;
					if (formObject != null && formObject.GetString("/Subtype", "") == "/Form")
					{
						PdfCosDictionary formResources = formObject[PdfNames.Resources] as PdfCosDictionary;
						if (formResources != null)
						{
							EmbedFonts(formResources, visited, saveId);
						}
					}
				}
			}
		}


		/// <summary>
		/// The second dictionary's entries are copied after the first's, so a name present in both
		/// keeps the second's value. Only the seven listed categories are carried over, and ProcSet
		/// is set to a fixed array.
		/// </summary>
		static internal PdfCosDictionary MergeResources(PdfCosDictionary firstResources, PdfCosDictionary secondResources)
		{
			PdfCosDictionary dictionary = new PdfCosDictionary();
			MergeResources("/Font", dictionary, firstResources);
			MergeResources("/XObject", dictionary, firstResources);
			MergeResources("/ExtGState", dictionary, firstResources);
			MergeResources("/Shading", dictionary, firstResources);
			MergeResources("/Pattern", dictionary, firstResources);
			MergeResources("/Properties", dictionary, firstResources);
			MergeResources("/ColorSpace", dictionary, firstResources);

			MergeResources("/Font", dictionary, secondResources);
			MergeResources("/XObject", dictionary, secondResources);
			MergeResources("/ExtGState", dictionary, secondResources);
			MergeResources("/Shading", dictionary, secondResources);
			MergeResources("/Pattern", dictionary, secondResources);
			MergeResources("/Properties", dictionary, secondResources);
			MergeResources("/ColorSpace", dictionary, secondResources);
			
			PdfCosArray array = new PdfCosArray();
			array.Add(new PdfCosName("/Pdf"));
			array.Add(new PdfCosName("/Text"));
			array.Add(new PdfCosName("/ImageB"));
			array.Add(new PdfCosName("/ImageC"));			
			
			dictionary["/ProcSet"] = array;

			return dictionary;
		}


		/// <summary>
		/// Copies each entry of one category, such as /Font, from source into the same category of
		/// target, creating that category when target lacks it. Entries with the same name are
		/// overwritten.
		/// </summary>
		static private void MergeResources(string key, PdfCosDictionary target, PdfCosDictionary source)
		{
			if ((source == null) || (source[key] == null))
			{
				return;
			}

			PdfCosName name = PdfNames.GetMatchingName(key);

			PdfCosDictionary dictionary = target[name] as PdfCosDictionary;
			if (dictionary == null)
			{
				dictionary = new PdfCosDictionary();
				target[key] = dictionary;
			}

			source = source[name] as PdfCosDictionary;
			if (source != null)
			{
				foreach (string tempName in source.Keys)
				{
					dictionary[tempName] = source[tempName];
				} 
			}
		}


		/// <summary>
		/// Looks for key on node and then on each Parent in turn; the nearest one that has it wins,
		/// and null comes back when the chain ends. A node whose Parent is itself stops the walk.
		/// Example: a page without /Rotate under a node holding /Rotate 90 yields 90.
		/// </summary>
		static internal PdfCosObject GetInheritedAttribute(PdfCosDictionary node, PdfCosName key)
		{
			PdfCosDictionary dictionary = null;
			PdfCosObject value = node[key];
			if (value == null)
			{
				dictionary = node[PdfNames.Parent] as PdfCosDictionary;
				while (dictionary != null)
				{
					value = dictionary[key];
					if (value != null)
					{
						return value;
					}

					PdfCosDictionary tempPdfCosDictionary = dictionary[PdfNames.Parent] as PdfCosDictionary;
					if (tempPdfCosDictionary == dictionary)
					{
						return null;
					}

					dictionary = tempPdfCosDictionary;
				}
			}

			return value;
		}


		/// <summary>
		/// Falls back to the media box, each looked up through the Parent chain, and returns null
		/// if neither is found.
		/// </summary>
		static internal PdfCosArray GetCropBox(PdfCosDictionary page)
		{
			PdfCosArray array = GetInheritedAttribute(page, PdfNames.CropBox) as PdfCosArray;
			if (array == null)
			{
				return (GetInheritedAttribute(page, PdfNames.MediaBox) as PdfCosArray);
			}

			return array;
		}
		#endregion

	} 
}
