/*
 * Rewrites a content stream one operator at a time so that every color it sets is expressed in
 * DeviceRGB. Two parallel stacks track the current stroke and fill color spaces across q/Q
 * nesting, so later color-value operators can be converted from whichever space was last selected.
 * Color space names are resolved against the current container's resources and cached per
 * container. Inline images and image XObjects with non-gray color spaces are converted as they are
 * met, either by relabeling their color space, rewriting an indexed palette, or decoding and
 * re-encoding the pixels as 8-bit RGB. The base PdfPageTransform calls TransformOperator for each
 * operator and follows forms and tiling patterns with this same instance.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// A page transform for converting page content to RGB color space.
    /// </summary>
    public class PdfConvertToRgbTransform : PdfPageTransform
    {
        // Current color space.
        private List<PdfColorSpace> colorSpaceStack;

        // Current color space for fill operations.
        private List<PdfColorSpace> currentFillColorSpaceStack;

        // Color space cache for [PdfContentStreamContainer => [CosName => PdfColorSpace]].
        private Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>> containerColorSpaceCache;

        // Used for supporting subset instancing.
        private bool rgbSet;

        /// <summary>
        /// Create new instance of PdfConvertToRgbTransform class.
        /// </summary>
        public PdfConvertToRgbTransform()
        {
            // The top entry is the current stroke color space. It starts as gray, the PDF default,
            // so a stroke color set before any CS is converted as one gray component. The stack
            // always keeps at least this one entry, and the Q handling below relies on that.
            colorSpaceStack = new List<PdfColorSpace>();
            colorSpaceStack.Add(new PdfGrayColorSpace());

            currentFillColorSpaceStack = new List<PdfColorSpace>();
            // Fill counterpart of the stroke stack, pushed and popped in step with it and also
            // starting from gray.
            currentFillColorSpaceStack.Add(new PdfGrayColorSpace());

            // A color space name only has meaning inside the resources of its own container, so
            // the cache is keyed by container first; the same name in a page and in a form it
            // draws can resolve to different spaces.
            containerColorSpaceCache = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>>();

            // True until this instance sees its first operator. The flag is never set back, so
            // forms and patterns later transformed through the same instance do not get the RGB
            // preamble again.
            rgbSet = true;
        }

        /// <summary>
        /// Appends to output either the operator unchanged or a replacement, plus a preamble before
        /// the very first operator. Color space operators update the stack top and are swapped for
        /// DeviceRGB; color value operators are converted from the tracked space; image operators
        /// convert the referenced image data.
        /// </summary>
        protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            if (rgbSet)
            {
                // Preamble: both stroke and fill become DeviceRGB black (0 0 0), matching the
                // gray-black start the stacks assume, so the rewritten stream begins with the same
                // visible colors.
                PdfSetStrokeColorSpaceOperator setStrokeColorSpaceOperator = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceRGB);
                output.Add(setStrokeColorSpaceOperator);

                PdfSetStrokeColorOperator setStrokeColorOperator = new PdfSetStrokeColorOperator(new double[] { 0, 0, 0 });
                output.Add(setStrokeColorOperator);

                PdfSetFillColorSpaceOperator setfillColorSpaceOperator = new PdfSetFillColorSpaceOperator(PdfNames.DeviceRGB);
                output.Add(setfillColorSpaceOperator);

                PdfSetFillColorOperator setFillColorOperator = new PdfSetFillColorOperator(new double[] { 0, 0, 0 });
                output.Add(setFillColorOperator);

                rgbSet = false;
            }

            // Handle 'q' and 'Q'.
            if (input.Type == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // q duplicates the current top on both stacks, so a CS or cs inside the group only
                // changes the copy and Q brings back the outer space.
                colorSpaceStack.Add(colorSpaceStack[colorSpaceStack.Count - 1]);
                currentFillColorSpaceStack.Add(currentFillColorSpaceStack[currentFillColorSpaceStack.Count - 1]);
            }
            else if (input.Type == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // A 'Q' without a matching 'q' leaves the initial state in place.
                if (colorSpaceStack.Count > 1)
                {
                    colorSpaceStack.RemoveAt(colorSpaceStack.Count - 1);
                }
                if (currentFillColorSpaceStack.Count > 1)
                {
                    currentFillColorSpaceStack.RemoveAt(currentFillColorSpaceStack.Count - 1);
                }
            }

            // Handle 'CS' and 'cs'.
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace || input.Type == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                // Lookup color space.
                PdfColorSpace colorSpace = null;

                PdfCosName colorSpaceName = null;

                // CS and cs arrive as different operator classes that both carry ColorSpaceID;
                // anything that is not the stroke form is taken as the fill form, which the
                // enclosing type test guarantees.
                if (((input as PdfSetStrokeColorSpaceOperator)) != null)
                {
                    colorSpaceName = (input as PdfSetStrokeColorSpaceOperator).ColorSpaceID;
                }
                else
                {
                    colorSpaceName = (input as PdfSetFillColorSpaceOperator).ColorSpaceID;
                }

                // Creates the per-container cache on first use, so a container with no CS or cs
                // operators never gets an entry.
                if (!containerColorSpaceCache.ContainsKey(Context))
                {
                    containerColorSpaceCache[Context] = new Dictionary<PdfCosName, PdfColorSpace>();
                }
                Dictionary<PdfCosName, PdfColorSpace> colorSpaceCache = containerColorSpaceCache[Context];

                // A cached name skips the resource lookup. Only resolved spaces are stored below,
                // so a name that failed to resolve is looked up again each time it is used.
                if (colorSpaceCache.ContainsKey(colorSpaceName))
                {
                    colorSpace = colorSpaceCache[colorSpaceName];
                }
                else
                {
                    // The three device families are built straight from the name because they need
                    // no resource entry.
                    if (colorSpaceName.Value == "/DeviceRGB" || colorSpaceName.Value == "/DeviceCMYK" || colorSpaceName.Value == "/DeviceGray")
                    {
                        colorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceName);
                    }
                    else
                    {
                        // Any other name is looked up in the current container's Resources, then
                        // its ColorSpace dictionary. If any of these is missing, colorSpace stays
                        // null and the operator passes through unchanged, with the stack top left
                        // as it was.
                        PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                        if (resources != null)
                        {
                            PdfCosDictionary colorSpaces = resources[PdfNames.ColorSpace] as PdfCosDictionary;
                            if (colorSpaces != null)
                            {
                                PdfCosObject colorSpaceObj = colorSpaces[colorSpaceName];
                                if (colorSpaceObj != null)
                                {
                                    colorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceObj);
                                }
                            }
                        }
                    }
                }

                if (colorSpace != null)
                {
                    // Indexed color space should be initialized first to be able to access the lookup table.
                    if (colorSpace.Type == PdfColorSpaceType.Indexed)
                    {
                        (colorSpace as PdfIndexedColorSpace).Init();
                    }

                    if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace)
                    {
                        // The stack is updated even for Pattern, so the SCN branch below can tell
                        // that its operands must not be converted.
                        colorSpaceStack[colorSpaceStack.Count - 1] = colorSpace;

                        // Pattern color spaces usually directly precede SCN operators, no need to replace these.
                        if (colorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            // The emitted CS always names DeviceRGB, because every following SC or
                            // SCN in a non-pattern space is rewritten into three RGB components.
                            input = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceRGB);
                        }
                    }
                    else
                    {
                        currentFillColorSpaceStack[currentFillColorSpaceStack.Count - 1] = colorSpace;

                        // Pattern color spaces usually directly precede SCN operators, no need to replace these.
                        if (colorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetFillColorSpaceOperator(PdfNames.DeviceRGB);
                        }
                    }

                    colorSpaceCache[colorSpaceName] = colorSpace;
                }
            }

            // Handle 'SC'
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColor)
            {
                // Convert color into RGB
                if (colorSpaceStack[colorSpaceStack.Count - 1].Type != PdfColorSpaceType.Rgb)
                {
                    PdfSetStrokeColorOperator op = input as PdfSetStrokeColorOperator;
                    // ConvertToRgb puts the result as 0-255 values into the first three bytes of
                    // the shared workBuffer; dividing by 255 gives the 0-1 operands SC expects.
                    // For example, bytes 255, 128, 0 become 1.0, about 0.502 and 0.0.
                    colorSpaceStack[colorSpaceStack.Count - 1].ConvertToRgb(op.ColorComponents, 0, workBuffer, 0);

                    double[] srgb = new double[3];
                    for (int i = 0; i < 3; i++)
                    {
                        srgb[i] = (double)workBuffer[i] / 255;
                    }
                    input = new PdfSetStrokeColorOperator(srgb);
                }
            }

            // Handle 'sc'
            else if (input.Type == PdfContentStreamOperatorType.SetFillColor)
            {
                // Convert color into RGB
                if (currentFillColorSpaceStack[currentFillColorSpaceStack.Count - 1].Type != PdfColorSpaceType.Rgb)
                {
                    PdfSetFillColorOperator op = input as PdfSetFillColorOperator;
                    PdfColorSpace fillColorSpace = currentFillColorSpaceStack[currentFillColorSpaceStack.Count - 1];
                    fillColorSpace.ConvertToRgb(op.ColorComponents, 0, workBuffer, 0);

                    double[] srgb = new double[3];
                    for (int i = 0; i < 3; i++)
                    {
                        srgb[i] = (double)workBuffer[i] / 255;
                    }
                    input = new PdfSetFillColorOperator(srgb);
                }
            }

            // Handle 'SCN'
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                // Convert color into RGB
                if ((colorSpaceStack[colorSpaceStack.Count - 1].Type != PdfColorSpaceType.Rgb) &&
                    (colorSpaceStack[colorSpaceStack.Count - 1].Type != PdfColorSpaceType.Pattern))
                {
                    // Pattern is excluded so the pattern name and operands stay as they are; the
                    // base class only follows a tiling pattern when it finds this very operator
                    // object in the output, which holds only when it is not replaced here.
                    PdfSetStrokeColorNOperator op = input as PdfSetStrokeColorNOperator;
                    colorSpaceStack[colorSpaceStack.Count - 1].ConvertToRgb(op.ColorComponents, 0, workBuffer, 0);

                    double[] srgb = new double[3];
                    for (int i = 0; i < 3; i++)
                    {
                        srgb[i] = (double)workBuffer[i] / 255;
                    }
                    // A converted SCN is emitted as a plain SC with three components, matching the
                    // DeviceRGB space that the rewritten CS has already selected.
                    input = new PdfSetStrokeColorOperator(srgb);
                }
            }

            // Handle 'scn'
            else if (input.Type == PdfContentStreamOperatorType.SetFillColorN)
            {
                // Convert color into RGB
                if ((currentFillColorSpaceStack[currentFillColorSpaceStack.Count - 1].Type != PdfColorSpaceType.Rgb) &&
                    (currentFillColorSpaceStack[currentFillColorSpaceStack.Count - 1].Type != PdfColorSpaceType.Pattern))
                {
                    PdfSetFillColorNOperator op = input as PdfSetFillColorNOperator;

                    PdfColorSpace fillColorSpace = currentFillColorSpaceStack[currentFillColorSpaceStack.Count - 1];
                    fillColorSpace.ConvertToRgb(op.ColorComponents, 0, workBuffer, 0);

                    double[] srgb = new double[3];
                    for (int i = 0; i < 3; i++)
                    {
                        srgb[i] = (double)workBuffer[i] / 255;
                    }
                    // As with SCN, the replacement is a plain sc, so the base class finds no
                    // SetFillColorN object in the output and does not look for a pattern.
                    input = new PdfSetFillColorOperator(srgb);
                }
            }

            // Handle 'G'
            else if (input.Type == PdfContentStreamOperatorType.SetGrayStroke)
            {
                PdfSetGrayStrokeOperator op = input as PdfSetGrayStrokeOperator;
                // A gray level maps to three equal RGB components, so G 0.5 becomes RG 0.5 0.5
                // 0.5.
                input = new PdfSetRgbStrokeOperator(op.G, op.G, op.G);
            }

            // Handle 'g'
            else if (input.Type == PdfContentStreamOperatorType.SetGrayFill)
            {
                PdfSetGrayFillOperator op = input as PdfSetGrayFillOperator;
                input = new PdfSetRgbFillOperator(op.G, op.G, op.G);
            }

            // Handle 'K'
            else if (input.Type == PdfContentStreamOperatorType.SetCmykStroke)
            {
                PdfSetCmykStrokeOperator op = input as PdfSetCmykStrokeOperator;
                double[] cmykColorComponents = new double[] { op.C, op.M, op.Y, op.K };
                // A fresh CMYK color space does the conversion, independent of the tracked stroke
                // space, since K always carries its own four components.
                new PdfCmykColorSpace().ConvertToRgb(cmykColorComponents, 0, workBuffer, 0);

                double[] srgb = new double[3];
                for (int i = 0; i < 3; i++)
                {
                    srgb[i] = (double)workBuffer[i] / 255;
                }
                input = new PdfSetRgbStrokeOperator(srgb[0], srgb[1], srgb[2]);
            }

            // Handle 'k'
            else if (input.Type == PdfContentStreamOperatorType.SetCmykFill)
            {
                PdfSetCmykFillOperator op = input as PdfSetCmykFillOperator;
                double[] cmykColorComponents = new double[] { op.C, op.M, op.Y, op.K };
                new PdfCmykColorSpace().ConvertToRgb(cmykColorComponents, 0, workBuffer, 0);

                double[] srgb = new double[3];
                for (int i = 0; i < 3; i++)
                {
                    srgb[i] = (double)workBuffer[i] / 255;
                }
                input = new PdfSetRgbFillOperator(srgb[0], srgb[1], srgb[2]);
            }

            // Handle 'BI'
            else if (input.Type == PdfContentStreamOperatorType.BeginImageData)
            {
                PdfBeginImageDataOperator op = input as PdfBeginImageDataOperator;
                // The inline image's own ColorSpace entry decides the conversion; gray images are
                // left as they are, and so is an image without data.
                PdfColorSpace colorSpace = PdfColorSpace.CreateFromCosColorSpace(op.ImageDictionary[PdfNames.ColorSpace]);

                if (colorSpace != null && colorSpace.Type != PdfColorSpaceType.Gray)
                {
                    if (op.ImageData != null)
                    {
                        // The raw inline bytes are wrapped in a temporary stream that carries the
                        // image dictionary's entries, so the converter used for XObjects can
                        // decode them. The converted stream's decoded bytes and its ColorSpace
                        // entry are then written back into the operator, which is emitted in
                        // place.
                        PdfCosStream tempImage = new PdfCosStream(op.ImageDictionary.Entries);
                        tempImage.InternalStream = new PdfBlockStream();
                        tempImage.InternalStream.Write(op.ImageData, 0, op.ImageData.Length);

                        PdfCosStream convertedImage = ConvertImageToRgb(tempImage, colorSpace, false);
                        op.ImageData = (convertedImage.DecodedStream as PdfBlockStream).ToArray();
                        op.ImageDictionary[PdfNames.ColorSpace] = convertedImage[PdfNames.ColorSpace];
                    }
                }
            }

            // Handle 'Do'
            else if (input.Type == PdfContentStreamOperatorType.DisplayXObject)
            {
                // Only image XObjects match this cast; a form XObject is a different operator
                // class, and the base class follows it recursively.
                PdfDisplayImageXObjectOperator op = input as PdfDisplayImageXObjectOperator;
                if (op != null)
                {
                    PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resources != null)
                    {
                        PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;
                        if (xObjects != null)
                        {
                            PdfCosStream xObject = xObjects[op.ImageID] as PdfCosStream;
                            if (xObject != null)
                            {
                                PdfColorSpace colorSpace = PdfColorSpace.CreateFromCosColorSpace(xObject[PdfNames.ColorSpace]);
                                if (colorSpace != null && colorSpace.Type != PdfColorSpaceType.Gray)
                                {
                                    if (colorSpace.Type != PdfColorSpaceType.Rgb)
                                    {
                                        // The converted stream is stored under the same ID in the
                                        // XObject resources, so the Do operator itself is emitted
                                        // unchanged and a later Do of that ID reads the replaced
                                        // entry.
                                        PdfCosStream convertedImage = ConvertImageToRgb(xObject, colorSpace, false);
                                        xObjects[op.ImageID] = convertedImage;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            output.Add(input);
        }

        protected override void CleanUp()
        {
            PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
        }

        /// <summary>
        /// Returns an image stream in one of four ways chosen by type. CalGray and CalRgb keep
        /// their samples, and only the ColorSpace entry of the given stream is rewritten before
        /// that same stream is returned. For Indexed, the palette changes instead of the samples.
        /// Every other space is decoded to pixels and re-encoded by CreateRgbImage as a new stream.
        /// </summary>
        private PdfCosStream ConvertImageToRgb(PdfCosStream image, PdfColorSpace colorSpace, bool compress)
        {
            if (colorSpace.Type == PdfColorSpaceType.CalGray)
            {
                image[PdfNames.ColorSpace] = PdfNames.DeviceGray;
            }
            else if (colorSpace.Type == PdfColorSpaceType.CalRgb)
            {
                image[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
            }
            else if (colorSpace.Type == PdfColorSpaceType.Indexed)
            {
                PdfIndexedColorSpace indexedCS = colorSpace as PdfIndexedColorSpace;
                // An indexed space over gray or RGB is left as it is. Otherwise Init builds
                // RgbColorTable, and that table becomes the palette of a new RGB base, so the
                // index samples in the image stay valid without being touched.
                if (indexedCS.BaseColorSpace.Type != PdfColorSpaceType.Gray &&
                    indexedCS.BaseColorSpace.Type != PdfColorSpaceType.Rgb)
                {
                    indexedCS.Init();
                    byte[] t = indexedCS.RgbColorTable;
                    indexedCS.BaseColorSpace = new PdfRgbColorSpace();
                    indexedCS.ColorTable= t;
                }
            }
            else
            {
                PdfVisualImage visualImage = PdfImageDecoder.DecodeImage(image);
                image = CreateRgbImage(visualImage, compress);
            }

            return image;
        }

        /// <summary>
        /// Builds an 8-bit DeviceRGB image XObject with the source width and height, three bytes
        /// per pixel, Flate-compressed only when asked. The 8-bit path reads one pixel's components
        /// at a time; other depths are unpacked row by row.
        /// </summary>
        private PdfCosStream CreateRgbImage(PdfVisualImage visualImage, bool compress)
        {
            PdfBlockStream value = new PdfBlockStream();
            int colorComponent = visualImage.ColorSpace.ColorComponentCount;

            if (visualImage.BitsPerComponent == 8)
            {
                double[] components = new double[colorComponent];
                // Reads one pixel's component bytes into workBuffer and stops at the first read
                // that returns fewer. The bytes are copied into components as 0-1 values before
                // ConvertToRgb overwrites the start of the same buffer with the RGB result.
                while (visualImage.ImageStream.Read(workBuffer, 0, colorComponent) == colorComponent)
                {
                    for (int j = 0; j < colorComponent; j++)
                    {
                        components[j] = (double)workBuffer[j] / 255;
                    }
                    visualImage.ColorSpace.ConvertToRgb(components, 0, workBuffer, 0);
                    value.Write(workBuffer, 0, 3);
                }
            }
            else
            {
                int bits = visualImage.BitsPerComponent;
                int width = visualImage.Width;
                int height = visualImage.Height;
                // Rows are padded to whole bytes: for width 3, one component and 4 bits, a row is
                // (12 + 7) / 8 = 2 bytes, with the last half byte unused.
                byte[] row = new byte[(width * colorComponent * bits + 7) / 8];
                // Largest sample value at this depth, 15 for 4 bits, used to scale samples to 0-1.
                double maxValue = (1 << bits) - 1;
                double[] components = new double[colorComponent];
                for (int y = 0; y < height; y++)
                {
                    int read = 0;
                    int count;
                    // A read may return fewer bytes than asked, so the row is filled in a loop; a
                    // short final row ends the conversion, and the rows already converted are
                    // kept.
                    while (read < row.Length && (count = visualImage.ImageStream.Read(row, read, row.Length - read)) > 0)
                    {
                        read += count;
                    }
                    if (read < row.Length)
                    {
                        break;
                    }
                    // bitPos restarts at each row, so the padding bits at the end of the previous
                    // row are skipped.
                    int bitPos = 0;
                    for (int x = 0; x < width; x++)
                    {
                        for (int j = 0; j < colorComponent; j++)
                        {
                            int sample = 0;
                            for (int b = 0; b < bits; b++, bitPos++)
                            {
                                // Samples are packed with the most significant bit first: bit
                                // bitPos comes from byte bitPos / 8, counting from its high bit.
                                // With 4 bits and a byte 0xA3, the first sample is 0xA = 10,
                                // giving 10 / 15, about 0.667.
                                sample = (sample << 1) | ((row[bitPos >> 3] >> (7 - (bitPos & 7))) & 1);
                            }
                            components[j] = sample / maxValue;
                        }
                        visualImage.ColorSpace.ConvertToRgb(components, 0, workBuffer, 0);
                        value.Write(workBuffer, 0, 3);
                    }
                }
            }

            // Rewinds the collected pixels so they are read from the start, whether they are
            // stored as they are or compressed.
            value.Position = 0;
            PdfCosStream imageStream = new PdfCosStream();

            imageStream[PdfNames.Type] = PdfNames.XObject;
            imageStream[PdfNames.Subtype] = PdfNames.Image;
            imageStream[PdfNames.Width] = new PdfCosNumber(visualImage.Width);
            imageStream[PdfNames.Height] = new PdfCosNumber(visualImage.Height);
            imageStream[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
            // Always 8, since each component was written as one byte.
            imageStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

            if (compress == true)
            {
                imageStream[PdfNames.Filter] = PdfNames.FlateDecode;
                imageStream.InternalStream = Filter.Compress(value);
            }
            else
            {
                imageStream.InternalStream = value;
            }

            return imageStream;
        }
    }
}
