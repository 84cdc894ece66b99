using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Cyrinor.database;
using Cyrinor.ECG;

namespace Cyrinor
{
    /// <summary>
    /// Screen metrics and unit conversions used by the settings, the SCP helper and the main
    /// activity: screen size and density from the display metrics the activity hands in,
    /// millimetre and decimation arithmetic for the trace, gain parsing, the conversion between the
    /// app's filter and layout names and the SCP printout (SCPMFG) values, and the copy of a
    /// selection of exams that a job works on.
    /// </summary>
    public static class Utilities
    {
        private const double MM_TO_INCH_CONVERSION_FACTOR = 25.4;
        private const float DEFAULT_DPI = 160f;

        /// <summary>
        /// Display metrics of the device, set by the activity before the screens are built.
        /// </summary>
        public static Android.Util.DisplayMetrics Metrics { get; set; }

        /// <summary>
        /// Screen resolution in dots per inch, X and Y; 160 dpi until Metrics is set.
        /// </summary>
        public static PointF ScreenDpi
        {
            get
            {
                if (Metrics == null) { return new PointF(DEFAULT_DPI, DEFAULT_DPI); }
                return new PointF(Metrics.Xdpi, Metrics.Ydpi);
            }
        }

        /// <summary>
        /// Screen diagonal in inches.
        /// </summary>
        public static double ScreenDiagonal
        {
            get
            {
                if (Metrics == null) { return 10.0; }
                double width = Metrics.WidthPixels / ScreenDpi.X;
                double height = Metrics.HeightPixels / ScreenDpi.Y;
                return Math.Sqrt(width * width + height * height);
            }
        }

        /// <summary>
        /// Smallest screen width in dp, set by the activity.
        /// </summary>
        public static int SmallestWidthDp { get; set; }

        /// <summary>
        /// Density of the screen (pixels per dp); the frame sizes are divided by it. 1 until the
        /// metrics are known.
        /// </summary>
        public static double ScaleFactor
        {
            get
            {
                if (Metrics == null || Metrics.Density <= 0) { return 1.0; }
                return Metrics.Density;
            }
        }

        /// <summary>
        /// A copy of each exam, so later changes to the selection do not reach the job.
        /// </summary>
        public static IList<Exam> Clone(IList<Exam> exams)
        {
            return exams.Select(exam => exam.Clone()).ToList();
        }

        /// <summary>
        /// Width in millimetres of the given number of pixels at the given resolution: 1 pixel at
        /// 160 dpi is 25.4 / 160 = 0.159 mm.
        /// </summary>
        public static double WidthXmm(double pixels, float dpi)
        {
            return pixels * MM_TO_INCH_CONVERSION_FACTOR / dpi;
        }

        /// <summary>
        /// Samples drawn per pixel at the given speed (mm/s), sample time (ms) and resolution:
        /// [0] the whole samples per pixel (at least 1), [1] every how many pixels one more sample
        /// is taken to make up the fraction. At 25 mm/s, 2 ms and 160 dpi a pixel holds 3.175
        /// samples: 3, and one more every 6 pixels.
        /// </summary>
        public static int[] CalculateDecimation(int rate, int sampletime, float dpi)
        {
            double samplesPerMm = (1000.0 / sampletime) / rate;
            double pixelsPerMm = 1.0 / WidthXmm(1.0, dpi);
            double samplesPerPixel = samplesPerMm / pixelsPerMm;

            int decimation = Math.Max(1, (int)samplesPerPixel);
            double fraction = samplesPerPixel - decimation;
            int decimationCycle = fraction > 0 ? Math.Max(1, (int)Math.Round(1.0 / fraction)) : int.MaxValue;
            return new int[] { decimation, decimationCycle };
        }

        /// <summary>
        /// The gain member for a gain in mm/mV, for example 10.0 gives G_10.
        /// </summary>
        public static Enumeration.GAIN ParseGAIN(double gain)
        {
            return (Enumeration.GAIN)(int)Math.Round(gain);
        }

        /// <summary>
        /// The first IPv4 address of an interface that is up and not the loopback, or the loopback
        /// address when there is none.
        /// </summary>
        public static string GetLocalIp()
        {
            var address = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return (address ?? IPAddress.Loopback).ToString();
        }

        /// <summary>
        /// The muscle-filter setting for a printout low-pass value in Hz; PRTLPFLT_OFF is OFF.
        /// </summary>
        public static Enumeration.LPFreq ConvertToSCPMFG(ushort lpFilterHz)
        {
            if (lpFilterHz == SCPDefs.SCPMFG.PRTLPFLT_OFF) { return Enumeration.LPFreq.OFF; }
            return (Enumeration.LPFreq)lpFilterHz;
        }

        /// <summary>
        /// The printout low-pass value in Hz for a muscle-filter setting; OFF is PRTLPFLT_OFF.
        /// </summary>
        public static ushort ConvertFromSCPMFG(Enumeration.LPFreq lpFilter)
        {
            if (lpFilter == Enumeration.LPFreq.OFF) { return SCPDefs.SCPMFG.PRTLPFLT_OFF; }
            return (ushort)lpFilter;
        }

        /// <summary>
        /// The leads view for a printout layout; a record of more than 12 leads gets the 15-lead
        /// form of the same layout.
        /// </summary>
        public static Enumeration.LEADS_VIEW ConvertToSCPMFG(string layout, int leadsCount)
        {
            bool extended = leadsCount > 12;
            switch (layout)
            {
                case SCPDefs.SCPMFG.PRTLAYOUT_6x2:
                    return extended ? Enumeration.LEADS_VIEW.VIEW_6X3 : Enumeration.LEADS_VIEW.VIEW_6X2;
                case SCPDefs.SCPMFG.PRTLAYOUT_3x4:
                    return extended ? Enumeration.LEADS_VIEW.VIEW_3X5P0 : Enumeration.LEADS_VIEW.VIEW_3X4P0;
                case SCPDefs.SCPMFG.PRTLAYOUT_3x4P1:
                    return extended ? Enumeration.LEADS_VIEW.VIEW_3X5P1 : Enumeration.LEADS_VIEW.VIEW_3X4P1;
                case SCPDefs.SCPMFG.PRTLAYOUT_3x4P3:
                    return extended ? Enumeration.LEADS_VIEW.VIEW_3X5P3 : Enumeration.LEADS_VIEW.VIEW_3X4P3;
                default:
                    return extended ? Enumeration.LEADS_VIEW.VIEW_15X1 : Enumeration.LEADS_VIEW.VIEW_12X1;
            }
        }

        /// <summary>
        /// The printout layout for a leads view, or null for a view the printout has no layout for.
        /// </summary>
        public static string ConvertFromSCPMFG(Enumeration.LEADS_VIEW view)
        {
            switch (view)
            {
                case Enumeration.LEADS_VIEW.VIEW_12X1:
                case Enumeration.LEADS_VIEW.VIEW_15X1:
                    return SCPDefs.SCPMFG.PRTLAYOUT_12x1;
                case Enumeration.LEADS_VIEW.VIEW_6X2:
                case Enumeration.LEADS_VIEW.VIEW_6X3:
                    return SCPDefs.SCPMFG.PRTLAYOUT_6x2;
                case Enumeration.LEADS_VIEW.VIEW_3X4P0:
                case Enumeration.LEADS_VIEW.VIEW_3X5P0:
                    return SCPDefs.SCPMFG.PRTLAYOUT_3x4;
                case Enumeration.LEADS_VIEW.VIEW_3X4P1:
                case Enumeration.LEADS_VIEW.VIEW_3X5P1:
                    return SCPDefs.SCPMFG.PRTLAYOUT_3x4P1;
                case Enumeration.LEADS_VIEW.VIEW_3X4P3:
                case Enumeration.LEADS_VIEW.VIEW_3X5P3:
                    return SCPDefs.SCPMFG.PRTLAYOUT_3x4P3;
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// State of the device's external storage.
    /// </summary>
    public static class StorageHelper
    {
        public static bool isExternalStorageReadableAndWritable()
        {
            return Android.OS.Environment.ExternalStorageState == Android.OS.Environment.MediaMounted;
        }
    }
}
