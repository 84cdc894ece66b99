/*
 * Holds the tags of one TIFF image directory and turns them into a PDF image stream. The directory
 * walker fills TagList, then calls ReadBitsPerSample, ReadExtraSamples and, on request,
 * ReadImageData and ReadColorMap, all through a reader shared with other frames. ConvertToCosImage
 * builds the image dictionary. In eager mode it transcodes the loaded strips to Flate or CCITT
 * data at once; in lazy mode it returns a callback stream whose writers reread the strips at save
 * time and compress and encrypt them in chunks. Pixels with extra samples are split into colour
 * data and an 8-bit grey soft mask.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.NetStandard
{
	internal class TiffFrame
	{
		#region Fields

		/// <summary>
		/// True when the frame was created without loading image data; it selects callback streams
		/// that read strips at save time.
		/// </summary>
		private bool _readLazy;
		private TiffCompression _compression;
		private TiffPhotometricInterpretation _photometricInterpretation;
		/// <summary>
		/// Holds the Predictor tag value; 2 means horizontal differencing must be undone.
		/// </summary>
		private int _sampleFormat;
		/// <summary>
		/// Shared with the directory walker. Every read here seeks its base stream first, so
		/// nothing may rely on its position between calls.
		/// </summary>
		private BinaryFieldReader _stream;
		private Dictionary<TiffTag, TiffDirectoryEntry> _entries;
		/// <summary>
		/// Filled by ReadStripLocations; a null _stripOffsets means the strip tables were unusable.
		/// </summary>
		private uint[] _stripOffsets;
		private uint[] _stripByteCounts;
		/// <summary>
		/// Strip bytes loaded eagerly, in strip order.
		/// </summary>
		private List<byte[]> _rawData;
		private List<byte[]> _tileData;
		/// <summary>
		/// Palette stored as interleaved 8-bit red, green, blue triplets.
		/// </summary>
		private byte[] _colorMapData;
		/// <summary>
		/// Bits for each sample. Only the first is used as BitsPerComponent, and the array length
		/// is used as the colour count for predictor undo.
		/// </summary>
		private uint[] _bitsPerComponent;
		/// <summary>
		/// When non-null, pixels carry an extra sample that the image code separates out as alpha.
		/// </summary>
		private uint[] _extraSamples;

		#endregion

		#region Constructors

		internal TiffFrame(BinaryFieldReader provider, bool readLazy)
		{
			_stream = provider;
			_readLazy = readLazy;
			_entries = new Dictionary<TiffTag, TiffDirectoryEntry>();
			_rawData = new List<byte[]>();
			_tileData = new List<byte[]>();
		}

		#endregion


		#region Properties

		internal Dictionary<TiffTag, TiffDirectoryEntry> TagList
		{
			get
			{
				return _entries;
			}
		}

		internal List<byte[]> StripData
		{
			get
			{
				return _rawData;
			}
		}

		internal List<byte[]> TileData
		{
			get
			{
				return _tileData;
			}
		}

		internal byte[] ColorMapData
		{
			get
			{
				return _colorMapData;
			}
			set
			{
				_colorMapData = value;
			}
		}

		internal uint[] BitsPerSample
		{
			get
			{
				return _bitsPerComponent;
			}
			set
			{
				_bitsPerComponent = value;
			}
		}

		internal uint[] ExtraSamples
		{
			get
			{
				return _extraSamples;
			}
			set
			{
				_extraSamples = value;
			}
		}

		/// <summary>
		/// Returns -1 when the tag is missing.
		/// </summary>
		internal int Width
		{
			get
			{
				int value = -1;

				if (_entries.ContainsKey(TiffTag.ImageWidth))
				{
					value = (int)_entries[TiffTag.ImageWidth].ValueOrOffset;
				}

				return value;
			}
		}

		internal int Height
		{
			get
			{
				int value = -1;

				if (_entries.ContainsKey(TiffTag.ImageLength))
				{
					value = (int)_entries[TiffTag.ImageLength].ValueOrOffset;
				}

				return value;
			}
		}

		internal double XResolution
		{
			get
			{
				double value = 0.0;

				if (_entries.ContainsKey(TiffTag.XResolution))
				{
					// The rational is cast to int before widening to double, so 72.5 becomes 72.0;
					// the result is 0 when the tag is absent.
					value = (int)_entries[TiffTag.XResolution].RationalValue;
				}

				return value;
			}
		}

		internal double YResolution
		{
			get
			{
				double value = 0.0;

				if (_entries.ContainsKey(TiffTag.YResolution))
				{
					value = (int)_entries[TiffTag.YResolution].RationalValue;
				}

				return value;
			}
		}

		internal int TileWidth
		{
			get
			{
				int value = -1;

				if (_entries.ContainsKey(TiffTag.TileWidth))
				{
					value = (int)_entries[TiffTag.TileWidth].ValueOrOffset;
				}

				return value;
			}
		}

		internal int TileLength
		{
			get
			{
				int value = -1;

				if (_entries.ContainsKey(TiffTag.TileLength))
				{
					value = (int)_entries[TiffTag.TileLength].ValueOrOffset;
				}

				return value;
			}
		}

		#endregion

		#region Methods


		internal void ReadImageData()
		{
			// Tiles win when both tile tags exist. Otherwise strips are read only when both strip
			// tags exist.
			if (_entries.ContainsKey(TiffTag.TileOffsets))
			{
				if (_entries.ContainsKey(TiffTag.TileByteCounts))
				{
					ReadTiles();
					return;
				}
			}

			if (_entries.ContainsKey(TiffTag.StripOffsets) && _entries.ContainsKey(TiffTag.StripByteCounts))
			{
				ReadStrips();
			}
		}

		/// <summary>
		/// Builds offset and byte-count arrays from the tile tags and loads each tile into
		/// _tileData. A count of 1 means the value sits inline in the entry; otherwise the entry
		/// holds the offset of an array whose elements are 4 bytes for Long and 2 bytes for any
		/// other type. Mismatched lengths, a tile outside the stream or a short read stop loading,
		/// keeping tiles already added.
		/// </summary>
		internal void ReadTiles()
		{
			if (_entries.ContainsKey(TiffTag.TileOffsets))
			{
				if (_entries.ContainsKey(TiffTag.TileByteCounts))
				{
					var stripOffsetsStreamObject = _entries[TiffTag.TileOffsets];
					if (stripOffsetsStreamObject.Count > 1 && !FitsInStream(stripOffsetsStreamObject.ValueOrOffset, stripOffsetsStreamObject.Count))
					{
						return;
					}
					var stripOffsets = new uint[stripOffsetsStreamObject.Count];

					if (stripOffsets.Length == 1)
					{
						stripOffsets[0] = stripOffsetsStreamObject.ValueOrOffset;
					}
					else
					{
						_stream.BaseStream.Seek(stripOffsetsStreamObject.ValueOrOffset, SeekOrigin.Begin);
						for (int i = 0; i < stripOffsets.Length; i++)
						{
							if (stripOffsetsStreamObject.FieldType == TiffFieldType.Long)
							{
								stripOffsets[i] = _stream.ReadUInt32();
							}
							else
							{
								stripOffsets[i] = _stream.ReadUInt16();
							}
						}
					}

					var stripByteCountsStreamObject = _entries[TiffTag.TileByteCounts];
					if (stripByteCountsStreamObject.Count > 1 && !FitsInStream(stripByteCountsStreamObject.ValueOrOffset, stripByteCountsStreamObject.Count))
					{
						return;
					}
					var stripByteCounts = new uint[stripByteCountsStreamObject.Count];

					if (stripByteCounts.Length == 1)
					{
						stripByteCounts[0] = stripByteCountsStreamObject.ValueOrOffset;
					}
					else
					{
						_stream.BaseStream.Seek(stripByteCountsStreamObject.ValueOrOffset, SeekOrigin.Begin);
						for (int i = 0; i < stripByteCounts.Length; i++)
						{
							if (stripByteCountsStreamObject.FieldType == TiffFieldType.Long)
							{
								stripByteCounts[i] = _stream.ReadUInt32();
							}
							else
							{
								stripByteCounts[i] = _stream.ReadUInt16();
							}
						}
					}

					if (stripByteCounts.Length != stripOffsets.Length)
					{
						return;
					}

					for (int i = 0; i < stripOffsets.Length; i++)
					{
						if (!FitsInStream(stripOffsets[i], stripByteCounts[i]))
						{
							return;
						}

						var data = new byte[(int)stripByteCounts[i]];

						_stream.BaseStream.Seek(stripOffsets[i], SeekOrigin.Begin);
						if (_stream.BaseStream.Read(data, 0, data.Length) != data.Length)
						{
							return;
						}

						_tileData.Add(data);
					}
				}
			}
		}

		/// <summary>
		/// Reads the strip tables with the same rules as ReadTiles, but into fields, so both the
		/// eager reader and the save-time writers can use them. Any failure sets _stripOffsets to
		/// null, which callers test before using either array.
		/// </summary>
		private void ReadStripLocations()
		{
			if (_entries.ContainsKey(TiffTag.StripOffsets))
			{
				if (_entries.ContainsKey(TiffTag.StripByteCounts))
				{
					var stripOffsetsStreamObject = _entries[TiffTag.StripOffsets];
					if (stripOffsetsStreamObject.Count > 1 && !FitsInStream(stripOffsetsStreamObject.ValueOrOffset, stripOffsetsStreamObject.Count))
					{
						_stripOffsets = null;
						return;
					}
					_stripOffsets = new uint[stripOffsetsStreamObject.Count];

					if (_stripOffsets.Length == 1)
					{
						_stripOffsets[0] = stripOffsetsStreamObject.ValueOrOffset;
					}
					else
					{
						_stream.BaseStream.Seek(stripOffsetsStreamObject.ValueOrOffset, SeekOrigin.Begin);
						for (int i = 0; i < _stripOffsets.Length; i++)
						{
							if (stripOffsetsStreamObject.FieldType == TiffFieldType.Long)
							{
								_stripOffsets[i] = _stream.ReadUInt32();
							}
							else
							{
								_stripOffsets[i] = _stream.ReadUInt16();
							}
						}
					}

					var stripByteCountsStreamObject = _entries[TiffTag.StripByteCounts];
					if (stripByteCountsStreamObject.Count > 1 && !FitsInStream(stripByteCountsStreamObject.ValueOrOffset, stripByteCountsStreamObject.Count))
					{
						_stripOffsets = null;
						return;
					}
					_stripByteCounts = new uint[stripByteCountsStreamObject.Count];

					if (_stripByteCounts.Length == 1)
					{
						_stripByteCounts[0] = stripByteCountsStreamObject.ValueOrOffset;
					}
					else
					{
						_stream.BaseStream.Seek(stripByteCountsStreamObject.ValueOrOffset, SeekOrigin.Begin);
						for (int i = 0; i < _stripByteCounts.Length; i++)
						{
							if (stripByteCountsStreamObject.FieldType == TiffFieldType.Long)
							{
								_stripByteCounts[i] = _stream.ReadUInt32();
							}
							else
							{
								_stripByteCounts[i] = _stream.ReadUInt16();
							}
						}
					}

					// Arrays of different lengths, such as 4 offsets and 3 counts, cannot be
					// paired.
					if (_stripByteCounts.Length != _stripOffsets.Length)
					{
						_stripOffsets = null;
					}
				}
			}
		}

		/// <summary>
		/// Loads strips in order and stops at the first one that lies outside the stream or reads
		/// short, keeping those already loaded.
		/// </summary>
		private void ReadStrips()
		{
			ReadStripLocations();

			if (_stripOffsets != null)
			{
				for (int i = 0; i < _stripOffsets.Length; i++)
				{
					if (!FitsInStream(_stripOffsets[i], _stripByteCounts[i]))
					{
						return;
					}

					// The size comes straight from the byte count, which was already checked
					// against the stream length.
					var data = new byte[(int)_stripByteCounts[i]];

					_stream.BaseStream.Seek(_stripOffsets[i], SeekOrigin.Begin);
					if (_stream.BaseStream.Read(data, 0, data.Length) != data.Length)
					{
						return;
					}

					_rawData.Add(data);
				}
			}
		}

		internal void ReadColorMap()
		{
			// The colour map holds Count 16-bit values stored as all reds, then all greens, then
			// all blues, and three passes write them interleaved into _colorMapData. Values above
			// 255 are scaled from 0..65535 with rounding, so 32768 gives 128; values up to 255 are
			// kept as they are.
			if (_entries.ContainsKey(TiffTag.ColorMap))
			{
				var colorMapStreamObject = _entries[TiffTag.ColorMap];
				// Each value takes two bytes, so the whole map needs 2 * Count bytes from its
				// offset.
				if (!FitsInStream(colorMapStreamObject.ValueOrOffset, 2L * colorMapStreamObject.Count))
				{
					return;
				}
				_colorMapData = new byte[colorMapStreamObject.Count];
				// maxI is the number of palette entries, a third of the values.
				int maxI = colorMapStreamObject.Count / 3;
				_stream.BaseStream.Seek(colorMapStreamObject.ValueOrOffset, SeekOrigin.Begin);

				var buffer = new byte[2];
				for (int i = 0; i < maxI; i++)
				{
					int read = _stream.BaseStream.Read(buffer, 0, 2);
					int val = (256 * buffer[0] + buffer[1]);
					_colorMapData[3 * i] = val > 255 ? (byte)((255 * val / 65535.0) + 0.5) : (byte)(val);
				}

				for (int i = 0; i < maxI; i++)
				{
					int read = _stream.BaseStream.Read(buffer, 0, 2);
					int val = (256 * buffer[0] + buffer[1]);
					_colorMapData[3 * i + 1] = val > 255 ? (byte)((255 * val / 65535.0) + 0.5) : (byte)(val);
				}

				for (int i = 0; i < maxI; i++)
				{
					int read = _stream.BaseStream.Read(buffer, 0, 2);
					int val = (256 * buffer[0] + buffer[1]);
					_colorMapData[3 * i + 2] = val > 255 ? (byte)((255 * val / 65535.0) + 0.5) : (byte)(val);
				}
			}
		}

		/// <summary>
		/// A single value is inline in the entry. Several values are read from the offset it holds,
		/// 2 bytes each for Short and 4 otherwise.
		/// </summary>
		internal void ReadBitsPerSample()
		{
			if (_entries.ContainsKey(TiffTag.BitsPerSample))
			{
				var bitsPerSampleObject = _entries[TiffTag.BitsPerSample];

				if (bitsPerSampleObject.Count == 1)
				{
					_bitsPerComponent = new uint[1];
					_bitsPerComponent[0] = bitsPerSampleObject.ValueOrOffset;
				}
				else
				{
					_stream.BaseStream.Seek(bitsPerSampleObject.ValueOrOffset, SeekOrigin.Begin);
					_bitsPerComponent = new uint[bitsPerSampleObject.Count];

					for (int i = 0; i < bitsPerSampleObject.Count; i++)
					{
						if (bitsPerSampleObject.FieldType == TiffFieldType.Short)
						{
							_bitsPerComponent[i] = _stream.ReadUInt16();
						}
						else
						{
							_bitsPerComponent[i] = _stream.ReadUInt32();
						}
					}
				}
			}
		}

		/// <summary>
		/// Follows the same layout rules as ReadBitsPerSample; the image code only checks whether
		/// _extraSamples is null.
		/// </summary>
		internal void ReadExtraSamples()
		{
			if (_entries.ContainsKey(TiffTag.ExtraSamples))
			{
				var extraSamplesObject = _entries[TiffTag.ExtraSamples];

				if (extraSamplesObject.Count == 1)
				{
					_extraSamples = new uint[1];
					_extraSamples[0] = extraSamplesObject.ValueOrOffset;
				}
				else
				{
					_stream.BaseStream.Seek(extraSamplesObject.ValueOrOffset, SeekOrigin.Begin);
					_extraSamples = new uint[extraSamplesObject.Count];

					for (int i = 0; i < extraSamplesObject.Count; i++)
					{
						if (extraSamplesObject.FieldType == TiffFieldType.Short)
						{
							_extraSamples[i] = _stream.ReadUInt16();
						}
						else
						{
							_extraSamples[i] = _stream.ReadUInt32();
						}
					}
				}
			}
		}

		/// <summary>
		/// Must run before the lazy writers, because it sets _photometricInterpretation,
		/// _compression and _sampleFormat, which they read at save time. A missing
		/// PhotometricInterpretation throws; Compression defaults to uncompressed and Predictor to
		/// 1.
		/// </summary>
		internal PdfCosStream ConvertToCosImage(bool cloneMode)
		{
			TiffDirectoryEntry photometricInterpretationObject = null;

			_photometricInterpretation = TiffPhotometricInterpretation.WhiteIsZero;

			if (!_entries.ContainsKey(TiffTag.PhotometricInterpretation))
			{
				throw new TiffDecodeException("Invalid TIFF frame, unknown colorspace.");
			}

			photometricInterpretationObject = _entries[TiffTag.PhotometricInterpretation];
			_photometricInterpretation = (TiffPhotometricInterpretation)((int)photometricInterpretationObject.ValueOrOffset);

			_compression = TiffCompression.Uncompressed;
			if (_entries.ContainsKey(TiffTag.Compression))
			{
				var compressionObject = _entries[TiffTag.Compression];
				_compression = (TiffCompression)((int)compressionObject.ValueOrOffset);
			}

			_sampleFormat = 1;
			if (_entries.ContainsKey(TiffTag.Predictor))
			{
				var sampleFormatObject = _entries[TiffTag.Predictor];
				_sampleFormat = (int)sampleFormatObject.ValueOrOffset;
			}
			var stream = CreateImageStream(_compression, _sampleFormat, _photometricInterpretation, cloneMode);

			// Photometric values 0 and 1 become DeviceGray, RGB becomes DeviceRGB and Separated
			// becomes DeviceCMYK; any other value leaves ColorSpace unset.
			switch (_photometricInterpretation)
			{
				case TiffPhotometricInterpretation.WhiteIsZero:
				case TiffPhotometricInterpretation.BlackIsZero:
					stream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
					break;
				case TiffPhotometricInterpretation.Rgb:
					stream[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
					break;
				case TiffPhotometricInterpretation.Palette:
					// A palette becomes [/Indexed /DeviceRGB hival lookup] with a Flate-compressed
					// lookup stream. hival is the entry count minus one, so 768 bytes give 256
					// colours and hival 255. Without a loaded map the image falls back to
					// DeviceGray.
					if (_colorMapData != null)
					{
						var paletteRGBStream = new PdfCosStream();
						paletteRGBStream[PdfNames.Filter] = PdfNames.FlateDecode;
						paletteRGBStream.InternalStream = Filter.Compress(new MemoryStream(_colorMapData));

						var indexedArray = new PdfCosArray();
						indexedArray.Add(PdfNames.Indexed);
						indexedArray.Add(PdfNames.DeviceRGB);
						indexedArray.Add(new PdfCosNumber((_colorMapData.Length / 3) - 1));
						indexedArray.Add(paletteRGBStream);

						stream[PdfNames.ColorSpace] = indexedArray;
					}
					else
					{
						stream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
					}
					break;
				case TiffPhotometricInterpretation.Separated:
					stream[PdfNames.ColorSpace] = PdfNames.DeviceCMYK;
					break;
			}
			return stream;
		}

		/// <summary>
		/// Eager mode fills the stream here from _rawData; lazy mode writes only the dictionary and
		/// leaves the data to OnDecodeFinished. The filter and decode parameters describe the data
		/// as written, not the TIFF compression.
		/// </summary>
		private PdfCosStream CreateImageStream(TiffCompression compression, int sampleFormat, TiffPhotometricInterpretation photometricInterpretation, bool cloneMode)
		{
			PdfCosStream result = null;

			if (!_readLazy)
			{
				result = new PdfCosStream();
			}
			else
			{

				// In lazy mode, OnDecodeFinished produces the data when the stream is saved; the
				// clone flag is passed as false whenever extra samples exist.
				result = new CallbackDataStream(_stream.BaseStream, _extraSamples != null ? false : cloneMode);
				((CallbackDataStream)result).DataWriter += OnDecodeFinished;
			}

			result[PdfNames.Subtype] = PdfNames.Image;
			result[PdfNames.Width] = new PdfCosNumber(Width);
			result[PdfNames.Height] = new PdfCosNumber(Height);

			// Only the first sample size is used. Without one, Group 3 and Group 4 default to 1
			// bit and every other compression throws.
			if (_bitsPerComponent != null)
			{
				result[PdfNames.BitsPerComponent] = new PdfCosNumber(_bitsPerComponent[0]);
			}
			else
			{
				switch (compression)
				{
					case TiffCompression.Group3Fax:
					case TiffCompression.Group4Fax:
						result[PdfNames.BitsPerComponent] = new PdfCosNumber(1);
						break;
					default:
						throw new TiffDecodeException("BitsPerComponent cannot be determined for TIFF image.");
				}
			}

			PdfBlockStream alphaMaskStream = null;
			// Collects alpha bytes while splitting; it stays empty when nothing is split.
			if (_extraSamples != null)
			{
				alphaMaskStream = new PdfBlockStream();
			}

			PdfBlockStream oStream = new PdfBlockStream();
			switch (compression)
			{
				case TiffCompression.Uncompressed:

					if (!_readLazy)
					{
						// Each strip is split into RGB data and alpha bytes before the strips are
						// joined.
						if (_extraSamples != null)
						{
							for (int i = 0; i < _rawData.Count; i++)
							{
								var stream = SplitAlpha(new MemoryStream(_rawData[i]), photometricInterpretation, alphaMaskStream);
								stream.WriteTo(oStream);
							}
						}
						else
						{
							for (int i = 0; i < _rawData.Count; i++)
							{
								oStream.Write(_rawData[i], 0, _rawData[i].Length);
							}
						}
						// Rewinds the joined data so Flate compresses it from the start.
						oStream.Position = 0;
						result.InternalStream = Filter.Compress(oStream);
					}

					result[PdfNames.Filter] = PdfNames.FlateDecode;

					break;
				case TiffCompression.AdobeDeflate:
				case TiffCompression.Zip:
					if (!_readLazy)
					{
						for (int i = 0; i < _rawData.Count; i++)
						{
							// Each strip is inflated separately and split if needed, then all
							// strips are recompressed together as one Flate stream.
							PdfBlockStream stream = Filter.Inflate(new MemoryStream(_rawData[i]));

							if (_extraSamples != null)
							{
								stream = SplitAlpha(stream, photometricInterpretation, alphaMaskStream);
							}
							stream.WriteTo(oStream);
						}

						oStream.Position = 0;
						result.InternalStream = Filter.Compress(oStream);
					}

					result[PdfNames.Filter] = PdfNames.FlateDecode;
					break;
				case TiffCompression.LZW:

					// Flate is the default filter here; bilevel output replaces it with
					// CCITTFaxDecode below.
					result[PdfNames.Filter] = PdfNames.FlateDecode;

					if (!_readLazy)
					{
						// Parameters for undoing horizontal differencing: one colour per
						// sample-size entry, the first sample size, and the image width as
						// columns.
						var parameters = new PdfCosDictionary();
						parameters[PdfNames.Colors] = new PdfCosNumber(_bitsPerComponent.Length);
						parameters[PdfNames.BitsPerComponent] = new PdfCosNumber(_bitsPerComponent[0]);
						parameters[PdfNames.Columns] = result[PdfNames.Width];
						parameters[PdfNames.Predictor] = new PdfCosNumber(2);

						LzwFilter lzwFilter = new LzwFilter(null);
						for (int i = 0; i < _rawData.Count; i++)
						{
							// The LZW context is reloaded per strip, because each TIFF strip is
							// coded on its own.
							lzwFilter.LoadContext(null, false);
							var decoded = lzwFilter.Decode(new MemoryStream(_rawData[i]));

							if (_sampleFormat == 2)
							{
								var temp = new PdfBlockStream();
								Filter.UndoPredictor(decoded, parameters, temp);
								decoded = temp;
							}

							if (_extraSamples != null)
							{
								decoded = SplitAlpha(decoded, photometricInterpretation, alphaMaskStream);
							}

							decoded.WriteTo(oStream);
						}
						oStream.Position = 0;
						// One-bit data is re-encoded as CCITT with K -1, the PDF setting for Group
						// 4, and BlackIs1 false, instead of being Flate-compressed.
						if (_bitsPerComponent[0] == 1)
						{
							CcittEncoder encoder = new CcittEncoder(Width, Height, oStream, (_photometricInterpretation == TiffPhotometricInterpretation.WhiteIsZero));
							result.InternalStream = encoder.Encode();
							PdfCosDictionary dictionary = new PdfCosDictionary();
							dictionary[PdfNames.Columns] = new PdfCosNumber(Width);
							dictionary[PdfNames.K] = new PdfCosNumber(-1);
							dictionary[PdfNames.BlackIs1] = new PdfCosBoolean(false);
							result[PdfNames.Filter] = PdfNames.CCITTFaxDecode;
							result[PdfNames.DecodeParms] = dictionary;
						}
						else
						{
							result.InternalStream = Filter.Compress(oStream);
						}
					}

					break;

				case TiffCompression.CCITT1D:
				case TiffCompression.Group3Fax:
				case TiffCompression.Group4Fax:
					PdfCosDictionary ccittParameters = new PdfCosDictionary();
					ccittParameters[PdfNames.Columns] = new PdfCosNumber(Width);
					// K maps Group 3 to 0, CCITT1D to 1 and Group 4 to -1. It is overwritten with
					// -1 before the dictionary becomes DecodeParms.
					int k = (compression == TiffCompression.Group3Fax) ? 0 : ((compression == TiffCompression.CCITT1D) ? 1 : -1);
					ccittParameters[PdfNames.K] = new PdfCosNumber(k);

					// WhiteIsZero bilevel data uses 1 bits for black, hence BlackIs1 true.
					if (_photometricInterpretation == TiffPhotometricInterpretation.WhiteIsZero)
					{
						ccittParameters[PdfNames.BlackIs1] = new PdfCosBoolean(true);
					}
					else
					{
						ccittParameters[PdfNames.BlackIs1] = new PdfCosBoolean(false);
					}

					if (!_readLazy)
					{
						if ((compression == TiffCompression.Group4Fax) || (compression == TiffCompression.CCITT1D))
						{
							// height receives RowsPerStrip (0 when absent) and rowsPerStrip
							// receives FillOrder (1 when absent); both are passed in that order to
							// TiffFaxDecoder.
							var height = 0;
							var rowsPerStrip = 1;
							if (_entries.ContainsKey(TiffTag.RowsPerStrip))
							{
								height = (int)_entries[TiffTag.RowsPerStrip].ValueOrOffset;
							}

							if (_entries.ContainsKey(TiffTag.FillOrder))
							{
								rowsPerStrip = (int)_entries[TiffTag.FillOrder].ValueOrOffset;
							}

							TiffFaxDecoder builder = new TiffFaxDecoder(compression, Width, Height, height, _rawData, rowsPerStrip);
							oStream = builder.Decode();
						}
						else
						{
							if (_entries.ContainsKey(TiffTag.RowsPerStrip))
							{
								// Group 3 strips are decoded by CcittFaxDecoder with Rows taken
								// from RowsPerStrip. Rows is cleared afterwards so it does not
								// describe the re-encoded output.
								ccittParameters[PdfNames.Rows] = new PdfCosNumber(_entries[TiffTag.RowsPerStrip].ValueOrOffset);
							}

							var decoder = new CcittFaxDecoder(ccittParameters);

							for (int i = 0; i < _rawData.Count; i++)
							{
								PdfBlockStream stream = new PdfBlockStream();
								decoder.Decode(new PdfMemoryStream(_rawData[i]), stream);
								stream.WriteTo(oStream);
								// The decoder is reset between strips so each strip starts a fresh
								// decode.
								decoder.Reset();
							}

							ccittParameters[PdfNames.Rows] = null;
						}

						oStream.Position = 0;
						// Whatever the input scheme, the decoded bitmap is re-encoded and
						// described with K -1 below.
						CcittEncoder encoder = new CcittEncoder(Width, Height, oStream, false);
						result.InternalStream = encoder.Encode();
					}

					result[PdfNames.Filter] = PdfNames.CCITTFaxDecode;
					ccittParameters[PdfNames.K] = new PdfCosNumber(-1);
					result[PdfNames.DecodeParms] = ccittParameters;
					break;

				// JPEG data gets no filter and no stream data here.
				case TiffCompression.JPEG:
				case TiffCompression.JPEG2:
					break;
			}

			// A soft mask is added when eager splitting kept alpha bytes, or in lazy mode whenever
			// extra samples exist, since the alpha content is only known at save time.
			if ((alphaMaskStream != null && alphaMaskStream.Length > 0) || (_readLazy && _extraSamples != null))
			{
				PdfCosStream alphaMaskStreamObject = null;
				if (_readLazy)
				{
					alphaMaskStreamObject = new CallbackDataStream(_stream.BaseStream, cloneMode);
					((CallbackDataStream)alphaMaskStreamObject).DataWriter += OnDecodeFinishedAlphaMask;
				}
				else
				{
					alphaMaskStreamObject = new PdfCosStream();
				}

				alphaMaskStreamObject[PdfNames.Width] = new PdfCosNumber(Width);
				alphaMaskStreamObject[PdfNames.Height] = new PdfCosNumber(Height);
				alphaMaskStreamObject[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
				alphaMaskStreamObject[PdfNames.Subtype] = PdfNames.Image;
				alphaMaskStreamObject[PdfNames.ColorSpace] = PdfNames.DeviceGray;
				alphaMaskStreamObject[PdfNames.Filter] = PdfNames.FlateDecode;

				if (!_readLazy)
				{
					alphaMaskStreamObject.InternalStream = Filter.Compress(alphaMaskStream);
				}

				result[PdfNames.SMask] = alphaMaskStreamObject;
			}

			return result;
		}

		/// <summary>
		/// Written as size &lt;= length - offset so a large offset plus size cannot overflow. With
		/// length 1000, offset 900 and size 200, the check fails because only 100 bytes remain.
		/// </summary>
		private bool FitsInStream(long offset, long size)
		{
			long length = _stream.BaseStream.Length;
			return offset >= 0 && size >= 0 && offset <= length && size <= length - offset;
		}

		/// <summary>
		/// Only RGB rows are split: each row of width four-byte pixels becomes width three-byte RGB
		/// pixels, and the fourth byte goes to alphaStream. If no alpha byte seen in this call is
		/// below 255, alphaStream is truncated to empty, which CreateImageStream treats as no soft
		/// mask.
		/// </summary>
		private PdfBlockStream SplitAlpha(Stream stream, TiffPhotometricInterpretation photometricInterpretation, Stream alphaStream)
		{
			PdfBlockStream result = new PdfBlockStream();
			int sourceSize = 0;
			int destinationSize = 0;
			int width = Width;
			// RGBA -> RGB + alpha
			bool hasAlpha = false;
			if (photometricInterpretation == TiffPhotometricInterpretation.Rgb)
			{
				sourceSize = 4 * width;
				destinationSize = 3 * width;
			}
			byte[] buffer = new byte[sourceSize];
			byte[] newBuffer = new byte[destinationSize];
			while (stream.Read(buffer, 0, buffer.Length) > 0)
			{
				for (int x = 0; x < width; x++)
				{
					Array.Copy(buffer, 4 * x, newBuffer, 3 * x, 3);
				}

				if (alphaStream != null)
				{
					for (int x = 0; x < width; x++)
					{
						alphaStream.WriteByte(buffer[4 * x + 3]);
						if (buffer[4 * x + 3] != 255)
						{
							hasAlpha = true;
						}
					}
				}

				result.Write(newBuffer, 0, newBuffer.Length);
			}

			if (!hasAlpha)
			{
				alphaStream.SetLength(0);
			}

			return result;
		}

		/// <summary>
		/// Runs at save time with the stream to read strips from, the save context, and an offset
		/// passed to the encryptor. Strips are read in 1 MiB chunks; each chunk is transcoded,
		/// compressed into the fixed 5 MiB dataBuffer from its start, and the bytes produced are
		/// encrypted straight to the output. The order InitializeEncryptor, chunk writes, Finish,
		/// final EncryptData, FinalizeEncryptor must be kept.
		/// </summary>
		private void OnDecodeFinished(Stream outputStream, SaveContext parameters, long streamOffset)
		{
			ReadStripLocations();

			if (_stripOffsets == null)
			{
				return;
			}

			byte[] buffer = new byte[1048576];
			byte[] buffer2 = new byte[1048576];

			MemoryStream rawDataStream;
			byte[] dataBuffer = new byte[5242880];

			// A MemoryStream over an existing array cannot grow, so the compressed output of one
			// chunk must fit in dataBuffer.
			rawDataStream = new MemoryStream(dataBuffer);

			FlateCodecWriter stream = new FlateCodecWriter(rawDataStream, FlateCodecMode.Compress, FlateCompressionLevel.Default);
			int read = 0;

			switch (_compression)
			{
				case TiffCompression.Uncompressed:
					parameters.SecurityHandler.InitializeEncryptor((int)streamOffset, 0);
					for (int j = 0; j < _stripOffsets.Length; j++)
					{
						outputStream.Seek(_stripOffsets[j], SeekOrigin.Begin);
						var readStream = new LimitedReadStream(outputStream, _stripByteCounts[j]);

						while ((read = readStream.Read(buffer, 0, buffer.Length)) > 0)
						{
							if (_extraSamples != null)
							{
								int k = 0;
								// Keeps the first three of every four bytes, dropping the extra
								// sample; 1048576 is a multiple of 4, so successive full chunks
								// stay aligned to four-byte pixels.
								for (int i = 0; i < read; i = i + 4)
								{
									buffer2[k++] = buffer[i];
									buffer2[k++] = buffer[i + 1];
									buffer2[k++] = buffer[i + 2];
								}

								// Rewinding before each write makes every compressed chunk land at
								// the start of dataBuffer, and Position afterwards is the number
								// of bytes to encrypt.
								rawDataStream.Position = 0;
								stream.Write(buffer2, 0, k);
							}
							else
							{
								rawDataStream.Position = 0;
								stream.Write(buffer, 0, read);
							}

							parameters.SecurityHandler.EncryptData(dataBuffer, 0, (int)rawDataStream.Position, parameters.Output);
						}
					}

					rawDataStream.Position = 0;
					// Finish flushes the compressor's remaining output, which is encrypted before
					// the encryptor is finalized.
					stream.Finish();
					stream.Release();
					parameters.SecurityHandler.EncryptData(dataBuffer, 0, (int)rawDataStream.Position, parameters.Output);

					parameters.SecurityHandler.FinalizeEncryptor(parameters.Output);
					break;

				case TiffCompression.AdobeDeflate:
				case TiffCompression.Zip:

					byte[] bufferT = null;
					long len = 0;
					// Inflated output for a chunk goes to this 8 MiB stream from its start; Buffer
					// and Position give the bytes produced.
					var ms = new PdfMemoryStream(8388608);
					var stream2 = new FlateCodecWriter(ms, FlateCodecMode.Decompress, FlateCompressionLevel.Default);

					parameters.SecurityHandler.InitializeEncryptor((int)streamOffset, 0);
					for (int j = 0; j < _stripOffsets.Length; j++)
					{
						outputStream.Seek(_stripOffsets[j], SeekOrigin.Begin);
						var readStream = new LimitedReadStream(outputStream, _stripByteCounts[j]);

						while ((read = readStream.Read(buffer, 0, buffer.Length)) > 0)
						{
							ms.Position = 0;
							stream2.Write(buffer, 0, read);

							bufferT = ms.Buffer;
							len = ms.Position;

							if (_extraSamples != null)
							{
								int k = 0;
								// Copies up to three bytes of each group of four, checked against
								// len so a final short group is still kept.
								for (int i = 0; i < len; i = i + 4)
								{
									buffer2[k++] = bufferT[i];
									if (i + 1 < len)
									{
										buffer2[k++] = bufferT[i + 1];
									}
									if (i + 2 < len)
									{
										buffer2[k++] = bufferT[i + 2];
									}
								}

								rawDataStream.Position = 0;
								stream.Write(buffer2, 0, k);
							}
							else
							{
								rawDataStream.Position = 0;
								stream.Write(bufferT, 0, (int)len);
							}

							parameters.SecurityHandler.EncryptData(dataBuffer, 0, (int)rawDataStream.Position, parameters.Output);
						}

						ms.Position = 0;
						// Finishing the inflater flushes output it still held for this strip,
						// which is then handled like any other chunk.
						stream2.Finish();
						stream2.Release();

						bufferT = ms.Buffer;
						len = ms.Position;

						if (len > 0)
						{
							if (_extraSamples != null)
							{
								int k = 0;
								for (int i = 0; i < len; i = i + 4)
								{
									buffer2[k++] = bufferT[i];
									if (i + 1 < len)
									{
										buffer2[k++] = bufferT[i + 1];
									}
									if (i + 2 < len)
									{
										buffer2[k++] = bufferT[i + 2];
									}
								}

								rawDataStream.Position = 0;
								stream.Write(buffer2, 0, k);
							}
							else
							{
								rawDataStream.Position = 0;
								stream.Write(bufferT, 0, (int)len);
							}

							parameters.SecurityHandler.EncryptData(dataBuffer, 0, (int)rawDataStream.Position, parameters.Output);
						}


					}

					rawDataStream.Position = 0;
					stream.Finish();
					stream.Release();
					parameters.SecurityHandler.EncryptData(dataBuffer, 0, (int)rawDataStream.Position, parameters.Output);

					parameters.SecurityHandler.FinalizeEncryptor(parameters.Output);
					break;

				case TiffCompression.LZW:
					// ms2 wraps buffer, so each Read into buffer becomes the LZW input without
					// copying.
					var ms2 = new MemoryStream(buffer);
					var ms3 = new PdfMemoryStream(8388608);
					LzwFilter lzwFilter = new LzwFilter(null, true);
					int[] rgb = new int[4] { 0, 0, 0, 0 };
					int rawDataIndex = 0;
					int dataIndex = 0;
					int maxDataIndex = 1;

					// maxDataIndex is samples per pixel: 1 by default, 3 for RGB and 4 for CMYK,
					// plus one when extra samples exist.
					switch (_photometricInterpretation)
					{
						case TiffPhotometricInterpretation.Rgb:
							maxDataIndex = 3;
							break;
						case TiffPhotometricInterpretation.Separated:
							maxDataIndex = 4;
							break;
						default:
							break;
					}

					if (_extraSamples != null)
					{
						maxDataIndex++;
					}

					int width = Width;

					parameters.SecurityHandler.InitializeEncryptor((int)streamOffset, 0);
					for (int s = 0; s < _stripOffsets.Length; s++)
					{
						// Predictor state and the LZW context are reset at every strip, since each
						// strip is coded on its own.
						rgb[0] = rgb[1] = rgb[2] = rgb[3] = 0;
						rawDataIndex = 0;
						dataIndex = 0;
						lzwFilter.LoadContext(null, true);
						lzwFilter.BeginDecode();

						outputStream.Seek(_stripOffsets[s], SeekOrigin.Begin);

						var reader = new LimitedReadStream(outputStream, _stripByteCounts[s]);

						while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
						{
							ms2.Position = 0;
							ms3.Position = 0;

							lzwFilter.Reset();
							lzwFilter.Decode(ms2, ms3);

							bufferT = ms3.Buffer;
							len = ms3.Position;

							// apply horizontal differencing
							if (_sampleFormat == 2)
							{
								// Adds to each byte the same sample of the previous pixel, modulo
								// 256. rgb holds that previous pixel and is zeroed when
								// rawDataIndex wraps at the row length width * maxDataIndex. For
								// example, RGB bytes 10,20,30,1,2,3 become 10,20,30,11,22,33.
								for (int i = 0; i < len; i++)
								{
									dataIndex = i % maxDataIndex;
									bufferT[i] = (byte)((bufferT[i] + rgb[dataIndex]) % 256);
									rgb[dataIndex] = bufferT[i];

									rawDataIndex++;
									rawDataIndex %= width * maxDataIndex;

									if (rawDataIndex == 0)
									{
										rgb[0] = rgb[1] = rgb[2] = rgb[3] = 0;
										rawDataIndex = 0;
										dataIndex = 0;
									}
								}
							}

							if (_extraSamples != null)
							{
								int k = 0;
								for (int i = 0; i < len; i = i + 4)
								{
									buffer2[k++] = bufferT[i];
									if (i + 1 < len)
									{
										buffer2[k++] = bufferT[i + 1];
									}
									if (i + 2 < len)
									{
										buffer2[k++] = bufferT[i + 2];
									}
								}

								rawDataStream.Position = 0;
								stream.Write(buffer2, 0, k);
							}
							else
							{
								rawDataStream.Position = 0;
								stream.Write(bufferT, 0, (int)len);
							}

							parameters.SecurityHandler.EncryptData(dataBuffer, 0, (int)rawDataStream.Position, parameters.Output);
						}

					}

					rawDataStream.Position = 0;
					stream.Finish();
					stream.Release();
					parameters.SecurityHandler.EncryptData(dataBuffer, 0, (int)rawDataStream.Position, parameters.Output);

					parameters.SecurityHandler.FinalizeEncryptor(parameters.Output);
					break;
				case TiffCompression.CCITT1D:
				case TiffCompression.Group3Fax:
				case TiffCompression.Group4Fax:
					PdfCosDictionary ccittParameters = new PdfCosDictionary();
					ccittParameters[PdfNames.Columns] = new PdfCosNumber(Width);
					int k2 = (_compression == TiffCompression.Group3Fax) ? 0 : ((_compression == TiffCompression.CCITT1D) ? 1 : -1);
					ccittParameters[PdfNames.K] = new PdfCosNumber(k2);

					if (_photometricInterpretation == TiffPhotometricInterpretation.WhiteIsZero)
					{
						ccittParameters[PdfNames.BlackIs1] = new PdfCosBoolean(true);
					}
					else
					{
						ccittParameters[PdfNames.BlackIs1] = new PdfCosBoolean(false);
					}

					// height2 receives RowsPerStrip and rowsPerStrip receives FillOrder; both are
					// passed to TiffFaxDecoder in the same order as in CreateImageStream.
					var height2 = 0;
					var rowsPerStrip = 1;
					if (_entries.ContainsKey(TiffTag.RowsPerStrip))
					{
						height2 = (int)_entries[TiffTag.RowsPerStrip].ValueOrOffset;
					}

					if (_entries.ContainsKey(TiffTag.FillOrder))
					{
						rowsPerStrip = (int)_entries[TiffTag.FillOrder].ValueOrOffset;
					}

					PdfBlockStream oStream = new PdfBlockStream();
					PdfBlockStream stream3;
					if ((_compression == TiffCompression.Group4Fax) || (_compression == TiffCompression.CCITT1D))
					{
						List<byte[]> dataList = new List<byte[]>();
						int totalHeight = Height;
						int currentHeight = Height;
						for (int i = 0; i < _stripOffsets.Length; i++)
						{
							outputStream.Seek(_stripOffsets[i], SeekOrigin.Begin);
							// The read is capped at the bytes left in the stream, so a strip
							// starting past the end reads nothing.
							long available = Math.Max(0L, outputStream.Length - _stripOffsets[i]);
							byte[] data = new byte[Math.Min(_stripByteCounts[i], available)];
							var read2 = outputStream.Read(data, 0, data.Length);
							dataList.Clear();
							dataList.Add(data);
							if (height2 != 0)
							{
								// Each strip gets at most RowsPerStrip rows and the last strip
								// only the remainder, so height 100 with 64 rows per strip gives
								// 64 then 36. With RowsPerStrip 0, every strip is given the full
								// Height.
								currentHeight = Math.Min(totalHeight, height2);
							}
							TiffFaxDecoder fixer = new TiffFaxDecoder(_compression, Width, currentHeight, height2, dataList, rowsPerStrip);
							stream3 = fixer.Decode();
							stream3.WriteTo(oStream);
							totalHeight -= height2;
						}
					}
					else
					{
						if (height2 != 0)
						{
							ccittParameters[PdfNames.Rows] = new PdfCosNumber(height2);
						}


						var decoder = new CcittFaxDecoder(ccittParameters);
						for (int i = 0; i < _rawData.Count; i++)
						{
							outputStream.Seek(_stripOffsets[i], SeekOrigin.Begin);
							var stripStream = new LimitedReadStream(outputStream, _stripByteCounts[i]);
							stream3 = new PdfBlockStream();
							decoder.Decode(stripStream, stream3);
							stream3.WriteTo(oStream);
							decoder.Reset();
						}

						ccittParameters[PdfNames.Rows] = null;
					}

					oStream.Position = 0;
					CcittEncoder encoder = new CcittEncoder(Width, Height, oStream, false);
					oStream = (PdfBlockStream)encoder.Encode();
					// CCITT output is encrypted as one whole stream rather than in chunks.
					oStream = (PdfBlockStream)parameters.SecurityHandler.EncryptStream(oStream, (int)streamOffset, 0);

					oStream.WriteTo(parameters.Output);
					break;

				case TiffCompression.JPEG:
				case TiffCompression.JPEG2:
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Mirrors OnDecodeFinished but writes only the fourth byte of each four-byte pixel, as an
		/// 8-bit grey mask. The strip tables are reread only if they are not already loaded.
		/// </summary>
		private void OnDecodeFinishedAlphaMask(Stream outputStream, SaveContext parameters, long streamOffset)
		{
			if (_stripOffsets == null)
			{
				ReadStripLocations();
			}

			if (_stripOffsets == null)
			{
				return;
			}

			byte[] buffer = new byte[1048576];
			byte[] buffer2 = new byte[1048576];
			int j = 0;

			MemoryStream rawDataStream;
			byte[] dataBuffer = new byte[5242880];

			rawDataStream = new MemoryStream(dataBuffer);

			FlateCodecWriter stream = new FlateCodecWriter(rawDataStream, FlateCodecMode.Compress, FlateCompressionLevel.Default);
			int read = 0;

			switch (_compression)
			{
				case TiffCompression.Uncompressed:
					parameters.SecurityHandler.InitializeEncryptor((int)streamOffset, 0);
					for (j = 0; j < _stripOffsets.Length; j++)
					{
						outputStream.Seek(_stripOffsets[j], SeekOrigin.Begin);
						var readStream = new LimitedReadStream(outputStream, _stripByteCounts[j]);

						while ((read = readStream.Read(buffer, 0, buffer.Length)) > 0)
						{
							int k = 0;
							// Byte i + 3 of each pixel is its alpha sample.
							for (int i = 0; i < read; i = i + 4)
							{
								buffer2[k++] = buffer[i + 3];
							}

							rawDataStream.Position = 0;
							stream.Write(buffer2, 0, k);

							parameters.SecurityHandler.EncryptData(dataBuffer, 0, (int)rawDataStream.Position, parameters.Output);
						}
					}

					rawDataStream.Position = 0;
					stream.Finish();
					stream.Release();
					parameters.SecurityHandler.EncryptData(dataBuffer, 0, (int)rawDataStream.Position, parameters.Output);

					parameters.SecurityHandler.FinalizeEncryptor(parameters.Output);
					break;

				case TiffCompression.AdobeDeflate:
				case TiffCompression.Zip:

					byte[] bufferT = null;
					long len = 0;
					var ms = new PdfMemoryStream(8388608);
					var stream2 = new FlateCodecWriter(ms, FlateCodecMode.Decompress, FlateCompressionLevel.Default);

					parameters.SecurityHandler.InitializeEncryptor((int)streamOffset, 0);
					for (j = 0; j < _stripOffsets.Length; j++)
					{
						outputStream.Seek(_stripOffsets[j], SeekOrigin.Begin);
						var readStream = new LimitedReadStream(outputStream, _stripByteCounts[j]);

						while ((read = readStream.Read(buffer, 0, buffer.Length)) > 0)
						{
							ms.Position = 0;
							stream2.Write(buffer, 0, read);

							bufferT = ms.Buffer;
							len = ms.Position;

							int k = 0;
							for (int i = 0; i < len; i = i + 4)
							{
								if (i + 3 < len)
								{
									buffer2[k++] = bufferT[i + 3];
								}
							}

							rawDataStream.Position = 0;
							stream.Write(buffer2, 0, k);

							parameters.SecurityHandler.EncryptData(dataBuffer, 0, (int)rawDataStream.Position, parameters.Output);
						}

						ms.Position = 0;
						stream2.Finish();
						stream2.Release();

						bufferT = ms.Buffer;
						len = ms.Position;

						if (len > 0)
						{
							int k = 0;
							for (int i = 0; i < len; i = i + 4)
							{
								if (i + 3 < len)
								{
									buffer2[k++] = bufferT[i + 3];
								}
							}

							rawDataStream.Position = 0;
							stream.Write(buffer2, 0, k);

							parameters.SecurityHandler.EncryptData(dataBuffer, 0, (int)rawDataStream.Position, parameters.Output);
						}
					}

					rawDataStream.Position = 0;
					stream.Finish();
					stream.Release();
					parameters.SecurityHandler.EncryptData(dataBuffer, 0, (int)rawDataStream.Position, parameters.Output);

					parameters.SecurityHandler.FinalizeEncryptor(parameters.Output);
					break;

				case TiffCompression.LZW:
					var ms2 = new MemoryStream(buffer);
					var ms3 = new PdfMemoryStream(8388608);
					LzwFilter lzwFilter = new LzwFilter(null, true);
					int[] rgb = new int[4] { 0, 0, 0, 0 };
					int rawDataIndex = 0;
					int dataIndex = 0;
					// Pixels are treated as three samples, or four with extra samples, whatever
					// the photometric value.
					int maxDataIndex = 3;
					if (_extraSamples != null)
					{
						maxDataIndex = 4;
					}
					int width = Width;

					parameters.SecurityHandler.InitializeEncryptor((int)streamOffset, 0);
					for (int s = 0; s < _stripOffsets.Length; s++)
					{
						rgb[0] = rgb[1] = rgb[2] = rgb[3] = 0;
						rawDataIndex = 0;
						dataIndex = 0;
						lzwFilter.LoadContext(null, true);
						lzwFilter.BeginDecode();

						outputStream.Seek(_stripOffsets[s], SeekOrigin.Begin);

						var reader = new LimitedReadStream(outputStream, _stripByteCounts[s]);

						while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
						{
							ms2.Position = 0;
							ms3.Position = 0;
							lzwFilter.Decode(ms2, ms3);

							bufferT = ms3.Buffer;
							len = ms3.Position;

							// apply horizontal differencing
							if (_sampleFormat == 2)
							{
								// Uses the same differencing undo as the main writer, so alpha
								// bytes come out as absolute values.
								for (int i = 0; i < len; i++)
								{
									dataIndex = i % maxDataIndex;
									bufferT[i] = (byte)((bufferT[i] + rgb[dataIndex]) % 256);
									rgb[dataIndex] = bufferT[i];

									rawDataIndex++;
									rawDataIndex %= width * maxDataIndex;

									if (rawDataIndex == 0)
									{
										rgb[0] = rgb[1] = rgb[2] = rgb[3] = 0;
										rawDataIndex = 0;
										dataIndex = 0;
									}
								}
							}

							// Only complete four-byte groups yield an alpha byte.
							int k = 0;
							for (int i = 0; i < len; i = i + 4)
							{
								if (i + 3 < len)
								{
									buffer2[k++] = bufferT[i + 3];
								}
							}

							rawDataStream.Position = 0;
							stream.Write(buffer2, 0, k);

							parameters.SecurityHandler.EncryptData(dataBuffer, 0, (int)rawDataStream.Position, parameters.Output);
						}
					}

					rawDataStream.Position = 0;
					stream.Finish();
					stream.Release();
					parameters.SecurityHandler.EncryptData(dataBuffer, 0, (int)rawDataStream.Position, parameters.Output);

					parameters.SecurityHandler.FinalizeEncryptor(parameters.Output);
					break;

				case TiffCompression.JPEG:
				case TiffCompression.JPEG2:
					break;
				default:
					break;
			}
		}
		#endregion


	}
}
