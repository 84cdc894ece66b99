/*
 * Combines several one-input functions into one by splitting its domain at Bounds. Calculate
 * clamps the input to Domain, finds the subdomain that holds it, maps the value through that
 * function's Encode pair and hands it to the chosen function. The Functions collection wraps the
 * dictionary's /Functions array, which both constructors create when it is missing, so edits to
 * the collection land in that array. ConvertToGray converts this function's Range and then each
 * sub-function.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Represents a PDF stitching function which constructs a single function from a collections of functions.
    /// </summary>
    public class PdfStitchingFunction : PdfFunction
    {
        /// <summary>
        /// Gets a collection of 1-dimensional functions that will be used in the stitching function.
        /// </summary>
        protected PdfFunctionCollection functions;

        /// <summary>
        /// Initializes an instance of the PdfStitchingFunction class.
        /// </summary>
        /// <param name="pDictionary">An instance of  the underlying pdf dictionary.</param>
        internal PdfStitchingFunction(PdfCosDictionary pDictionary) : base(pDictionary)
        {
            // A loaded dictionary without /Functions gets an empty array, so the collection always
            // has an array behind it.
            var functionArray = CosDictionary[ PdfNames.Functions ] as PdfCosArray;

            if (functionArray == null)
            {
                functionArray = new PdfCosArray();

                CosDictionary[ PdfNames.Functions ] = functionArray;
            }

            functions = new PdfFunctionCollection(functionArray);
        }

        /// <summary>
        /// Initializes a new instance of the PdfStitchingFunction class.
        /// </summary>
        public PdfStitchingFunction()
        {
            var functionArray = new PdfCosArray();

            CosDictionary[ PdfNames.Functions ] = functionArray;

            functions = new PdfFunctionCollection(functionArray);

            // FunctionType 3 marks the dictionary as a stitching function.
            CosDictionary[ PdfNames.FunctionType ] = new PdfCosNumber(3);
        }

        /// <summary>
        /// Gets a collection of 1-dimensional functions that will be used in the stitching function.
        /// </summary>
        public PdfFunctionCollection Functions
        {
            get
            {
                return functions;
            }
        }

        /// <summary>
        /// Gets or sets an array of k-1 numbers, where k is the number of functions in the Functions array. This defines the function's split domains.
        /// </summary>
        public double[] Bounds
        {
            get
            {
                double[] retVal = null;

                // Returns null when /Bounds is absent; Calculate indexes it directly whenever more
                // than one function is present.
                if (CosDictionary[ PdfNames.Bounds ] is PdfCosArray pdfCosArray)
                {
                    retVal = pdfCosArray.GetDoubleArray();
                }

                return retVal;
            }
            set
            {
                #region Check parameters

                if (value == null)
                {
                    throw new ArgumentNullException(nameof(Bounds));
                }

                #endregion

                CosDictionary[ PdfNames.Bounds ] = new PdfCosArray(value);
            }
        }
        /// <summary>
        /// Gets or sets an array of 2 x k numbers, where k is the number of functions. For each of the functions k, the corresponding portions of the Encode array provides the linear mapping from the stitching function's subdomain to the function's domain.
        /// </summary>
        public double[] Encode
        {
            get
            {
                double[] retVal = null;

                if (CosDictionary[ PdfNames.Encode ] is PdfCosArray pdfCosArray)
                {
                    retVal = pdfCosArray.GetDoubleArray();
                }

                return retVal;
            }
            set
            {
                #region Check parameters

                if (value == null)
                {
                    throw new ArgumentNullException(nameof(Encode));
                }

                #endregion

                CosDictionary[ PdfNames.Encode ] = new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Determines output values for given input values.
        /// </summary>
        /// <param name="input">An array of input values to process.</param>
        /// <returns>An array of calculated output values.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override double[] Calculate(double[] input)
        {
            int functionCount = functions.Count;

            double[] bounds = Bounds;

            double[] domain = Domain;

            double[] encode = Encode;

            #region Encode

            int i;
            if (encode == null)
            {
                // The default Encode maps every subdomain onto [0,1].
                encode = new double[2 * functionCount];

                for (i = 0; i < functionCount; i++)
                {
                    encode[2 * i] = 0;

                    encode[2 * i + 1] = 1;
                }
            }

            #endregion

            // Clamps the first input in place, so the caller's array changes and is later passed
            // on to the chosen function.
            input[ 0 ] = input[ 0 ] > domain[1] ? domain[1] : input[ 0 ] < domain[0] ? domain[0] : input[ 0 ];

            // Picks the first function whose bound exceeds the input; a value equal to a bound
            // goes to the next function, and if no bound is greater the loop ends at the last
            // function. Example: with domain [0,1] and bounds [0.3,0.7], 0.2 picks 0, 0.3 and 0.5
            // pick 1, and 0.9 picks 2.
            for (i = 0; i < functionCount - 1; i++)
            {
                if (input[0] < bounds[i])
                {
                    break;
                }
            }

            double imin, imax;

            // Subdomain edges come from Domain at the outer ends and from the neighbouring bounds
            // in between; a single function spans the whole Domain.
            if (i == 0 && functionCount == 1)
            {
                imin = domain[0];

                imax = domain[1];
            }
            else if (i == 0)
            {
                imin = domain[0];

                imax = bounds[0];
            }
            else if (i == functionCount - 1)
            {
                imin = bounds[functionCount - 2];

                imax = domain[1];
            }
            else
            {
                imin = bounds[i - 1];

                imax = bounds[i];
            }

            // Example: with bounds [0.3,0.7], input 0.5 lies in subdomain [0.3,0.7], and with
            // encode [0,1] it becomes 0.5 before function 1 is called.
            input[ 0 ] = GraphicsMath.Interpolate(input[ 0 ], imin, imax, encode[2 * i], encode[2 * i + 1]);

            // Only the first input element takes part in selecting the function; the whole array
            // is forwarded.
            return functions[ i ].Calculate(input);
        }

        internal override void ConvertToGray(PdfColorSpace colorSpace)
        {
            if (colorSpace.Type == PdfColorSpaceType.Rgb)
            {
                // Range is read without a null check, so this function must have a Range entry
                // when the color space is RGB.
                double[] rgbRange = Range;

                if (rgbRange.Length == 6)
                {
                    double[] grayRange = new double[2];

                    grayRange[0] = 0.2126 * rgbRange[0] + 0.7152 * rgbRange[2] + 0.0722 * rgbRange[4];

                    grayRange[1] = 0.2126 * rgbRange[1] + 0.7152 * rgbRange[3] + 0.0722 * rgbRange[5];

                    Range = grayRange;
                }
            }

            // Sub-functions are converted even when this function's own Range is not converted.
            for (int i = 0; i < functions.Count; i++)
            {
                functions[ i ].ConvertToGray(colorSpace);
            }
        }
    }
}
