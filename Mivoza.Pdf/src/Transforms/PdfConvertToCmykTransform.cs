/*
 * Rewrites page content streams so that colours are expressed in DeviceCMYK. TransformOperator
 * takes each operator in order and appends it, or a replacement, to the output list. It keeps
 * stacks of the current stroke and fill colour spaces that follow q/Q nesting, so that later
 * colour operators are converted in the space then in force. Named colour spaces are resolved from
 * the container's Resources and cached per container. Images, drawn either as XObjects or inline,
 * go through ConvertImageToCmyk, CreateCmykImage and ConvertMatteToCmyk, and the operator and
 * image conversions share the colorComponents scratch array.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// A page transform that replaces colour-space, colour and image operators with DeviceCMYK
    /// equivalents and passes every other operator through unchanged.
    /// </summary>
    public class PdfConvertToCmykTransform : PdfPageTransform
    {
        /// <summary>
        /// Stack of stroke colour spaces, one entry per open q level. The last entry is the space
        /// in force, and it is read by every SC and SCN conversion.
        /// </summary>
        private List<PdfColorSpace> strokeColorSpaces;

        /// <summary>
        /// Fill counterpart of strokeColorSpaces, kept in step with it on every q and Q.
        /// </summary>
        private List<PdfColorSpace> fillColorSpaces;

        /// <summary>
        /// This is a shared scratch array that receives ConvertToDevice output. Its eight slots leave
        /// room for spaces with more than four components. Because it is shared, one instance must
        /// not transform two streams at the same time.
        /// </summary>
        private double[] colorComponents;

        /// <summary>
        /// Resolved colour spaces per content stream container, keyed by the name used in cs/CS. A
        /// name is resolved at most once per container, and an Indexed space stays the same
        /// initialised object for later operators.
        /// </summary>
        private Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>> colorSpaceCache;

        /// <summary>
        /// True until the first operator arrives. The flag is private and nothing here sets it back
        /// to true, so the CMYK prefix is emitted once per instance.
        /// </summary>
        private bool isFirstOperator;

        /// <summary>
        /// Both stacks start with a single Gray entry as the initial colour space. That entry lets
        /// SC/sc operators that come before any cs/CS still be converted.
        /// </summary>
        public PdfConvertToCmykTransform()
        {
            strokeColorSpaces = new List<PdfColorSpace>();
            strokeColorSpaces.Add(new PdfGrayColorSpace());
            fillColorSpaces = new List<PdfColorSpace>();
            fillColorSpaces.Add(new PdfGrayColorSpace());
            colorSpaceCache = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>>();
            colorComponents = new double[8];
            isFirstOperator = true;
        }

        /// <summary>
        /// Converts one operator. Any state change comes first (stack push or pop, colour space
        /// resolution, image rewrite); then input is replaced where needed, and the result is
        /// always appended last.
        /// </summary>
        protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            // Before the first real operator, set both stroke and fill to DeviceCMYK black
            // (0,0,0,1) so that the output starts in a known CMYK state.
            if (isFirstOperator)
            {
                PdfSetStrokeColorSpaceOperator initialStrokeColorSpace = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceCMYK);
                output.Add(initialStrokeColorSpace);
                PdfSetStrokeColorOperator initialStrokeColor = new PdfSetStrokeColorOperator(new double[4]
                {
                0.0,
                0.0,
                0.0,
                1.0
                });
                output.Add(initialStrokeColor);
                PdfSetFillColorSpaceOperator initialFillColorSpace = new PdfSetFillColorSpaceOperator(PdfNames.DeviceCMYK);
                output.Add(initialFillColorSpace);
                PdfSetFillColorOperator initialFillColor = new PdfSetFillColorOperator(new double[4]
                {
                0.0,
                0.0,
                0.0,
                1.0
                });
                output.Add(initialFillColor);
                isFirstOperator = false;
            }
            // q duplicates the top entry of each stack, so a colour space set inside the q block
            // is discarded at the matching Q.
            if (input.Type == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                strokeColorSpaces.Add(strokeColorSpaces[strokeColorSpaces.Count - 1]);
                fillColorSpaces.Add(fillColorSpaces[fillColorSpaces.Count - 1]);
            }
            else if (input.Type == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // Q pops both stacks. Balanced q/Q keeps at least the initial entry, so the Count
                // - 1 index used by later colour operators stays valid.
                strokeColorSpaces.RemoveAt(strokeColorSpaces.Count - 1);
                fillColorSpaces.RemoveAt(fillColorSpaces.Count - 1);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace || input.Type == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                PdfColorSpace colorSpace = null;
                PdfCosName colorSpaceId = null;
                PdfSetStrokeColorSpaceOperator strokeColorSpaceOperator = input as PdfSetStrokeColorSpaceOperator;
                if (strokeColorSpaceOperator != null)
                {
                    colorSpaceId = strokeColorSpaceOperator.ColorSpaceID;
                }
                else
                {
                    colorSpaceId = (input as PdfSetFillColorSpaceOperator).ColorSpaceID;
                }
                // The cache is keyed by Context, which is presumably the container being
                // transformed, so the same name can mean different spaces in different resource
                // dictionaries.
                if (!colorSpaceCache.ContainsKey(Context))
                {
                    colorSpaceCache[Context] = new Dictionary<PdfCosName, PdfColorSpace>();
                }
                Dictionary<PdfCosName, PdfColorSpace> containerColorSpaces = colorSpaceCache[Context];
                if (containerColorSpaces.ContainsKey(colorSpaceId))
                {
                    colorSpace = containerColorSpaces[colorSpaceId];
                }
                else if (colorSpaceId.Value == "/DeviceRGB" || colorSpaceId.Value == "/DeviceCMYK" || colorSpaceId.Value == "/DeviceGray")
                {
                    colorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceId);
                }
                else
                {
                    // Other names are looked up in Resources/ColorSpace of the current container.
                    // If any level of that lookup is missing, colorSpace stays null, the stacks
                    // are left as they are and the original cs/CS is written out unchanged.
                    PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resources != null)
                    {
                        PdfCosDictionary colorSpaceResources = resources[PdfNames.ColorSpace] as PdfCosDictionary;
                        if (colorSpaceResources != null)
                        {
                            PdfCosObject cosColorSpace = colorSpaceResources[colorSpaceId];
                            if (cosColorSpace != null)
                            {
                                colorSpace = PdfColorSpace.CreateFromCosColorSpace(cosColorSpace);
                            }
                        }
                    }
                }
                // Only a resolved space changes state. The top stack entry then keeps the source
                // space, so later colour operands can still be interpreted in it, while the
                // emitted operator names DeviceCMYK.
                if (colorSpace != null)
                {
                    // An Indexed space must have Init called before ConvertToDevice can map an index
                    // to its base colour.
                    if (colorSpace.Type == PdfColorSpaceType.Indexed)
                    {
                        (colorSpace as PdfIndexedColorSpace).Init();
                    }
                    if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace)
                    {
                        strokeColorSpaces[strokeColorSpaces.Count - 1] = colorSpace;
                        // A Pattern space keeps its original operator, because pattern names in
                        // SCN/scn are passed through and are not CMYK values.
                        if (colorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceCMYK);
                        }
                    }
                    else
                    {
                        fillColorSpaces[fillColorSpaces.Count - 1] = colorSpace;
                        if (colorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetFillColorSpaceOperator(PdfNames.DeviceCMYK);
                        }
                    }
                    // The space is stored in the cache even when it came from the cache, which has
                    // no effect on the lookup.
                    containerColorSpaces[colorSpaceId] = colorSpace;
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColor)
            {
                // A fresh array per operator, because it becomes the new operator's operands. For
                // a device type not handled below, all four values stay zero.
                double[] cmyk = new double[4];
                PdfSetStrokeColorOperator strokeColorOperator = input as PdfSetStrokeColorOperator;
                // ConvertToDevice maps the operands into colorComponents, and FreeSelection tells
                // which family those values are in. If FreeSelection is none of Rgb, Cmyk or Gray,
                // cmyk stays all zero and the result is no ink.
                strokeColorSpaces[strokeColorSpaces.Count - 1].ConvertToDevice(strokeColorOperator.ColorComponents, 0, colorComponents, 0);
                if (strokeColorSpaces[strokeColorSpaces.Count - 1].DeviceType == PdfColorSpaceType.Rgb)
                {
                    PdfColorUtility.ConvertRgbToCmyk(colorComponents[0], colorComponents[1], colorComponents[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
                }
                else if (strokeColorSpaces[strokeColorSpaces.Count - 1].DeviceType == PdfColorSpaceType.Cmyk)
                {
                    for (int index = 0; index < cmyk.Length; index++)
                    {
                        cmyk[index] = colorComponents[index];
                    }
                }
                else if (strokeColorSpaces[strokeColorSpaces.Count - 1].DeviceType == PdfColorSpaceType.Gray)
                {
                    // Gray becomes pure black ink with K = 1 - gray; for example, gray 0.25 gives
                    // K 0.75, and white (1.0) gives no ink.
                    cmyk[3] = 1.0 - colorComponents[0];
                }
                // The SC operator is rebuilt with four CMYK operands, matching the DeviceCMYK
                // space set by the converted CS.
                input = new PdfSetStrokeColorOperator(cmyk);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColor)
            {
                double[] cmyk = new double[4];
                PdfSetFillColorOperator fillColorOperator = input as PdfSetFillColorOperator;
                // Same conversion as the stroke branch above, applied to the fill stack's top
                // space.
                fillColorSpaces[fillColorSpaces.Count - 1].ConvertToDevice(fillColorOperator.ColorComponents, 0, colorComponents, 0);
                if (fillColorSpaces[fillColorSpaces.Count - 1].DeviceType == PdfColorSpaceType.Rgb)
                {
                    PdfColorUtility.ConvertRgbToCmyk(colorComponents[0], colorComponents[1], colorComponents[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
                }
                else if (fillColorSpaces[fillColorSpaces.Count - 1].DeviceType == PdfColorSpaceType.Cmyk)
                {
                    for (int index = 0; index < cmyk.Length; index++)
                    {
                        cmyk[index] = colorComponents[index];
                    }
                }
                else if (fillColorSpaces[fillColorSpaces.Count - 1].DeviceType == PdfColorSpaceType.Gray)
                {
                    cmyk[3] = 1.0 - colorComponents[0];
                }
                input = new PdfSetFillColorOperator(cmyk);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                double[] cmyk = new double[4];
                PdfSetStrokeColorNOperator strokeColorNOperator = input as PdfSetStrokeColorNOperator;
                // Under a Pattern space, SCN is left as is so that its pattern name survives;
                // otherwise the operator is converted like SC and emitted as a plain SC.
                if (strokeColorSpaces[strokeColorSpaces.Count - 1].Type != PdfColorSpaceType.Pattern)
                {
                    strokeColorSpaces[strokeColorSpaces.Count - 1].ConvertToDevice(strokeColorNOperator.ColorComponents, 0, colorComponents, 0);
                    if (strokeColorSpaces[strokeColorSpaces.Count - 1].DeviceType == PdfColorSpaceType.Rgb)
                    {
                        PdfColorUtility.ConvertRgbToCmyk(colorComponents[0], colorComponents[1], colorComponents[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
                    }
                    else if (strokeColorSpaces[strokeColorSpaces.Count - 1].DeviceType == PdfColorSpaceType.Cmyk)
                    {
                        for (int index = 0; index < cmyk.Length; index++)
                        {
                            cmyk[index] = colorComponents[index];
                        }
                    }
                    else if (strokeColorSpaces[strokeColorSpaces.Count - 1].DeviceType == PdfColorSpaceType.Gray)
                    {
                        cmyk[3] = 1.0 - colorComponents[0];
                    }
                    input = new PdfSetStrokeColorOperator(cmyk);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColorN)
            {
                double[] cmyk = new double[4];
                PdfSetFillColorNOperator fillColorNOperator = input as PdfSetFillColorNOperator;
                // Fill counterpart of the SCN branch: Pattern fills pass through, and all other
                // fills are emitted as sc with CMYK operands.
                if (fillColorSpaces[fillColorSpaces.Count - 1].Type != PdfColorSpaceType.Pattern)
                {
                    fillColorSpaces[fillColorSpaces.Count - 1].ConvertToDevice(fillColorNOperator.ColorComponents, 0, colorComponents, 0);
                    if (fillColorSpaces[fillColorSpaces.Count - 1].DeviceType == PdfColorSpaceType.Rgb)
                    {
                        PdfColorUtility.ConvertRgbToCmyk(colorComponents[0], colorComponents[1], colorComponents[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
                    }
                    else if (fillColorSpaces[fillColorSpaces.Count - 1].DeviceType == PdfColorSpaceType.Cmyk)
                    {
                        for (int index = 0; index < cmyk.Length; index++)
                        {
                            cmyk[index] = colorComponents[index];
                        }
                    }
                    else if (fillColorSpaces[fillColorSpaces.Count - 1].DeviceType == PdfColorSpaceType.Gray)
                    {
                        cmyk[3] = 1.0 - colorComponents[0];
                    }
                    input = new PdfSetFillColorOperator(cmyk);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetGrayStroke)
            {
                PdfSetGrayStrokeOperator grayStrokeOperator = input as PdfSetGrayStrokeOperator;
                // G becomes K with C, M and Y at zero; for example, G 0.2 becomes 0 0 0 0.8 K.
                // Because K sets both the space and the colour, neither stack needs to change.
                input = new PdfSetCmykStrokeOperator(0.0, 0.0, 0.0, 1.0 - grayStrokeOperator.G);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetGrayFill)
            {
                PdfSetGrayFillOperator grayFillOperator = input as PdfSetGrayFillOperator;
                input = new PdfSetCmykFillOperator(0.0, 0.0, 0.0, 1.0 - grayFillOperator.G);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbStroke)
            {
                PdfSetRgbStrokeOperator rgbStrokeOperator = input as PdfSetRgbStrokeOperator;
                double[] rgb = new double[3]
                {
                rgbStrokeOperator.R,
                rgbStrokeOperator.G,
                rgbStrokeOperator.B
                };
                double[] cmyk = new double[4];
                // RG is split into CMYK through PdfColorUtility and re-emitted as K.
                PdfColorUtility.ConvertRgbToCmyk(rgb[0], rgb[1], rgb[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
                input = new PdfSetCmykStrokeOperator(cmyk[0], cmyk[1], cmyk[2], cmyk[3]);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbFill)
            {
                PdfSetRgbFillOperator rgbFillOperator = input as PdfSetRgbFillOperator;
                double[] rgb = new double[3]
                {
                rgbFillOperator.R,
                rgbFillOperator.G,
                rgbFillOperator.B
                };
                double[] cmyk = new double[4];
                PdfColorUtility.ConvertRgbToCmyk(rgb[0], rgb[1], rgb[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
                input = new PdfSetCmykFillOperator(cmyk[0], cmyk[1], cmyk[2], cmyk[3]);
            }
            else if (input.Type == PdfContentStreamOperatorType.BeginImageData)
            {
                PdfBeginImageDataOperator imageDataOperator = input as PdfBeginImageDataOperator;
                // The space is built straight from the inline image dictionary; inline images do
                // not go through colorSpaceCache.
                PdfColorSpace imageColorSpace = PdfColorSpace.CreateFromCosColorSpace(imageDataOperator.ImageDictionary[PdfNames.ColorSpace]);
                if (imageColorSpace != null)
                {
                    // Only a Gray space or missing data is skipped here; a CMYK inline image is
                    // still sent through the conversion.
                    if (imageColorSpace.Type != PdfColorSpaceType.Gray)
                    {
                        if (imageDataOperator.ImageData != null)
                        {
                            // Wraps the raw inline bytes and dictionary entries in a temporary
                            // stream so that the same XObject conversion path can decode them.
                            PdfCosStream inlineImageStream = new PdfCosStream(imageDataOperator.ImageDictionary.Entries);
                            inlineImageStream.InternalStream = new PdfBlockStream();
                            inlineImageStream.InternalStream.Write(imageDataOperator.ImageData, 0, imageDataOperator.ImageData.Length);
                            // compress is false because the result must be raw CMYK bytes that can
                            // be written back into the inline data.
                            PdfCosStream cmykImageStream = ConvertImageToCmyk(inlineImageStream, imageColorSpace, false);
                            // The operator is changed in place, so the same object is emitted at
                            // the end with new data and a new ColorSpace entry.
                            imageDataOperator.ImageData = (cmykImageStream.DecodedStream as PdfBlockStream).ToArray();
                            imageDataOperator.ImageDictionary[PdfNames.ColorSpace] = cmykImageStream[PdfNames.ColorSpace];
                        }
                    }
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.DisplayXObject)
            {
                // The as-cast restricts this branch to image XObjects; other XObject kinds pass
                // through untouched.
                PdfDisplayImageXObjectOperator displayImageOperator = input as PdfDisplayImageXObjectOperator;
                if (displayImageOperator != null)
                {
                    PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resources != null)
                    {
                        PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;
                        if (xObjects != null)
                        {
                            PdfCosStream imageStream = xObjects[displayImageOperator.ImageID] as PdfCosStream;
                            if (imageStream != null)
                            {
                                PdfColorSpace imageColorSpace = PdfColorSpace.CreateFromCosColorSpace(imageStream[PdfNames.ColorSpace]);
                                if (imageColorSpace != null)
                                {
                                    // Gray and CMYK images are left as they are. Every other
                                    // space, including Indexed and RGB, is converted.
                                    if (imageColorSpace.Type != PdfColorSpaceType.Gray && imageColorSpace.Type != PdfColorSpaceType.Cmyk)
                                    {
                                        PdfCosStream cmykImageStream = ConvertImageToCmyk(imageStream, imageColorSpace, true);
                                        // The converted stream replaces the entry in the
                                        // container's XObject dictionary, so the Do operator
                                        // itself is emitted unchanged.
                                        xObjects[displayImageOperator.ImageID] = cmykImageStream;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            output.Add(input);
        }

        /// <summary>
        /// Nothing to release; the stacks, cache and first-operator flag are kept for the next
        /// stream.
        /// </summary>
        protected override void CleanUp()
        {
        }

        /// <summary>
        /// Returns a stream in CMYK form. For an Indexed space the palette is rewritten on the
        /// space object and the same stream comes back; any other space gets a newly built stream
        /// that keeps the soft mask reference.
        /// </summary>
        private PdfCosStream ConvertImageToCmyk(PdfCosStream imageStream, PdfColorSpace colorSpace, bool compress)
        {
            PdfCosDictionary softMask = imageStream[PdfNames.SMask] as PdfCosDictionary;
            if (colorSpace.Type == PdfColorSpaceType.Indexed)
            {
                PdfIndexedColorSpace indexedColorSpace = colorSpace as PdfIndexedColorSpace;
                // Indexed images whose base is Gray or CMYK keep their palette; only other bases
                // are rebuilt.
                if (indexedColorSpace.BaseColorSpace.DeviceType != PdfColorSpaceType.Gray)
                {
                    if (indexedColorSpace.BaseColorSpace.DeviceType != PdfColorSpaceType.Cmyk)
                    {
                        indexedColorSpace.Init();
                        double[] rgbPalette = indexedColorSpace.RgbPalette;
                        // The RGB palette holds three doubles per entry, so a 768-value palette
                        // gives 256 entries and a 1024-byte CMYK table.
                        int colorCount = rgbPalette.Length / 3;
                        double[] cmyk = new double[4];
                        byte[] colorTable = new byte[colorCount * 4];
                        for (int i = 0; i < colorCount; i++)
                        {
                            PdfColorUtility.ConvertRgbToCmyk(rgbPalette[3 * i], rgbPalette[3 * i + 1], rgbPalette[3 * i + 2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
                            // Each component is scaled to 0..255 and rounded; for example, 0.5
                            // gives 127.5 + 0.5 = 128, and 1.0 gives 255.
                            colorTable[4 * i] = (byte)(cmyk[0] * 255.0 + 0.5);
                            colorTable[4 * i + 1] = (byte)(cmyk[1] * 255.0 + 0.5);
                            colorTable[4 * i + 2] = (byte)(cmyk[2] * 255.0 + 0.5);
                            colorTable[4 * i + 3] = (byte)(cmyk[3] * 255.0 + 0.5);
                        }
                        indexedColorSpace.BaseColorSpace = new PdfCmykColorSpace();
                        indexedColorSpace.ColorTable = colorTable;
                    }
                }
            }
            else
            {
                // A non-indexed image is fully decoded and re-encoded pixel by pixel, so its
                // original filters are not kept.
                PdfVisualImage image = PdfImageDecoder.DecodeImage(imageStream);
                imageStream = CreateCmykImage(image, compress);
                // The SMask reference read before decoding is copied onto the new stream; if there
                // was none, null is stored.
                imageStream[PdfNames.SMask] = softMask;
            }
            // A Matte colour is in the image's original space, so it is converted with the same
            // colorSpace to stay consistent with the new CMYK pixels.
            if (softMask != null)
            {
                PdfCosArray matte = softMask[PdfNames.Matte] as PdfCosArray;
                if (matte != null)
                {
                    softMask[PdfNames.Matte] = ConvertMatteToCmyk(matte, colorSpace);
                }
            }
            return imageStream;
        }

        /// <summary>
        /// Builds an 8-bit DeviceCMYK image XObject with four bytes per pixel from a decoded image,
        /// optionally Flate-compressed.
        /// </summary>
        private PdfCosStream CreateCmykImage(PdfVisualImage image, bool compress)
        {
            byte[] buffer = workBuffer;
            PdfBlockStream pdfBlockStream = new PdfBlockStream();
            int colorComponentCount = image.ColorSpace.ColorComponentCount;
            // Pixel conversion is done only when the image has 8 bits per component.
            if (image.BitsPerComponent == 8)
            {
                double[] pixelComponents = new double[colorComponentCount];
                double[] cmyk = new double[4];
                // Reads one pixel's worth of bytes at a time; a short read at the end of the data
                // stops the loop.
                while (image.ImageStream.Read(workBuffer, 0, colorComponentCount) == colorComponentCount)
                {
                    for (int i = 0; i < colorComponentCount; i++)
                    {
                        // Bytes are normalised to 0..1 before ConvertToDevice; for example, 255,
                        // 0, 0 in RGB becomes 1, 0, 0.
                        pixelComponents[i] = (double)(int)buffer[i] / 255.0;
                    }
                    image.ColorSpace.ConvertToDevice(pixelComponents, 0, colorComponents, 0);
                    if (image.ColorSpace.DeviceType == PdfColorSpaceType.Rgb)
                    {
                        PdfColorUtility.ConvertRgbToCmyk(colorComponents[0], colorComponents[1], colorComponents[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
                    }
                    else if (image.ColorSpace.DeviceType == PdfColorSpaceType.Cmyk)
                    {
                        for (int j = 0; j < cmyk.Length; j++)
                        {
                            cmyk[j] = colorComponents[j];
                        }
                    }
                    else if (image.ColorSpace.DeviceType == PdfColorSpaceType.Gray)
                    {
                        // Gray pixels become K-only ink, the same as the gray operators: byte 64
                        // gives gray 0.251 and K about 0.749, which is written as 191.
                        cmyk[0] = (cmyk[1] = (cmyk[2] = 0.0));
                        cmyk[3] = 1.0 - colorComponents[0];
                    }
                    // The first four bytes of the read buffer are reused for the output pixel,
                    // since its input components have already been consumed.
                    buffer[0] = (byte)(cmyk[0] * 255.0 + 0.5);
                    buffer[1] = (byte)(cmyk[1] * 255.0 + 0.5);
                    buffer[2] = (byte)(cmyk[2] * 255.0 + 0.5);
                    buffer[3] = (byte)(cmyk[3] * 255.0 + 0.5);
                    pdfBlockStream.Write(buffer, 0, 4);
                }
            }
            // Rewind so that compression, or later readers, start from the first pixel byte.
            pdfBlockStream.Position = 0L;
            {
                PdfCosStream pdfCosStream = new PdfCosStream();
                pdfCosStream[PdfNames.Type] = PdfNames.XObject;
                pdfCosStream[PdfNames.Subtype] = PdfNames.Image;
                pdfCosStream[PdfNames.Width] = new PdfCosNumber((double)image.Width);
                pdfCosStream[PdfNames.Height] = new PdfCosNumber((double)image.Height);
                pdfCosStream[PdfNames.ColorSpace] = PdfNames.DeviceCMYK;
                pdfCosStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8.0);
                // XObject images are compressed with Flate; inline images pass false so that their
                // bytes can be copied back without a filter.
                if (compress)
                {
                    pdfCosStream[PdfNames.Filter] = PdfNames.FlateDecode;
                    pdfCosStream.InternalStream = Filter.Compress(pdfBlockStream);
                }
                else
                {
                    pdfCosStream.InternalStream = pdfBlockStream;
                }
                return pdfCosStream;
            }
        }

        /// <summary>
        /// Converts a soft mask Matte colour, given in the parent image's space, to a
        /// four-component CMYK array, using the same device-type rules as the colour operators.
        /// </summary>
        private PdfCosArray ConvertMatteToCmyk(PdfCosArray matte, PdfColorSpace colorSpace)
        {
            double[] cmyk = new double[4];
            double[] matteComponents = matte.GetDoubleArray();
            // The scratch array receives device values; only the first three (RGB), four (CMYK) or
            // one (Gray) entries are read below.
            colorSpace.ConvertToDevice(matteComponents, 0, colorComponents, 0);
            if (colorSpace.DeviceType == PdfColorSpaceType.Rgb)
            {
                PdfColorUtility.ConvertRgbToCmyk(colorComponents[0], colorComponents[1], colorComponents[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
            }
            else if (colorSpace.DeviceType == PdfColorSpaceType.Cmyk)
            {
                for (int i = 0; i < cmyk.Length; i++)
                {
                    cmyk[i] = colorComponents[i];
                }
            }
            else if (colorSpace.DeviceType == PdfColorSpaceType.Gray)
            {
                cmyk[0] = (cmyk[1] = (cmyk[2] = 0.0));
                cmyk[3] = 1.0 - colorComponents[0];
            }
            // For a device type not handled above, the result is 0,0,0,0.
            return new PdfCosArray(cmyk);
        }
    }
}
