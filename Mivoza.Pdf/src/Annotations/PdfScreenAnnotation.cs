/*
 * Models a screen annotation that plays a movie through a rendition action stored under A. The
 * movie properties reach through the chain rendition → media clip → file specification → embedded
 * files → embedded file. A new instance builds that whole chain empty. A loaded one wraps an
 * existing A dictionary if there is one; otherwise mAction stays null, so the getters return
 * defaults and the setters, after validating, store nothing. The placeholder form lives under
 * MK/I. Setting it forces a standard appearance that draws the placeholder stretched over the
 * rectangle, while loaded annotations that keep their own appearance only have its Matrix
 * refreshed.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents screen annotation.
	/// </summary>
	public class PdfScreenAnnotation : PdfAnnotation
	{
		/// <summary>
		/// This is null only for a loaded annotation whose A entry is not a dictionary.
		/// </summary>
		private PdfRenditionAction mAction;
		private PdfFormXObject mMKPlaceholder;

		/// <summary>
		/// Creates instance of PdfScreenAnnotation class.
		/// </summary>
		public PdfScreenAnnotation()
		{
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Screen;
			this.annotationType = PdfAnnotationType.Screen;

			// The full chain is built so that the property accessors can reach the embedded file
			// without meeting null links.
			mAction = new PdfRenditionAction();
			mAction.Annotation = this;
			mAction.Rendition = new MediaRendition();
			mAction.Rendition.MediaClip = new MediaClipData();
			mAction.Rendition.MediaClip.FileSpecification = new MediaFileSpecification();
			mAction.Rendition.MediaClip.FileSpecification.EmbeddedFiles = new EmbeddedFileDictionary();
			mAction.Rendition.MediaClip.FileSpecification.EmbeddedFiles.EmbeddedFile = new EmbeddedFileStream();

			// The action's dictionary becomes the A entry of the annotation.
			AnnotationDictionary[PdfNames.A] = mAction.CosAction;
		}

		internal PdfScreenAnnotation(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			var action_dictionary = dictionary[PdfNames.A] as PdfCosDictionary;
			if (action_dictionary != null)
			{
				mAction = new PdfRenditionAction(action_dictionary);
				mAction.Annotation = this;
			}

			var ap_dictionary = dictionary[PdfNames.MK] as PdfCosDictionary;
			if (ap_dictionary != null)
			{
				var i_dictionary = ap_dictionary[PdfNames.I] as PdfCosStream;
				if (i_dictionary != null)
				{
					mMKPlaceholder = new PdfFormXObject(i_dictionary);
				}
			}


			// A loaded annotation that already has an appearance keeps it. BuildAppearance then only
			// updates the matrix instead of redrawing.
			if (this.appearance != null)
			{
				isStandardAppearance = false;
			}

		}

		/// <summary>
		/// Gets or sets the annotation's short title.
		/// </summary>
		public string Title
		{
			get
			{
				// A missing T entry reads as an empty string.
				return AnnotationDictionary.GetString("/T", "");
			}
			set
			{
				if (value != null)
				{
					AnnotationDictionary[PdfNames.T] = new PdfCosString(value);
				}
				else
				{
					AnnotationDictionary[PdfNames.T] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the raw data of the movie.
		/// </summary>
		public byte[] MoviePayload
		{
			get
			{
				byte[] data = null;
				if (mAction != null)
				{
					data = mAction.Rendition.MediaClip.FileSpecification.EmbeddedFiles.EmbeddedFile.Data;
				}
				return data;

			}
			set
			{
				if (value == null)
				{
					// A null payload is rejected even when there is no action to store it in.
					throw new ArgumentNullException("MoviePayload", "MoviePayload cannot be null.");
				}
				if (mAction != null)
				{
					mAction.Rendition.MediaClip.FileSpecification.EmbeddedFiles.EmbeddedFile.Data = value;
				}

			}
		}

		/// <summary>
		/// Gets or sets the name of the movie file to be played.
		/// </summary>
		public string MovieFile
		{
			get
			{
				var result = string.Empty;
				if (mAction != null)
				{
					result = mAction.Rendition.MediaClip.FileSpecification.FileName;
				}
				return result;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("MovieFile", "MovieFile cannot be null or empty.");
				}

				if (mAction != null)
				{
					// Only the file-name part is kept; for example, "/media/clip.mp4" becomes
					// "clip.mp4". That same name is written to the file specification, the
					// rendition and the media clip.
					string file_name = System.IO.Path.GetFileName(value);
					mAction.Rendition.MediaClip.FileSpecification.FileName = file_name;
					mAction.Rendition.Name = file_name;
					mAction.Rendition.MediaClip.Name = file_name;
				}
			}
		}

		/// <summary>
		/// Gets or sets the movie MIME type.
		/// </summary>
		public string MimeType
		{
			get
			{
				string result = null;
				if (mAction != null)
				{
					result = mAction.Rendition.MediaClip.FileSpecification.EmbeddedFiles.EmbeddedFile.Subtype;
				}
				return result;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("MimeType", "MimeType cannot be null or empty.");
				}
				if (mAction != null)
				{
					// The MIME type is written both as the clip's content type and as the embedded
					// file's Subtype, and the getter reads back only the Subtype.
					mAction.Rendition.MediaClip.ContentType = value;
					mAction.Rendition.MediaClip.FileSpecification.EmbeddedFiles.EmbeddedFile.Subtype = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the form XObject that represents annotation visual placeholder.
		/// </summary>
		public PdfFormXObject Placeholder
		{
			get
			{
				return mMKPlaceholder;
			}
			set
			{
				// Assigning the same reference again skips both the update and the rebuild.
				if (mMKPlaceholder != value)
				{
					mMKPlaceholder = value;
					if (mMKPlaceholder != null)
					{
						var ap_dictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
						if (ap_dictionary == null)
						{
							ap_dictionary = new PdfCosDictionary();
							AnnotationDictionary[PdfNames.MK] = ap_dictionary;
						}
						ap_dictionary[PdfNames.I] = mMKPlaceholder.ContentStreamContainer;
					}
					else
					{
						var ap_dictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
						if (ap_dictionary != null)
						{
							ap_dictionary[PdfNames.I] = null;
							if (ap_dictionary.Count == 0)
							{
								AnnotationDictionary[PdfNames.MK] = null;
							}
						}
					}
					// This forces standard mode even for a loaded annotation, so the rebuild
					// replaces that annotation's own appearance with the placeholder drawing.
					isStandardAppearance = true;
					BuildAppearance();
				}
			}
		}

		/// <summary>
		/// Gets or sets a flag indicating whether to display user interface elements.
		/// </summary>
		public bool ShowMoviePlayerUserInterface
		{
			get
			{
				var result = false;
				if (mAction != null)
				{
					result = mAction.Rendition.ShowControls;
				}
				return result;
			}
			set
			{
				if (mAction != null)
				{
					mAction.Rendition.ShowControls = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets a maximum length of time, in seconds, to play the movie.
		/// </summary>
		public double Duration
		{
			get
			{
				// Without an action, the duration reads as -1.
				var result = -1d;
				if (mAction != null)
				{
					result = mAction.Rendition.Duration;
				}
				return result;
			}
			set
			{
				if (mAction != null)
				{
					mAction.Rendition.Duration = value;
				}
			}
		}

		internal override void BuildAppearance()
		{
			if (isStandardAppearance)
			{
				if (mMKPlaceholder != null)
				{
					double width = 0, height = 0;
					// PageRectangle takes precedence, VisualRectangle is the fallback, and with
					// neither present the size is 0×0.
					if (PageRectangle != null)
					{
						width = PageRectangle.Width;
						height = PageRectangle.Height;
					}
					else if (VisualRectangle != null)
					{
						width = VisualRectangle.Width;
						height = VisualRectangle.Height;
					}

					var form_xobject = new PdfAnnotationAppearance(width, height);
					// The placeholder is stretched to fill the whole appearance, whatever its own
					// aspect ratio.
					form_xobject.Graphics.DrawFormXObject(mMKPlaceholder, 0, 0, form_xobject.Width, form_xobject.Height);
					NormalAppearance = form_xobject;
				}
				else
				{
					// Without a placeholder, the standard path leaves no normal appearance.
					NormalAppearance = null;
				}
			}
			else
			{
				// An appearance that the annotation brought with it is kept, and only its Matrix
				// is refreshed for the current rotation.
				appearance.ContentStreamContainer[PdfNames.Matrix] = GetRotationMatrix();
			}
		}
	}
}
