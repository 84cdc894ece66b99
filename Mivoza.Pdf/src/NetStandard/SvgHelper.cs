/*
 * Converts parsed SVG XML nodes into PDF drawing objects: colours, pens and brushes, gradient
 * shadings, images, transformation matrices and arc geometry. References such as url(#id) are
 * resolved by climbing from a node's parent through its ancestors and searching their direct
 * children or their "defs" children for a matching id, nearest ancestor first. Styling values come
 * from GetPresentationValue, which looks at the node's attribute, inline style, class CSS and
 * element CSS and then the same on each ancestor. GetPenAndBrush ties the pieces together: it
 * reads presentation values, parses colours, lengths and dash lists, and builds gradient pattern
 * colours through ResolveGradient and CreateStopsFunction. All methods are static and the class
 * has no fields, so every result depends only on the arguments, the node tree and the document's
 * CSS.
 */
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
		/// Resolves a url(#id) or #id reference held in the given attribute to a copy of the first
		/// element with that id. The element is searched for only inside "defs" children of the
		/// node's ancestors, nearest ancestor first. The result is null when the attribute is absent
		/// or no match is found.
		/// </summary>
		internal static XmlNode ResolveReference(XmlNode element, XmlName attributeName)
		{
			XmlNode node = null;
			XmlName xmlName = new XmlName("id");

			//get referenced name value
			string value = null;
			// The reference is read only from the element's own attribute, not from inline style
			// or CSS.
			if (element.Attributes.TryGetValue(attributeName, out value))
			{
				// Strips the wrapper, for example url(#clip1) becomes #clip1 and then clip1.
				// Substring(4, Length - 5) drops "url(" and the last character, which is taken to
				// be the closing parenthesis.
				if (value.StartsWith("url(")) value = value.Substring(4, value.Length-5);
				if (value.StartsWith("#")) value = value.Substring(1);

				// The search starts at the parent, so the element's own children are never
				// searched. The break further down stops at the first ancestor that yields a
				// match.
				for (XmlNode parent = element.ParentNode; parent != null; parent = parent.ParentNode)
				{
					for(int i=0; i<parent.ChildNodes.Count; i++)
					{
						// Only children of "defs" are searched; an element with the right id
						// placed directly under an ancestor is not found by this method.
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
									// This break leaves only the inner loop over the defs
									// children. The scan over the ancestor's children goes on, so
									// a later "defs" under the same ancestor holding the same id
									// replaces the node found earlier.
									break;
								}
							}
						}
					}
					if (node != null) break;
				}
			}

			// The referencing node's mask and transform go onto a copy of the definition node
			// (same parent, children and style), so every other use of the same id keeps the
			// definition as it is.
			if (node != null)
			{
				// A shallow copy: the attribute dictionary is new, so the mask and transform
				// writes below do not reach the definition. The child list is new but holds the
				// same child nodes, whose ParentNode is still the definition. Style is the same
				// object.
				XmlNode copy = new XmlNode(node.Name) { Type = node.Type, Attributes = new Dictionary<XmlName, string>(node.Attributes), ParentNode = node.ParentNode, Content = node.Content, XmlNamespace = node.XmlNamespace, Style = node.Style };
				copy.ChildNodes.AddRange(node.ChildNodes);
				node = copy;
			}

			XmlName masAddress = new XmlName("mask");
			// A mask on the referencing element replaces any mask the definition carries.
			if (node != null && element.Attributes.ContainsKey(masAddress))
			{
				node.Attributes[masAddress] = element.Attributes[masAddress];
			}

			XmlName transformAddress = new XmlName("transform");
			// The referencing element's transform replaces the definition's transform on the copy.
			// The two are not combined.
			if (node != null && element.Attributes.ContainsKey(transformAddress))
			{
				node.Attributes[transformAddress] = element.Attributes[transformAddress];
			}

			return node;
		}

		/// <summary>
		/// Like AllocateNode, but the match must be named outputMap. It may be a direct child of
		/// any ancestor or a child of a "defs" there. The value is read through GetPresentationValue, so
		/// it can also come from style or CSS.
		/// </summary>
		internal static XmlNode ResolveNamedReference(XmlNode element, XmlName attributeName, string elementName)
		{
			XmlNode node = null;
			XmlName xmlName = new XmlName("id");

			//get referenced name value
			string value = GetPresentationValue(element, attributeName);
			if (!string.IsNullOrEmpty(value))
			{
				if (value.StartsWith("url(")) value = value.Substring(4, value.Length - 5);
				if (value.StartsWith("#")) value = value.Substring(1);

				for (XmlNode parent = element.ParentNode; parent != null; parent = parent.ParentNode)
				{
					for (int i = 0; i < parent.ChildNodes.Count; i++)
					{
						// A direct child of the ancestor matches when both its name and its id
						// match. Children of "defs" at the same level are checked just below.
						if (parent.ChildNodes[i].Name.Value == elementName)
						{
							string rrr = null;
							parent.ChildNodes[i].Attributes.TryGetValue(xmlName, out rrr);

							if (rrr == value)
							{
								node = parent.ChildNodes[i];
								// This break ends the scan of the ancestor's children, so a direct
								// match stops the search at once. A match inside a "defs" only
								// ends the inner loop, and a later sibling can still replace it.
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

								// The name is checked as well as the id. If a "mask" and a
								// "pattern" share an id, only the one named elementName is
								// returned.
								if (defs.ChildNodes[j].Name.Value == elementName)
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
		/// Same search as ResolveNamedReference with the element name fixed to "clipPath". The
		/// reference is read from the element's own attribute only, not from style or CSS. Returns
		/// the clipPath node itself, not a copy, or null when nothing matches.
		/// </summary>
		internal static XmlNode ResolveClipPath(XmlNode element, XmlName attributeName)
		{
			XmlNode node = null;
			XmlName xmlName = new XmlName("id");

			//get referenced name value
			string maskValue = null;
			if (element.Attributes.TryGetValue(attributeName, out maskValue))
			{
				// Same url(#id) stripping as in ResolveReference: url(#c1) becomes c1.
				if (maskValue.StartsWith("url(")) maskValue = maskValue.Substring(4, maskValue.Length-5);
				if (maskValue.StartsWith("#")) maskValue = maskValue.Substring(1);

				for (XmlNode parent = element.ParentNode; parent != null; parent = parent.ParentNode)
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
		/// Returns a factor read through GetPresentationValue, so it may come from style, CSS or an
		/// ancestor. "50%" gives 50 / 100 = 0.5, "0.25" gives 0.25, and a missing value gives 1.
		/// The value is not clamped, so "150%" yields 1.5.
		/// </summary>
		internal static double GetOpacity(XmlNode node, XmlName attributeName)
		{
			double output = 1;

			string content = GetPresentationValue(node, attributeName);
			if (!string.IsNullOrEmpty(content))
			{
				double div = 1;
				if (content.EndsWith("%"))
				{
					div = 100;
					content = content.Substring(0, content.Length - 1);
				}

				// An unparseable value falls back to 1 without the percent division. For example
				// "abc%" gives 1, not 0.01.
				if (!double.TryParse(content, NumberStyles.Float, CultureInfo.InvariantCulture, out output))
				{
					output = 1;
				}
				else output /= div;
			}

			return output;
		}

		/// <summary>
		/// Builds a PNG or JPEG image from the attribute value, which is either a data URI or a
		/// file path. The result is null for http addresses, other formats, missing files, and
		/// paths that fall outside baseFolder. When a mask element supplies a grayscale image, that
		/// image becomes a soft mask on the result.
		/// </summary>
		internal static PdfImage LoadImage(XmlNode node, XmlName attributeName, string baseFolder)
		{
			PdfImage image = null;

			XmlName uriAddress = new XmlName("id");

			string uri = null;
			if (node.Attributes.TryGetValue(attributeName, out uri))
			{
				// For "data:image/png;base64,iVBOR..." the head is "data:image/png;base64" and the
				// payload is everything after the first comma. Data URIs that are not base64 leave
				// the image null.
				if (uri.StartsWith("data"))
				{
					int pos = uri.IndexOf(',');
					if (pos != -1)
					{
						string head = uri.Substring(0, pos);
						string value = uri.Substring(pos+1);

						if (head.IndexOf("base64") != -1)
						{
							// Convert.FromBase64String throws FormatException on a malformed
							// payload, and the exception is not caught here.
							byte[] data = Convert.FromBase64String(value);
							MemoryStream ms = new MemoryStream(data);

							if (head.IndexOf("image/png") != -1)
							{
								image = new PdfPngImage(ms);
							}
							// The type is found by a case-sensitive substring search of the head.
							// A head that names neither type leaves the image null.
							if (head.IndexOf("image/jpg") != -1 || head.IndexOf("image/jpeg") != -1)
							{
								image = new PdfJpegImage(ms);
							}
						}
					}
				}
				else
				{
					// Values beginning with "http" (including https) are not fetched, so the image
					// stays null.
					if (!uri.StartsWith("http"))
					{
						// Relative paths are resolved against baseFolder by plain concatenation, so
						// baseFolder must already end with a separator.
						if (baseFolder != null) uri = baseFolder + uri;

						// With a base folder, the combined path must resolve inside it, so
						// "../other/x.png" is rejected. Without a base folder, the path is used as
						// given, and File.Exists resolves a relative path against the process's
						// current directory.
						if ((baseFolder == null || LiesWithin(baseFolder, uri)) && File.Exists(uri))
						{
							byte[] data = File.ReadAllBytes(uri);
							MemoryStream ms = new MemoryStream(data);

							// The extension picks the image class and is matched case-sensitively,
							// so "photo.PNG" yields null.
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
				// The mask reference is read through GetPresentationValue and must point to an
				// element named "mask"; other referenced elements are ignored.
				XmlNode dataNode = ResolveNamedReference(node, new XmlName("mask"), "mask");
				if (dataNode != null)
				{
					if (dataNode.ChildNodes.Count >0)
					{
						if (dataNode.ChildNodes[0].Name.Value == "image")
						{
							// The mask's first child is loaded recursively with the same attribute
							// name and base folder, so it follows the same data-URI and path
							// rules.
							PdfImage maskImage = LoadImage(dataNode.ChildNodes[0], attributeName, baseFolder);
							if (maskImage != null)
							{
								// Only 8-bit, single-component (grayscale) mask images become a
								// soft mask. Any other mask is silently dropped and the image is
								// returned unmasked.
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
		/// Checks whether path resolves inside folder by comparing full paths, ignoring case. A
		/// separator is appended to the root, so folder "C:\img" does not accept "C:\images\a.png".
		/// An empty folder means the current directory. Any exception from Path.GetFullPath, such
		/// as invalid path characters, gives false.
		/// </summary>
		private static bool LiesWithin(string folder, string path)
		{
			try
			{
				string root = Path.GetFullPath(folder.Length == 0 ? "." : folder);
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
		/// Finds a linearGradient or radialGradient with the referenced id, either as a direct
		/// child of an ancestor or inside one of its "defs", nearest ancestor first. The node found
		/// is returned itself, not a copy.
		/// </summary>
		internal static XmlNode ResolveGradient(XmlNode element, XmlName attributeName)
		{
			XmlNode node = null;
			XmlName xmlName = new XmlName("id");

			string value = null;
			if (element.Attributes.TryGetValue(attributeName, out value))
			{
				if (value.StartsWith("url(")) value = value.Substring(4, value.Length-5);
				if (value.StartsWith("#")) value = value.Substring(1);

				for (XmlNode parent = element.ParentNode; parent != null; parent = parent.ParentNode)
				{
					for(int i=0; i<parent.ChildNodes.Count; i++)
					{
						// A direct match breaks the loop over the ancestor's children. A match
						// inside "defs" only breaks the inner loop, so a later sibling can replace
						// it.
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
				// For a gradient that inherits through xlink:href, the referenced gradient is
				// resolved recursively, so chains of several links are followed. The geometry
				// attributes of the referencing gradient are then copied onto it.
				XmlName inheritanceName = new XmlName("xlink:href");
				if (node.Attributes.ContainsKey(inheritanceName))
				{
					XmlNode inheritance = ResolveGradient(node, inheritanceName);
					if (inheritance != null)
					{
						// Only these ten geometry attributes are carried over. Any other
						// attribute, such as gradientTransform, is not carried over.
						CopyAttributes(node, inheritance, new string[] { "gradientUnits", "x1", "y1", "x2", "y2", "cx", "cy", "r", "fx", "fy" });
					}
					// The referenced gradient is returned, so the stops used are its child nodes,
					// not those of the gradient that referenced it.
					node = inheritance;
				}
			}

			return node;
		}

		/// <summary>
		/// Copies only the listed attributes that source actually has, overwriting the target's
		/// values. Attributes absent from source leave the target's value in place.
		/// </summary>
		private static void CopyAttributes(XmlNode source, XmlNode target, string[] attributeNames)
		{
			for(int i=0; i<attributeNames.Length; i++)
			{
				XmlName address2 = new XmlName(attributeNames[i]);
				if (source.Attributes.ContainsKey(address2))
				{
					target.Attributes[address2] = source.Attributes[address2];
				}
			}
		}

		/// <summary>
		/// Returns defaultValue when the reference does not resolve, and also when the resolved
		/// element is named neither linearGradient nor radialGradient.
		/// </summary>
		internal static PdfColor CreateGradientColor(XmlNode element, XmlName attributeName, PdfVisualRectangle bounds, PdfColor defaultValue)
		{
			PdfColor color = defaultValue;

			XmlNode node = ResolveGradient(element, attributeName);
			if (node != null)
			{
				if (node.Name.Value == "linearGradient")
				{
					color = CreateLinearGradient(node, bounds);
				}
				if (node.Name.Value == "radialGradient")
				{
					color = CreateRadialGradient(node, bounds);
				}
			}

			return color;
		}

		private static PdfColor CreateLinearGradient(XmlNode node, PdfVisualRectangle bounds)
		{
			//get gradient coord
			double x1 = GetNumberAttribute(node, new XmlName("x1"), 0);
			double y1 = GetNumberAttribute(node, new XmlName("y1"), 0);
			double x2 = GetNumberAttribute(node, new XmlName("x2"), 1);
			double y2 = GetNumberAttribute(node, new XmlName("y2"), 1);

			string gradientUnits = "objectBoundingBox";
			// Any value other than "objectBoundingBox", such as "userSpaceOnUse", leaves the
			// coordinates as user-space numbers.
			if (!node.Attributes.TryGetValue(new XmlName("gradientUnits"), out gradientUnits)) gradientUnits = "objectBoundingBox";
			if (gradientUnits == "objectBoundingBox")
			{
				// Maps fractions onto the bounds. With Left 10, Top 20, Width 200 and Height 100,
				// the defaults (0,0) to (1,1) become (10,20) to (210,120).
				x1 = bounds.Left + bounds.Width * x1;
				y1 = bounds.Top + bounds.Height * y1;
				x2 = bounds.Left + bounds.Width * x2;
				y2 = bounds.Top + bounds.Height * y2;
			}

			//build function
			PdfFunction f = CreateStopsFunction(node);

			// Both ends are extended, so points beyond the axis keep the first or last stop
			// colour. The RGB colour space matches the RGB colours produced by ParseColor for the
			// stops.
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

		private static PdfColor CreateRadialGradient(XmlNode node, PdfVisualRectangle bounds)
		{
			//get gradient coord
			double cx = GetNumberAttribute(node, new XmlName("cx"), 0);
			double cy = GetNumberAttribute(node, new XmlName("cy"), 0);
			double r =  GetNumberAttribute(node, new XmlName("r"),  0.5);
			// The focus defaults to the raw cx and cy, before mapping, so the mapping below moves
			// both alike and an unset focus stays on the centre.
			double fx = GetNumberAttribute(node, new XmlName("fx"), cx);
			double fy = GetNumberAttribute(node, new XmlName("fy"), cy);

			string gradientUnits = "objectBoundingBox";
			if (!node.Attributes.TryGetValue(new XmlName("gradientUnits"), out gradientUnits)) gradientUnits = "objectBoundingBox";
			if (gradientUnits == "objectBoundingBox")
			{
				cx = bounds.Left + bounds.Width * cx;
				cy = bounds.Top + bounds.Height * cy;
				// The radius is scaled by the width only. With Width 100, Height 50 and r 0.5, the
				// end radius is 50 whatever the height.
				r  = bounds.Width * r;
				fx = bounds.Left + bounds.Width * fx;
				fy = bounds.Top + bounds.Height * fy;
			}

			//build function
			PdfFunction f = CreateStopsFunction(node);

			// The colour spreads from a zero-radius circle at the focus out to the circle of
			// radius r at the centre.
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
		/// Turns the gradient's stop children into a PDF function over the domain [0,1]. The stops
		/// are padded so that offsets 0 and 1 are always present. Two entries give one linear
		/// interpolation; more entries give a stitching function of linear pieces.
		/// </summary>
		private static PdfFunction CreateStopsFunction(XmlNode node)
		{
			PdfFunction f = null;

			//1.
			List<double> bounds = new List<double>();

			//2.
			List<PdfColor> colors = new List<PdfColor>();

			bool isInPercent = false;

			// Every child node counts as a stop; the element name is not checked.
			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				XmlNode v = node.ChildNodes[i];

				// "40%" is read as 40 with the percent flag set and divided down to 0.4. A plain
				// "0.4" is kept as it is.
				double offset = GetNumberAttribute(v, new XmlName("offset"), 0, out isInPercent);
				if (isInPercent) offset /= 100;

				bounds.Add(offset);

				// The stop colour comes from the stop-color attribute only, not from style or CSS,
				// and is black when that attribute is absent.
				PdfColor color = GetColorAttribute(v, new XmlName("stop-color"), PdfRgbColor.Black);
				colors.Add(color);
			}

			// Pads both ends by repeating the end colours. Stops at 0.3 red and 0.7 blue become
			// offsets [0, 0.3, 0.7, 1] with colours [red, red, blue, blue].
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
				// With exactly two entries, one exponential function of exponent 1 interpolates
				// linearly from C0 to C1.
				PdfExponentialFunction fc = new PdfExponentialFunction();
				fc.Exponent = 1;
				fc.Domain = new double[] { 0, 1 };
				fc.C0 = colors[0].Components;
				fc.C1 = colors[1].Components;

				f = fc;
			}
			else
			{
				// For k colours there are k - 1 linear pieces. The padded example above gives
				// three pieces: red to red, red to blue, and blue to blue.
				PdfStitchingFunction fc = new PdfStitchingFunction();
				fc.Domain = new double[] {0, 1};

				//5.
				List<double> encode = new List<double>();

				for (int i=0; i< colors.Count-1; i++)
				{
					PdfExponentialFunction ff = new PdfExponentialFunction();
					ff.Exponent = 1;
					ff.Domain = new double[] { 0, 1 };
					ff.C0 = colors[i].Components;
					ff.C1 = colors[i+1].Components;
					fc.Functions.Add(ff);

					// Each piece maps its sub-interval onto its own [0,1] domain, so Encode is [0
					// 1] repeated once per piece.
					encode.Add(0);
					encode.Add(1);
				}

				fc.Encode = encode.ToArray();

				//4.
				bounds.RemoveAt(bounds.Count - 1);
				bounds.RemoveAt(0);
				// Bounds keeps only the interior break points, for example [0.3, 0.7]. They are
				// not sorted here, so the stops must already be in increasing order.
				fc.Bounds = bounds.ToArray();

				f = fc;
			}

			return f;
		}

		/// <summary>
		/// Reads stroke and fill presentation values, which may be inherited or come from style and
		/// CSS. It builds a pen and a brush, either of which may come out null. Stroke and fill
		/// colours are either url() gradient references or colour strings.
		/// </summary>
		internal static void GetPenAndBrush(XmlNode node, XmlName strokeAttributeName, XmlName fillAttributeName,  //Stroke | Fill
											PdfVisualRectangle bounds,
											out PdfPen pen,
											out PdfBrush brush)
		{
			//Stroke (Pen)
			PdfColor penColor = null;
			string value = GetPresentationValue(node, strokeAttributeName);
			// A url() stroke becomes a gradient pattern colour. If the gradient cannot be
			// resolved, the default null applies and no pen is made.
			if(value.StartsWith("url"))
			{
				penColor = CreateGradientColor(node, strokeAttributeName, bounds, null);
			}
			else
			{
				// The default is null, so an absent stroke (an empty string) or "none" leaves
				// penColor null and no pen is made.
				penColor = ParseColor(value, null);
			}

			string strokeWidthValue = GetPresentationValue(node, new XmlName("stroke-width"));
			double strokeWidth = 1;
			// Units are converted to points by ParseLength, so "1mm" gives about 2.83.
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
				// Splits on commas and spaces and skips pieces that do not parse. "5, 3" gives
				// "5", "" and "3", which become [5, 3].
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
			string value2 = GetPresentationValue(node, fillAttributeName);
			if (value2.StartsWith("url"))
			{
				brushColor = CreateGradientColor(node, fillAttributeName, bounds, null);
			}
			else
			{
				// An absent fill leaves the brush black; "none" gives null and therefore no brush.
				brushColor = ParseColor(value2, PdfRgbColor.Black);
			}

			string opacityOfFilling = GetPresentationValue(node, new XmlName("fill-opacity"));
			double opacity = 1;
			if (opacityOfFilling.Length > 0)
			{
				if (!double.TryParse(opacityOfFilling, NumberStyles.Float, CultureInfo.InvariantCulture, out opacity)) opacity = 1;
			}
			// Only an opacity of exactly 0 drops the brush. Any other fill-opacity value has no
			// effect on the colour.
			if (opacity == 0) brushColor = null;

			// A pattern colour, which is what a gradient produces, needs the pattern variant of
			// the brush and pen.
			brush = brushColor != null ? (brushColor.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfBrush(brushColor) : new PdfPatternBrush(brushColor as PdfPatternColor)) : null;
			// A stroke width of zero suppresses the pen even when a stroke colour is set.
			pen = penColor != null && strokeWidth != 0 ? (penColor.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfPen(penColor, strokeWidth) : new PdfPatternPen(penColor as PdfPatternColor, strokeWidth)) : null;
			if (pen != null)
			{
				pen.LineCap = strokeLineCap;
				pen.LineJoin = strokeLineJoin;
				pen.DashOffset = strokeDashOffset;
				pen.DashPattern = strokeDashArray;
			}
		}

		/// <summary>
		/// "round" and "square" map to the matching caps. "butt" and any unknown keyword keep the
		/// default.
		/// </summary>
		internal static PdfLineCap ParseLineCap(string value, PdfLineCap defaultValue)
		{
			switch (value)
			{
				case "butt": break;
				case "round": defaultValue = PdfLineCap.Round; break;
				case "square": defaultValue = PdfLineCap.Square; break;

			}

			return defaultValue;
		}

		/// <summary>
		/// "round" and "bevel" map to the matching joins. "miter" and any unknown keyword keep the
		/// default.
		/// </summary>
		internal static PdfLineJoin ParseLineJoin(string value, PdfLineJoin defaultValue)
		{
			switch (value)
			{
				case "miter": break;
				case "round": defaultValue = PdfLineJoin.Round; break;
				case "bevel": defaultValue = PdfLineJoin.Bevel; break;

			}

			return defaultValue;
		}

		/// <summary>
		/// The percent flag is discarded, so "50%" returns 50.
		/// </summary>
		internal static double ParseLength(string value, double defaultValue)
		{
			bool b;
			return ParseLength(value, 0, out b);
		}

		/// <summary>
		/// Converts a length string to points at 72 per inch. "2cm" gives 2 × 72 / 2.54 ≈ 56.69,
		/// "10mm" ≈ 28.35 and "1in" = 72. The suffixes pt, px and em are stripped with a factor of
		/// 1.
		/// </summary>
		internal static double ParseLength(string value, double defaultValue, out bool isPercent)
		{
			isPercent = false;

			double output = defaultValue;
			double indent = 1;

			value = value.Trim();
			// The percent sign is removed first and the number is returned unscaled with isPercent
			// set, so the caller decides what 100% means.
			if (value.EndsWith("%"))
			{
				isPercent = true;
				value = value.Substring(0, value.Length - 1);
			}

			if (value.EndsWith("cm"))
			{
				indent = 72 / 2.54d;
				value = value.Substring(0, value.Length - 2);
			}
			else if (value.EndsWith("mm"))
			{
				indent = 72 / (10*2.54);
				value = value.Substring(0, value.Length - 2);
			}
			else if (value.EndsWith("in"))
			{
				indent = 72;
				value = value.Substring(0, value.Length - 2);
			}
			else if (value.EndsWith("pt") || value.EndsWith("px") || value.EndsWith("em"))
			{
				value = value.Substring(0, value.Length - 2);
			}

			// The number must use a dot as the decimal separator, because it is parsed with the
			// invariant culture.
			double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out output);
			return output * indent;
		}

		internal static double GetNumberAttribute(XmlNode node, XmlName attributeName, double defaultValue)
		{
			bool b = false;
			return GetNumberAttribute(node, attributeName, defaultValue, out b);
		}

		/// <summary>
		/// defaultValue applies only when the attribute is missing. A present value goes through
		/// ParseLength, so unit suffixes are converted to points.
		/// </summary>
		internal static double GetNumberAttribute(XmlNode node, XmlName attributeName, double defaultValue, out bool isPercent)
		{
			isPercent = false;

			double output = defaultValue;

			string content = null;
			if(node.Attributes.TryGetValue(attributeName, out content))
			{
				output = ParseLength(content, defaultValue, out isPercent);
			}

			return output;
		}

		/// <summary>
		/// defaultValue is returned when the attribute is missing, and ParseColor also falls back
		/// to it for empty or unknown colour strings.
		/// </summary>
		internal static PdfColor GetColorAttribute(XmlNode node, XmlName attributeName, PdfColor defaultValue)
		{
			PdfColor color = defaultValue;

			string content = null;
			if (node.Attributes.TryGetValue(attributeName, out content))
			{
				color = ParseColor(content, color);
			}

			return color;
		}

		/// <summary>
		/// Parses hex, rgb() and named SVG colours into RGB. "none" gives null; an empty or
		/// unrecognised value gives defaultValue.
		/// </summary>
		internal static PdfColor ParseColor(string value, PdfColor defaultValue)
		{
			PdfColor colorOut = defaultValue;

			value = value.Trim();
			// "none" yields null even when a default is given; callers treat null as "do not
			// paint".
			if (value == "none")
			{
				colorOut = null;
			}
			else if (value != "")
			{
				if (value.StartsWith("#"))
				{
					int r = 0;
					int g = 0;
					int b = 0;

					// Seven characters ("#rrggbb") use two hex digits per channel; any other
					// length uses one digit per channel. Digits that fail to parse leave the
					// channel at 0.
					int coef = value.Length == 7 ? 2 : 1;

					int.TryParse(value.Substring(1, coef), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out r);
					int.TryParse(value.Substring(1+coef, coef), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out g);
					int.TryParse(value.Substring(1+2*coef, coef), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b);

					if (coef == 1)
					{
						// A short hex digit is doubled: "#f80" gives r = 15 × 16 + 15 = 255, g =
						// 136 and b = 0.
						r = r * 16 + r;
						g = g * 16 + g;
						b = b * 16 + b;
					}
					
					colorOut = new PdfRgbColor((byte)r, (byte)g, (byte)b);
				}
				else
					if(value.StartsWith("rgb"))
				{
					// "rgb(255, 128, 0)" becomes "255, 128, 0" and is split on commas. Any count
					// other than three values keeps the default.
					value = value.Substring(3);
					value = value.Replace("(", "");
					value = value.Replace(")", "");
					string[] numbersOriginal = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

					if (numbersOriginal.Length == 3)
					{
						int r = 0;
						int g = 0;
						int b = 0;

						// NumberStyles.Integer accepts surrounding whitespace, so " 128" parses.
						// Percentages such as "50%" do not parse and become 0.
						int.TryParse(numbersOriginal[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out r);
						int.TryParse(numbersOriginal[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out g);
						int.TryParse(numbersOriginal[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out b);

						colorOut = new PdfRgbColor((byte)r, (byte)g, (byte)b);
					}
				}
				else
				{
					// The SVG colour keywords, matched case-sensitively after trimming. An
					// unlisted name keeps defaultValue.
					if (value == "aliceblue") {colorOut = new PdfRgbColor((byte) 240, (byte) 248, (byte) 255);} else
					if (value == "antiquewhite") {colorOut = new PdfRgbColor((byte) 250, (byte) 235, (byte) 215);} else
					if (value == "aqua") {colorOut = new PdfRgbColor((byte) 0, (byte) 255, (byte) 255);} else
					if (value == "aquamarine") {colorOut = new PdfRgbColor((byte) 127, (byte) 255, (byte) 212);} else
					if (value == "azure") {colorOut = new PdfRgbColor((byte) 240, (byte) 255, (byte) 255);} else
					if (value == "beige") {colorOut = new PdfRgbColor((byte) 245, (byte) 245, (byte) 220);} else
					if (value == "bisque") {colorOut = new PdfRgbColor((byte) 255, (byte) 228, (byte) 196);} else
					if (value == "black") {colorOut = new PdfRgbColor((byte) 0, (byte) 0, (byte) 0);} else
					if (value == "blanchedalmond") {colorOut = new PdfRgbColor((byte) 255, (byte) 235, (byte) 205);} else
					if (value == "blue") {colorOut = new PdfRgbColor((byte) 0, (byte) 0, (byte) 255);} else
					if (value == "blueviolet") {colorOut = new PdfRgbColor((byte) 138, (byte) 43, (byte) 226);} else
					if (value == "brown") {colorOut = new PdfRgbColor((byte) 165, (byte) 42, (byte) 42);} else
					if (value == "burlywood") {colorOut = new PdfRgbColor((byte) 222, (byte) 184, (byte) 135);} else
					if (value == "cadetblue") {colorOut = new PdfRgbColor((byte) 95, (byte) 158, (byte) 160);} else
					if (value == "chartreuse") {colorOut = new PdfRgbColor((byte) 127, (byte) 255, (byte) 0);} else
					if (value == "chocolate") {colorOut = new PdfRgbColor((byte) 210, (byte) 105, (byte) 30);} else
					if (value == "coral") {colorOut = new PdfRgbColor((byte) 255, (byte) 127, (byte) 80);} else
					if (value == "cornflowerblue") {colorOut = new PdfRgbColor((byte) 100, (byte) 149, (byte) 237);} else
					if (value == "cornsilk") {colorOut = new PdfRgbColor((byte) 255, (byte) 248, (byte) 220);} else
					if (value == "crimson") {colorOut = new PdfRgbColor((byte) 220, (byte) 20, (byte) 60);} else
					if (value == "cyan") {colorOut = new PdfRgbColor((byte) 0, (byte) 255, (byte) 255);} else
					if (value == "darkblue") {colorOut = new PdfRgbColor((byte) 0, (byte) 0, (byte) 139);} else
					if (value == "darkcyan") {colorOut = new PdfRgbColor((byte) 0, (byte) 139, (byte) 139);} else
					if (value == "darkgoldenrod") {colorOut = new PdfRgbColor((byte) 184, (byte) 134, (byte) 11);} else
					if (value == "darkgray") {colorOut = new PdfRgbColor((byte) 169, (byte) 169, (byte) 169);} else
					if (value == "darkgreen") {colorOut = new PdfRgbColor((byte) 0, (byte) 100, (byte) 0);} else
					if (value == "darkgrey") {colorOut = new PdfRgbColor((byte) 169, (byte) 169, (byte) 169);} else
					if (value == "darkkhaki") {colorOut = new PdfRgbColor((byte) 189, (byte) 183, (byte) 107);} else
					if (value == "darkmagenta") {colorOut = new PdfRgbColor((byte) 139, (byte) 0, (byte) 139);} else
					if (value == "darkolivegreen") {colorOut = new PdfRgbColor((byte) 85, (byte) 107, (byte) 47);} else
					if (value == "darkorange") {colorOut = new PdfRgbColor((byte) 255, (byte) 140, (byte) 0);} else
					if (value == "darkorchid") {colorOut = new PdfRgbColor((byte) 153, (byte) 50, (byte) 204);} else
					if (value == "darkred") {colorOut = new PdfRgbColor((byte) 139, (byte) 0, (byte) 0);} else
					if (value == "darksalmon") {colorOut = new PdfRgbColor((byte) 233, (byte) 150, (byte) 122);} else
					if (value == "darkseagreen") {colorOut = new PdfRgbColor((byte) 143, (byte) 188, (byte) 143);} else
					if (value == "darkslateblue") {colorOut = new PdfRgbColor((byte) 72, (byte) 61, (byte) 139);} else
					if (value == "darkslategray") {colorOut = new PdfRgbColor((byte) 47, (byte) 79, (byte) 79);} else
					if (value == "darkslategrey") {colorOut = new PdfRgbColor((byte) 47, (byte) 79, (byte) 79);} else
					if (value == "darkturquoise") {colorOut = new PdfRgbColor((byte) 0, (byte) 206, (byte) 209);} else
					if (value == "darkviolet") {colorOut = new PdfRgbColor((byte) 148, (byte) 0, (byte) 211);} else
					if (value == "deeppink") {colorOut = new PdfRgbColor((byte) 255, (byte) 20, (byte) 147);} else
					if (value == "deepskyblue") {colorOut = new PdfRgbColor((byte) 0, (byte) 191, (byte) 255);} else
					if (value == "dimgray") {colorOut = new PdfRgbColor((byte) 105, (byte) 105, (byte) 105);} else
					if (value == "dimgrey") {colorOut = new PdfRgbColor((byte) 105, (byte) 105, (byte) 105);} else
					if (value == "dodgerblue") {colorOut = new PdfRgbColor((byte) 30, (byte) 144, (byte) 255);} else
					if (value == "firebrick") {colorOut = new PdfRgbColor((byte) 178, (byte) 34, (byte) 34);} else
					if (value == "floralwhite") {colorOut = new PdfRgbColor((byte) 255, (byte) 250, (byte) 240);} else
					if (value == "forestgreen") {colorOut = new PdfRgbColor((byte) 34, (byte) 139, (byte) 34);} else
					if (value == "fuchsia") {colorOut = new PdfRgbColor((byte) 255, (byte) 0, (byte) 255);} else
					if (value == "gainsboro") {colorOut = new PdfRgbColor((byte) 220, (byte) 220, (byte) 220);} else
					if (value == "ghostwhite") {colorOut = new PdfRgbColor((byte) 248, (byte) 248, (byte) 255);} else
					if (value == "gold") {colorOut = new PdfRgbColor((byte) 255, (byte) 215, (byte) 0);} else
					if (value == "goldenrod") {colorOut = new PdfRgbColor((byte) 218, (byte) 165, (byte) 32);} else
					if (value == "gray") {colorOut = new PdfRgbColor((byte) 128, (byte) 128, (byte) 128);} else
					if (value == "green") {colorOut = new PdfRgbColor((byte) 0, (byte) 128, (byte) 0);} else
					if (value == "greenyellow") {colorOut = new PdfRgbColor((byte) 173, (byte) 255, (byte) 47);} else
					if (value == "grey") {colorOut = new PdfRgbColor((byte) 128, (byte) 128, (byte) 128);} else
					if (value == "honeydew") {colorOut = new PdfRgbColor((byte) 240, (byte) 255, (byte) 240);} else
					if (value == "hotpink") {colorOut = new PdfRgbColor((byte) 255, (byte) 105, (byte) 180);} else
					if (value == "indianred") {colorOut = new PdfRgbColor((byte) 205, (byte) 92, (byte) 92);} else
					if (value == "indigo") {colorOut = new PdfRgbColor((byte) 75, (byte) 0, (byte) 130);} else
					if (value == "ivory") {colorOut = new PdfRgbColor((byte) 255, (byte) 255, (byte) 240);} else
					if (value == "khaki") {colorOut = new PdfRgbColor((byte) 240, (byte) 230, (byte) 140);} else
					if (value == "lavender") {colorOut = new PdfRgbColor((byte) 230, (byte) 230, (byte) 250);} else
					if (value == "lavenderblush") {colorOut = new PdfRgbColor((byte) 255, (byte) 240, (byte) 245);} else
					if (value == "lawngreen") {colorOut = new PdfRgbColor((byte) 124, (byte) 252, (byte) 0);} else
					if (value == "lemonchiffon") {colorOut = new PdfRgbColor((byte) 255, (byte) 250, (byte) 205);} else
					if (value == "lightblue") {colorOut = new PdfRgbColor((byte) 173, (byte) 216, (byte) 230);} else
					if (value == "lightcoral") {colorOut = new PdfRgbColor((byte) 240, (byte) 128, (byte) 128);} else
					if (value == "lightcyan") {colorOut = new PdfRgbColor((byte) 224, (byte) 255, (byte) 255);} else
					if (value == "lightgoldenrodyellow") {colorOut = new PdfRgbColor((byte) 250, (byte) 250, (byte) 210);} else
					if (value == "lightgray") {colorOut = new PdfRgbColor((byte) 211, (byte) 211, (byte) 211);} else
					if (value == "lightgreen") {colorOut = new PdfRgbColor((byte) 144, (byte) 238, (byte) 144);} else
					if (value == "lightgrey") {colorOut = new PdfRgbColor((byte) 211, (byte) 211, (byte) 211);} else
					if (value == "lightpink") {colorOut = new PdfRgbColor((byte) 255, (byte) 182, (byte) 193);} else
					if (value == "lightsalmon") {colorOut = new PdfRgbColor((byte) 255, (byte) 160, (byte) 122);} else
					if (value == "lightseagreen") {colorOut = new PdfRgbColor((byte) 32, (byte) 178, (byte) 170);} else
					if (value == "lightskyblue") {colorOut = new PdfRgbColor((byte) 135, (byte) 206, (byte) 250);} else
					if (value == "lightslategray") {colorOut = new PdfRgbColor((byte) 119, (byte) 136, (byte) 153);} else
					if (value == "lightslategrey") {colorOut = new PdfRgbColor((byte) 119, (byte) 136, (byte) 153);} else
					if (value == "lightsteelblue") {colorOut = new PdfRgbColor((byte) 176, (byte) 196, (byte) 222);} else
					if (value == "lightyellow") {colorOut = new PdfRgbColor((byte) 255, (byte) 255, (byte) 224);} else
					if (value == "lime") {colorOut = new PdfRgbColor((byte) 0, (byte) 255, (byte) 0);} else
					if (value == "limegreen") {colorOut = new PdfRgbColor((byte) 50, (byte) 205, (byte) 50);} else
					if (value == "linen") {colorOut = new PdfRgbColor((byte) 250, (byte) 240, (byte) 230);} else
					if (value == "magenta") {colorOut = new PdfRgbColor((byte) 255, (byte) 0, (byte) 255);} else
					if (value == "maroon") {colorOut = new PdfRgbColor((byte) 128, (byte) 0, (byte) 0);} else
					if (value == "mediumaquamarine") {colorOut = new PdfRgbColor((byte) 102, (byte) 205, (byte) 170);} else
					if (value == "mediumblue") {colorOut = new PdfRgbColor((byte) 0, (byte) 0, (byte) 205);} else
					if (value == "mediumorchid") {colorOut = new PdfRgbColor((byte) 186, (byte) 85, (byte) 211);} else
					if (value == "mediumpurple") {colorOut = new PdfRgbColor((byte) 147, (byte) 112, (byte) 219);} else
					if (value == "mediumseagreen") {colorOut = new PdfRgbColor((byte) 60, (byte) 179, (byte) 113);} else
					if (value == "mediumslateblue") {colorOut = new PdfRgbColor((byte) 123, (byte) 104, (byte) 238);} else
					if (value == "mediumspringgreen") {colorOut = new PdfRgbColor((byte) 0, (byte) 250, (byte) 154);} else
					if (value == "mediumturquoise") {colorOut = new PdfRgbColor((byte) 72, (byte) 209, (byte) 204);} else
					if (value == "mediumvioletred") {colorOut = new PdfRgbColor((byte) 199, (byte) 21, (byte) 133);} else
					if (value == "midnightblue") {colorOut = new PdfRgbColor((byte) 25, (byte) 25, (byte) 112);} else
					if (value == "mintcream") {colorOut = new PdfRgbColor((byte) 245, (byte) 255, (byte) 250);} else
					if (value == "mistyrose") {colorOut = new PdfRgbColor((byte) 255, (byte) 228, (byte) 225);} else
					if (value == "moccasin") {colorOut = new PdfRgbColor((byte) 255, (byte) 228, (byte) 181);} else
					if (value == "navajowhite") {colorOut = new PdfRgbColor((byte) 255, (byte) 222, (byte) 173);} else
					if (value == "navy") {colorOut = new PdfRgbColor((byte) 0, (byte) 0, (byte) 128);} else
					if (value == "oldlace") {colorOut = new PdfRgbColor((byte) 253, (byte) 245, (byte) 230);} else
					if (value == "olive") {colorOut = new PdfRgbColor((byte) 128, (byte) 128, (byte) 0);} else
					if (value == "olivedrab") {colorOut = new PdfRgbColor((byte) 107, (byte) 142, (byte) 35);} else
					if (value == "orange") {colorOut = new PdfRgbColor((byte) 255, (byte) 165, (byte) 0);} else
					if (value == "orangered") {colorOut = new PdfRgbColor((byte) 255, (byte) 69, (byte) 0);} else
					if (value == "orchid") {colorOut = new PdfRgbColor((byte) 218, (byte) 112, (byte) 214);} else
					if (value == "palegoldenrod") {colorOut = new PdfRgbColor((byte) 238, (byte) 232, (byte) 170);} else
					if (value == "palegreen") {colorOut = new PdfRgbColor((byte) 152, (byte) 251, (byte) 152);} else
					if (value == "paleturquoise") {colorOut = new PdfRgbColor((byte) 175, (byte) 238, (byte) 238);} else
					if (value == "palevioletred") {colorOut = new PdfRgbColor((byte) 219, (byte) 112, (byte) 147);} else
					if (value == "papayawhip") {colorOut = new PdfRgbColor((byte) 255, (byte) 239, (byte) 213);} else
					if (value == "peachpuff") {colorOut = new PdfRgbColor((byte) 255, (byte) 218, (byte) 185);} else
					if (value == "peru") {colorOut = new PdfRgbColor((byte) 205, (byte) 133, (byte) 63);} else
					if (value == "pink") {colorOut = new PdfRgbColor((byte) 255, (byte) 192, (byte) 203);} else
					if (value == "plum") {colorOut = new PdfRgbColor((byte) 221, (byte) 160, (byte) 221);} else
					if (value == "powderblue") {colorOut = new PdfRgbColor((byte) 176, (byte) 224, (byte) 230);} else
					if (value == "purple") {colorOut = new PdfRgbColor((byte) 128, (byte) 0, (byte) 128);} else
					if (value == "red") {colorOut = new PdfRgbColor((byte) 255, (byte) 0, (byte) 0);} else
					if (value == "rosybrown") {colorOut = new PdfRgbColor((byte) 188, (byte) 143, (byte) 143);} else
					if (value == "royalblue") {colorOut = new PdfRgbColor((byte) 65, (byte) 105, (byte) 225);} else
					if (value == "saddlebrown") {colorOut = new PdfRgbColor((byte) 139, (byte) 69, (byte) 19);} else
					if (value == "salmon") {colorOut = new PdfRgbColor((byte) 250, (byte) 128, (byte) 114);} else
					if (value == "sandybrown") {colorOut = new PdfRgbColor((byte) 244, (byte) 164, (byte) 96);} else
					if (value == "seagreen") {colorOut = new PdfRgbColor((byte) 46, (byte) 139, (byte) 87);} else
					if (value == "seashell") {colorOut = new PdfRgbColor((byte) 255, (byte) 245, (byte) 238);} else
					if (value == "sienna") {colorOut = new PdfRgbColor((byte) 160, (byte) 82, (byte) 45);} else
					if (value == "silver") {colorOut = new PdfRgbColor((byte) 192, (byte) 192, (byte) 192);} else
					if (value == "skyblue") {colorOut = new PdfRgbColor((byte) 135, (byte) 206, (byte) 235);} else
					if (value == "slateblue") {colorOut = new PdfRgbColor((byte) 106, (byte) 90, (byte) 205);} else
					if (value == "slategray") {colorOut = new PdfRgbColor((byte) 112, (byte) 128, (byte) 144);} else
					if (value == "slategrey") {colorOut = new PdfRgbColor((byte) 112, (byte) 128, (byte) 144);} else
					if (value == "snow") {colorOut = new PdfRgbColor((byte) 255, (byte) 250, (byte) 250);} else
					if (value == "springgreen") {colorOut = new PdfRgbColor((byte) 0, (byte) 255, (byte) 127);} else
					if (value == "steelblue") {colorOut = new PdfRgbColor((byte) 70, (byte) 130, (byte) 180);} else
					if (value == "tan") {colorOut = new PdfRgbColor((byte) 210, (byte) 180, (byte) 140);} else
					if (value == "teal") {colorOut = new PdfRgbColor((byte) 0, (byte) 128, (byte) 128);} else
					if (value == "thistle") {colorOut = new PdfRgbColor((byte) 216, (byte) 191, (byte) 216);} else
					if (value == "tomato") {colorOut = new PdfRgbColor((byte) 255, (byte) 99, (byte) 71);} else
					if (value == "turquoise") {colorOut = new PdfRgbColor((byte) 64, (byte) 224, (byte) 208);} else
					if (value == "violet") {colorOut = new PdfRgbColor((byte) 238, (byte) 130, (byte) 238);} else
					if (value == "wheat") {colorOut = new PdfRgbColor((byte) 245, (byte) 222, (byte) 179);} else
					if (value == "white") {colorOut = new PdfRgbColor((byte) 255, (byte) 255, (byte) 255);} else
					if (value == "whitesmoke") {colorOut = new PdfRgbColor((byte) 245, (byte) 245, (byte) 245);} else
					if (value == "yellow") {colorOut = new PdfRgbColor((byte) 255, (byte) 255, (byte) 0);} else
					if (value == "yellowgreen") {colorOut = new PdfRgbColor((byte) 154, (byte) 205, (byte) 50);}

				}
			}

			return colorOut;
		}

		/// <summary>
		/// Splits an inline style into name/value pairs. "fill:red; stroke-width:2" gives fill =
		/// red and stroke-width = 2. Empty segments, such as the one after a trailing ';', are
		/// skipped, and a repeated name keeps its last value.
		/// </summary>
		internal static Dictionary<string, string> ParseStyle(string style)
		{
			Dictionary<string, string> array = new Dictionary<string, string>();

			string[] splitArray = style.Split(new char[] {';'});

			string key = "";

			for (int i = 0; i < splitArray.Length; i++)
			{
				string[] r = splitArray[i].Split(new char[] {':'});
				key = r[0].Trim();
				if (key != "") array[key] = r[1].Trim();
			}

			return array;
		}

		internal static PdfMatrix GetTransform(XmlNode node, XmlName attributeName)
		{
			// Returns null when the attribute is absent, so callers can tell "no transform" apart
			// from an empty one.
			PdfMatrix matrix = null;

			string value = null;
			if (node.Attributes.TryGetValue(attributeName, out value))
			{
				matrix = new PdfMatrix();

				// Splitting on parentheses alternates names and argument lists. "translate(10,20)
				// scale(2)" gives "translate", "10,20", " scale" and "2", which the loop reads in
				// pairs.
				string[] numbers = value.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < numbers.Length - 1; i += 2)
				{
					string key = numbers[i].Trim();

					if (key == "translate")
					{
						string[] datTransform = numbers[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double x = 0;
						double.TryParse(datTransform[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
						double y = 0;
						if (datTransform.Length > 1)
						{
							double.TryParse(datTransform[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
						}

						// A single argument translates along x only, with y taken as 0.
						matrix.Translate(x, y);
					}
					else
					if (key == "rotate")
					{
						string[] datTransform = numbers[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double angle = 0;
						double.TryParse(datTransform[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out angle);

						// Only the angle is used; any rotation-centre arguments are ignored.
						matrix.Rotate(angle);
					}
					else
					if (key == "scale")
					{
						string[] datTransform = numbers[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double scaleX = 0;
						double.TryParse(datTransform[0], NumberStyles.Float, CultureInfo.InvariantCulture, out scaleX);
						// A single argument scales both axes equally.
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

						// Needs six numbers a b c d e f, combined into the accumulated matrix.
						// Other operations, such as skewX, are not matched and are skipped.
						matrix.Multiply(new PdfMatrix(a, b, c, d, e, f));
					}


				}
			}

			return matrix;
		}

		/// <summary>
		/// Finds a styling value for the node, or inherits it from the nearest ancestor that
		/// supplies it. Returns an empty string when no node in the chain supplies it.
		/// </summary>
		internal static string GetPresentationValue(XmlNode node, XmlName attributeName)
		{
			string value = "";
			// Collects candidate values for the node being examined. Only the entry for
			// attributeName decides the result.
			Dictionary<string/*name*/, string/*value*/> cash = new Dictionary<string, string>();

			XmlName classAddress = new XmlName("class");

			for (XmlNode parent = node; parent != null; parent = parent.ParentNode)
			{
				if (parent.Attributes.TryGetValue(attributeName, out value))
				{
					// The attribute is recorded first. Style and CSS entries below only fill keys
					// that are still missing, so on a given node the attribute beats its inline
					// style, class CSS and element CSS, in that order.
					cash[attributeName.Value] = value;
				}

				if (parent.Style != null)
				{
					foreach (var v in parent.Style)
					{
						if (!cash.ContainsKey(v.Key)) cash[v.Key] = v.Value;
					}
				}

				if (parent.Document.Css != null)
				{
					string className = null;
					if (parent.Attributes.TryGetValue(classAddress, out className))
					{
						// Class rules are looked up under "." plus the class attribute value,
						// taken whole, so "a b" looks up ".a b".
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

				// Stops at the nearest node that supplies the value; otherwise the climb continues
				// to the parent.
				if (cash.TryGetValue(attributeName.Value, out value))
				{
					break;
				}
			}

			// TryGetValue leaves value null when nothing matched, so the absent case becomes an
			// empty string that callers can test with Length.
			if (value == null) value = "";

			return value;
		}

		/// <summary>
		/// Converts an SVG endpoint arc into centre form and returns [rx, ry, cx, cy, startAngle,
		/// sweepAngle], with the angles in degrees. Example: from (0,0) to (10,0) with radii 5,
		/// rotation 0, large false and sweep true, it gives centre (5,0), start 180 and sweep 180.
		/// </summary>
		internal static double[] ArcEndpointToCenter(PdfPoint startPoint, PdfPoint endPoint, double radiusX, double radiusY, double rotationAngle, bool largeArcFlag, bool sweepFlag)
		{
			double[] handle = new double[6];

			//Compute (x1′, y1′) 
			double x1 = startPoint.X;
			double y1 = startPoint.Y;
			double x2 = endPoint.X;
			double y2 = endPoint.Y;

			// Half the start-to-end difference, which is then rotated by minus the ellipse
			// rotation to work in the ellipse's own axes.
			double xPrim = ((x1 - x2) / 2);
			double yPrim = ((y1 - y2) / 2);

			//convert angle
			double angleOriginal = rotationAngle;
			double angle = angleOriginal * Math.PI / 180;

			double cosAngle = Math.Cos(angle);
			double sinAngle = Math.Sin(angle);

			double x1Prim = cosAngle * xPrim + sinAngle * yPrim;
			double y1Prim = -sinAngle * xPrim + cosAngle * yPrim;

			//Calculate the transformed ellipse radii 
			radiusX = Math.Abs(radiusX);
			radiusY = Math.Abs(radiusY);
			double rx = radiusX;
			double ry = radiusY;

			double rxSqr = rx * rx;
			double rySqr = ry * ry;

			double x1PrimSqr = x1Prim * x1Prim;
			double y1PrimSqr = y1Prim * y1Prim;

			// A tau above 1 means the radii cannot reach both endpoints. They are scaled up by the
			// square root of tau until the arc just spans the endpoints.
			double tau = x1PrimSqr / rxSqr + y1PrimSqr / rySqr;

			if (tau > 1)
			{
				rx = Math.Sqrt(tau) * rx;
				ry = Math.Sqrt(tau) * ry;
				rxSqr = rx * rx;
				rySqr = ry * ry;
			}

			// When the large-arc and sweep flags are equal, the centre lies on the negative side
			// of the chord.
			double koef = largeArcFlag == sweepFlag ? -1 : 1;
			double update = (rxSqr * rySqr - rxSqr * y1PrimSqr - rySqr * x1PrimSqr) /
							(rxSqr * y1PrimSqr + rySqr * x1PrimSqr);
			// Rounding can make the radicand slightly negative, for example when the radii were
			// just scaled up. Clamping to 0 keeps Math.Sqrt from returning NaN.
			update = update < 0 ? 0 : update; 

			double cPrim = koef * Math.Sqrt(update);

			double cxPrim = cPrim * (rx * y1Prim / ry);
			double cyPrim = cPrim * -(ry * x1Prim / rx);

			//Step 3: Compute (cx, cy) from (cx′, cy′). 
			double xAverage = (x1 + x2) / 2;
			double yAverage = (y1 + y2) / 2;

			// Rotates the centre back by the ellipse rotation and shifts it to the chord midpoint.
			// In the example this gives (5,0).
			double cx = xAverage + cosAngle * cxPrim - sinAngle * cyPrim;
			double cy = yAverage + sinAngle * cxPrim + cosAngle * cyPrim;

			//Step 4: Compute θ1 and ∆θ
			double ux = x1Prim - cxPrim;
			double uy = y1Prim - cyPrim;
			double vx = -x1Prim - cxPrim;
			double vy = -y1Prim - cyPrim;

			double sectorRadius = Math.Sqrt(ux * ux + uy * uy);
			double angleCos = ux * 1;
			// The start angle of vector u is measured from the positive x axis, with the sign
			// taken from uy. For u = (-5,0) that is acos(-1) = 180 degrees.
			double startAngle = (uy < 0 ? -1 : 1) * Math.Acos( angleCos / sectorRadius);

			startAngle = (startAngle * 180) / Math.PI;

			sectorRadius = Math.Sqrt((ux * ux + uy * uy) * (vx * vx + vy * vy));
			angleCos = ux * vx + uy * vy;
			// The sweep is the angle between u and v from their dot product, with the sign taken
			// from their cross product. For u = (-5,0) and v = (5,0), the dot product is -25 and
			// the sweep is 180.
			double sweepAngle = (ux * vy - uy * vx < 0 ? -1 : 1) * Math.Acos(angleCos / sectorRadius);
			sweepAngle = (sweepAngle * 180) / Math.PI;

			// Makes the sweep negative when sweepFlag is false and positive when it is true,
			// adding or removing a full turn as needed.
			if (!sweepFlag && sweepAngle > 0)
				sweepAngle -= 360;
			else
				if (sweepFlag && sweepAngle < 0)
					sweepAngle += 360;

			// Both angles are reduced to the range (-360, 360), so a sweep of exactly 360 becomes
			// 0.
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
