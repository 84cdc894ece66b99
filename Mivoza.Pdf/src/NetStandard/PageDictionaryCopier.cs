/*
 * Copies a page dictionary so that it can be edited without changing the source page's dictionary,
 * annotation array or contents array. CopyPage copies the top level first and then replaces the
 * Annots and Contents arrays on the copy, so the source keeps its entries. Only the top level,
 * direct annotation dictionaries and the two arrays are rebuilt here.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class PageDictionaryCopier
    {
        public PageDictionaryCopier() 
        {
        }

        /// <summary>
        /// Order matters: the annotation and contents steps write into the new dictionary returned
        /// by CopyDictionary, not into the one passed in.
        /// </summary>
        internal static PdfCosDictionary CopyPage(PdfCosDictionary dictionary)
        {
            dictionary = CopyDictionary(dictionary);
            CopyAnnotations(dictionary);
            CopyContents(dictionary);

            return dictionary;
        }

        internal static PdfCosDictionary CopyDictionary(PdfCosDictionary dictionary)
        {
            // A container source gets a container copy, so the copy stays the same kind of
            // dictionary.
            PdfCosDictionary copyAddress = dictionary is PdfCosDictionaryContainer ? new PdfCosDictionaryContainer() : new PdfCosDictionary();

            foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in dictionary.Entries)
            {
                copyAddress[entry.Key] = entry.Value;
            }

            return copyAddress;
        }

        internal static void CopyAnnotations(PdfCosDictionary dictionary)
        {
            PdfCosArray annotsAddress = dictionary[PdfNames.Annots] as PdfCosArray;
            if (annotsAddress != null)
            {
                PdfCosArray copyAddresses = new PdfCosArray();
                for (int i = 0; i < annotsAddress.Length; i++)
                {
                    // Direct annotation dictionaries are copied one level deep, and indirect
                    // references are kept as they are; array items of any other kind are left out
                    // of the new array.
                    PdfCosDictionary annot = annotsAddress[i] as PdfCosDictionary;
                    if (annot != null)
                    {
                        annot = CopyDictionary(annot);
                        copyAddresses.Add(annot);
                    }
                    else
                    {
                        PdfCosIndirectReference reference = annotsAddress[i] as PdfCosIndirectReference;
                        if (reference != null)
                        {
                            copyAddresses.Add(reference);
                        }
                    }
                }

                dictionary[PdfNames.Annots] = copyAddresses;
            }
        }

        internal static void CopyContents(PdfCosDictionary dictionary)
        {
            PdfCosArray contentsAddress = dictionary[PdfNames.Contents] as PdfCosArray;
            if (contentsAddress != null)
            {
                // A fresh array holding the same items lets the copy's content list change without
                // altering the source page's array.
                PdfCosArray copyContentsArray = new PdfCosArray();

                for (int i = 0; i < contentsAddress.Length; i++)
                {
                    copyContentsArray.Add(contentsAddress[i]);
                }

                dictionary[PdfNames.Contents] = copyContentsArray;
            }
        }
    }
}
