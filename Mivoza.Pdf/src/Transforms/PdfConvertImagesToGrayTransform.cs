/*
 * Converts colour images drawn on a page to grayscale by rewriting their image XObjects in the
 * page resources, while leaving the content stream operators themselves unchanged. For each
 * image-drawing operator, TransformOperator finds the named image in the container's XObject
 * resources and decodes it. ConvertImage then chooses a converter by colour space and stores the
 * resulting stream back under the same name. Every new stream copies the original entries, is
 * written Flate-compressed with its decode parameters cleared, and gets a gray or gray-indexed
 * colour space.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Transforms
{
  /// <summary>
  /// Represents transform used to convert page images to gray scale.
  /// </summary>
  public class PdfConvertImagesToGrayTransform : PdfPageTransform
  {
    /// <summary>
    /// Initializes new instance of the <see cref="PdfConvertImagesToGrayTransform"/>.
    /// </summary>
    public PdfConvertImagesToGrayTransform()
    {

    }

    /// <summary>
    /// Transforms one <see cref="PdfContentStreamOperator"/> to another. This method can return original operator or create modified one.
    /// </summary>
    /// <param name="input">Input operator.</param>
    /// <param name="output">Output operator.</param>
    protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
    {
      PdfDisplayImageXObjectOperator displayImageOperator = input as PdfDisplayImageXObjectOperator;
      if (displayImageOperator != null)
      {
        // Resources are looked up on the current content stream container, so the replacement
        // changes that container's shared XObject dictionary in place.
        PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
        if (resources != null)
        {
          PdfCosDictionary xObject = resources[PdfNames.XObject] as PdfCosDictionary;
          if (xObject != null)
          {
            PdfCosStream imageXObject = xObject[displayImageOperator.ImageID] as PdfCosStream;
            if (imageXObject != null)
            {
              string colorSpaceName = imageXObject.GetString("/ColorSpace", "");
              // Images with no ColorSpace entry are skipped entirely; those already in DeviceGray
              // are left untouched.
              if (imageXObject[PdfNames.ColorSpace] != null)
              {
                if (colorSpaceName != "/DeviceGray")
                {
                  PdfVisualImage image = PdfImageDecoder.DecodeImage(imageXObject);
                  PdfCosStream newImageXObject = ConvertImage(image);
                  // Replacing the entry under the same name means any later operator that draws
                  // this image gets the gray version.
                  xObject[displayImageOperator.ImageID] = newImageXObject;
                }
              }
            }
          }
        }
      }
      // The operator is always passed through as is; only the resource it refers to changes.
      output.Add(input);
    }

    private PdfCosStream ConvertImage(PdfVisualImage image)
    {
      PdfCosStream result = null;
      if (image.ColorSpace.Type == PdfColorSpaceType.Rgb || image.ColorSpace.Type == PdfColorSpaceType.CalRgb)
      {
        result = ConvertRgbImage(image);
      }
      else if (image.ColorSpace.Type == PdfColorSpaceType.CalGray)
      {
        // CalGray samples are already single-component, so the decoded bytes are only recompressed
        // under a DeviceGray colour space.
        result = new PdfCosStream(image.CosStream.Entries);
        result[PdfNames.Filter] = PdfNames.FlateDecode;
        result[PdfNames.DecodeParms] = null;
        result[PdfNames.ColorSpace] = PdfNames.DeviceGray;
        result.InternalStream = Filter.Compress(image.ImageStream);
      }
      else if (image.ColorSpace.Type == PdfColorSpaceType.Indexed)
      {
        result = ConvertIndexedImage(image);
      }
      else
      {
        result = ConvertOtherImage(image);
      }
      return result;
    }

    private PdfCosStream ConvertRgbImage(PdfVisualImage image)
    {
      PdfBlockStream stream = new PdfBlockStream();
      if (image.BitsPerComponent == 8)
      {
        byte[] rgb = new byte[3];
        while (image.ImageStream.Read(rgb, 0, 3) == 3)
        {
          // The luminance weights add up to 1.0 and 0.5 rounds to nearest, so the result stays
          // within 0..255; for example, (255, 0, 0) gives 53.55 + 0.5 = 54.05, which becomes 54.
          byte value = (byte)(0.21 * rgb[0] + 0.72 * rgb[1] + 0.07 * rgb[2] + 0.5);
          stream.WriteByte(value);
        }
      }
      else if (image.BitsPerComponent == 4)
      {
        // At 4 bits per component a pair of pixels takes three bytes: the left pixel reads two
        // bytes, the right pixel reads one and reuses the low nibble of `first`.
        bool left = true;
        byte first = 0;
        byte r = 0;
        byte g = 0;
        byte b = 0;
        for (int i = 0; i < image.Height; i++)
        {
          // Each row restarts on a left pixel.
          left = true;
          for (int j = 0; j < image.Width; j++)
          {
            if (left)
            {
              byte rg = (byte)image.ImageStream.ReadByte();
              first = (byte)image.ImageStream.ReadByte();

              // Each 4-bit value is moved to the high nibble and filled with 0x0f; for example,
              // nibble 0xA becomes 0xAF before weighting.
              r = (byte)((rg & 0xf0) | 0x0f);
              g = (byte)((rg << 4) | 0x0f);
              b = (byte)((first & 0xf0) | 0x0f);
            }
            else
            {
              byte second = (byte)image.ImageStream.ReadByte();
              r = (byte)((first << 4) | 0x0f);
              g = (byte)((second & 0xf0) | 0x0f);
              b = (byte)((second << 4) | 0x0f);
            }
            byte value = (byte)(0.21 * r + 0.72 * g + 0.07 * b + 0.5);
            stream.WriteByte(value);
            left = !left;
          }
        }
      }
      // The stream is rewound so that Compress reads the gray samples from the start.
      stream.Position = 0;
      return new PdfCosStream(image.CosStream.Entries)
      {
        [PdfNames.Filter] = PdfNames.FlateDecode,
        [PdfNames.DecodeParms] = null,
        [PdfNames.ColorSpace] = PdfNames.DeviceGray,
        [PdfNames.BitsPerComponent] = new PdfCosNumber(8),
        InternalStream = Filter.Compress(stream)
      };
    }

    private PdfCosStream ConvertIndexedImage(PdfVisualImage image)
    {
      ((image.ColorSpace as PdfIndexedColorSpace)).Init();
      // Init is called before the RGB palette is read; the palette holds three bytes per entry.
      byte[] rgb = (image.ColorSpace as PdfIndexedColorSpace).RgbColorTable;
      // A 768-byte RGB table yields 256 gray entries, which also sets ColorCount.
      byte[] gray = new byte[rgb.Length / 3];
      for (int i = 0; i < gray.Length; i++)
      {
        gray[i] = (byte)(0.21 * rgb[3 * i] + 0.72 * rgb[3 * i + 1] + 0.07 * rgb[3 * i + 2] + 0.5);
      }
      PdfIndexedColorSpace colorSpace = new PdfIndexedColorSpace();
      colorSpace.BaseColorSpace = new PdfGrayColorSpace();
      colorSpace.ColorCount = gray.Length;
      colorSpace.ColorTable = gray;
      return new PdfCosStream(image.CosStream.Entries)
      {
        [PdfNames.Filter] = PdfNames.FlateDecode,
        [PdfNames.DecodeParms] = null,
        [PdfNames.ColorSpace] = colorSpace.CosColorSpace,
        InternalStream = Filter.Compress(image.ImageStream)
      };
    }

    private PdfCosStream ConvertOtherImage(PdfVisualImage image)
    {
      PdfBlockStream stream = new PdfBlockStream();
      int components = image.ColorSpace.ColorComponentCount;
      // Only 8-bit samples are converted here; other depths keep the original image.
      if (image.BitsPerComponent == 8)
      {
        double[] values = new double[components];
        while (image.ImageStream.Read(workBuffer, 0, components) == components)
        {
          for (int i = 0; i < components; i++)
          {
            // Samples are scaled to 0..1 before ConvertToRgb; its RGB output lands in the first
            // three bytes of workBuffer, overwriting the raw samples.
            values[i] = (double)workBuffer[i] / 255;
          }
          image.ColorSpace.ConvertToRgb(values, 0, workBuffer, 0);
          byte value = (byte)(0.21 * workBuffer[0] + 0.72 * workBuffer[1] + 0.07 * workBuffer[2] + 0.5);
          stream.WriteByte(value);
        }
      }
      else
      {
        // Here the original stream object is returned, so the caller stores the same image back.
        return image.CosStream;
      }
      stream.Position = 0;
      return new PdfCosStream(image.CosStream.Entries)
      {
        [PdfNames.Filter] = PdfNames.FlateDecode,
        [PdfNames.DecodeParms] = null,
        [PdfNames.ColorSpace] = PdfNames.DeviceGray,
        [PdfNames.BitsPerComponent] = new PdfCosNumber(8),
        InternalStream = Filter.Compress(stream)
      };
    }
  }
}
