/*
 * Rewrites a page's content stream so everything it paints comes out in gray. TransformOperator
 * receives one operator at a time and does three things: it tracks the stroke and fill color
 * spaces through save/restore pairs, it turns each color operator into a single luminance value,
 * and it rewrites inline images and image XObjects into gray form. A color space must be set
 * before the color values that follow it are converted, because those values are read in the space
 * on top of the matching stack. Resolved color spaces are cached for each Context, and shadings
 * are converted through TransformShading.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics.Operators;
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Transforms
{
    public class PdfConvertToGrayTransform : PdfPageTransform
    {
        /// <summary>
        /// Stack of stroke color spaces, one entry per open graphics state; the last entry is the
        /// current one. It holds the original (source) space, not the gray space written to the
        /// output, so later color values are read in the space they were authored in.
        /// </summary>
        private List<Mivoza.Pdf.Graphics.PdfColorSpace> strokeColorSpaces;
        /// <summary>
        /// Stack of fill color spaces, with the same layout and rules as the stroke stack.
        /// </summary>
        private List<Mivoza.Pdf.Graphics.PdfColorSpace> fillColorSpaces;
        /// <summary>
        /// Scratch buffer for the output of ConvertToDevice, shared by every conversion in this
        /// class. Its length of 8 is also the limit on components per image pixel that
        /// ConvertToGrayImage accepts.
        /// </summary>
        private double[] colorComponents;
        /// <summary>
        /// Color spaces already resolved, first grouped by the Context they came from and then by
        /// their resource name. Names are grouped this way because the same name can point to
        /// different spaces in different resource dictionaries.
        /// </summary>
        private Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, Mivoza.Pdf.Graphics.PdfColorSpace>> containerColorSpaces;

        /// <summary>
        /// Both stacks start with a single gray entry, so a color set before any color space
        /// operator is read as gray.
        /// </summary>
        public PdfConvertToGrayTransform()
        {
            strokeColorSpaces = new List<Mivoza.Pdf.Graphics.PdfColorSpace>();
            strokeColorSpaces.Add(new Mivoza.Pdf.Graphics.PdfGrayColorSpace());

            fillColorSpaces = new List<Mivoza.Pdf.Graphics.PdfColorSpace>();
            fillColorSpaces.Add(new Mivoza.Pdf.Graphics.PdfGrayColorSpace());

            containerColorSpaces = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, Mivoza.Pdf.Graphics.PdfColorSpace>>();
            colorComponents = new double[8];
        }

        /// <summary>
        /// Replaces color-related operators with gray equivalents and appends the result to output.
        /// Every operator, changed or not, is appended exactly once at the end.
        /// </summary>
        protected override void TransformOperator(Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperator input, List<Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperator> output)
        {
            // Save duplicates the current entry, so a later color space change inside the saved
            // state replaces only the copy.
            if (input.Type == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                strokeColorSpaces.Add(strokeColorSpaces[strokeColorSpaces.Count - 1]);
                fillColorSpaces.Add(fillColorSpaces[fillColorSpaces.Count - 1]);
            }
            else if (input.Type == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // Restore never pops the bottom entry, so unbalanced restores keep one current
                // space and index Count - 1 stays valid.
                if (strokeColorSpaces.Count > 1)
                {
                    strokeColorSpaces.RemoveAt(strokeColorSpaces.Count - 1);
                }
                if (fillColorSpaces.Count > 1)
                {
                    fillColorSpaces.RemoveAt(fillColorSpaces.Count - 1);
                }
            }
            else if ((input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace) || (input.Type == PdfContentStreamOperatorType.SetFillColorSpace))
            {
                Mivoza.Pdf.Graphics.PdfColorSpace colorSpace = null;
                PdfCosName colorSpaceName = null;

                // An operator of this type that is not the stroke form must be the fill form, so
                // the fill cast is used without a null check.
                PdfSetStrokeColorSpaceOperator setStrokeColorSpaceOperator = input as PdfSetStrokeColorSpaceOperator;
                if (setStrokeColorSpaceOperator != null)
                {
                    colorSpaceName = setStrokeColorSpaceOperator.ColorSpaceID;
                }
                else
                {
                    colorSpaceName = (input as PdfSetFillColorSpaceOperator).ColorSpaceID;
                }

                // Cache lookup comes first. On a miss, the name is resolved as a device space, as
                // Pattern, or through the /ColorSpace entry of the container's /Resources.
                if (!containerColorSpaces.ContainsKey(this.Context))
                {
                    containerColorSpaces[this.Context] = new Dictionary<PdfCosName, Mivoza.Pdf.Graphics.PdfColorSpace>();
                }

                Dictionary<PdfCosName, Mivoza.Pdf.Graphics.PdfColorSpace> colorSpaces = containerColorSpaces[this.Context];
                if (colorSpaces.ContainsKey(colorSpaceName))
                {
                    colorSpace = colorSpaces[colorSpaceName];
                }
                else if ((colorSpaceName.Value == "/DeviceRGB") || (colorSpaceName.Value == "/DeviceCMYK") || (colorSpaceName.Value == "/DeviceGray"))
                {
                    colorSpace = Mivoza.Pdf.Graphics.PdfColorSpace.CreateFromCosColorSpace(colorSpaceName);
                }
                else if (colorSpaceName.Value == "/Pattern")
                {
                    // A bare /Pattern space is built with no base array, since only its Pattern
                    // type is tested later to leave pattern painting alone.
                    colorSpace = new Mivoza.Pdf.Graphics.PdfPatternColorSpace((PdfCosArray)null);
                }
                else
                {
                    // Named spaces come from the current container's resources. If /Resources,
                    // /ColorSpace or the named entry is missing, colorSpace stays null.
                    PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resources != null)
                    {
                        PdfCosDictionary colorSpaceDictionary = resources[PdfNames.ColorSpace] as PdfCosDictionary;
                        if (colorSpaceDictionary != null)
                        {
                            PdfCosObject colorSpaceObject = colorSpaceDictionary[colorSpaceName];
                            if (colorSpaceObject != null)
                            {
                                colorSpace = Mivoza.Pdf.Graphics.PdfColorSpace.CreateFromCosColorSpace(colorSpaceObject);
                            }
                        }
                    }
                }

                // If no space could be resolved, both the stack and the operator stay unchanged
                // and the original operator is written out.
                if (colorSpace != null)
                {
                    // Indexed spaces are initialized here so their lookup table is ready before
                    // later SC/SCN operators convert indexes through it.
                    if (colorSpace.Type == Mivoza.Pdf.Graphics.PdfColorSpaceType.Indexed)
                    {
                        (colorSpace as Mivoza.Pdf.Graphics.PdfIndexedColorSpace).Init();
                    }

                    if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace)
                    {
                        strokeColorSpaces[strokeColorSpaces.Count - 1] = colorSpace;
                        
                        // Pattern spaces keep the original operator so pattern names stay
                        // meaningful. Every other space is replaced in the output by DeviceGray,
                        // while the stack keeps the source space for reading later values.
                        if (colorSpace.Type != Mivoza.Pdf.Graphics.PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceGray);
                        }
                    }
                    else
                    {
                        fillColorSpaces[fillColorSpaces.Count - 1] = colorSpace;

                        if (colorSpace.Type != Mivoza.Pdf.Graphics.PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetFillColorSpaceOperator(PdfNames.DeviceGray);
                        }
                    }

                    // The resolved space is stored under its name for this Context, so the next
                    // use of the same name skips the resource lookup.
                    colorSpaces[colorSpaceName] = colorSpace;
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColor)
            {
                PdfSetStrokeColorOperator setStrokeColorOperator = input as PdfSetStrokeColorOperator;

                // Components are read in the current stroke space. An indexed value, for example,
                // is mapped through the lookup table to its base device color.
                Mivoza.Pdf.Graphics.PdfColorSpace colorSpace = strokeColorSpaces[strokeColorSpaces.Count - 1];
                colorSpace.ConvertToDevice(setStrokeColorOperator.ColorComponents, 0, colorComponents, 0);
                double[] grayComponent = new double[1];

                if (colorSpace.DeviceType == Mivoza.Pdf.Graphics.PdfColorSpaceType.Rgb)
                {
                    // Luminance weights 0.21, 0.72 and 0.07 add up to 1, so the result stays in
                    // 0..1. For example, RGB (1, 0.5, 0) gives 0.21 + 0.36 + 0 = 0.57.
                    grayComponent[0] = 0.21 * colorComponents[0] + 0.72 * colorComponents[1] + 0.07 * colorComponents[2];
                }
                else if (colorSpace.DeviceType == Mivoza.Pdf.Graphics.PdfColorSpaceType.Cmyk)
                {
                    // CMYK is first mapped to RGB by the shared utility and then weighted the same
                    // way as RGB.
                    double r = 0, g = 0, b = 0;
                    Mivoza.Pdf.Graphics.PdfColorUtility.ConvertCmykToRgb(colorComponents, 0, ref r, ref g, ref b);

                    grayComponent[0] = 0.21 * r + 0.72 * g + 0.07 * b;
                }
                else if (colorSpace.DeviceType == Mivoza.Pdf.Graphics.PdfColorSpaceType.Gray)
                {
                    grayComponent[0] = colorComponents[0];
                }

                // If the device type is not RGB, CMYK or gray, grayComponent keeps its initial
                // value of 0. The replacement operator carries one component, which matches the
                // DeviceGray space emitted earlier.
                input = new PdfSetStrokeColorOperator(grayComponent);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColor)
            {
                PdfSetFillColorOperator setFillColorOperator = input as PdfSetFillColorOperator;

                Mivoza.Pdf.Graphics.PdfColorSpace colorSpace = fillColorSpaces[fillColorSpaces.Count - 1];
                colorSpace.ConvertToDevice(setFillColorOperator.ColorComponents, 0, colorComponents, 0);
                double[] grayComponent = new double[1];

                if (colorSpace.DeviceType == Mivoza.Pdf.Graphics.PdfColorSpaceType.Rgb)
                {
                    grayComponent[0] = 0.21 * colorComponents[0] + 0.72 * colorComponents[1] + 0.07 * colorComponents[2];
                }
                else if (colorSpace.DeviceType == Mivoza.Pdf.Graphics.PdfColorSpaceType.Cmyk)
                {
                    double r = 0, g = 0, b = 0;
                    Mivoza.Pdf.Graphics.PdfColorUtility.ConvertCmykToRgb(colorComponents, 0, ref r, ref g, ref b);

                    grayComponent[0] = 0.21 * r + 0.72 * g + 0.07 * b;
                }
                else if (colorSpace.DeviceType == Mivoza.Pdf.Graphics.PdfColorSpaceType.Gray)
                {
                    grayComponent[0] = colorComponents[0];
                }

                input = new PdfSetFillColorOperator(grayComponent);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                PdfSetStrokeColorNOperator setStrokeColorNOperator = input as PdfSetStrokeColorNOperator;

                Mivoza.Pdf.Graphics.PdfColorSpace colorSpace = strokeColorSpaces[strokeColorSpaces.Count - 1];

                // Pattern colors pass through untouched, because their operands name a pattern
                // resource rather than giving color values.
                if (colorSpace.Type != Mivoza.Pdf.Graphics.PdfColorSpaceType.Pattern)
                {
                    colorSpace.ConvertToDevice(setStrokeColorNOperator.ColorComponents, 0, colorComponents, 0);
                    double[] grayComponent = new double[1];

                    if (colorSpace.DeviceType == Mivoza.Pdf.Graphics.PdfColorSpaceType.Rgb)
                    {
                        grayComponent[0] = 0.21 * colorComponents[0] + 0.72 * colorComponents[1] + 0.07 * colorComponents[2];
                    }
                    else if (colorSpace.DeviceType == Mivoza.Pdf.Graphics.PdfColorSpaceType.Cmyk)
                    {
                        double r = 0, g = 0, b = 0;
                        Mivoza.Pdf.Graphics.PdfColorUtility.ConvertCmykToRgb(colorComponents, 0, ref r, ref g, ref b);

                        grayComponent[0] = 0.21 * r + 0.72 * g + 0.07 * b;
                    }
                    else if (colorSpace.DeviceType == Mivoza.Pdf.Graphics.PdfColorSpaceType.Gray)
                    {
                        grayComponent[0] = colorComponents[0];
                    }

                    // The SCN form is replaced by the plain SC form, since one gray value needs no
                    // pattern operand.
                    input = new PdfSetStrokeColorOperator(grayComponent);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColorN)
            {
                PdfSetFillColorNOperator setFillColorNOperator = input as PdfSetFillColorNOperator;

                Mivoza.Pdf.Graphics.PdfColorSpace colorSpace = fillColorSpaces[fillColorSpaces.Count - 1];

                if (colorSpace.Type != Mivoza.Pdf.Graphics.PdfColorSpaceType.Pattern)
                {
                    colorSpace.ConvertToDevice(setFillColorNOperator.ColorComponents, 0, colorComponents, 0);
                    double[] grayComponent = new double[1];

                    if (colorSpace.DeviceType == Mivoza.Pdf.Graphics.PdfColorSpaceType.Rgb)
                    {
                        grayComponent[0] = 0.21 * colorComponents[0] + 0.72 * colorComponents[1] + 0.07 * colorComponents[2];
                    }
                    else if (colorSpace.DeviceType == Mivoza.Pdf.Graphics.PdfColorSpaceType.Cmyk)
                    {
                        double r = 0, g = 0, b = 0;
                        Mivoza.Pdf.Graphics.PdfColorUtility.ConvertCmykToRgb(colorComponents, 0, ref r, ref g, ref b);

                        grayComponent[0] = 0.21 * r + 0.72 * g + 0.07 * b;
                    }
                    else if (colorSpace.DeviceType == Mivoza.Pdf.Graphics.PdfColorSpaceType.Gray)
                    {
                        grayComponent[0] = colorComponents[0];
                    }

                    input = new PdfSetFillColorOperator(grayComponent);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetCmykStroke)
            {
                PdfSetCmykStrokeOperator setCmykStrokeOperator = input as PdfSetCmykStrokeOperator;

                // The four operands are packed into an array because the CMYK-to-RGB utility reads
                // its input from an array at an offset.
                double[] cmykComponents = new double[] { setCmykStrokeOperator.C, setCmykStrokeOperator.M, setCmykStrokeOperator.Y, setCmykStrokeOperator.K };
                double r = 0, g = 0, b = 0;
                Mivoza.Pdf.Graphics.PdfColorUtility.ConvertCmykToRgb(cmykComponents, 0, ref r, ref g, ref b);

                // The CMYK operator becomes a single gray operator, so no separate color space
                // operator is needed.
                input = new PdfSetGrayStrokeOperator(0.21 * r + 0.72 * g + 0.07 * b);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetCmykFill)
            {
                PdfSetCmykFillOperator setCmykFillOperator = input as PdfSetCmykFillOperator;

                double[] cmykComponents = new double[] { setCmykFillOperator.C, setCmykFillOperator.M, setCmykFillOperator.Y, setCmykFillOperator.K };
                double r = 0, g = 0, b = 0;
                Mivoza.Pdf.Graphics.PdfColorUtility.ConvertCmykToRgb(cmykComponents, 0, ref r, ref g, ref b);

                input = new PdfSetGrayFillOperator(0.21 * r + 0.72 * g + 0.07 * b);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbStroke)
            {
                PdfSetRgbStrokeOperator setRgbStrokeOperator = input as PdfSetRgbStrokeOperator;

                // Same weights as the other RGB paths. For example, RGB (0, 0, 1) gives gray 0.07.
                input = new PdfSetGrayStrokeOperator(0.21 * setRgbStrokeOperator.R + 0.72 * setRgbStrokeOperator.G + 0.07 * setRgbStrokeOperator.B);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbFill)
            {
                PdfSetRgbFillOperator setRgbFillOperator = input as PdfSetRgbFillOperator;

                input = new PdfSetGrayFillOperator(0.21 * setRgbFillOperator.R + 0.72 * setRgbFillOperator.G + 0.07 * setRgbFillOperator.B);
            }
            else if (input.Type == PdfContentStreamOperatorType.BeginImageData)
            {
                PdfBeginImageDataOperator beginImageDataOperator = input as PdfBeginImageDataOperator;
                // The inline image's color space is read from its own dictionary, not from page
                // resources.
                Mivoza.Pdf.Graphics.PdfColorSpace colorSpace = Mivoza.Pdf.Graphics.PdfColorSpace.CreateFromCosColorSpace(beginImageDataOperator.ImageDictionary[PdfNames.ColorSpace]);


                if (colorSpace != null)
                {
                    if (colorSpace.Type != Mivoza.Pdf.Graphics.PdfColorSpaceType.Gray)
                    {
                        // Gray inline images and images without data are left as they are.
                        if (beginImageDataOperator.ImageData != null)
                        {
                            // The inline data is wrapped in a temporary stream that carries the
                            // image's dictionary entries, so the shared image conversion path can
                            // handle it like an XObject.
                            PdfCosStream tempImageStream = new PdfCosStream(beginImageDataOperator.ImageDictionary.Entries);
                            tempImageStream.InternalStream = new PdfBlockStream();

                            tempImageStream.InternalStream.Write(beginImageDataOperator.ImageData, 0, beginImageDataOperator.ImageData.Length);
                            PdfCosStream convertedImageStream = this.ConvertImage(tempImageStream, colorSpace, false);

                            // Conversion runs without compression, so the converted stream's
                            // decoded data is written back directly as the inline bytes, and the
                            // ColorSpace entry is taken from the converted stream.
                            beginImageDataOperator.ImageData = ((PdfBlockStream)convertedImageStream.DecodedStream).ToArray();
                            beginImageDataOperator.ImageDictionary[PdfNames.ColorSpace] = convertedImageStream[PdfNames.ColorSpace];
                        }
                    }
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.DisplayXObject)
            {
                // Only XObjects that this operator type identifies as images are converted. Other
                // XObjects pass through untouched.
                PdfDisplayImageXObjectOperator displayImageXObjectOperator = input as PdfDisplayImageXObjectOperator;
                if (displayImageXObjectOperator != null)
                {
                    PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resources != null)
                    {
                        PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;
                        if (xObjects != null)
                        {
                            // The image is looked up by the operator's name in the current
                            // container's /XObject resources. A missing resource or a non-stream
                            // entry is skipped.
                            PdfCosStream iobject = xObjects[displayImageXObjectOperator.ImageID] as PdfCosStream;
                            if (iobject != null)
                            {
                                Mivoza.Pdf.Graphics.PdfColorSpace colorSpace = Mivoza.Pdf.Graphics.PdfColorSpace.CreateFromCosColorSpace(iobject[PdfNames.ColorSpace]);
                                if (colorSpace != null)
                                {
                                    if (colorSpace.Type != Mivoza.Pdf.Graphics.PdfColorSpaceType.Gray)
                                    {
                                        // The resource entry is replaced in place, so the
                                        // unchanged Do operator now paints the gray image. For
                                        // indexed images the same stream object is returned after
                                        // its palette has been rewritten.
                                        PdfCosStream convertedObject = this.ConvertImage(iobject, colorSpace, true);
                                        xObjects[displayImageXObjectOperator.ImageID] = convertedObject;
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
        /// Shadings that already use Gray or CalGray are left alone, and so are those with no color
        /// space.
        /// </summary>
        protected override void TransformShading(Mivoza.Pdf.Graphics.PdfShading shading)
        {
            if (shading.ColorSpace != null)
            {
                if ((shading.ColorSpace.Type != Mivoza.Pdf.Graphics.PdfColorSpaceType.Gray) && (shading.ColorSpace.Type != Mivoza.Pdf.Graphics.PdfColorSpaceType.CalGray))
                {
                    shading.ConvertToGray();
                }
            }
        }

        protected override void CleanUp()
        {
            _ = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
        }

        /// <summary>
        /// Indexed images keep their sample data and get only a new palette. All other images are
        /// decoded and rebuilt as 8-bit gray. Returns the stream to use in place of imageStream.
        /// </summary>
        private PdfCosStream ConvertImage(PdfCosStream imageStream, Mivoza.Pdf.Graphics.PdfColorSpace colorSpace, bool compress)
        {
            if (colorSpace.Type == Mivoza.Pdf.Graphics.PdfColorSpaceType.Indexed)
            {
                Mivoza.Pdf.Graphics.PdfIndexedColorSpace indexedColorSpace = colorSpace as Mivoza.Pdf.Graphics.PdfIndexedColorSpace;
                // An indexed space whose base is already gray needs no change, and the original
                // stream is returned.
                if (indexedColorSpace.BaseColorSpace.DeviceType != Mivoza.Pdf.Graphics.PdfColorSpaceType.Gray)
                {
                    indexedColorSpace.Init();
                    byte[] colorTable = indexedColorSpace.RgbColorTable;

                    // The RGB table has 3 bytes per entry; any trailing bytes past a full multiple
                    // of 3 are ignored.
                    int count = colorTable.Length / 3;
                    byte[] grayColorTable = new byte[count];

                    for (int i = 0; i < count; i++)
                    {
                        // The 0.5 added before the byte cast rounds to nearest. For example, entry
                        // (255, 128, 0) gives 53.55 + 92.16 + 0 = 145.71, which rounds to 146.
                        grayColorTable[i] = (byte)(0.21 * colorTable[3 * i] + 0.72 * colorTable[3 * i + 1] + 0.07 * colorTable[3 * i + 2] + 0.5);
                    }

                    // Index values in the samples stay valid because the gray table keeps the same
                    // number of entries in the same order.
                    indexedColorSpace.BaseColorSpace = new Mivoza.Pdf.Graphics.PdfGrayColorSpace();
                    indexedColorSpace.ColorTable = grayColorTable;
                }
            }
            else
            {
                PdfVisualImage visualImage = Mivoza.Pdf.Imaging.PdfImageDecoder.DecodeImage(imageStream);
                imageStream = this.ConvertToGrayImage(visualImage, compress);
            }

            return imageStream;
        }

        /// <summary>
        /// Reads the decoded image row by row and writes one 8-bit gray byte per pixel into a new
        /// image XObject stream. Flate compression is optional.
        /// </summary>
        private PdfCosStream ConvertToGrayImage(PdfVisualImage image, bool compress)
        {
            PdfBlockStream imageStream = new PdfBlockStream();

            int colorComponentCount = image.ColorSpace.ColorComponentCount;
            int width = image.Width;
            int height =  image.Height;
            bool isRgb = image.ColorSpace.Type == Mivoza.Pdf.Graphics.PdfColorSpaceType.Rgb;

            // Only the sample depths 1, 2, 4, 8 and 16 are unpacked.
            if ((image.BitsPerComponent == 1) || (image.BitsPerComponent == 2) || (image.BitsPerComponent == 4) || (image.BitsPerComponent == 8) || (image.BitsPerComponent == 16))
            {
                // Dimensions are rejected before any buffers are sized from them. The RGB path
                // reads three components per pixel, so an RGB image with fewer than 3 components
                // is rejected.
                if ((width < 0) || (height < 0) || (colorComponentCount <= 0) || (colorComponentCount > colorComponents.Length) || (isRgb && (colorComponentCount < 3)))
                {
                    throw new ArgumentOutOfRangeException(nameof(image));
                }

                double[] inputValues = new double[colorComponentCount];
                double rValue = 0.0, gValue = 0.0, bValue = 0.0, grayValue = 0.0;
                // Checked arithmetic turns an oversized width into an OverflowException instead of
                // a wrapped, too-small buffer.
                byte[] row = new byte[checked(width * colorComponentCount)];
                // The packed row length is rounded up to whole bytes. For example, width 10 with 3
                // components at 4 bits is 120 bits, or 15 bytes; at 16 bits it is 480 bits, or 60
                // bytes.
                byte[] packedRow = new byte[checked((width * colorComponentCount * image.BitsPerComponent + 7) / 8)];

                for (int i = 0; i < height; i++)
                {
                    // Each row is read separately, because PDF image rows start on a byte
                    // boundary.
                    int readBytes = image.ImageStream.Read(packedRow, 0, packedRow.Length);
                    UnpackRow(packedRow, row, image.BitsPerComponent);

                    for (int j = 0; j < width; j++)
                    {
                        // The RGB path weights the unpacked 0..255 bytes directly, with no device
                        // conversion, so the result is already on the byte scale.
                        if (isRgb)
                        {
                            grayValue = 0.21 * row[j * colorComponentCount] + 0.72 * row[j * colorComponentCount + 1] + 0.07 * row[j * colorComponentCount + 2];
                            imageStream.WriteByte((byte)(grayValue + 0.5));
                        }
                        else
                        {
                            for (int k = 0; k < colorComponentCount; k++)
                            {
                                // Other spaces get each component scaled to 0..1 before conversion
                                // to device color.
                                inputValues[k] = row[j * colorComponentCount + k] / 255.0;
                            }

                            image.ColorSpace.ConvertToDevice(inputValues, 0, colorComponents, 0);

                            if (image.ColorSpace.DeviceType == Mivoza.Pdf.Graphics.PdfColorSpaceType.Rgb)
                            {
                                grayValue = 0.21 * colorComponents[0] + 0.72 * colorComponents[1] + 0.07 * colorComponents[2];
                            }
                            else if (image.ColorSpace.DeviceType == Mivoza.Pdf.Graphics.PdfColorSpaceType.Cmyk)
                            {
                                Mivoza.Pdf.Graphics.PdfColorUtility.ConvertCmykToRgb(colorComponents, 0, ref rValue, ref gValue, ref bValue);
                                grayValue = 0.21 * rValue + 0.72 * gValue + 0.07 * bValue;
                            }
                            else if (image.ColorSpace.DeviceType == Mivoza.Pdf.Graphics.PdfColorSpaceType.Gray)
                            {
                                grayValue = colorComponents[0];
                            }

                            // Device results are in 0..1, so they are scaled to 255 and rounded.
                            // For example, 0.57 becomes 145.35 + 0.5, cast to 145.
                            imageStream.WriteByte((byte)(grayValue * 255.0 + 0.5));
                        }
                    }
                }
            }

            // The stream is rewound so compression, or a later reader, starts at the first gray
            // byte.
            imageStream.Position = 0;

            PdfCosStream convertedGrayImage = new PdfCosStream();
            convertedGrayImage[PdfNames.Type] = PdfNames.XObject;
            convertedGrayImage[PdfNames.Subtype] = PdfNames.Image;
            convertedGrayImage[PdfNames.Width] = new PdfCosNumber(image.Width);
            convertedGrayImage[PdfNames.Height] = new PdfCosNumber(image.Height);
            convertedGrayImage[PdfNames.ColorSpace] = PdfNames.DeviceGray;
            convertedGrayImage[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
            // A soft mask and a stencil mask stay valid for the gray image. A color key Mask array
            // holds ranges per source component, and the source Decode array is already applied
            // to the gray values, so neither of those is carried over.
            convertedGrayImage[PdfNames.SMask] = image.CosStream[PdfNames.SMask];
            convertedGrayImage[PdfNames.Mask] = image.CosStream[PdfNames.Mask] as PdfCosStream;

            // XObjects are compressed with Flate, while inline images stay raw so their bytes can
            // be copied back into the content stream.
            if (compress)
            {
                convertedGrayImage[PdfNames.Filter] = PdfNames.FlateDecode;
                convertedGrayImage.InternalStream = Mivoza.Pdf.Core.Filters.Filter.Compress(imageStream);
            }
            else
            {
                convertedGrayImage.InternalStream = imageStream;
            }

            return convertedGrayImage;
        }

        /// <summary>
        /// Expands one packed row into one byte per sample on a 0..255 scale. row.Length sets how
        /// many samples are read.
        /// </summary>
        private static void UnpackRow(byte[] packed, byte[] row, int bitsPerComponent)
        {
            // maxValue is the largest sample at this depth, for example 15 for 4 bits. For 16 bits
            // it is unused.
            int maxValue = (1 << bitsPerComponent) - 1;
            for (int s = 0; s < row.Length; s++)
            {
                // For 16-bit samples only the first byte of each pair is kept; PDF stores the
                // high-order byte first.
                if (bitsPerComponent == 16)
                {
                    row[s] = packed[2 * s];
                }
                else
                {
                    int bitOffset = s * bitsPerComponent;
                    // Samples are packed most significant bit first. For example, with 4 bits and
                    // s = 3, bitOffset is 12, so the sample is byte 1 shifted right by 8 - 4 - 4 =
                    // 0 and masked with 15.
                    int value = (packed[bitOffset >> 3] >> (8 - bitsPerComponent - (bitOffset & 7))) & maxValue;
                    // Scales to the full byte range. For example, a 4-bit sample of 7 gives 7 *
                    // 255 / 15 = 119, and a 1-bit sample of 1 gives 255.
                    row[s] = (byte)(value * 255 / maxValue);
                }
            }
        }
    }
}
