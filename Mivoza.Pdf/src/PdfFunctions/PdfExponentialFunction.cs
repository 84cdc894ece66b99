/*
 * Implements a PDF exponential interpolation function (FunctionType 2) whose state lives entirely
 * in a COS dictionary. The C0, C1 and N values are read from and written to that dictionary.
 * Calculate clamps the first input to Domain and raises it to the exponent. It then interpolates
 * each output between C0 and C1 and clamps the result to Range, sizing the output from
 * OutputCount.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.PdfFunctions
{
	public class PdfExponentialFunction : PdfFunction
	{
		internal PdfExponentialFunction(PdfCosDictionary dictionary) :
			base(dictionary)
		{
		}

		public PdfExponentialFunction() :
			base()
		{
            this.CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
		}
        /// <summary>
        /// Builds a ready-to-use one-input, four-output function: domain [0,1], each output range
        /// [0,1], exponent 1 and C0 of four zeros; C1 stays absent, so Calculate treats it as all
        /// ones.
        /// </summary>
        internal PdfExponentialFunction(bool address) :
            this()
        {
            this.Domain = new double[2] { 0D, 1D };
            this.Range = new double[8] { 0D, 1D, 0D, 1D, 0D, 1D, 0D, 1D };

            this.Exponent = 1;
            this.C0 = new double[4];

            this.CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
        }
        /// <summary>
        /// Runs the parameterless base constructor, so the dictionary is new and has no Domain;
        /// Calculate indexes Domain directly, so Domain must be assigned before calling it.
        /// </summary>
        public PdfExponentialFunction(double[] c0, double[] c1, int exponent)
        {
            this.C0 = c0;
            this.C1 = c1;
            this.Exponent = exponent;

            this.CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);

        }

        /// <summary>
        /// Gets or sets array of values in Color space of the shading to render (if Shading type 2) or mapped to 0 value of t-parameter  (if Shading type 3)
        /// </summary>
        public double[] C0
        {
            get
            {
                double[] result = null;
                // Returns null when the entry is missing or is not an array; Calculate then
                // substitutes zeros.
                PdfCosArray c0 = this.CosDictionary[PdfNames.C0] as PdfCosArray;

                if (c0 != null)
                {
                    result = c0.GetDoubleArray();
                }

                return result;
            }
            set
            {
                if (value != null)
                {                    
                    this.CosDictionary[PdfNames.C0] = new PdfCosArray(value);
                }
                else
                {
                    this.CosDictionary[PdfNames.C0] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets array of values in Color space of the shading to render (if Shading type 2) or mapped to 1 value of t-parameter  (if Shading type 3)
        /// </summary>
        public double[] C1
        {
            get
            {
                double[] result = null;
                PdfCosArray c1 = this.CosDictionary[PdfNames.C1] as PdfCosArray;

                if (c1 != null)
                {
                    result = c1.GetDoubleArray();
                }

                return result;
            }
            set
            {
                if (value != null)
                {
                    this.CosDictionary[PdfNames.C1] = new PdfCosArray(value);
                }
                else
                {
                    this.CosDictionary[PdfNames.C1] = null;
                }
            }
        }

        public double Exponent
        {
            get
            {
                // A missing /N reads as 0, and Math.Pow(x, 0) is 1, so every output then equals
                // C1.
                return this.CosDictionary.GetNumber("/N", 0D);
            }
            set
            {
                this.CosDictionary[PdfNames.N] = new PdfCosNumber(value);
            }
        }

        internal override int OutputCount
        {
            get
            {
                // The base count comes from Range, so an explicit Range takes precedence over the
                // lengths of C0 and C1.
                int result = base.OutputCount;

                // With no Range, the count comes from C0, then C1, and is 1 when neither is
                // present.
                if (result == 0)
                {
                    double[] c0 = this.C0;
                    double[] c1 = this.C1;

                    if (c0 != null)
                    {
                        result = c0.Length;
                    }
                    else if (c1 != null)
                    {
                        result = c1.Length;
                    }
                    else
                    {
                        result = 1;
                    }
                }

                return result;
            }
        }



        [EditorBrowsable(EditorBrowsableState.Never)]
        public override double[] Calculate(double[] input)
        {
            double[] result = null;

            int size = this.OutputCount;

            double[] c0 = this.C0;

            // A missing C0 becomes all zeros and a missing C1 all ones, sized to the output count.
            if (c0 == null)
            {
                c0 = new double[size];
            }

            double[] c1 = this.C1;

            if (c1 == null)
            {
                c1 = new double[size];

                for (int k = 0; k < size; k++)
                {
                    c1[k] = 1D;
                }
            }

            double[] range = this.Range;

            int index;

            if (range == null)
            {
                // Each output gets a default range pair of 0 and 1, so two doubles are needed per
                // output.
                range = new double[2 * size];

                for (index = 0; index < range.Length; index += 2)
                {
                    range[index] = 0;
                    range[index + 1] = 1;
                }
            }

            double[] domain = this.Domain;

            double exp = Exponent;
            // Only input[0] is used; it is clamped to [Domain[0], Domain[1]] before the power.
            // Example: domain [0,1], input 0.5, exponent 2 gives v = 0.25, while input 1.5 clamps
            // to 1 and gives v = 1.
            double v = Math.Pow(input[0] > domain[1]? domain[1] : (input[0] < domain[0]? domain[0] : input[0]), exp);

            result = new double[size];

            for (int i = 0; i < size; i++)
            {
                // Linear blend by v. Example: c0 = 0.2, c1 = 1, v = 0.25 gives 0.2 + 0.25 * 0.8 =
                // 0.4.
                result[i] = c0[i] + v * (c1[i] - c0[i]);
                // Output i is clamped to its pair range[2i] and range[2i+1]; with the default
                // ranges, 1.3 becomes 1.
                result[i] = result[i] > range[2 * i + 1] ? range[2 * i + 1] : (result[i] < range[2 * i] ? range[2 * i] : result[i]);
            }

            return result;
        }
    }
}
