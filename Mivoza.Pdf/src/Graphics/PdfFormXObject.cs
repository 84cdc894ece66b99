/*
 * Wraps a PDF stream as a form XObject that content can be drawn into, either built new from a
 * width and height, loaded from an existing stream, or built from an image. The constructors fill
 * the stream dictionary and attach a PdfGraphics whose content stream is this same object.
 * BeginGraphics and EndGraphics write coordinate transforms around drawing. BBox drives
 * BeginGraphics, Width and Height. The Measure, PointData, TransparencyGroup and Matrix properties
 * keep a wrapper field and its dictionary entry in step.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.Spatial;


namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// PDF form object.
	/// </summary>
	public class PdfFormXObject : PdfContentStreamContainer
	{
		/// <summary>
		/// Shares the stream with the base class: its CosContentStream is this object's own
		/// dictionary stream, so drawing appends operators to the form's content.
		/// </summary>
		private PdfGraphics graphics;
		private PdfMeasure measure;
		private PdfPointData pointData;
		private PdfGroupXObject transparencyGroup;
		private PdfStructureElement structureElement;

		/// <summary>
		/// Creates new instance of PdfFormObject.
		/// </summary>
		/// <param name="width">Width in points.</param>
		/// <param name="height">Height in points.</param>
		public PdfFormXObject(double width, double height) : base(new PdfCosStream())
		{
			// BBox starts at the origin, so Width and Height later read back exactly the width and
			// height given here.
			contentStreamContainer[PdfNames.Type] = PdfNames.XObject;
			contentStreamContainer[PdfNames.Subtype] = PdfNames.Form;
			PdfCosArray bBox = new PdfCosArray(0, 0, width, height);
			contentStreamContainer[PdfNames.BBox] = bBox;
			PdfCosArray procSet = new PdfCosArray();
			procSet.Add(new PdfCosName("/PDF"));
			procSet.Add(new PdfCosName("/Text"));
			procSet.Add(new PdfCosName("/ImageB"));
			procSet.Add(new PdfCosName("/ImageC"));
			PdfCosDictionary resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = procSet;
			contentStreamContainer[PdfNames.Resources] = resources;
			this.graphics = new PdfGraphics(this);
			// Assigning a new PdfBlockStream replaces the stream body, so the form starts with
			// only the transform written next.
			this.graphics.CosContentStream = contentStreamContainer as PdfCosStream;
			this.graphics.CosContentStream.InternalStream = new PdfBlockStream();
			ContentOperatorWriter.PageTransform(this.graphics.CosContentStream.InternalStream, 0, 0, width, height, 0);
		}

		/// <summary>
		/// Instantiates new instance of <see cref="T:PdfFormXObject"/>.
		/// </summary>
		/// <param name="cosFormXObject">XObject represented by PDF stream instance.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfFormXObject(PdfCosStream cosFormXObject): base(cosFormXObject)
		{
			// Subtype is forced to Form even if the loaded stream had another value, and the
			// existing body is kept as it is.
			contentStreamContainer[PdfNames.Subtype] = PdfNames.Form;
			this.graphics = new PdfGraphics(this);
			this.graphics.CosContentStream = contentStreamContainer as PdfCosStream;
			// A Group entry that is not a dictionary is ignored, which leaves TransparencyGroup
			// null.
			PdfCosDictionary cosTransparencyGroup = contentStreamContainer[PdfNames.Group] as PdfCosDictionary;
			if (cosTransparencyGroup != null)
			{
				this.transparencyGroup = PdfGroupXObject.Construct(cosTransparencyGroup);
			}
		}

		internal PdfFormXObject(PdfImage image) : base(new PdfCosStream())
		{
			contentStreamContainer[PdfNames.Type] = PdfNames.XObject;
			contentStreamContainer[PdfNames.Subtype] = PdfNames.Form;
			// The form takes the image's logical size, so the BBox matches the drawn image in the
			// upright case.
			double width = image.LogicalWidth;
			double height = image.LogicalHeight;
			PdfCosArray bBox = new PdfCosArray(0, 0, width, height);
			contentStreamContainer[PdfNames.BBox] = bBox;
			PdfCosArray procSet = new PdfCosArray();
			procSet.Add(new PdfCosName("/PDF"));
			procSet.Add(new PdfCosName("/Text"));
			procSet.Add(new PdfCosName("/ImageB"));
			procSet.Add(new PdfCosName("/ImageC"));
			PdfCosDictionary resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = procSet;
			contentStreamContainer[PdfNames.Resources] = resources;
			this.graphics = new PdfGraphics(this);
			this.graphics.CosContentStream = contentStreamContainer as PdfCosStream;
			this.graphics.CosContentStream.InternalStream = new PdfBlockStream();
			ContentOperatorWriter.PageTransform(this.graphics.CosContentStream.InternalStream, 0, 0, width, height, 0);
			PdfImageOrientation appliedOrientation = image.Orientation;
			image.Orientation = PdfImageOrientation.TopLeft;
			switch (appliedOrientation)
			{
				case PdfImageOrientation.TopLeft:
					this.graphics.DrawImage(image, 0, 0, width, height);
					break;
				case PdfImageOrientation.TopRight:
					this.graphics.DrawImage(image, 0, 0, width, height, 0, PdfFlipDirection.HorizontalFlip);
					break;
				case PdfImageOrientation.BottomRight:
					this.graphics.DrawImage(image, width, height, width, height, 180);
					break;
				// BottomLeft is drawn with a vertical flip.
				case PdfImageOrientation.BottomLeft:
					this.graphics.DrawImage(image, 0, 0, width, height, 0, PdfFlipDirection.VerticalFlip);
					break;
				case PdfImageOrientation.LeftTop:
					this.graphics.DrawImage(image, width, 0, width, height, -90, PdfFlipDirection.HorizontalFlip);
					break;
				case PdfImageOrientation.RightTop:
					// The drawn size is swapped for the quarter turn: for a 200 by 100 image, it
					// is drawn at (200, 0) with size 100 by 200, rotated by -90.
					this.graphics.DrawImage(image, width, 0, height, width, -90);
					break;
				case PdfImageOrientation.RightBottom:
					this.graphics.DrawImage(image, 0, height, width, height, +90, PdfFlipDirection.HorizontalFlip);
					break;
				case PdfImageOrientation.LeftBottom:
					this.graphics.DrawImage(image, 0, height, height, width, 90);
					break;
				// An unlisted orientation value is drawn upright, the same as TopLeft.
				default:
					this.graphics.DrawImage(image, 0, 0, width, height);
					break;
			}
			image.Orientation = appliedOrientation;
		}

		internal override void EndGraphics()
		{
			// The two matrices translate by the form's height and then mirror the y axis; for a
			// height of 50, a point at y = 0 ends at y = 50.
			ContentOperatorWriter.ConcatMatrix(this.graphics.CosContentStream.InternalStream, 1, 0, 0, 1, 0, this.Height);
			ContentOperatorWriter.ConcatMatrix(this.graphics.CosContentStream.InternalStream, 1, 0, 0, -1, 0, 0);
		}

		internal override void BeginGraphics()
		{
			// Uses BBox entries 0 to 3 as left, bottom, right and top, so a loaded form with a
			// non-zero origin is passed its real box.
			PdfCosArray cosBBox = contentStreamContainer[PdfNames.BBox] as PdfCosArray;
			double cropBoxLeft = cosBBox.GetElementAsNumber(0);
			double cropBoxBottom = cosBBox.GetElementAsNumber(1);
			double cropBoxRight = cosBBox.GetElementAsNumber(2);
			double cropBoxTop = cosBBox.GetElementAsNumber(3);
			ContentOperatorWriter.PageTransform(this.graphics.CosContentStream.InternalStream, cropBoxLeft, cropBoxBottom, cropBoxRight, cropBoxTop, 0);
		}

		/// <summary>
		/// Looks up the id in the form's /Resources /Properties dictionary. It returns null when
		/// either dictionary is missing, when the id is not a key, when the entry is not a
		/// dictionary container, or when its /Type is not /OCG.
		/// </summary>
		internal override PdfOptionalContentGroup GetOptionalContentGroup(string id)
		{
			PdfOptionalContentGroup optionalContentGroup = null;
			PdfCosDictionary cosResources = ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			if (cosResources != null)
			{
				PdfCosDictionary cosOCProperties = cosResources[PdfNames.Properties] as PdfCosDictionary;
				if (cosOCProperties != null)
				{
					foreach (string resourceName in cosOCProperties.Keys)
					{
						if (resourceName == id)
						{
							PdfCosDictionaryContainer ocgContainer = cosOCProperties[resourceName] as PdfCosDictionaryContainer;
							if (ocgContainer != null)
							{
								if (ocgContainer.GetKeyValueAsString(PdfNames.Type, "") == "/OCG")
								{
									optionalContentGroup = new PdfOptionalContentGroup(ocgContainer);
									// The returned group's default state is set to On, whatever
									// the source dictionary holds.
									optionalContentGroup.DefaultState = PdfOptionalContentGroupDefaultState.On;
								}
							}
						}
					}
				}
			}
			return optionalContentGroup;
		}


		/// <summary>
		/// Gets the underlying PdfCosDictionary object that represents PDF dictionary.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get { return this.contentStreamContainer; }
		}

		/// <summary>
		/// Gets the width of form object, in PDF points.
		/// </summary>
		public virtual double Width
		{
			get
			{
				// Relies on a BBox array being present; for BBox [10 20 110 70], Width is 110 - 10
				// = 100.
				PdfCosArray cosBBox = contentStreamContainer[PdfNames.BBox] as PdfCosArray;
				double cropLeft = cosBBox.GetElementAsNumber(0);
				double cropRight = cosBBox.GetElementAsNumber(2);
				return cropRight - cropLeft;
			}
		}

		/// <summary>
		/// Gets the height of form object, in PDF points.
		/// </summary>
		public virtual double Height
		{
			get
			{
				PdfCosArray cosBBox = contentStreamContainer[PdfNames.BBox] as PdfCosArray;
				double cropBottom = cosBBox.GetElementAsNumber(1);
				double cropTop = cosBBox.GetElementAsNumber(3);
				// With the same BBox [10 20 110 70], Height is 70 - 20 = 50.
				return cropTop - cropBottom;
			}
		}

		/// <summary>
		/// Gets the graphics to draw on the form object.
		/// </summary>
		public PdfGraphics Graphics
		{
			get { return this.graphics; }
		}

		/// <summary>
		/// Gets or sets the measurement dictionary, defines how an on-screen rendering of the form object is measured.
		/// </summary>
		public PdfMeasure Measure
		{
			get { return this.measure; }
			set
			{
				this.measure = value;
				// Setting null also assigns null to the Measure entry, so the field and the
				// dictionary stay matched.
				if (this.measure != null)
					contentStreamContainer[PdfNames.Measure] = this.measure.CosMeasure;
				else
					contentStreamContainer[PdfNames.Measure] = null;
			}
		}

		/// <summary>
		/// Gets or sets the point data dictionary, specifies point location data associated with PDF form object.
		/// </summary>
		public PdfPointData PointData
		{
			get { return this.pointData; }
			set
			{
				this.pointData = value;
				if (this.pointData != null)
					contentStreamContainer[PdfNames.PtData] = this.pointData.CosPointData;
				else
					contentStreamContainer[PdfNames.PtData] = null;
			}
		}

		/// <summary>
		/// Gets or sets the transparency group dictionary.
		/// </summary>
		public PdfGroupXObject TransparencyGroup
		{
			get { return this.transparencyGroup; }
			set
			{
				this.transparencyGroup = value;
				// Setting the group replaces the /Group entry with the wrapper's own dictionary.
				if (this.transparencyGroup != null)
					contentStreamContainer[PdfNames.Group] = this.transparencyGroup.CosGroup;
				else
					contentStreamContainer[PdfNames.Group] = null;
			}
		}

		/// <summary>
		/// Gets or sets the matrix that specifies transformation from XObject coordinate system to the underlying coordinate system.
		/// </summary>
		public PdfMatrix Matrix
		{
			get
			{
				PdfMatrix matrix = null;
				PdfCosArray cosMatrix = contentStreamContainer[PdfNames.Matrix] as PdfCosArray;
				if (cosMatrix != null)
				{
					// An array whose length is not 6 reads as no matrix, so the getter returns
					// null.
					if (cosMatrix.Length == 6)
						matrix = new PdfMatrix(cosMatrix.GetNumberArray());
				}
				return matrix;
			}
			set
			{
				// Entries are written in PDF matrix order a b c d e f, taken from M11 M12 M21 M22
				// TX TY.
				if (value != null)
					contentStreamContainer[PdfNames.Matrix] = new PdfCosArray(value.M11, value.M12, value.M21, value.M22, value.TX, value.TY);
				else
					contentStreamContainer[PdfNames.Matrix] = null;
			}
		}

		/// <summary>
		/// Gets or sets the structure element instance the image is associated with.
		/// </summary>
		public PdfStructureElement StructureElement
		{
			get { return this.structureElement; }
			// Held only in this field; unlike the other properties it writes nothing to the form
			// dictionary.
			set { this.structureElement = value; }
		}
	}
}
