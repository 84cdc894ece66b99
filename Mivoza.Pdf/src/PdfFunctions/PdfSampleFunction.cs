/*
 * Evaluates a sampled function whose parameters live in a stream dictionary, by looking up and
 * blending table entries. The property accessors read and write the dictionary entries directly,
 * and Samples holds the stream's bytes. On its first call, Calculate has LoadSamples read the
 * decoded stream into a cached table of samples scaled to 0..1. It then clamps each input to
 * Domain, maps it through Encode into table coordinates, blends neighbouring samples (linear,
 * bilinear or recursive multilinear by input count), maps through Decode and clamps to Range.
 * ConvertToGray rewrites a three-output RGB function into a single gray output.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Represents a PDF sampled function which maps an input value to output value by using a set of samples in the table.
    /// </summary>
    public class PdfSampleFunction : PdfFunction
    {
        /// <summary>
        /// Samples scaled to 0..1, filled by LoadSamples on the first Calculate call and reused
        /// afterwards; for each grid point all outputs sit together, and input dimension 0 varies
        /// fastest.
        /// </summary>
        double[] sampleTable;
        /// <summary>
        /// Initialize an instance of the PdfSampleFunction class.
        /// </summary>
        /// <param name="pDictionary">An instance of  the underlying pdf dictionary.</param>
        internal PdfSampleFunction(PdfCosDictionary pDictionary)
            : base(pDictionary)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfSampleFunction class.
        /// </summary>
        public PdfSampleFunction()
        {

            // FunctionType 0 marks the dictionary as a sampled function.
            CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(0);
        }

        /// <summary>
        /// Initializes a new instance of the PdfSampleFunction class.
        /// </summary>
        /// <param name="size">An array of integers that specify the number of samples in each input dimension of the sample table..</param>
        /// <param name="bitsPerSample">A value that specifies the number of bits used to represent each sample.</param>
        /// <param name="interpolationMode">A value that specifies the order of interpolation.</param>
        /// <param name="encode">An array of numbers specifying the linear mapping of input values into the domain of the function’s sample table.</param>
        /// <param name="decode">An array of numbers specifying the linear mapping of sample values into the range appropriate for the function’s output values. 2 * m numbers where m is the number of output values..</param>
        /// <param name="samples">A sequence of bytes containing the samples (size * numberOfOutputs).</param>
        public PdfSampleFunction(int[] size, int bitsPerSample, PdfFunctionInterpolationMode interpolationMode, double[] encode, double[] decode, byte[] samples)
            : this()
        {

            // Each assignment goes through its property setter, so a null size or samples array
            // throws ArgumentNullException, while a null encode or decode sets that entry to null.
            this.Size = size;

            this.BitsPerSample = bitsPerSample;

            this.InterpolationMode = interpolationMode;

            this.Encode = encode;

            this.Decode = decode;

            this.Samples = samples;

        }

        /// <summary>
        /// Gets or sets a bytes that contains the samples.
        /// </summary>
        public byte[] Samples
        {
            get
            {
                // The getter reads the stream's Stream bytes, while LoadSamples reads
                // DecodedStream.
                PdfCosStream pdfCosStream = CosDictionary as PdfCosStream;

                byte[] retVal = pdfCosStream.Stream;

                return retVal;
            }
            set
            {
                #region Check parameters

                if (value == null)
                {
                    throw new ArgumentNullException(nameof(Samples));
                }

                #endregion

                PdfCosStream pdfCosStream = CosDictionary as PdfCosStream;

                pdfCosStream.Stream = value;
            }
        }

        /// <summary>
        /// Gets or sets an array of integers that specify the number of samples in each input dimension of the sample table.
        /// </summary>
        public int[] Size
        {
            get
            {
                int[] retVal = null;

                // Returns null when /Size is missing or is not an array.
                PdfCosArray pdfCosArray = CosDictionary[PdfNames.Size] as PdfCosArray;

                if (pdfCosArray != null)
                {
                    retVal = pdfCosArray.GetIntArray();
                }

                return retVal;
            }
            set
            {
                #region Check parameters

                if (value == null)
                {
                    throw new ArgumentNullException(nameof(Size));
                }

                #endregion

                CosDictionary[PdfNames.Size] = new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Gets or sets an array of numbers specifying the linear mapping of input values into the domain of the function's sample table.
        /// </summary>
        public double[] Encode
        {
            get
            {
                double[] retVal = null;

                // Returns null when /Encode is absent; Calculate then substitutes [0, size-1] for
                // each input.
                if (CosDictionary[PdfNames.Encode] is PdfCosArray pdfCosArray)
                {
                    retVal = pdfCosArray.GetDoubleArray();
                }

                return retVal;
            }
            set
            {
                if (value != null)
                {
                    CosDictionary[PdfNames.Encode] = new PdfCosArray(value);
                }
                else
                {
                    // Setting the entry to null clears /Encode, so Calculate falls back to its
                    // defaults.
                    CosDictionary[PdfNames.Encode] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets an array of numbers specifying the linear mapping of sample values into the range appropriate for the function's output values. 2 * m numbers where m is the number of output values.
        /// </summary>
        public double[] Decode
        {
            get
            {
                double[] retVal = null;

                // Returns null when /Decode is absent; Calculate then uses the Range pairs
                // instead.
                if (CosDictionary[PdfNames.Decode] is PdfCosArray pdfCosArray)
                {
                    retVal = pdfCosArray.GetDoubleArray();
                }

                return retVal;
            }
            set
            {
                if (value != null)
                {
                    CosDictionary[PdfNames.Decode] = new PdfCosArray(value);
                }
                else
                {
                    CosDictionary[PdfNames.Decode] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets value that specifies the number of bits used to represent each sample.
        /// </summary>
        public int BitsPerSample
        {
            get
            {
                // Reads 0 when /BitsPerSample is absent; no width case in LoadSamples matches 0,
                // so every table entry would stay 0.
                return CosDictionary.GetInt("/BitsPerSample", 0);
            }
            set
            {
                CosDictionary[PdfNames.BitsPerSample] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets a value that specifies the order of interpolation.
        /// </summary>
        public PdfFunctionInterpolationMode InterpolationMode
        {
            get
            {
                // Reads 1 when /Order is absent; the stored integer is cast straight to the enum
                // without range checking.
                return (PdfFunctionInterpolationMode)CosDictionary.GetInt("/Order", 1);
            }
            set
            {
                CosDictionary[PdfNames.Order] = new PdfCosNumber((int)value);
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
            // The table is loaded on the first call and reused on every later call.
            if (sampleTable == null)
            {
                LoadSamples();
            }

            // Per-dimension scratch buffers for floor index, ceiling index, stride and fraction;
            // their length of 32 caps the number of input dimensions.
            int[] ii = new int[32];

            int[] jj = new int[32];

            int[] op = new int[32];

            double[] fp = new double[32];

            int[] size = Size;

            int inputCount = this.InputCount;

            int outputCount = this.OutputCount;

            double[] output = new double[outputCount];

            double[] domain = Domain;

            double[] range = Range;

            #region Encode

            double[] encode = Encode;

            if (encode == null)
            {
                // The default Encode maps each input's domain onto [0, size-1], the full index
                // range of that dimension.
                encode = new double[2 * inputCount];

                int i = 0;

                for (; i < inputCount; i++)
                {
                    encode[2 * i] = 0;

                    encode[2 * i + 1] = size[i] - 1;
                }
            }

            #endregion

            #region Decode

            double[] decode = Decode;

            if (decode == null)
            {
                // The default Decode copies Range, so a blended sample of 0 maps to the range
                // minimum and 1 to the maximum.
                decode = new double[2 * outputCount];

                int i = 0;

                for (; i < outputCount; i++)
                {
                    decode[2 * i] = range[2 * i];

                    decode[2 * i + 1] = range[2 * i + 1];
                }
            }

            #endregion

            int j = 0;

            for (; j < inputCount; j++)
            {
                // Clamps input j into its domain pair before it is encoded.
                double value = input[ j ] > domain[2 * j + 1] ? domain[2 * j + 1] : input[ j ] < domain[2 * j] ? domain[2 * j] : input[ j ];

                value = GraphicsMath.Interpolate(value, domain[2 * j], domain[2 * j + 1], encode[2 * j], encode[2 * j + 1]);

                // Clamping again to valid indices keeps both floor and ceiling on real samples.
                // Example: domain [0,1], size 5 and default encode [0,4] turn input 0.3 into 1.2,
                // giving ii=1, jj=2, fp=0.2.
                value = value > size[j] - 1 ? size[j] - 1 : value < 0 ? 0 : value;

                ii[ j ] = (int)Math.Floor(value);

                jj[ j ] = (int)Math.Ceiling(value);

                // The fractional part is the weight given to the ceiling sample.
                fp[ j ] = value - ii[ j ];
            }

            // Strides: one step in dimension 0 skips outputCount values, and each later dimension
            // skips a full block of the previous one. Example: 3 outputs and size [4,5,6] give
            // strides 3, 12, 60.
            op[ 0 ] = outputCount;

            for (j = 1; j < inputCount; j++)
            {
                op[ j ] = op[ j - 1 ] * size[j - 1];
            }

            for (j = 0; j < outputCount; j++)
            {
                if (inputCount == 1)
                {
                    // The sample index is the grid position times the output count plus output j,
                    // because the outputs for one grid point are stored together.
                    double low = sampleTable[ ii[ 0 ] * outputCount + j ];

                    double high = sampleTable[ jj[ 0 ] * outputCount + j ];

                    double interpolated = low + (high - low) * fp[ 0 ];

                    // Blended samples lie in 0..1, so the value is mapped from [0,1] onto this
                    // output's Decode pair and then clamped to its Range pair.
                    output[ j ] = GraphicsMath.Interpolate(interpolated, 0, 1.0, decode[2 * j], decode[2 * j + 1]);

                    output[ j ] = output[ j ] > range[2 * j + 1] ? range[2 * j + 1] : output[ j ] < range[2 * j] ? range[2 * j] : output[ j ];
                }
                else if (inputCount == 2)
                {
                    // Bilinear case: os1 is the stride of the second input, one full row of
                    // size[0] points. a and b share the lower second index, c and d the upper one;
                    // the blend runs along the first input, then along the second.
                    int os0 = outputCount, os1 = os0 * size[ 0 ];

                    double a = sampleTable[ ii[ 0 ] * os0 + ii[ 1 ] * os1 + j ];

                    double b = sampleTable[ jj[ 0 ] * os0 + ii[ 1 ] * os1 + j ];

                    double c = sampleTable[ ii[ 0 ] * os0 + jj[ 1 ] * os1 + j ];

                    double d = sampleTable[ jj[ 0 ] * os0 + jj[ 1 ] * os1 + j ];

                    double ab = a + (b - a) * fp[ 0 ];

                    double cd = c + (d - c) * fp[ 0 ];

                    double interpolated = ab + (cd - ab) * fp[ 1 ];

                    output[ j ] = GraphicsMath.Interpolate(interpolated, 0, 1.0, decode[2 * j], decode[2 * j + 1]);

                    output[ j ] = output[ j ] > range[2 * j + 1] ? range[2 * j + 1] : output[ j ] < range[2 * j] ? range[2 * j] : output[ j ];
                }
                else
                {
                    // Three or more inputs use a recursive multilinear blend that starts at the
                    // last dimension, with j as the starting offset.
                    double interpolated = Interpolate(sampleTable, op, ii, jj, fp, inputCount - 1, j);

                    output[ j ] = GraphicsMath.Interpolate(interpolated, 0, 1.0, decode[2 * j], decode[2 * j + 1]);

                    output[ j ] = output[ j ] > range[2 * j + 1] ? range[2 * j + 1] : output[ j ] < range[2 * j] ? range[2 * j] : output[ j ];
                }
            }

            return output;
        }

        /// <summary>
        /// Blends along one dimension. a and b add this dimension's floor and ceiling positions to
        /// the running offset; at dimension 0 they are sample indices, otherwise each is passed
        /// down so the lower dimensions are blended first. For n inputs this reads 2^n samples.
        /// </summary>
        private double Interpolate(double[] samples, int[] strides, int[] floorIndices, int[] ceilingIndices, double[] fractions, int dimension, int offset)
        {
            int a = floorIndices[ dimension ] * strides[ dimension ] + offset;

            int b = ceilingIndices[ dimension ] * strides[ dimension ] + offset;

            double c, d;

            if (dimension == 0)
            {
                c = samples[ a ];

                d = samples[ b ];
            }
            else
            {
                c = Interpolate(samples, strides, floorIndices, ceilingIndices, fractions, dimension - 1, a);

                d = Interpolate(samples, strides, floorIndices, ceilingIndices, fractions, dimension - 1, b);
            }

            return c + (d - c) * fractions[ dimension ];
        }

        private void LoadSamples()
        {
            int i = 0;

            PdfCosStream pdfCosStream = CosDictionary as PdfCosStream;

            int outputCount = this.OutputCount;

            int inputCount = this.InputCount;

            int[] size = Size;

            #region Get total sample table size

            // Validates before allocating: Size must cover every input, and no dimension may be
            // zero or negative.
            if (size == null || size.Length < inputCount || outputCount < 0)
            {
                throw new InvalidDataException("The sample table dimensions are invalid.");
            }

            // The total entry count is outputs times the product of sizes. It is kept in a long
            // and checked after each multiply so the array length fits in an int. Example: 3
            // outputs and size [256,256] give 196608.
            long totalCount = outputCount;

            for (i = 0; i < inputCount; i++)
            {
                if (size[ i ] <= 0)
                {
                    throw new InvalidDataException("The sample table dimensions are invalid.");
                }

                totalCount *= size[ i ];

                if (totalCount > int.MaxValue)
                {
                    throw new InvalidDataException("The sample table is too large.");
                }
            }

            // From here on outputCount holds the total sample count, not the number of outputs.
            outputCount = (int)totalCount;

            #endregion

            int bitsPerSample = BitsPerSample;

            double sample = 0;

            sampleTable = new double[outputCount];

            // Samples come from the decoded stream, and the bit reader wraps that same stream.
            var stream = pdfCosStream.DecodedStream;

            var bitReader = new BitStreamReader(stream);

            for (i = 0; i < outputCount; i++)
            {
                // Each sample is scaled to 0..1 by dividing by 2^bits - 1, and 1-bit values are
                // already 0 or 1. Widths of 8 bits and above read whole bytes, most significant
                // first, straight from the stream. Any other width matches no case, and sample
                // stays 0 throughout.
                switch (bitsPerSample)
                {
                    case 1:
                        sample = bitReader.ReadBits(1);
                        break;

                    case 2:
                        sample = bitReader.ReadBits(2) / 3d;
                        break;

                    case 4:
                        sample = bitReader.ReadBits(4) / 15d;
                        break;

                    case 8:
                        sample = stream.ReadByte() / 255d;
                        break;

                    case 12:
                        sample = bitReader.ReadBits(12) / 4095d;
                        break;

                    case 16:
                        sample = ((uint)((stream.ReadByte() << 8) | stream.ReadByte())) / 65535d;
                        break;

                    case 24:
                        sample = ((uint)((stream.ReadByte() << 16) | (stream.ReadByte() << 8) | stream.ReadByte())) / 16777215d;
                        break;

                    case 32:
                        // The uint cast turns the negative int produced by a set top bit into its
                        // unsigned value, so the result stays in 0..1.
                        sample = ((uint)((stream.ReadByte() << 24) | (stream.ReadByte() << 16) | (stream.ReadByte() << 8) | stream.ReadByte())) / 4294967295d;
                        break;
                }

                sampleTable[ i ] = sample;
            }
        }

        internal override void ConvertToGray(PdfColorSpace colorSpace)
        {
            // Only RGB functions with a six-value Range are converted; all others are left
            // unchanged.
            if (colorSpace.Type == PdfColorSpaceType.Rgb)

            {
                double[] rgbRange = Range;

                if (rgbRange.Length == 6)
                {
                    double[] grayRange = new double[2];

                    // Each gray bound is a weighted sum of the red, green and blue bounds, with
                    // weights 0.2126, 0.7152 and 0.0722 that add up to 1.
                    grayRange[0] = 0.2126 * rgbRange[0] + 0.7152 * rgbRange[2] + 0.0722 * rgbRange[4];

                    grayRange[1] = 0.2126 * rgbRange[1] + 0.7152 * rgbRange[3] + 0.0722 * rgbRange[5];

                    double[] rgbDecode = Decode;

                    double[] grayDecode = null;

                    // Decode is converted only when it holds exactly three pairs; otherwise it is
                    // left as it is.
                    if (rgbDecode != null && rgbDecode.Length == 6)
                    {
                        grayDecode = new double[2];

                        grayDecode[0] = 0.2126 * rgbDecode[0] + 0.7152 * rgbDecode[2] + 0.0722 * rgbDecode[4];

                        grayDecode[1] = 0.2126 * rgbDecode[1] + 0.7152 * rgbDecode[3] + 0.0722 * rgbDecode[5];
                    }

                    // Treats the table as Size[0] points of three bytes each, one byte per RGB
                    // output.
                    int sampleCount = Size[ 0 ];

                    byte[] graySamples = null;

                    byte[] rgbSamples = Samples;

                    // Only 8-bit samples are converted; for other widths graySamples stays null
                    // and nothing below changes.
                    if (BitsPerSample == 8)
                    {
                        graySamples = new byte[sampleCount];

                        for (int i = 0; i < sampleCount; i++)
                        {
                            // The weighted sum is truncated to a byte. Example: RGB 255, 0, 0
                            // gives 54.213, stored as 54.
                            graySamples[ i ] = (byte)(0.2126 * rgbSamples[ 3 * i ] + 0.7152 * rgbSamples[ 3 * i + 1 ] + 0.0722 * rgbSamples[ 3 * i + 2 ]);
                        }
                    }

                    // Range and Decode are replaced only together with the samples, so all three
                    // describe a single output.
                    if (graySamples != null)
                    {
                        Samples = graySamples;

                        Range = grayRange;

                        if (grayDecode != null)
                        {
                            Decode = grayDecode;
                        }
                    }
                }
            }
        }
    }
}
