using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.NetStandard
{
	class SvgHelper
	{
		/// <summary>
		/// Resolves a url(#id) or #id reference held in the given attribute to the first element
		/// with that id. The element is searched for only inside "defs" children of the node's
		/// ancestors, nearest ancestor first. The result is null when the attribute is absent or no
		/// match is found.
		/// </summary>
		internal static XmlNode ResolveReference(XmlNode address, XmlName previousAddress)
		{
			XmlNode node = null;
			XmlName xmlName = new XmlName("id");

			//get referenced name value
			string value = null;
			if (address.Attributes.TryGetValue(previousAddress, out value))
			{
				// Strips "url(" and the final character, so the value must end in ")". A bare
				// "url(" shorter than five characters makes Substring throw.
				if (value.StartsWith("url(")) value = value.Substring(4, value.Length-5);
				if (value.StartsWith("#")) value = value.Substring(1);

				// The search starts at the parent, so "defs" that are siblings of the referencing
				// node are found. "defs" inside the node itself are not.
				for (XmlNode parent = address.ParentNode; parent != null; parent = parent.ParentNode)
				{
					for(int i=0; i<parent.ChildNodes.Count; i++)
					{
						if (parent.ChildNodes[i].Name.Value == "defs")
						{
							XmlNode defs = parent.ChildNodes[i];

							for (int j = 0; j < defs.ChildNodes.Count; j++)
							{
								string mid = null;
								defs.ChildNodes[j].Attributes.TryGetValue(xmlName, out mid);

								if (mid == value)
								{
									node = defs.ChildNodes[j];
									break;
								}
							}
						}
					}
					// The break in the inner loop only leaves the "defs" scan, so the scan
					// continues with the remaining siblings. A later "defs" on the same level can
					// overwrite the match.
					if (node != null) break;
				}
			}

			XmlName masAddress = new XmlName("mask");
			// The referencing node's mask and transform are copied onto the shared definition
			// node. This changes the element for every other use of the same id.
			if (node != null && address.Attributes.ContainsKey(masAddress))
			{
				node.Attributes[masAddress] = address.Attributes[masAddress];
			}

			XmlName transformAddress = new XmlName("transform");
			if (node != null && address.Attributes.ContainsKey(transformAddress))
			{
				node.Attributes[transformAddress] = address.Attributes[transformAddress];
			}

			return node;
		}

		/// <summary>
		/// Like AllocateNode, but the match must be named outputMap. It may be a direct child of
		/// any ancestor or a child of a "defs" there. The value is read through GetPresentationValue, so
		/// it can also come from style or CSS.
		/// </summary>
		internal static XmlNode ResolveNamedReference(XmlNode address, XmlName previousAddress, string outputMap)
		{
			XmlNode node = null;
			XmlName xmlName = new XmlName("id");

			//get referenced name value
			string value = GetPresentationValue(address, previousAddress);
			if (!string.IsNullOrEmpty(value))
			{
				if (value.StartsWith("url(")) value = value.Substring(4, value.Length - 5);
				if (value.StartsWith("#")) value = value.Substring(1);

				for (XmlNode parent = address.ParentNode; parent != null; parent = parent.ParentNode)
				{
					for (int i = 0; i < parent.ChildNodes.Count; i++)
					{
						if (parent.ChildNodes[i].Name.Value == outputMap)
						{
							string rrr = null;
							parent.ChildNodes[i].Attributes.TryGetValue(xmlName, out rrr);

							if (rrr == value)
							{
								node = parent.ChildNodes[i];
								break;
							}
						}

						if (parent.ChildNodes[i].Name.Value == "defs")
						{
							XmlNode defs = parent.ChildNodes[i];

							for (int j = 0; j < defs.ChildNodes.Count; j++)
							{
								string mid = null;
								defs.ChildNodes[j].Attributes.TryGetValue(xmlName, out mid);

								if (defs.ChildNodes[j].Name.Value == outputMap)
								{
									if (mid == value)
									{
										node = defs.ChildNodes[j];
										break;
									}
								}
							}
						}
					}
					if (node != null) break;
				}
			}

			return node;
		}

		/// <summary>
		/// Resolves a clip-path reference to a "clipPath" element. The element may be a direct
		/// child of an ancestor or sit inside an ancestor's "defs". The nearest ancestor level
		/// containing a match is used.
		/// </summary>
		internal static XmlNode ResolveClipPath(XmlNode address, XmlName previousAddress)
		{
			XmlNode node = null;
			XmlName xmlName = new XmlName("id");

			//get referenced name value
			string maskValue = null;
			if (address.Attributes.TryGetValue(previousAddress, out maskValue))
			{
				if (maskValue.StartsWith("url(")) maskValue = maskValue.Substring(4, maskValue.Length-5);
				if (maskValue.StartsWith("#")) maskValue = maskValue.Substring(1);

				for (XmlNode parent = address.ParentNode; parent != null; parent = parent.ParentNode)
				{
					for(int i=0; i<parent.ChildNodes.Count; i++)
					{
						if (parent.ChildNodes[i].Name.Value == "clipPath")
						{
							string rrr = null;
							parent.ChildNodes[i].Attributes.TryGetValue(xmlName, out rrr);

							if (rrr == maskValue)
							{
								node = parent.ChildNodes[i];
								break;
							}
						}

						if (parent.ChildNodes[i].Name.Value == "defs")
						{
							XmlNode defs = parent.ChildNodes[i];

							for (int j = 0; j < defs.ChildNodes.Count; j++)
							{
								string mid = null;
								defs.ChildNodes[j].Attributes.TryGetValue(xmlName, out mid);

								if (defs.ChildNodes[j].Name.Value == "clipPath")
								{
									if (mid == maskValue)
									{
										node = defs.ChildNodes[j];
										break;
									}
								}
							}
						}
					}
					if (node != null) break;
				}
			}

			return node;
		}

		/// <summary>
		/// Reads an opacity-like number. "50%" becomes 0.5 and "0.5" stays 0.5. A missing or
		/// unparsable value gives 1. The result is not clamped, so "150%" yields 1.5.
		/// </summary>
		internal static double GetOpacity(XmlNode node, XmlName previousAddress)
		{
			double output = 1;

			string content = GetPresentationValue(node, previousAddress);
			if (!string.IsNullOrEmpty(content))
			{
				double div = 1;
				if (content.EndsWith("%"))
				{
					div = 100;
					content = content.Substring(0, content.Length - 1);
				}

				if (!double.TryParse(content, NumberStyles.Float, CultureInfo.InvariantCulture, out output))
				{
					output = 1;
				}
				else output /= div;
			}

			return output;
		}

		/// <summary>
		/// Loads a PNG or JPEG from a base64 data URI or from a local file. Any other scheme,
		/// including http, yields null.
		/// </summary>
		internal static PdfImage LoadImage(XmlNode node, XmlName previousAddress, string outputMap)
		{
			PdfImage image = null;

			XmlName uriAddress = new XmlName("id");

			string uri = null;
			if (node.Attributes.TryGetValue(previousAddress, out uri))
			{
				// The MIME type in the header decides the decoder. If the header names neither png
				// nor jpg/jpeg, no image is produced.
				if (uri.StartsWith("data"))
				{
					int pos = uri.IndexOf(',');
					if (pos != -1)
					{
						string head = uri.Substring(0, pos);
						string value = uri.Substring(pos+1);

						if (head.IndexOf("base64") != -1)
						{
							// A malformed base64 payload throws FormatException here rather than
							// returning null.
							byte[] data = Convert.FromBase64String(value);
							MemoryStream ms = new MemoryStream(data);

							if (head.IndexOf("image/png") != -1)
							{
								image = new PdfPngImage(ms);
							}
							if (head.IndexOf("image/jpg") != -1 || head.IndexOf("image/jpeg") != -1)
							{
								image = new PdfJpegImage(ms);
							}
						}
					}
				}
				else
				{
					if (!uri.StartsWith("http"))
					{
						// Relative paths are resolved against outputMap by plain concatenation, so
						// outputMap must already end with a separator.
						if (outputMap != null) uri = outputMap + uri;

						// When a base folder is given, the combined path must stay inside it after
						// normalisation, so "../" segments cannot reach files outside. A null base
						// allows any existing path.
						if ((outputMap == null || LiesWithin(outputMap, uri)) && File.Exists(uri))
						{
							byte[] data = File.ReadAllBytes(uri);
							MemoryStream ms = new MemoryStream(data);

							// The file type comes only from the extension, and the comparison is
							// case-sensitive, so ".PNG" loads nothing.
							if (uri.EndsWith(".png"))
							{
								image = new PdfPngImage(ms);
							}
							if (uri.EndsWith(".jpg") || uri.EndsWith(".jpeg"))
							{
								image = new PdfJpegImage(ms);
							}
						}
					}
				}
			}

			if (image != null)
			{
				// A mask is attached only when the mask's first child is an image that decodes to
				// 8-bit, single-component data, which is the form a soft mask accepts. Other masks
				// are ignored.
				XmlNode dataNode = ResolveNamedReference(node, new XmlName("mask"), "mask");
				if (dataNode != null)
				{
					if (dataNode.ChildNodes.Count >0)
					{
						if (dataNode.ChildNodes[0].Name.Value == "image")
						{
							// The recursive call reads the mask image's href under the same
							// attribute name. A mask image that itself has a mask is resolved in
							// turn.
							PdfImage maskImage = LoadImage(dataNode.ChildNodes[0], previousAddress, outputMap);
							if (maskImage != null)
							{
								if (maskImage.BitsPerComponent == 8)
								{
									if (maskImage.ColorSpace.ColorComponentCount == 1)
									{
										image.Mask = new PdfSoftMask(maskImage);
									}
								}
							}
						}
					}
				}
			}

			return image;
		}

		/// <summary>
		/// Returns whether the path normalises to a location under the folder. The comparison
		/// ignores case, and any path exception counts as outside.
		/// </summary>
		private static bool LiesWithin(string folder, string path)
		{
			try
			{
				string root = Path.GetFullPath(folder.Length == 0 ? "." : folder);
				// A trailing separator is appended so that a folder such as "img" does not also
				// match a sibling such as "img2".
				if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
					root += Path.DirectorySeparatorChar;

				string full = Path.GetFullPath(path);
				return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Resolves a gradient reference, searching ancestors and their "defs". When the gradient
		/// inherits through xlink:href, the base gradient is returned, with the referencing
		/// gradient's geometry attributes copied onto it.
		/// </summary>
		internal static XmlNode ResolveGradient(XmlNode address, XmlName previousAddress)
		{
			XmlNode node = null;
			XmlName xmlName = new XmlName("id");

			string value = null;
			if (address.Attributes.TryGetValue(previousAddress, out value))
			{
				if (value.StartsWith("url(")) value = value.Substring(4, value.Length-5);
				if (value.StartsWith("#")) value = value.Substring(1);

				for (XmlNode parent = address.ParentNode; parent != null; parent = parent.ParentNode)
				{
					for(int i=0; i<parent.ChildNodes.Count; i++)
					{
						if (parent.ChildNodes[i].Name.Value == "linearGradient" || parent.ChildNodes[i].Name.Value == "radialGradient")
						{
							string mid = null;
							parent.ChildNodes[i].Attributes.TryGetValue(xmlName, out mid);

							if (mid == value)
							{
								node = parent.ChildNodes[i];
								break;
							}
						}

						if (parent.ChildNodes[i].Name.Value == "defs")
						{
							XmlNode defs = parent.ChildNodes[i];

							for (int j = 0; j < defs.ChildNodes.Count; j++)
							{
								string mid = null;
								defs.ChildNodes[j].Attributes.TryGetValue(xmlName, out mid);

								if (defs.ChildNodes[j].Name.Value == "linearGradient" || defs.ChildNodes[j].Name.Value == "radialGradient")
								{
									if (mid == value)
									{
										node = defs.ChildNodes[j];
										break;
									}
								}
							}
						}
					}
					if (node != null) break;
				}
			}

			//inheritance
			if (node != null)
			{
				XmlName inheritanceName = new XmlName("xlink:href");
				if (node.Attributes.ContainsKey(inheritanceName))
				{
					// Inheritance is followed recursively, so a chain is resolved to its root. A
					// reference cycle recurses without end.
					XmlNode inheritance = ResolveGradient(node, inheritanceName);
					if (inheritance != null)
					{
						CopyAttributes(node, inheritance, new string[] { "gradientUnits", "x1", "y1", "x2", "y2", "cx", "cy", "r", "fx", "fy" });
					}
					// The returned node is the base gradient, so the stops always come from the
					// end of the chain. If the href cannot be resolved, the result is null even
					// though a gradient was found.
					node = inheritance;
				}
			}

			return node;
		}

		/// <summary>
		/// Copies the listed attributes from address onto previousAddress, overwriting existing
		/// ones. Attributes missing on the source are left untouched.
		/// </summary>
		private static void CopyAttributes(XmlNode address, XmlNode previousAddress, string[] outputMap)
		{
			for(int i=0; i<outputMap.Length; i++)
			{
				XmlName address2 = new XmlName(outputMap[i]);
				if (address.Attributes.ContainsKey(address2))
				{
					previousAddress.Attributes[address2] = address.Attributes[address2];
				}
			}
		}

		/// <summary>
		/// Builds a pattern colour for a gradient reference, using the shape's bounds for
		/// bounding-box units. When nothing resolves, containerSet is returned unchanged.
		/// </summary>
		internal static PdfColor CreateGradientColor(XmlNode address, XmlName previousAddress, PdfVisualRectangle outputMap, PdfColor containerSet)
		{
			PdfColor color = containerSet;

			XmlNode node = ResolveGradient(address, previousAddress);
			if (node != null)
			{
				if (node.Name.Value == "linearGradient")
				{
					color = CreateLinearGradient(node, outputMap);
				}
				if (node.Name.Value == "radialGradient")
				{
					color = CreateRadialGradient(node, outputMap);
				}
			}

			return color;
		}

		/// <summary>
		/// Axial gradient. Coordinates default to 0,0 and 1,1. Under objectBoundingBox they map
		/// into the rectangle; for example, on a 100×50 box at (10,20), x2=1 gives 110.
		/// </summary>
		private static PdfColor CreateLinearGradient(XmlNode node, PdfVisualRectangle previousAddress)
		{
			//get gradient coord
			double x1 = GetNumberAttribute(node, new XmlName("x1"), 0);
			double y1 = GetNumberAttribute(node, new XmlName("y1"), 0);
			double x2 = GetNumberAttribute(node, new XmlName("x2"), 1);
			double y2 = GetNumberAttribute(node, new XmlName("y2"), 1);

			string gradientUnits = "objectBoundingBox";
			// TryGetValue sets the out value to null on a miss, so the default has to be
			// reassigned.
			if (!node.Attributes.TryGetValue(new XmlName("gradientUnits"), out gradientUnits)) gradientUnits = "objectBoundingBox";
			if (gradientUnits == "objectBoundingBox")
			{
				x1 = previousAddress.Left + previousAddress.Width * x1;
				y1 = previousAddress.Top + previousAddress.Height * y1;
				x2 = previousAddress.Left + previousAddress.Width * x2;
				y2 = previousAddress.Top + previousAddress.Height * y2;
			}

			//build function
			PdfFunction f = CreateStopsFunction(node);

			// Both ends are extended, so the colours before the first stop and after the last stop
			// continue to the shape's edge.
			return new PdfPatternColor
				(
					new PdfPatternColorSpace
					(
						new PdfShadingPattern
						(
							new PdfAxialShading()
							{
								ExtendStart = true,
								ExtendEnd = true,
								ColorSpace = new PdfRgbColorSpace(),
								Function = f,
								StartPoint = new PdfPoint(x1, y1),
								EndPoint = new PdfPoint(x2, y2)
							}
						)
					)
				);
		}

		private static PdfColor CreateRadialGradient(XmlNode node, PdfVisualRectangle previousAddress)
		{
			//get gradient coord
			double cx = GetNumberAttribute(node, new XmlName("cx"), 0);
			double cy = GetNumberAttribute(node, new XmlName("cy"), 0);
			double r =  GetNumberAttribute(node, new XmlName("r"),  0.5);
			double fx = GetNumberAttribute(node, new XmlName("fx"), cx);
			double fy = GetNumberAttribute(node, new XmlName("fy"), cy);

			string gradientUnits = "objectBoundingBox";
			if (!node.Attributes.TryGetValue(new XmlName("gradientUnits"), out gradientUnits)) gradientUnits = "objectBoundingBox";
			if (gradientUnits == "objectBoundingBox")
			{
				cx = previousAddress.Left + previousAddress.Width * cx;
				cy = previousAddress.Top + previousAddress.Height * cy;
				r  = previousAddress.Width * r;
				fx = previousAddress.Left + previousAddress.Width * fx;
				fy = previousAddress.Top + previousAddress.Height * fy;
			}

			//build function
			PdfFunction f = CreateStopsFunction(node);

			return new PdfPatternColor
				(
					new PdfPatternColorSpace
					(
						new PdfShadingPattern
						(
							new PdfRadialShading()
							{
								ExtendStart = true,
								ExtendEnd = true,
								ColorSpace = new PdfRgbColorSpace(),
								Function = f,
								StartCircleCenter = new PdfPoint(fx, fy),
								StartCircleRadius = 0,
								EndCircleCenter = new PdfPoint(cx, cy),
								EndCircleRadius = r
							}
						)
					)
				);
		}

		/// <summary>
		/// Turns the gradient's child stops into a function over 0..1. A single interval becomes
		/// one linear exponential function. Several intervals become a stitching function with one
		/// linear piece per interval. The gradient must have at least one child, or bounds[0]
		/// throws.
		/// </summary>
		private static PdfFunction CreateStopsFunction(XmlNode node)
		{
			PdfFunction f = null;

			//1.
			List<double> bounds = new List<double>();

			//2.
			List<PdfColor> colors = new List<PdfColor>();

			bool isInPercent = false;

			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				XmlNode v = node.ChildNodes[i];

				// Offsets are used in the order the stops appear and are neither sorted nor
				// clamped. "40%" becomes 0.4.
				double offset = GetNumberAttribute(v, new XmlName("offset"), 0, out isInPercent);
				if (isInPercent) offset /= 100;

				bounds.Add(offset);

				PdfColor color = GetColorAttribute(v, new XmlName("stop-color"), PdfRgbColor.Black);
				colors.Add(color);
			}

			// Padding stops are added at 0 and 1, repeating the end colours, so the function
			// always covers its whole domain. With a single stop at 0.5, the stops become 0, 0.5,
			// 1 and two pieces are built.
			if (bounds[0] > 0)
			{
				bounds.Insert(0, 0);
				colors.Insert(0, colors[0]);
			}

			if (bounds[bounds.Count - 1] < 1)
			{
				bounds.Add(1);
				colors.Add(colors[colors.Count - 1]);
			}

			//build function
			//3.
			if (bounds.Count == 2)
			{
				PdfExponentialFunction fc = new PdfExponentialFunction();
				fc.Exponent = 1;
				fc.Domain = new double[] { 0, 1 };
				fc.C0 = colors[0].Components;
				fc.C1 = colors[1].Components;

				f = fc;
			}
			else
			{
				PdfStitchingFunction fc = new PdfStitchingFunction();
				fc.Domain = new double[] {0, 1};

				//5.
				List<double> encode = new List<double>();

				// Each piece interpolates between consecutive stop colours. Encode maps every
				// subdomain back to 0..1.
				for (int i=0; i< colors.Count-1; i++)
				{
					PdfExponentialFunction ff = new PdfExponentialFunction();
					ff.Exponent = 1;
					ff.Domain = new double[] { 0, 1 };
					ff.C0 = colors[i].Components;
					ff.C1 = colors[i+1].Components;
					fc.Functions.Add(ff);

					encode.Add(0);
					encode.Add(1);
				}

				fc.Encode = encode.ToArray();

				//4.
				bounds.RemoveAt(bounds.Count - 1);
				bounds.RemoveAt(0);
				fc.Bounds = bounds.ToArray();

				f = fc;
			}

			return f;
		}

		/// <summary>
		/// Produces the pen and brush for a shape from the stroke attribute, the fill attribute
		/// outputMap, and the related stroke-* and fill-opacity values. Either output is null when
		/// the colour is "none" or missing, or the width or opacity is zero.
		/// </summary>
		internal static void GetPenAndBrush(XmlNode node, XmlName previousAddress, XmlName outputMap,  //Stroke | Fill
											PdfVisualRectangle containerSet,
											out PdfPen variableEnabled,
											out PdfBrush parentContainer)
		{
			//Stroke (Pen)
			PdfColor penColor = null;
			string value = GetPresentationValue(node, previousAddress);
			if(value.StartsWith("url"))
			{
				penColor = CreateGradientColor(node, previousAddress, containerSet, null);
			}
			else
			{
				// An unset stroke defaults to null, so a shape without a stroke gets no pen.
				penColor = ParseColor(value, null);
			}

			string strokeWidthValue = GetPresentationValue(node, new XmlName("stroke-width"));
			double strokeWidth = 1;
			// The non-output overload of EditProcess ignores the default. An unparsable width
			// therefore gives 0, and a zero width produces no pen.
			if (strokeWidthValue.Length >0)
				strokeWidth = ParseLength(strokeWidthValue, strokeWidth);

			string strokeLineCapType = GetPresentationValue(node, new XmlName("stroke-linecap"));
			PdfLineCap strokeLineCap = PdfLineCap.Flat;
			if (strokeLineCapType.Length > 0)
				strokeLineCap = ParseLineCap(strokeLineCapType, strokeLineCap);

			string strokeLineJoinType = GetPresentationValue(node, new XmlName("stroke-linejoin"));
			PdfLineJoin strokeLineJoin = PdfLineJoin.Miter;
			if (strokeLineJoinType.Length > 0)
				strokeLineJoin = ParseLineJoin(strokeLineJoinType, strokeLineJoin);

			string strokeDashOffsetValue = GetPresentationValue(node, new XmlName("stroke-dashoffset"));
			double strokeDashOffset = 0;
			if (strokeDashOffsetValue.Length > 0)
				double.TryParse(strokeDashOffsetValue, NumberStyles.Float, CultureInfo.InvariantCulture, out strokeDashOffset);

			string strokeDashArrayValue = GetPresentationValue(node, new XmlName("stroke-dasharray"));
			double[] strokeDashArray = null;
			if (strokeDashArrayValue.Length > 0)
			{
				List<double> list = new List<double>(8);
				// Separators can be commas or spaces. Empty and unparsable entries are dropped, so
				// "5, 3" gives {5, 3}.
				string[] numbersOriginal = strokeDashArrayValue.Split(new char[] { ',', ' ' });
				double z = 0;
				for (int i = 0; i < numbersOriginal.Length; i++)
				{
					if (double.TryParse(numbersOriginal[i], NumberStyles.Float, CultureInfo.InvariantCulture, out z)) list.Add(z);
				}
				strokeDashArray = list.ToArray();
			}

			//Fill (Brush)
			PdfColor brushColor = PdfRgbColor.Black;
			string value2 = GetPresentationValue(node, outputMap);
			if (value2.StartsWith("url"))
			{
				brushColor = CreateGradientColor(node, outputMap, containerSet, null);
			}
			else
			{
				// Fill defaults to black when it is unset, matching the usual default for a
				// missing fill.
				brushColor = ParseColor(value2, PdfRgbColor.Black);
			}

			string opacityOfFilling = GetPresentationValue(node, new XmlName("fill-opacity"));
			double opacity = 1;
			if (opacityOfFilling.Length > 0)
			{
				if (!double.TryParse(opacityOfFilling, NumberStyles.Float, CultureInfo.InvariantCulture, out opacity)) opacity = 1;
			}
			// Only a fully transparent fill drops the brush. Other opacity values are read but not
			// applied to the colour.
			if (opacity == 0) brushColor = null;

			// Pattern colours need the pattern-specific brush and pen types. Everything else uses
			// the plain ones.
			parentContainer = brushColor != null ? (brushColor.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfBrush(brushColor) : new PdfPatternBrush(brushColor as PdfPatternColor)) : null;
			variableEnabled = penColor != null && strokeWidth != 0 ? (penColor.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfPen(penColor, strokeWidth) : new PdfPatternPen(penColor as PdfPatternColor, strokeWidth)) : null;
			if (variableEnabled != null)
			{
				variableEnabled.LineCap = strokeLineCap;
				variableEnabled.LineJoin = strokeLineJoin;
				variableEnabled.DashOffset = strokeDashOffset;
				variableEnabled.DashPattern = strokeDashArray;
			}
		}

		/// <summary>
		/// Maps a line-cap keyword. "butt" and unknown words keep the given default.
		/// </summary>
		internal static PdfLineCap ParseLineCap(string address, PdfLineCap previousAddress)
		{
			switch (address)
			{
				case "butt": break;
				case "round": previousAddress = PdfLineCap.Round; break;
				case "square": previousAddress = PdfLineCap.Square; break;

			}

			return previousAddress;
		}

		/// <summary>
		/// Maps a line-join keyword. "miter" and unknown words keep the given default.
		/// </summary>
		internal static PdfLineJoin ParseLineJoin(string address, PdfLineJoin previousAddress)
		{
			switch (address)
			{
				case "miter": break;
				case "round": previousAddress = PdfLineJoin.Round; break;
				case "bevel": previousAddress = PdfLineJoin.Bevel; break;

			}

			return previousAddress;
		}

		internal static double ParseLength(string address, double previousAddress)
		{
			bool b;
			return ParseLength(address, 0, out b);
		}

		/// <summary>
		/// Parses a length into points: cm gives ×72/2.54, mm gives ×72/25.4, in gives ×72, and pt,
		/// px and em are taken as the bare number. For example, "1in" gives 72 and "25.4mm" gives
		/// 72. A trailing % sets the flag, and the number is returned unscaled.
		/// </summary>
		internal static double ParseLength(string address, double previousAddress, out bool outputMap)
		{
			outputMap = false;

			double output = previousAddress;
			double indent = 1;

			address = address.Trim();
			if (address.EndsWith("%"))
			{
				outputMap = true;
				address = address.Substring(0, address.Length - 1);
			}

			if (address.EndsWith("cm"))
			{
				indent = 72 / 2.54d;
				address = address.Substring(0, address.Length - 2);
			}
			else if (address.EndsWith("mm"))
			{
				indent = 72 / (10*2.54);
				address = address.Substring(0, address.Length - 2);
			}
			else if (address.EndsWith("in"))
			{
				indent = 72;
				address = address.Substring(0, address.Length - 2);
			}
			else if (address.EndsWith("pt") || address.EndsWith("px") || address.EndsWith("em"))
			{
				address = address.Substring(0, address.Length - 2);
			}

			// On a parse failure TryParse sets output to 0, so the default is lost and the result
			// is 0.
			double.TryParse(address, NumberStyles.Float, CultureInfo.InvariantCulture, out output);
			return output * indent;
		}

		internal static double GetNumberAttribute(XmlNode node, XmlName previousAddress, double outputMap)
		{
			bool b = false;
			return GetNumberAttribute(node, previousAddress, outputMap, out b);
		}

		/// <summary>
		/// Reads a numeric attribute directly from the node, without style or CSS. The default
		/// applies only when the attribute is absent.
		/// </summary>
		internal static double GetNumberAttribute(XmlNode node, XmlName previousAddress, double outputMap, out bool containerSet)
		{
			containerSet = false;

			double output = outputMap;

			string content = null;
			if(node.Attributes.TryGetValue(previousAddress, out content))
			{
				output = ParseLength(content, outputMap, out containerSet);
			}

			return output;
		}

		internal static PdfColor GetColorAttribute(XmlNode node, XmlName previousAddress, PdfColor outputMap)
		{
			PdfColor color = outputMap;

			string content = null;
			if (node.Attributes.TryGetValue(previousAddress, out content))
			{
				color = ParseColor(content, color);
			}

			return color;
		}

		/// <summary>
		/// Parses "none" to null, "#rgb" or "#rrggbb", "rgb(r,g,b)" with integers, or a named
		/// colour. Empty or unrecognised text keeps the given default.
		/// </summary>
		internal static PdfColor ParseColor(string address, PdfColor previousAddress)
		{
			PdfColor colorOut = previousAddress;

			address = address.Trim();
			if (address == "none")
			{
				colorOut = null;
			}
			else if (address != "")
			{
				if (address.StartsWith("#"))
				{
					int r = 0;
					int g = 0;
					int b = 0;

					// Any length other than 7 is read as the short form, one hex digit per
					// channel. A shorter string makes Substring throw.
					int coef = address.Length == 7 ? 2 : 1;

					int.TryParse(address.Substring(1, coef), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out r);
					int.TryParse(address.Substring(1+coef, coef), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out g);
					int.TryParse(address.Substring(1+2*coef, coef), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b);

					if (coef == 1)
					{
						// A short-form digit is doubled: "#f80" becomes 255, 136, 0.
						r = r * 16 + r;
						g = g * 16 + g;
						b = b * 16 + b;
					}
					
					colorOut = new PdfRgbColor((byte)r, (byte)g, (byte)b);
				}
				else
					if(address.StartsWith("rgb"))
				{
					address = address.Substring(3);
					address = address.Replace("(", "");
					address = address.Replace(")", "");
					string[] numbersOriginal = address.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

					if (numbersOriginal.Length == 3)
					{
						int r = 0;
						int g = 0;
						int b = 0;

						int.TryParse(numbersOriginal[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out r);
						int.TryParse(numbersOriginal[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out g);
						int.TryParse(numbersOriginal[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out b);

						// Channel values are cast to byte without clamping, so 256 wraps to 0.
						// Percentages fail to parse and give 0.
						colorOut = new PdfRgbColor((byte)r, (byte)g, (byte)b);
					}
				}
				else
				{
					if (address == "aliceblue") {colorOut = new PdfRgbColor((byte) 240, (byte) 248, (byte) 255);} else
					if (address == "antiquewhite") {colorOut = new PdfRgbColor((byte) 250, (byte) 235, (byte) 215);} else
					if (address == "aqua") {colorOut = new PdfRgbColor((byte) 0, (byte) 255, (byte) 255);} else
					if (address == "aquamarine") {colorOut = new PdfRgbColor((byte) 127, (byte) 255, (byte) 212);} else
					if (address == "azure") {colorOut = new PdfRgbColor((byte) 240, (byte) 255, (byte) 255);} else
					if (address == "beige") {colorOut = new PdfRgbColor((byte) 245, (byte) 245, (byte) 220);} else
					if (address == "bisque") {colorOut = new PdfRgbColor((byte) 255, (byte) 228, (byte) 196);} else
					if (address == "black") {colorOut = new PdfRgbColor((byte) 0, (byte) 0, (byte) 0);} else
					if (address == "blanchedalmond") {colorOut = new PdfRgbColor((byte) 255, (byte) 235, (byte) 205);} else
					if (address == "blue") {colorOut = new PdfRgbColor((byte) 0, (byte) 0, (byte) 255);} else
					if (address == "blueviolet") {colorOut = new PdfRgbColor((byte) 138, (byte) 43, (byte) 226);} else
					if (address == "brown") {colorOut = new PdfRgbColor((byte) 165, (byte) 42, (byte) 42);} else
					if (address == "burlywood") {colorOut = new PdfRgbColor((byte) 222, (byte) 184, (byte) 135);} else
					if (address == "cadetblue") {colorOut = new PdfRgbColor((byte) 95, (byte) 158, (byte) 160);} else
					if (address == "chartreuse") {colorOut = new PdfRgbColor((byte) 127, (byte) 255, (byte) 0);} else
					if (address == "chocolate") {colorOut = new PdfRgbColor((byte) 210, (byte) 105, (byte) 30);} else
					if (address == "coral") {colorOut = new PdfRgbColor((byte) 255, (byte) 127, (byte) 80);} else
					if (address == "cornflowerblue") {colorOut = new PdfRgbColor((byte) 100, (byte) 149, (byte) 237);} else
					if (address == "cornsilk") {colorOut = new PdfRgbColor((byte) 255, (byte) 248, (byte) 220);} else
					if (address == "crimson") {colorOut = new PdfRgbColor((byte) 220, (byte) 20, (byte) 60);} else
					if (address == "cyan") {colorOut = new PdfRgbColor((byte) 0, (byte) 255, (byte) 255);} else
					if (address == "darkblue") {colorOut = new PdfRgbColor((byte) 0, (byte) 0, (byte) 139);} else
					if (address == "darkcyan") {colorOut = new PdfRgbColor((byte) 0, (byte) 139, (byte) 139);} else
					if (address == "darkgoldenrod") {colorOut = new PdfRgbColor((byte) 184, (byte) 134, (byte) 11);} else
					if (address == "darkgray") {colorOut = new PdfRgbColor((byte) 169, (byte) 169, (byte) 169);} else
					if (address == "darkgreen") {colorOut = new PdfRgbColor((byte) 0, (byte) 100, (byte) 0);} else
					if (address == "darkgrey") {colorOut = new PdfRgbColor((byte) 169, (byte) 169, (byte) 169);} else
					if (address == "darkkhaki") {colorOut = new PdfRgbColor((byte) 189, (byte) 183, (byte) 107);} else
					if (address == "darkmagenta") {colorOut = new PdfRgbColor((byte) 139, (byte) 0, (byte) 139);} else
					if (address == "darkolivegreen") {colorOut = new PdfRgbColor((byte) 85, (byte) 107, (byte) 47);} else
					if (address == "darkorange") {colorOut = new PdfRgbColor((byte) 255, (byte) 140, (byte) 0);} else
					if (address == "darkorchid") {colorOut = new PdfRgbColor((byte) 153, (byte) 50, (byte) 204);} else
					if (address == "darkred") {colorOut = new PdfRgbColor((byte) 139, (byte) 0, (byte) 0);} else
					if (address == "darksalmon") {colorOut = new PdfRgbColor((byte) 233, (byte) 150, (byte) 122);} else
					if (address == "darkseagreen") {colorOut = new PdfRgbColor((byte) 143, (byte) 188, (byte) 143);} else
					if (address == "darkslateblue") {colorOut = new PdfRgbColor((byte) 72, (byte) 61, (byte) 139);} else
					if (address == "darkslategray") {colorOut = new PdfRgbColor((byte) 47, (byte) 79, (byte) 79);} else
					if (address == "darkslategrey") {colorOut = new PdfRgbColor((byte) 47, (byte) 79, (byte) 79);} else
					if (address == "darkturquoise") {colorOut = new PdfRgbColor((byte) 0, (byte) 206, (byte) 209);} else
					if (address == "darkviolet") {colorOut = new PdfRgbColor((byte) 148, (byte) 0, (byte) 211);} else
					if (address == "deeppink") {colorOut = new PdfRgbColor((byte) 255, (byte) 20, (byte) 147);} else
					if (address == "deepskyblue") {colorOut = new PdfRgbColor((byte) 0, (byte) 191, (byte) 255);} else
					if (address == "dimgray") {colorOut = new PdfRgbColor((byte) 105, (byte) 105, (byte) 105);} else
					if (address == "dimgrey") {colorOut = new PdfRgbColor((byte) 105, (byte) 105, (byte) 105);} else
					if (address == "dodgerblue") {colorOut = new PdfRgbColor((byte) 30, (byte) 144, (byte) 255);} else
					if (address == "firebrick") {colorOut = new PdfRgbColor((byte) 178, (byte) 34, (byte) 34);} else
					if (address == "floralwhite") {colorOut = new PdfRgbColor((byte) 255, (byte) 250, (byte) 240);} else
					if (address == "forestgreen") {colorOut = new PdfRgbColor((byte) 34, (byte) 139, (byte) 34);} else
					if (address == "fuchsia") {colorOut = new PdfRgbColor((byte) 255, (byte) 0, (byte) 255);} else
					if (address == "gainsboro") {colorOut = new PdfRgbColor((byte) 220, (byte) 220, (byte) 220);} else
					if (address == "ghostwhite") {colorOut = new PdfRgbColor((byte) 248, (byte) 248, (byte) 255);} else
					if (address == "gold") {colorOut = new PdfRgbColor((byte) 255, (byte) 215, (byte) 0);} else
					if (address == "goldenrod") {colorOut = new PdfRgbColor((byte) 218, (byte) 165, (byte) 32);} else
					if (address == "gray") {colorOut = new PdfRgbColor((byte) 128, (byte) 128, (byte) 128);} else
					if (address == "green") {colorOut = new PdfRgbColor((byte) 0, (byte) 128, (byte) 0);} else
					if (address == "greenyellow") {colorOut = new PdfRgbColor((byte) 173, (byte) 255, (byte) 47);} else
					if (address == "grey") {colorOut = new PdfRgbColor((byte) 128, (byte) 128, (byte) 128);} else
					if (address == "honeydew") {colorOut = new PdfRgbColor((byte) 240, (byte) 255, (byte) 240);} else
					if (address == "hotpink") {colorOut = new PdfRgbColor((byte) 255, (byte) 105, (byte) 180);} else
					if (address == "indianred") {colorOut = new PdfRgbColor((byte) 205, (byte) 92, (byte) 92);} else
					if (address == "indigo") {colorOut = new PdfRgbColor((byte) 75, (byte) 0, (byte) 130);} else
					if (address == "ivory") {colorOut = new PdfRgbColor((byte) 255, (byte) 255, (byte) 240);} else
					if (address == "khaki") {colorOut = new PdfRgbColor((byte) 240, (byte) 230, (byte) 140);} else
					if (address == "lavender") {colorOut = new PdfRgbColor((byte) 230, (byte) 230, (byte) 250);} else
					if (address == "lavenderblush") {colorOut = new PdfRgbColor((byte) 255, (byte) 240, (byte) 245);} else
					if (address == "lawngreen") {colorOut = new PdfRgbColor((byte) 124, (byte) 252, (byte) 0);} else
					if (address == "lemonchiffon") {colorOut = new PdfRgbColor((byte) 255, (byte) 250, (byte) 205);} else
					if (address == "lightblue") {colorOut = new PdfRgbColor((byte) 173, (byte) 216, (byte) 230);} else
					if (address == "lightcoral") {colorOut = new PdfRgbColor((byte) 240, (byte) 128, (byte) 128);} else
					if (address == "lightcyan") {colorOut = new PdfRgbColor((byte) 224, (byte) 255, (byte) 255);} else
					if (address == "lightgoldenrodyellow") {colorOut = new PdfRgbColor((byte) 250, (byte) 250, (byte) 210);} else
					if (address == "lightgray") {colorOut = new PdfRgbColor((byte) 211, (byte) 211, (byte) 211);} else
					if (address == "lightgreen") {colorOut = new PdfRgbColor((byte) 144, (byte) 238, (byte) 144);} else
					if (address == "lightgrey") {colorOut = new PdfRgbColor((byte) 211, (byte) 211, (byte) 211);} else
					if (address == "lightpink") {colorOut = new PdfRgbColor((byte) 255, (byte) 182, (byte) 193);} else
					if (address == "lightsalmon") {colorOut = new PdfRgbColor((byte) 255, (byte) 160, (byte) 122);} else
					if (address == "lightseagreen") {colorOut = new PdfRgbColor((byte) 32, (byte) 178, (byte) 170);} else
					if (address == "lightskyblue") {colorOut = new PdfRgbColor((byte) 135, (byte) 206, (byte) 250);} else
					if (address == "lightslategray") {colorOut = new PdfRgbColor((byte) 119, (byte) 136, (byte) 153);} else
					if (address == "lightslategrey") {colorOut = new PdfRgbColor((byte) 119, (byte) 136, (byte) 153);} else
					if (address == "lightsteelblue") {colorOut = new PdfRgbColor((byte) 176, (byte) 196, (byte) 222);} else
					if (address == "lightyellow") {colorOut = new PdfRgbColor((byte) 255, (byte) 255, (byte) 224);} else
					if (address == "lime") {colorOut = new PdfRgbColor((byte) 0, (byte) 255, (byte) 0);} else
					if (address == "limegreen") {colorOut = new PdfRgbColor((byte) 50, (byte) 205, (byte) 50);} else
					if (address == "linen") {colorOut = new PdfRgbColor((byte) 250, (byte) 240, (byte) 230);} else
					if (address == "magenta") {colorOut = new PdfRgbColor((byte) 255, (byte) 0, (byte) 255);} else
					if (address == "maroon") {colorOut = new PdfRgbColor((byte) 128, (byte) 0, (byte) 0);} else
					if (address == "mediumaquamarine") {colorOut = new PdfRgbColor((byte) 102, (byte) 205, (byte) 170);} else
					if (address == "mediumblue") {colorOut = new PdfRgbColor((byte) 0, (byte) 0, (byte) 205);} else
					if (address == "mediumorchid") {colorOut = new PdfRgbColor((byte) 186, (byte) 85, (byte) 211);} else
					if (address == "mediumpurple") {colorOut = new PdfRgbColor((byte) 147, (byte) 112, (byte) 219);} else
					if (address == "mediumseagreen") {colorOut = new PdfRgbColor((byte) 60, (byte) 179, (byte) 113);} else
					if (address == "mediumslateblue") {colorOut = new PdfRgbColor((byte) 123, (byte) 104, (byte) 238);} else
					if (address == "mediumspringgreen") {colorOut = new PdfRgbColor((byte) 0, (byte) 250, (byte) 154);} else
					if (address == "mediumturquoise") {colorOut = new PdfRgbColor((byte) 72, (byte) 209, (byte) 204);} else
					if (address == "mediumvioletred") {colorOut = new PdfRgbColor((byte) 199, (byte) 21, (byte) 133);} else
					if (address == "midnightblue") {colorOut = new PdfRgbColor((byte) 25, (byte) 25, (byte) 112);} else
					if (address == "mintcream") {colorOut = new PdfRgbColor((byte) 245, (byte) 255, (byte) 250);} else
					if (address == "mistyrose") {colorOut = new PdfRgbColor((byte) 255, (byte) 228, (byte) 225);} else
					if (address == "moccasin") {colorOut = new PdfRgbColor((byte) 255, (byte) 228, (byte) 181);} else
					if (address == "navajowhite") {colorOut = new PdfRgbColor((byte) 255, (byte) 222, (byte) 173);} else
					if (address == "navy") {colorOut = new PdfRgbColor((byte) 0, (byte) 0, (byte) 128);} else
					if (address == "oldlace") {colorOut = new PdfRgbColor((byte) 253, (byte) 245, (byte) 230);} else
					if (address == "olive") {colorOut = new PdfRgbColor((byte) 128, (byte) 128, (byte) 0);} else
					if (address == "olivedrab") {colorOut = new PdfRgbColor((byte) 107, (byte) 142, (byte) 35);} else
					if (address == "orange") {colorOut = new PdfRgbColor((byte) 255, (byte) 165, (byte) 0);} else
					if (address == "orangered") {colorOut = new PdfRgbColor((byte) 255, (byte) 69, (byte) 0);} else
					if (address == "orchid") {colorOut = new PdfRgbColor((byte) 218, (byte) 112, (byte) 214);} else
					if (address == "palegoldenrod") {colorOut = new PdfRgbColor((byte) 238, (byte) 232, (byte) 170);} else
					if (address == "palegreen") {colorOut = new PdfRgbColor((byte) 152, (byte) 251, (byte) 152);} else
					if (address == "paleturquoise") {colorOut = new PdfRgbColor((byte) 175, (byte) 238, (byte) 238);} else
					if (address == "palevioletred") {colorOut = new PdfRgbColor((byte) 219, (byte) 112, (byte) 147);} else
					if (address == "papayawhip") {colorOut = new PdfRgbColor((byte) 255, (byte) 239, (byte) 213);} else
					if (address == "peachpuff") {colorOut = new PdfRgbColor((byte) 255, (byte) 218, (byte) 185);} else
					if (address == "peru") {colorOut = new PdfRgbColor((byte) 205, (byte) 133, (byte) 63);} else
					if (address == "pink") {colorOut = new PdfRgbColor((byte) 255, (byte) 192, (byte) 203);} else
					if (address == "plum") {colorOut = new PdfRgbColor((byte) 221, (byte) 160, (byte) 221);} else
					if (address == "powderblue") {colorOut = new PdfRgbColor((byte) 176, (byte) 224, (byte) 230);} else
					if (address == "purple") {colorOut = new PdfRgbColor((byte) 128, (byte) 0, (byte) 128);} else
					if (address == "red") {colorOut = new PdfRgbColor((byte) 255, (byte) 0, (byte) 0);} else
					if (address == "rosybrown") {colorOut = new PdfRgbColor((byte) 188, (byte) 143, (byte) 143);} else
					if (address == "royalblue") {colorOut = new PdfRgbColor((byte) 65, (byte) 105, (byte) 225);} else
					if (address == "saddlebrown") {colorOut = new PdfRgbColor((byte) 139, (byte) 69, (byte) 19);} else
					if (address == "salmon") {colorOut = new PdfRgbColor((byte) 250, (byte) 128, (byte) 114);} else
					if (address == "sandybrown") {colorOut = new PdfRgbColor((byte) 244, (byte) 164, (byte) 96);} else
					if (address == "seagreen") {colorOut = new PdfRgbColor((byte) 46, (byte) 139, (byte) 87);} else
					if (address == "seashell") {colorOut = new PdfRgbColor((byte) 255, (byte) 245, (byte) 238);} else
					if (address == "sienna") {colorOut = new PdfRgbColor((byte) 160, (byte) 82, (byte) 45);} else
					if (address == "silver") {colorOut = new PdfRgbColor((byte) 192, (byte) 192, (byte) 192);} else
					if (address == "skyblue") {colorOut = new PdfRgbColor((byte) 135, (byte) 206, (byte) 235);} else
					if (address == "slateblue") {colorOut = new PdfRgbColor((byte) 106, (byte) 90, (byte) 205);} else
					if (address == "slategray") {colorOut = new PdfRgbColor((byte) 112, (byte) 128, (byte) 144);} else
					if (address == "slategrey") {colorOut = new PdfRgbColor((byte) 112, (byte) 128, (byte) 144);} else
					if (address == "snow") {colorOut = new PdfRgbColor((byte) 255, (byte) 250, (byte) 250);} else
					if (address == "springgreen") {colorOut = new PdfRgbColor((byte) 0, (byte) 255, (byte) 127);} else
					if (address == "steelblue") {colorOut = new PdfRgbColor((byte) 70, (byte) 130, (byte) 180);} else
					if (address == "tan") {colorOut = new PdfRgbColor((byte) 210, (byte) 180, (byte) 140);} else
					if (address == "teal") {colorOut = new PdfRgbColor((byte) 0, (byte) 128, (byte) 128);} else
					if (address == "thistle") {colorOut = new PdfRgbColor((byte) 216, (byte) 191, (byte) 216);} else
					if (address == "tomato") {colorOut = new PdfRgbColor((byte) 255, (byte) 99, (byte) 71);} else
					if (address == "turquoise") {colorOut = new PdfRgbColor((byte) 64, (byte) 224, (byte) 208);} else
					if (address == "violet") {colorOut = new PdfRgbColor((byte) 238, (byte) 130, (byte) 238);} else
					if (address == "wheat") {colorOut = new PdfRgbColor((byte) 245, (byte) 222, (byte) 179);} else
					if (address == "white") {colorOut = new PdfRgbColor((byte) 255, (byte) 255, (byte) 255);} else
					if (address == "whitesmoke") {colorOut = new PdfRgbColor((byte) 245, (byte) 245, (byte) 245);} else
					if (address == "yellow") {colorOut = new PdfRgbColor((byte) 255, (byte) 255, (byte) 0);} else
					if (address == "yellowgreen") {colorOut = new PdfRgbColor((byte) 154, (byte) 205, (byte) 50);}

				}
			}

			return colorOut;
		}

		/// <summary>
		/// Splits an inline style such as "fill:red; stroke:blue" into trimmed key/value pairs. A
		/// later duplicate key overwrites an earlier one. A non-empty segment with no colon makes
		/// r[1] throw.
		/// </summary>
		internal static Dictionary<string, string> ParseStyle(string address)
		{
			Dictionary<string, string> array = new Dictionary<string, string>();

			string[] splitArray = address.Split(new char[] {';'});

			string key = "";

			for (int i = 0; i < splitArray.Length; i++)
			{
				string[] r = splitArray[i].Split(new char[] {':'});
				key = r[0].Trim();
				if (key != "") array[key] = r[1].Trim();
			}

			return array;
		}

		/// <summary>
		/// Builds a matrix from a transform list. The list is split on parentheses into
		/// name/argument pairs, which are applied in order. Null is returned only when the
		/// attribute is absent; unknown names are skipped.
		/// </summary>
		internal static PdfMatrix GetTransform(XmlNode node, XmlName previousAddress)
		{
			PdfMatrix matrix = null;

			string value = null;
			if (node.Attributes.TryGetValue(previousAddress, out value))
			{
				matrix = new PdfMatrix();

				string[] numbers = value.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < numbers.Length - 1; i += 2)
				{
					string key = numbers[i].Trim();

					if (key == "translate")
					{
						// For translate, a missing y defaults to 0.
						string[] datTransform = numbers[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double x = 0;
						double.TryParse(datTransform[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
						double y = 0;
						if (datTransform.Length > 1)
						{
							double.TryParse(datTransform[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
						}

						matrix.Translate(x, y);
					}
					else
					if (key == "rotate")
					{
						string[] datTransform = numbers[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double angle = 0;
						double.TryParse(datTransform[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out angle);

						matrix.Rotate(angle);
					}
					else
					if (key == "scale")
					{
						string[] datTransform = numbers[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double scaleX = 0;
						double.TryParse(datTransform[0], NumberStyles.Float, CultureInfo.InvariantCulture, out scaleX);
						// For scale, a missing y repeats x, so "scale(2)" scales both axes by 2.
						double scaleY = scaleX;
						if (datTransform.Length > 1)
						{
							double.TryParse(datTransform[1], NumberStyles.Float, CultureInfo.InvariantCulture, out scaleY);
						}

						matrix.Scale(scaleX, scaleY);
					}
					else
					if (key == "matrix")
					{
						// For matrix, exactly six numbers are required in a b c d e f order, and
						// fewer throw on indexing.
						string[] datTransform = numbers[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double a = 0;
						double.TryParse(datTransform[0], NumberStyles.Float, CultureInfo.InvariantCulture, out a);
						double b = 0;
						double.TryParse(datTransform[1], NumberStyles.Float, CultureInfo.InvariantCulture, out b);
						double c = 0;
						double.TryParse(datTransform[2], NumberStyles.Float, CultureInfo.InvariantCulture, out c);
						double d = 0;
						double.TryParse(datTransform[3], NumberStyles.Float, CultureInfo.InvariantCulture, out d);
						double e = 0;
						double.TryParse(datTransform[4], NumberStyles.Float, CultureInfo.InvariantCulture, out e);
						double f = 0;
						double.TryParse(datTransform[5], NumberStyles.Float, CultureInfo.InvariantCulture, out f);

						matrix.Multiply(new PdfMatrix(a, b, c, d, e, f));
					}


				}
			}

			return matrix;
		}

		/// <summary>
		/// Looks up a presentation value by walking from the node up through its ancestors. The
		/// nearest node wins, and within a node the sources are checked in this order: attribute,
		/// inline style, class rule, element-name rule. The result is "" when the value is not
		/// found anywhere, never null.
		/// </summary>
		internal static string GetPresentationValue(XmlNode node, XmlName previousAddress)
		{
			string value = "";
			Dictionary<string/*name*/, string/*value*/> cash = new Dictionary<string, string>();

			XmlName classAddress = new XmlName("class");

			for (XmlNode parent = node; parent != null; parent = parent.ParentNode)
			{
				if (parent.Attributes.TryGetValue(previousAddress, out value))
				{
					// The attribute is assigned unconditionally, but a lookup on an earlier,
					// nearer node would already have ended the walk. So in practice this only
					// fills an empty entry.
					cash[previousAddress.Value] = value;
				}

				if (parent.Style != null)
				{
					foreach (var v in parent.Style)
					{
						// Inline style entries only fill keys that are not yet present, so an
						// attribute on the same node takes precedence over its style.
						if (!cash.ContainsKey(v.Key)) cash[v.Key] = v.Value;
					}
				}

				if (parent.Document.Css != null)
				{
					string className = null;
					if (parent.Attributes.TryGetValue(classAddress, out className))
					{
						// The class selector key is built as "." plus the raw attribute value. A
						// class attribute holding several names therefore matches no rule.
						if (parent.Document.Css.ContainsKey("." + className))
						{
							foreach (var v in parent.Document.Css["." + className])
							{
								if (!cash.ContainsKey(v.Key)) cash[v.Key] = v.Value;
							}
						}
					}

					if (parent.Document.Css.ContainsKey(parent.Name.Value))
					{
						foreach (var v in parent.Document.Css[parent.Name.Value])
						{
							if (!cash.ContainsKey(v.Key)) cash[v.Key] = v.Value;
						}
					}
				}

				// The walk stops as soon as any source on this node supplies the name. Ancestors
				// are consulted only when the nearer nodes have nothing for it.
				if (cash.TryGetValue(previousAddress.Value, out value))
				{
					break;
				}
			}

			// TryGetValue leaves value null when the final node misses, so the result is
			// normalised to "" for callers that call StartsWith or Length on it.
			if (value == null) value = "";

			return value;
		}

		/// <summary>
		/// Converts an endpoint-form elliptical arc into centre form. Inputs are start point, end
		/// point, radii, axis rotation in degrees and the two arc flags. The result is {rx, ry, cx,
		/// cy, startAngle, sweepAngle}, with angles in degrees and radii possibly enlarged.
		/// </summary>
		internal static double[] ArcEndpointToCenter(PdfPoint address, PdfPoint previousAddress, double outputMap, double containerSet, double variableEnabled, bool parentContainer, bool idHandle)
		{
			double[] handle = new double[6];

			//Compute (x1′, y1′) 
			double x1 = address.X;
			double y1 = address.Y;
			double x2 = previousAddress.X;
			double y2 = previousAddress.Y;

			// Half the chord vector, taken from start to end. Rotating it into the ellipse's own
			// axes gives (x1′, y1′), and every later step works in that frame.
			double xPrim = ((x1 - x2) / 2);
			double yPrim = ((y1 - y2) / 2);

			//convert angle
			double angleOriginal = variableEnabled;
			double angle = angleOriginal * Math.PI / 180;

			double cosAngle = Math.Cos(angle);
			double sinAngle = Math.Sin(angle);

			// This applies the inverse rotation by the axis angle, so the ellipse becomes
			// axis-aligned around the chord midpoint.
			double x1Prim = cosAngle * xPrim + sinAngle * yPrim;
			double y1Prim = -sinAngle * xPrim + cosAngle * yPrim;

			//Calculate the transformed ellipse radii 
			outputMap = Math.Abs(outputMap);
			containerSet = Math.Abs(containerSet);
			double rx = outputMap;
			double ry = containerSet;

			double rxSqr = rx * rx;
			double rySqr = ry * ry;

			double x1PrimSqr = x1Prim * x1Prim;
			double y1PrimSqr = y1Prim * y1Prim;

			// If tau exceeds 1, the radii are too small for an ellipse to reach both endpoints.
			// Both radii are then scaled by sqrt(tau), which gives the smallest ellipse that does.
			// For example, a chord half-length of 10 along x with rx = ry = 5 gives tau = 4, so
			// both radii become 10.
			double tau = x1PrimSqr / rxSqr + y1PrimSqr / rySqr;

			if (tau > 1)
			{
				rx = Math.Sqrt(tau) * rx;
				ry = Math.Sqrt(tau) * ry;
				rxSqr = rx * rx;
				rySqr = ry * ry;
			}

			// When the two flags are equal, the centre is taken on the negative side of the chord.
			// Flipping this sign picks the other of the two candidate ellipses.
			double koef = parentContainer == idHandle ? -1 : 1;
			double update = (rxSqr * rySqr - rxSqr * y1PrimSqr - rySqr * x1PrimSqr) /
							(rxSqr * y1PrimSqr + rySqr * x1PrimSqr);
			// After radius scaling the numerator can come out slightly negative through rounding.
			// Clamping it to 0 keeps Math.Sqrt from returning NaN and puts the centre on the chord
			// midpoint.
			update = update < 0 ? 0 : update; 

			double cPrim = koef * Math.Sqrt(update);

			// This is the centre in the rotated frame, perpendicular to the half-chord and scaled
			// by the radius ratio.
			double cxPrim = cPrim * (rx * y1Prim / ry);
			double cyPrim = cPrim * -(ry * x1Prim / rx);

			//Step 3: Compute (cx, cy) from (cx′, cy′). 
			double xAverage = (x1 + x2) / 2;
			double yAverage = (y1 + y2) / 2;

			// The rotation is applied forward this time, and the result is shifted back to the
			// chord midpoint in user space.
			double cx = xAverage + cosAngle * cxPrim - sinAngle * cyPrim;
			double cy = yAverage + sinAngle * cxPrim + cosAngle * cyPrim;

			//Step 4: Compute θ1 and ∆θ
			double ux = x1Prim - cxPrim;
			double uy = y1Prim - cyPrim;
			double vx = -x1Prim - cxPrim;
			double vy = -y1Prim - cyPrim;

			// With this single magnitude, the start angle is the angle of u against the x axis. It
			// is measured against u's length, so when rx and ry differ it is not the parametric
			// angle.
			double sectorRadius = Math.Sqrt(ux * ux + uy * uy);
			double angleCos = ux * 1;
			// Acos only covers 0..180, so the sign of uy picks the half-plane. The result lies in
			// -180..180.
			double startAngle = (uy < 0 ? -1 : 1) * Math.Acos( angleCos / sectorRadius);

			startAngle = (startAngle * 180) / Math.PI;

			// If start and end coincide, this product is 0 and both acos calls receive NaN or
			// infinity.
			sectorRadius = Math.Sqrt((ux * ux + uy * uy) * (vx * vx + vy * vy));
			angleCos = ux * vx + uy * vy;
			// The sign of the cross product gives the turn direction between u and v.
			double sweepAngle = (ux * vy - uy * vx < 0 ? -1 : 1) * Math.Acos(angleCos / sectorRadius);
			sweepAngle = (sweepAngle * 180) / Math.PI;

			// The sweep flag forces the direction: without the flag the sweep must be negative,
			// and with it the sweep must be positive. A full turn is subtracted or added to
			// satisfy this.
			if (!idHandle && sweepAngle > 0)
				sweepAngle -= 360;
			else
				if (idHandle && sweepAngle < 0)
					sweepAngle += 360;

			// C# % keeps the sign of the dividend, so both angles stay in (-360, 360) and keep the
			// direction chosen above.
			sweepAngle %= 360;
			startAngle %= 360;

			handle[0] = rx;
			handle[1] = ry;
			handle[2] = cx;
			handle[3] = cy;
			handle[4] = startAngle;
			handle[5] = sweepAngle;

			return handle;
		}
	}
}
