using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a CalGray color space.
    /// </summary>
    public class PdfCalGrayColorSpace : PdfColorSpace
    {
        internal PdfCalGrayColorSpace(PdfCosArray cosArray) : base(cosArray)
        {
            // Wraps an existing array as is, without adding the default entries or the dictionary.
            type = PdfColorSpaceType.CalGray;
        }

        /// <summary>
        /// Initializes a new instance of the PdfCalGrayColorSpace class.
        /// </summary>
        public PdfCalGrayColorSpace()
            : base(new PdfCosArray())
        {
            CosArray.Add(PdfNames.CalGray);

            // Element 1 must be a dictionary; WhitePoint, BlackPoint and Gamma all cast
            // CosArray[1] to one.
            CosArray.Add(new PdfCosDictionary());
            // A WhitePoint is always set here because the setter rejects null, so the getter is
            // not null for spaces built with this constructor.
            WhitePoint = new double[] { 0.9505, 1.0000, 1.0890 };
            Gamma = 1;
            type = PdfColorSpaceType.CalGray;
        }
        #region //Internal

        /// <summary>
        /// 256 packed ARGB entries with equal R, G and B, indexed by gray value times 255, rounded.
        /// </summary>
        private static uint[] GrayTable = new uint[]
        {
             0xFF000000,0xFF0D0D0D,0xFF161616,0xFF1C1C1C,0xFF222222,0xFF262626,0xFF2A2A2A,0xFF2E2E2E,
             0xFF323232,0xFF353535,0xFF383838,0xFF3B3B3B,0xFF3D3D3D,0xFF404040,0xFF424242,0xFF454545,
             0xFF474747,0xFF494949,0xFF4B4B4B,0xFF4D4D4D,0xFF4F4F4F,0xFF515151,0xFF535353,0xFF555555,
             0xFF565656,0xFF585858,0xFF5A5A5A,0xFF5C5C5C,0xFF5D5D5D,0xFF5F5F5F,0xFF606060,0xFF626262,
             0xFF636363,0xFF656565,0xFF666666,0xFF686868,0xFF696969,0xFF6A6A6A,0xFF6C6C6C,0xFF6D6D6D,
             0xFF6E6E6E,0xFF707070,0xFF717171,0xFF727272,0xFF737373,0xFF757575,0xFF767676,0xFF777777,
             0xFF787878,0xFF797979,0xFF7A7A7A,0xFF7C7C7C,0xFF7D7D7D,0xFF7E7E7E,0xFF7F7F7F,0xFF808080,
             0xFF818181,0xFF828282,0xFF838383,0xFF848484,0xFF858585,0xFF868686,0xFF878787,0xFF888888,
             0xFF898989,0xFF8A8A8A,0xFF8B8B8B,0xFF8C8C8C,0xFF8D8D8D,0xFF8E8E8E,0xFF8F8F8F,0xFF909090,
             0xFF919191,0xFF929292,0xFF939393,0xFF949494,0xFF949494,0xFF959595,0xFF969696,0xFF979797,
             0xFF989898,0xFF999999,0xFF9A9A9A,0xFF9B9B9B,0xFF9B9B9B,0xFF9C9C9C,0xFF9D9D9D,0xFF9E9E9E,
             0xFF9F9F9F,0xFF9F9F9F,0xFFA0A0A0,0xFFA1A1A1,0xFFA2A2A2,0xFFA3A3A3,0xFFA3A3A3,0xFFA4A4A4,
             0xFFA5A5A5,0xFFA6A6A6,0xFFA7A7A7,0xFFA7A7A7,0xFFA8A8A8,0xFFA9A9A9,0xFFAAAAAA,0xFFAAAAAA,
             0xFFABABAB,0xFFACACAC,0xFFADADAD,0xFFADADAD,0xFFAEAEAE,0xFFAFAFAF,0xFFAFAFAF,0xFFB0B0B0,
             0xFFB1B1B1,0xFFB2B2B2,0xFFB2B2B2,0xFFB3B3B3,0xFFB4B4B4,0xFFB4B4B4,0xFFB5B5B5,0xFFB6B6B6,
             0xFFB6B6B6,0xFFB7B7B7,0xFFB8B8B8,0xFFB9B9B9,0xFFB9B9B9,0xFFBABABA,0xFFBBBBBB,0xFFBBBBBB,
             0xFFBCBCBC,0xFFBDBDBD,0xFFBDBDBD,0xFFBEBEBE,0xFFBEBEBE,0xFFBFBFBF,0xFFC0C0C0,0xFFC0C0C0,
             0xFFC1C1C1,0xFFC2C2C2,0xFFC2C2C2,0xFFC3C3C3,0xFFC4C4C4,0xFFC4C4C4,0xFFC5C5C5,0xFFC5C5C5,
             0xFFC6C6C6,0xFFC7C7C7,0xFFC7C7C7,0xFFC8C8C8,0xFFC8C8C8,0xFFC9C9C9,0xFFCACACA,0xFFCACACA,
             0xFFCBCBCB,0xFFCBCBCB,0xFFCCCCCC,0xFFCDCDCD,0xFFCDCDCD,0xFFCECECE,0xFFCECECE,0xFFCFCFCF,
             0xFFD0D0D0,0xFFD0D0D0,0xFFD1D1D1,0xFFD1D1D1,0xFFD2D2D2,0xFFD2D2D2,0xFFD3D3D3,0xFFD4D4D4,
             0xFFD4D4D4,0xFFD5D5D5,0xFFD5D5D5,0xFFD6D6D6,0xFFD6D6D6,0xFFD7D7D7,0xFFD7D7D7,0xFFD8D8D8,
             0xFFD8D8D8,0xFFD9D9D9,0xFFDADADA,0xFFDADADA,0xFFDBDBDB,0xFFDBDBDB,0xFFDCDCDC,0xFFDCDCDC,
             0xFFDDDDDD,0xFFDDDDDD,0xFFDEDEDE,0xFFDEDEDE,0xFFDFDFDF,0xFFDFDFDF,0xFFE0E0E0,0xFFE0E0E0,
             0xFFE1E1E1,0xFFE2E2E2,0xFFE2E2E2,0xFFE3E3E3,0xFFE3E3E3,0xFFE4E4E4,0xFFE4E4E4,0xFFE5E5E5,
             0xFFE5E5E5,0xFFE6E6E6,0xFFE6E6E6,0xFFE7E7E7,0xFFE7E7E7,0xFFE8E8E8,0xFFE8E8E8,0xFFE9E9E9,
             0xFFE9E9E9,0xFFEAEAEA,0xFFEAEAEA,0xFFEBEBEB,0xFFEBEBEB,0xFFECECEC,0xFFECECEC,0xFFEDEDED,
             0xFFEDEDED,0xFFEEEEEE,0xFFEEEEEE,0xFFEEEEEE,0xFFEFEFEF,0xFFEFEFEF,0xFFF0F0F0,0xFFF0F0F0,
             0xFFF1F1F1,0xFFF1F1F1,0xFFF2F2F2,0xFFF2F2F2,0xFFF3F3F3,0xFFF3F3F3,0xFFF4F4F4,0xFFF4F4F4,
             0xFFF5F5F5,0xFFF5F5F5,0xFFF6F6F6,0xFFF6F6F6,0xFFF6F6F6,0xFFF7F7F7,0xFFF7F7F7,0xFFF8F8F8,
             0xFFF8F8F8,0xFFF9F9F9,0xFFF9F9F9,0xFFFAFAFA,0xFFFAFAFA,0xFFFBFBFB,0xFFFBFBFB,0xFFFBFBFB,
             0xFFFCFCFC,0xFFFCFCFC,0xFFFDFDFD,0xFFFDFDFD,0xFFFEFEFE,0xFFFEFEFE,0xFFFFFFFF,0xFFFFFFFF
        };

        #endregion

        internal PdfCosArray CosArray
        {
            get { return CosColorSpace as PdfCosArray; }
        }

        /// <summary>
        /// Gets or sets the WhitePoint of the color space.  If the color space is not set, an exception is thrown.
        /// </summary>
        /// <remarks>
        /// The WhitePoint must contain 3 elements.
        /// </remarks>
        public double[] WhitePoint
        {
            get
            {
                double[] array = null;

                // Returns null when the dictionary has no WhitePoint array.
                var cosArray = ((CosArray[1] as PdfCosDictionary)[PdfNames.WhitePoint] as PdfCosArray);

                if (cosArray != null)
                {
                    array = cosArray.GetDoubleArray();
                }

                return array;
            }
            set
            {
                if (value == null || value.Length != 3)
                {
                    throw new ArgumentOutOfRangeException("WhitePoint", "WhitePoint array must have 3 elements.");
                }

                (CosArray[1] as PdfCosDictionary)[PdfNames.WhitePoint] = new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Gets or sets the BlackPoint of the color space.  If the color space is not set, an exception is thrown.
        /// </summary>
        /// <remarks>
        /// The BlackPoint must contain 3 elements.
        /// </remarks>
        public double[] BlackPoint
        {
            get
            {
                double[] array = null;

                var cosArray = ((CosArray[1] as PdfCosDictionary)[PdfNames.BlackPoint] as PdfCosArray);

                if (cosArray != null)
                {
                    array = cosArray.GetDoubleArray();
                }

                return array;
            }
            set
            {
                // Unlike WhitePoint, null is accepted here and clears the BlackPoint entry.
                if (value != null && value.Length != 3)
                {
                    throw new ArgumentOutOfRangeException("BlackPoint", "BlackPoint array must have 3 elements.");
                }

                var dictionary = CosArray[1] as PdfCosDictionary;

                if (value != null)
                {
                    dictionary[PdfNames.BlackPoint] = new PdfCosArray(value);
                }
                else
                {
                    dictionary[PdfNames.BlackPoint] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Gamma value of the color space.  If the color space is not set, an exception is thrown.
        /// </summary>
        /// <remarks>
        /// The Gamma value is defaulted to 1.  Edit this dictionary entry to apply a Gamma adjustment to the image color data.
        /// </remarks>
        public double Gamma
        {
            // Falls back to 1.0 when the dictionary has no Gamma entry.
            get { return (CosArray[1] as PdfCosDictionary).GetNumber("/Gamma", 1.0); }
            set { (CosArray[1] as PdfCosDictionary)[PdfNames.Gamma] = new PdfCosNumber(value); }
        }


        /// <summary>
        /// Gets the number of color components required to convert color to RGB.
        /// </summary>
        public override int ColorComponentCount
        {
            get { return 1; }
        }

        internal override PdfColorSpaceType DeviceType
        {
            get { return PdfColorSpaceType.Gray; }
        }

        /// <summary>
        /// Converts the color components to Red-Green-Blue components.
        /// </summary>
        /// <param name="color">Array of color component values.</param>
        /// <param name="colorOffset">The offset of the color component in the array to convert.</param>
        /// <param name="rgb">Array with 3 elements that will contain RGB values (Red, Green, and Blue).</param>
        /// <param name="rgbOffset">The offset in the RGB array to store the components.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // The component at color[colorOffset] is read. Adding 0.5 rounds, so for example 0.5
            // gives index 128. The clamps keep the index within the table.
            int valueIndex = (int)(color[colorOffset] * 255d + 0.5);

            if (valueIndex > 255)
            {
                valueIndex = 255;
            }

            if (valueIndex < 0)
            {
                valueIndex = 0;
            }

            // Each byte is taken from the packed entry; the alpha byte is ignored.
            rgb[rgbOffset] = (byte)((GrayTable[valueIndex] >> 16) & 0xFF);
            rgb[rgbOffset + 1] = (byte)((GrayTable[valueIndex] >> 8) & 0xFF);
            rgb[rgbOffset + 2] = (byte)(GrayTable[valueIndex] & 0xFF);
        }

        internal override void ConvertToDevice(double[] componentValues, int componentOffset, double[] output, int outputOffset)
        {
            int valueIndex = (int)(componentValues[componentOffset] * 255d + 0.5);

            if (valueIndex > 255)
            {
                valueIndex = 255;
            }

            if (valueIndex < 0)
            {
                valueIndex = 0;
            }

            // The average of the three channels is scaled back to 0 to 1. The channels are equal,
            // so this is one channel divided by 255.
            output[outputOffset] = (((PdfCalGrayColorSpace.GrayTable[valueIndex] >> 16) & 0xFF)
                                     + ((PdfCalGrayColorSpace.GrayTable[valueIndex] >> 8) & 0xFF)
                                     + (PdfCalGrayColorSpace.GrayTable[valueIndex] & 0xFF)) / 3 / 255d;
        }

        internal override PdfColor CreateColor(double[] componentValue)
        {
            // The Gray setter throws when componentValue[0] is outside 0 to 1.
            return new PdfCalGrayColor(this) { Gray = componentValue[0] };
        }
    }
}
