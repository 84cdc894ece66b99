/*
 * Converts printer resolution, the speed setting, the sample interval and the gain into pixel and
 * millimetre factors for placing samples on paper. Both constructors derive the same factors, one
 * from a resolution in dots per inch and one from a paper dimension. Only the second constructor
 * sets Decimation.
 */
using System;
using static Cyrinor.PDF.PDFCore;
using Cyrinor.PDF.UI;
using System.Drawing;

namespace Cyrinor.PDF
{
	internal class SampleDimension
	{
		public const double MM_TO_INCH_CONVERSION_FACTOR = 25.4;

		private double pixelmm;

		private double samplemm;

		private double samplepixel;

		private int gainXPixels;

		private int rate;

		private double oneSampleXOneMs;

		public double Pixelmm
		{
			get
			{
				return pixelmm;
			}
			private set
			{
				pixelmm = value;
			}
		}

		public SampleDimension(float PrinterResX, float PrinterResY, Settings UserSettings, double SampleTime)
		{
			rate = (int)UserSettings.Speed.Value;
			oneSampleXOneMs = SampleTime / 1000.0;
			// Pixels per millimetre: at 300 dpi, 300 / 25.4 ≈ 11.81.
			pixelmm = 1.0 / (MM_TO_INCH_CONVERSION_FACTOR / (double)PrinterResX);
			// With SampleTime 2000, oneSampleXOneMs is 2, so 1000 / 2 = 500 samples per second.
			// rate is the Speed setting's integer value; if it is 25, samplemm = 500 / 25 = 20
			// samples per mm, and samplepixel = 20 / 11.81 ≈ 1.69.
			samplemm = 1000.0 / oneSampleXOneMs / (double)rate;
			samplepixel = samplemm / pixelmm;
			// The Gain setting's integer value times pixels per mm, rounded: 10 at 11.81 px/mm
			// gives 118.
			gainXPixels = (int)Math.Round(pixelmm * (int)UserSettings.Gain.Value);
		}

		public SampleDimension(PDFPaperDimension paperdim, Settings UserSettings, double SampleTime)
		{
			rate = (int)UserSettings.Speed.Value;
			oneSampleXOneMs = SampleTime / 1000.0;
			pixelmm = paperdim.PixelInOneMm;
			samplemm = 1000.0 / oneSampleXOneMs / (double)rate;
			samplepixel = samplemm / pixelmm;
			gainXPixels = (int)Math.Round(pixelmm * (int)UserSettings.Gain.Value);
			ushort dimension = (ushort)(1000.0 / (SampleTime / 1000.0));
			// Decimation is computed from the rate and the samples per second (500 for SampleTime
			// 2000) at 72 by 72; the other constructor leaves it null.
			Decimation = Screen.CalculateDecimation((ushort)rate, dimension, new PointF(72f, 72f));
		}

		public int? Decimation { get; private set; }

		public int Rate
		{
			get
			{
				return rate;
			}
			private set
			{
				rate = value;
			}
		}

		public double SamplePixel
		{
			get
			{
				return samplepixel;
			}
			private set
			{
				samplepixel = value;
			}
		}

		/// <summary>
		/// Returns the interval already divided by 1000, not the value passed to the constructor.
		/// </summary>
		public double SampleTime
		{
			get
			{
				return oneSampleXOneMs;
			}
			private set
			{
				oneSampleXOneMs = value;
			}
		}

		public double Samplemm
		{
			get
			{
				return samplemm;
			}
			private set
			{
				samplemm = value;
			}
		}

		public int GainxPixels
		{
			get
			{
				return gainXPixels;
			}
			private set
			{
				gainXPixels = value;
			}
		}

		/// <summary>
		/// index / samplemm gives millimetres, and multiplying by pixelmm gives pixels. Index 100
		/// at 20 samples/mm and 11.81 px/mm is 5 mm, about 59 pixels.
		/// </summary>
		public double GetDistanceInPixel(int index)
		{
			return 1.0 / samplemm * (double)index * pixelmm;
		}
	}
}
