using System;
using System.IO;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    public class PdfRichMediaAnnotation : PdfAnnotation
    {
        /// <summary>
        /// Wrapper around the RichMediaSettings dictionary; both constructors set it, creating a
        /// new one when none is loaded.
        /// </summary>
        private PdfRichMediaSettings settings;
        /// <summary>
        /// Wrapper around RichMediaContent. It stays null after loading a dictionary without that
        /// entry, until FlashFile or FlashPayload creates one.
        /// </summary>
        private PdfRichMediaContent content;
        /// <summary>
        /// Form stored under MK/I and drawn as the normal appearance while the standard appearance
        /// is in use.
        /// </summary>
        private PdfFormXObject placeholder;

        public PdfRichMediaAnnotation()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.RichMedia;
            annotationType = PdfAnnotationType.RichMedia;
            content = new PdfRichMediaContent();
            AnnotationDictionary[PdfNames.RichMediaContent] = content.CosDictionary;
            settings = new PdfRichMediaSettings();
            AnnotationDictionary[PdfNames.RichMediaSettings] = settings.CosDictionary;
        }

        /// <summary>
        /// A missing settings dictionary is created and written back, so later edits through
        /// Settings reach the annotation. The placeholder is taken from MK/I only when that entry
        /// is a stream.
        /// </summary>
        internal PdfRichMediaAnnotation(PdfCosDictionary dictionary)
            : base(dictionary)
        {
            annotationType = PdfAnnotationType.RichMedia;
            var richMediaSettings = AnnotationDictionary[PdfNames.RichMediaSettings] as PdfCosDictionary;
            if (richMediaSettings != null)
            {
                settings = new PdfRichMediaSettings(richMediaSettings);
            }
            else
            {
                settings = new PdfRichMediaSettings();
                AnnotationDictionary[PdfNames.RichMediaSettings] = settings.CosDictionary;
            }

            var richMediaContent = AnnotationDictionary[PdfNames.RichMediaContent] as PdfCosDictionary;
            if (richMediaContent != null)
            {
                content = new PdfRichMediaContent(richMediaContent);
            }

            var mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
            if (mk != null)
            {
                var placeholder = mk[PdfNames.I] as PdfCosStream;
                if (placeholder != null)
                {
                    this.placeholder = new PdfFormXObject(placeholder);
                }
            }

            // A loaded appearance is kept as it is. BuildAppearance then only updates its matrix
            // until Placeholder is set.
            if (appearance != null)
            {
                isStandardAppearance = false;
            }
        }

        /// <summary>
        /// The internal setters replace the wrapper and its dictionary entry together; null removes
        /// the entry.
        /// </summary>
        public PdfRichMediaSettings Settings
        {
            get { return settings; }
            internal set
            {
                settings = value;
                AnnotationDictionary[PdfNames.RichMediaSettings] = settings == null ? null : settings.CosDictionary;
            }
        }

        public PdfRichMediaContent RichMediaContent
        {
            get { return content; }
            internal set
            {
                content = value;
                AnnotationDictionary[PdfNames.RichMediaContent] = content == null ? null : content.CosDictionary;
            }
        }

        /// <summary>
        /// Returns the embedded file data of the first asset, or null when there is no content, no
        /// asset or no embedded file.
        /// </summary>
        public byte[] FlashPayload
        {
            get
            {
                byte[] result = null;
                if (content != null)
                {
                    if (content.Assets != null && content.Assets.Count > 0)
                    {
                        if (content.Assets[0].FileSpecification.EmbeddedFiles != null)
                        {
                            result = content.Assets[0].FileSpecification.EmbeddedFiles.EmbeddedFile.Data;
                        }
                    }
                }
                return result;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FlashPayload", "FlashPayload data cannot be null.");
                }

                if (content == null)
                {
                    content = new PdfRichMediaContent();
                    AnnotationDictionary[PdfNames.RichMediaContent] = content.CosDictionary;
                }

                // This asset is used only when there is no first asset yet, so a fresh payload
                // gets the name FlashData.
                PdfRichMediaAsset dataAsset = new PdfRichMediaAsset("FlashData", value);

                if (content.Assets == null || content.Assets.Count == 0)
                {
                    content.Assets = new PdfRichMediaAssetCollection();
                    content.Assets.Add(dataAsset);
                }
                else
                {
                    // The asset keeps its name, which FlashFile may have set before.
                    content.Assets[0] = new PdfRichMediaAsset(content.Assets[0].AssetName, value);
                }

                // Each set appends a configuration and an instance. The first configuration's
                // first instance is then linked to asset 0, the asset holding the data.
                content.Configurations.Add(new PdfRichMediaConfiguration());
                content.Configurations[0].Instances.Add(new PdfRichMediaInstance());
                content.Configurations[0].Instances[0].Asset = content.Assets[0];
            }
        }

        /// <summary>
        /// Returns the first asset's file name only when that asset has embedded files, and an
        /// empty string in every other case.
        /// </summary>
        public string FlashFile
        {
            get
            {
                string result = "";
                if (content != null && content.Assets != null)
                {
                    if (content.Assets.Count > 0)
                    {
                        if (content.Assets[0].FileSpecification != null)
                        {
                            if (content.Assets[0].FileSpecification.EmbeddedFiles != null)
                            {
                                result = content.Assets[0].FileSpecification.FileName;
                            }
                        }
                    }
                }
                return result;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("FlashFile", "FlashFile cannot be null or empty.");
                }

                // Only the file name part is stored, so "dir/movie.swf" is saved as "movie.swf".
                // Missing content and a missing first asset (with no data until FlashPayload is
                // set) are created here.
                if (content == null)
                {
                    content = new PdfRichMediaContent();
                    AnnotationDictionary[PdfNames.RichMediaContent] = content.CosDictionary;
                }

                if (content.Assets == null || content.Assets.Count == 0)
                {
                    content.Assets = new PdfRichMediaAssetCollection();
                    content.Assets.Add(new PdfRichMediaAsset(Path.GetFileName(value), new byte[0]));
                }

                // These writes keep the file specification, the asset and its name tree key on the
                // same name.
                content.Assets[0].FileSpecification.FileName = Path.GetFileName(value);
                content.Assets[0].AssetName = Path.GetFileName(value);
                // The asset's key in the Assets name tree follows, as a loaded asset takes its name
                // from that key.
                (content.Assets.CosDictionary[PdfNames.Names] as PdfCosArray)[0] = new PdfCosString(Path.GetFileName(value));
            }
        }

        /// <summary>
        /// Defaults to ExplicitActivation when there are no settings or no activation dictionary.
        /// </summary>
        public PdfRichMediaActivationCondition ActivationCondition
        {
            get
            {
                PdfRichMediaActivationCondition result = PdfRichMediaActivationCondition.ExplicitActivation;
                if (settings != null)
                {
                    if (settings.MediaActivation != null)
                    {
                        result = settings.MediaActivation.ActivationCondition;
                    }
                }
                return result;
            }
            set
            {
                if (settings == null)
                {
                    settings = new PdfRichMediaSettings();
                    AnnotationDictionary[PdfNames.RichMediaSettings] = settings.CosDictionary;
                }
                settings.MediaActivation.ActivationCondition = value;
            }
        }

        /// <summary>
        /// Defaults to ExplicitDeactivation only when there are no settings; otherwise the value
        /// comes from the settings' deactivation object.
        /// </summary>
        public PdfRichMediaDeactivationCondition DeactivationCondition
        {
            get
            {
                PdfRichMediaDeactivationCondition result = PdfRichMediaDeactivationCondition.ExplicitDeactivation;
                if (settings != null)
                {
                    result = settings.MediaDeactivation.DeactivationCondition;
                }
                return result;
            }
            set
            {
                if (settings == null)
                {
                    settings = new PdfRichMediaSettings();
                    AnnotationDictionary[PdfNames.RichMediaSettings] = settings.CosDictionary;
                }
                settings.MediaDeactivation.DeactivationCondition = value;
            }
        }

        /// <summary>
        /// Setting a different form, or clearing it, switches back to the standard appearance and
        /// rebuilds, which replaces any loaded appearance.
        /// </summary>
        public PdfFormXObject Placeholder
        {
            get
            {
                return placeholder;
            }
            set
            {
                if (placeholder != value)
                {
                    placeholder = value;
                    if (placeholder != null)
                    {
                        var mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                        if (mk == null)
                        {
                            mk = new PdfCosDictionary();
                            AnnotationDictionary[PdfNames.MK] = mk;
                        }
                        mk[PdfNames.I] = placeholder.ContentStreamContainer;
                    }
                    else
                    {
                        // Clearing removes I, and drops MK entirely once it has no other entries.
                        var mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                        if (mk != null)
                        {
                            mk[PdfNames.I] = null;
                            if (mk.Count == 0)
                            {
                                AnnotationDictionary[PdfNames.MK] = null;
                            }
                        }
                    }
                    isStandardAppearance = true;
                    BuildAppearance();
                }
            }
        }

        /// <summary>
        /// In standard mode the placeholder is stretched over the annotation size, taken from
        /// PageRectangle, else VisualRectangle, else 0 by 0; with no placeholder the normal
        /// appearance is removed. A kept loaded appearance keeps its content and only receives the
        /// matrix from GetRotationMatrix.
        /// </summary>
        internal override void BuildAppearance()
        {
            if (isStandardAppearance)
            {
                if (placeholder != null)
                {
                    double width = 0;
                    double height = 0;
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

                    PdfAnnotationAppearance appearance = new PdfAnnotationAppearance(width, height);
                    appearance.Graphics.DrawFormXObject(placeholder, 0, 0, appearance.Width, appearance.Height);
                    this.NormalAppearance = appearance;
                }
                else
                {
                    this.NormalAppearance = null;
                }
            }
            else
            {
                PdfCosArray matrix = GetRotationMatrix();
                appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
            }
        }
    }
}
