/*
 * Wraps one page dictionary of a PDF and keeps typed fields for its boxes, rotation, actions,
 * annotations, form fields, optional content groups, metadata and viewports in step with the raw
 * dictionary entries. A page read from a file goes through ReadPageBoxes and
 * ReadAdditionalActions, then optionally CreateGraphicsStreams; the loader then calls
 * LoadAnnotations, LoadFields and LoadOptionalContentGroups in that order, the way the copy
 * constructor does. Drawing goes to an under or over content stream whose page transform is
 * refreshed whenever the media box, crop box or rotation changes. Save, SaveImages and
 * SaveGraphics write objects through the document's PageSaveContext, and Save then reduces the
 * page to a shell.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Spatial;

namespace Mivoza.Pdf
{
    /// <summary>
    /// A page whose typed state mirrors its COS dictionary: setters write through to the
    /// dictionary, and the visible area used for drawing is the crop box when one is set, otherwise
    /// the media box.
    /// </summary>
    public class PdfPage : PdfContentStreamContainer
    {
        /// <summary>
        /// Flag exposed only through InsertComponent; nothing in this class reads it.
        /// </summary>
        private bool insertComponent;
        /// <summary>
        /// Owning document; it stays null until the document assigns it, and LoadAnnotations, Save,
        /// SaveImages and SaveGraphics all go through it.
        /// </summary>
        private PdfFixedDocument document;
        private PdfXmpMetadata xmpMetadata;
        /// <summary>
        /// Null when a loaded page was created without annotations, and again after Save.
        /// </summary>
        private PdfAnnotationCollection annotations;
        private PdfFieldCollection fields;
        /// <summary>
        /// Current drawing target; it always refers to either underGraphics or overGraphics, or is
        /// null.
        /// </summary>
        private PdfPageGraphics graphics;
        /// <summary>
        /// Stream placed first in /Contents so its drawing lies beneath the existing page content.
        /// </summary>
        private PdfPageGraphics underGraphics;
        /// <summary>
        /// Stream appended last in /Contents so its drawing lies over the existing page content.
        /// </summary>
        private PdfPageGraphics overGraphics;
        /// <summary>
        /// Never null after construction, because ReadPageBoxes and the constructors fall back to a
        /// default rectangle.
        /// </summary>
        private PdfStandardRectangle mediaBox;
        /// <summary>
        /// Null means the media box is the visible area; when read from the file it is clipped to
        /// the media box.
        /// </summary>
        private PdfStandardRectangle cropBox;
        private PdfStandardRectangle artBox;
        private PdfStandardRectangle trimBox;
        private PdfStandardRectangle bleedBox;
        private PdfViewportCollection viewports;
        private PdfOptionalContentGroupCollection optionalContentGroups;

        private PdfAction openAction;
        private PdfAction closeAction;

        /// <summary>
        /// Loading constructor: graphicsFlags picks which extra content streams to create (2 for
        /// under, 1 for over, 3 for both, 0 or less for none), and the annotation and field
        /// collections exist only when the matching flags are set.
        /// </summary>
        internal PdfPage(PdfCosDictionaryContainer container, int graphicsFlags, bool hasAnnotations, bool hasFields)
            : base(container)
        {
            // Boxes must be read before CreateGraphicsStreams, because the streams take their page
            // transform from the crop or media box.
            ReadPageBoxes(ContentStreamContainer);
            ReadAdditionalActions();

            if (graphicsFlags > 0)
            {
                CreateGraphicsStreams(graphicsFlags);
            }

            if (hasAnnotations)
            {
                annotations = new PdfAnnotationCollection(this);
            }

            if (hasFields)
            {
                fields = new PdfFieldCollection(null);
                fields.Page = this;
            }

            PdfCosStream metadataStream = container[PdfNames.Metadata] as PdfCosStream;
            if (metadataStream != null)
            {
                xmpMetadata = new PdfXmpMetadata(metadataStream);
            }

            PdfCosArray viewportArray = container[PdfNames.VP] as PdfCosArray;
            if (viewportArray != null)
            {
                viewports = new PdfViewportCollection(viewportArray);
            }

            // The group collection starts empty here; LoadOptionalContentGroups fills it later.
            optionalContentGroups = new PdfOptionalContentGroupCollection();
        }

        /// <summary>
        /// Builds a blank US Letter page, 612 by 792 units (8.5 by 11 inches at 72 units per inch),
        /// with a single over-content stream that is also the current graphics target.
        /// </summary>
        public PdfPage()
            : base(new PdfCosDictionaryContainer())
        {
            // The over stream has to exist before MediaBox is assigned below, because the MediaBox
            // setter updates the transform of existing graphics streams.
            overGraphics = new PdfPageGraphics(this, false, false);
            ContentStreamContainer[PdfNames.Type] = PdfNames.Page;

            ContentStreamContainer[PdfNames.Resources] = new PdfCosDictionary();

            PdfCosArray contents = new PdfCosArray();
            ContentStreamContainer[PdfNames.Contents] = contents;
            contents.Add(overGraphics.CosContentStream);

            MediaBox = new PdfStandardRectangle(0.0, 0.0, 612.0, 792.0);
            overGraphics.SetPageTransform((cropBox == null) ? mediaBox : cropBox);
            graphics = overGraphics;
            annotations = new PdfAnnotationCollection(this);
            fields = new PdfFieldCollection(null);
            fields.Page = this;
            optionalContentGroups = new PdfOptionalContentGroupCollection();
        }

        /// <summary>
        /// Copy constructor: every entry of the source dictionary is cloned, then the boxes and
        /// rotation the source resolves (possibly inherited from parent nodes) are written
        /// explicitly so the copy holds them in its own dictionary.
        /// </summary>
        public PdfPage(PdfPage src)
            : base(null)
        {
            if (src == null)
            {
                throw new ArgumentNullException("src");
            }

            // base(null) leaves the container unset, so it is created here before any property
            // that reads ContentStreamContainer is used.
            contentStreamContainer = new PdfCosDictionaryContainer();

            foreach (KeyValuePair<PdfCosName, PdfCosObject> keyValuePair in src.ContentStreamContainer.Entries)
            {
                contentStreamContainer[keyValuePair.Key] = keyValuePair.Value.Clone();
            }

            if (contentStreamContainer[PdfNames.MediaBox] == null && src.MediaBox != null)
            {
                contentStreamContainer[PdfNames.MediaBox] = src.MediaBox.CosArray;
            }

            if (contentStreamContainer[PdfNames.CropBox] == null && src.CropBox != null)
            {
                contentStreamContainer[PdfNames.CropBox] = src.CropBox.CosArray;
            }

            if (contentStreamContainer[PdfNames.Rotate] == null)
            {
                // Rotation on the source is already normalized to 0 to 359, so the copy stores a
                // non-negative value.
                contentStreamContainer[PdfNames.Rotate] = new PdfCosNumber(src.Rotation);
            }

            ReadPageBoxes(ContentStreamContainer);
            ReadAdditionalActions();
            // Flag value 3 creates both the under and the over stream, so the copy can be drawn on
            // beneath or above its cloned content.
            CreateGraphicsStreams(3);
            annotations = new PdfAnnotationCollection(this);
            fields = new PdfFieldCollection(null);
            fields.Page = this;

            PdfCosStream metadataStream = contentStreamContainer[PdfNames.Metadata] as PdfCosStream;
            if (metadataStream != null)
            {
                xmpMetadata = new PdfXmpMetadata(metadataStream);
            }

            PdfCosArray viewportArray = contentStreamContainer[PdfNames.VP] as PdfCosArray;
            if (viewportArray != null)
            {
                viewports = new PdfViewportCollection(viewportArray);
            }

            optionalContentGroups = new PdfOptionalContentGroupCollection();

            // Annotations load before fields because LoadFields scans the annotation collection
            // for widgets and replaces them with field widgets.
            LoadAnnotations();

            // With no source document, an empty form dictionary becomes the /AcroForm of the
            // rebuilt fields.
            LoadFields((src.Document != null) ? src.Document.Form.CosDictionary : new PdfCosDictionary());

            // With no document or no optional content properties, an empty dictionary is passed,
            // so every group found in the resources defaults to On.
            LoadOptionalContentGroups((src.Document == null || src.Document.OptionalContentProperties == null)
                ? new PdfCosDictionary()
                : src.Document.OptionalContentProperties.CosOCProperties);
        }

        internal bool InsertComponent
        {
            get => insertComponent;
            set => insertComponent = value;
        }

        /// <summary>
        /// Resolves each page box, looking up inherited values in the page tree, and checks the
        /// rotation; a media or crop box that is not a 4-element array throws, while a malformed
        /// art, trim or bleed box is simply ignored.
        /// </summary>
        private void ReadPageBoxes(PdfCosDictionaryContainer container)
        {
            PdfCosDictionary resources = container[PdfNames.Resources] as PdfCosDictionary;
            if (resources != null)
            {
                // Any /Type entry in the resources dictionary is removed before the boxes are
                // read.
                resources[PdfNames.Type] = null;
            }

            PdfCosArray mediaBoxArray = PageSpaceHelper.GetInheritedAttribute(container, PdfNames.MediaBox) as PdfCosArray;
            if (mediaBoxArray != null)
            {
                if (mediaBoxArray.Length == 4)
                {
                    mediaBox = new PdfStandardRectangle(mediaBoxArray);
                }
                else
                {
                    throw new PdfInvalidDataException("Invalid page definition. MediaBox array has not 4 elements.");
                }
            }
            else
            {
                // Goes through the MediaBox setter rather than the field, so a missing media box
                // gets a default Letter size that is also written into the dictionary.
                MediaBox = new PdfStandardRectangle(0d, 0d, 612d, 792d);
            }

            PdfCosArray cropBoxArray = PageSpaceHelper.GetInheritedAttribute(container, PdfNames.CropBox) as PdfCosArray;
            if (cropBoxArray != null)
            {
                if (cropBoxArray.Length == 4)
                {
                    cropBox = new PdfStandardRectangle(cropBoxArray);

                    // Clips each crop edge into the media box: media [0 0 612 792] with crop [-10
                    // 20 700 780] becomes [0 20 612 780].
                    if (cropBox.LLX < mediaBox.LLX)
                    {
                        cropBox.LLX = mediaBox.LLX;
                    }
                    if (cropBox.LLY < mediaBox.LLY)
                    {
                        cropBox.LLY = mediaBox.LLY;
                    }
                    if (cropBox.URX > mediaBox.URX)
                    {
                        cropBox.URX = mediaBox.URX;
                    }
                    if (cropBox.URY > mediaBox.URY)
                    {
                        cropBox.URY = mediaBox.URY;
                    }
                }
                else
                {
                    throw new PdfInvalidDataException("Invalid page definition. CropBox array has not 4 elements.");
                }
            }

            PdfCosArray artBoxArray = PageSpaceHelper.GetInheritedAttribute(container, PdfNames.ArtBox) as PdfCosArray;
            // A missing or malformed art box leaves the field null, with no error.
            if (artBoxArray != null && artBoxArray.Length == 4)
            {
                artBox = new PdfStandardRectangle(artBoxArray);
            }

            PdfCosArray trimBoxArray = PageSpaceHelper.GetInheritedAttribute(container, PdfNames.TrimBox) as PdfCosArray;
            if (trimBoxArray != null)
            {
                if (trimBoxArray.Length == 4)
                {
                    trimBox = new PdfStandardRectangle(trimBoxArray);
                }
            }

            PdfCosArray bleedBoxArray = PageSpaceHelper.GetInheritedAttribute(container, PdfNames.BleedBox) as PdfCosArray;
            if (bleedBoxArray != null)
            {
                if (bleedBoxArray.Length == 4)
                {
                    bleedBox = new PdfStandardRectangle(bleedBoxArray);
                }
            }

            PdfCosNumber rotateNumber = PageSpaceHelper.GetInheritedAttribute(container, PdfNames.Rotate) as PdfCosNumber;
            if (rotateNumber != null)
            {
                // The number is truncated to an integer and brought into 0 to 359: -90 becomes 270
                // and 450 becomes 90.
                int rotation = (int) rotateNumber.Value;
                rotation = rotation % 360;

                if (rotation < 0)
                {
                    rotation = rotation + 360;
                }

                switch (rotation)
                {
                    case 0:
                    case 90:
                    case 180:
                    case 270:
                        break;

                    // Any angle that is not a multiple of 90, for example 45, is replaced by
                    // writing 0 through the Rotation setter.
                    default:
                        Rotation = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Fills optionalContentGroups from the page's /Resources /Properties entries whose /Type
        /// is /OCG, taking default state and lock status from the /D configuration of the given
        /// optional content properties dictionary.
        /// </summary>
        internal void LoadOptionalContentGroups(PdfCosDictionary properties)
        {
            PdfCosArray onArray = null;
            PdfCosArray offArray = null;
            PdfCosArray lockedArray = null;

            PdfCosDictionary defaultConfig;
            if (properties != null)
            {
                defaultConfig = properties[PdfNames.D] as PdfCosDictionary;
                if (defaultConfig != null)
                {
                    // Any of the three arrays can stay null; a null ON array means every group
                    // defaults to On.
                    onArray = defaultConfig[PdfNames.ON] as PdfCosArray;
                    offArray = defaultConfig[PdfNames.OFF] as PdfCosArray;
                    lockedArray = defaultConfig[PdfNames.Locked] as PdfCosArray;
                }
            }

            PdfCosDictionary resources = ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources != null)
            {
                PdfCosDictionary resourceProperties = resources[PdfNames.Properties] as PdfCosDictionary;
                if (resourceProperties != null)
                {
                    // AllowChanges stays set while the groups are added and is cleared once the loop
                    // ends.
                    optionalContentGroups.AllowChanges = true;

                    // Each group is keyed by its resource name, so content operators naming that
                    // property can find it through GetOptionalContentGroup.
                    foreach (string key in resourceProperties.Keys)
                    {
                        PdfCosDictionaryContainer groupDictionary = resourceProperties[key] as PdfCosDictionaryContainer;
                        if (groupDictionary != null)
                        {
                            if (groupDictionary.GetKeyValueAsString(PdfNames.Type, "") == "/OCG")
                            {
                                PdfOptionalContentGroup group =
                                    new PdfOptionalContentGroup((PdfCosDictionary) groupDictionary);
                                optionalContentGroups.AddWithReference(key, group);

                                if (onArray != null)
                                {
                                    for (int i = 0; i < onArray.Length; i++)
                                    {
                                        PdfCosIndirectReference reference =
                                            onArray[i] as PdfCosIndirectReference;
                                        if (reference != null)
                                        {
                                            // Matching is by object number only: the reference's
                                            // number is compared with the number the group
                                            // dictionary had in the source file.
                                            if (reference.ObjectNumber == groupDictionary.OriginalObjectNumber)
                                            {
                                                group.DefaultState =
                                                    PdfOptionalContentGroupDefaultState.On;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Without an ON array every group starts On, and the OFF array
                                    // below can still turn it Off.
                                    group.DefaultState = PdfOptionalContentGroupDefaultState.On;
                                }

                                // OFF is applied after ON, so a group listed in both ends up Off.
                                if (offArray != null)
                                {
                                    for (int i = 0; i < offArray.Length; i++)
                                    {
                                        PdfCosIndirectReference reference =
                                            offArray[i] as PdfCosIndirectReference;
                                        if (reference != null &&
                                            reference.ObjectNumber ==
                                            groupDictionary.OriginalObjectNumber)
                                        {
                                            group.DefaultState =
                                                PdfOptionalContentGroupDefaultState.Off;
                                        }
                                    }
                                }

                                // Locking does not depend on the on or off state; a group in the
                                // Locked array is flagged locked whatever its default state is.
                                if (lockedArray != null)
                                {
                                    for (int i = 0; i < lockedArray.Length; i++)
                                    {
                                        PdfCosIndirectReference reference =
                                            lockedArray[i] as PdfCosIndirectReference;
                                        if (reference != null)
                                        {
                                            if (reference.ObjectNumber ==
                                                groupDictionary.OriginalObjectNumber)
                                            {
                                                group.Locked = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    optionalContentGroups.AllowChanges = false;
                }
            }
        }

        /// <summary>
        /// Turns /Contents into an array and adds the requested drawing streams: bit 2 inserts an
        /// under stream at index 0 and bit 1 appends an over stream, so existing content sits
        /// between them.
        /// </summary>
        internal void CreateGraphicsStreams(int graphicsFlags)
        {
            PdfCosArray contents = null;
            // A missing /Contents entry becomes a new empty array.
            if (ContentStreamContainer[PdfNames.Contents] == null)
            {
                contents = new PdfCosArray();
                ContentStreamContainer[PdfNames.Contents] = contents;
            }
            else
            {
                contents = ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            }

            // When /Contents is a single stream or an indirect reference it is wrapped in a new
            // array; any other value is replaced by an empty array.
            if (contents == null)
            {
                contents = new PdfCosArray();
                PdfCosStream contentStream = ContentStreamContainer[PdfNames.Contents] as PdfCosStream;
                if (contentStream != null)
                {
                    contents.Add(contentStream);
                }
                else
                {
                    PdfCosIndirectReference contentReference =
                        ContentStreamContainer[PdfNames.Contents] as PdfCosIndirectReference;
                    if (contentReference != null)
                    {
                        contents.Add(contentReference);
                    }
                }

                ContentStreamContainer[PdfNames.Contents] = contents;
            }

            if ((graphicsFlags & 2) == 2)
            {
                underGraphics = new PdfPageGraphics(this, true, false);
                // Clearing both color spaces leaves the graphics state with no assumed color space
                // for the new stream.
                underGraphics.CurrentState.StrokeColorSpace = null;
                underGraphics.CurrentState.FillColorSpace = null;
                graphics = underGraphics;
            }

            if ((graphicsFlags & 1) == 1)
            {
                overGraphics = new PdfPageGraphics(this, false, true);
                overGraphics.CurrentState.StrokeColorSpace = null;
                overGraphics.CurrentState.FillColorSpace = null;
                // With flag value 3 the over stream is assigned last, so it becomes the default
                // drawing target.
                graphics = overGraphics;
            }

            if ((graphicsFlags & 2) == 2)
            {
                // Index 0 puts the under stream ahead of every existing stream, so it is painted
                // first.
                contents.Insert(0, underGraphics.CosContentStream);
                // The transform is set after the stream is placed, using the crop box when one is
                // set, otherwise the media box.
                underGraphics.SetPageTransform((cropBox != null) ? cropBox : mediaBox);
            }

            if ((graphicsFlags & 1) == 1)
            {
                contents.Add(overGraphics.CosContentStream);
                overGraphics.SetPageTransform((cropBox != null) ? cropBox : mediaBox);
            }
        }

        /// <summary>
        /// Builds the annotation collection from /Annots, loading indirect entries through the
        /// document's parser, then links each popup annotation to its parent annotation.
        /// </summary>
        internal void LoadAnnotations()
        {
            PdfCosArray annots = ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
            if (annots == null)
            {
                PdfCosIndirectReference annotsReference =
                    ContentStreamContainer[PdfNames.Annots] as PdfCosIndirectReference;
                if (annotsReference != null)
                {
                    // This path needs document to be set, because the parser comes from
                    // document.File.
                    annots =
                        document.File.Parser.LoadObject(annotsReference,
                            document.File.Parser.SecurityHandler, true, "") as PdfCosArray;
                }
            }

            if (annots == null)
            {
                return;
            }

            for (int i = 0; i < annots.Length; i++)
            {
                PdfAnnotation annotation = null;

                PdfCosDictionary annotDictionary =
                    annots[i] as PdfCosDictionary;
                if (annotDictionary == null)
                {
                    PdfCosIndirectReference annotReference =
                        annots[i] as PdfCosIndirectReference;
                    if (annotReference != null)
                    {
                        annotDictionary =
                            document.File.Parser.LoadObject(annotReference,
                                document.File.Parser.SecurityHandler, true, "") as PdfCosDictionary;
                    }
                }

                if (annotDictionary != null)
                {
                    // Each annotation dictionary's /P entry is pointed at this page dictionary.
                    annotDictionary[PdfNames.P] = ContentStreamContainer;

                    string subtype = annotDictionary.GetKeyValueAsString(PdfNames.Subtype, "");

                    // An entry with no /Subtype and a /Type other than /Annot is treated as a
                    // field node: its direct-dictionary kids are spliced in after it and the node
                    // itself is dropped.
                    if (subtype == "")
                    {
                        if (annotDictionary.GetKeyValueAsString(PdfNames.Type, "") != "/Annot")
                        {
                            PdfCosArray kids = annotDictionary[PdfNames.Kids] as PdfCosArray;
                            if (kids != null)
                            {
                                int k = 0;

                                for (int j = 0; j < kids.Length; j++)
                                {
                                    PdfCosDictionary kid =
                                        kids[j] as PdfCosDictionary;
                                    if (kid != null)
                                    {
                                        // Kids go in at i+1, i+2 and so on: [A, F, B] with F
                                        // having kids K1 and K2 becomes [A, F, K1, K2, B], then
                                        // [A, K1, K2, B] once F is removed.
                                        annots.Insert(i + k + 1, kid);
                                        k++;
                                    }
                                }
                            }

                            annots.RemoveAt(i);
                            // Decrementing i, together with the loop increment, makes the next
                            // pass read index i again, which now holds the first spliced kid; kids
                            // held as indirect references are not spliced in.
                            i--;
                            continue;
                        }
                    }
                    else if (subtype == "/Widget" && fields != null)
                    {
                        // A widget already in the field collection is reused, so the same
                        // dictionary does not produce two widget objects.
                        annotation = fields.FindWidget(annotDictionary);
                        if (annotation == null)
                        {
                            // The field is created from the widget dictionary; when it has no
                            // widgets, the generic factory below builds the annotation instead.
                            PdfField field = FormFieldHelper.CreateField(annotDictionary, false);
                            if (field.Widgets.Count > 0)
                            {
                                annotation = field.Widgets[0];
                            }
                        }
                    }

                    if (annotation == null)
                    {
                        annotation = PdfAnnotation.CreateAnnotation(annotDictionary);
                    }

                    annotations.Add(annotation);
                    // Resets the modified flag, so the /P assignment above is not treated as a
                    // user edit.
                    annotDictionary.IsModified = false;
                }
            }

            // Second pass: parents can only be resolved once every annotation on the page has been
            // created.
            for (int i = 0; i < annotations.Count; i++)
            {
                if (annotations[i].Type == PdfAnnotationType.Popup)
                {
                    PdfPopupAnnotation popup = annotations[i] as PdfPopupAnnotation;

                    if (popup.AnnotationDictionary[PdfNames.Parent] != null)
                    {
                        for (int j = 0; j < annotations.Count; j++)
                        {
                            // Parent is compared against each annotation dictionary with ==, and
                            // the first match wins.
                            if (popup.AnnotationDictionary[PdfNames.Parent] == annotations[j].AnnotationDictionary)
                            {
                                popup.Parent = annotations[j];
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the page open (/O) and close (/C) actions from /AA; keys that are missing or are
        /// not dictionaries leave the existing fields as they were.
        /// </summary>
        internal void ReadAdditionalActions()
        {
            PdfCosDictionary additionalActions = contentStreamContainer[PdfNames.AA] as PdfCosDictionary;
            if (additionalActions != null)
            {
                ReadAction(additionalActions, "/O", ref openAction);
                ReadAction(additionalActions, "/C", ref closeAction);
            }
        }

        private void ReadAction(PdfCosDictionary additionalActions, string key, ref PdfAction action)
        {
            PdfCosDictionary actionDictionary = additionalActions[key] as PdfCosDictionary;
            if (actionDictionary != null)
            {
                action = PdfAction.CreateAction(actionDictionary);
            }
        }

        /// <summary>
        /// Writes or removes one entry of /AA: a non-null action creates /AA if needed, and a null
        /// action deletes the key and then deletes /AA itself once it becomes empty.
        /// </summary>
        internal void SetAdditionalAction(string key, PdfAction action)
        {
            PdfCosDictionary additionalActions;
            if (action != null)
            {
                additionalActions = contentStreamContainer[PdfNames.AA] as PdfCosDictionary;
                if (additionalActions == null)
                {
                    additionalActions = new PdfCosDictionary();
                    contentStreamContainer[PdfNames.AA] = additionalActions;
                }

                additionalActions[key] = action.CosAction;
            }
            else
            {
                additionalActions = contentStreamContainer[PdfNames.AA] as PdfCosDictionary;
                if (additionalActions != null)
                {
                    additionalActions[key] = null;

                    if (additionalActions.Count == 0)
                    {
                        contentStreamContainer[PdfNames.AA] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces each widget annotation with the first widget of a field built from it as a
        /// standalone field, linking each such field to formDictionary through its /AcroForm entry.
        /// </summary>
        internal void LoadFields(PdfCosDictionary formDictionary)
        {
            // MakingAcroForm stays set for the duration of the loop and is cleared when it ends.
            fields.MakingAcroForm = true;

            for (int i = 0; i < annotations.Count; i++)
            {
                if (annotations[i].AnnotationDictionary.GetString("/Subtype", "") ==
                    "/Widget")
                {
                    PdfCosDictionary fieldDictionary = FormFieldHelper.CreateStandaloneField(annotations[i].AnnotationDictionary);
                    // A null result from CreateStandaloneField leaves that annotation unchanged
                    // and adds no field.
                    if (fieldDictionary != null)
                    {
                        fieldDictionary[PdfNames.AcroForm] = formDictionary;

                        PdfField field =
                            FormFieldHelper.CreateField(fieldDictionary, true);

                        // Assigning to the same index keeps the annotation order, so tab and paint
                        // order on the page do not change.
                        annotations[i] = field.Widgets[0];

                        fields.Add(field);
                    }
                }
            }

            fields.MakingAcroForm = false;
        }

        /// <summary>
        /// Draws the appearance of each visible or hidden field widget into a single marked content
        /// stream, then removes every widget and clears the field collection.
        /// </summary>
        internal void FlattenFields(bool option)
        {
            PdfCosStream flattenStream = null;
            bool isNewStream = true;

            if (ContentStreamContainer != null)
            {
                PdfCosArray contents =
                    ContentStreamContainer[PdfNames.Contents] as PdfCosArray;

                // Looks for a stream already marked as flattened annotations so repeated
                // flattening adds to it; the loop has no break, so if several are marked, the last
                // one found is used.
                for (int i = 0; i < contents.Length; i++)
                {
                    PdfCosStream contentStream =
                        contents[i] as PdfCosStream;

                    if (contentStream != null)
                    {
                        if (contentStream.GetKeyValueAsString(PrivateNames.Generated, "") ==
                            PrivateNames.FlattenedAnnotations.Value)
                        {
                            flattenStream = contentStream;
                            isNewStream = false;
                        }
                    }
                }

                if (flattenStream == null)
                {
                    flattenStream = new PdfCosStream();
                    flattenStream[PrivateNames.Generated] = PrivateNames.FlattenedAnnotations;
                    flattenStream.InternalStream = new PdfBlockStream();
                }

                bool hasFlattened = false;

                // i is advanced only for widgets that are not removed, because removing a widget
                // shifts the next annotation into slot i.
                for (int i = 0; i < annotations.Count; )
                {
                    PdfFieldWidget widget = annotations[i] as PdfFieldWidget;
                    if (widget != null)
                    {
                        // Widgets whose visibility is neither Visible nor Hidden are removed
                        // without drawing anything.
                        if (widget.Visibility == PdfFieldWidgetVisibility.Visible ||
                            widget.Visibility == PdfFieldWidgetVisibility.Hidden)
                        {
                            widget.WriteAppearance(flattenStream.InternalStream, option);

                            hasFlattened = true;
                        }

                        annotations.Remove(widget);
                    }
                    else
                    {
                        i++;
                    }
                }

                fields.Clear();

                // A reused stream is already in /Contents, and a new stream is added only if at
                // least one appearance was written, so no empty stream is appended.
                if (hasFlattened && isNewStream)
                {
                    contents.Add(flattenStream);
                }
            }
        }

        /// <summary>
        /// Embeds fonts referenced from the page resources, using a fresh visited map for each
        /// call, then asks each annotation to embed its own fonts.
        /// </summary>
        internal void EmbedFonts(int flags)
        {
            PdfCosDictionary registry = GetResources();
            if (registry != null)
            {
                Dictionary<PdfCosDictionary, PdfCosDictionary> visited =
                    new Dictionary<PdfCosDictionary, PdfCosDictionary>();
                PageSpaceHelper.EmbedFonts(registry, visited, flags);
            }

            if (annotations != null)
            {
                for (int i = 0; i < annotations.Count; i++)
                {
                    annotations[i].EmbedFonts(flags);
                }
            }
        }

        internal override void EndGraphics()
        {
            // Restores the graphics state saved by BeginGraphics, so calls to the two methods have
            // to be paired.
            ContentOperatorWriter.RestoreState(graphics.CosContentStream.InternalStream);
        }

        /// <summary>
        /// Saves the graphics state in the current stream, then writes the transform for the
        /// visible box and rotation, so that following drawing uses the page's own coordinate
        /// space.
        /// </summary>
        internal override void BeginGraphics()
        {
            ContentOperatorWriter.SaveState(graphics.CosContentStream.InternalStream);

            PdfStandardRectangle visibleBox =
                (cropBox != null) ? cropBox : mediaBox;
            ContentOperatorWriter.PageTransform(graphics.CosContentStream.InternalStream, visibleBox.LLX,
                visibleBox.LLY, visibleBox.URX, visibleBox.URY, Rotation);
        }

        internal override PdfOptionalContentGroup GetOptionalContentGroup(string name)
        {
            return OptionalContentGroups[name];
        }

        /// <summary>
        /// Removes image XObjects from a resources dictionary, recursing into the resources of
        /// every XObject stream; visited stops a stream shared by several forms from being
        /// processed twice.
        /// </summary>
        private void RemoveImages(PdfCosDictionary resources, Dictionary<PdfCosStream, bool> visited)
        {
            PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;
            if (xObjects != null)
            {
                foreach (string key in xObjects.Keys)
                {
                    PdfCosStream xObject =
                        xObjects[key] as PdfCosStream;

                    if (xObject != null)
                    {
                        if (!visited.ContainsKey(xObject))
                        {
                            visited[xObject] = true;

                            if (xObject.GetKeyValueAsString(PdfNames.Subtype, "") ==
                                "/Image")
                            {
                                // Only the image entry is removed; the stream is still added to
                                // visited and its own /Resources are still searched.
                                xObjects[key] = null;
                            }

                            PdfCosDictionary xObjectResources = xObject[PdfNames.Resources] as PdfCosDictionary;
                            if (xObjectResources != null)
                            {
                                RemoveImages(xObjectResources, visited);
                            }
                        }
                    }
                }
            }
        }

        public PdfCosDictionary CosDictionary => contentStreamContainer;

        public PdfFixedDocument Document
        {
            get => document;

            internal set => document = value;
        }

        /// <summary>
        /// Setting a value writes its data stream to /Metadata, and setting null removes the entry.
        /// </summary>
        public PdfXmpMetadata XmpMetadata
        {
            get => xmpMetadata;

            set
            {
                xmpMetadata = value;
                if (xmpMetadata != null)
                {
                    contentStreamContainer[PdfNames.Metadata] = xmpMetadata.Data;
                }
                else
                {
                    contentStreamContainer[PdfNames.Metadata] = null;
                }
            }
        }

        public PdfAnnotationCollection Annotations => annotations;

        public PdfFieldCollection Fields => fields;

        /// <summary>
        /// The internal setter does one thing: when the target is the under stream and null is
        /// assigned, drawing moves to the over stream and the under stream is dropped; any other
        /// assignment is ignored.
        /// </summary>
        public PdfPageGraphics Graphics
        {
            get => graphics;

            internal set
            {
                if (graphics == underGraphics)
                {
                    if (value == null)
                    {
                        graphics = overGraphics;
                        underGraphics = null;
                    }
                }
            }
        }

        /// <summary>
        /// Rejects null; a new box is written to /MediaBox, and when no crop box is set the
        /// graphics transforms follow the new media box.
        /// </summary>
        public PdfStandardRectangle MediaBox
        {
            get => mediaBox;

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("MediaBox", "MediaBox cannot be null.");
                }

                if (mediaBox != value)
                {
                    mediaBox = value;
                    ContentStreamContainer[PdfNames.MediaBox] = mediaBox.CosArray;
                }

                if (cropBox == null)
                {
                    if (underGraphics != null)
                    {
                        underGraphics.SetPageTransform(mediaBox);
                    }

                    if (overGraphics != null)
                    {
                        overGraphics.SetPageTransform(mediaBox);
                    }
                }
            }
        }

        public PdfStandardRectangle CropBox
        {
            get => cropBox;

            // Null removes /CropBox so the media box becomes the visible area again; either way
            // both graphics transforms are recomputed from the resulting visible box.
            set
            {
                if (value == null)
                {
                    ContentStreamContainer.RemoveKey("/CropBox");
                    cropBox = value;
                }
                else if (cropBox != value)
                {
                    cropBox = value;
                    ContentStreamContainer[PdfNames.CropBox] = cropBox.CosArray;
                }

                if (underGraphics != null)
                {
                    underGraphics.SetPageTransform((cropBox != null) ? cropBox : mediaBox);
                }

                if (overGraphics != null)
                {
                    overGraphics.SetPageTransform((cropBox != null) ? cropBox : mediaBox);
                }
            }
        }

        public PdfStandardRectangle ArtBox
        {
            get => artBox;

            // Null removes the /ArtBox entry; assigning the same instance again leaves the
            // dictionary untouched.
            set
            {
                if (value == null)
                {
                    ContentStreamContainer.RemoveKey("/ArtBox");
                    artBox = value;
                }
                else if (artBox != value)
                {
                    artBox = value;
                    ContentStreamContainer[PdfNames.ArtBox] = artBox.CosArray;
                }
            }
        }

        public PdfStandardRectangle TrimBox
        {
            get => trimBox;

            set
            {
                if (value == null)
                {
                    ContentStreamContainer.RemoveKey("/TrimBox");
                    trimBox = value;
                }
                else if (trimBox != value)
                {
                    trimBox = value;
                    ContentStreamContainer[PdfNames.TrimBox] = trimBox.CosArray;
                }
            }
        }

        public PdfStandardRectangle BleedBox
        {
            get => bleedBox;

            set
            {
                if (value == null)
                {
                    ContentStreamContainer.RemoveKey("/BleedBox");
                    bleedBox = value;
                }
                else if (bleedBox != value)
                {
                    bleedBox = value;
                    ContentStreamContainer[PdfNames.BleedBox] = bleedBox.CosArray;
                }
            }
        }

        /// <summary>
        /// Visual width: for rotations of 90 and 270 it is the visible box's height, so a 612 by
        /// 792 page rotated 90 reports a width of 792.
        /// </summary>
        public double Width
        {
            get
            {
                int rotation = Math.Abs(Rotation);

                PdfStandardRectangle box = CropBox;
                if (box == null)
                {
                    box = MediaBox;
                }

                switch (rotation)
                {
                    case 0:
                    case 180:
                        return box.Width;

                    default:
                        return box.Height;
                }
            }

            // When there is no crop box, a copy of the media box is resized, and the media box is
            // resized too; assigning CropBox at the end means a crop box always exists afterwards.
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Width");
                }

                int rotation = Math.Abs(Rotation);

                bool isRotated =
                    rotation == 90 || rotation == 270;

                PdfStandardRectangle box = CropBox;
                if (box == null)
                {
                    box = new PdfStandardRectangle(mediaBox.LLX, mediaBox.LLY,
                        mediaBox.URX, mediaBox.URY);
                }

                // On a page rotated 90 or 270 the visual width is the vertical extent, so it is
                // the rectangle heights that change.
                if (isRotated)
                {
                    box.Height = value;
                    mediaBox.Height = value;
                }
                else
                {
                    box.Width = value;
                    mediaBox.Width = value;
                }

                CropBox = box;
            }
        }

        /// <summary>
        /// Mirror of Width: for rotations of 90 and 270 the visual height is the box width.
        /// </summary>
        public double Height
        {
            get
            {
                int rotation = Math.Abs(Rotation);

                PdfStandardRectangle box = CropBox;
                if (box == null)
                {
                    box = MediaBox;
                }

                switch (rotation)
                {
                    case 0:
                    case 180:
                        return box.Height;

                    default:
                        return box.Width;
                }
            }

            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Height");
                }

                int abs = Math.Abs(Rotation);

                bool isRotatedPortrait = (abs == 90 || abs == 270);

                PdfStandardRectangle cropBox = CropBox;
                if (cropBox == null)
                {
                    cropBox = new PdfStandardRectangle(mediaBox.LLX, mediaBox.LLY, mediaBox.URX,
                        mediaBox.URY);
                }

                // On a page rotated 90 or 270 the visual height is the horizontal extent, so both
                // box widths are set to the new value.
                if (isRotatedPortrait)
                {
                    cropBox.Width = value;
                    mediaBox.Width = value;
                }
                else
                {
                    cropBox.Height = value;
                    mediaBox.Height = value;
                }

                CropBox = cropBox;
            }
        }

        /// <summary>
        /// Reads /Rotate with inheritance and normalizes it into 0 to 359, giving 0 when it is
        /// absent.
        /// </summary>
        public int Rotation
        {
            get
            {
                PdfCosNumber rotateNumber = PageSpaceHelper.GetInheritedAttribute(contentStreamContainer, PdfNames.Rotate) as PdfCosNumber;
                int rotation = (rotateNumber != null) ? (int) rotateNumber.Value : 0;

                rotation = rotation % 360;

                if (rotation < 0)
                {
                    rotation = rotation + 360;
                }

                return rotation;
            }

            // Accepts only 0, 90, 180 and 270, so -90 throws; the value is written on this page's
            // own dictionary, where it overrides an inherited /Rotate.
            set
            {
                switch (value)
                {
                    case 0:
                    case 90:
                    case 180:
                    case 270:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("Rotation");
                }

                // Writing only on a change avoids adding a /Rotate entry that would duplicate the
                // inherited value.
                if (Rotation != value)
                {
                    ContentStreamContainer[PdfNames.Rotate] = new PdfCosNumber(value);
                    if (underGraphics != null)
                    {
                        underGraphics.SetPageTransform((cropBox != null) ? cropBox : mediaBox);
                    }

                    if (overGraphics != null)
                    {
                        overGraphics.SetPageTransform((cropBox != null) ? cropBox : mediaBox);
                    }
                }
            }
        }

        /// <summary>
        /// Reads /UserUnit with inheritance and defaults to 1; a stored value below zero also reads
        /// as 1.
        /// </summary>
        public double UserUnit
        {
            get
            {
                PdfCosNumber userUnitNumber = PageSpaceHelper.GetInheritedAttribute(contentStreamContainer, PdfNames.UserUnit) as PdfCosNumber;
                double userUnit = (userUnitNumber != null) ? userUnitNumber.Value : 1d;

                if (userUnit < 0)
                {
                    userUnit = 1d;
                }

                return userUnit;
            }

            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("UserUnit");
                }

                ContentStreamContainer[PdfNames.UserUnit] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Setting a collection stores its array as /VP, and setting null removes the entry.
        /// </summary>
        public PdfViewportCollection Viewports
        {
            get => viewports;

            set
            {
                viewports = value;
                if (viewports != null)
                {
                    CosDictionary[PdfNames.VP] = viewports.CosArray;
                }
                else
                {
                    CosDictionary[PdfNames.VP] = null;
                }
            }
        }

        public PdfOptionalContentGroupCollection OptionalContentGroups
        {
            get => optionalContentGroups;

            internal set => optionalContentGroups = value;
        }

        /// <summary>
        /// A missing or unrecognized /Tabs entry reads as Row.
        /// </summary>
        public PdfPageTabOrder TabOrder
        {
            get
            {
                PdfPageTabOrder tabOrder = PdfPageTabOrder.Row;

                string tabs = CosDictionary.GetKeyValueAsString(PdfNames.Tabs, "");
                if (tabs != null)
                {
                    if (tabs == "/R")
                    {
                        tabOrder = PdfPageTabOrder.Row;
                    }

                    else if (tabs == "/C")
                    {
                        tabOrder = PdfPageTabOrder.Column;
                    }

                    else if (tabs == "/S")
                    {
                        tabOrder = PdfPageTabOrder.Structure;
                    }

                    else if (tabs == "/A")
                    {
                        tabOrder = PdfPageTabOrder.Annotations;
                    }

                    else if (tabs == "/W")
                    {
                        tabOrder = PdfPageTabOrder.Widgets;
                    }
                }

                return tabOrder;
            }

            set
            {
                string tabsName = null;
                switch (value)
                {
                    case PdfPageTabOrder.Row:
                    case PdfPageTabOrder.Column:
                    case PdfPageTabOrder.Structure:
                    case PdfPageTabOrder.Annotations:
                    case PdfPageTabOrder.Widgets:
                        // The stored name is the enum member's first letter, giving /R, /C, /S, /A
                        // and /W, which are exactly the names the getter recognizes.
                        tabsName = "/" + value.ToString().Substring(0, 1);
                        break;
                }

                // Any value outside the listed members removes /Tabs.
                CosDictionary[PdfNames.Tabs] = (tabsName != null) ? new PdfCosName(tabsName) : null;
            }
        }

        public PdfAction OpenAction
        {
            get => openAction;

            set
            {
                openAction = value;
                SetAdditionalAction("/O", openAction);
            }
        }

        public PdfAction CloseAction
        {
            get => closeAction;

            set
            {
                closeAction = value;
                SetAdditionalAction("/C", closeAction);
            }
        }

        /// <summary>
        /// Replaces a /Contents array with one Flate-compressed stream holding every entry's
        /// decoded data in order.
        /// </summary>
        internal void MergeContentStreams()
        {
            PdfCosArray contents = CosDictionary[PdfNames.Contents] as PdfCosArray;
            if (contents != null)
            {
                PdfBlockStream buffer = new PdfBlockStream();

                for (int i = 0; i < contents.Length; i++)
                {
                    PdfCosStream contentStream = contents[i] as PdfCosStream;

                    contentStream.DecodedStream.WriteTo(buffer);
                    // A space goes between streams so that tokens at the end of one stream and the
                    // start of the next are not read as a single token.
                    buffer.WriteByte(32);
                }

                PdfCosStream mergedStream = new PdfCosStream();
                mergedStream.InternalStream = Filter.Compress(buffer);
                mergedStream[PdfNames.Filter] = PdfNames.FlateDecode;

                CosDictionary[PdfNames.Contents] = mergedStream;
            }
        }

        /// <summary>
        /// Picks which stream later drawing goes to; when the page has no under stream the call
        /// does nothing and drawing stays on the current target.
        /// </summary>
        public void SetGraphicsPosition(PdfPageGraphicsPosition graphicsPosition)
        {
            if (underGraphics != null)
            {
                graphics =
                    (graphicsPosition == PdfPageGraphicsPosition.OverExistingPageContent)
                        ? overGraphics
                        : underGraphics;
            }
        }

        /// <summary>
        /// Writes every indirect object reachable from the page through the document's page save
        /// context, then strips the page to /Parent, /Resources and /Type and drops its collections
        /// and graphics, so the page can no longer be drawn on or edited.
        /// </summary>
        public void Save()
        {
            if (document == null)
            {
                throw new InvalidOperationException(
                    "The page must be included in a document before it can be saved.");
            }

            if (document.PageSaveContext == null)
            {
                throw new InvalidOperationException(
                    "Save procedure must be initiated using PdfDocument.BeginSave before saving the page.");
            }

            if (document.PageSaveContext.Formatter != null)
            {
                // A formatter, when present, validates the document before any page object is
                // written.
                document.PageSaveContext.Formatter.Validate(document, false);
            }

            Dictionary<IIndirectObject, bool> objects =
                document.File.Catalog.CollectIndirectObjectsFrom(contentStreamContainer);

            long objectStreamOffset = document.PageSaveContext.NextObjectNumber;

            // Numbers are handed out in sequence, each call returning the next free number:
            // starting at 10 with three objects that each take one number, the result is 13.
            foreach (KeyValuePair<IIndirectObject, bool> keyValuePair in objects)
            {
                objectStreamOffset = keyValuePair.Key.AssignObjectNumber(document.PageSaveContext,
                    objectStreamOffset);
            }

            // Capacity is reserved up to the highest assigned number, 12 in that example, before
            // anything is written.
            document.PageSaveContext.EnsureOffsetCapacity(objectStreamOffset - 1L);

            PdfCosDictionaryContainer dictionaryContainer = null;

            foreach (KeyValuePair<IIndirectObject, bool> keyValuePair in objects)
            {
                dictionaryContainer = keyValuePair.Key as PdfCosDictionaryContainer;
                // Dictionaries carrying the private FontProgram marker are numbered but not
                // written here.
                if (dictionaryContainer == null ||
                    dictionaryContainer[PrivateNames.FontProgram] == null)
                {
                    keyValuePair.Key.Write(document.PageSaveContext, keyValuePair.Key.Number);
                }
            }

            document.PageSaveContext.NextObjectNumber = objectStreamOffset;

            annotations = null;
            fields = null;
            underGraphics = null;
            overGraphics = null;
            graphics = null;

            // Parent and resources are kept so the stripped dictionary still fits in the page tree
            // and still names its resources.
            PdfCosDictionary resources = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            PdfCosObject parent = contentStreamContainer[PdfNames.Parent];
            contentStreamContainer.RemoveAllKeys();
            contentStreamContainer[PdfNames.Parent] = parent;
            contentStreamContainer[PdfNames.Resources] = resources;
            contentStreamContainer[PdfNames.Type] = PdfNames.Page;

            if (resources != null)
            {
                Dictionary<PdfCosStream, bool> visited =
                    new Dictionary<PdfCosStream, bool>();
                // Image XObjects are removed from the kept resources, so later saves do not find
                // the page's images through them.
                RemoveImages(resources, visited);
                visited.Clear();
            }
        }

        /// <summary>
        /// Writes every stream XObject in the page resources, together with the objects reachable
        /// from it, then releases the data of each written stream by setting its InternalStream to
        /// null.
        /// </summary>
        public void SaveImages()
        {
            if (document == null)
            {
                throw new InvalidOperationException(
                    "The page must be included in a document before images can be saved.");
            }

            if (document.PageSaveContext == null)
            {
                throw new InvalidOperationException(
                    "Save procedure must be initiated using PdfDocument.BeginSave before saving the images.");
            }

            List<IIndirectObject> objects = new List<IIndirectObject>();

            PdfCosDictionary resources = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources != null)
            {
                PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;
                if (xObjects != null)
                {
                    foreach (string key in xObjects.Keys)
                    {
                        PdfCosStream xObject = xObjects[key] as PdfCosStream;
                        if (xObject != null)
                        {
                            foreach (KeyValuePair<IIndirectObject, bool> keyValuePair in document.File.Catalog.CollectIndirectObjectsFrom(xObject))
                            {
                                objects.Add(keyValuePair.Key);
                            }
                        }
                    }
                }
            }

            // Object numbers are assigned to every collected object before any object is written.
            long nextObjectNumber = document.PageSaveContext.NextObjectNumber;
            for (int i = 0; i < objects.Count; i++)
            {
                nextObjectNumber = objects[i].AssignObjectNumber(document.PageSaveContext, nextObjectNumber);
            }

            document.PageSaveContext.EnsureOffsetCapacity(nextObjectNumber - 1L);

            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].Write(document.PageSaveContext, objects[i].Number);
            }

            document.PageSaveContext.NextObjectNumber = nextObjectNumber;

            for (int i = 0; i < objects.Count; i++)
            {
                PdfCosStream stream = objects[i] as PdfCosStream;
                if (stream != null)
                {
                    stream.InternalStream = null;
                }
            }
        }

        /// <summary>
        /// Writes each content stream that has a /Filter entry and releases its data, numbering
        /// each one only once; content streams without a filter are left as they are.
        /// </summary>
        public void SaveGraphics()
        {
            if (document == null)
            {
                throw new InvalidOperationException(
                    "The page must be included in a document before images can be saved.");
            }

            if (document.PageSaveContext == null)
            {
                throw new InvalidOperationException(
                    "Save procedure must be initiated using PdfDocument.BeginSave before saving the images.");
            }

            long nextObjectNumber = document.PageSaveContext.NextObjectNumber;

            PdfCosArray contents = contentStreamContainer[PdfNames.Contents] as PdfCosArray;

            for (int i = 0; i < contents.Length; i++)
            {
                PdfCosStream contentStream = contents[i] as PdfCosStream;
                if (contentStream != null)
                {
                    if (contentStream[PdfNames.Filter] != null)
                    {
                        nextObjectNumber =
                            contentStream.AssignNumberOnce(document.PageSaveContext, nextObjectNumber);
                    }
                }
            }

            // As in Save, capacity is reserved for the highest number assigned in this pass before
            // writing starts.
            document.PageSaveContext.EnsureOffsetCapacity(nextObjectNumber - 1L);

            for (int i = 0; i < contents.Length; i++)
            {
                PdfCosStream contentStream = contents[i] as PdfCosStream;
                if (contentStream != null)
                {
                    if (contentStream[PdfNames.Filter] != null)
                    {
                        contentStream.Save(document.PageSaveContext,
                            contentStream.AssignedObjectNumber);
                        contentStream.InternalStream = null;
                    }
                }
            }

            document.PageSaveContext.NextObjectNumber = nextObjectNumber;
        }

        /// <summary>
        /// Converts a point in the visual frame into the standard page frame through
        /// PageSpaceHelper, using this page's boxes and rotation.
        /// </summary>
        public PdfPoint ConvertVisualPointToStandardPoint(PdfPoint point)
        {
            return PageSpaceHelper.VisualToPage(point, this);
        }


        public PdfPoint ConvertStandardPointToVisualPoint(PdfPoint point)
        {
            return PageSpaceHelper.PageToVisual(point, this);
        }


        /// <summary>
        /// Converts the visual top-left and bottom-right corners, then takes the per-axis minimum
        /// and maximum, so the result has its lower-left corner first whichever way rotation maps
        /// the corners.
        /// </summary>
        public PdfStandardRectangle ConvertVisualRectangleToStandardRectangle(PdfVisualRectangle visualRectangle)
        {
            PdfPoint topLeft = ConvertVisualPointToStandardPoint(new PdfPoint(visualRectangle.Left, visualRectangle.Top));

            PdfPoint bottomRight = ConvertVisualPointToStandardPoint(new PdfPoint(visualRectangle.Left + visualRectangle.Width, visualRectangle.Top + visualRectangle.Height));

            return new PdfStandardRectangle(Math.Min(topLeft.X, bottomRight.X), Math.Min(topLeft.Y, bottomRight.Y), Math.Max(topLeft.X, bottomRight.X), Math.Max(topLeft.Y, bottomRight.Y));
        }


        /// <summary>
        /// Converts both corners and rebuilds the rectangle from the smaller coordinates and the
        /// absolute differences, so width and height stay positive for every rotation.
        /// </summary>
        public PdfVisualRectangle ConvertStandardRectangleToVisualRectangle(PdfStandardRectangle standardRectangle)
        {
            PdfPoint lowerLeft = ConvertStandardPointToVisualPoint(standardRectangle.LL);

            PdfPoint upperRight = ConvertStandardPointToVisualPoint(standardRectangle.UR);

            return new PdfVisualRectangle(Math.Min(lowerLeft.X, upperRight.X), Math.Min(lowerLeft.Y, upperRight.Y), Math.Abs(upperRight.X - lowerLeft.X), Math.Abs(upperRight.Y - lowerLeft.Y));
        }
    }
}
