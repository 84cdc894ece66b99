using System;

namespace Cyrinor.uicontrols
{
    /// <summary>
    /// Conversions the display and the pickers share: pixels to millimetres and back at a given
    /// dpi (25.4 mm to the inch), and the gain and speed enums to their numbers (each enum value is
    /// its number of mm/mV or mm/s) and back.
    /// </summary>
    public static class Utilities
    {
        public static double WidthXmm(double pixel, float dpi)
        {
            return pixel * (25.4 / dpi);
        }

        public static double HeighXmm(double pixel, float dpi)
        {
            return pixel * (25.4 / dpi);
        }

        public static int MmXpx(double mm, float dpi)
        {
            return (int)(mm * dpi / 25.4);
        }

        public static double ParseRATE(Enumeration.RATE rate)
        {
            return (double)rate;
        }

        public static Enumeration.RATE ParseRATE(double rate)
        {
            return (Enumeration.RATE)(int)rate;
        }

        public static double ParseGAIN(Enumeration.GAIN gain)
        {
            return (double)gain;
        }

        public static Enumeration.GAIN ParseGAIN(double gain)
        {
            return (Enumeration.GAIN)(int)gain;
        }
    }
}
