using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Merges image XObjects that look identical by their dictionary fields, and recurses into form
    /// XObjects to reach nested images.
    /// </summary>
    internal class DuplicateImageMerger
    {
        internal DuplicateImageMerger()
        {
        }

        internal static void MergeDuplicateImages(PdfDocumentParser address)
        {
            // The registry keys are generated as "Im" plus the count (Im0, Im1, ...) and are never
            // looked up. Every candidate is compared linearly against all registered images, so
            // the cost grows quadratically with the number of distinct images.
            var previousAddress = new Dictionary<string, PdfCosStream>();
            var outputMap = new HashSet<PdfCosDictionaryContainer>();
            var baseObject = address.Catalog[PdfNames.Pages] as PdfCosDictionary;
            address.Pages.Clear();
            address.ResolvePageTree(baseObject);
            int num = 0;
            while (num < address.Pages.Count)
            {
                var dictionary = address.Pages[num][PdfNames.Resources] as PdfCosDictionary;
                if (dictionary != null)
                {
                    MergeResourceImages(dictionary, previousAddress, outputMap);
                }

                num++;
            }
        }

        internal static void MergeDuplicateImages(PdfFixedDocument address)
        {
            var previousAddress = new Dictionary<string, PdfCosStream>();
            var outputMap = new HashSet<PdfCosDictionaryContainer>();
            int num = 0;
            while (num < address.Pages.Count)
            {
                var dictionary = address.Pages[num].CosDictionary[PdfNames.Resources] as PdfCosDictionary;
                if (dictionary != null)
                {
                    MergeResourceImages(dictionary, previousAddress, outputMap);
                }

                num++;
            }
        }

        private static void MergeResourceImages(PdfCosDictionary dictionary, Dictionary<string, PdfCosStream> previousAddress, HashSet<PdfCosDictionaryContainer> outputMap)
        {
            var pdfCosDictionary = dictionary[PdfNames.XObject] as PdfCosDictionary;
            if (pdfCosDictionary != null)
            {
                foreach (string key in pdfCosDictionary.Keys)
                {
                    var pdfCosStream = pdfCosDictionary[key] as PdfCosStream;
                    if (pdfCosStream != null)
                    {
                        string keyValueAsString = pdfCosStream.GetKeyValueAsString(PdfNames.Subtype, "");
                        // Only image XObjects are merge candidates; forms are handled below and
                        // never replaced.
                        if (keyValueAsString == "/Image")
                        {
                            bool flag = false;
                            foreach (KeyValuePair<string, PdfCosStream> keyValuePair in previousAddress)
                            {
                                if (AreImagesEqual(keyValuePair.Value, pdfCosStream))
                                {
                                    // The first registered image that matches wins; the replaced
                                    // image is not registered, so later duplicates point to the
                                    // same shared copy.
                                    pdfCosDictionary[key] = keyValuePair.Value;
                                    flag = true;
                                    break;
                                }
                            }

                            if (!flag)
                            {
                                previousAddress["Im" + previousAddress.Count.ToString()] = pdfCosStream;
                            }
                        }

                        if (keyValueAsString == "/Form")
                        {
                            var pdfCosDictionary2 = pdfCosStream[PdfNames.Resources] as PdfCosDictionary;
                            // Forms already visited are skipped, which prevents repeated work and
                            // infinite recursion through self-referencing forms.
                            if (!outputMap.Contains(pdfCosStream))
                            {
                                outputMap.Add(pdfCosStream);
                                if (pdfCosDictionary2 != null)
                                {
                                    MergeResourceImages(pdfCosDictionary2, previousAddress, outputMap);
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
        /// masks. Pixel data is never compared.
        /// </summary>
        private static bool AreImagesEqual(PdfCosStream address, PdfCosStream previousAddress)
        {
            int num = address.GetInt(PdfNames.Width, 0);
            int num2 = previousAddress.GetInt(PdfNames.Width, 0);
            if (num != num2 || (num == num2 && num == 0))
            {
                return false;
            }

            int num3 = address.GetInt(PdfNames.Height, 0);
            int num4 = previousAddress.GetInt(PdfNames.Height, 0);
            if (num3 != num4 || (num3 == num4 && num3 == 0))
            {
                return false;
            }

            int num5 = address.GetInt(PdfNames.BitsPerComponent, 0);
            int num6 = previousAddress.GetInt(PdfNames.BitsPerComponent, 0);
            if (num5 != num6 || (num5 == num6 && num5 == 0))
            {
                return false;
            }

            string keyValueAsString = address.GetKeyValueAsString(PdfNames.ColorSpace, "");
            string keyValueAsString2 = previousAddress.GetKeyValueAsString(PdfNames.ColorSpace, "");
            // If the colour spaces differ or are both missing, the images can still match when
            // both carry an ImageMask that is not "false". A missing ImageMask defaults to "false"
            // and blocks the match.
            if (keyValueAsString != keyValueAsString2 || (keyValueAsString == keyValueAsString2 && keyValueAsString == ""))
            {
                string keyValueAsString3 = address.GetKeyValueAsString(PdfNames.ImageMask, "false");
                string keyValueAsString4 = previousAddress.GetKeyValueAsString(PdfNames.ImageMask, "false");
                if (keyValueAsString3 != keyValueAsString4 || (keyValueAsString3 == keyValueAsString4 && keyValueAsString3 == "false"))
                {
                    return false;
                }
            }

            int num7 = address.GetInt(PdfNames.Length, 0);
            int num8 = previousAddress.GetInt(PdfNames.Length, 0);
            // A zero or missing Length on both sides blocks the match, so images of unknown size
            // are never merged.
            if (num7 != num8 || (num7 == num8 && num7 == 0))
            {
                return false;
            }

            return true;
        }
    }
}
