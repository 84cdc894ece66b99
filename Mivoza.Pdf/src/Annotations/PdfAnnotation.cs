using System;
using System.Collections.Generic;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represenets a PDF annotation.
	/// </summary>
	public class PdfAnnotation
	{
		/// <summary>
		/// Creates a new instance of the PdfAnnotation class.
		/// </summary>
		protected PdfAnnotation()
		{
			// Allocated in both constructors.
			this.doubleBuffer = new double[32];

			//create an editor for the first time.
			this.rootContainer = new PdfCosDictionaryContainer();
			this.rootContainer[PdfNames.Type] = PdfNames.Annot;
			// Flag value 4 is the Print bit, so new annotations print by default.
			this.rootContainer[PdfNames.F] = new PdfCosNumber(4); //print
			this.rootContainer[PdfNames.M] = new PdfCosString(PdfValueConverter.FormatDate(DateTime.Now));
			this.rootContainer[PdfNames.NM] = new PdfCosString(Guid.NewGuid().ToString("D"));
			this.rootContainer[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });

			this.visualRectangle = new PdfVisualRectangle(0, 0, 1, 1);

			this.annotationType = PdfAnnotationType.Unknown;
			this.CreationDate = DateTime.Now;
		}
		
		internal PdfAnnotation(PdfCosDictionary dictionary)
		{
			this.rootContainer = dictionary;
			this.annotationType = PdfAnnotationType.Unknown;
			this.doubleBuffer = new double[32];

			//set up appearance and additional actions.
			this.LoadAppearance();
			this.LoadAdditionalActions();
		}

		///<summary>
		///Gets the annotation type.
		///</summary>
		public PdfAnnotationType Type
		{
			get
			{
				return this.annotationType;
			}
		}

		/// <summary>
		/// gets or sets the PdfCosDictionary that this PdfAnnotation is based on.
		/// </summary>
		internal PdfCosDictionary AnnotationDictionary
		{
			get
			{
				return rootContainer;
			}
			set
			{
				this.rootContainer = value;
			}
		}

		/// <summary>
		/// Gets the root container.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get { return rootContainer; }
		}


		/// <summary>
		/// Gets or sets this annotation's additional action that is triggered by the cursor entering the annotation's active area.
		/// </summary>
		public PdfAction MouseEnter
		{
			get
			{
				return this.mouseEnterAction;
			}
			set
			{
				this.mouseEnterAction = value;
				this.SetAdditionalAction("/E", this.mouseEnterAction);
			}
		}

		/// <summary>
		/// Gets or sets this annotation's additional action that is triggered by the cursor exiting the annotation's active area.
		/// </summary>
		public PdfAction MouseLeave
		{
			get
			{
				return this.mouseLeaveAction;
			}
			set
			{
				this.mouseLeaveAction = value;
				this.SetAdditionalAction("/X", this.mouseLeaveAction);
			}
		}

		/// <summary>
		/// Gets or sets this annotation's additional action that is triggered by the left mouse button being pressed while the cursor is within the annotation's active area.
		/// </summary>
		public PdfAction MouseDown
		{
			get
			{
				return this.mouseDownAction;
			}
			set
			{
				this.mouseDownAction = value;
				this.SetAdditionalAction("/D", this.mouseDownAction);
			}
		}

		/// <summary>
		/// Gets or sets this annotation's additional action that is triggered by the left mouse button being released while the cursor is within the annotation's active area.
		/// </summary>
		public PdfAction MouseUp
		{
			get
			{
				return this.mouseUpAction;
			}
			set
			{
				this.mouseUpAction = value;
				this.SetAdditionalAction("/U", this.mouseUpAction);
				// A mouse-up action lives in /AA /U, so the plain /A entry is cleared to avoid two
				// competing actions; /A is read back as mouse-up when loading.
				this.rootContainer[PdfNames.A] = null;
			}
		}

		/// <summary>
		/// Gets or sets this annotation's additional action that is triggered by the page containing the annotation being opened.
		/// </summary>
		public PdfAction PageOpen
		{
			get
			{
				return this.pageOpenAction;
			}
			set
			{
				this.pageOpenAction = value;
				this.SetAdditionalAction("/PO", this.pageOpenAction);
			}
		}

		/// <summary>
		/// Gets or sets this annotation's additional action that is triggered by the page containing the annotation being closed.
		/// </summary>
		public PdfAction PageClose
		{
			get
			{
				return this.pageCloseAction;
			}
			set
			{
				this.pageCloseAction = value;
				this.SetAdditionalAction("/PC", this.pageCloseAction);
			}
		}

		/// <summary>
		/// Gets or sets this annotation's additional action that is triggered by the page containing the annotation becoming visible during page viewing.
		/// </summary>
		public PdfAction PageVisible
		{
			get
			{
				return this.pageVisibleAction;
			}
			set
			{
				this.pageVisibleAction = value;
				this.SetAdditionalAction("/PV", this.pageVisibleAction);
			}
		}

		/// <summary>
		/// Gets or sets this annotation's additional action that is triggered by the page containing the annotation no longer being visible in the viewer application’s user interface.
		/// </summary>
		public PdfAction PageInvisible
		{
			get
			{
				return this.pageInvisibleAction;
			}
			set
			{
				this.pageInvisibleAction = value;
				this.SetAdditionalAction("/PI", this.pageInvisibleAction);
			}
		}
		
		/// <summary>
		/// Gets the page.
		/// </summary>
		public PdfPage Page
		{
			get { return page; }
			internal set 
			{
				page = value;
				if (page != null)
				{
					if (this.visualRectangle != null)
					{
						// Once a page is known, the page-independent visual rectangle is converted
						// into the stored /Rect.
						this.PageRectangle = PageSpaceHelper.VisualToPageRectangle(this.visualRectangle, this.page);
					}

					if (this.Rotation == 0)
					{
						if (page.Rotation != 0)
						{
							// Inherits the page rotation only when the annotation has no stored /P
							// entry, so an annotation that names its own page keeps rotation 0.
							if (this.rootContainer["/P"] == null)
							{
								this.Rotation = page.Rotation;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Get's or sets the annotation's popup annotation.
		/// </summary>
		public PdfPopupAnnotation Popup
		{
			get { return popup; }
			set 
			{ 
				// The old popup is detached before the new one is linked, so a popup is never tied
				// to two parents.
				if (this.popup != null)
				{
					this.popup.ClearParent();
				}

				popup = value;
				if (popup == null)
				{
					AnnotationDictionary[PdfNames.Popup] = null;
				}
				else
				{
					AnnotationDictionary[PdfNames.Popup] = popup.AnnotationDictionary;
					popup.SetParent(this);
				}
			}
		}

		/// <summary>
		/// Gets or sets the rotation of the annotation.
		/// </summary>
		public virtual int Rotation 
		{ 
			get
			{
				int num = this.rootContainer.GetInt("/Rotate", 0);

				if (num < 0)
				{
					// Negative stored rotations are mapped into 0..359, so -90 reads back as 270.
					num = (360 + num);
				}

				return num;
			}
			set
			{
				// Only the four right-angle values can be stored; anything else, including -90 or
				// 360, throws.
				if (value == 0 || value == 90 || value == 180 || value == 270)
				{
					//ok.
				}
				else
				{
					throw new ArgumentOutOfRangeException("Rotation");
				}

				this.rootContainer[PdfNames.Rotate] = new PdfCosNumber(value);
				if (this.appearance != null)
				{
					// Keeps the appearance in step with the new rotation, since the stored /Rotate
					// alone does not change an existing appearance.
					this.appearance.Rotation = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the 32-byte string that can be used to identify the annotation.
		/// </summary>
		public string ID { get { return this.rootContainer.GetKeyValueAsString(PdfNames.NM, ""); } set { if (value != null) { this.rootContainer[PdfNames.NM] = new PdfCosString(value); } else { this.rootContainer[PdfNames.NM] = null; } } }
		/// <summary>
		/// Gets or sets the annotation's text contents.
		/// </summary>
		public virtual string Contents { get { return this.rootContainer.GetString("/Contents", ""); } set { if (value != this.Contents) { this.rootContainer[PdfNames.Contents] = new PdfCosString(value); } } }
		/// <summary>
		/// Gets or sets the creation date of the annotation.
		/// </summary>
		public DateTime CreationDate { get { return PdfValueConverter.ParseDate(this.rootContainer.GetString("/CreationDate", "")); } set { if (value != this.CreationDate) { this.rootContainer[PdfNames.CreationDate] = new global::Mivoza.Pdf.Core.Cos.PdfCosString(PdfValueConverter.FormatDate(value)); } } }
		/// <summary>
		/// Gets or sets the date/time the annotation was most recently modified.
		/// </summary>
		public DateTime ModifiedDate { get { return PdfValueConverter.ParseDate(this.rootContainer.GetString("/M", "")); } set { if (value != this.ModifiedDate) { this.rootContainer[PdfNames.M] = new PdfCosString(PdfValueConverter.FormatDate(value)); } } }

		/// <summary>
		/// Gets or sets a value indicating whether the annotation is invisible.
		/// </summary>
		public bool Invisible { get { return this.GetFlag(1); } set { this.SetFlag(1, value); } }
		/// <summary>
		/// Gets or sets a value indicating whether the annotation is hidden.
		/// </summary>
		public bool Hidden { get { return this.GetFlag(2); } set { this.SetFlag(2, value); } }
		/// <summary>
		/// Gets or sets a value indicating whether the annotation is printable.
		/// </summary>
		public bool Print { get { return this.GetFlag(4); } set { this.SetFlag(4, value); } }
		/// <summary>
		/// Gets or sets a value indicating whether the annotation maintains a fixed size.
		/// </summary>
		public bool NoZoom { get { return this.GetFlag(8); } set { this.SetFlag(8, value); } }
		/// <summary>
		/// Gets or sets a value indicating whether the annotation maintains a fixed orientation.
		/// </summary>
		public bool NoRotate { get { return this.GetFlag(16); } set { this.SetFlag(16, value); } }
		/// <summary>
		/// Gets or sets a value indicating whether the annotation is not visible.
		/// </summary>
		public bool NoView { get { return this.GetFlag(32); } set { this.SetFlag(32, value); } }
		/// <summary>
		/// Gets or sets a value indicating whether the annotation is read-only.
		/// </summary>
		public bool ReadOnly { get { return this.GetFlag(64); } set { this.SetFlag(64, value); } }
		/// <summary>
		/// Gets or sets a value indicating whether the annotation can be deleted.
		/// </summary>
		public bool Locked { get { return this.GetFlag(128); } set { this.SetFlag(128, value); } }
		/// <summary>
		/// Gets or sets a value indicating whether the NoView flag of the annotation is toggled.
		/// </summary>
		public bool ToggleNoView { get { return this.GetFlag(256); } set { this.SetFlag(256, value); } }
		/// <summary>
		/// Gets or sets a value indicating whether the annotation can be modified.
		/// </summary>
		public bool LockedContents { get { return this.GetFlag(512); } set { this.SetFlag(512, value); } }

		///<summary>
		///Gets or sets the annotation's bounding rectangle.
		///</summary>
		internal virtual PdfStandardRectangle PageRectangle
		{
			get
			{
				PdfCosArray array = rootContainer[PdfNames.Rect] as PdfCosArray;
				if (array == null)
				{
					return new PdfStandardRectangle();
				}
				else
				{
					return new PdfStandardRectangle(array);
				}
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("PdfRectangle", "The annotation rectangle cannot be null.");
				}

				// Corners are normalised so lower-left is below and left of upper-right; for
				// example LLX 100 and URX 20 become LLX 20 and URX 100.
				if (value.LLX > value.URX)
				{
					double temp = value.LLX;
					value.LLX = value.URX;
					value.URX = temp;
				}

				if (value.LLY > value.URY)
				{
					double temp = value.LLY;
					value.LLY = value.URY;
					value.URY = temp;
				}

				rootContainer[PdfNames.Rect] = value.CosArray;
			}

		}

		/// <summary>
		/// Gets or sets the visual rectangle of the annotation.
		/// </summary>
		public virtual PdfVisualRectangle VisualRectangle 
		{ 
			get 
			{
				// Without a page there is nothing to convert against, so the cached value set
				// earlier is returned as is.
				if (this.page == null)
				{
					return this.visualRectangle;
				}
				return PageSpaceHelper.PageToVisualRectangle(this.PageRectangle, this.Page);
			} 
			set 
			{ 
				this.visualRectangle = value;
				if (this.page != null)
				{
					this.PageRectangle = PageSpaceHelper.VisualToPageRectangle(value, this.page);
				}
			} 
		}

		///<summary>
		///Gets or sets the appearance of the annotation.
		///</summary>
		public virtual PdfAnnotationAppearance NormalAppearance
		{
			get { return appearance; }
			set
			{
				// Reference comparison only, so assigning the same instance leaves /AP and the
				// standard-appearance flag untouched.
				if ((object)this.appearance != (object)value)
				{
					this.appearance = value;

					if (appearance != null)
					{
						// A fresh /AP holding only /N replaces any existing one, dropping other
						// appearance states.
						PdfCosDictionary apDictionary = new PdfCosDictionary();
						apDictionary[PdfNames.N] = appearance.ContentStreamContainer;

						this.rootContainer[PdfNames.AP] = apDictionary;

						this.isStandardAppearance = false;
					}
					else
					{
						this.rootContainer[PdfNames.AP] = null;
					}
				}				
			}
		}

		/// <summary>
		/// Flattens this instance. This renders the annotation as part of the page's content, and removes the annotation.
		/// </summary>
		public void Flatten()
		{
			this.Flatten(null);
		}

		/// <summary>
		/// Flattens this instance. This renders the annotation as part of the page's content, and removes the annotation.
		/// </summary>
		public virtual void Flatten(PdfStructureElement structureElement)
		{
			if (!this.Hidden)
			{
				if (!this.Invisible)
				{
					if (!this.NoView)
					{
						PdfCosStream stream = null;

						bool isNewStream = true;

						// Assumes the annotation is on a page. A /Contents that is a single stream
						// (or absent) is first wrapped in an array so the appearance can be added.
						PdfCosArray array = this.Page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
						if (array == null)
						{
							array = new PdfCosArray();
							if (this.Page.ContentStreamContainer[PdfNames.Contents] != null)
							{
								array.Add(this.Page.ContentStreamContainer[PdfNames.Contents]);
							}
							this.Page.ContentStreamContainer[PdfNames.Contents] = array;
						}

						for (int i = 0; i < array.Length; i++)
						{
							PdfCosStream possiblestream = array[i] as PdfCosStream;
							if (possiblestream != null)
							{
								// Reuses a content stream already marked by earlier flattening, so
								// repeated flattening appends to one stream instead of adding a
								// new one each time.
								if (possiblestream.GetKeyValueAsString(PrivateNames.Generated, "") == PrivateNames.AnnotationAppearance.Value)
								{
									stream = possiblestream;
									isNewStream = false;
								}
							}

						}

						if (stream == null)
						{                        
							stream = new PdfCosStream();
														
							stream[PrivateNames.Generated] = PrivateNames.AnnotationAppearance;
							stream.InternalStream = new PdfBlockStream();
						}

						if (structureElement != null)
						{
							this.Page.Graphics.BeginStructureElement(structureElement);
						}						

						// A filtered stream is decoded and its filter removed before appending,
						// because the appearance is written as raw content.
						if (stream[PdfNames.Filter] != null)
						{
							stream.InternalStream = stream.DecodedStream;
							stream[PdfNames.Filter] = null;
						}

                        this.WriteAppearance(stream.InternalStream, false);
						
						if (structureElement != null)
						{
							this.Page.Graphics.EndStructureElement();
						}						

						// Only a newly created stream is added; a reused one is already in the
						// array.
						if (isNewStream)
						{
							array.Add(stream);
						}
					}
				}
			}

			// The annotation is removed even when it was hidden, invisible or not viewed and so
			// nothing was drawn.
			this.Page.Annotations.Remove(this);			
		}

		/// <summary>
		/// Creates the annotations appearance.
		/// </summary>
		public void CreateAppearance(bool overrideExisting)
		{
			// Builds an appearance only when none exists, unless the caller asks to replace it.
			if ((this.rootContainer[PdfNames.AP] as PdfCosDictionary == null) || overrideExisting)
			{
				this.BuildAppearance();
			}
		}

		/// <summary>
		/// Picks the annotation class from /Subtype; unknown or missing subtypes give a plain
		/// PdfAnnotation.
		/// </summary>
		internal static PdfAnnotation CreateAnnotation(PdfCosDictionary dictionary)
		{
			//the annotation must be created from the dictionary.
			PdfAnnotation annotation = null;
			string subtype = dictionary.GetKeyValueAsString(PdfNames.Subtype, "");

			if (subtype == "/Text")
			{
				annotation = new PdfTextAnnotation(dictionary);
			}
			else if (subtype == "/Stamp")
			{
				annotation = new PdfRubberStampAnnotation(dictionary);
			}
			else if (subtype == "/FileAttachment")
			{
				annotation = new PdfFileAttachmentAnnotation(dictionary);
			}
			else if (subtype == "/Circle")
			{
				annotation = new PdfCircleAnnotation(dictionary);
			}
			else if (subtype == "/Square")
			{
				string style = "";

				PdfCosDictionary BorderEffect = dictionary[PdfNames.BE] as PdfCosDictionary;
				if (BorderEffect != null)
				{
					style = BorderEffect.GetKeyValueAsString(PdfNames.S, "");
				}

				if (style == "/C")
				{
					annotation = new PdfCloudSquareAnnotation(dictionary);
				}
				else
				{
					annotation = new PdfSquareAnnotation(dictionary);
				}
			}
			else if (subtype == "/Ink")
			{
				annotation = new PdfInkAnnotation(dictionary);
				(annotation as PdfInkAnnotation).EnsureRectCoversPoints();
			}
			else if (subtype == "/Line")
			{
				annotation = new PdfLineAnnotation(dictionary);
			}
			else if (subtype == "/Link")
			{
				annotation = new PdfLinkAnnotation(dictionary);
			}
			else if (subtype == "/Highlight")
			{
				annotation = new PdfTextMarkupAnnotation(dictionary);
			}
			else if (subtype == "/Underline")
			{
				annotation = new PdfTextMarkupAnnotation(dictionary);
			}
			else if (subtype == "/StrikeOut")
			{
				annotation = new PdfTextMarkupAnnotation(dictionary);
			}
			else if (subtype == "/Squiggly")
			{
				annotation = new PdfTextMarkupAnnotation(dictionary);
			}
			else if (subtype == "/FreeText")
			{
				annotation = new PdfFreeTextAnnotation(dictionary);
			}
			else if (subtype == "/Screen")
			{
				annotation = new PdfScreenAnnotation(dictionary);
			}
			else if (subtype == "/Sound")
			{
				annotation = new PdfSoundAnnotation(dictionary);
			}
			else if (subtype == "/RichMedia")
			{
				annotation = new PdfRichMediaAnnotation(dictionary);
			}
			else if (subtype == "/Polygon")
			{
				string style = "";

				PdfCosDictionary BorderEffect = dictionary[PdfNames.BE] as PdfCosDictionary;
				if (BorderEffect != null)
				{
					style = BorderEffect.GetKeyValueAsString(PdfNames.S, "");
				}

				if (style == "/C")
				{
					annotation = new PdfCloudPolygonAnnotation(dictionary);
				}
				else
				{
					annotation = new PdfPolygonAnnotation(dictionary);
				}
			}
			else if (subtype == "/PolyLine")
			{
				annotation = new PdfPolylineAnnotation(dictionary);
			}
			else if (subtype == "/3D")
			{
				annotation = new Pdf3DAnnotation(dictionary);
			}
			else if (subtype == "/Redact")
			{
				annotation = new PdfRedactionAnnotation(dictionary);
			}
			else if (subtype == "/Popup")
			{
				annotation = new PdfPopupAnnotation(dictionary);
			}
			else
			{
				annotation = new PdfAnnotation(dictionary);
			}

			return annotation;
		}

		internal virtual void SetBorderColor(PdfColor borderColor)
		{
			if (borderColor != null)
			{
				// Only gray, RGB and CMYK have the 1-, 3- or 4-component form stored in /C; other
				// spaces throw.
				if (borderColor.ColorSpace.Type == PdfColorSpaceType.Gray)
				{
					//ok.
				}
				else if (borderColor.ColorSpace.Type == PdfColorSpaceType.Rgb)
				{
					//ok.
				}
				else if (borderColor.ColorSpace.Type == PdfColorSpaceType.Cmyk)
				{
					//ok.
				}
				else
				{
					throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
				}

				double[] color = borderColor.Components;

				this.AnnotationDictionary[PdfNames.C] = new PdfCosArray(color);
			}
			else
			{
				this.AnnotationDictionary[PdfNames.C] = null;
			}

			this.BuildAppearance();
		}

		internal virtual PdfColor GetBorderColor()
		{
			PdfColor color = null;

			PdfCosArray colorArray = this.AnnotationDictionary[PdfNames.C] as PdfCosArray;
			if (colorArray != null)
			{
				double[] rgb = colorArray.GetDoubleArray();
				// The component count picks the colour space; any other count, including an empty
				// array, yields null.
				switch (rgb.Length)
				{
					case 1:
					{
						color = new PdfGrayColor(rgb[0]);
						break;
					}
					case 3:
					{
						// Components 0..1 are scaled to bytes with rounding, so 0.5 becomes 128.
						color = new PdfRgbColor((Byte)(255.0 * rgb[0] + 0.5), (Byte)(255.0 * rgb[1] + 0.5), (Byte)(255.0 * rgb[2] + 0.5));
						break;
					}
					case 4:
					{
						color = new PdfCmykColor(rgb[0], rgb[1], rgb[2], rgb[3]);
						break;
					}
				}
			}

			return color;
		}

        internal virtual PdfCosStream GetNormalAppearanceStream()
        {
            return FormFieldHelper.GetNormalAppearanceStream(this, this.rootContainer);
        }

		internal virtual void BuildAppearance()
		{
		}

		internal virtual void LoadAppearance()
		{
			PdfCosDictionary tempdic = this.rootContainer[PdfNames.AP] as PdfCosDictionary;
			if (tempdic != null)
			{
				PdfCosStream stream = tempdic[PdfNames.N] as PdfCosStream;
				// An appearance is only taken over when the /N stream has a /BBox.
				if (stream != null)//make sure there is an N entry.
				{
					if (stream[PdfNames.BBox] != null)
					{
						this.appearance = new PdfAnnotationAppearance(stream);
						stream.IsModified = false;
					}
				}
			}
		}

		internal virtual void LoadAdditionalActions()
		{			
			PdfCosDictionary AdditionalActionDictionary = this.rootContainer[PdfNames.AA] as PdfCosDictionary;
			if (AdditionalActionDictionary != null)
			{
				this.InitAdditionalAction(AdditionalActionDictionary, "/E", ref this.mouseEnterAction);
				this.InitAdditionalAction(AdditionalActionDictionary, "/X", ref this.mouseLeaveAction);
				this.InitAdditionalAction(AdditionalActionDictionary, "/D", ref this.mouseDownAction);
				this.InitAdditionalAction(AdditionalActionDictionary, "/U", ref this.mouseUpAction);
				this.InitAdditionalAction(AdditionalActionDictionary, "/PO", ref this.pageOpenAction);
				this.InitAdditionalAction(AdditionalActionDictionary, "/PC", ref this.pageCloseAction);
				this.InitAdditionalAction(AdditionalActionDictionary, "/PV", ref this.pageVisibleAction);
				this.InitAdditionalAction(AdditionalActionDictionary, "/PI", ref this.pageInvisibleAction);
			}
			
			PdfCosDictionary actionDictionary = this.rootContainer[PdfNames.A] as PdfCosDictionary;
			if (actionDictionary != null)
			{
				// A plain /A action is treated as the mouse-up action and overrides any /U entry
				// read from /AA just above.
				this.mouseUpAction = PdfAction.CreateAction(actionDictionary);
			}
		}

		/// <summary>
		/// Initializes the additional action.
		/// </summary>
		protected void InitAdditionalAction(PdfCosDictionary aaDictionary, string actionKey, ref PdfAction action)
		{
			PdfCosDictionary actionDict = aaDictionary[actionKey] as PdfCosDictionary;
			if (actionDict != null)
			{
				action = PdfAction.CreateAction(actionDict);
			}
		}

		/// <summary>
		/// Removes the additional action if it exists, and adds the additional action if an action is specified.
		/// </summary>
		internal void SetAdditionalAction(string actionKey, PdfAction action)
		{
			PdfCosDictionary aa;

			// A null action removes its key, and /AA itself goes when it becomes empty, so no
			// empty dictionary is written.
			if (action != null)
			{
				aa = this.rootContainer[PdfNames.AA] as PdfCosDictionary;
				if (aa == null)
				{
					aa = new PdfCosDictionary();
					this.rootContainer[PdfNames.AA] = aa;
				}

				aa[actionKey] = action.CosAction;
			}
			else
			{
				aa = this.rootContainer[PdfNames.AA] as PdfCosDictionary;
				if (aa != null)
				{
					aa[actionKey] = null;

					if (aa.Count == 0)
					{
						this.rootContainer[PdfNames.AA] = null;
					}
				}
			}
		}

		/// <summary>
		/// Draws the annotations appearance.
		/// </summary>
        internal void WriteAppearance(System.IO.Stream stream, bool flag)
        {
            FormFieldHelper.FlattenAnnotation(this, this.rootContainer, stream, flag);
        }

		internal void EmbedFonts(int lastIndex)
		{
			PdfCosDictionary AP = this.rootContainer[PdfNames.AP] as PdfCosDictionary;
			if (AP != null)
			{
                foreach (string key in AP.Keys)
				{
					PdfCosName name = PdfNames.GetMatchingName(key);
					PdfCosDictionary appearanceEntry = AP[name] as PdfCosDictionary;
					if (appearanceEntry != null)
					{
						EmbedAppearanceFonts(appearanceEntry, lastIndex);
					}
				}
			}
		}

		internal PdfCosArray GetRotationMatrix()
		{
			PdfCosArray BBox = new PdfCosArray(new double[] { 1, 0, 0, 1, 0, 0 });

			// Builds a matrix that turns the content to match the rotation, with the translation
			// chosen so the rotated box stays in the positive quadrant; at 90 with width 50 this
			// gives [0 1 -1 0 50 0]. The getter never returns negatives, so those cases only ever
			// match values above 0.
			switch (this.Rotation)
			{
				case -270:
				case 90:
				{
					BBox = new PdfCosArray(new double[] { 0, 1, -1, 0, this.PageRectangle.Width, 0 });
					break;
				}
				case -180:
				case 180:
				{
					BBox = new PdfCosArray(new double[] { -1, 0, 0, -1, this.PageRectangle.Width, this.PageRectangle.Height });
					break;
				}
				case -90:
				case 270:
				{
					BBox = new PdfCosArray(new double[] { 0, -1, 1, 0, 0, this.PageRectangle.Height });
					break;
				}
			}

			return BBox;
		}


		private void EmbedAppearanceFonts(PdfCosDictionary v, int lastIndex)
		{
			Dictionary<PdfCosDictionary, PdfCosDictionary> replacements = new Dictionary<PdfCosDictionary, PdfCosDictionary>();

			// A form XObject carries resources itself; otherwise each entry is treated as a state
			// dictionary holding its own resources.
			if (v.GetKeyValueAsString(PdfNames.Subtype, "") == "/Form")
			{
				PdfCosDictionary resources = v[PdfNames.Resources] as PdfCosDictionary;
				if (resources != null)
				{
					PageSpaceHelper.EmbedFonts(resources, replacements, lastIndex);
				}
			}
			else
			{
				string[] keys = v.Keys;
				PdfCosName namesubmits = null;

				for (int j = 0; j < keys.Length; j++)
				{
					namesubmits = PdfNames.GetMatchingName(keys[j]);
					PdfCosDictionary y = v[namesubmits] as PdfCosDictionary;
					if (y != null)
					{
						PdfCosDictionary resources = y[PdfNames.Resources] as PdfCosDictionary;
						if (resources != null)
						{
							PageSpaceHelper.EmbedFonts(resources, replacements, lastIndex);
						}
					}
				}
			}
		}


		private bool GetFlag(int flag)
		{
			int flags = 0;

			PdfCosNumber flagsNumber = this.rootContainer[PdfNames.F] as PdfCosNumber;
			if (flagsNumber != null)
			{
				// A missing /F counts as no flags set.
				flags = (Int32)flagsNumber.Value;
			}
						
			return ((flags & flag) == flag);
		}

		internal void SetFlag(int flagToToggle, bool value)
		{
			PdfCosNumber flagsNumber = this.rootContainer[PdfNames.F] as PdfCosNumber;
			if (flagsNumber == null)
			{
				flagsNumber = new PdfCosNumber();
				this.rootContainer[PdfNames.F] = flagsNumber;
			}

			Int32 flags = (Int32)flagsNumber.Value;
			if (value)
			{
				flags = flags | flagToToggle;
			}
			else
			{
				// Clearing uses the inverse mask, so only the given bits change; for example flags
				// 6 with bit 4 cleared gives 2.
				int number = ~flagToToggle;
				flags = flags & number;
			}

			flagsNumber.Value = flags;
		}
			
		/// <summary>
		/// Holds the page, if any this annotation belongs to
		/// </summary>
		protected PdfPage page;
			
		/// <summary>
		/// Represents the root container of this annotations underlaying
		/// PdfCosDictionary. All the properties of this annotation are stored
		/// here
		/// </summary>
		private PdfCosDictionary rootContainer;
					
		/// <summary>
		/// Holds a buffer of doubles
		/// </summary>
		protected double[] doubleBuffer;

		/// <summary>
		/// Holds type of this annotation
		/// </summary>
		protected PdfAnnotationType annotationType;
		
		/// <summary>
		/// Holds the visual rectangle of the annotation, if any
		/// </summary>
		protected PdfVisualRectangle visualRectangle;

		/// <summary>
		/// Holds the normal appearance of the annotation
		/// </summary>
		protected PdfAnnotationAppearance appearance;	
		
		/// <summary>
		/// Represents a flag signalling if the Normal appearance of this annotation
		/// is standard
		/// </summary>
		protected bool isStandardAppearance = true;

		private PdfPopupAnnotation popup;

		private PdfAction mouseEnterAction;
		private PdfAction mouseLeaveAction;
		private PdfAction mouseDownAction;
		private PdfAction mouseUpAction;
		private PdfAction pageOpenAction;
		private PdfAction pageCloseAction;
		private PdfAction pageVisibleAction;
		private PdfAction pageInvisibleAction;
	}
}
