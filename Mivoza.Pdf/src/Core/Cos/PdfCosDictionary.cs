using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents a PDF dictionary. Keys are names; setting a key to null removes it.
    /// </summary>
    public class PdfCosDictionary : PdfCosObject
    {
        #region Members

        private Dictionary<PdfCosName, PdfCosObject> entries;
        private int visitMark;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfCosDictionary class.
        /// </summary>
        public PdfCosDictionary()
        {
            ObjectType = PdfCosObjectType.Dictionary;
            entries = new Dictionary<PdfCosName, PdfCosObject>();
        }

        /// <summary>
        /// The entries are copied, so the new dictionary does not share its map with the caller.
        /// </summary>
        internal PdfCosDictionary(Dictionary<PdfCosName, PdfCosObject> initialEntries)
            : this()
        {
            if (initialEntries != null)
            {
                foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in initialEntries)
                {
                    this.entries[entry.Key] = entry.Value;
                }
            }
        }

        /// <summary>
        /// Builds a dictionary from alternating keys and values.
        /// </summary>
        internal PdfCosDictionary(PdfCosObject[] keysAndValues)
            : this()
        {
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                this[keysAndValues[i] as PdfCosName] = keysAndValues[i + 1];
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value stored under key. A missing key gives null; assigning null removes
        /// the key.
        /// </summary>
        public PdfCosObject this[PdfCosName key]
        {
            get
            {
                PdfCosObject value;
                entries.TryGetValue(key, out value);
                return value;
            }
            set
            {
                if (value == null)
                {
                    entries.Remove(key);
                }
                else
                {
                    entries[key] = value;
                }
                MarkModified();
            }
        }

        /// <summary>
        /// Gets the keys, each with its leading slash.
        /// </summary>
        public string[] Keys
        {
            get
            {
                string[] keys = new string[entries.Count];
                int i = 0;
                foreach (PdfCosName key in entries.Keys)
                {
                    keys[i++] = key.Value;
                }
                return keys;
            }
        }

        /// <summary>
        /// Gets the number of entries.
        /// </summary>
        public int Count
        {
            get
            {
                return entries.Count;
            }
        }

        /// <summary>
        /// The underlying map of entries.
        /// </summary>
        internal Dictionary<PdfCosName, PdfCosObject> Entries
        {
            get
            {
                return entries;
            }
        }

        /// <summary>
        /// A dictionary counts as changed when it or any direct value in it has changed.
        /// </summary>
        internal override bool IsModified
        {
            get
            {
                if (base.IsModified)
                {
                    return true;
                }
                foreach (PdfCosObject value in entries.Values)
                {
                    if (!(value is IIndirectObject) && value.IsModified)
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                base.IsModified = value;
            }
        }

        /// <summary>
        /// Same flag as IsModified; cleared where a change must not count as a modification.
        /// </summary>
        internal bool NeedUpdateKey
        {
            get
            {
                return base.IsModified;
            }
            set
            {
                base.IsModified = value;
            }
        }

        #endregion

        #region Value getters

        /// <summary>
        /// Gets a name or string value as text (names keep their slash), or defaultValue.
        /// </summary>
        public string GetKeyValueAsString(PdfCosName key, string defaultValue)
        {
            PdfCosObject value = this[key];
            if (value is PdfCosName)
            {
                return (value as PdfCosName).Value;
            }
            if (value is PdfCosString)
            {
                return (value as PdfCosString).Value ?? defaultValue;
            }
            if (value is PdfCosRawString)
            {
                return (value as PdfCosRawString).Value;
            }
            return defaultValue;
        }

        internal string GetString(PdfCosName key, string defaultValue)
        {
            return GetKeyValueAsString(key, defaultValue);
        }

        internal string GetValue(PdfCosName key, string defaultValue)
        {
            return GetKeyValueAsString(key, defaultValue);
        }

        /// <summary>
        /// Gets a text string value, or null.
        /// </summary>
        internal string FetchText(PdfCosName key)
        {
            PdfCosString value = this[key] as PdfCosString;
            return value != null ? value.Value : null;
        }

        /// <summary>
        /// Gets a number value, or defaultValue.
        /// </summary>
        public double GetKeyValueAsNumber(PdfCosName key, double defaultValue)
        {
            PdfCosNumber value = this[key] as PdfCosNumber;
            return value != null ? value.Value : defaultValue;
        }

        internal double GetNumber(PdfCosName key, double defaultValue)
        {
            return GetKeyValueAsNumber(key, defaultValue);
        }

        internal double GetValueAsDouble(PdfCosName key, double defaultValue)
        {
            return GetKeyValueAsNumber(key, defaultValue);
        }

        internal double GetValue(PdfCosName key, double defaultValue)
        {
            return GetKeyValueAsNumber(key, defaultValue);
        }

        /// <summary>
        /// Gets a number value truncated to an integer, or defaultValue.
        /// </summary>
        public int GetKeyValueAsInt(PdfCosName key, int defaultValue)
        {
            PdfCosNumber value = this[key] as PdfCosNumber;
            return value != null ? (int)value.Value : defaultValue;
        }

        internal int GetInt(PdfCosName key, int defaultValue = 0)
        {
            return GetKeyValueAsInt(key, defaultValue);
        }

        internal int GetValue(PdfCosName key, int defaultValue)
        {
            return GetKeyValueAsInt(key, defaultValue);
        }

        internal long GetLong(PdfCosName key, long defaultValue)
        {
            PdfCosNumber value = this[key] as PdfCosNumber;
            return value != null ? (long)value.Value : defaultValue;
        }

        /// <summary>
        /// Gets a boolean value, or defaultValue.
        /// </summary>
        public bool GetKeyValueAsBool(PdfCosName key, bool defaultValue)
        {
            PdfCosBoolean value = this[key] as PdfCosBoolean;
            return value != null ? value.Value : defaultValue;
        }

        public bool GetKeyValueAsBoolean(PdfCosName key, bool defaultValue)
        {
            return GetKeyValueAsBool(key, defaultValue);
        }

        internal bool GetBool(PdfCosName key, bool defaultValue)
        {
            return GetKeyValueAsBool(key, defaultValue);
        }

        internal bool GetValue(PdfCosName key, bool defaultValue)
        {
            return GetKeyValueAsBool(key, defaultValue);
        }

        /// <summary>
        /// Gets the bytes of a string value, or defaultValue.
        /// </summary>
        internal byte[] GetValue(PdfCosName key, byte[] defaultValue)
        {
            PdfCosString value = this[key] as PdfCosString;
            if (value == null)
            {
                return defaultValue;
            }
            return value.BinaryValue ?? PdfValueConverter.EncodeTextString(value.Value);
        }

        /// <summary>
        /// Gets an array value, or defaultValue.
        /// </summary>
        internal PdfCosArray GetArray(PdfCosName key, PdfCosArray defaultValue)
        {
            return (this[key] as PdfCosArray) ?? defaultValue;
        }

        /// <summary>
        /// Gets a dictionary value, or defaultValue.
        /// </summary>
        internal PdfCosDictionary GetDictionary(PdfCosName key, PdfCosDictionary defaultValue)
        {
            return (this[key] as PdfCosDictionary) ?? defaultValue;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Removes a key.
        /// </summary>
        internal void RemoveKey(PdfCosName key)
        {
            this[key] = null;
        }

        /// <summary>
        /// Removes all keys.
        /// </summary>
        internal void RemoveAllKeys()
        {
            entries.Clear();
            MarkModified();
        }

        /// <summary>
        /// Returns a stream object with the entries of this dictionary.
        /// </summary>
        internal PdfCosStream ToStream()
        {
            return new PdfCosStream(entries);
        }

        /// <summary>
        /// Returns an indirect-object dictionary with the entries of this dictionary.
        /// </summary>
        internal PdfCosDictionaryContainer ToIndirectDictionary()
        {
            return new PdfCosDictionaryContainer(entries);
        }

        /// <summary>
        /// Sets NeedUpdateKey on this dictionary and on the dictionaries it holds directly (the
        /// appearance states), visiting each once for the given mark.
        /// </summary>
        internal void RemoveTempKeys(bool needUpdateKey, int mark)
        {
            if (visitMark == mark)
            {
                return;
            }
            visitMark = mark;
            NeedUpdateKey = needUpdateKey;
            foreach (PdfCosObject value in entries.Values)
            {
                PdfCosDictionary dictionary = value as PdfCosDictionary;
                if (dictionary != null)
                {
                    dictionary.RemoveTempKeys(needUpdateKey, mark);
                }
            }
        }

        public override string ToString()
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder("<<");
            foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in entries)
            {
                text.Append(entry.Key.Value).Append(' ');
                if (entry.Value is IIndirectObject)
                {
                    text.Append(string.Format(CultureInfo.InvariantCulture, "{0} 0 R", (entry.Value as IIndirectObject).Number));
                }
                else
                {
                    text.Append(entry.Value);
                }
                text.Append(' ');
            }
            return text.Append(">>").ToString();
        }

        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            PdfTokenWriter.WriteText(saveContext.Output, "<<");
            WriteEntries(saveContext, objectNumber);
            PdfTokenWriter.WriteText(saveContext.Output, ">>");
        }

        /// <summary>
        /// Writes the entries without the dictionary delimiters (as in an inline image).
        /// </summary>
        internal void WriteEntries(SaveContext saveContext)
        {
            WriteEntries(saveContext, 0L);
        }

        /// <summary>
        /// Writes "/Key value" for every entry. Indirect objects are written as references;
        /// the library's own bookkeeping entries are not written.
        /// </summary>
        internal void WriteEntries(SaveContext saveContext, long objectNumber)
        {
            foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in entries)
            {
                if (entry.Value == null || PrivateNames.IsInternal(entry.Key))
                {
                    continue;
                }
                PdfTokenWriter.WriteText(saveContext.Output, entry.Key.Value);
                saveContext.Output.WriteByte((byte)' ');
                PdfCosObject.WriteValue(entry.Value, saveContext, objectNumber);
                PdfTokenWriter.WriteText(saveContext.Output, "\r\n");
            }
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosDictionary dictionary = objectToMatch as PdfCosDictionary;
            if (dictionary == null || dictionary.entries.Count != entries.Count)
            {
                return false;
            }
            foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in entries)
            {
                PdfCosObject other = dictionary[entry.Key];
                if (other == null)
                {
                    return false;
                }
                if (ReferenceEquals(other, entry.Value))
                {
                    continue;
                }
                if (entry.Value is IIndirectObject || other is IIndirectObject || !entry.Value.IsLogicalMatch(other))
                {
                    return false;
                }
            }
            return true;
        }

        internal override PdfCosObject Clone()
        {
            PdfCosDictionary copy = new PdfCosDictionary();
            CopyEntriesTo(copy);
            return copy;
        }

        /// <summary>
        /// Copies the entries into target; direct values are copied, indirect objects shared.
        /// </summary>
        internal void CopyEntriesTo(PdfCosDictionary target)
        {
            foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in entries)
            {
                target.entries[entry.Key] = entry.Value is IIndirectObject ? entry.Value : entry.Value.Clone();
            }
        }

        #endregion
    }
}
