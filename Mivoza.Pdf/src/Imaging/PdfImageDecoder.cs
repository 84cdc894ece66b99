/*
 * Turns a PDF image object into a PdfVisualImage. Decode reads the image dictionary and runs the
 * stream through its filter chain or a JPEG fast path. It then normalises the samples: it infers
 * JPX colour spaces, folds DeviceN into gray or RGB, splits embedded alpha, applies Decode arrays,
 * inverts image masks, and recurses once to decode a Mask or SMask. When the context asks for
 * next-gen output, ConvertForNextGen rewrites strip 0 into 8-bit RGB, RGBA or palette form and
 * merges the mask into the alpha byte. The conversion helpers replace strip 0 and return the image
 * they were given.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using System.ComponentModel;
using Mivoza.Pdf.Core.Filters;

using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Imaging
{
    /// <summary>
    /// Defines internal methods used to decode PDF Image Objects.
    /// 用于解码PDF Image Objects的定义内部方法。
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfImageDecoder
    {
        /// <summary>
        /// Initializes a new instance of a PdfImageDecoder class.
        ///初始化PdfImageDecoder类的新实例。
        /// </summary>
        public PdfImageDecoder()
        {

        }

        /// <summary>
        /// Plain decoding: JPEG and JPEG 2000 data are decoded to samples, masks are not decoded,
        /// and with no context none of the next-gen conversion runs.
        /// </summary>
        internal static PdfVisualImage DecodeImage(PdfCosStream imageObject)
        {
            return Decode(imageObject,
                decodeJpeg: true, decodeMask: false, isMask: false, context: null);
        }

        /// <summary>
        /// Decodes PDF Image Object into a visual image.
        /// 解码PDF中的图像对象为可视图像。
        /// </summary>
        /// <param name="imageObject">The PDF image object to decode.
        /// 要解码的PDF图像对象。</param>
        /// <param name="decodeJpeg">Whether to decode JPEG and JPEG2000 encoded images.
        /// 是否解码JPEG和JPEG2000编码的图像。</param>
        /// <param name="decodeMask">Whether to decode SMask object.
        /// 是否解码SMask对象。</param>
        /// <param name="isMask">Whether the imageObject is mask itself.
        /// 图像对象是否是本身的掩码。</param>
        /// <param name="context">PdfImageDecoderContext instance defines how to decode the image.
        /// PdfImageDecoderContext实例定义如何解码图像。</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static PdfVisualImage Decode(PdfCosStream imageObject, bool decodeJpeg, bool decodeMask, bool isMask, PdfImageDecoderContext context)
        {
            // The BGRA and row-alignment flags only count when the context also asks for next-gen
            // output; Force32BitImages is read on its own. With a null context all four are false,
            // so the image is returned without next-gen conversion.
            bool outputForNextGen = context != null && context.DecodeForNextGenEngine;
            bool decodeToBgra = (context != null && context.DecodeToBgra) ? outputForNextGen : false;
            bool alignStrideTo4Bytes = (context != null && context.AlignStrideTo4Bytes) ? outputForNextGen : false;
            bool force32BitImages = context != null && context.Force32BitImages;

            // Width and Height default to 0 and BitsPerComponent to 8 when absent. Width and
            // height are passed by reference to DecodeStream later, so the filter chain may still
            // change them.
            int width = imageObject.GetInt(PdfNames.Width, 0);
            int height = imageObject.GetInt(PdfNames.Height, 0);
            int bitsPerComponent = imageObject.GetInt(PdfNames.BitsPerComponent, 8);
            int colorComponentCount = 0;
            bool isImageMask = imageObject.GetKeyValueAsBool(PdfNames.ImageMask, false);

            // An image mask is always one bit per sample with one component, whatever the
            // dictionary says. Its ColorSpace entry is ignored below, so colorSpace stays null for
            // masks.
            if (isImageMask)
            {
                bitsPerComponent = 1;
                colorComponentCount = 1;
            }

            PdfColorSpace colorSpace = null;

            // For other images the component count comes from the colour space. With no ColorSpace
            // entry it stays 0 until the JPX inference below may set it.
            if (imageObject[PdfNames.ColorSpace] != null && !isImageMask)
            {
                colorSpace = PdfColorSpace.CreateFromCosColorSpace(imageObject[PdfNames.ColorSpace]);
                colorComponentCount = colorSpace.ColorComponentCount;
            }

            // Built from the dictionary alone before any data is decoded. It is rebuilt after the
            // JPX branch, because that branch may change the colour space or component count, or
            // remove the Decode entry.
            double[] decode = GetDecodeArray(imageObject, colorSpace, colorComponentCount, bitsPerComponent);
            // Non-null only when Mask is an array (colour-key masking). A Mask stream is handled
            // by the decodeMask branch instead.
            int[] chromaKeyMask = GetChromaKeyMask(imageObject, colorComponentCount);
            PdfVisualImageFormat imageFormat = PdfVisualImageFormat.Raw;
            PdfImageStream imageStream = null;
            PdfBlockStream alphaChannel = null;
            // The filter is matched by substring on its string form, so DCT or JPX anywhere in the
            // Filter entry sets these flags.
            string filter = imageObject.GetKeyValueAsString(PdfNames.Filter, "");
            bool containsDCT = filter.IndexOf("/DCT") != -1;
            bool containsJPX = filter.IndexOf("/JPX") != -1;
            int smaskInData = 0;

            // SMaskInData is only read for JPX data. A non-zero value adds one extra channel to
            // the stride computed below.
            if (containsJPX)
            {
                smaskInData = imageObject.GetInt("/SMaskInData", 0);
            }

            // When JPEG decoding is not requested, the format marks the data as still compressed.
            // The Raw-only post-processing further down is then skipped for it.
            if (!decodeJpeg)
            {
                if (containsDCT)
                {
                    imageFormat = PdfVisualImageFormat.Jpeg;
                }
                else if (containsJPX)
                {
                    imageFormat = PdfVisualImageFormat.Jpeg2000;
                }
            }

            // Bytes per row, rounded up to whole bytes. Example: width 100, RGB (3 components),
            // SMaskInData 1 and 8 bits give (100 * 4 * 8 + 7) / 8 = 400. A 1-bit mask 10 pixels
            // wide gives (10 + 7) / 8 = 2.
            int strideLength = (width * (colorComponentCount + smaskInData) * bitsPerComponent + 7) / 8;

            // The product is taken as long, so width times height cannot wrap here. When it
            // reaches int.MaxValue nothing is decoded and the image is returned with a null
            // ImageStream.
            if ((long)strideLength * height < int.MaxValue)
            {
                // The fast path only accepts what CanDecodeJpegForRendering allows and always
                // yields 3-byte RGB rows, which is why the colour space is replaced with RGB. The
                // Raw post-processing in the other branch never runs for it.
                if (context != null &&
                    context.DecodeForRendering && CanDecodeJpegForRendering(imageObject))// used to speed up embedded image rendering in drawing/documents.
                {
                    imageStream = DecodeJpegForRendering(imageObject, width, height);

                    colorSpace = new PdfRgbColorSpace();
                }
                else
                {
                    // The sizes stored on the result are the ones the filter chain reports back
                    // through width and height, not necessarily the dictionary's.
                    imageStream = DecodeStream(imageObject, strideLength, decodeJpeg, smaskInData == 0, ref width, ref height);

                    if (imageStream != null)
                    {
                        // An empty decode result is treated the same as no data, so every later
                        // step sees null.
                        if (imageStream.Length == 0)
                        {
                            imageStream = null;
                        }
                    }

                    if (imageStream != null && containsJPX)
                    {
                        // A JPX image without a ColorSpace takes one from the decoded byte count:
                        // width*height bytes means gray, three times that means RGB, four times
                        // means CMYK. Example: 10x10 with 300 bytes becomes RGB with 3 components.
                        // The Decode entry is removed from the dictionary itself, so the rebuilt
                        // decode array falls back to the defaults for the inferred space.
                        if (colorSpace == null)
                        {
                            if (imageStream.Length == width * height)
                            {
                                colorSpace = new PdfGrayColorSpace();

                                imageObject[PdfNames.Decode] = null;

                                colorComponentCount = 1;
                            }

                            if (imageStream.Length == width * height * 3)
                            {
                                colorSpace = new PdfRgbColorSpace();

                                imageObject[PdfNames.Decode] = null;

                                colorComponentCount = 3;
                            }

                            if (imageStream.Length == width * height * 4)
                            {
                                colorSpace = new PdfCmykColorSpace();

                                imageObject[PdfNames.Decode] = null;

                                colorComponentCount = 4;
                            }
                        }

                        // DeviceN JPX data is folded into a plain space so later steps only meet
                        // gray or RGB. One component becomes gray through a lookup table; more
                        // components become 3-byte RGB.
                        if (colorSpace != null && colorSpace.Type == PdfColorSpaceType.DeviceN)
                        {
                            PdfDeviceNColorSpace deviceN = colorSpace as PdfDeviceNColorSpace;
                            int numberOfComponents = deviceN.ColorComponentCount;
                            byte[] rgb = new byte[3];
                            double[] component = null;

                            if (numberOfComponents == 1)
                            {
                                // Each of the 256 levels is sent through the DeviceN conversion
                                // and the three RGB bytes are averaged with rounding. Example: a
                                // level that maps to (255, 0, 0) stores (255 / 3 + .5) cast to
                                // byte, which is 85.
                                byte[] grayLut = new byte[256];
                                component = new double[1];

                                for (int i = 0; i < grayLut.Length; i++)
                                {
                                    component[0] = i / 255.0;

                                    deviceN.ConvertToRgb(component, 0, rgb, 0);

                                    grayLut[i] = (byte)((rgb[0] + rgb[1] + rgb[2]) / 3d + .5);
                                }

                                // The loop runs once per byte of the stream, reading each byte
                                // with Peek and writing its table value back with WriteByte, so
                                // the data is remapped in place.
                                imageStream.Position = 0;

                                for (int i = 0; i < imageStream.Length; i++)
                                {
                                    imageStream.WriteByte(grayLut[imageStream.Peek()]);
                                }

                                colorSpace = new PdfGrayColorSpace();
                            }
                            else
                            {
                                // Reads whole pixels of numberOfComponents bytes and scales each
                                // byte to 0..1. The converted 3-byte RGB pixel is written into a
                                // new stream. A trailing partial pixel ends the loop and is
                                // dropped.
                                PdfImageStream rgbImageStream = new PdfImageStream(width * 3, height);

                                imageStream.Position = 0;

                                byte[] data = new byte[numberOfComponents];
                                component = new double[numberOfComponents];
                                int read = imageStream.Read(data, 0, numberOfComponents);

                                while (read == numberOfComponents)
                                {
                                    for (int i = 0; i < numberOfComponents; i++)
                                    {
                                        component[i] = data[i] / 255.0;
                                    }

                                    deviceN.ConvertToRgb(component, 0, rgb, 0);

                                    rgbImageStream.Write(rgb, 0, 3);

                                    read = imageStream.Read(data, 0, numberOfComponents);
                                }

                                // From here the image is RGB, so the RGB alpha-splitting step
                                // below can apply to it.
                                imageStream = rgbImageStream;

                                colorSpace = new PdfRgbColorSpace();
                            }
                        }

                        // Lab is left alone. For RGB, or ICC-based with an RGB alternate, a
                        // decoded length of exactly four bytes per pixel means the JPX data
                        // carried a fourth channel with the colour.
                        if (colorSpace != null && colorSpace.Type != PdfColorSpaceType.Lab)
                        {
                            if (colorSpace.Type == PdfColorSpaceType.IccBased ||
                                colorSpace.Type == PdfColorSpaceType.Rgb)
                            {
                                bool change = true;
                                PdfIccColorSpace iccBasedColorSpace = colorSpace as PdfIccColorSpace;

                                if (iccBasedColorSpace != null)
                                {
                                    change = iccBasedColorSpace.AlternateColorSpace.Type == PdfColorSpaceType.Rgb;
                                }

                                if (change)
                                {
                                    int rgbaLength = width * height * 4;

                                    if (imageStream.Length == rgbaLength)
                                    {
                                        // For next-gen output the 4-byte pixels are kept. Unless
                                        // SMaskInData is 1, the fourth byte is forced to 255 in
                                        // every strip so it reads as opaque.
                                        if (outputForNextGen)
                                        {
                                            if (smaskInData != 1)
                                            {
                                                byte[][] newStrips = imageStream.Strips;

                                                for (int j = 0; j < newStrips.Length; j++)
                                                {
                                                    for (int i = 0; i < newStrips[j].Length; i += 4)
                                                    {
                                                        newStrips[j][i + 3] = 255;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Otherwise the pixels are split. The first three
                                            // bytes go to a new RGB stream whose stride no longer
                                            // counts the extra channel (width 100 gives 300), and
                                            // the fourth byte goes to alphaChannel. The alpha is
                                            // kept as a mask only when SMaskInData is 1.
                                            strideLength = (width * colorComponentCount * bitsPerComponent + 7) / 8;
                                            PdfImageStream newImageStream = new PdfImageStream(strideLength, height);

                                            alphaChannel = new PdfBlockStream();

                                            byte[] singleRgba = new byte[4];

                                            for (int i = 0; i < rgbaLength; i += 4)
                                            {
                                                imageStream.Read(singleRgba, 0, 4);

                                                newImageStream.Write(singleRgba, 0, 3);

                                                alphaChannel.WriteByte(singleRgba[3]);
                                            }

                                            // Both streams are rewound so later readers start at
                                            // the first pixel.
                                            alphaChannel.Position = 0;
                                            newImageStream.Position = 0;

                                            imageStream = newImageStream;

                                            if (smaskInData != 1)
                                            {
                                                alphaChannel = null;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Rebuilt because the JPX branch may have changed colorSpace or
                        // colorComponentCount, or removed the Decode entry.
                        decode = GetDecodeArray(imageObject, colorSpace, colorComponentCount, bitsPerComponent);
                    }

                    // Sample post-processing runs only on decoded raw samples. Data still marked
                    // Jpeg or Jpeg2000 passes through untouched.
                    if (imageFormat == PdfVisualImageFormat.Raw && imageStream != null)
                    {
                        // A stream without strips is copied into a strip-backed PdfImageStream of
                        // height rows of strideLength bytes. The steps below and ConvertForNextGen
                        // index Strips directly.
                        if (imageStream.Strips == null)
                        {
                            PdfImageStream fastImageStream = new PdfImageStream(strideLength, height);

                            byte[] data = new byte[height * strideLength];

                            int read = imageStream.Read(data, 0, data.Length);

                            fastImageStream.Write(data, 0, data.Length);

                            imageStream = fastImageStream;

                            imageStream.Position = 0;
                        }

                        // When a gray image arrives with three bytes per expected sample, each
                        // triplet is averaged with truncation. Example: (10, 20, 31) becomes 61 /
                        // 3 = 20.
                        if (imageStream.Length == height * strideLength * 3 && colorSpace != null &&
                            colorSpace.Type == PdfColorSpaceType.Gray)
                        {
                            imageStream.Position = 0;

                            PdfImageStream grayStream = new PdfImageStream(strideLength, height);

                            byte[] data = new byte[3];

                            while (imageStream.Read(data, 0, data.Length) == data.Length)
                            {
                                grayStream.WriteByte((byte)((data[0] + data[1] + data[2]) / 3));
                            }

                            imageStream = grayStream;

                            imageStream.Position = 0;
                        }

                        // Every byte of an image mask is inverted bitwise. Under the default
                        // Decode of [0 1] a 0 sample paints, so afterwards a set bit marks a
                        // painted pixel.
                        if (isImageMask)
                        {
                            for (int j = 0; j < imageStream.Strips.Length; j++)
                            {
                                for (int i = 0; i < imageStream.Strips[j].Length; i++)
                                {
                                    imageStream.Strips[j][i] = (byte)~imageStream.Strips[j][i];
                                }
                            }
                        }

                        // Indexed samples are palette indices, so they are decoded against
                        // 0..2^bits - 1 rather than 0..1. For 8 bits that maximum is 255, and for
                        // 1 bit it is 1.
                        if (colorSpace != null && colorSpace.Type == PdfColorSpaceType.Indexed)
                        {
                            ApplyIndexedDecode(imageStream, decode, (1 << bitsPerComponent) - 1);
                        }
                        else
                        {
                            ApplyDecode(imageStream, decode, colorComponentCount);
                        }
                    }
                }
            }

            // The result carries the width and height reported by decoding, and the colour space
            // after any JPX inference or DeviceN folding.
            PdfVisualImage image = new PdfVisualImage();

            image.CosStream = imageObject;
            image.ImageFormat = imageFormat;
            image.ImageStream = imageStream;
            image.BitsPerComponent = bitsPerComponent;
            image.ColorSpace = colorSpace;
            image.Width = width;
            image.Height = height;
            image.IsImageMask = isImageMask;
            image.ChromaKeyMask = chromaKeyMask;

            // A Mask entry that is a stream wins over SMask. When Mask is an array the cast yields
            // null and SMask is tried instead.
            if (decodeMask)
            {
                PdfCosStream maskObject = imageObject[PdfNames.Mask] as PdfCosStream;

                if (maskObject == null)
                {
                    maskObject = imageObject[PdfNames.SMask] as PdfCosStream;
                }

                if (maskObject != null)
                {
                    // The context is shared with the recursive call, so AlignStrideTo4Bytes is
                    // cleared while the mask decodes and restored afterwards. The mask-merging
                    // helpers index mask rows without padding.
                    if (alignStrideTo4Bytes && context != null)
                    {
                        context.AlignStrideTo4Bytes = false;
                    }

                    // isMask true keeps the mask out of the next-gen conversion, and decodeMask
                    // false stops further recursion.
                    image.Mask = Decode(maskObject, true, false, true, context);

                    if (context != null)
                    {
                        context.AlignStrideTo4Bytes = alignStrideTo4Bytes;
                    }
                }
            }

            // Alpha split off JPX data replaces any Mask or SMask decoded just above, because it
            // is assigned afterwards. It becomes an 8-bit gray mask at the image's size.
            if (alphaChannel != null)
            {
                PdfVisualImage maskImage = new PdfVisualImage();

                maskImage.CosStream = imageObject;
                maskImage.ImageStream = alphaChannel;
                maskImage.BitsPerComponent = 8;
                maskImage.ColorSpace = new PdfGrayColorSpace();
                maskImage.Width = width;
                maskImage.Height = height;

                image.Mask = maskImage;
            }

            // context is non-null here because outputForNextGen requires it. The conversion may
            // return null when the colour space or bit depth is not handled, and Decode then
            // returns null.
            if (outputForNextGen && !isMask && image.ImageStream != null)
            {
                image = ConvertForNextGen(image, decodeToBgra, context.DecodeForNextGenNativeEngine,
                    alignStrideTo4Bytes, force32BitImages);
            }

            return image;
        }

        /// <summary>
        /// Runs the image's filter chain on a clone of its raw stream, so the dictionary's own
        /// stream keeps its position. When DecodeFromCurrentPosition is set, decoding starts at the
        /// raw stream's current position instead of 0. The original stream is then moved to where
        /// decoding stopped, so a later read continues after this image.
        /// </summary>
        private static PdfImageStream DecodeStream(PdfCosStream imageObject, int strideLength, bool decodeJpeg, bool noSMaskInData,
            ref int width, ref int height)
        {
            PdfStream stream = imageObject.InternalStream.Clone();

            if (imageObject.DecodeFromCurrentPosition == false)
            {
                stream.Position = 0;
            }

            PdfCosArray filters = new PdfCosArray();
            PdfCosArray decodeParams = new PdfCosArray();

            Filter.CollectFilters(imageObject, filters, decodeParams);

            if (imageObject.DecodeFromCurrentPosition)
            {
                // The start position is copied over only after the filters are collected and just
                // before decoding begins.
                stream.Position = imageObject.InternalStream.Position;
            }

            PdfImageStream imageStream = Filter.DecodeImage(stream, filters, decodeParams, decodeJpeg, imageObject.DecodeFromCurrentPosition, 
                noSMaskInData, strideLength,
                ref width, ref height);

            if (imageObject.DecodeFromCurrentPosition)
            {
                imageObject.InternalStream.Position = stream.Position;
            }

            return imageStream;
        }

        /// <summary>
        /// Returns a 64-slot array of min/max pairs, one pair per component, so at most 32
        /// components fit; unused slots stay 0. An explicit Decode array is copied up to 2 *
        /// components entries, and a shorter one leaves the rest 0. Without one, each pair is [0
        /// 1], or [0 2^bits - 1] for Indexed, so 8-bit Indexed gives [0 255].
        /// </summary>
        private static double[] GetDecodeArray(PdfCosStream imageObject, PdfColorSpace colorSpace, int colorComponentCount, int bitsPerComponent)
        {
            double[] decode = new double[64];
            PdfCosArray decodeArray = imageObject[PdfNames.Decode] as PdfCosArray;

            if (decodeArray != null)
            {
                double[] deoode = decodeArray.GetDoubleArray();
                int count = Math.Min(colorComponentCount * 2, deoode.Length);

                for (int i = 0; i < count; i++)
                {
                    decode[i] = deoode[i];
                }
            }
            else
            {
                int factor = colorSpace != null && colorSpace.Type == PdfColorSpaceType.Indexed ?
                    (1 << bitsPerComponent) - 1 : 1;

                for (int i = 0; i < colorComponentCount * 2; i++)
                {
                    decode[i] = (i & 1) == 1 ? factor : 0;
                }
            }

            return decode;
        }

        /// <summary>
        /// Copies a colour-key Mask array into exactly 2 * components ints (a min and a max per
        /// component). Missing entries are zero-filled and extras are dropped. Returns null when
        /// Mask is absent or is not an array. Example: RGB with [0 10 0 10 0 10] keys out pixels
        /// whose channels all lie in 0..10.
        /// </summary>
        private static int[] GetChromaKeyMask(PdfCosStream imageObject, int colorComponentCount)
        {
            int[] chromaKeyMask = null;
            PdfCosArray maskArray = imageObject[PdfNames.Mask] as PdfCosArray;

            if (maskArray != null)
            {
                int[] array = maskArray.GetIntArray();
                int count = Math.Min(array.Length, colorComponentCount * 2);

                chromaKeyMask = new int[colorComponentCount * 2];

                for (int i = 0; i < count; i++)
                {
                    chromaKeyMask[i] = array[i];
                }
            }

            return chromaKeyMask;
        }

        /// <summary>
        /// The decode bounds are truncated to whole numbers and scaled by 256 as fixed point. The
        /// default decode [0 maxValue] changes nothing. For 1-bit indices any other decode inverts
        /// every byte, swapping indices 0 and 1 for all eight pixels packed in it. For wider
        /// indices each byte is remapped with decodeValue as offset and decodeFactor as slope, on
        /// the same 256 scale.
        /// </summary>
        private static void ApplyIndexedDecode(PdfImageStream imageStream, double[] decode, int maxValue)
        {
            int decodeMin = (int)decode[0] * 256;
            int decodeMax = (int)decode[1] * 256;
            int decodeValue = decodeMin;
            int decodeFactor = (decodeMax - decodeMin) / maxValue;

            if (decodeMin != 0 || decodeMax != maxValue * 256)
            {
                if (maxValue == 1)
                {
                    for (int i = 0; i < imageStream.Strips.Length; i++)
                    {
                        for (int j = 0; j < imageStream.Strips[i].Length; j++)
                        {
                            imageStream.Strips[i][j] = (byte)~imageStream.Strips[i][j];
                        }
                    }

                    return;
                }

                for (int i = 0; i < imageStream.Strips.Length; i++)
                {
                    for (int j = 0; j < imageStream.Strips[i].Length; j++)
                    {
                        imageStream.Strips[i][j] = (byte)((decodeValue + ((imageStream.Strips[i][j] << 8) * decodeFactor >> 8)) >> 8);
                    }
                }
            }
        }

        /// <summary>
        /// Converts each component's decode pair to a 0..255 base (decodeMin) and span
        /// (decodeFactor). Bytes are rewritten in place, cycling through the components, only when
        /// some pair differs from [0 1]. Example: [1 0] for gray gives base 255 and span -255, so
        /// samples are turned around from 255 downward. Results above 255 are clamped, and the
        /// stream position is restored afterwards.
        /// </summary>
        private static void ApplyDecode(PdfImageStream imageStream, double[] decode, int colorComponentCount)
        {
            int[] decodeMin = new int[32];
            int[] decodeFactor = new int[32];
            bool factorChanged = false;

            for (int i = 0; i < colorComponentCount; i++)
            {
                int decodeMax = (int)(decode[i * 2] * 255);
                int decodeRing = (int)(decode[i * 2 + 1] * 255);

                decodeMin[i] = decodeMax;
                decodeFactor[i] = decodeRing - decodeMax;

                factorChanged = factorChanged || decodeMax != 0 || decodeRing != 255;
            }

            if (factorChanged)
            {
                int color = 0;
                long position = imageStream.Position;

                // Each outer pass covers one pixel of colorComponentCount bytes, and Peek
                // returning -1 ends the loop. Each byte is read with Peek and its decoded value
                // written back with WriteByte.
                while (imageStream.Peek() != -1)
                {
                    for (int i = 0; i < colorComponentCount; i++)
                    {
                        color = imageStream.Peek();
                        color = decodeMin[i] + GraphicsMath.MultiplyDiv255(color, decodeFactor[i]);

                        if (color > 255)
                        {
                            color = 255;
                        }

                        imageStream.WriteByte((byte)color);
                    }
                }

                imageStream.Position = position;
            }
        }

        /// <summary>
        /// Decodes the whole JPEG into a 3-byte-per-pixel buffer of the dictionary's width and
        /// height. The raw stream is rewound to 0 first, so this path ignores
        /// DecodeFromCurrentPosition.
        /// </summary>
        private static PdfImageStream DecodeJpegForRendering(PdfCosStream imageObject, int width, int height)
        {
            PdfImageStream stream = new PdfImageStream(width * 3, height);

            imageObject.InternalStream.Position = 0;

            JpegImageReader reader = new JpegImageReader(imageObject);

            reader.AddDialog = false;

            reader.Decode(imageObject.InternalStream, stream, true, false);

            return stream;
        }

        /// <summary>
        /// Accepts only the case the JPEG fast path handles. There must be exactly one filter and
        /// it must be DCTDecode; a lone name is wrapped into a one-item array so both forms are
        /// checked the same way. The image must be 8 bits per component, with a ColorSpace given
        /// directly as DeviceRGB or DeviceCMYK and no Decode array. A missing BitsPerComponent
        /// reads as 0 and fails the check.
        /// </summary>
        private static bool CanDecodeJpegForRendering(PdfCosStream imageObject)
        {
            int bitsPerComponent = imageObject.GetInt(PdfNames.BitsPerComponent, 0);
            string colorSpace = imageObject.GetKeyValueAsString(PdfNames.ColorSpace, "");
            PdfCosArray filterArray = imageObject[PdfNames.Filter] as PdfCosArray;
            PdfCosArray decodeArray = imageObject[PdfNames.Decode] as PdfCosArray;
            bool isDct = false;

            if (filterArray == null)
            {
                PdfCosName filterName = imageObject[PdfNames.Filter] as PdfCosName;

                if (filterName != null)
                {
                    filterArray = new PdfCosArray();
                    filterArray.Add(filterName);
                }
            }

            if (filterArray != null)
            {
                if (filterArray.Length == 1)
                {
                    isDct = (filterArray[0] as PdfCosName).Value == "/DCTDecode";
                }
            }

            bool defaultDecode = decodeArray == null;

            return bitsPerComponent == 8 && (colorSpace == "/DeviceRGB" || colorSpace == "/DeviceCMYK") && isDct && defaultDecode;
        }

        /// <summary>
        /// Rewrites strip 0 into the layout the next-gen engine takes. When the image has a Mask or
        /// colour key (processedMask), or 32-bit output is forced, the result is 4-byte pixels with
        /// alpha. Otherwise it is 3-byte RGB, or packed indices with an RGBA Palette of 4 bytes per
        /// entry, with rows optionally padded to 4 bytes. Unsupported bit depths or spaces return
        /// null. The mask or colour key is merged into the alpha byte at the end.
        /// </summary>
        private static PdfVisualImage ConvertForNextGen(PdfVisualImage image, bool decodeToBgra, bool nativeEngine, bool alignStrideTo4Bytes, bool force32BitImages)
        {
            int[] maskIndexed = image.ChromaKeyMask;
            bool processedMask = image.Mask != null || maskIndexed != null;
            byte[] lutTable = null;
            PdfColorSpace colorSpace = image.ColorSpace;

            // No colour space, as for an image mask or an unresolved JPX image, is treated as
            // gray.
            if (colorSpace == null)
            {
                colorSpace = new PdfGrayColorSpace();
            }

            PdfColorSpaceType colorSpaceType = colorSpace.Type;

            // Loops so nested ICC-based spaces are unwrapped until a non-ICC alternate is reached.
            while (colorSpaceType == PdfColorSpaceType.IccBased)
            {
                colorSpace = (colorSpace as PdfIccColorSpace).AlternateColorSpace;
                colorSpaceType = colorSpace.Type;
            }

            switch (colorSpaceType)
            {
                case PdfColorSpaceType.Rgb:
                case PdfColorSpaceType.CalRgb:
                    bool invalidColorDefined = false;

                    switch (image.BitsPerComponent)
                    {
                        case 8:
                            // 8-bit RGB becomes RGBA when alpha is needed or forced. Otherwise the
                            // rows are only padded, and swapped to BGR, when asked.
                            if (force32BitImages | processedMask && !invalidColorDefined)
                            {
                                image = ConvertRgbToRgba(image, decodeToBgra);
                            }
                            else if (alignStrideTo4Bytes)
                            {
                                image = AlignRgbStride(image, decodeToBgra);
                            }

                            break;
                        case 4:
                            // Depth is raised to 8 bits first. When a mask follows, the swap and
                            // padding are left to ConvertRgbToRgba, which reads tightly packed
                            // 3-byte pixels and does its own swap, so neither is applied twice.
                            image = ConvertRgb4ToRgb8(image, decodeToBgra && !processedMask, alignStrideTo4Bytes && !processedMask);

                            if (processedMask)
                            {
                                image = ConvertRgbToRgba(image, decodeToBgra);
                            }

                            break;
                        case 16:
                            // Same order as the 4-bit case, reaching 8 bits by keeping the high
                            // byte of each 16-bit sample.
                            image = ConvertRgb16ToRgb8(image, decodeToBgra && !processedMask, alignStrideTo4Bytes && !processedMask);

                            if (processedMask)
                            {
                                image = ConvertRgbToRgba(image, decodeToBgra);
                            }
                            
                            break;
                        default:
                            image = null;
                            break;
                    }

                    break;
                case PdfColorSpaceType.Cmyk:
                    // Only 8-bit CMYK is converted. It ends as RGB or, when alpha is needed or
                    // forced, as RGBA; other depths return null.
                    if (image.BitsPerComponent == 8)
                    {
                        image = ConvertCmykToRgb(image, processedMask || force32BitImages, decodeToBgra, alignStrideTo4Bytes);
                    }
                    else
                    {
                        image = null;
                    }

                    break;
                case PdfColorSpaceType.Gray:
                case PdfColorSpaceType.CalGray:
                    switch (image.BitsPerComponent)
                    {
                        case 1:
                            // Two opaque RGBA entries: black for 0 and white for 1.
                            lutTable = new byte[] { 0, 0, 0, 255, 255, 255, 255, 255 };

                            // For 1 bit, each colour-key bound that is a valid index (0 or 1)
                            // makes that entry transparent, so a key of [1 1] clears only white's
                            // alpha. The key is then cleared so the final chroma-key step does not
                            // run again.
                            if (maskIndexed != null)
                            {
                                if (maskIndexed[0] >= 0 && maskIndexed[0] <= 1)
                                {
                                    lutTable[4 * maskIndexed[0] + 3] = 0;
                                }

                                if (maskIndexed[1] >= 0 && maskIndexed[1] <= 1)
                                {
                                    lutTable[4 * maskIndexed[1] + 3] = 0;
                                }

                                maskIndexed = null;
                            }

                            // With a mask the bits are expanded to 4-byte pixels. Otherwise the
                            // packed bits stay as they are and the palette is attached.
                            if (processedMask)
                            {
                                image = ApplyPalette1Bit(image, lutTable);
                            }
                            else
                            {
                                image.Palette = lutTable;

                                if (alignStrideTo4Bytes)
                                {
                                    image = AlignIndexedStride(image);
                                }
                            }

                            break;
                        case 2:
                            // Four gray levels 85 apart. Indexes from the key's lower bound (at
                            // least 0) up to its upper bound, capped at 3, become transparent; for
                            // example [1 2] clears the 85 and 170 entries.
                            lutTable = new byte[] { 0, 0, 0, 255, 85, 85, 85, 255, 170, 170, 170, 255, 255, 255, 255, 255 };

                            if (processedMask)
                            {
                                if (maskIndexed != null)
                                {
                                    for (int i = Math.Max(maskIndexed[0], 0); i <= maskIndexed[1] && i < 4; i++)
                                    {
                                        lutTable[4 * i + 3] = 0;
                                    }

                                    maskIndexed = null;
                                }

                                image = ApplyPalette2Bit(image, lutTable);
                            }
                            else
                            {
                                image.Palette = lutTable;

                                if (alignStrideTo4Bytes)
                                {
                                    image = AlignIndexedStride(image);
                                }
                            }

                            break;
                        case 4:
                            // Sixteen gray levels 17 apart, so index 15 maps to 255. The colour
                            // key clears indexes from its lower bound up to its upper bound,
                            // capped at 15.
                            lutTable = new byte[] {
                                0, 0, 0, 255, 17, 17, 17, 255, 34, 34, 34, 255, 51, 51, 51, 255, 68, 68, 68, 255, 85, 85, 85,
                                255, 102, 102, 102, 255, 119, 119, 119, 255, 136, 136, 136, 255, 153, 153, 153, 255, 170, 170, 170,
                                255, 187, 187, 187, 255, 204, 204, 204, 255, 221, 221, 221, 255, 238, 238, 238, 255, 255, 255, 255, 255 };


                            if (processedMask)
                            {
                                if (maskIndexed != null)
                                {
                                    for (int i = Math.Max(maskIndexed[0], 0); i <= maskIndexed[1] && i < 16; i++)
                                    {
                                        lutTable[4 * i + 3] = 0;
                                    }

                                    maskIndexed = null;
                                }

                                image = ApplyPalette4Bit(image, lutTable);
                            }
                            else
                            {
                                image.Palette = lutTable;

                                if (alignStrideTo4Bytes)
                                {
                                    image = AlignIndexedStride(image);
                                }
                            }

                            break;
                        case 8:
                        case 16:
                            // 16-bit gray is cut to 8 bits by keeping the high byte. An identity
                            // RGBA table then maps each level v to (v, v, v, 255).
                            if (image.BitsPerComponent == 16)
                            {
                                image = ConvertGray16ToGray8(image, false);
                            }

                            lutTable = new byte[1024];
                            int lutIndex = 0;

                            for (int i = 0; i < 256; i++)
                            {
                                lutIndex = 4 * i;

                                lutTable[lutIndex] = lutTable[lutIndex + 1] = lutTable[lutIndex + 2] = (byte)i;

                                lutTable[lutIndex + 3] = 255;
                            }

                            if (processedMask)
                            {
                                image = ApplyPalette8Bit(image, lutTable);

                                if (maskIndexed != null)
                                {
                                    // After expansion the gray value sits in all three colour
                                    // bytes, and the key is rewritten to the six entries
                                    // ApplyChromaKeyMask reads.
                                    maskIndexed = new int[] { maskIndexed[0], maskIndexed[0], maskIndexed[0], maskIndexed[1], maskIndexed[1], maskIndexed[1] };
                                }
                            }
                            else
                            {
                                image.Palette = lutTable;

                                if (alignStrideTo4Bytes)
                                {
                                    image = AlignIndexedStride(image);
                                }
                            }

                            break;
                        default:
                            image = null;
                            break;
                    }

                    break;
                case PdfColorSpaceType.Indexed:
                    // dirtyMask records that a colour key is present. Without one the key becomes
                    // [256 256], a range no 8-bit index can fall in, so every entry stays opaque.
                    bool dirtyMask = maskIndexed != null;

                    if (maskIndexed == null)
                    {
                        maskIndexed = new int[] { 256, 256 };
                    }

                    int indexedAddress = 0;
                    PdfIndexedColorSpace indexed = colorSpace as PdfIndexedColorSpace;

                    indexed.Init();

                    byte[] rgbTable = indexed.RgbColorTable;
                    int rgbIndex = 0;
                    int colorCount = indexed.ColorCount;

                    // The colour table holds 3 bytes per colour and is spread into 4-byte RGBA
                    // entries of a 1024-byte table; entries past ColorCount stay 0. Example: with
                    // key [2 5], entries 2 to 5 get alpha 0.
                    lutTable = new byte[1024];

                    colorCount *= 4;

                    for (int i = 0; i < colorCount; i += 4)
                    {
                        Buffer.BlockCopy(rgbTable, rgbIndex, lutTable, i, 3);

                        lutTable[i + 3] = indexedAddress >= maskIndexed[0] && indexedAddress <= maskIndexed[1] ? (byte)0 : (byte)255;

                        rgbIndex += 3;
                        indexedAddress += 1;
                    }

                    // A real Mask or SMask with no key needs 4-byte output. The palette is
                    // expanded into the pixels, after an R/B swap of the table when BGRA is
                    // wanted.
                    if (processedMask && !dirtyMask)
                    {
                        if (decodeToBgra)
                        {
                            int lutLength = lutTable.Length;

                            for (int i = 0; i < lutLength; i += 4)
                            {
                                byte color = lutTable[i];

                                lutTable[i] = lutTable[i + 2];
                                lutTable[i + 2] = color;
                            }
                        }

                        switch (image.BitsPerComponent)
                        {
                            case 3:
                                break;
                            case 1:
                                image = ApplyPalette1Bit(image, lutTable);
                                break;
                            case 2:
                                image = ApplyPalette2Bit(image, lutTable);
                                break;
                            case 4:
                                image = ApplyPalette4Bit(image, lutTable);
                                break;
                            case 8:
                                image = ApplyPalette8Bit(image, lutTable);
                                break;
                        }
                    }
                    else
                    {
                        // Otherwise the colour key already lives in the palette alpha. The key and
                        // processedMask are cleared so the final mask step is skipped, and the
                        // indices stay packed with the palette attached.
                        image.ChromaKeyMask = null;
                        processedMask = false;

                        image.Palette = lutTable;

                        if (alignStrideTo4Bytes)
                        {
                            image = AlignIndexedStride(image);
                        }
                    }

                    break;
                case PdfColorSpaceType.Separation:
                    PdfSeparationColorSpace separation = colorSpace as PdfSeparationColorSpace;
                    double[] seperationDecode = new double[1];

                    // Separation tints are converted through ConvertToRgb. A 1-bit image gets a
                    // two-entry table (tint 0 and tint 1); an 8-bit image gets a 256-entry table
                    // in steps of i / 255. Alpha is set to 255 after each conversion.
                    switch (image.BitsPerComponent)
                    {
                        case 1:
                            lutTable = new byte[8];
                            seperationDecode[0] = 0;
                            separation.ConvertToRgb(seperationDecode, 0, lutTable, 0);
                            lutTable[3] = 255;
                            seperationDecode[0] = 1;
                            separation.ConvertToRgb(seperationDecode, 0, lutTable, 4);
                            lutTable[7] = 255;
                            break;
                        case 8:
                            lutTable = new byte[1024];

                            for (int i = 0; i < 256; i++)
                            {
                                seperationDecode[0] = i / 255.0;
                                separation.ConvertToRgb(seperationDecode, 0, lutTable, i * 4);
                                lutTable[i * 4 + 3] = 255;
                            }

                            break;
                    }

                    if (processedMask)
                    {
                        // With a mask, 1-bit data goes through the 1-bit expander and any other
                        // depth is treated as one byte per pixel.
                        image = image.BitsPerComponent == 1 ? ApplyPalette1Bit(image, lutTable) : ApplyPalette8Bit(image, lutTable);
                    }
                    else
                    {
                        image.Palette = lutTable;

                        if (alignStrideTo4Bytes)
                        {
                            image = AlignIndexedStride(image);
                        }
                    }
                    break;
                case PdfColorSpaceType.DeviceN:
                    PdfDeviceNColorSpace deviceN = colorSpace as PdfDeviceNColorSpace;
                    double[] deviceNDecode = new double[deviceN.ColorComponentCount];

                    lutTable = new byte[1024];

                    // A single DeviceN component works like Separation: a 256-step RGBA table that
                    // is either expanded into the pixels or attached as the palette.
                    if (deviceN.ColorComponentCount == 1)
                    {
                        for (int i = 0; i < 256; i++)
                        {
                            deviceNDecode[0] = i / 255.0;
                            deviceN.ConvertToRgb(deviceNDecode, 0, lutTable, i * 4);
                            lutTable[i * 4 + 3] = 255;
                        }

                        if (processedMask)
                        {
                            image = ApplyPalette8Bit(image, lutTable);
                        }
                        else
                        {
                            image.Palette = lutTable;

                            if (alignStrideTo4Bytes)
                            {
                                image = AlignIndexedStride(image);
                            }
                        }
                    }
                    else
                    {
                        // With more components, strip 0 is read as tightly packed pixels of
                        // deviceN.ColorComponentCount bytes each. Each pixel is converted to
                        // 3-byte RGB, or to 4-byte RGBA when there is a mask. The alpha byte is
                        // set to 255 before the conversion writes the colour bytes from the
                        // pixel's start.
                        int width = image.Width;
                        int height = image.Height;
                        byte[] deviceNBytes = (image.ImageStream as PdfImageStream).Strips[0];
                        int stride = processedMask ? 4 : 3;
                        byte[] rgba = new byte[width * height * stride];
                        int deviceNColorComponenetCount = deviceN.ColorComponentCount;

                        for (int h = 0; h < height; h++)
                        {
                            for (int w = 0; w < width; w++)
                            {
                                int index = (h * width + w) * deviceNColorComponenetCount;

                                for (int c = 0; c < deviceNColorComponenetCount; c++)
                                {
                                    deviceNDecode[c] = deviceNBytes[index + c] / 255.0;
                                }

                                rgba[(h * width + w) * stride + stride - 1] = 255;

                                deviceN.ConvertToRgb(deviceNDecode, 0, rgba, (h * width + w) * stride);
                            }
                        }

                        (image.ImageStream as PdfImageStream).Strips[0] = rgba;
                    }

                    break;
                case PdfColorSpaceType.Lab:
                    // Only 8-bit Lab is converted; other depths return null.
                    if (image.BitsPerComponent == 8)
                    {
                        image = ConvertLabToRgb(image, processedMask || force32BitImages, decodeToBgra, alignStrideTo4Bytes);
                    }
                    else
                    {
                        image = null;
                    }

                    break;
                default:
                    image = null;
                    break;
            }

            // Mask merging dispatches on the mask's depth; a mask of any other depth stays
            // attached and unmerged. Without a decoded mask, a colour key that is still set is
            // applied to the 4-byte pixels.
            if (processedMask && image != null)
            {
                if (image.Mask != null)
                {
                    switch (image.Mask.BitsPerComponent)
                    {
                        case 1:
                            image = Apply1BitMask(image, nativeEngine);
                            break;
                        case 8:
                            image = Apply8BitMask(image);
                            break;
                        case 16:
                            image = Apply16BitMask(image);
                            break;
                    }
                }
                else if (maskIndexed != null)
                {
                    image = ApplyChromaKeyMask(image, maskIndexed);
                }
            }

            return image;
        }

        /// <summary>
        /// Expands tightly packed 3-byte pixels of strip 0 into 4-byte pixels with alpha 255. Bytes
        /// 0 and 2 of each pixel are swapped when BGRA is wanted. Example: a 2x1 image of 6 bytes
        /// becomes 8 bytes. Source rows must not be padded, since the pixels are read straight
        /// through.
        /// </summary>
        private static PdfVisualImage ConvertRgbToRgba(PdfVisualImage image, bool decodeToBgra)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;
            byte[] bgr = imageStream.Strips[0];
            byte[] bgra = new byte[image.Width * image.Height * 4];

            int bgraAddress = 0;

            for (int i = 0; i < bgr.Length; i += 3)
            {
                Buffer.BlockCopy(bgr, i, bgra, bgraAddress, 3);

                bgra[bgraAddress + 3] = 255;

                bgraAddress += 4;
            }

            imageStream.Strips[0] = bgra;

            if (decodeToBgra)
            {
                for (int i = 0; i < bgra.Length; i += 4)
                {
                    byte color = bgra[i];

                    bgra[i] = bgra[i + 2];
                    bgra[i + 2] = color;
                }
            }

            return image;
        }

        /// <summary>
        /// Keeps the first, more significant byte of each big-endian 16-bit sample, so pixel bytes
        /// 12 34 56 78 9A BC (hex) become 12 56 9A. The target row may be padded to 4 bytes; for
        /// example width 5 gives 15, rounded up to 16.
        /// </summary>
        private static PdfVisualImage ConvertRgb16ToRgb8(PdfVisualImage image, bool decodeToBgra, bool alignStrideTo4Bytes)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;
            byte[] data = imageStream.Strips[0];
            int sourceStrickLength = image.Width * 6;
            int targetStrickLength = image.Width * 3;

            if (alignStrideTo4Bytes)
            {
                targetStrickLength = (targetStrickLength + 3) / 4 * 4;
            }

            byte[] newData = new byte[targetStrickLength * image.Height];

            for (int i = 0; i < image.Height; i++)
            {
                for (int j = 0; j < image.Width; j++)
                {
                    int sourceAddress = i * sourceStrickLength + 6 * j;
                    int targetAddress = i * targetStrickLength + 3 * j;

                    newData[targetAddress] = data[sourceAddress];
                    newData[targetAddress + 1] = data[sourceAddress + 2];
                    newData[targetAddress + 2] = data[sourceAddress + 4];
                }
            }

            imageStream.Strips[0] = newData;

            image.BitsPerComponent = 8;

            // The swap walks only the pixel bytes of each row and leaves the padding alone.
            if (decodeToBgra)
            {
                for (int i = 0; i < image.Height; i++)
                {
                    for (int j = 0; j < image.Width; j++)
                    {
                        int imageAddress = i * targetStrickLength + 3 * j;
                        byte color = newData[imageAddress];

                        newData[imageAddress] = newData[imageAddress + 2];
                        newData[imageAddress + 2] = color;
                    }
                }
            }

            return image;
        }

        /// <summary>
        /// Unpacks 4-bit RGB, which uses 12 bits per pixel, so two pixels share three bytes. Each
        /// source row is (width * 3 + 1) / 2 bytes; width 3 gives 5. Each nibble times 17 spreads
        /// 0..15 over 0..255 (15 * 17 = 255).
        /// </summary>
        private static PdfVisualImage ConvertRgb4ToRgb8(PdfVisualImage image, bool decodeToBgra, bool alignStrideTo4Bytes)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;
            byte[] twelveBitsBgr = imageStream.Strips[0];
            int twelveBitsRgbStrike = (image.Width * 3 + 1) / 2;
            int rgbStrutElementLength = image.Width * 3;

            if (alignStrideTo4Bytes)
            {
                rgbStrutElementLength = (rgbStrutElementLength + 3) / 4 * 4;
            }

            byte[] rgbStrike = new byte[rgbStrutElementLength * image.Height];
            int twelveBitsRgbSIndex = 0;
            bool twelveBitsMove;

            for (int i = 0; i < image.Height; i++)
            {
                twelveBitsRgbSIndex = 0;
                twelveBitsMove = false;

                for (int j = 0; j < image.Width; j++)
                {
                    byte red, green, blue;

                    // Pixels alternate between starting on a high nibble and a low nibble. An even
                    // pixel reads both nibbles of the current byte and the high nibble of the
                    // next, advancing one byte. An odd pixel reads the low nibble of the current
                    // byte and both nibbles of the next, advancing two. Both the flag and the
                    // index restart every row.
                    if (twelveBitsMove)
                    {
                        red = (byte)((twelveBitsBgr[i * twelveBitsRgbStrike + twelveBitsRgbSIndex] & 15) * 17);
                        green = (byte)(((twelveBitsBgr[i * twelveBitsRgbStrike + twelveBitsRgbSIndex + 1] >> 4) & 15) * 17);
                        blue = (byte)((twelveBitsBgr[i * twelveBitsRgbStrike + twelveBitsRgbSIndex + 1] & 15) * 17);
                        twelveBitsRgbSIndex += 1;
                    }
                    else
                    {
                        red = (byte)(((twelveBitsBgr[i * twelveBitsRgbStrike + twelveBitsRgbSIndex] >> 4) & 15) * 17);
                        green = (byte)((twelveBitsBgr[i * twelveBitsRgbStrike + twelveBitsRgbSIndex] & 15) * 17);
                        blue = (byte)(((twelveBitsBgr[i * twelveBitsRgbStrike + twelveBitsRgbSIndex + 1] >> 4) & 15) * 17);
                    }

                    twelveBitsRgbSIndex += 1;
                    twelveBitsMove = twelveBitsMove == false;


                    int index = i * rgbStrutElementLength + 3 * j;

                    rgbStrike[index] = red;
                    rgbStrike[index + 1] = green;
                    rgbStrike[index + 2] = blue;
                }
            }

            imageStream.Strips[0] = rgbStrike;

            // Stored depth now matches the 8-bit samples, so the later steps in ConvertForNextGen
            // treat the data as 8-bit RGB.
            image.BitsPerComponent = 8;

            if (decodeToBgra)
            {
                for (int i = 0; i < image.Height; i++)
                {
                    for (int j = 0; j < image.Width; j++)
                    {
                        int index = i * rgbStrutElementLength + 3 * j;
                        byte color = rgbStrike[index];

                        rgbStrike[index] = rgbStrike[index + 2];
                        rgbStrike[index + 2] = color;
                    }
                }
            }


            return image;
        }

        /// <summary>
        /// Pads 3-byte RGB rows to a multiple of 4 bytes only when they are not one already. Width
        /// 5 has its 15-byte rows copied into 16-byte rows; width 4 (12 bytes) is left alone. The
        /// BGRA swap then walks only the pixel bytes of each row.
        /// </summary>
        private static PdfVisualImage AlignRgbStride(PdfVisualImage image, bool decodeToBgra)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;
            int targetStrickLength = (image.Width * 3 + 3) / 4 * 4;
            int sourceStrickLength = image.Width * 3;

            if (targetStrickLength != sourceStrickLength)
            {
                byte[] oldData = imageStream.Strips[0];
                byte[] newData = new byte[targetStrickLength * image.Height];

                for (int i = 0; i < image.Height; i++)
                {
                    Buffer.BlockCopy(oldData, i * sourceStrickLength, newData, i * targetStrickLength, sourceStrickLength);
                }

                imageStream.Strips[0] = newData;
            }

            if (decodeToBgra)
            {
                byte[] bgra = imageStream.Strips[0];

                for (int i = 0; i < image.Height; i++)
                {
                    for (int j = 0; j < sourceStrickLength; j += 3)
                    {
                        int index = i * targetStrickLength + j;
                        byte color = bgra[index];

                        bgra[index] = bgra[index + 2];
                        bgra[index + 2] = color;
                    }
                }
            }

            return image;
        }

        /// <summary>
        /// Keeps the first byte of each 2-byte gray sample. The source index uses the 2-byte row
        /// length and the target index the possibly padded 8-bit one; the call in ConvertForNextGen
        /// always passes no padding.
        /// </summary>
        private static PdfVisualImage ConvertGray16ToGray8(PdfVisualImage image, bool alignStrideTo4Bytes)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;
            byte[] dat = imageStream.Strips[0];
            int sixteenBitsAStrideLength = image.Width * 2;
            int eightBitsAStrideLength = image.Width;

            if (alignStrideTo4Bytes)
            {
                eightBitsAStrideLength = (eightBitsAStrideLength + 3) / 4 * 4;
            }

            byte[] newAlpha = new byte[eightBitsAStrideLength * image.Height];

            for (int i = 0; i < image.Height; i++)
            {
                for (int j = 0; j < image.Width; j++)
                {
                    int eightBitsIndex = i * sixteenBitsAStrideLength + 2 * j;
                    int sixteenBitsIndex = i * eightBitsAStrideLength + j;

                    newAlpha[sixteenBitsIndex] = dat[eightBitsIndex];
                }
            }

            imageStream.Strips[0] = newAlpha;

            image.BitsPerComponent = 8;

            return image;
        }

        /// <summary>
        /// Expands 1-bit samples into 4-byte pixels copied from the palette. Source rows are padded
        /// to whole bytes and read most significant bit first. Example: width 10 has 2-byte rows,
        /// and pixel 9 is bit 6 of the second byte, (byte &gt;&gt; 6) &amp; 1. Output rows are
        /// unpadded.
        /// </summary>
        private static PdfVisualImage ApplyPalette1Bit(PdfVisualImage image, byte[] palette)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;
            byte[] imageData = imageStream.Strips[0];
            byte[] bgra = new byte[image.Width * image.Height * 4];
            int temp = (image.Width + 7) / 8;
            int state = 0;

            for (int i = 0; i < image.Height; i++)
            {
                for (int j = 0; j < image.Width; j++)
                {
                    state = (imageData[i * temp + j / 8] >> 7 - j % 8) & 0x1;

                    Buffer.BlockCopy(palette, 4 * state, bgra, 4 * (i * image.Width + j), 4);
                }
            }

            imageStream.Strips[0] = bgra;

            return image;
        }

        /// <summary>
        /// Same scheme for 2-bit samples, four per byte from the high bits down: pixel 1 of a byte
        /// is (byte &gt;&gt; 4) &amp; 3. Rows are (width + 3) / 4 bytes.
        /// </summary>
        private static PdfVisualImage ApplyPalette2Bit(PdfVisualImage image, byte[] palette)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;
            byte[] imageData = imageStream.Strips[0];
            byte[] bgr = new byte[image.Width * image.Height * 4];
            int temp = (image.Width + 3) / 4;
            int state = 0;

            for (int i = 0; i < image.Height; i++)
            {
                for (int j = 0; j < image.Width; j++)
                {
                    state = (imageData[i * temp + j / 4] >> 6 - 2 * (j % 4)) & 0x3;

                    Buffer.BlockCopy(palette, 4 * state, bgr, 4 * (i * image.Width + j), 4);
                }
            }

            imageStream.Strips[0] = bgr;

            return image;
        }

        /// <summary>
        /// Two 4-bit samples per byte: the even pixel is in the high nibble (shift 4) and the odd
        /// one in the low nibble (shift 0).
        /// </summary>
        private static PdfVisualImage ApplyPalette4Bit(PdfVisualImage image, byte[] palette)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;
            byte[] imageData = imageStream.Strips[0];
            byte[] bgr = new byte[image.Width * image.Height * 4];
            int temp = (image.Width + 1) / 2;
            int state = 0;

            for (int i = 0; i < image.Height; i++)
            {
                for (int j = 0; j < image.Width; j++)
                {
                    state = (imageData[i * temp + j / 2] >> 4 - 4 * (j % 2)) & 0xf;

                    Buffer.BlockCopy(palette, 4 * state, bgr, 4 * (i * image.Width + j), 4);
                }
            }

            imageStream.Strips[0] = bgr;

            return image;
        }

        /// <summary>
        /// One palette index per byte, each picking 4 bytes from the 1024-byte table. The whole
        /// strip is read straight through, so it must hold exactly width * height bytes without row
        /// padding.
        /// </summary>
        private static PdfVisualImage ApplyPalette8Bit(PdfVisualImage image, byte[] palette)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;
            byte[] indexedData = imageStream.Strips[0];
            byte[] bgra = new byte[image.Width * image.Height * 4];

            for (int i = 0; i < indexedData.Length; i++)
            {
                Buffer.BlockCopy(palette, 4 * indexedData[i], bgra, i * 4, 4);
            }

            imageStream.Strips[0] = bgra;

            return image;
        }

        /// <summary>
        /// Pads packed index rows to a multiple of 4 bytes. The row length depends on depth: 4-bit
        /// width 10 gives 5 bytes, padded to 8. Depths not listed leave the length 0, so nothing is
        /// copied.
        /// </summary>
        private static PdfVisualImage AlignIndexedStride(PdfVisualImage image)
        {
            int sourceStrickElementLength = 0;

            switch (image.BitsPerComponent)
            {
                case 8:
                    sourceStrickElementLength = image.Width;
                    break;
                case 4:
                    sourceStrickElementLength = (image.Width + 1) / 2;
                    break;
                case 2:
                    sourceStrickElementLength = (image.Width + 3) / 4;
                    break;
                case 1:
                    sourceStrickElementLength = (image.Width + 7) / 8;
                    break;
            }

            int targetStrikeElementLength = (sourceStrickElementLength + 3) / 4 * 4;

            if (sourceStrickElementLength != targetStrikeElementLength)
            {
                PdfImageStream imageStream = image.ImageStream as PdfImageStream;
                byte[] oldData = imageStream.Strips[0];
                byte[] newData = new byte[targetStrikeElementLength * image.Height];

                for (int i = 0; i < image.Height; i++)
                {
                    Buffer.BlockCopy(oldData, i * sourceStrickElementLength, newData, i * targetStrikeElementLength, sourceStrickElementLength);
                }

                imageStream.Strips[0] = newData;
            }

            return image;
        }

        private static PdfVisualImage ConvertCalRgbToRgb(PdfVisualImage image, bool withAlpha, bool decodeToBgra, bool alignStrideTo4Bytes)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;
            int width = image.Width;
            int height = image.Height;
            int stride = withAlpha ? 4 : 3;
            byte[] rgb = new byte[stride];

            if (withAlpha)
            {
                rgb[3] = 255;
            }

            int rgbStrideLength = width * stride;

            if (alignStrideTo4Bytes && !withAlpha)
            {
                rgbStrideLength = ((width * 3 + 3) / 4) * 4; // alignStrideTo4Bytes
            }

            byte[] rgbData = new byte[rgbStrideLength * height];
            int lstrideLength = width * 3;
            byte[] strips = imageStream.Strips[0];
            double[] rgbDecode = new double[3];
            PdfCalRgbColorSpace calRgb = new PdfCalRgbColorSpace();

            for (int h = 0; h < height; h++)
            {
                int lab = h * lstrideLength;
                int num1 = h * rgbStrideLength;

                int num2 = 0;

                for (int w = 0; w < lstrideLength; w += 3)
                {
                    rgbDecode[0] = strips[lab + w] / 255d;
                    rgbDecode[1] = strips[lab + w + 1] / 255d;
                    rgbDecode[2] = strips[lab + w + 2] / 255d;

                    calRgb.ConvertToRgb(rgbDecode, 0, rgb, 0);

                    Buffer.BlockCopy(rgb, 0, rgbData, num1 + num2, stride);

                    num2 += stride;
                }
            }

            if (decodeToBgra)
            {
                int rgbLength = width * stride;

                for (int h = 0; h < height; h++)
                {
                    int num1 = h * rgbStrideLength;

                    for (int w = 0; w < rgbLength; w += stride)
                    {
                        int index = num1 + w;
                        byte color = rgbData[index];

                        rgbData[index] = rgbData[index + 2];
                        rgbData[index + 2] = color;
                    }
                }
            }

            imageStream.Strips[0] = rgbData;

            return image;
        }

        /// <summary>
        /// Each CMYK byte is scaled to 0..1, converted with PdfColorUtility, and rounded back to a
        /// byte by adding 0.5. With withAlpha, each pixel gets 4 bytes whose last is 255, set once
        /// in rgb and copied every time. Row padding applies only to 3-byte output, since 4-byte
        /// rows are already a multiple of 4; width 5 pads 15 to 16.
        /// </summary>
        private static PdfVisualImage ConvertCmykToRgb(PdfVisualImage image, bool withAlpha, bool decodeToBgra, bool alignStrideTo4Bytes)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;
            int width = image.Width;
            int height = image.Height;
            int stride = withAlpha ? 4 : 3;
            byte[] rgb = new byte[stride];

            if (withAlpha)
            {
                rgb[3] = 255;
            }

            int rgbStrideLength = width * stride;

            if (alignStrideTo4Bytes && !withAlpha)
            {
                rgbStrideLength = (width * 3 + 3) / 4 * 4;//alignStrideTo4Bytes
            }

            byte[] rgbData = new byte[(rgbStrideLength * height)];
            int cmykStrideLength = width * 4;
            byte[] strips = imageStream.Strips[0];
            double[] cmykDecode = new double[4];
            double red, green, blue;

            red = green = blue = 0;

            for (int h = 0; h < height; h++)
            {
                int cmyk = h * cmykStrideLength;
                int num1 = h * rgbStrideLength;

                int num2 = 0;

                for (int w = 0; w < cmykStrideLength; w += 4)
                {
                    cmykDecode[0] = strips[cmyk + w] / 255d;
                    cmykDecode[1] = strips[cmyk + w + 1] / 255d;
                    cmykDecode[2] = strips[cmyk + w + 2] / 255d;
                    cmykDecode[3] = strips[cmyk + w + 3] / 255d;

                    PdfColorUtility.ConvertCmykToRgb(cmykDecode, 0, ref red, ref green, ref blue);

                    rgb[0] = (byte)((red) * 255 + (double).5);
                    rgb[1] = (byte)((green) * 255 + (double).5);
                    rgb[2] = (byte)((blue) * 255 + (double).5);

                    Buffer.BlockCopy(rgb, 0, rgbData, num1 + num2, stride);

                    num2 += stride;
                }
            }

            // The swap steps by the output pixel size within each possibly padded row, so it works
            // for both 3-byte and 4-byte output.
            if (decodeToBgra)
            {
                int rgbLength = width * stride;

                for (int h = 0; h < height; h++)
                {
                    int num1 = h * rgbStrideLength;

                    for (int w = 0; w < rgbLength; w += stride)
                    {
                        int rgbIndex = num1 + w;
                        byte color = rgbData[rgbIndex];

                        rgbData[rgbIndex] = rgbData[rgbIndex + 2];
                        rgbData[rgbIndex + 2] = color;
                    }
                }
            }

            imageStream.Strips[0] = rgbData;

            return image;
        }

        /// <summary>
        /// Same layout rules as the CMYK conversion. A byte of 128 gives L* = 128 / 255 * 100,
        /// about 50.2, and a* or b* = 0; a byte of 0 gives a* = -128.
        /// </summary>
        private static PdfVisualImage ConvertLabToRgb(PdfVisualImage image, bool withAlpha,
            bool decodeToBgra, bool alignStrideTo4Bytes)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;
            int width = image.Width;
            int height = image.Height;
            int stride = withAlpha ? 4 : 3;
            byte[] rgb = new byte[stride];

            if (withAlpha)
            {
                rgb[3] = 255;
            }

            int rgbStrideLength = width * stride;

            if (alignStrideTo4Bytes && !withAlpha)
            {
                rgbStrideLength = (width * 3 + 3) / 4 * 4;//alignStrideTo4Bytes
            }

            byte[] rgbData = new byte[rgbStrideLength * height];
            int labStrideLength = width * 3;
            byte[] strips = imageStream.Strips[0];
            double[] labDecode = new double[3];
            PdfLabColorSpace lab = new PdfLabColorSpace();

            for (int h = 0; h < height; h++)
            {
                int labIndex = h * labStrideLength;
                int num1 = h * rgbStrideLength;

                int num2 = 0;

                for (int w = 0; w < labStrideLength; w += 3)
                {
                    labDecode[0] = strips[labIndex + w] / 255d * 100.0/* from 0~255 */;
                    labDecode[1] = strips[labIndex + w + 1] - 128/* from -128~127 */;
                    labDecode[2] = strips[labIndex + w + 2] - 128;

                    lab.ConvertToRgb(labDecode, 0, rgb, 0);

                    Buffer.BlockCopy(rgb, 0, rgbData, num1 + num2, stride);

                    num2 += stride;
                }
            }

            if (decodeToBgra)
            {
                int rgbLength = width * stride;

                for (int h = 0; h < height; h++)
                {
                    int num1 = h * rgbStrideLength;

                    for (int w = 0; w < rgbLength; w += stride)
                    {
                        int rgbIndex = num1 + w;
                        byte color = rgbData[rgbIndex];

                        rgbData[rgbIndex] = rgbData[rgbIndex + 2];
                        rgbData[rgbIndex + 2] = color;
                    }
                }
            }

            imageStream.Strips[0] = rgbData;

            return image;
        }

        /// <summary>
        /// Expects 4-byte pixels and six inclusive bounds: a min and max for bytes 0, 1 and 2. A
        /// pixel inside all three ranges gets alpha 0. Example: bounds [0 10 0 10 0 10] clear (5,
        /// 5, 5) but not (5, 5, 11).
        /// </summary>
        private static PdfVisualImage ApplyChromaKeyMask(PdfVisualImage image, int[] chromaKeyMask)
        {
            byte[] strips = (image.ImageStream as PdfImageStream).Strips[0];

            for (int i = 0; i < strips.Length; i += 4)
            {
                if (strips[i] >= chromaKeyMask[0] && strips[i] <= chromaKeyMask[1] &&
                    strips[i + 1] >= chromaKeyMask[2] && strips[i + 1] <= chromaKeyMask[3] &&
                    strips[i + 2] >= chromaKeyMask[4] && strips[i + 2] <= chromaKeyMask[5])
                {
                    strips[i + 3] = 0;
                }
            }

            return image;
        }

        /// <summary>
        /// Writes a 1-bit mask into the alpha byte of 4-byte pixels as 0 or 255. Only the native
        /// engine reconciles different sizes. A mask smaller than the image in width or height is
        /// scaled up to the image as 8-bit alpha. A larger mask makes the image scale up to the
        /// mask instead, bilinear when the image is under 16 pixels in either dimension and
        /// nearest-neighbour otherwise, and Width and Height are updated.
        /// </summary>
        private static PdfVisualImage Apply1BitMask(PdfVisualImage image, bool nativeEngine)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;
            byte[] bgra = imageStream.Strips[0];
            byte[] oneBitAlna = (image.Mask.ImageStream as PdfImageStream).Strips[0];
            int bgraHeight = image.Height;
            int bgraStuff = image.Width;
            bool normalized = false;

            if (nativeEngine)
            {
                if (bgraStuff != image.Mask.Width || bgraHeight != image.Mask.Height)
                {
                    if (bgraStuff > image.Mask.Width || bgraHeight > image.Mask.Height)
                    {
                        oneBitAlna = Resize1BitAlphaBilinear(oneBitAlna, image.Mask.Width, image.Mask.Height, bgraStuff, bgraHeight);
                        normalized = true;
                    }
                    else if (bgraStuff < image.Mask.Width || bgraHeight < image.Mask.Height)
                    {
                        if (bgraStuff < 16 || bgraHeight < 16)
                        {
                            bgra = ResizeBilinear(bgra, bgraStuff, bgraHeight, image.Mask.Width, image.Mask.Height);
                        }
                        else
                        {
                            bgra = ResizeNearestNeighbor(bgra, bgraStuff, bgraHeight, image.Mask.Width, image.Mask.Height);
                        }

                        imageStream.Strips[0] = bgra;
                        bgraStuff = image.Width = image.Mask.Width;
                        bgraHeight = image.Height = image.Mask.Height;
                    }
                    else
                    {
                        oneBitAlna = Resize1BitAlphaBilinear(oneBitAlna, image.Mask.Width, image.Mask.Height, bgraStuff, bgraHeight);
                        normalized = true;
                    }
                }

                // Scaled alpha holds one byte per pixel. Otherwise the mask is still packed, with
                // rows of (width + 7) / 8 bytes read most significant bit first.
                if (normalized)
                {
                    for (int i = 0; i < bgraHeight; i++)
                    {
                        int num = i * bgraStuff;

                        for (int j = 0; j < bgraStuff; j++)
                        {
                            bgra[4 * (num + j) + 3] = oneBitAlna[num + j];
                        }
                    }
                }
                else
                {
                    int oneBitElementLength = (bgraStuff + 7) / 8;

                    for (int i = 0; i < bgraHeight; i++)
                    {
                        int num = i * bgraStuff;
                        int oneBitIndex = i * oneBitElementLength;

                        for (int j = 0; j < bgraStuff; j++)
                        {
                            byte ab = oneBitAlna[oneBitIndex + j / 8];

                            bgra[4 * (num + j) + 3] = (byte)(255 * (((ab >> 7 - j % 8) & 1)));
                        }
                    }
                }
            }

            // For either engine, once the sizes match, the packed mask is applied and Mask is
            // cleared. Otherwise Mask stays attached.
            if (bgraStuff == image.Mask.Width)
            {
                if (bgraHeight == image.Mask.Height)
                {
                    int oneBitElement = (bgraStuff + 7) / 8;

                    for (int i = 0; i < bgraHeight; i++)
                    {
                        int num = i * bgraStuff;
                        int oneBitIndex = i * oneBitElement;

                        for (int j = 0; j < bgraStuff; j++)
                        {
                            byte ab = oneBitAlna[oneBitIndex + j / 8];

                            bgra[4 * (num + j) + 3] = (byte)(255 * (((ab >> 7 - j % 8) & 1)));
                        }
                    }

                    image.Mask = null;
                }
            }

            return image;
        }

        /// <summary>
        /// Copies an 8-bit mask, one byte per pixel, into the alpha byte of 4-byte pixels and
        /// clears Mask. If the image is larger in width or height, the mask is scaled to the image.
        /// Otherwise an image under 16 pixels in either dimension is scaled up to the mask, and a
        /// larger image keeps its size while the mask is scaled down to it.
        /// </summary>
        private static PdfVisualImage Apply8BitMask(PdfVisualImage image)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;
            byte[] bgr = imageStream.Strips[0];
            byte[] eightBitsAlna = (image.Mask.ImageStream as PdfImageStream).Strips[0];
            int bgrHeight = image.Height;
            int bgrStuff = image.Width;

            if (bgrStuff != image.Mask.Width || bgrHeight != image.Mask.Height)
            {
                if (bgrStuff > image.Mask.Width || bgrHeight > image.Mask.Height)
                {
                    eightBitsAlna = ResizeAlphaBilinear(eightBitsAlna, image.Mask.Width, image.Mask.Height, bgrStuff, bgrHeight);
                }
                else
                {
                    if (bgrStuff < image.Mask.Width || bgrHeight < image.Mask.Height)
                    {
                        if (bgrStuff < 16 || bgrHeight < 16)
                        {
                            bgr = ResizeBilinear(bgr, bgrStuff, bgrHeight, image.Mask.Width, image.Mask.Height);

                            imageStream.Strips[0] = bgr;
                            bgrStuff = image.Width = image.Mask.Width;
                            bgrHeight = image.Height = image.Mask.Height;
                        }
                        else
                        {
                            eightBitsAlna = ResizeAlphaBilinear(eightBitsAlna, image.Mask.Width, image.Mask.Height, bgrStuff, bgrHeight);
                        }
                    }
                    else
                    {
                        eightBitsAlna = ResizeAlphaBilinear(eightBitsAlna, image.Mask.Width, image.Mask.Height, bgrStuff, bgrHeight);
                    }
                }
            }

            for (int i = 0; i < bgrHeight; i++)
            {
                int num = i * bgrStuff;

                for (int j = 0; j < bgrStuff; j++)
                {
                    bgr[4 * (num + j) + 3] = eightBitsAlna[num + j];
                }
            }

            image.Mask = null;
            return image;
        }

        /// <summary>
        /// Reduces a 16-bit mask to 8 bits by keeping the first, more significant byte of each
        /// sample. The result replaces the mask's strip before the work is handed to Apply8BitMask.
        /// </summary>
        private static PdfVisualImage Apply16BitMask(PdfVisualImage image)
        {
            PdfImageStream imageStream = image.Mask.ImageStream as PdfImageStream;
            byte[] sixteenBitsAlna = imageStream.Strips[0];
            byte[] eightBitsAlna = new byte[image.Mask.Width * image.Mask.Height];

            for (int i = 0; i < sixteenBitsAlna.Length / 2; i++)
            {
                eightBitsAlna[i] = sixteenBitsAlna[2 * i];
            }

            imageStream.Strips[0] = eightBitsAlna;

            return Apply8BitMask(image);
        }

        /// <summary>
        /// Maps each target pixel back by dividing by the scale and truncating; scaling a 10-pixel
        /// row to 20 reads source column 2 for target column 5. Only the three colour bytes are
        /// copied. Alpha is set to 255, which the mask merge then overwrites.
        /// </summary>
        private static byte[] ResizeNearestNeighbor(byte[] source, int sourceWidth, int sourceHeight, int targetWidth, int targetHeight)
        {
            byte[] newBgr = new byte[targetWidth * targetHeight * 4];
            double xProportion = (double)targetWidth / sourceWidth;
            double yProportion = (double)targetHeight / sourceHeight;

            for (int h = 0; h < targetHeight; h++)
            {
                for (int w = 0; w < targetWidth; w++)
                {
                    int x = (int)(w / xProportion);
                    int y = (int)(h / yProportion);

                    newBgr[4 * (h * targetWidth + w)] = source[4 * (y * sourceWidth + x)];
                    newBgr[4 * (h * targetWidth + w) + 1] = source[4 * (y * sourceWidth + x) + 1];
                    newBgr[4 * (h * targetWidth + w) + 2] = source[4 * (y * sourceWidth + x) + 2];
                    newBgr[4 * (h * targetWidth + w) + 3] = 255;
                }
            }

            return newBgr;
        }

        /// <summary>
        /// Bilinear scaling of 4-byte pixels. Each target pixel maps back to a fractional source
        /// point: x1, y1 are its floor, x2, y2 the next column and row clamped at the last one, and
        /// u, v the fractions. The sample named RightBottom is read at (x1, y2) with weight (1 - u)
        /// v, and LeftBottom at (x2, y2) with weight u v. Example: scaling 2 to 4 wide, target
        /// column 1 maps to 0.5 and averages columns 0 and 1 equally. Alpha is set to 255.
        /// </summary>
        private static byte[] ResizeBilinear(byte[] source, int sourceWidth, int sourceHeight, int targetWidth, int targetHeight)
        {
            byte[] newImage = new byte[targetWidth * targetHeight * 4];//RGBA
            double xProportion = (double)targetWidth / sourceWidth;
            double yProportion = (double)targetHeight / sourceHeight;

            for (int h = 0; h < targetHeight; h++)
            {
                for (int w = 0; w < targetWidth; w++)
                {
                    double x = w / xProportion;
                    double y = h / yProportion;
                    int x1 = (int)Math.Floor(w / xProportion);
                    int y1 = (int)Math.Floor(h / yProportion);
                    int x2 = x1 >= sourceWidth - 1 ? x1 : x1 + 1;
                    int y2 = y1 < sourceHeight - 1 ? y1 + 1 : y1;

                    double u = x - x1;
                    double v = y - y1;

                    byte redLeftTop = source[4 * (y1 * sourceWidth + x1)];
                    byte redRightTop = source[4 * (y1 * sourceWidth + x2)];
                    byte redLeftBottom = source[4 * (y2 * sourceWidth + x2)];
                    byte redRightBottom = source[4 * (y2 * sourceWidth + x1)];
                    byte newRed = (byte)Math.Round((redLeftTop * (1 - u) * (1 - v)) + (redRightTop * u * (1 - v)) + (redRightBottom * (1 - u) * v) + (redLeftBottom * u * v));

                    byte greenLeftTop = source[4 * (y1 * sourceWidth + x1) + 1];
                    byte greenRightTop = source[4 * (y1 * sourceWidth + x2) + 1];
                    byte greenLeftBottom = source[4 * (y2 * sourceWidth + x2) + 1];
                    byte greenRightBottom = source[4 * (y2 * sourceWidth + x1) + 1];
                    byte newGreen = (byte)Math.Round((greenLeftTop * (1 - u) * (1 - v)) + (greenRightTop * u * (1 - v)) + (greenRightBottom * (1 - u) * v) + (greenLeftBottom * u * v));

                    byte blueLeftTop = source[4 * (y1 * sourceWidth + x1) + 2];
                    byte blueRightTop = source[4 * (y1 * sourceWidth + x2) + 2];
                    byte blueLeftBottom = source[4 * (y2 * sourceWidth + x2) + 2];
                    byte blueRightBottom = source[4 * (y2 * sourceWidth + x1) + 2];
                    byte newBlue = (byte)Math.Round((blueLeftTop * (1 - u) * (1 - v)) + (blueRightTop * u * (1 - v)) + (blueRightBottom * (1 - u) * v) + (blueLeftBottom * u * v));

                    newImage[4 * (h * targetWidth + w)] = newRed;
                    newImage[4 * (h * targetWidth + w) + 1] = newGreen;
                    newImage[4 * (h * targetWidth + w) + 2] = newBlue;
                    newImage[4 * (h * targetWidth + w) + 3] = 255;
                }
            }

            return newImage;
        }

        /// <summary>
        /// Same bilinear scheme for a one-byte-per-pixel alpha plane. The sample named bottom is
        /// the (x2, y2) corner and left is the (x1, y2) corner, each weighted by its position.
        /// </summary>
        private static byte[] ResizeAlphaBilinear(byte[] source, int sourceWidth, int sourceHeight, int targetWidth, int targetHeight)
        {
            byte[] newAsa = new byte[targetWidth * targetHeight];
            double xProportion = (double)targetWidth / sourceWidth;
            double yProportion = (double)targetHeight / sourceHeight;

            for (int h = 0; h < targetHeight; h++)
            {
                for (int w = 0; w < targetWidth; w++)
                {
                    double x = w / xProportion;
                    double y = h / yProportion;
                    int x1 = (int)Math.Floor(w / xProportion);
                    int y1 = (int)Math.Floor(h / yProportion);
                    int x2 = x1 >= sourceWidth - 1 ? x1 : x1 + 1;
                    int y2 = y1 < sourceHeight - 1 ? y1 + 1 : y1;

                    double u = x - x1;
                    double v = y - y1;

                    byte init = source[y1 * sourceWidth + x1];
                    byte right = source[y1 * sourceWidth + x2];
                    byte bottom = source[y2 * sourceWidth + x2];
                    byte left = source[y2 * sourceWidth + x1];
                    byte new1 = (byte)Math.Round((init * (1 - u) * (1 - v)) + (right * u * (1 - v)) + (left * (1 - u) * v) + (bottom * u * v));

                    newAsa[h * targetWidth + w] = new1;
                }
            }

            return newAsa;
        }

        /// <summary>
        /// Reads the four neighbouring bits of a packed 1-bit mask, whose rows are (sourceWidth +
        /// 7) / 8 bytes read most significant bit first. Each bit becomes 0 or 255, and the four
        /// are blended bilinearly into one alpha byte per target pixel. Halfway between a set and a
        /// clear bit, 127.5 rounds to 128.
        /// </summary>
        private static byte[] Resize1BitAlphaBilinear(byte[] source, int sourceWidth, int sourceHeight, int targetWidth, int targetHeight)
        {
            byte[] newAsa = new byte[targetWidth * targetHeight];
            double xProportion = (double)targetWidth / sourceWidth;
            double yProportion = (double)targetHeight / sourceHeight;
            int asaStrikeLength = (sourceWidth + 7) / 8;

            for (int h = 0; h < targetHeight; h++)
            {
                for (int w = 0; w < targetWidth; w++)
                {
                    double x = w / xProportion;
                    double y = h / yProportion;
                    int x1 = (int)Math.Floor(w / xProportion);
                    int y1 = (int)Math.Floor(h / yProportion);
                    int x2 = x1 < sourceWidth - 1 ? x1 + 1 : x1;
                    int y2 = y1 < sourceHeight - 1 ? y1 + 1 : y1;

                    double u = x - x1;
                    double v = y - y1;

                    byte init = source[y1 * asaStrikeLength + x1 / 8];
                    byte new1 = (byte)(255 * ((init >> 7 - x1 % 8) & 1));
                    init = source[y1 * asaStrikeLength + x2 / 8];
                    byte right = (byte)(255 * ((init >> 7 - x2 % 8) & 1));
                    init = source[y2 * asaStrikeLength + x2 / 8];
                    byte bottom = (byte)(255 * ((init >> 7 - x2 % 8) & 1));
                    init = source[y2 * asaStrikeLength + x1 / 8];
                    byte left = (byte)(255 * ((init >> 7 - x1 % 8) & 1));
                    byte new2 = (byte)Math.Round((new1 * (1 - u) * (1 - v)) + (right * u * (1 - v)) + (left * (1 - u) * v) + (bottom * u * v));

                    newAsa[h * targetWidth + w] = new2;
                }
            }

            return newAsa;
        }
    }
}
