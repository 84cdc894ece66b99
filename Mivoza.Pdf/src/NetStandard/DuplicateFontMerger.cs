/*
 * Merges duplicate font resources across a document's pages. It walks each page's Resources and,
 * for each font that has a BaseFont name, keeps the first font seen under that name. Later entries
 * of that name are replaced by the same object when they pass an equivalence check. Form XObjects
 * found in XObject resources are walked recursively with the same name map, and a visited set
 * walks each form at most once across all pages. Both entry points share the helper; the
 * parser-based one first refills its page list from the catalog. The map and the set live only for
 * one call.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class DuplicateFontMerger
    {
        internal DuplicateFontMerger()
        {
        }

        internal static void MergeFonts(PdfDocumentParser document)
        {
            // Maps a BaseFont name to the first font dictionary found with it. That font is the
            // only merge target for the name.
            var previousAddress = new Dictionary<string, PdfCosDictionary>();
            // XObjects already walked, shared by the whole recursion across all pages.
            var outputMap = new HashSet<PdfCosDictionaryContainer>();
            var baseObject = document.Catalog[PdfNames.Pages] as PdfCosDictionary;
            // The page list is emptied and filled again from the catalog's Pages root before the
            // walk.
            document.Pages.Clear();
            document.ResolvePageTree(baseObject);
            int num = 0;
            while (num < document.Pages.Count)
            {
                // Pages that have no Resources dictionary are skipped.
                var dictionary = document.Pages[num][PdfNames.Resources] as PdfCosDictionary;
                if (dictionary != null)
                {
                    MergeResourceFonts(dictionary, previousAddress, outputMap);
                }

                num++;
            }
        }

        internal static void MergeFonts(PdfFixedDocument document)
        {
            var previousAddress = new Dictionary<string, PdfCosDictionary>();
            var outputMap = new HashSet<PdfCosDictionaryContainer>();
            int num = 0;
            while (num < document.Pages.Count)
            {
                var dictionary = document.Pages[num].CosDictionary[PdfNames.Resources] as PdfCosDictionary;
                if (dictionary != null)
                {
                    MergeResourceFonts(dictionary, previousAddress, outputMap);
                }

                num++;
            }
        }

        /// <summary>
        /// Fonts are handled first, and then any form XObjects, so fonts in a form are checked
        /// against fonts from earlier pages and from the current resources.
        /// </summary>
        private static void MergeResourceFonts(PdfCosDictionary dictionary, Dictionary<string, PdfCosDictionary> fontsByName, HashSet<PdfCosDictionaryContainer> visitedForms)
        {
            var pdfCosDictionary = dictionary[PdfNames.Font] as PdfCosDictionary;
            if (pdfCosDictionary != null)
            {
                foreach (string key in pdfCosDictionary.Keys)
                {
                    var pdfCosDictionaryContainer = pdfCosDictionary[key] as PdfCosDictionaryContainer;
                    if (pdfCosDictionaryContainer != null)
                    {
                        // Fonts whose BaseFont is missing, which reads as "", are neither stored
                        // nor replaced.
                        string keyValueAsString = pdfCosDictionaryContainer.GetKeyValueAsString(PdfNames.BaseFont, "");
                        if (keyValueAsString != "")
                        {
                            // A font that shares a name with the stored one but fails the check
                            // keeps its own object. The map still holds the first font, so later
                            // fonts are compared only with that one.
                            if (fontsByName.ContainsKey(keyValueAsString))
                            {
                                if (AreFontsEquivalent(fontsByName[keyValueAsString], pdfCosDictionaryContainer))
                                {
                                    // Example: if pages 1 and 2 both use a /Helvetica font with
                                    // the same subtype and encoding, page 2's entry is set to page
                                    // 1's dictionary object.
                                    pdfCosDictionary[key] = fontsByName[keyValueAsString];
                                }
                            }
                            else
                            {
                                fontsByName[keyValueAsString] = pdfCosDictionaryContainer;
                            }
                        }
                    }
                }
            }

            var pdfCosDictionary2 = dictionary[PdfNames.XObject] as PdfCosDictionary;
            if (pdfCosDictionary2 != null)
            {
                foreach (string key2 in pdfCosDictionary2.Keys)
                {
                    var pdfCosDictionaryContainer2 = pdfCosDictionary2[key2] as PdfCosDictionaryContainer;
                    // An XObject is added to the visited set before its subtype is checked, so
                    // images are recorded as well.
                    if (pdfCosDictionaryContainer2 != null && !visitedForms.Contains(pdfCosDictionaryContainer2))
                    {
                        visitedForms.Add(pdfCosDictionaryContainer2);
                        if (pdfCosDictionaryContainer2.GetKeyValueAsString(PdfNames.Subtype, "") == "/Form")
                        {
                            var pdfCosDictionary3 = pdfCosDictionaryContainer2[PdfNames.Resources] as PdfCosDictionary;
                            if (pdfCosDictionary3 != null)
                            {
                                MergeResourceFonts(pdfCosDictionary3, fontsByName, visitedForms);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares two fonts that share a BaseFont name. It requires the same Subtype and
        /// Encoding, the same presence of DescendantFonts, FontDescriptor and each FontFile stream,
        /// equal FontFile stream lengths, and identical Widths arrays. It returns false at the
        /// first difference.
        /// </summary>
        private static bool AreFontsEquivalent(PdfCosDictionary font, PdfCosDictionary otherFont)
        {
            string keyValueAsString = font.GetKeyValueAsString(PdfNames.Subtype, "");
            string keyValueAsString2 = otherFont.GetKeyValueAsString(PdfNames.Subtype, "");
            // A value that is missing on both sides, read as "", counts as a mismatch. Example:
            // two fonts with Encoding /WinAnsiEncoding pass, but two fonts with no Encoding fail.
            if (keyValueAsString != keyValueAsString2 || (keyValueAsString == keyValueAsString2 && keyValueAsString == ""))
            {
                return false;
            }

            string keyValueAsString3 = font.GetKeyValueAsString(PdfNames.Encoding, "");
            string keyValueAsString4 = otherFont.GetKeyValueAsString(PdfNames.Encoding, "");
            if (keyValueAsString3 != keyValueAsString4 || (keyValueAsString3 == keyValueAsString4 && keyValueAsString3 == ""))
            {
                return false;
            }

            var pdfCosArray = font[PdfNames.DescendantFonts] as PdfCosArray;
            var pdfCosArray2 = otherFont[PdfNames.DescendantFonts] as PdfCosArray;
            // DescendantFonts must be present on both fonts or on neither.
            if ((pdfCosArray == null && pdfCosArray2 != null) || (pdfCosArray != null && pdfCosArray2 == null))
            {
                return false;
            }

            // For composite fonts, the descriptor and widths checks move to the first descendant
            // font. A DescendantFonts entry that is not a dictionary leaves font null, and the
            // next index would then fail.
            if (pdfCosArray != null && pdfCosArray2 != null)
            {
                font = (pdfCosArray[0] as PdfCosDictionary);
                otherFont = (pdfCosArray2[0] as PdfCosDictionary);
            }

            // From here on, font and otherFont may be the first descendant fonts rather than the
            // fonts passed in.
            var pdfCosDictionary = font[PdfNames.FontDescriptor] as PdfCosDictionary;
            var pdfCosDictionary2 = otherFont[PdfNames.FontDescriptor] as PdfCosDictionary;
            if ((pdfCosDictionary == null && pdfCosDictionary2 != null) || (pdfCosDictionary != null && pdfCosDictionary2 == null))
            {
                return false;
            }

            if (pdfCosDictionary != null && pdfCosDictionary2 != null)
            {
                // For FontFile, FontFile2 and FontFile3, each must be present on both fonts or on
                // neither. When present, the stream Length values must be equal; a Length missing
                // on both reads as -1 on each side and so counts as equal. The font bytes
                // themselves are not compared.
                var pdfCosDictionary3 = pdfCosDictionary[PdfNames.FontFile] as PdfCosDictionary;
                var pdfCosDictionary4 = pdfCosDictionary2[PdfNames.FontFile] as PdfCosDictionary;
                if ((pdfCosDictionary3 == null && pdfCosDictionary4 != null) || (pdfCosDictionary3 != null && pdfCosDictionary4 == null))
                {
                    return false;
                }

                if (pdfCosDictionary3 != null && pdfCosDictionary4 != null && pdfCosDictionary3.GetInt(PdfNames.Length, -1) != pdfCosDictionary4.GetInt(PdfNames.Length, -1))
                {
                    return false;
                }

                var pdfCosDictionary5 = pdfCosDictionary[PdfNames.FontFile2] as PdfCosDictionary;
                var pdfCosDictionary6 = pdfCosDictionary2[PdfNames.FontFile2] as PdfCosDictionary;
                if ((pdfCosDictionary5 == null && pdfCosDictionary6 != null) || (pdfCosDictionary5 != null && pdfCosDictionary6 == null))
                {
                    return false;
                }

                if (pdfCosDictionary5 != null && pdfCosDictionary6 != null && pdfCosDictionary5.GetInt(PdfNames.Length, -1) != pdfCosDictionary6.GetInt(PdfNames.Length, -1))
                {
                    return false;
                }

                var pdfCosDictionary7 = pdfCosDictionary[PdfNames.FontFile3] as PdfCosDictionary;
                var pdfCosDictionary8 = pdfCosDictionary2[PdfNames.FontFile3] as PdfCosDictionary;
                if ((pdfCosDictionary7 == null && pdfCosDictionary8 != null) || (pdfCosDictionary7 != null && pdfCosDictionary8 == null))
                {
                    return false;
                }

                if (pdfCosDictionary7 != null && pdfCosDictionary8 != null && pdfCosDictionary7.GetInt(PdfNames.Length, -1) != pdfCosDictionary8.GetInt(PdfNames.Length, -1))
                {
                    return false;
                }
            }

            // Widths must be present on both or on neither. When both are missing, this check
            // passes.
            var pdfCosArray3 = font[PdfNames.Widths] as PdfCosArray;
            var pdfCosArray4 = otherFont[PdfNames.Widths] as PdfCosArray;
            if ((pdfCosArray3 == null && pdfCosArray4 != null) || (pdfCosArray3 != null && pdfCosArray4 == null))
            {
                return false;
            }

            if (pdfCosArray3 != null && pdfCosArray4 != null)
            {
                // Arrays of different lengths are rejected before the loop, so both indexes stay
                // in range.
                if (pdfCosArray3.Length != pdfCosArray4.Length)
                {
                    return false;
                }

                int length = pdfCosArray3.Length;
                int num = 0;
                while (num < length)
                {
                    // Each width is compared as a number. Example: [500 600] against [500 610]
                    // fails at index 1.
                    if (pdfCosArray3.GetElementAsNumber(num) != pdfCosArray4.GetElementAsNumber(num))
                    {
                        return false;
                    }

                    num++;
                }
            }

            // Reached only when every check above passed. Equal BaseFont names were already
            // ensured by the caller.
            return true;
        }
    }
}
