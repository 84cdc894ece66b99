using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
#if (WINPHONE || PORTABLE || UAP)
#else
using System.Diagnostics.CodeAnalysis;
#endif
using System.ComponentModel;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;


namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Base class for all function obkects.
    /// </summary>
    public abstract class PdfFunction
    {
        private PdfCosDictionary cosDictionary;

        internal PdfFunction(PdfCosDictionary dictionary)
        {
            this.cosDictionary = dictionary;
        }

        public PdfFunction()
        {
            this.cosDictionary = new PdfCosDictionaryContainer();
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return this.cosDictionary;
            }
            set
            {
                this.cosDictionary = value;
            }
        }

        internal int InputCount
        {
            get
            {
                if (Domain == null)
                {
                    return 0;
                }    

                return Domain.Length / 2;
            }
        }

        internal virtual int OutputCount
        {
            get
            {             
                if (Range == null)
                {
                    return 0;
                }

                return Range.Length / 2;
            }
        }

        /// <summary>
        /// Gets or sets array of 2 numbers that describes lower and upper bounds of input variable.
        /// </summary>
        public double[] Domain
        {
            get
            {
                double[] result = null;
                PdfCosArray domain = this.CosDictionary[PdfNames.Domain] as PdfCosArray;

                if (domain != null)
                {
                    result = domain.GetDoubleArray();
                }

                return result;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Domain");
                }

                this.CosDictionary[PdfNames.Domain] = new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Gets or sets array of 2*InputColorSpaceComponents numbers that describes lower and upper bounds of output variable.
        /// </summary>        
        public double[] Range
        {
            get
            {
                double[] result = null;
                PdfCosArray range = this.CosDictionary[PdfNames.Range] as PdfCosArray;

                if (range != null)
                {
                    result = range.GetDoubleArray();
                }

                return result;
            }
            set
            {
                if (value != null)
                {
                    this.CosDictionary[PdfNames.Range] = new PdfCosArray(value);
                }
                else
                {
                    this.CosDictionary[PdfNames.Range] = null;
                }
            }
        }

		#region Static Methods

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static PdfFunction CreateFromCosFunction(PdfCosDictionary cosFunction)
        {
            PdfFunction result = null;

            int functionType = cosFunction.GetInt("/FunctionType", -1);

            switch (functionType)
            {
                case 0:
                    result = new PdfSampleFunction(cosFunction);
                    break;
                case 2:
                    result = new PdfExponentialFunction(cosFunction);
                    break;
                case 3:
                    result = new PdfStitchingFunction(cosFunction);
                    break;
                case 4:
                    result = new PdfPostScriptFunction(cosFunction);
                    break;
            }

            return result;
        }
        #endregion

        #region Methods

        internal virtual void ConvertToGray(PdfColorSpace colorSpace)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual double[] Calculate(double[] input)
        {
            return null;
        }

        #endregion
    }

    public class PdfFunctionCollection : Collection<PdfFunction>
    {
        private PdfCosArray cosArray;

        internal PdfFunctionCollection(PdfCosArray array)
        {
            this.cosArray = array;

            int index = 0;
            PdfCosDictionary f;
            PdfFunction item;

            while (index < array.Length)
            {
                PdfCosDictionaryContainer tmp = array[index] as PdfCosDictionaryContainer;

                if (tmp == null)
                {
                    PdfCosDictionary reference = array.GetElement(index) as PdfCosDictionary;

                    if (reference != null)
                    {
                        tmp = reference.ToIndirectDictionary();
                    }
                }

                if (tmp != null)
                {
                    f = tmp as PdfCosDictionary;

                    if (f != null)
                    {
                        item = PdfFunction.CreateFromCosFunction(f);
                        base.InsertItem(this.Count, item);
                    }

                }

                index++;
            }
        }

        protected override void InsertItem(int index, PdfFunction newItem)
        {
            base.InsertItem(index, newItem);

            if (cosArray.IndexOf(newItem.CosDictionary) == -1)
            {
                this.cosArray.Insert(index, newItem.CosDictionary);
            }
        }

        protected override void SetItem(int index, PdfFunction newItem)
        {
            base.SetItem(index, newItem);
            this.cosArray[index] = newItem.CosDictionary;
        }

        protected override void RemoveItem(int index)
        {
            PdfFunction removed = this[index];
            base.RemoveItem(index);
            this.cosArray.Remove(removed.CosDictionary);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            this.cosArray.Clear();
        }
    }
}
