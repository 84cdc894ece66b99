/*
 * Merges duplicate images by pointing XObject entries at one shared image stream. Each page's
 * Resources are walked, and every /Image XObject is compared with the images kept so far. At the
 * first match, the entry is replaced by the kept stream; otherwise the image is added to the kept
 * set. The kept images and visited forms last across all pages of one call, and a form's nested
 * images join the same set. Every new image is compared with every kept one, so the cost grows
 * with the number of distinct images.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Merges image XObjects that are identical by their dictionary fields and pixel data, and
    /// recurses into form XObjects to reach nested images.
    /// </summary>
    internal class DuplicateImageMerger
    {
        internal DuplicateImageMerger()
        {
        }

        internal static void MergeDuplicateImages(PdfDocumentParser document)
        {
            // Kept images under generated keys. The keys only keep the entries distinct; matching
            // goes through the values.
            var previousAddress = new Dictionary<string, PdfCosStream>();
            var outputMap = new HashSet<PdfCosDictionaryContainer>();
            // The page list is emptied and filled again from the catalog's Pages root before the
            // walk.
            var baseObject = document.Catalog[PdfNames.Pages] as PdfCosDictionary;
            document.Pages.Clear();
            document.ResolvePageTree(baseObject);
            int num = 0;
            while (num < document.Pages.Count)
            {
                var dictionary = document.Pages[num][PdfNames.Resources] as PdfCosDictionary;
                if (dictionary != null)
                {
                    MergeResourceImages(dictionary, previousAddress, outputMap);
                }

                num++;
            }
        }

        internal static void MergeDuplicateImages(PdfFixedDocument document)
        {
            var previousAddress = new Dictionary<string, PdfCosStream>();
            var outputMap = new HashSet<PdfCosDictionaryContainer>();
            int num = 0;
            while (num < document.Pages.Count)
            {
                var dictionary = document.Pages[num].CosDictionary[PdfNames.Resources] as PdfCosDictionary;
                if (dictionary != null)
                {
                    MergeResourceImages(dictionary, previousAddress, outputMap);
                }

                num++;
            }
        }

        private static void MergeResourceImages(PdfCosDictionary dictionary, Dictionary<string, PdfCosStream> uniqueImages, HashSet<PdfCosDictionaryContainer> visitedForms)
        {
            var pdfCosDictionary = dictionary[PdfNames.XObject] as PdfCosDictionary;
            if (pdfCosDictionary != null)
            {
                foreach (string key in pdfCosDictionary.Keys)
                {
                    // Only stream entries are examined. Other values in the XObject dictionary are
                    // skipped.
                    var pdfCosStream = pdfCosDictionary[key] as PdfCosStream;
                    if (pdfCosStream != null)
                    {
                        string keyValueAsString = pdfCosStream.GetKeyValueAsString(PdfNames.Subtype, "");
                        if (keyValueAsString == "/Image")
                        {
                            bool flag = false;
                            // Stops at the first kept image that matches, and reuses that stream
                            // object for this entry.
                            foreach (KeyValuePair<string, PdfCosStream> keyValuePair in uniqueImages)
                            {
                                if (AreImagesEqual(keyValuePair.Value, pdfCosStream))
                                {
                                    pdfCosDictionary[key] = keyValuePair.Value;
                                    flag = true;
                                    break;
                                }
                            }

                            if (!flag)
                            {
                                // The key comes from the current count: the first kept image is
                                // "Im0", the third "Im2". Entries are never removed, so a key is
                                // never reused.
                                uniqueImages["Im" + uniqueImages.Count.ToString()] = pdfCosStream;
                            }
                        }

                        if (keyValueAsString == "/Form")
                        {
                            var pdfCosDictionary2 = pdfCosStream[PdfNames.Resources] as PdfCosDictionary;
                            // Only forms are recorded as visited, so a form shared by several
                            // pages or nested within itself is walked once.
                            if (!visitedForms.Contains(pdfCosStream))
                            {
                                visitedForms.Add(pdfCosStream);
                                if (pdfCosDictionary2 != null)
                                {
                                    MergeResourceImages(pdfCosDictionary2, uniqueImages, visitedForms);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Treats two images as equal when Width, Height, BitsPerComponent and stream Length are
        /// equal and nonzero, and when ColorSpace matches by its string form or both are image
        /// masks, and when their stored stream bytes (the pixel data) are the same.
        /// </summary>
        private static bool AreImagesEqual(PdfCosStream image, PdfCosStream otherImage)
        {
            int num = image.GetInt(PdfNames.Width, 0);
            int num2 = otherImage.GetInt(PdfNames.Width, 0);
            // A missing Width reads as 0, and 0 on both sides fails. The same zero rule applies to
            // Height, BitsPerComponent and Length below.
            if (num != num2 || (num == num2 && num == 0))
            {
                return false;
            }

            int num3 = image.GetInt(PdfNames.Height, 0);
            int num4 = otherImage.GetInt(PdfNames.Height, 0);
            if (num3 != num4 || (num3 == num4 && num3 == 0))
            {
                return false;
            }

            int num5 = image.GetInt(PdfNames.BitsPerComponent, 0);
            int num6 = otherImage.GetInt(PdfNames.BitsPerComponent, 0);
            if (num5 != num6 || (num5 == num6 && num5 == 0))
            {
                return false;
            }

            string keyValueAsString = image.GetKeyValueAsString(PdfNames.ColorSpace, "");
            string keyValueAsString2 = otherImage.GetKeyValueAsString(PdfNames.ColorSpace, "");
            // When ColorSpace differs or is missing on both, the images can still match only as
            // masks. ImageMask must then be equal on both and not "false", which is also its
            // default. Example: two masks with no ColorSpace and ImageMask true pass, while
            // /DeviceRGB against /DeviceGray fails unless both are masks.
            if (keyValueAsString != keyValueAsString2 || (keyValueAsString == keyValueAsString2 && keyValueAsString == ""))
            {
                string keyValueAsString3 = image.GetKeyValueAsString(PdfNames.ImageMask, "false");
                string keyValueAsString4 = otherImage.GetKeyValueAsString(PdfNames.ImageMask, "false");
                if (keyValueAsString3 != keyValueAsString4 || (keyValueAsString3 == keyValueAsString4 && keyValueAsString3 == "false"))
                {
                    return false;
                }
            }

            // Length is the value stored in the dictionary. It is checked before the byte copy, so
            // images of different sizes are rejected without reading their data.
            int num7 = image.GetInt(PdfNames.Length, 0);
            int num8 = otherImage.GetInt(PdfNames.Length, 0);
            if (num7 != num8 || (num7 == num8 && num7 == 0))
            {
                return false;
            }

            // Images alike in all the fields above still differ when their pixel data differs.
            var data = new System.IO.MemoryStream();
            var otherData = new System.IO.MemoryStream();
            // Each image's InternalStream, when present, is copied into its own buffer before the
            // bytes are compared.
            image.InternalStream?.WriteTo(data);
            otherImage.InternalStream?.WriteTo(otherData);
            // A null InternalStream on the first image always gives false. Otherwise the result is
            // true only when both buffers hold the same bytes in the same order.
            return image.InternalStream != null && data.ToArray().AsSpan().SequenceEqual(otherData.ToArray());
        }
    }
}
