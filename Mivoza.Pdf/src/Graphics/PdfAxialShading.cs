using System;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the Type 2 shading (axial shading). Shades flow along an axis.
    /// </summary>
    /// <remarks>
    /// A high level property Domain of the base PdfShading class overrides 
    /// the low level /Domain entry in the PdfAxialShading object.
    /// </remarks>
    public class PdfAxialShading : PdfShading
    {
        /// <summary>
        /// Creates a new PdfAxialShading instance.
        /// </summary>
        public PdfAxialShading()
            : base()
        {
            // ShadingType 2 marks this dictionary as an axial shading.
            CosDictionary[PdfNames.ShadingType] = new PdfCosNumber(2);

            // The function has to be set before the colours, because the StartColor and EndColor
            // setters throw unless Function is a PdfExponentialFunction. Exponent 1 over the
            // domain 0 to 1 gives a linear blend from C0 to C1.
            PdfExponentialFunction function = new PdfExponentialFunction();
            function.Domain = new double[] { 0, 1 };
            function.Exponent = 1;
            Function = function;

            // The default runs from black at the start to white at the end. Each setter also sets
            // ColorSpace to that colour's space and writes C0 or C1.
            StartColor = new PdfRgbColor(0, 0, 0);
            EndColor = new PdfRgbColor(1, 1, 1);

            // Coords has to exist before StartPoint or EndPoint is set, because their setters
            // index the array without a null check. Four zeros stand for [x0 y0 x1 y1], so both
            // points start at the origin.
            CosDictionary[PdfNames.Coords] = new PdfCosArray(new double[4]);
        }

        internal PdfAxialShading(PdfCosDictionary dictionary)
            : base(dictionary)
        {
            // A /Function entry that is not a single dictionary leaves Function null.
            PdfCosDictionary functionDictionary = dictionary[PdfNames.Function] as PdfCosDictionary;
            if (functionDictionary != null)
            {
                _function = PdfFunction.CreateFromCosFunction(functionDictionary);
            }

            // Read start, end colors
            if (ColorSpace != null && _function != null)
            {
                // Colours can only be read back from an exponential function's C0 and C1. For any
                // other function, or when there is no colour space, StartColor and EndColor stay
                // null.
                PdfExponentialFunction exponentialFunction = _function as PdfExponentialFunction;
                if (exponentialFunction != null)
                {
                    _startColor = ColorSpace.CreateColor(exponentialFunction.C0);
                    _endColor = ColorSpace.CreateColor(exponentialFunction.C1);
                }
            }
        }

        /// <summary>
        /// Gets or sets the function used to calculate shading colors between start and end points.
        /// </summary>
        /// <remarks>
        /// The 1-in, n-out function F maps values of t in the domain given by the Domain entry to a colour value in the shading's colour space.
        /// Values t0 to t1 are mapped to the colours returned by the function at each endpoint. Other values of t are mapped 
        /// to the colour returned by F(t0) or F(t1), depending upon the values of the Extend entry.
        /// </remarks>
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

                // The field and the /Function entry are updated together, so Function matches what
                // is written to the dictionary.
                _function = value;
                CosDictionary[PdfNames.Function] = _function.CosDictionary;
            }
        }
        private PdfFunction _function;

        /// <summary>
        /// Gets or sets the start point of the line.
        /// </summary>
        /// <remarks>
        /// A point on the axis is mapped to points (x, y) by the equations: x = x0 + t * (x1 - x0), y = y0 + t * (y1 - y0), 
        /// where (x0, y0) and (x1, y1) are the start and end points.
        /// Values of t outside the domain are mapped to corresponding x and y values determined by continuing the linear mapping established 
        /// by those equations to the rest of the t line.
        /// </remarks>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when the StartPoint property is assigned null.
        /// </exception>
        public PdfPoint StartPoint
        {
            get
            {
                PdfPoint result = null;
                // This returns null when /Coords is missing or is not an array. Otherwise it reads
                // elements 0 and 1.
                PdfCosArray coords = CosDictionary[PdfNames.Coords] as PdfCosArray;
                if (coords != null)
                {
                    double[] values = coords.GetDoubleArray();
                    result = new PdfPoint(values[0], values[1]);
                }
                return result;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("StartPoint cannot be null.");
                }

                PdfCosArray coords = CosDictionary[PdfNames.Coords] as PdfCosArray;
                // Only elements 0 and 1 change, so the end point in elements 2 and 3 is kept.
                coords[0] = new PdfCosNumber(value.X);
                coords[1] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Gets or sets the end point of the line.
        /// </summary>
        /// <remarks>
        /// A point on the axis is mapped to points (x, y) by the equations: x = x0 + t * (x1 - x0), y = y0 + t * (y1 - y0), 
        /// where (x0, y0) and (x1, y1) are the start and end points.
        /// Values of t outside the domain are mapped to corresponding x and y values determined by continuing the linear mapping established 
        /// by those equations to the rest of the t line.
        /// </remarks>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when the EndPoint property is assigned null.
        /// </exception>
        public PdfPoint EndPoint
        {
            get
            {
                PdfPoint result = null;
                PdfCosArray coords = CosDictionary[PdfNames.Coords] as PdfCosArray;
                if (coords != null)
                {
                    double[] values = coords.GetDoubleArray();
                    result = new PdfPoint(values[2], values[3]);
                }
                return result;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("EndPoint cannot be null.");
                }

                PdfCosArray coords = CosDictionary[PdfNames.Coords] as PdfCosArray;
                // Elements 2 and 3 hold the end point. The start point in elements 0 and 1 is
                // kept.
                coords[2] = new PdfCosNumber(value.X);
                coords[3] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Gets or sets the domain of the Function - difference between minimum and maximum values (t0 to t1) 
        /// that is to be mapped into the range of the shading function.
        /// </summary>
        /// <remarks>
        /// Must be an array of 2 values: { t0, t1 }. All values must be in range from 0 to 1.
        /// Overrides the Domain set for this shading object.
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
                    // Clamping writes into the caller's array, so the caller sees the clamped
                    // values. Example: { -0.5, 2 } becomes { 0, 1 }. The order of t0 and t1 is not
                    // checked.
                    if (value.Length != 2)
                    {
                        throw new ArgumentOutOfRangeException("Domain", "Domain array must have 2 elements.");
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
        /// Gets or sets the start color of the shading.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when the StartColor property is assigned null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// Thrown when the StartColor property is assigned when the shading function in not a PdfExponentialFunction object.
        /// </exception>
        public PdfColor StartColor
        {
            get { return _startColor; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("StartColor", "StartColor cannot be null.");
                }

                // Assign start color
                _startColor = value;

                // Assign color space
                ColorSpace = _startColor.ColorSpace;

                // Assign to exponential function if possible
                PdfExponentialFunction exponentialFunction = Function as PdfExponentialFunction;
                if (exponentialFunction == null)
                {
                    throw new ArgumentException("StartColor can be set only when the shading function is a PdfExponentialFunction object.");
                }
                exponentialFunction.C0 = _startColor.Components;
            }
        }
        private PdfColor _startColor;

        /// <summary>
        /// Gets or sets the end color of the shading.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when the EndColor property is assigned null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// Thrown when the EndColor property is assigned when the shading function in not a PdfExponentialFunction object.
        /// </exception>
        public PdfColor EndColor
        {
            get { return _endColor; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("EndColor", "EndColor cannot be null.");
                }

                // Assign end color
                _endColor = value;

                // Assign color space
                ColorSpace = _endColor.ColorSpace;

                // Assign to exponential function if possible
                PdfExponentialFunction exponentialFunction = Function as PdfExponentialFunction;
                if (exponentialFunction == null)
                {
                    throw new ArgumentException("EndColor can be set only when the shading function is a PdfExponentialFunction object.");
                }
                exponentialFunction.C1 = _endColor.Components;
            }
        }
        private PdfColor _endColor;


        /// <summary>
        /// Gets or sets whether to extend the start of the shading.
        /// </summary>
        public bool ExtendStart
        {
            get
            {
                // Default - false
                bool result = false;

                PdfCosArray extend = CosDictionary.GetArray("/Extend", null) as PdfCosArray;
                if (extend != null)
                {
                    // Fewer than two entries, or a first entry that is not a boolean, reads as the
                    // default false.
                    if (extend.Length >= 2)
                    {
                        PdfCosBoolean cosBool = extend[0] as PdfCosBoolean;
                        if (cosBool != null)
                        {
                            result = cosBool.Value;
                        }
                    }
                }

                return result;
            }
            set
            {
                PdfCosArray extend = CosDictionary[PdfNames.Extend] as PdfCosArray;
                if (extend == null)
                {
                    // A missing /Extend is created as [false false] so that the index write below
                    // stays in range.
                    extend = new PdfCosArray();
                    extend.Add(new PdfCosBoolean(false));
                    extend.Add(new PdfCosBoolean(false));
                    CosDictionary[PdfNames.Extend] = extend;
                }

                // Backward compatibility - convert false to [false, false]
                if (extend.Length == 1)
                {
                    // Padding to two entries keeps index 1 valid for ExtendEnd and lets both
                    // getters, which need two entries, read the stored flags.
                    extend.Add(new PdfCosBoolean(false));
                }

                if (extend != null)
                {
                    extend[0] = new PdfCosBoolean(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to extend the end of the shading.
        /// </summary>
        public bool ExtendEnd
        {
            get
            {
                // Default - false
                bool result = false;

                PdfCosArray extend = CosDictionary[PdfNames.Extend] as PdfCosArray;
                if (extend != null)
                {
                    if (extend.Length >= 2)
                    {
                        PdfCosBoolean cosBool = extend[1] as PdfCosBoolean;
                        if (cosBool != null)
                        {
                            result = cosBool.Value;
                        }
                    }
                }

                return result;
            }
            set
            {
                PdfCosArray extend = CosDictionary[PdfNames.Extend] as PdfCosArray;
                if (extend == null)
                {
                    extend = new PdfCosArray();
                    extend.Add(new PdfCosBoolean(false));
                    extend.Add(new PdfCosBoolean(false));
                    CosDictionary[PdfNames.Extend] = extend;
                }

                // Backward compatibility - convert false to [false, false]
                if (extend.Length == 1)
                {
                    extend.Add(new PdfCosBoolean(false));
                }

                if (extend != null)
                {
                    extend[1] = new PdfCosBoolean(value);
                }
            }
        }

        internal override void ConvertToGray()
        {
            // Only RGB shadings are changed. The function receives the RGB space before ColorSpace
            // is replaced with gray, so it still sees the original space.
            if (ColorSpace.Type == PdfColorSpaceType.Rgb && _function != null)
            {
                _function.ConvertToGray(ColorSpace);
                ColorSpace = new PdfGrayColorSpace();
            }
        }
    }
}
