using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents a PDF array.
    /// </summary>
    public class PdfCosArray : PdfCosObject
    {
        #region Members

        private List<PdfCosObject> items;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new empty instance of the PdfCosArray class.
        /// </summary>
        public PdfCosArray()
        {
            ObjectType = PdfCosObjectType.Array;
            items = new List<PdfCosObject>();
        }

        /// <summary>
        /// Initializes a new instance of the PdfCosArray class holding the given numbers.
        /// </summary>
        public PdfCosArray(params double[] values)
            : this()
        {
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    items.Add(new PdfCosNumber(values[i]));
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the PdfCosArray class holding the given integers.
        /// </summary>
        public PdfCosArray(int[] values)
            : this()
        {
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    items.Add(new PdfCosNumber(values[i]));
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the PdfCosArray class holding the given objects.
        /// </summary>
        public PdfCosArray(PdfCosObject[] values)
            : this()
        {
            if (values != null)
            {
                items.AddRange(values);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the element at index.
        /// </summary>
        public PdfCosObject this[int index]
        {
            get
            {
                return items[index];
            }
            set
            {
                items[index] = value;
                MarkModified();
            }
        }

        /// <summary>
        /// Gets the number of elements.
        /// </summary>
        public int Length
        {
            get
            {
                return items.Count;
            }
        }

        /// <summary>
        /// An array counts as changed when it or any direct element has changed.
        /// </summary>
        internal override bool IsModified
        {
            get
            {
                if (base.IsModified)
                {
                    return true;
                }
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i] != null && !(items[i] is IIndirectObject) && items[i].IsModified)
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

        #endregion

        #region Methods

        public void Add(PdfCosObject item)
        {
            items.Add(item);
            MarkModified();
        }

        public void AddRange(PdfCosArray array)
        {
            items.AddRange(array.items);
            MarkModified();
        }

        public void Insert(int index, PdfCosObject item)
        {
            items.Insert(index, item);
            MarkModified();
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
            MarkModified();
        }

        public bool Remove(PdfCosObject item)
        {
            MarkModified();
            return items.Remove(item);
        }

        public int IndexOf(PdfCosObject item)
        {
            return items.IndexOf(item);
        }

        public void Clear()
        {
            items.Clear();
            MarkModified();
        }

        /// <summary>
        /// Gets the element at index, or null when index is outside the array.
        /// </summary>
        internal PdfCosObject GetElement(int index)
        {
            return (index >= 0 && index < items.Count) ? items[index] : null;
        }

        /// <summary>
        /// Sets the element at index; with grow set, a shorter array is first padded with nulls.
        /// </summary>
        internal void SetElement(int index, PdfCosObject value, bool grow)
        {
            if (grow)
            {
                while (items.Count <= index)
                {
                    items.Add(PdfCosNull.Instance);
                }
            }
            this[index] = value;
        }

        /// <summary>
        /// Gets a number element, or 0 when the element is not a number.
        /// </summary>
        public double GetElementAsNumber(int index)
        {
            PdfCosNumber number = GetElement(index) as PdfCosNumber;
            return number != null ? number.Value : 0;
        }

        /// <summary>
        /// Gets a boolean element, or false when the element is not a boolean.
        /// </summary>
        public bool GetElementAsBool(int index)
        {
            PdfCosBoolean value = GetElement(index) as PdfCosBoolean;
            return value != null && value.Value;
        }

        internal int GetElementAsInt(int index)
        {
            return (int)GetElementAsNumber(index);
        }

        /// <summary>
        /// Gets a name or string element as text, or null.
        /// </summary>
        public string GetElementAsString(int index)
        {
            PdfCosObject item = GetElement(index);
            if (item is PdfCosName)
            {
                return (item as PdfCosName).Value;
            }
            if (item is PdfCosString)
            {
                return (item as PdfCosString).Value;
            }
            return null;
        }

        /// <summary>
        /// Gets all elements as numbers; non-number elements give 0.
        /// </summary>
        public double[] GetNumberArray()
        {
            double[] values = new double[items.Count];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = GetElementAsNumber(i);
            }
            return values;
        }

        internal double[] GetDoubleArray()
        {
            return GetNumberArray();
        }

        internal double[] GetArray()
        {
            return GetNumberArray();
        }

        internal double[] ToArray()
        {
            return GetNumberArray();
        }

        /// <summary>
        /// Gets all elements as integers; non-number elements give 0.
        /// </summary>
        internal int[] GetIntArray()
        {
            int[] values = new int[items.Count];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = GetElementAsInt(i);
            }
            return values;
        }

        internal int[] GetArray_i()
        {
            return GetIntArray();
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder("[");
            for (int i = 0; i < items.Count; i++)
            {
                text.Append(' ').Append(items[i]);
            }
            return text.Append(" ]").ToString();
        }

        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            saveContext.Output.WriteByte((byte)'[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    saveContext.Output.WriteByte((byte)' ');
                }
                PdfCosObject.WriteValue(items[i] ?? PdfCosNull.Instance, saveContext, objectNumber);
            }
            saveContext.Output.WriteByte((byte)']');
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosArray array = objectToMatch as PdfCosArray;
            if (array == null || array.items.Count != items.Count)
            {
                return false;
            }
            for (int i = 0; i < items.Count; i++)
            {
                if (ReferenceEquals(items[i], array.items[i]))
                {
                    continue;
                }
                if (items[i] == null || array.items[i] == null || items[i] is IIndirectObject || array.items[i] is IIndirectObject || !items[i].IsLogicalMatch(array.items[i]))
                {
                    return false;
                }
            }
            return true;
        }

        internal override PdfCosObject Clone()
        {
            PdfCosArray copy = new PdfCosArray();
            for (int i = 0; i < items.Count; i++)
            {
                copy.items.Add((items[i] == null || items[i] is IIndirectObject) ? items[i] : items[i].Clone());
            }
            return copy;
        }

        #endregion
    }
}
