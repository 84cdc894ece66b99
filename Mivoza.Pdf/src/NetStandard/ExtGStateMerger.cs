/*
 * Makes each graphics-state entry in every page's /Resources that matches an earlier one point to
 * that earlier object, so equal states end up shared. Both Merge overloads start a fresh pool of
 * distinct states and an empty set of visited forms, then pass each page's resources to
 * MergeResources, which also descends into form XObjects. The pool lives only for one Merge call,
 * so sharing never spans calls.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Merges graphics-state (ExtGState) entries that are logically equal, across pages and nested
    /// form XObjects; it has the same structure as ColorSpaceMerger.
    /// </summary>
    internal class ExtGStateMerger
    {
        internal ExtGStateMerger()
        {
        }

        /// <summary>
        /// Clears the parser's page list and rebuilds it from the catalog's /Pages tree first, so
        /// the loop runs over the pages as resolved at this point.
        /// </summary>
        internal static void Merge(PdfDocumentParser document)
        {
            // Maps a counter label to each distinct state met so far; the label is never written
            // into the document.
            var previousAddress = new Dictionary<string, PdfCosObject>();
            // Form XObjects already descended into, so a form used by many pages, or one that
            // refers back to itself, is walked once.
            var outputMap = new HashSet<PdfCosDictionaryContainer>();
            var baseObject = document.Catalog[PdfNames.Pages] as PdfCosDictionary;
            document.Pages.Clear();
            document.ResolvePageTree(baseObject);
            int num = 0;
            while (num < document.Pages.Count)
            {
                var dictionary = document.Pages[num][PdfNames.Resources] as PdfCosDictionary;
                if (dictionary != null)
                {
                    MergeResources(dictionary, previousAddress, outputMap);
                }

                num++;
            }
        }

        /// <summary>
        /// Same pass over an already built page list, reading each page through its CosDictionary.
        /// </summary>
        internal static void Merge(PdfFixedDocument document)
        {
            var previousAddress = new Dictionary<string, PdfCosObject>();
            var outputMap = new HashSet<PdfCosDictionaryContainer>();
            int num = 0;
            while (num < document.Pages.Count)
            {
                var dictionary = document.Pages[num].CosDictionary[PdfNames.Resources] as PdfCosDictionary;
                if (dictionary != null)
                {
                    MergeResources(dictionary, previousAddress, outputMap);
                }

                num++;
            }
        }

        private static void MergeResources(PdfCosDictionary dictionary, Dictionary<string, PdfCosObject> uniqueStates, HashSet<PdfCosDictionaryContainer> visitedForms)
        {
            var pdfCosDictionary = dictionary[PdfNames.ExtGState] as PdfCosDictionary;
            if (pdfCosDictionary != null)
            {
                foreach (string key in pdfCosDictionary.Keys)
                {
                    var pdfCosObject = pdfCosDictionary[key];
                    bool flag = false;
                    // Linear scan over the pool, so the first stored state that is logically equal
                    // wins.
                    foreach (KeyValuePair<string, PdfCosObject> keyValuePair in uniqueStates)
                    {
                        if (AreEqual(keyValuePair.Value, pdfCosObject))
                        {
                            // The entry now refers to the pooled object; an entry met first stays
                            // as it is and becomes the pooled one.
                            pdfCosDictionary[key] = keyValuePair.Value;
                            flag = true;
                            break;
                        }
                    }

                    if (!flag)
                    {
                        // Example: the first two distinct states get labels Gs0 and Gs1; a third
                        // that equals Gs0's object is replaced, not added.
                        uniqueStates["Gs" + uniqueStates.Count.ToString()] = pdfCosObject;
                    }
                }
            }

            var pdfCosDictionary2 = dictionary[PdfNames.XObject] as PdfCosDictionary;
            if (pdfCosDictionary2 != null)
            {
                foreach (string key2 in pdfCosDictionary2.Keys)
                {
                    var pdfCosDictionaryContainer = pdfCosDictionary2[key2] as PdfCosDictionaryContainer;
                    if (pdfCosDictionaryContainer != null)
                    {
                        // Only XObjects whose /Subtype reads /Form are descended into; images and
                        // others are passed over.
                        if (pdfCosDictionaryContainer.GetKeyValueAsString(PdfNames.Subtype, "") == "/Form")
                        {
                            var pdfCosDictionary3 = pdfCosDictionaryContainer[PdfNames.Resources] as PdfCosDictionary;
                            // A form is marked visited even when it has no /Resources.
                            if (!visitedForms.Contains(pdfCosDictionaryContainer))
                            {
                                visitedForms.Add(pdfCosDictionaryContainer);
                                if (pdfCosDictionary3 != null)
                                {
                                    MergeResources(pdfCosDictionary3, uniqueStates, visitedForms);
                                }
                            }
                        }
                    }
                }
            }
        }

        private static bool AreEqual(PdfCosObject state, PdfCosObject otherState)
        {
            return state.IsLogicalMatch(otherState);
        }
    }
}
