/*
 * Reduces a run of points block by block. MaxMin takes the block that ends at index and spans
 * decimation points, and keeps the lowest and highest of its interior points, ordered by X,
 * followed by the block's last point. It adds the very first point only for the block that starts
 * at zero. ParseMin and ParseMax each scan a list for the extreme Y, starting from short-range
 * sentinels, and return it in a one-element array; ParseMinMax runs both scans in one pass.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Cyrinor.PDF
{
    static class Decimation
    {
        /// <summary>
        /// Returns a two-element list with the minimum first; with no samples both entries keep X 0
        /// and their sentinel Y.
        /// </summary>
        private static List<PointF[]> ParseMinMax(List<PointF> samples)
        {
            ushort p = 1;
            PointF[] min = new PointF[p];
            PointF[] max = new PointF[p];
            int sampleNum = samples.Count;

            for (int i = 0; i < p; i++)
            {
                min[i].Y = short.MaxValue;
                max[i].Y = short.MinValue;
            }
            for (int i = 0; i < sampleNum; i++)
            {
                for (int ii = 0; ii < p; ii++)
                {
                    // Strict comparisons keep the first sample among equal extremes.
                    if (min[ii].Y > samples[i].Y)
                    {
                        min[ii].X = samples[i].X;
                        min[ii].Y = samples[i].Y;
                    }

                    if (max[ii].Y < samples[i].Y)
                    {
                        max[ii].X = samples[i].X;
                        max[ii].Y = samples[i].Y;
                    }
                }
            }
            return new List<PointF[]> { min, max };
        }

        /// <summary>
        /// Needs decimation of at least 2 and a non-negative index - decimation + 1, or GetRange
        /// throws. Example with index 4 and decimation 5: output is points[0], then the min and max
        /// of points 1 to 3 in X order, then points[4]. A following call with index 9 yields three
        /// points and leaves out points[5].
        /// </summary>
        public static List<PointF> MaxMin(PointF[] points, int index, int decimation)
        {
            List<PointF> output = new List<PointF>();
            List<PointF> input = new List<PointF>(points);
            ushort p = 1;

            // Only the block starting at the first point adds it, so output ends with 4 points
            // here instead of 3.
            if (index - decimation + 1 == 0)
            {
                output.Add(input[index - decimation + 1]);
            }
            // Interior points only: block start and end are excluded, so decimation 5 yields 3
            // points. With decimation 2 the range is empty and only the block's own points are
            // kept.
            List<PointF> range = input.GetRange(index - decimation + 1 + 1, decimation - 2);
            if (range.Count == 0)
            {
                output.Add(points[index]);
                return output;
            }


            output.AddRange(ParseMin(range));
            output.AddRange(ParseMax(range));
            output.Add(points[index]);

            // Positions of the min and max within output, shifted by one when the first point
            // leads.
            int minIndex = 0;
            int maxIndex = 1;
            if (output.Count == 4)
            {
                minIndex = 1;
                maxIndex = 2;
            }

            // Runs once; the swap puts whichever extreme has the smaller X first.
            for (ushort i = 0; i < p; i++)
            {
                if (output[minIndex].X > output[maxIndex].X)
                {
                    PointF temp = output[minIndex];
                    PointF temp2 = output[maxIndex];
                    output[minIndex] = temp2;
                    output[maxIndex] = temp;
                }
            }

            return output;
        }

        private static PointF[] ParseMin(List<PointF> samples)
        {
            ushort p = 1;
            PointF[] min = new PointF[p];
            int sampleNum = samples.Count;

            for (int i = 0; i < p; i++)
            {
                // A sample whose Y is above short.MaxValue never replaces this start value, so X
                // stays 0.
                min[i].Y = short.MaxValue;
            }

            for (int i = 0; i < sampleNum; i++)
            {
                for (int index = 0; index < p; index++)
                {
                    if (min[index].Y > samples[i].Y)
                    {
                        min[index].X = samples[i].X;
                        min[index].Y = samples[i].Y;
                    }
                }
            }
            return min;
        }


        private static PointF[] ParseMax(List<PointF> samples)
        {
            ushort p = 1;
            PointF[] max = new PointF[p];
            int sampleNum = samples.Count;

            for (int i = 0; i < p; i++)
            {
                // A sample whose Y is below short.MinValue never replaces this start value, so X
                // stays 0.
                max[i].Y = short.MinValue;
            }

            for (int i = 0; i < sampleNum; i++)
            {
                for (int index = 0; index < p; index++)
                {
                    if (max[index].Y < samples[i].Y)
                    {
                        max[index].X = samples[i].X;
                        max[index].Y = samples[i].Y;
                    }
                }
            }
            return max;
        }
    }
}
