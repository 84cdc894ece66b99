/*
 * Precomputes a filter as fixed-point weights, where 16384 stands for 1.0, sampled at 256
 * sub-pixel positions per pixel across the filter's diameter, and can adjust them so every
 * sub-pixel phase sums to exactly 16384. Build must run before Diameter and Weights are read;
 * until then they are 0 and an empty array.
 */
using System;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Weight table of an image filter: for each of 256 sub-pixel positions across the filter
    /// diameter (Diameter pixels) the weight in 1/16384 (Weights).
    /// </summary>
    internal class FilterWeightTable
    {
        private const int SubpixelScale = 256;
        private const int FilterScale = 1 << 14;

        private uint diameter;
        private short[] weights = new short[0];

        /// <summary>
        /// Filter diameter in pixels.
        /// </summary>
        internal uint Diameter
        {
            get { return diameter; }
        }

        /// <summary>
        /// Weights, diameter * 256 entries.
        /// </summary>
        internal short[] Weights
        {
            get { return weights; }
        }

        /// <summary>
        /// Fills the table from the filter; with normalize the weights at each sub-pixel position
        /// add up to exactly 16384.
        /// </summary>
        internal void Build(TentFilter filter, bool normalize)
        {
            // Radius 1.5 gives Ceiling 2 and a diameter of 4 pixels, so 1024 weights with the
            // centre at index 512.
            diameter = (uint)Math.Ceiling(filter.Radius) * 2;
            weights = new short[diameter * SubpixelScale];
            int pivot = (int)diameter * SubpixelScale / 2;
            for (int i = 0; i < pivot; i++)
            {
                double weight = filter.Weight((double)i / SubpixelScale);
                weights[pivot + i] = weights[pivot - i] = (short)Math.Round(weight * FilterScale);
            }
            // The mirrored loop stops one short of index 0, so index 0 is the one entry it leaves
            // unset and is filled here from the last entry.
            weights[0] = weights[weights.Length - 1];
            if (normalize)
            {
                Normalize();
            }
        }

        /// <summary>
        /// For each sub-pixel phase i it sums the taps at i, i + 256, i + 512 and so on, rescales
        /// them by 16384 / sum with rounding, then spreads the rounding residue one unit at a time
        /// over taps chosen alternately on either side of the middle, repeating until the sum is
        /// exact.
        /// </summary>
        private void Normalize()
        {
            int size = (int)diameter;
            int flip = 1;
            for (int i = 0; i < SubpixelScale; i++)
            {
                for (;;)
                {
                    int sum = 0;
                    for (int j = 0; j < size; j++)
                    {
                        sum += weights[j * SubpixelScale + i];
                    }
                    if (sum == FilterScale)
                    {
                        break;
                    }
                    double k = (double)FilterScale / sum;
                    sum = 0;
                    for (int j = 0; j < size; j++)
                    {
                        weights[j * SubpixelScale + i] = (short)Math.Round(weights[j * SubpixelScale + i] * k);
                        sum += weights[j * SubpixelScale + i];
                    }
                    sum -= FilterScale;
                    int increment = sum > 0 ? -1 : 1;
                    for (int j = 0; j < size && sum != 0; j++)
                    {
                        flip ^= 1;
                        // flip carries over between phases; in the first phase, starting from 1, j
                        // = 0, 1, 2, 3 visit size/2, size/2, size/2 - 1, size/2 + 1.
                        int index = flip != 0 ? size / 2 + j / 2 : size / 2 - j / 2;
                        if (weights[index * SubpixelScale + i] < FilterScale)
                        {
                            weights[index * SubpixelScale + i] += (short)increment;
                            sum += increment;
                        }
                    }
                }
            }
            // Rescaling each phase separately can break the mirror symmetry, so the upper half is
            // copied back from the lower half and index 0 is filled again.
            int pivot = size * SubpixelScale / 2;
            for (int i = 0; i < pivot; i++)
            {
                weights[pivot + i] = weights[pivot - i];
            }
            weights[0] = weights[weights.Length - 1];
        }
    }
}
