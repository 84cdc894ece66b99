using System;
using System.Drawing;

namespace Cyrinor.PDF.UI
{
    /// <summary>
    /// Trace resolution on an output surface.
    /// </summary>
    internal static class Screen
    {
        /// <summary>
        /// Number of samples that fall on one pixel at the given paper speed (mm/s), sampling rate (Hz)
        /// and horizontal resolution (dpi); at least 1.
        /// </summary>
        public static int? CalculateDecimation(ushort speed, ushort samplingRate, PointF dpi)
        {
            double pixelsPerSecond = speed * dpi.X / 25.4;
            return Math.Max(1, (int)(samplingRate / pixelsPerSecond));
        }
    }
}
