/*
 * Maps runs of pixels through a matrix into fixed-point positions with 8 fraction bits. BeginSpan
 * or ContinueSpan sets up one stepper per axis between the two ends of a span, Advance steps both,
 * and GetPosition reads the current pair.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class SpanMapper
	{
		internal SpanMapper(PdfMatrix matrix)
		{
			this.matrix = matrix;
		}

		private SpanMapper(PdfMatrix matrix, double x, double y, int count) : this(matrix)
		{
			this.BeginSpan(x, y, count);
		}

		internal PdfMatrix Matrix
		{
			get
			{
				return this.matrix;
			}
		}

		/// <summary>
		/// Transforms the span start (x, y) and its end (x + count, y), scales each by 256 and
		/// rounds, then builds steppers from start to end over count steps. Example: a transformed
		/// x of 3.25 becomes 832.
		/// </summary>
		internal void BeginSpan(double x, double y, int count)
		{
			double transformedX = x;
			double transformedY = y;
			this.matrix.TransformPoint(ref transformedX, ref transformedY);
			int startX = (int)(transformedX * 256.0 + 0.5);
			int startY = (int)(transformedY * 256.0 + 0.5);
			transformedX = x + (double)count;
			transformedY = y;
			this.matrix.TransformPoint(ref transformedX, ref transformedY);
			int endX = (int)(transformedX * 256.0 + 0.5);
			int endY = (int)(transformedY * 256.0 + 0.5);
			this.xStepper = new IntegerStepper(startX, endX, count);
			this.yStepper = new IntegerStepper(startY, endY, count);
		}

		/// <summary>
		/// New steppers start at the current values, so the next span goes on from where the last
		/// one stopped instead of transforming its start again.
		/// </summary>
		internal void ContinueSpan(double x, double y, int count)
		{
			this.matrix.TransformPoint(ref x, ref y);
			this.xStepper = new IntegerStepper(this.xStepper.Value, (int)(x * 256.0 + 0.5), count);
			this.yStepper = new IntegerStepper(this.yStepper.Value, (int)(y * 256.0 + 0.5), count);
		}

		/// <summary>
		/// Steps the given instance in place and returns that same instance.
		/// </summary>
		public static SpanMapper Advance(SpanMapper token)
		{
			token.xStepper = IntegerStepper.Step(token.xStepper);
			token.yStepper = IntegerStepper.Step(token.yStepper);
			return token;
		}

		internal void GetPosition(ref int x, ref int y)
		{
			x = this.xStepper.Value;
			y = this.yStepper.Value;
		}

		private const int FractionBits = 8;

		private const int FixedPointOne = 256;

		private PdfMatrix matrix;

		private IntegerStepper xStepper;

		private IntegerStepper yStepper;
	}
}
