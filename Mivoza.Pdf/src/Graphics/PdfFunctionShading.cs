using System;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Defines a 2-D colour domain that is parameterized by two input values.
    /// </summary>
    /// <remarks>
    /// A high level property Domain of the base PdfShading class overrides 
    /// the low level /Domain entry in the PdfFunctionShading object.
    /// </remarks>
    public class PdfFunctionShading : PdfShading
    {
        /// <summary>
        /// Creates a new PdfFunctionShading instance.
        /// </summary>
        public PdfFunctionShading()
            : base()
        {
            // ShadingType 1 marks this as a function-based shading. Unlike the axial and radial
            // shadings, no default function is created, so Function stays null until it is
            // assigned.
            CosDictionary[PdfNames.ShadingType] = new PdfCosNumber(1);
        }

        internal PdfFunctionShading(PdfCosDictionary dictionary)
            : base(dictionary)
        {
            // A /Function entry that is not a single dictionary leaves Function null.
            PdfCosDictionary functionDictionary = dictionary[PdfNames.Function] as PdfCosDictionary;
            if (functionDictionary != null)
            {
                _function = PdfFunction.CreateFromCosFunction(functionDictionary);
            }
        }

        /// <summary>
        /// Gets or sets the function used to calculate shading colors.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when the Function property is assigned null.
        /// </exception>
        public PdfFunction Function
        {
            get { return _function; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Function", "Function cannot be null.");
                }

                _function = value;
                // The field and the /Function entry are updated together, so the getter matches
                // what is written to the dictionary.
                CosDictionary[PdfNames.Function] = _function.CosDictionary; 
            }
        }
        private PdfFunction _function;

        /// <summary>
        /// Gets or sets the domain of the Function - rectangular domain in the form of { xmin, xmax, ymin, ymax } for 2-in, n-out functions.
        /// </summary>
        /// <remarks>
        /// Must be an array of 4 values: { xmin, xmax, ymin, ymax }. All values must be in range from 0 to 1.
        /// </remarks>
        public double[] Domain
        {
            get
            {
                double[] result = null;
                PdfCosArray domain = CosDictionary[PdfNames.Domain] as PdfCosArray;
                if (domain != null)
                {
                    result = domain.GetDoubleArray();
                }
                return result;
            }
            set
            {
                if (value != null)
                {
                    // Each of the four values is clamped into 0..1, writing in place into the
                    // caller's array. Example: { -1, 2, 0.25, 0.75 } becomes { 0, 1, 0.25, 0.75 }.
                    // The order of min and max is not checked.
                    if (value.Length != 4)
                    {
                        throw new ArgumentOutOfRangeException("Domain", "Domain array must have 4 elements.");
                    }

                    // According to PDF reference all values are expected 
                    // to be in range from 0 to 1 - clamping
                    if (value[0] < 0)
                    {
                        value[0] = 0;
                    }
                    if (value[0] > 1)
                    {
                        value[0] = 1;
                    }
                    if (value[1] < 0)
                    {
                        value[1] = 0;
                    }
                    if (value[1] > 1)
                    {
                        value[1] = 1;
                    }
                    if (value[2] < 0)
                    {
                        value[2] = 0;
                    }
                    if (value[2] > 1)
                    {
                        value[2] = 1;
                    }
                    if (value[3] < 0)
                    {
                        value[3] = 0;
                    }
                    if (value[3] > 1)
                    {
                        value[3] = 1;
                    }

                    CosDictionary[PdfNames.Domain] = new PdfCosArray(value);
                }
                else
                {
                    // Assigning null clears the /Domain entry, after which the getter returns
                    // null.
                    CosDictionary[PdfNames.Domain] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the transformation matrix that maps the coordinate space specified by the domain into the shading's target coordinate space.
        /// </summary>
        /// <remarks>
        /// Must be an array of 6 values: [ a b c d e f ]. 
        /// A point (x, y) in the pattern's domain is mapped to the point (x`, y`) in the target coordinate space, as follows: x` = a*x + c*y + e; y` = b*x + d*y + f. 
        /// If Matrix is null, the mapping is the identity transformation.
        /// </remarks>
        public double[] Matrix
        {
            get
            {
                double[] result = null;
                PdfCosArray matrix = CosDictionary[PdfNames.Matrix] as PdfCosArray;
                if (matrix != null)
                {
                    result = matrix.GetDoubleArray();
                }
                return result;
            }
            set
            {
                if (value != null)
                {
                    // Only the length is checked and the values are stored unclamped. Example: [2
                    // 0 0 2 10 20] maps (1, 1) to (2*1 + 10, 2*1 + 20) = (12, 22).
                    if (value.Length != 6)
                    {
                        throw new ArgumentOutOfRangeException("Matrix", "Matrix array must have 6 elements.");
                    }

                    CosDictionary[PdfNames.Matrix] = new PdfCosArray(value);
                }
                else
                {
                    // Clearing /Matrix leaves the identity mapping.
                    CosDictionary[PdfNames.Matrix] = null;
                }
            }
        }
    }
}
