/*
 * Checks a PDF document's object tree against PDF/A rules for one chosen format, collects every
 * violation it finds into a list, and then either throws them together as one aggregate exception
 * or writes the PDF/A identification into the XMP metadata and saves the document. Control starts
 * in Save or Validate and goes to ValidateDocument. That method runs the catalog-level checks,
 * records which output profiles exist, and then walks each page through its annotations, content
 * streams and resources. The resource checks recurse through XObjects, tiling patterns and
 * appearance streams. Three pieces of per-run state are shared by the checks: the exception list,
 * the visited-node map and the two output-profile flags. The flags must be filled before any page
 * is checked, because the color, annotation and shading checks read them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// Reports violations by appending to m_pdfAExceptions instead of stopping at the first one, so
    /// a single run can surface every problem in the document at once.
    /// </summary>
    public class PdfAFormatter : PdfStandardFormatter
    {
        /// <summary>
        /// Only creates the exception list; the public constructor chains here so the list exists
        /// before any format-specific setup runs.
        /// </summary>
        private PdfAFormatter()
        {
            m_pdfAExceptions = new List<PdfAException>();
        }

        /// <summary>
        /// Stores the format and derives the family label that every error message uses, for
        /// example PdfA2u gives "PDF/A-2" and PdfA3a gives "PDF/A-3"; it also creates the
        /// visited-node map used by the XObject walk.
        /// </summary>
        public PdfAFormatter(PdfAFormat format) : this()
        {
            m_pdfAFormat = format;
            m_pdfAFormatStr = "PDF/A";

            // Any format value not named in these cases keeps the generic "PDF/A" label assigned
            // just above.
            switch (format)
            {
                case PdfAFormat.PdfA1b:
                    {
                        m_pdfAFormatStr = "PDF/A-1";
                        break;
                    }
                case PdfAFormat.PdfA2a:
                case PdfAFormat.PdfA2b:
                case PdfAFormat.PdfA2u:
                    {
                        m_pdfAFormatStr = "PDF/A-2";
                        break;
                    }
                case PdfAFormat.PdfA3a:
                case PdfAFormat.PdfA3b:
                case PdfAFormat.PdfA3u:
                    {
                        m_pdfAFormatStr = "PDF/A-3";
                        break;
                    }
            }

            // Keyed by object reference and cleared at the start of each validation run, so it
            // only suppresses repeats within one run.
            m_visitedNodes = new Dictionary<PdfCosDictionary, bool>();
        }

        /// <summary>
        /// Saves into a memory buffer first and only then creates the file; if validation throws,
        /// the file is never created and an existing file with that name is left untouched.
        /// </summary>
        public static void Save(PdfFixedDocument document, string fileName, PdfAFormat format)
        {
            System.IO.MemoryStream buffer = new System.IO.MemoryStream();
            Save(document, buffer, format);

            // FileMode.Create truncates an existing file, and FileShare.Read lets other readers
            // open it while the bytes are being written.
            using (System.IO.FileStream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read))
            {
                // MemoryStream.WriteTo copies the whole buffer contents no matter where the
                // buffer's position currently is.
                buffer.WriteTo(stream);
                stream.Flush();
                stream.Close();
            }
        }

        /// <summary>
        /// Runs PrepareSave, validation, the error check, identification, the NextSaveId assignment
        /// and the save, in that order; when validation finds anything, the method throws before
        /// document.Save, so this method writes nothing to the stream.
        /// </summary>
        public static void Save(PdfFixedDocument document, Stream stream, PdfAFormat format)
        {
            // The same value is handed to PrepareSave before validation and assigned to
            // NextSaveId after the metadata step. Both calls must receive this one value.
            int mcid = document.File.CreateRandom().Next();

            // A fresh formatter per call means the exception list, visited map and profile flags
            // start empty for this document.
            PdfAFormatter formatter = new PdfAFormatter(format);
            document.PrepareSave(mcid);
            // Passing true here always enables the TrueType embedding checks on this path; only
            // the Validate override lets a caller turn them off.
            formatter.ValidateDocument(document.CosDictionary, true);

            // All collected violations are thrown together, so the caller sees the full list
            // rather than only the first failure.
            if (formatter.m_pdfAExceptions.Count > 0)
            {
                throw new PdfAAggregateException(PdfAError.InvalidPdfADocument, "One or more errors have occured.", formatter.m_pdfAExceptions);
            }

            // The XMP PDF/A properties are set only after validation has passed, so a failed save
            // does not mark the metadata as PDF/A.
            formatter.WriteIdentification(document);

            document.NextSaveId = mcid;

            document.Save(stream);
        }

        /// <summary>
        /// Clears the list first so that repeated calls on the same formatter don't carry over
        /// violations from an earlier run, then throws all new ones together.
        /// </summary>
        internal override void Validate(PdfFixedDocument document, bool checkTrueTypeFonts)
        {
            m_pdfAExceptions.Clear();

            ValidateDocument(document.CosDictionary, checkTrueTypeFonts);

            if (m_pdfAExceptions.Count > 0)
            {
                throw new PdfAAggregateException(PdfAError.InvalidPdfADocument, "One or more errors have occured.", m_pdfAExceptions);
            }
        }

        /// <summary>
        /// Sets the XMP part number and conformance letter from the stored format, for example
        /// PdfA3u gives part "3" and conformance "U"; a format not named in the switch gets only
        /// the PdfA flag.
        /// </summary>
        internal override void WriteIdentification(PdfFixedDocument document)
        {
            // Set before the switch, so the flag is on even when the format matches no case.
            document.XmpMetadata.PdfA = true;

            switch (m_pdfAFormat)
            {
                case PdfAFormat.PdfA1b:
                    {
                        document.XmpMetadata.PdfALevel = "1";
                        document.XmpMetadata.PdfAConformance = "B";
                        break;
                    }
                case PdfAFormat.PdfA2a:
                    {
                        document.XmpMetadata.PdfALevel = "2";
                        document.XmpMetadata.PdfAConformance = "A";
                        break;
                    }
                case PdfAFormat.PdfA2b:
                    {
                        document.XmpMetadata.PdfALevel = "2";
                        document.XmpMetadata.PdfAConformance = "B";
                        break;
                    }
                case PdfAFormat.PdfA2u:
                    {
                        document.XmpMetadata.PdfALevel = "2";
                        document.XmpMetadata.PdfAConformance = "U";
                        break;
                    }
                case PdfAFormat.PdfA3a:
                    {
                        document.XmpMetadata.PdfALevel = "3";
                        document.XmpMetadata.PdfAConformance = "A";
                        break;
                    }
                case PdfAFormat.PdfA3b:
                    {
                        document.XmpMetadata.PdfALevel = "3";
                        document.XmpMetadata.PdfAConformance = "B";
                        break;
                    }
                case PdfAFormat.PdfA3u:
                    {
                        document.XmpMetadata.PdfALevel = "3";
                        document.XmpMetadata.PdfAConformance = "U";
                        break;
                    }
            }
        }

        /// <summary>
        /// Resets the per-run state and then runs the catalog checks. The output-intent scan must
        /// come before CheckPages, because the page, annotation, color-space and shading checks all
        /// read the RGB and CMYK profile flags that it sets.
        /// </summary>
        private void ValidateDocument(PdfCosDictionary dictionary, bool checkTrueTypeFonts)
        {
            // Without this clear, XObjects seen in an earlier run on this formatter would be
            // skipped and their violations lost.
            m_visitedNodes.Clear();
            m_rgbOutputProfileExists = false;
            m_cmykOutputProfileExists = false;

            // The embedded-file and optional-content checks apply only to PdfA1b; every other
            // format skips these two checks.
            if (m_pdfAFormat == PdfAFormat.PdfA1b)
                CheckDocumentNames(dictionary, m_pdfAFormatStr);

            if (m_pdfAFormat == PdfAFormat.PdfA1b)
                CheckDocumentOCProperties(dictionary, m_pdfAFormatStr);

            CheckDocumentOpenAction(dictionary, m_pdfAFormatStr);
            CheckDocumentMetadata(dictionary, m_pdfAFormatStr);
            CheckDocumentAcroForm(dictionary, m_pdfAFormatStr);
            // Fills m_rgbOutputProfileExists and m_cmykOutputProfileExists; it has to stay ahead
            // of CheckPages.
            CheckDocumentOutputIntents(dictionary);

            CheckPages(dictionary, checkTrueTypeFonts, m_pdfAFormat, m_pdfAFormatStr);
        }

        /// <summary>
        /// Fails only when the catalog has a Names dictionary that holds an EmbeddedFiles
        /// dictionary; a missing Names entry, or a value that is not a dictionary, passes.
        /// </summary>
        private void CheckDocumentNames(PdfCosDictionary dictionary, string pdfAVersion)
        {
            PdfCosDictionary names = dictionary[PdfNames.Names] as PdfCosDictionary;

            if (names != null)
            {
                if (names[PdfNames.EmbeddedFiles] as PdfCosDictionary != null)
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.DocumentAttachmentsAreNotAllowed, string.Format("Document: File attachments are not allowed in a {0} document.", pdfAVersion)));
                }
            }
        }

        /// <summary>
        /// Any OCProperties dictionary in the catalog fails, whatever it contains.
        /// </summary>
        private void CheckDocumentOCProperties(PdfCosDictionary dictionary, string pdfAVersion)
        {
            if (dictionary[PdfNames.OCProperties] as PdfCosDictionary != null)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.OptionalContentIsNotAllowed, string.Format("Document: Optional content is not allowed in a {0} document.", pdfAVersion)));
            }
        }

        /// <summary>
        /// A catalog AA dictionary fails whatever it contains. OpenAction is checked only when it
        /// is a dictionary, so a value of another type, such as an array, is not judged here.
        /// </summary>
        private void CheckDocumentOpenAction(PdfCosDictionary dictionary, string pdfAVersion)
        {
            if (dictionary[PdfNames.AA] as PdfCosDictionary != null)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.DocumentAdditionalActionsAreNotAllowed, string.Format("Document: Document additional actions are not allowed in a {0} document.", pdfAVersion)));
            }

            PdfCosDictionary openAction = dictionary[PdfNames.OpenAction] as PdfCosDictionary;

            if (openAction != null)
            {
                // A missing /S yields "", which IsProhibitedAction accepts.
                string openActionTypeStr = openAction.GetString("/S", "");

                if (IsProhibitedAction(openActionTypeStr))
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.DocumentOpenActionTypeIsNotAllowed, string.Format("Document: The type of the document's open action is not allowed in a {0} document.", pdfAVersion)));
                }
            }
        }

        /// <summary>
        /// Metadata must be a stream; a missing entry or a value of another type both produce the
        /// same error.
        /// </summary>
        private void CheckDocumentMetadata(PdfCosDictionary dictionary, string pdfAVersion)
        {
            if (dictionary[PdfNames.Metadata] as PdfCosStream == null)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.DocumentMetadataIsMissing, string.Format("Document: Document metadata is mandatory in a {0} document.", pdfAVersion)));
            }
        }

        /// <summary>
        /// Only a NeedAppearances value of true fails; a missing key defaults to false and passes.
        /// </summary>
        private void CheckDocumentAcroForm(PdfCosDictionary dictionary, string pdfAVersion)
        {
            PdfCosDictionary acroForm = dictionary[PdfNames.AcroForm] as PdfCosDictionary;

            if (acroForm != null)
            {
                if (acroForm.GetBool("/NeedAppearances", false))
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.DocumentAcroFormNeedAppearancesKeyIsNotAllowed, string.Format("Document: The /NeedAppearances key in document's AcroForm cannot be set to true in a {0} document.", pdfAVersion)));
                }
            }
        }

        /// <summary>
        /// Scans the output intents for /GTS_PDFA1 entries and sets the profile flags from the
        /// profile stream's /N component count: 3 sets the RGB flag and 4 sets the CMYK flag.
        /// Several intents can set both flags. Entries that are not dictionaries, other intent
        /// subtypes and any other /N value are ignored. This method only sets the flags to true;
        /// ValidateDocument clears them.
        /// </summary>
        private void CheckDocumentOutputIntents(PdfCosDictionary dictionary)
        {
            PdfCosArray outputIntents = dictionary[PdfNames.OutputIntents] as PdfCosArray;

            if (outputIntents != null)
            {
                for (int i = 0; i < outputIntents.Length; i++)
                {
                    PdfCosDictionary intent = outputIntents[i] as PdfCosDictionary;

                    if (intent != null)
                    {
                        if (intent.GetString("/S", "") == "/GTS_PDFA1")
                        {
                            PdfCosStream destOutputProfile = intent[PdfNames.DestOutputProfile] as PdfCosStream;

                            if (destOutputProfile != null)
                            {
                                // A missing /N defaults to 0, so that profile sets neither flag.
                                int N = destOutputProfile.GetInt("/N", 0);

                                if (N == 3)
                                {
                                    m_rgbOutputProfileExists = true;
                                }

                                if (N == 4)
                                {
                                    m_cmykOutputProfileExists = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Visits only the direct Kids entries of the root Pages dictionary and treats each
        /// dictionary entry as a page. Page numbers are zero-based array positions: with Kids
        /// holding [dictionary, non-dictionary, dictionary], pages 0 and 2 are checked and 1 is
        /// skipped.
        /// </summary>
        private void CheckPages(PdfCosDictionary dictionary, bool checkTrueTypeFonts, PdfAFormat pdfaFormat, string pdfAVersion)
        {
            PdfCosDictionary pages = dictionary[PdfNames.Pages] as PdfCosDictionary;

            if (pages != null)
            {
                int pageNumber = 0;
                PdfCosArray kids = pages[PdfNames.Kids] as PdfCosArray;

                if (kids != null)
                {
                    for (int i = 0; i < kids.Length; i++)
                    {
                        PdfCosDictionary page = kids[i] as PdfCosDictionary;

                        if (page != null)
                        {
                            CheckPage(page, pageNumber, checkTrueTypeFonts, pdfaFormat, pdfAVersion);
                        }

                        // Incremented outside the if, so the numbers in messages stay equal to
                        // Kids positions even when an entry is skipped.
                        pageNumber++;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the annotation checks first, then the content scan, then the page's own resources,
        /// which are labelled "Page n" in messages.
        /// </summary>
        private void CheckPage(PdfCosDictionary page, int pageNumber, bool checkTrueTypeFonts, PdfAFormat pdfaFormat, string pdfAVersion)
        {
            CheckPageAnnotations(page, pageNumber, checkTrueTypeFonts, pdfaFormat, pdfAVersion);
            CheckPageContent(page, pageNumber, pdfAVersion);

            PdfCosDictionary resources = page[PdfNames.Resources] as PdfCosDictionary;
            CheckResources(resources, string.Format("Page {0}", pageNumber), pdfaFormat, checkTrueTypeFonts, pdfAVersion);
        }

        /// <summary>
        /// Normalizes /Contents to an array and scans every stream with one
        /// DeviceColorSpaceScanner, combining its RGB and CMYK findings. Device RGB or CMYK use on
        /// the page fails only when neither output profile exists. Either profile is enough here:
        /// RGB content with only a CMYK profile passes this check, because it does not compare the
        /// profile's kind with the colors found.
        /// </summary>
        private void CheckPageContent(PdfCosDictionary page, int pageNumber, string pdfAVersion)
        {

            bool hasRGB = false;
            bool hasCMYK = false;
            bool hasIllegalInlineImage = false;


            PdfCosArray contentStreams = page[PdfNames.Contents] as PdfCosArray;
            PdfCosStream contentStream;

            // /Contents may be a single stream instead of an array, so the stream is wrapped in a
            // temporary array; if it is neither, the array stays empty and the loop does nothing.
            if (contentStreams == null)
            {
                contentStreams = new PdfCosArray();
                contentStream = page[PdfNames.Contents] as PdfCosStream;
                if (contentStream != null)
                {
                    contentStreams.Add(contentStream);
                }
            }

            // One scanner is reused for all of the page's streams, with the page as its context.
            DeviceColorSpaceScanner parser = new DeviceColorSpaceScanner(null, null);
            parser.Context = page;
            for (int i = 0; i < contentStreams.Length; i++)
            {
                PdfCosStream stream = contentStreams[i] as PdfCosStream;
                if (stream != null)
                {
                    parser.ParseContent(stream.DecodedStream, false, false);

                }

                // The flags are OR-ed after each stream, so a color use found in any stream stays
                // set for the whole page.
                hasRGB = hasRGB || parser.UsesRgb;
                hasCMYK = hasCMYK || parser.UsesCmyk;
                hasIllegalInlineImage = hasIllegalInlineImage || parser.UsesGray;
            }
            // Called once after every stream has been parsed, not once per stream.
            parser.HandleEndParsing();

            if (hasRGB || hasCMYK)
            {
                if (!m_cmykOutputProfileExists && !m_rgbOutputProfileExists)
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.RgbCmykMixIsNotAllowed,
                       string.Format("Page {0}: RGB and/or CMYK colors cannot be used if the document does not include an output profile.", pageNumber)));
                }
            }

        }

        /// <summary>
        /// Runs the general annotation checks on each /Annots entry and adds the widget-specific
        /// checks for /Widget entries. The index i within the array is the annotation number shown
        /// in messages.
        /// </summary>
        private void CheckPageAnnotations(PdfCosDictionary page, int pageNumber, bool checkTrueTypeFonts, PdfAFormat pdfaFormat, string pdfAVersion)
        {
            PdfCosArray annotations = page.GetArray("/Annots", null);

            if (annotations != null)
            {
                for (int i = 0; i < annotations.Length; i++)
                {
                    PdfCosDictionary annotation = annotations[i] as PdfCosDictionary;
                    string subTypeStr = annotation.GetString("/Subtype", "");

                    CheckPageAnnotation(annotation, pageNumber, i, checkTrueTypeFonts, pdfaFormat, pdfAVersion);

                    // Widgets go through both CheckPageAnnotation and
                    // CheckFormFieldWidgetAnnotation, so one widget can raise errors from both
                    // methods.
                    if (subTypeStr == "/Widget")
                    {
                        CheckFormFieldWidgetAnnotation(annotation, pageNumber, i, pdfaFormat, pdfAVersion);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the rules common to all annotations: an allowed subtype, no AA, no prohibited
        /// action, full opacity for PDF/A-1b, a required F key with the right flag bits, RGB colors
        /// backed by an RGB profile, and a single normal appearance whose resources are then
        /// checked recursively.
        /// </summary>
        private void CheckPageAnnotation(PdfCosDictionary annotation, int pageNumber, int annotationNumber, bool checkTrueTypeFonts, PdfAFormat pdfaFormat, string pdfAVersion)
        {
            string annotationType = annotation.GetString("/Subtype", "");

            // An allow-list with exact, case-sensitive comparisons; a missing /Subtype reads as
            // "", which is not on the list and therefore fails.
            if ((annotationType != "/Text") &&
                (annotationType != "/Link") &&
                (annotationType != "/FreeText") &&
                (annotationType != "/Line") &&
                (annotationType != "/Square") &&
                (annotationType != "/Circle") &&
                (annotationType != "/Highlight") &&
                (annotationType != "/Underline") &&
                (annotationType != "/Squiggly") &&
                (annotationType != "/StrikeOut") &&
                (annotationType != "/Stamp") &&
                (annotationType != "/Ink") &&
                (annotationType != "/Popup") &&
                (annotationType != "/Widget") &&
                (annotationType != "/PrinterMark") &&
                (annotationType != "/TrapNet")
                )
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.AnnotationTypeIsNotAllowed, string.Format("Page {0} Annotation {1}: Annotation type \"{2}\" is not allowed in a {3} document.", pageNumber, annotationNumber, annotationType, pdfAVersion)));
            }

            // Any AA dictionary on the annotation fails, whatever its contents.
            if (annotation[PdfNames.AA] as PdfCosDictionary != null)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.AnnotationAdditionalActionsAreNotAllowed, ""));
            }

            // Only the action's /S type is judged: for example /JavaScript fails and /URI passes.
            PdfCosDictionary action = annotation[PdfNames.A] as PdfCosDictionary;

            if (action != null)
            {
                string actionTypeStr = action.GetString("/S", "");

                if (IsProhibitedAction(actionTypeStr))
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.AnnotationActionTypeIsNotAllowed, string.Format("Page {0} Annotation {1}: Annotation action type \"{2}\" is not allowed in a {3} document.", pageNumber, annotationNumber, actionTypeStr, pdfAVersion)));
                }
            }

            // The opacity rule applies to PdfA1b only. A missing /CA defaults to 1 and passes; a
            // value of 0.5 fails.
            if ((pdfaFormat == PdfAFormat.PdfA1b) && (annotation.GetNumber("/CA", 1d) < 1))
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.AnnotationOpacityIsNotAllowed, string.Format("Page {0} Annotation {1}: Annotation opacity cannot be less than 1 in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
            }

            // The F key must be present. When it is, each flag is tested by masking, so the result
            // does not depend on the other bits that are set.
            if (annotation[PdfNames.F] == null)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.AnnotationFKeyIsMissing, string.Format("Page {0} Annotation {1}: Annotation F (Flags) key is mandatory in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
            }
            else
            {
                int annotationFlags = annotation.GetInt("/F", 0);

                // Invisible and Hidden must both be clear. Hidden set fails even when Print is
                // also set.
                if ((annotationFlags & (int)PdfAnnotationFlags.Invisible) == (int)PdfAnnotationFlags.Invisible)
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.AnnotationIsNotVisible, string.Format("Page {0} Annotation {1}: Invisible annotation is not allowed in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
                }

                if ((annotationFlags & ((int)PdfAnnotationFlags.Hidden)) == (int)PdfAnnotationFlags.Hidden)
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.AnnotationIsHidden, string.Format("Page {0} Annotation {1}: Annotation cannot be hidden in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
                }

                // Print must be set, so an F value of 0 fails here even though it is present.
                if ((annotationFlags & (int)PdfAnnotationFlags.Print) != (int)PdfAnnotationFlags.Print)
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.AnnotationIsNotPrintable, string.Format("Page {0} Annotation {1}: Unprintable annotation is not allowed in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
                }

                // Text annotations must also have both NoZoom and NoRotate set; either one missing
                // gives its own error.
                if (annotationType == "/Text")
                {
                    if ((annotationFlags & (int)PdfAnnotationFlags.NoZoom) != (int)PdfAnnotationFlags.NoZoom)
                    {
                        m_pdfAExceptions.Add(new PdfAException(PdfAError.TextAnnotationCanBeZoomed, string.Format("Page {0} Annotation {1}: Text annotation with NoZoom flag set to false is not allowed in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
                    }

                    if ((annotationFlags & (int)PdfAnnotationFlags.NoRotate) != (int)PdfAnnotationFlags.NoRotate)
                    {
                        m_pdfAExceptions.Add(new PdfAException(PdfAError.TextAnnotationCanBeRotated, string.Format("Page {0} Annotation {1}: Text annotation with NoRotate flag set to false is not allowed in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
                    }
                }
            }

            // cIsRGB starts true, so only an array value is judged. The array must hold exactly 3
            // entries and an RGB output profile must exist: a 4-entry array fails, and a 3-entry
            // array fails when only a CMYK profile exists.
            if (annotation[PdfNames.C] != null)
            {
                bool cIsRGB = true;
                PdfCosArray cArray = annotation[PdfNames.C] as PdfCosArray;

                if (cArray != null)
                {
                    if (cArray.Length != 3 || (cArray.Length == 3 && !m_rgbOutputProfileExists))
                    {
                        cIsRGB = false;
                    }
                }

                if (!cIsRGB)
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.AnnotationColorIsNotRgb, string.Format("Page {0} Annotation {1}: Annotation color must be RGB and document Output Profile must be RGB in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
                }
            }

            // The interior color follows the same rule as /C, with its own error code.
            if (annotation[PdfNames.IC] != null)
            {
                bool icIsRGB = true;
                PdfCosArray icArray = annotation[PdfNames.IC] as PdfCosArray;
                if (icArray != null)
                {
                    if (icArray.Length != 3 || (icArray.Length == 3 && !m_rgbOutputProfileExists))
                    {
                        icIsRGB = false;
                    }
                }

                if (!icIsRGB)
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.AnnotationInteriorColorIsNotRgb, string.Format("Page {0} Annotation {1}: Annotation interior color must be RGB and document Output Profile must be RGB in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
                }
            }

            // When AP is present, N is mandatory and must be the only key; the N dictionary is
            // then either a single appearance form or a dictionary of appearance states, and in
            // both cases the referenced resources are checked.
            PdfCosDictionary appearanceDict = annotation[PdfNames.AP] as PdfCosDictionary;
            if (appearanceDict != null)
            {
                if (appearanceDict[PdfNames.N] == null)
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.AnnotationNormalAppearanceIsMissing, string.Format("Page {0} Annotation {1}: Annotation normal appearance is mandatory in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
                }
                else
                {
                    // N is known to exist at this point, so any count other than 1 means there is
                    // another key such as /D or /R.
                    if (appearanceDict.Count != 1)
                    {
                        m_pdfAExceptions.Add(new PdfAException(PdfAError.AnnotationAppearancesAreNotAllowed, string.Format("Page {0} Annotation {1}: Annotation down and rollover appearances are not allowed in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
                    }

                    PdfCosDictionary normalAppearance = appearanceDict[PdfNames.N] as PdfCosDictionary;

                    if (normalAppearance == null)
                    {
                        m_pdfAExceptions.Add(new PdfAException(PdfAError.AnnotationNormalAppearanceIsMissing, string.Format("Page {0} Annotation {1}: Annotation normal appearance is mandatory in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
                    }
                    else
                    {
                        // A BBox marks N itself as the appearance form. Without one, N is read as
                        // a dictionary keyed by state names, and each value must be a stream.
                        if (normalAppearance[PdfNames.BBox] != null)
                        {
                            PdfCosDictionary normalAppearanceResources = normalAppearance[PdfNames.Resources] as PdfCosDictionary;
                            // Appearance resources share the "Page n Annotation m" prefix, so
                            // nested errors point back to this annotation.
                            CheckResources(normalAppearanceResources, string.Format("Page {0} Annotation {1}", pageNumber, annotationNumber), pdfaFormat, checkTrueTypeFonts, pdfAVersion);
                        }
                        else
                        {
                            foreach (string appearanceStateName in normalAppearance.Keys)
                            {
                                PdfCosStream appearanceState = normalAppearance[appearanceStateName] as PdfCosStream;

                                if (appearanceState == null)
                                {
                                    m_pdfAExceptions.Add(new PdfAException(PdfAError.AnnotationAppearanceIsInvalid, string.Format("Page {0} Annotation {1}: Annotation normal appearance must be a form XObject in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
                                }
                                else
                                {
                                    PdfCosDictionary appearanceResources = appearanceState[PdfNames.Resources] as PdfCosDictionary;
                                    CheckResources(appearanceResources, string.Format("Page {0} Annotation {1}", pageNumber, annotationNumber), pdfaFormat, checkTrueTypeFonts, pdfAVersion);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the checks that apply only to widgets: no /A action, a non-empty AP dictionary, and
        /// no AA on any field up the Parent chain. For example, a widget whose field and parent
        /// field both carry AA produces two errors. The widget's own AA is reported by
        /// CheckPageAnnotation.
        /// </summary>
        private void CheckFormFieldWidgetAnnotation(PdfCosDictionary widgetAnnotation, int pageNumber, int annotationNumber, PdfAFormat pdfaFormat, string pdfAVersion)
        {
            if (widgetAnnotation[PdfNames.A] as PdfCosDictionary != null)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.FieldWidgetActionIsNotAllowed, string.Format("Page {0} Widget annotation {1}: Widget action is not allowed in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
            }

            // CheckPageAnnotation inspects AP only when it is present, so a widget with no AP, or
            // an empty one, is reported here instead.
            if ((widgetAnnotation[PdfNames.AP] as PdfCosDictionary == null) || ((widgetAnnotation[PdfNames.AP] as PdfCosDictionary).Count == 0))
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.FieldWidgetAppearanceIsMissing, string.Format("Page {0} Widget annotation {1}: Widget normal appearance is mandatory in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
            }

            // Climbs through Parent links until an entry is missing or is not a dictionary.
            PdfCosDictionary widgetParent = widgetAnnotation[PdfNames.Parent] as PdfCosDictionary;
            while (widgetParent != null)
            {
                if (widgetParent[PdfNames.AA] as PdfCosDictionary != null)
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.FieldAdditionalActionsAreNotAllowed, string.Format("Page {0} Widget annotation {1}: Widget additional actions are not allowed in a {2} document.", pageNumber, annotationNumber, pdfAVersion)));
                }

                widgetParent = widgetParent[PdfNames.Parent] as PdfCosDictionary;
            }
        }

        /// <summary>
        /// Sends each resource category to its checker, and does nothing when given null. It is
        /// called for pages, appearance forms, XObjects and tiling patterns, so nested resources
        /// are walked recursively; siblingsInfo is the location prefix that each checker extends
        /// with resource names.
        /// </summary>
        private void CheckResources(PdfCosDictionary resources, string siblingsInfo, PdfAFormat pdfaFormat, bool checkTrueTypeFonts, string pdfAVersion)
        {
            if (resources == null)
                return;

            PdfCosDictionary xobjects = resources[PdfNames.XObject] as PdfCosDictionary;

            if (xobjects != null)
            {
                CheckXObjects(xobjects, siblingsInfo, pdfaFormat, checkTrueTypeFonts, pdfAVersion);
            }

            PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;

            if (fonts != null)
            {
                CheckFonts(fonts, siblingsInfo, checkTrueTypeFonts, pdfAVersion);
            }

            PdfCosDictionary extendedGraphicsStates = resources[PdfNames.ExtGState] as PdfCosDictionary;

            if (extendedGraphicsStates != null)
            {
                CheckExtendedGraphicsStates(extendedGraphicsStates, siblingsInfo, pdfaFormat, pdfAVersion);
            }

            PdfCosDictionary colorSpaces = resources[PdfNames.ColorSpace] as PdfCosDictionary;

            if (colorSpaces != null)
            {
                CheckColorSpaces(colorSpaces, siblingsInfo, pdfAVersion);
            }

            PdfCosDictionary patterns = resources[PdfNames.Pattern] as PdfCosDictionary;

            if (patterns != null)
            {
                CheckPatterns(patterns, siblingsInfo, pdfaFormat, checkTrueTypeFonts, pdfAVersion);
            }

            PdfCosDictionary shadings = resources[PdfNames.Shading] as PdfCosDictionary;

            if (shadings != null)
            {
                CheckShadings(shadings, siblingsInfo);
            }
        }

        /// <summary>
        /// Checks each XObject at most once per run. PdfA1b also gets the soft-mask and group
        /// checks, and then the subtype checks run. The XObject is marked visited before its own
        /// resources are walked, so an XObject reachable again through its own resources stops the
        /// recursion. An image shared by two pages is reported only at the first location where it
        /// was met.
        /// </summary>
        private void CheckXObjects(PdfCosDictionary xobjects, string siblingsInfo, PdfAFormat pdfaFormat, bool checkTrueTypeFonts, string pdfAVersion)
        {
            foreach (string xobjectName in xobjects.Keys)
            {
                PdfCosStream xobject = xobjects[xobjectName] as PdfCosStream;

                // Shared XObjects are skipped here, so any violations they have are listed once
                // under their first location.
                if (m_visitedNodes.ContainsKey(xobject))
                {
                    continue;
                }

                if (pdfaFormat == PdfAFormat.PdfA1b)
                    CheckStreamDictionary(xobject, siblingsInfo + " " + xobjectName, pdfAVersion);

                // Only one of the three subtype tests below can match; an XObject with any other
                // subtype gets no subtype-specific check.
                string xobjectType = xobject.GetString("/Subtype", "");

                if (xobjectType == "/Image")
                {
                    CheckImageXObjectDictionary(xobject, siblingsInfo + " " + xobjectName, pdfAVersion);
                }

                if (xobjectType == "/Form")
                {
                    CheckFormXObjectDictionary(xobject, siblingsInfo + " " + xobjectName, pdfAVersion);
                }

                if (xobjectType == "/PS")
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.PostScriptFormXObjectIsNotAllowed, siblingsInfo + " " + xobjectName + " XObject resource: PostScript form XObject is not allowed in a " + pdfAVersion + " document."));
                }

                // Marking before the recursion below is what ends the walk for self-referencing
                // XObjects.
                m_visitedNodes[xobject] = true;

                PdfCosDictionary xobjectResources = xobject[PdfNames.Resources] as PdfCosDictionary;

                if (xobjectResources != null)
                {
                    // Nested resources keep the parent's prefix without the XObject name added.
                    CheckResources(xobjectResources, siblingsInfo, pdfaFormat, checkTrueTypeFonts, pdfAVersion);
                }
            }
        }

        /// <summary>
        /// /SMask defaults to /None, so a missing key passes and any other name fails; a group
        /// whose /S is /Transparency fails as well.
        /// </summary>
        private void CheckStreamDictionary(PdfCosStream stream, string siblingsInfo, string pdfAVersion)
        {
            if (stream.GetString("/SMask", "/None") != "/None")
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.XObjectSoftMaskIsNotAllowed, siblingsInfo + " XObject Resource: XObject softmask is not allowed in a " + pdfAVersion + " document."));
            }

            PdfCosDictionary group = stream[PdfNames.Group] as PdfCosDictionary;

            if (group != null)
            {
                if (group.GetString("/S", "") == "/Transparency")
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.XObjectTransparencyGroupIsNotAllowed, siblingsInfo + " XObject Resource: XObject transparency group is not allowed in a " + pdfAVersion + " document."));
                }
            }
        }

        /// <summary>
        /// Image XObjects fail when they have /Alternates or /OPI, when /Interpolate is true, or
        /// when /Intent is outside the four standard rendering intents; a missing /Intent defaults
        /// to /RelativeColorimetric and passes.
        /// </summary>
        private void CheckImageXObjectDictionary(PdfCosStream stream, string siblingsInfo, string pdfAVersion)
        {
            if (stream[PdfNames.Alternates] != null)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.ImageAlternatesKeyIsNotAllowed, siblingsInfo + " XObject Resource: /Alternates key in image XObject is not allowed in a " + pdfAVersion + " document."));
            }

            if (stream[PdfNames.OPI] != null)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.ImageOPIKeyIsNotAllowed, siblingsInfo + " XObject Resource: /OPI key in image XObject is not allowed in a " + pdfAVersion + " document."));
            }

            if (stream.GetBool("/Interpolate", false))
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.ImageInterpolateKeyIsNotAllowed, siblingsInfo + " XObject Resource: /Interpolate key in image XObject is not allowed in a " + pdfAVersion + " document."));
            }

            string imageRenderingIntent = stream.GetString("/Intent", "/RelativeColorimetric");
            switch (imageRenderingIntent)
            {
                case "/RelativeColorimetric":
                case "/AbsoluteColorimetric":
                case "/Perceptual":
                case "/Saturation":
                    {
                        break;
                    }
                default:
                    {
                        m_pdfAExceptions.Add(new PdfAException(PdfAError.ImageRenderingIntentIsNotAllowed, siblingsInfo + " XObject Resource: /Intent key in image XObject has a value that is not allowed in a " + pdfAVersion + " document."));
                        break;
                    }
            }
        }

        /// <summary>
        /// Presence alone fails for each of these four keys. The /PS key here is separate from the
        /// /PS subtype that CheckXObjects rejects.
        /// </summary>
        private void CheckFormXObjectDictionary(PdfCosStream stream, string siblingsInfo, string pdfAVersion)
        {
            if (stream[PdfNames.OPI] != null)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.XObjectOPIKeyIsNotAllowed, siblingsInfo + " XObject Resource: /OPI key in form XObject is not allowed in a " + pdfAVersion + " document."));
            }

            if (stream[PdfNames.Subtype2] != null)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.XObjectSubtype2KeyIsNotAllowed, siblingsInfo + " XObject Resource: /Subtype2 key in form XObject is not allowed in a " + pdfAVersion + " document."));
            }

            if (stream[PdfNames.PS] != null)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.XObjectPSKeyIsNotAllowed, siblingsInfo + " XObject Resource: /PS key in form XObject is not allowed in a " + pdfAVersion + " document."));
            }

            if (stream[PdfNames.Ref] != null)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.XObjectRefKeyIsNotAllowed, siblingsInfo + " XObject Resource: /Ref key in form XObject is not allowed in a " + pdfAVersion + " document."));
            }
        }

        /// <summary>
        /// Each font resource name is appended to the location prefix before its dictionary is
        /// checked.
        /// </summary>
        private void CheckFonts(PdfCosDictionary fonts, string siblingsInfo, bool checkTrueTypeFonts, string pdfAVersion)
        {
            foreach (string fontName in fonts.Keys)
            {
                PdfCosDictionary font = fonts[fontName] as PdfCosDictionary;

                CheckFontDictionary(font, siblingsInfo + " " + fontName, checkTrueTypeFonts, pdfAVersion);
            }
        }

        /// <summary>
        /// Looks up the font descriptor, falling back to the first descendant font for composite
        /// fonts; after the fallback, both the descriptor and the subtype come from that
        /// descendant, for example /CIDFontType2. Embedding rules: Type1 needs FontFile or
        /// FontFile3, TrueType and CIDFontType2 need FontFile2 only when checkTrueTypeFonts is
        /// true, and CIDFontType0 needs FontFile3. Other subtypes get no embedding check.
        /// </summary>
        private void CheckFontDictionary(PdfCosDictionary font, string siblingsInfo, bool checkTrueTypeFonts, string pdfAVersion)
        {
            PdfCosDictionary fontDescriptor = font[PdfNames.FontDescriptor] as PdfCosDictionary;

            if (fontDescriptor == null)
            {
                PdfCosArray cidFonts = font[PdfNames.DescendantFonts] as PdfCosArray;
                if (cidFonts != null)
                {
                    // In PDF a composite font's DescendantFonts array holds a single font, so only
                    // index 0 is read.
                    font = cidFonts[0] as PdfCosDictionary;

                    if (font != null)
                    {
                        fontDescriptor = font[PdfNames.FontDescriptor] as PdfCosDictionary;
                    }
                }
            }

            // A font with no descriptor is reported as a standard font, and the method returns
            // early, so no embedding rules are checked for it.
            if (fontDescriptor == null)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.StandardPdfFontIsNotAllowed, siblingsInfo + " Font Resource: Standard base 14 PDF fonts are not allowed in a " + pdfAVersion + " document."));
                return;
            }

            bool isFontFile = (fontDescriptor[PdfNames.FontFile] as PdfCosStream) != null;
            bool isFontFile2 = (fontDescriptor[PdfNames.FontFile2] as PdfCosStream) != null;
            bool isFontFile3 = (fontDescriptor[PdfNames.FontFile3] as PdfCosStream) != null;

            string subType = font.GetString("/Subtype", "");

            if ((subType == "/Type1") && (!isFontFile3 && !isFontFile))
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.Type1FontIsNotEmbedded, siblingsInfo + " Font Resource: Type1 font must be embedded in a " + pdfAVersion + " document."));
            }

            // checkTrueTypeFonts turns this rule off when false; Save always passes true.
            if (((subType == "/TrueType") || (subType == "/CIDFontType2")) && !isFontFile2 && checkTrueTypeFonts)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.TrueTypeFontIsNotEmbedded, siblingsInfo + " Font Resource: TrueType font must be embedded in a " + pdfAVersion + " document."));
            }

            if ((subType == "/CIDFontType0") && (!isFontFile3))
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.Type0FontIsNotEmbedded, siblingsInfo + " Font Resource: Type0 font must be embedded in a " + pdfAVersion + " document."));
            }
        }

        /// <summary>
        /// Checks each named graphics state, adding its name to the location prefix.
        /// </summary>
        private void CheckExtendedGraphicsStates(PdfCosDictionary extendedGraphicsStates, string siblingsInfo, PdfAFormat pdfaFormat, string pdfAVersion)
        {
            foreach (string resourceName in extendedGraphicsStates.Keys)
            {
                PdfCosDictionary extendedGraphicState = extendedGraphicsStates[resourceName] as PdfCosDictionary;

                CheckExtendedGraphicsStateDictionary(extendedGraphicState, siblingsInfo + " " + resourceName, pdfaFormat, pdfAVersion);
            }
        }

        /// <summary>
        /// For every format, /TR must be absent, /TR2 must be /Default or absent, and /RI must be
        /// one of the four standard intents. PdfA1b adds rules on soft mask, blend mode and both
        /// alpha values. The same method also checks the graphics state inside shading patterns.
        /// </summary>
        private void CheckExtendedGraphicsStateDictionary(PdfCosDictionary extendedGraphicsState, string siblingsInfo, PdfAFormat pdfaFormat, string pdfAVersion)
        {
            if (extendedGraphicsState[PdfNames.TR] != null)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateTRKeyIsNotAllowed, siblingsInfo + " Extended Graphic State Resource: /TR key is not allowed in an extended graphic state in a " + pdfAVersion + " document."));
            }

            // /TR2 defaults to "/Default", so a missing key passes.
            if (extendedGraphicsState.GetString("/TR2", "/Default") != "/Default")
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateTR2KeyIsNotAllowed, siblingsInfo + " Extended Graphic State Resource: /TR2 key with a value other than \"Default\" is not allowed in an extended graphic state in a " + pdfAVersion + " document."));
            }

            // A missing /RI defaults to /RelativeColorimetric and passes.
            string RI = extendedGraphicsState.GetString("/RI", "/RelativeColorimetric");
            switch (RI)
            {
                case "/RelativeColorimetric":
                case "/AbsoluteColorimetric":
                case "/Perceptual":
                case "/Saturation":
                    {
                        break;
                    }
                default:
                    {
                        m_pdfAExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateRenderingIntentIsNotAllowed, siblingsInfo + " Extended Graphic State Resource: Rendering intent \"" + RI + "\" is not allowed in an extended graphic state in a " + pdfAVersion + " document."));
                        break;
                    }
            }

            // These transparency rules apply only to PdfA1b.
            if (pdfaFormat == PdfAFormat.PdfA1b)
            {
                if (extendedGraphicsState.GetString("/SMask", "/None") != "/None")
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateSoftMaskIsNotAllowed, siblingsInfo + " Extended Graphic State Resource: Softmask is not allowed in an extended graphic state in a " + pdfAVersion + " document."));
                }

                // Only /Normal and /Compatible pass; a missing /BM defaults to /Normal.
                string BM = extendedGraphicsState.GetString("/BM", "/Normal");
                switch (BM)
                {
                    case "/Normal":
                    case "/Compatible":
                        {
                            break;
                        }
                    default:
                        {
                            m_pdfAExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateBlendModeIsNotAllowed, siblingsInfo + " Extended Graphic State Resource: Blend mode \"" + BM + "\" is not allowed in an extended graphic state in a " + pdfAVersion + " document."));
                            break;
                        }
                }

                // The two comparisons together reject any value other than exactly 1: 0.8 fails
                // and 1.0 passes, and a missing /CA defaults to 1.
                double CA = extendedGraphicsState.GetNumber("/CA", 1d);

                if ((CA < 1f) || (CA > 1f))
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateAlphaChannelIsNotAllowed, siblingsInfo + " Extended Graphic State Resource: Stroke alpha with a value less than 1 is not allowed in an extended graphic state in a " + pdfAVersion + " document."));
                }

                // The same variable is reused for the fill alpha /ca, which follows the same rule.
                CA = extendedGraphicsState.GetNumber("/ca", 1d);

                if ((CA < 1f) || (CA > 1f))
                {
                    m_pdfAExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateAlphaChannelIsNotAllowed, siblingsInfo + " Extended Graphic State Resource: Fill alpha with a value less than 1 is not allowed in an extended graphic state in a " + pdfAVersion + " document."));
                }
            }
        }

        /// <summary>
        /// Looks only at entries that come back as arrays whose family name is /Separation or
        /// /DeviceN. For both families the alternate space sits at index 2, and a /DeviceRGB or
        /// /DeviceCMYK alternate sets the matching flag. The flags cover the whole resource
        /// dictionary, so mixing is judged per dictionary. For example, a Separation entry with a
        /// DeviceCMYK alternate, in a document with only an RGB profile, yields the CMYK mismatch
        /// error.
        /// </summary>
        private void CheckColorSpaces(PdfCosDictionary colorSpaces, string siblingsInfo, string pdfAVersion)
        {
            bool isRGB = false;
            bool isCMYK = false;

            foreach (string resourceKey in colorSpaces.Keys)
            {
                PdfCosArray colorSpace = colorSpaces.GetArray(resourceKey, null);

                if (colorSpace != null)
                {
                    PdfCosName colorSpaceType = colorSpace[0] as PdfCosName;
                    if (colorSpaceType != null)
                    {
                        if (colorSpaceType.Value == "/Separation")
                        {
                            PdfCosName alternativeName = colorSpace[2] as PdfCosName;

                            if (alternativeName != null)
                            {
                                if (alternativeName.Value == "/DeviceRGB")
                                {
                                    isRGB = true;
                                }

                                if (alternativeName.Value == "/DeviceCMYK")
                                {
                                    isCMYK = true;
                                }
                            }
                        }

                        if (colorSpaceType.Value == "/DeviceN")
                        {
                            PdfCosName alternativeName = colorSpace[2] as PdfCosName;

                            if (alternativeName != null)
                            {
                                if (alternativeName.Value == "/DeviceRGB")
                                {
                                    isRGB = true;
                                }

                                if (alternativeName.Value == "/DeviceCMYK")
                                {
                                    isCMYK = true;
                                }
                            }
                        }
                    }
                }
            }

            // Both kinds of alternate in one resource dictionary fail, even when both output
            // profiles exist.
            if (isRGB && isCMYK)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.RgbCmykMixIsNotAllowed, siblingsInfo + " ColorSpace Resource: RGB and CMYK colors cannot be used in the same time in a " + pdfAVersion + " document."));
            }

            // These profile checks are independent of the mix check, so one dictionary can produce
            // up to three errors.
            if (isRGB && !m_rgbOutputProfileExists)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.RgbOutputProfileDoesNotMatchDocumentContent, siblingsInfo + " ColorSpace Resource: ColorSpace uses RGB colors but the document Output Profile is not set to RGB."));
            }

            if (isCMYK && !m_cmykOutputProfileExists)
            {
                m_pdfAExceptions.Add(new PdfAException(PdfAError.CmykOutputProfileDoesNotMatchDocumentContent, siblingsInfo + " ColorSpace Resource: ColorSpace uses CMYK colors but the document Output Profile is not set to CMYK."));
            }
        }

        /// <summary>
        /// A missing /PatternType defaults to 1. Type 1 (tiling) patterns have their resources
        /// walked with a " Pattern Resource" label; type 2 (shading) patterns have their graphics
        /// state and shading checked. Any other value is skipped. Each entry is fetched through the
        /// name object from GetMatchingName rather than by the raw key string.
        /// </summary>
        private void CheckPatterns(PdfCosDictionary patterns, string siblingsInfo, PdfAFormat pdfaFormat, bool checkTrueTypeFonts, string pdfAVersion)
        {
            foreach (string resourceName in patterns.Keys)
            {
                PdfCosName key = PdfNames.GetMatchingName(resourceName);
                PdfCosDictionary pattern = patterns[key] as PdfCosDictionary;

                int patternType = pattern.GetInt("/PatternType", 1);

                switch (patternType)
                {
                    case 1:
                        {
                            PdfCosDictionary resources = pattern[PdfNames.Resources] as PdfCosDictionary;

                            if (resources != null)
                            {
                                CheckResources(resources, siblingsInfo + " " + resourceName + " Pattern Resource", pdfaFormat, checkTrueTypeFonts, pdfAVersion);
                            }

                            break;
                        }
                    case 2:
                        {
                            PdfCosDictionary extendedGraphicState = pattern[PdfNames.ExtGState] as PdfCosDictionary;

                            if (extendedGraphicState != null)
                            {
                                CheckExtendedGraphicsStateDictionary(extendedGraphicState, siblingsInfo + " " + resourceName, pdfaFormat, pdfAVersion);
                            }

                            PdfCosDictionary shading = pattern[PdfNames.Shading] as PdfCosDictionary;

                            if (shading != null)
                            {
                                CheckShadingDictionary(shading, siblingsInfo + " " + resourceName);
                            }

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Checks each named shading, adding its name to the location prefix.
        /// </summary>
        private void CheckShadings(PdfCosDictionary shadings, string siblingsInfo)
        {
            foreach (string resourceName in shadings.Keys)
            {
                PdfCosDictionary shading = shadings[resourceName] as PdfCosDictionary;

                CheckShadingDictionary(shading, siblingsInfo + " " + resourceName);
            }
        }

        /// <summary>
        /// Reads the shading's color space as a string and runs two independent switches. A
        /// /DeviceRGB shading needs an RGB profile and a /DeviceCMYK one needs a CMYK profile. A
        /// /DeviceGray shading goes through both switches and is reported once for each profile
        /// kind that is missing. Values that match no case pass both switches.
        /// </summary>
        private void CheckShadingDictionary(PdfCosDictionary shading, string siblingsInfo)
        {
            string colorSpace = shading.GetKeyValueAsString(PdfNames.ColorSpace, "");
            switch (colorSpace)
            {
                case "/DeviceGray":
                case "/DeviceRGB":
                    {
                        if (!m_rgbOutputProfileExists)
                        {
                            m_pdfAExceptions.Add(new PdfAException(PdfAError.RgbOutputProfileDoesNotMatchDocumentContent,
                               string.Format("{0} Shading Resource: Shading content uses RGB colors but the document Output Profile is not set to RGB.", siblingsInfo)));
                        }

                        break;
                    }
            }
            switch (colorSpace)
            {
                case "/DeviceGray":
                case "/DeviceCMYK":
                    {
                        if (!m_cmykOutputProfileExists)
                        {
                            m_pdfAExceptions.Add(new PdfAException(PdfAError.CmykOutputProfileDoesNotMatchDocumentContent,
                               string.Format("{0} Shading Resource: Shading content uses CMYK colors but the document Output Profile is not set to CMYK.", siblingsInfo)));
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on six action type names, including the leading slash. An
        /// empty string, which is what a missing /S gives, returns false.
        /// </summary>
        private bool IsProhibitedAction(string actionName)
        {
            switch (actionName)
            {
                case "/Launch":
                case "/Sound":
                case "/Movie":
                case "/ResetForm":
                case "/ImportData":
                case "/JavaScript":
                    {
                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// Only the presence of a key is ever checked; the stored value is always true. XObject
        /// streams are stored here too.
        /// </summary>
        private Dictionary<PdfCosDictionary, bool> m_visitedNodes;
        /// <summary>
        /// The public constructor overwrites this default; it stays PdfA1b only when the private
        /// constructor runs alone.
        /// </summary>
        private PdfAFormat m_pdfAFormat = PdfAFormat.PdfA1b; // default
        /// <summary>
        /// The family label, such as "PDF/A-2", that is placed into the error messages.
        /// </summary>
        private string m_pdfAFormatStr;
        /// <summary>
        /// Filled by every check; Validate clears it, and Save uses a new formatter so the list
        /// starts empty each time.
        /// </summary>
        private List<PdfAException> m_pdfAExceptions;
        /// <summary>
        /// Set by CheckDocumentOutputIntents and read by the content, annotation color, color-space
        /// and shading checks; ValidateDocument clears both flags at the start of each run.
        /// </summary>
        private bool m_rgbOutputProfileExists = false;
        private bool m_cmykOutputProfileExists = false;
    }
}
