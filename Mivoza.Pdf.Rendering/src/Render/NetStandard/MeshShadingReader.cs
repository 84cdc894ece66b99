/*
 * Decodes the packed vertex data of a PDF mesh shading stream into transformed points with RGB
 * colors in the range 0 to 1. Open must succeed first: it reads the bit widths and Decode ranges
 * from the stream dictionary, creates the bit reader over the decoded data, and stores the color
 * space and functions that ReadColor uses. Each vertex is read as two coordinates and its color
 * components, each mapped linearly from its raw integer range onto its Decode range, then
 * transformed by the caller's matrix and followed by byte alignment. ReadVertex also reads a
 * leading flag; ReadVertices reads none and stops early when data runs out.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class MeshShadingReader
	{
		private int mBitsPerCoordinate;
		private int mBitsPerComponent;
		private int mBitsPerFlag;
		private int mComponentCount;
		private int mMaxCoordinate;
		private int mMaxComponent;
		private double mXMin;
		private double mXMax;
		private double mYMin;
		private double mYMax;
		private double[] mComponentMin;
		private double[] mComponentMax;
		private PdfColorSpace mColorSpace;
		private PdfFunction[] mFunctions;
		private BitStreamReader mBitReader;

		internal MeshShadingReader()
		{
		}

		internal bool IsAtEnd
		{
			get
			{
				return mBitReader.NoMoreData;
			}
		}

		internal bool Open(GraphicShading shading)
		{
			PdfCosStream stream = shading.CosShading as PdfCosStream;
			if (stream == null)
				return false;

			// BitsPerCoordinate has no default here, so a missing entry yields 0 and the check
			// below rejects the shading.
			mBitsPerCoordinate = (int)stream.GetKeyValueAsNumber(PdfNames.BitsPerCoordinate, 0);
			mBitsPerComponent = (int)stream.GetKeyValueAsNumber(PdfNames.BitsPerComponent, 10);
			mBitsPerFlag = (int)stream.GetKeyValueAsNumber(PdfNames.BitsPerFlag, 1);

			if (mBitsPerCoordinate == 0 || mBitsPerComponent == 0)
				return false;

			mComponentCount = shading.ColorSpace.ColorComponentCount;

			// ReadColor holds components in a fixed array of 8.
			if (mComponentCount > 8)
				return false; // at most 8 color components are supported

			// With functions present, each color is a single parametric value, so the Decode array
			// carries just one range pair for color.
			if (shading.Functions.Length != 0)
				mComponentCount = 1;

			// Largest raw value for the bit width; for example, 8 bits gives 255, and with x
			// decoded over 0 to 100 a raw 51 maps to 20.
			mMaxCoordinate = mBitsPerCoordinate == 32 ? -1 : (1 << mBitsPerCoordinate) - 1;
			mMaxComponent = (1 << mBitsPerComponent) - 1;

			PdfCosArray a = stream[PdfNames.Decode] as PdfCosArray;

			// Expected length is four coordinate bounds plus a min/max pair per component; for
			// example, 10 for three components.
			if (a == null || a.Length != (4 + mComponentCount * 2))
				return false;

			mXMin = a.GetElementAsNumber(0);
			mXMax = a.GetElementAsNumber(1);
			mYMin = a.GetElementAsNumber(2);
			mYMax = a.GetElementAsNumber(3);

			mComponentMin = new double[mComponentCount];
			mComponentMax = new double[mComponentCount];

			for (int ip = 0; ip < mComponentCount; ip++)
			{
				mComponentMin[ip] = a.GetElementAsNumber(ip * 2 + 4);
				mComponentMax[ip] = a.GetElementAsNumber(ip * 2 + 5);
			}

			mBitReader = new BitStreamReader(stream.DecodedStream);
			mBitReader.Init();

			mColorSpace = shading.ColorSpace;
			mFunctions = shading.Functions;

			return true;
		}

		private int ReadFlag()
		{
			// Read edge flag
			int iFlag = mBitReader.ReadBits(mBitsPerFlag);
			// Only the low two bits are kept, giving a flag from 0 to 3.
			return iFlag & 3;
		}

		private void ReadCoordinates(ref double x, ref double y)
		{
			// Read coordinates
			x = mXMin + (mBitReader.ReadBits(mBitsPerCoordinate) * (this.mXMax - this.mXMin)) / mMaxCoordinate;
			y = mYMin + (mBitReader.ReadBits(mBitsPerCoordinate) * (mYMax - mYMin)) / mMaxCoordinate;

		}

		private void ReadColor(ref double r, ref double g, ref double b)
		{
			int ip;
			// Sized 8 to match the cap checked in Open; unused slots stay 0.
			double[] n = new double[8];
			// Read color components
			for (ip = 0; ip < mComponentCount; ip++)
			{
				n[ip] = mComponentMin[ip] + (mBitReader.ReadBits(mBitsPerComponent) * (mComponentMax[ip] - mComponentMin[ip])) / mMaxComponent;
			}

			byte[] bt = new byte[3];

			// process functions to calculate color components
			if (mFunctions.Length == 1)
				n = mFunctions[0].Calculate(n);
			else if (mFunctions.Length > 1)
			{
				// Every function receives the same inputs and contributes the first value of its
				// output as one component.
				double[] t = n;
				n = new double[System.Math.Max(8, mFunctions.Length)];
				for (ip = 0; ip < mFunctions.Length; ip++)
					n[ip] = mFunctions[ip].Calculate(t)[0];
			}

			// convert color components to rgb
			mColorSpace.ConvertToRgb(n, 0, bt, 0);

			// ConvertToRgb fills three bytes, which are scaled here to the range 0 to 1.
			r = (bt[0]) / 255.0;
			g = (bt[1]) / 255.0;
			b = (bt[2]) / 255.0;

		}

		internal int ReadVertex(MeshVertex p, PdfMatrix m)
		{
			//transform coordinates to space units
			int iFlag = ReadFlag();

			ReadCoordinates(ref p.X, ref p.Y);

			m.TransformPoint(ref p.X, ref p.Y);

			ReadColor(ref p.R, ref p.G, ref p.B);

			// Skips the rest of the current byte so the next vertex starts on a byte boundary.
			mBitReader.ByteAlign();

			return iFlag;
		}

		/// <summary>
		/// Fills p[s] through p[s+c-1]; false means data ended before all c vertices were read,
		/// leaving the earlier ones filled.
		/// </summary>
		internal bool ReadVertices(MeshVertex[] p, int s, int c, PdfMatrix m)
		{
			for (int j = s; j < s + c; j++)
			{
				if (mBitReader.NoMoreData)
					return false;

				ReadCoordinates(ref p[j].X, ref p[j].Y);

				m.TransformPoint(ref p[j].X, ref p[j].Y);

				ReadColor(ref p[j].R, ref p[j].G, ref p[j].B);

				mBitReader.ByteAlign();
			}

			return true;
		}
	}

	/// <summary>
	/// One decoded vertex: transformed position plus RGB color in the range 0 to 1.
	/// </summary>
	internal class MeshVertex
	{
		internal double X;
		internal double Y;
		internal double R;
		internal double G;
		internal double B;
	}
}
