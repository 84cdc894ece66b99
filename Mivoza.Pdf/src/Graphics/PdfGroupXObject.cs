/*
 * Wraps a PDF group dictionary, creating a new one with /Type /Group or adopting an existing one.
 * Construct picks the transparency subclass when /S is /Transparency.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// PDF group XObject.
	/// </summary>
	public class PdfGroupXObject
	{
		/// <summary>
		/// The PDF dictionary object that represents group XObject.
		/// </summary>
		protected PdfCosDictionary cosGroup;

		internal PdfGroupXObject()
		{
			this.cosGroup = new PdfCosDictionaryContainer();
			this.cosGroup[PdfNames.Type] = PdfNames.Group;
		}

		internal PdfGroupXObject(PdfCosDictionary cosGroup)
		{
			this.cosGroup = cosGroup;
		}

		internal PdfCosDictionary CosGroup
		{
			get { return this.cosGroup; }
		}

		internal static PdfGroupXObject Construct(PdfCosDictionary cosGroup)
		{
			PdfGroupXObject group = null;
			// A missing /S entry compares as the empty default, which gives the plain group type.
			if (cosGroup.GetKeyValueAsString(PdfNames.S, "") == "/Transparency")
			{
				group = new PdfTransparencyGroup(cosGroup);
			}
			else
			{
				group = new PdfGroupXObject(cosGroup);
			}
			return group;
		}
	}
}
