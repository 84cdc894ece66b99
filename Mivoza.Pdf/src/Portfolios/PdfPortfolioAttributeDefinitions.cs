/*
 * Keeps a collection schema dictionary and a lookup of attribute definitions keyed by the same
 * escaped names, so the two stay in step. A loaded dictionary is scanned once, and each entry
 * whose value is a dictionary is wrapped as a definition; other entries, such as the type entry,
 * stay only in the dictionary. Callers use plain names: the indexer adds the leading slash and
 * escaping on the way in, and Keys strips them on the way out.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;


using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioAttributeDefinitions
    {
        /// <summary>
        /// Schema dictionary that gets written out; every definition added through the indexer also
        /// has its dictionary stored here under the same key.
        /// </summary>
        PdfCosDictionary cosDictionary;

        /// <summary>
        /// Definitions keyed by escaped name including the leading slash, matching the keys used in
        /// the schema dictionary.
        /// </summary>
        Dictionary<string, PdfPortfolioAttributeDefinition> pool;

        public PdfPortfolioAttributeDefinitions()
        {
            cosDictionary = new PdfCosDictionary();

            cosDictionary[PdfNames.Type] = PdfNames.CollectionSchema;
            pool = new Dictionary<string, PdfPortfolioAttributeDefinition>();

        }

        internal PdfPortfolioAttributeDefinitions(PdfCosDictionary dictionary)
        {
            cosDictionary = dictionary;

            pool = new Dictionary<string, PdfPortfolioAttributeDefinition>();
            // Keys read from the dictionary already carry the leading slash, so they serve as pool
            // keys unchanged.
            foreach (string key in dictionary.Keys)
            {
                PdfCosDictionary childDictionary = dictionary[key] as PdfCosDictionary;
                if (childDictionary != null)
                {
                    PdfPortfolioAttributeDefinition attributeDefinition = new PdfPortfolioAttributeDefinition(childDictionary);
                    pool[key] = attributeDefinition;
                }
            }
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return cosDictionary;
            }
        }

        /// <summary>
        /// Gets or sets an <see cref="PdfPortfolioAttributeDefinition"/> object by its key in the definitions collection.
        /// </summary>
        /// <param name="key">The key of the attribute to get or set.</param>
        /// <returns>An <see cref="PdfPortfolioAttributeDefinition"/> object.</returns>
        public PdfPortfolioAttributeDefinition this[string key]
        {
            get
            {
                if (key == null || key.Length == 0)
                {
                    throw new ArgumentNullException("key", "key cannot be null or empty.");
                }

                // Converts the plain name to the stored form, so lookups agree with what the
                // setter stored and what Keys reports.
                key = "/" + PdfSyntaxHelper.EscapeName(key);

                if (pool.ContainsKey(key))
                {
                    return pool[key];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (key == null || key.Length == 0)
                {
                    throw new ArgumentNullException("key", "key cannot be null or empty.");
                }

                if (key == "Type")
                {
                    throw new ArgumentException("key", "'Type' is a reserved key.");
                }

                key = "/" + PdfSyntaxHelper.EscapeName(key);

                if (value != null)
                {
                   cosDictionary[key] = value.CosDictionary;
                   pool[key] = value;
                }
                else
                {
                    // Removes the entry from both the pool and the schema dictionary so they do
                    // not drift apart.
                    if (pool.ContainsKey(key))
                    {
                        pool.Remove(key);
                    }

                   cosDictionary.RemoveKey(key);

                }
            }
        }

        /// <summary>
        /// Gets the keys of the portfolio collection schema.
        /// </summary>
        public string[] Keys
        {
            get
            {

                string[] keys = new string[pool.Count];

                pool.Keys.CopyTo(keys, 0);

                for (int i = 0; i < keys.Length; i++)
                {
                    // Drops the leading slash before unescaping; the order follows the pool's
                    // enumeration, not the schema dictionary's.
                    keys[i] = PdfSyntaxHelper.UnescapeName(keys[i].Substring(1));
                }

                return keys;
            }
        }

    }
}
