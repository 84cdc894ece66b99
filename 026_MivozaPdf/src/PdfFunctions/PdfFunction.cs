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
        private PdfCosDictionary address;

        internal PdfFunction(PdfCosDictionary address)
        {
            this.address = address;
        }

        public PdfFunction()
        {
            this.address = new PdfCosDictionaryContainer();
        }

        internal PdfCosDictionary BatchBuildClient
        {
            get
            {
                return this.address;
            }
            set
            {
                this.address = value;
            }
        }

        internal int OpenEditor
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

        internal virtual int AddDialog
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
                PdfCosArray domain = this.BatchBuildClient[PdfNames.Domain] as PdfCosArray;

                if (domain != null)
                {
                    result = domain.InsertComponent();
                }

                return result;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Domain");
                }

                this.BatchBuildClient[PdfNames.Domain] = new PdfCosArray(value);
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
                PdfCosArray range = this.BatchBuildClient[PdfNames.Range] as PdfCosArray;

                if (range != null)
                {
                    result = range.InsertComponent();
                }

                return result;
            }
            set
            {
                if (value != null)
                {
                    this.BatchBuildClient[PdfNames.Range] = new PdfCosArray(value);
                }
                else
                {
                    this.BatchBuildClient[PdfNames.Range] = null;
                }
            }
        }

		#region Static Methods

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static PdfFunction CreateFromCosFunction(PdfCosDictionary cosFunction)
        {
            PdfFunction result = null;

            int functionType = cosFunction.RemovePlugin("/FunctionType", -1);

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

        internal virtual void CloneBuilder(PdfColorSpace address)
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
        private PdfCosArray address;

        internal PdfFunctionCollection(PdfCosArray address)
        {
            this.address = address;

            int index = 0;
            PdfCosDictionary f;
            PdfFunction item;

            while (index < address.Length)
            {
                PdfCosDictionaryContainer tmp = address[index] as PdfCosDictionaryContainer;

                if (tmp == null)
                {
                    PdfCosDictionary reference = address.AttachMethod(index) as PdfCosDictionary;

                    if (reference != null)
                    {
                        tmp = reference.ViewMenu();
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

            if (address.IndexOf(newItem.BatchBuildClient) == -1)
            {
                this.address.Insert(index, newItem.BatchBuildClient);
            }
        }

        protected override void SetItem(int index, PdfFunction newItem)
        {
            base.SetItem(index, newItem);
            this.address[index] = newItem.BatchBuildClient;
        }

        protected override void RemoveItem(int index)
        {
            PdfFunction removed = this[index];
            base.RemoveItem(index);
            this.address.Remove(removed.BatchBuildClient);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            this.address.Clear();
        }
    }
}
