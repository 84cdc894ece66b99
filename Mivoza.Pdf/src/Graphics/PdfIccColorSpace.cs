using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// The ICCBased color space: [/ICCBased stream], the stream holding an ICC profile. Colors are
	/// converted through the alternate device space.
	/// </summary>
	public class PdfIccColorSpace : PdfColorSpace
	{
		private PdfColorSpace alternateColorSpace;

		/// <summary>
		/// Initializes an ICC color space without a profile; set IccProfile before use.
		/// </summary>
		public PdfIccColorSpace()
			: base(new PdfCosArray())
		{
			ProfileArray.Add(new PdfCosName("/ICCBased"));
			ProfileArray.Add(new PdfCosStream());
			this.type = PdfColorSpaceType.IccBased;
		}

		internal PdfIccColorSpace(PdfCosArray cosArray)
			: base(cosArray)
		{
			this.type = PdfColorSpaceType.IccBased;
			PdfCosStream profile = ProfileStream;
			if (profile != null && profile["/Alternate"] != null)
			{
				alternateColorSpace = PdfColorSpace.CreateFromCosColorSpace(profile["/Alternate"]);
			}
		}

		private PdfCosArray ProfileArray
		{
			get { return CosColorSpace as PdfCosArray; }
		}

		private PdfCosStream ProfileStream
		{
			get { return ProfileArray.Length > 1 ? ProfileArray[1] as PdfCosStream : null; }
		}

		/// <summary>
		/// Gets or sets the ICC profile. Setting it takes the number of components from the
		/// profile header and compresses the profile stream.
		/// </summary>
		public byte[] IccProfile
		{
			get
			{
				PdfCosStream profile = ProfileStream;
				if (profile == null || profile.InternalStream == null)
				{
					return null;
				}
				MemoryStream ms = new MemoryStream();
				Stream decoded = profile.DecodedStream;
				decoded.Position = 0;
				decoded.CopyTo(ms);
				return ms.ToArray();
			}
			set
			{
				PdfCosStream profile = new PdfCosStream();
				profile.SetStreamContent(new MemoryStream(value), PdfFilterType.FlateDecode);
				int components = 3;
				if (value.Length >= 20)
				{
					string space = System.Text.Encoding.ASCII.GetString(value, 16, 4);
					components = space == "GRAY" ? 1 : (space == "CMYK" ? 4 : 3);
				}
				profile[PdfNames.N] = new PdfCosNumber(components);
				ProfileArray[1] = profile;
				alternateColorSpace = null;
			}
		}

		/// <summary>
		/// Gets the number of color components (the /N of the profile stream).
		/// </summary>
		public int ColorComponents
		{
			get
			{
				PdfCosStream profile = ProfileStream;
				return profile != null ? profile.GetKeyValueAsInt(PdfNames.N, 3) : 3;
			}
		}

		/// <summary>
		/// Gets the device space used when the profile is not applied: the /Alternate entry, else
		/// the device space with the profile's number of components.
		/// </summary>
		public PdfColorSpace AlternateColorSpace
		{
			get
			{
				if (alternateColorSpace == null)
				{
					switch (ColorComponents)
					{
						case 1: alternateColorSpace = new PdfGrayColorSpace(); break;
						case 4: alternateColorSpace = new PdfCmykColorSpace(); break;
						default: alternateColorSpace = new PdfRgbColorSpace(); break;
					}
				}
				return alternateColorSpace;
			}
		}

		public override int ColorComponentCount
		{
			get { return ColorComponents; }
		}

		internal override PdfColorSpaceType DeviceType
		{
			get { return AlternateColorSpace.DeviceType; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			AlternateColorSpace.ConvertToRgb(color, colorOffset, rgb, rgbOffset);
		}

		internal override void ConvertToDevice(double[] color, int colorOffset, double[] deviceColor, int deviceOffset)
		{
			AlternateColorSpace.ConvertToDevice(color, colorOffset, deviceColor, deviceOffset);
		}

		internal override PdfColor CreateColor(double[] components)
		{
			return AlternateColorSpace.CreateColor(components);
		}
	}
}
