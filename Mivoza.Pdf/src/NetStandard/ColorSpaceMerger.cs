/*
 * Makes equal colour spaces share one object. It walks every page's resource dictionary and the
 * form XObjects they reach, and replaces each named colour space with the first logically matching
 * object already seen. One call keeps a single table of distinct colour spaces and a single set of
 * visited forms across all pages, so the page order decides which object wins. The parser overload
 * rebuilds its page list from the catalog first; the fixed-document overload uses its existing
 * pages.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class ColorSpaceMerger
    {
        internal ColorSpaceMerger()
        {
        }

        internal static void MergeColorSpaces(PdfDocumentParser document)
        {
            // Values are the distinct colour spaces seen so far; the generated keys only keep
            // entries apart.
            var previousAddress = new Dictionary<string, PdfCosObject>();
            var outputMap = new HashSet<PdfCosDictionaryContainer>();
            var baseObject = document.Catalog[PdfNames.Pages] as PdfCosDictionary;
            // The page list is cleared before the tree is resolved, so the walk covers each page
            // once and no earlier entries remain.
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

        internal static void MergeColorSpaces(PdfFixedDocument document)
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

        /// <summary>
        /// Merges a ColorSpace resource dictionary in place, then recurses into the resources of
        /// form XObjects that have not been visited yet.
        /// </summary>
        private static void MergeResources(PdfCosDictionary dictionary, Dictionary<string, PdfCosObject> uniqueColorSpaces, HashSet<PdfCosDictionaryContainer> visitedForms)
        {
            var pdfCosDictionary = dictionary[PdfNames.ColorSpace] as PdfCosDictionary;
            if (pdfCosDictionary != null)
            {
                foreach (string key in pdfCosDictionary.Keys)
                {
                    var pdfCosObject = pdfCosDictionary[key];
                    bool flag = false;
                    // Linear scan, so the first stored match wins and each lookup costs one
                    // comparison per distinct colour space.
                    foreach (KeyValuePair<string, PdfCosObject> keyValuePair in uniqueColorSpaces)
                    {
                        if (IsLogicalMatch(keyValuePair.Value, pdfCosObject))
                        {
                            pdfCosDictionary[key] = keyValuePair.Value;
                            flag = true;
                            break;
                        }
                    }

                    if (!flag)
                    {
                        // Keys run Cs0, Cs1 and so on; the count stays unique because entries are
                        // never removed.
                        uniqueColorSpaces["Cs" + uniqueColorSpaces.Count.ToString()] = pdfCosObject;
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
                        // Only form XObjects carry resources worth walking; images and other
                        // subtypes are skipped.
                        if (pdfCosDictionaryContainer.GetKeyValueAsString(PdfNames.Subtype, "") == "/Form")
                        {
                            var pdfCosDictionary3 = pdfCosDictionaryContainer[PdfNames.Resources] as PdfCosDictionary;
                            // A form is marked visited before recursion, whether or not it has
                            // resources. This processes a form shared by several pages once and
                            // stops endless recursion through forms that reach themselves.
                            if (!visitedForms.Contains(pdfCosDictionaryContainer))
                            {
                                visitedForms.Add(pdfCosDictionaryContainer);
                                if (pdfCosDictionary3 != null)
                                {
                                    MergeResources(pdfCosDictionary3, uniqueColorSpaces, visitedForms);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Equality is whatever PdfCosObject.IsLogicalMatch defines, not reference identity.
        /// </summary>
        private static bool IsLogicalMatch(PdfCosObject colorSpace, PdfCosObject otherColorSpace)
        {
            return colorSpace.IsLogicalMatch(otherColorSpace);
        }
    }
}
