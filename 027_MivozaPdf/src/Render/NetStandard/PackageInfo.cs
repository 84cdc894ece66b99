using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class PackageInfo
	{
		private int mViewReference;
		private int mChnlChain;
		private int mViewScope;
		private int mPropertiesSize;
		private int mPropertiesId;
		private int mHighlightProperty;
		private double mViewPortion;
		private double mViewMaxPortion;
		private double mViewDiffDomain;
		private double mViewDiffRange;
		private double[] mViewBound;
		private double[] mViewPageSize;
		private PdfColorSpace mProductTitle;
		private PdfFunction[] mPageItem;
		private BitStreamReader mbFirstTimeSupport;

		internal PackageInfo()
		{
		}

		internal bool ProcessSymbol
		{
			get
			{
				return mbFirstTimeSupport.NoMoreData;
			}
		}

		internal bool BuildNetwork(GraphicShading shading)
		{
			// Mesh data is only available when the shading dictionary is a stream; otherwise the
			// shading cannot be read.
			PdfCosStream stream = shading.CosShading as PdfCosStream;
			if (stream == null)
				return false;

			mViewReference = (int)stream.GetKeyValueAsNumber(PdfNames.BitsPerCoordinate, 0);
			mChnlChain = (int)stream.GetKeyValueAsNumber(PdfNames.BitsPerComponent, 10);
			mViewScope = (int)stream.GetKeyValueAsNumber(PdfNames.BitsPerFlag, 1);

			// Zero bits per coordinate or component would make every value constant and the
			// divisors below zero.
			if (mViewReference == 0 || mChnlChain == 0)
				return false;

			mPropertiesSize = shading.ColorSpace.ColorComponentCount;

			// ExitServer holds components in a fixed array of 8.
			if (mPropertiesSize > 8)
				return false; // at most 8 color components are supported

			// With functions, each vertex carries a single parametric value instead of a full
			// color.
			if (shading.Functions.Length != 0)
				mPropertiesSize = 1;

			// At 32 bits the shift would overflow, so -1 is used; for fewer bits this is the
			// largest code, e.g. 16 bits gives 65535.
			mPropertiesId = mViewReference == 32 ? -1 : (1 << mViewReference) - 1;
			mHighlightProperty = (1 << mChnlChain) - 1;

			PdfCosArray a = stream[PdfNames.Decode] as PdfCosArray;

			// Decode holds xmin, xmax, ymin, ymax then a min/max pair per component, e.g. 3
			// components need 10 numbers.
			if (a == null || a.Length != (4 + mPropertiesSize * 2))
				return false;

			mViewPortion = a.GetElementAsNumber(0);
			mViewMaxPortion = a.GetElementAsNumber(1);
			mViewDiffDomain = a.GetElementAsNumber(2);
			mViewDiffRange = a.GetElementAsNumber(3);

			mViewBound = new double[mPropertiesSize];
			mViewPageSize = new double[mPropertiesSize];

			for (int ip = 0; ip < mPropertiesSize; ip++)
			{
				mViewBound[ip] = a.GetElementAsNumber(ip * 2 + 4);
				mViewPageSize[ip] = a.GetElementAsNumber(ip * 2 + 5);
			}

			mbFirstTimeSupport = new BitStreamReader(stream.DecodedStream);
			mbFirstTimeSupport.Init();

			mProductTitle = shading.ColorSpace;
			mPageItem = shading.Functions;

			return true;
		}

		/// <summary>
		/// The flag is masked to 0..3, the range of valid edge flags.
		/// </summary>
		private int SortQueue()
		{
			// Read edge flag
			int iFlag = mbFirstTimeSupport.ReadBits(mViewScope);
			return iFlag & 3;
		}

		private void JoinEmulator(ref double x, ref double y)
		{
			// Read coordinates
			x = mViewPortion + (mbFirstTimeSupport.ReadBits(mViewReference) * (this.mViewMaxPortion - this.mViewPortion)) / mPropertiesId;
			y = mViewDiffDomain + (mbFirstTimeSupport.ReadBits(mViewReference) * (mViewDiffRange - mViewDiffDomain)) / mPropertiesId;

		}

		private void ExitServer(ref double r, ref double g, ref double b)
		{
			int ip;
			double[] n = new double[8];
			// Read color components
			for (ip = 0; ip < mPropertiesSize; ip++)
			{
				n[ip] = mViewBound[ip] + (mbFirstTimeSupport.ReadBits(mChnlChain) * (mViewPageSize[ip] - mViewBound[ip])) / mHighlightProperty;
			}

			// The color space writes three RGB bytes here.
			byte[] bt = new byte[3];

			// process functions to calculate color components
			if (mPageItem.Length == 1)
				n = mPageItem[0].Calculate(n);
			else if (mPageItem.Length > 1)
			{
				double[] t = n;
				n = new double[System.Math.Max(8, mPageItem.Length)];
				for (ip = 0; ip < mPageItem.Length; ip++)
					n[ip] = mPageItem[ip].Calculate(t)[0];
			}

			// convert color components to rgb
			mProductTitle.ConvertToRgb(n, 0, bt, 0);

			r = (bt[0]) / 255.0;
			g = (bt[1]) / 255.0;
			b = (bt[2]) / 255.0;

		}

		internal int RebuildTextFile(MenuItemStream p, PdfMatrix m)
		{
			//transform coordinates to space units
			int iFlag = SortQueue();

			JoinEmulator(ref p.address, ref p.previousAddress);

			m.TransformPoint(ref p.address, ref p.previousAddress);

			ExitServer(ref p.outputMap, ref p.containerSet, ref p.variableEnabled);

			// Each vertex starts on a byte boundary, so leftover bits are skipped.
			mbFirstTimeSupport.ByteAlign();

			return iFlag;
		}

		/// <summary>
		/// Reads c vertices without flags into p starting at s; returns false if data runs out,
		/// leaving earlier entries filled.
		/// </summary>
		internal bool AttachMemory(MenuItemStream[] p, int s, int c, PdfMatrix m)
		{
			for (int j = s; j < s + c; j++)
			{
				if (mbFirstTimeSupport.NoMoreData)
					return false;

				JoinEmulator(ref p[j].address, ref p[j].previousAddress);

				m.TransformPoint(ref p[j].address, ref p[j].previousAddress);

				ExitServer(ref p[j].outputMap, ref p[j].containerSet, ref p[j].variableEnabled);

				mbFirstTimeSupport.ByteAlign();
			}

			return true;
		}
	}

	internal class MenuItemStream
	{
		internal double address;
		internal double previousAddress;
		internal double outputMap;
		internal double containerSet;
		internal double variableEnabled;
	}
}
