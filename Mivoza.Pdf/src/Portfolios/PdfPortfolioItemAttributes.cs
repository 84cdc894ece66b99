/*
 * Holds the per-item metadata dictionary of a portfolio entry and lets callers get, set and list
 * values by plain names. The indexer turns a name into an escaped name with a leading slash before
 * touching the dictionary, and Keys reverses that while leaving out the type entry.
 */
using System;


using System.Collections.Generic;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioItemAttributes
    {
        PdfCosDictionary dictionary;

        public PdfPortfolioItemAttributes() {
            dictionary = new PdfCosDictionary();

            // Typed as a collection item; this entry is hidden from Keys and cannot be set through
            // the indexer.
            dictionary[PdfNames.Type] = PdfNames.CollectionItem;
        }

        internal PdfPortfolioItemAttributes(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return dictionary;
            }
        }

        public PdfCosObject this[string attributeKey] {
            get {
            
                if(string.IsNullOrEmpty(attributeKey)) {
                    throw new ArgumentNullException("attributeKey", "Attribute key cannot be null or empty.");
                }

                // A name such as Size maps to /Size when escaping leaves it unchanged; the setter
                // uses the same conversion.
                attributeKey = "/" + PdfSyntaxHelper.EscapeName(attributeKey);

                return dictionary[attributeKey];
            } 

            set { 
                
                 if(string.IsNullOrEmpty(attributeKey)) {
                    throw new ArgumentNullException("attributeKey", "Attribute key cannot be null or empty.");
                }

                 if (attributeKey == "Type")
                 {
                     throw new ArgumentException("attributeKey", "'Type' is a reserved key, it cannot be used as an attribute key.");
                 }

                attributeKey = "/" + PdfSyntaxHelper.EscapeName(attributeKey);

                // Assigning null removes the entry instead of storing a null value.
                if (value != null)
                {
                    dictionary[attributeKey] = value;
                }
                else
                {
                    dictionary.RemoveKey(attributeKey);
                }
            
            } 
        
        }

        /// <summary>
        /// Gets associated metadata keys.
        /// </summary>
        public string[] Keys
        {
            get
            {
                List<string> list = new List<string>();

                string[] keys = dictionary.Keys;

                for (int i = 0; i < keys.Length; i++)
                {
                    // Skips the type entry so that only metadata names are returned, each with its
                    // leading slash removed and then unescaped.
                    if (keys[i] != "/Type")
                    {
                        string key = PdfSyntaxHelper.UnescapeName(keys[i].Substring(1));
                        list.Add(key);
                    }
                }

                return list.ToArray();
            }
        }

    }
}
