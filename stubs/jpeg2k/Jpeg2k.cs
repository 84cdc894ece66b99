// Stand-in for the BitMiracle.Jpeg2k JPEG 2000 component that Mivoza.Pdf calls
// (Mivoza.Pdf/src/NetStandard/Jpeg2000Reader.cs); that component is not served by any registry.
// Only the members the library calls are here. Decoding hands on to the served
// Sdcb.SimdCodecs.Jpeg2000 package. The component's licence registration stays in force: this
// stand-in holds no licence keys and refuses every key it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Sdcb.SimdCodecs.Jpeg2000;

namespace BitMiracle.Jpeg2k
{
    /// <summary>
    /// Registers the licence of the component. No key is valid for this stand-in, so every call
    /// is refused.
    /// </summary>
    public static class LicenseManager
    {
        public static void SetLicense(string licenseKey, string owner)
        {
            throw new InvalidOperationException("The JPEG 2000 component licence key is not valid.");
        }
    }

    /// <summary>
    /// The colour space of a JPEG 2000 image.
    /// </summary>
    public enum J2kColorSpace
    {
        Unknown,
        Gray,
        Srgb,
        Sycc,
        Cmyk
    }

    public class J2kOpenOptions
    {
        /// <summary>
        /// When set, the colour space follows the component count only, not the JP2 colour box.
        /// </summary>
        public bool IgnoreColorInformation { get; set; }
    }

    public class J2kDecodingOptions
    {
        /// <summary>
        /// Components of a lower resolution are brought to the image size (the decoder always
        /// gives every component at full size).
        /// </summary>
        public bool UpsampleComponents { get; set; }
    }

    /// <summary>
    /// The samples of one component, row by row.
    /// </summary>
    public class J2kPixels
    {
        private readonly ushort[] samples;
        private readonly int component;
        private readonly int componentCount;

        internal J2kPixels(ushort[] samples, int component, int componentCount)
        {
            this.samples = samples;
            this.component = component;
            this.componentCount = componentCount;
        }

        public int Count
        {
            get { return samples.Length / componentCount; }
        }

        public int this[int index]
        {
            get { return samples[index * componentCount + component]; }
        }
    }

    /// <summary>
    /// One decoded component.
    /// </summary>
    public class J2kComponent
    {
        private readonly J2kPixels pixels;

        internal J2kComponent(J2kPixels pixels)
        {
            this.pixels = pixels;
        }

        public J2kPixels GetPixels()
        {
            return pixels;
        }
    }

    /// <summary>
    /// The decoded components of an image.
    /// </summary>
    public class J2kImageData
    {
        internal J2kImageData(IReadOnlyList<J2kComponent> components)
        {
            Components = components;
        }

        public IReadOnlyList<J2kComponent> Components { get; private set; }
    }

    /// <summary>
    /// A JPEG 2000 codestream or JP2 file.
    /// </summary>
    public class J2kImage : IDisposable
    {
        private readonly byte[] data;
        private readonly Jpeg2000Info info;
        private readonly J2kOpenOptions options;

        public J2kImage(Stream stream)
            : this(stream, new J2kOpenOptions())
        {
        }

        public J2kImage(Stream stream, J2kOpenOptions options)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            data = copy.ToArray();
            this.options = options ?? new J2kOpenOptions();
            info = Jpeg2000Decoder.ReadInfo(data);
        }

        public int Width
        {
            get { return info.Width; }
        }

        public int Height
        {
            get { return info.Height; }
        }

        /// <summary>
        /// One entry per component.
        /// </summary>
        public IReadOnlyList<int> ComponentsInfo
        {
            get
            {
                int[] components = new int[info.Components];
                for (int i = 0; i < components.Length; i++)
                {
                    components[i] = i;
                }
                return components;
            }
        }

        public J2kColorSpace ColorSpace
        {
            get
            {
                if (!options.IgnoreColorInformation && info.Colour != null && info.Colour.EnumeratedColourSpace.HasValue)
                {
                    switch (info.Colour.EnumeratedColourSpace.Value)
                    {
                        case Jp2EnumeratedColourSpace.Srgb: return J2kColorSpace.Srgb;
                        case Jp2EnumeratedColourSpace.Greyscale: return J2kColorSpace.Gray;
                        case Jp2EnumeratedColourSpace.Sycc: return J2kColorSpace.Sycc;
                    }
                }
                switch (info.Components)
                {
                    case 1:
                    case 2: return J2kColorSpace.Gray;
                    case 3: return J2kColorSpace.Srgb;
                    case 4:
                    case 5: return J2kColorSpace.Cmyk;
                    default: return J2kColorSpace.Unknown;
                }
            }
        }

        public J2kImageData Decode(J2kDecodingOptions decodingOptions)
        {
            Jpeg2000Image image = Jpeg2000Decoder.Decode(data, CancellationToken.None);
            J2kComponent[] components = new J2kComponent[image.Components];
            for (int i = 0; i < components.Length; i++)
            {
                components[i] = new J2kComponent(new J2kPixels(image.Samples, i, image.Components));
            }
            return new J2kImageData(components);
        }

        public void Dispose()
        {
        }
    }
}
