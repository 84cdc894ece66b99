/*
 * Holds three helpers. Reduction simplifies a polyline of integer points with the Douglas–Peucker
 * method: the public overload fixes the endpoints and sorts the result, the private overload
 * recursively keeps the point farthest from each chord while that distance exceeds the tolerance,
 * and PerpendicularDistance supplies that distance. SampleDimension turns a printer resolution, a
 * gain, a speed and a sample time into millimetre and pixel scales, all computed once in its
 * constructor. SearchHDplus runs a polling loop that builds a recorder object through
 * CreateDevice, connects it, checks the platform option with CheckOptions and reports the outcome
 * through OnSearchEvent. The device is stored on a main form view held in a static field.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

namespace Cyrinor
{

    /// <summary>
    /// Stateless static helpers; the polyline reduction keeps its only working state in the index
    /// list passed by ref through the recursion.
    /// </summary>
    internal class Reduction
    {

        internal static float Sqrt(float z)
        {
            return default(float);
        }

        /// 
        /// <param name="Points">La lista di punti da ridurre</param> 
        /// <param name="Tolerance">La tolleranza della riduzione</param> 
        /// <returns>Una Lista di punti ridotta</returns> 
        /// <summary> 
        /// Metodo che implementa l'algoritmo di riduzione dei dati di Douglas Peucker
        /// Per implementare la versione ricorsiva del metodo è stato utilizzato il metodo DouglasPeuckerReduction() 
        /// </summary> 

        public static List<System.Drawing.Point> DouglasPeuckerReduction(List<System.Drawing.Point> Points, double Tolerance)
        {
            // se la lista di punti è Null o inferiore a 3 non esegue la riduzione 
            if (Points is null || Points.Count < 3)
                return Points;

            // Indices into Points; the result is rebuilt from these, so it holds a subset of the
            // input in its original order.
            Int32 firstPoint = 0;
            Int32 lastPoint = Points.Count - 1;
            List<Int32> pointIndexsToKeep = new List<Int32>();

            // Aggiungo il primo e l'ultimo indice alla lista dei punti da mantenere 
            pointIndexsToKeep.Add(firstPoint);
            pointIndexsToKeep.Add(lastPoint);

            // The first and the last point cannot be the same 
            while (lastPoint > firstPoint && Points[firstPoint].Equals(Points[lastPoint]))
            {
                // Moves the chord end back while it equals the first point, as in a closed
                // outline, so PerpendicularDistance never gets a zero-length base. The original
                // last index was already added above, so that point is still returned.
                lastPoint -= 1;
            }

            // Fills pointIndexsToKeep with every interior index whose distance breaks the
            // tolerance; first and last are already in the list.
            DouglasPeuckerReduction(Points, firstPoint, lastPoint, Tolerance, ref pointIndexsToKeep);

            List<System.Drawing.Point> returnPoints = new List<System.Drawing.Point>();
            // Indices are added in recursion order, for example 0, 9, 5, 2, 7, so sorting restores
            // the path order before the points are copied out.
            pointIndexsToKeep.Sort();
            foreach (int index in pointIndexsToKeep)
            {
                returnPoints.Add(Points[index]);
            }

            return returnPoints;
        }

        /// 
        /// <param name="points">La lista di punti da ridurre</param> 
        /// <param name="firstPoint">L'indice del primo punto</param> 
        /// <param name="lastPoint">L'indice dell'ultimo punto</param> 
        /// <param name="tolerance">La tolleranza della riduzione</param> 
        /// <param name="pointIndexsToKeep"> Una lista dei punti da mantenere</param> 
        /// <summary> 
        /// Questo metodo esegue la versione ricorsiva dell'algoritmo di riduzione 
        /// Lo metodo non e esposto esternamente. 
        /// </summary> 
        private static void DouglasPeuckerReduction(List<System.Drawing.Point> points, Int32 firstPoint, Int32 lastPoint, Double tolerance, ref List<int> pointIndexsToKeep)
        {
            // Both start at 0: a point must have a strictly positive distance to be picked, and
            // indexFarthest stays 0 when none does.
            Double maxDistance = 0;
            int indexFarthest = 0;

            // Scans firstPoint up to lastPoint - 1; firstPoint itself lies on the chord, has
            // distance 0 and is never chosen, so the chosen index is always inside the range.
            for (int index = firstPoint; index < lastPoint; index++)
            {
                System.Double distance = PerpendicularDistance(points[firstPoint], points[lastPoint], points[index]);
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    indexFarthest = index;
                }
            }

            // Tolerance is in the same units as the point coordinates; if no point is farther than
            // it, every interior point of this range is dropped.
            if (maxDistance > tolerance && indexFarthest != 0)
            {
                //Add the largest point that exceeds the tolerance 
                pointIndexsToKeep.Add(indexFarthest);

                // Splits at the kept point, which becomes the shared endpoint of both halves, so
                // each index is added at most once.
                DouglasPeuckerReduction(points, firstPoint, indexFarthest, tolerance, ref pointIndexsToKeep);
                DouglasPeuckerReduction(points, indexFarthest, lastPoint, tolerance, ref pointIndexsToKeep);
            }
        }

        /// 
        /// <param name="Point1">Punto 1 della linea</param> 
        /// <param name="Point2">Punto 2 della linea</param> 
        /// <param name="Point">il punto singolo</param> 
        /// <returns>Restituisce la distanza perpendicolare di un punto da una linea.</returns> 
        /// <summary> 
        /// Restituisce la distanza perpendicolare di un punto da una linea.
        /// </summary> 

        public static double PerpendicularDistance(System.Drawing.Point Point1, System.Drawing.Point Point2, System.Drawing.Point Point)
        {
            // Shoelace formula: half the absolute cross product gives the triangle area. For
            // (0,0), (4,0) and point (2,3) the bracket is 12 and the area is 6.
            double area = Math.Abs(.5
                    * (Point1.X * Point2.Y + Point2.X * Point.Y + Point.X * Point1.Y - Point2.X * Point1.Y - Point.X * Point2.Y - Point1.X * Point.Y));
            // Length of the chord from Point1 to Point2, the triangle's base.
            double bottom = Math.Sqrt(Math.Pow(Point1.X - Point2.X, 2) + Math.Pow(Point1.Y - Point2.Y, 2));
            // Height = 2 · area / base; the example above gives 6 / 4 · 2 = 3, the vertical
            // distance of (2,3) from the x axis.
            double height = area / bottom * 2;
            return height;
        }

    }

    /// <summary>
    /// Scale values fixed at construction; all setters are private, so a new instance is needed for
    /// new settings.
    /// </summary>
    public class SampleDimension
    {
        public double Pixelmm { get; private set; }
        public const double MM_TO_INCH_CONVERSION_FACTOR = 25.4;

        public PointF ResolutionDpi { get; private set; } = PointF.Empty;

        public int? Decimation { get; private set; }
        int rate;
        public int Rate { get { return rate; } private set { rate = value; } }
        double samplepixel, samplemm;
        public double SamplePixel { get { return samplepixel; } private set { samplepixel = value; } }
        double oneSampleXOneMs;
        public double SampleTime { get { return oneSampleXOneMs; } private set { oneSampleXOneMs = value; } }
        public double Samplemm { get { return samplemm; } private set { samplemm = value; } }
        int gainXPixels;
        public int GainxPixels { get { return gainXPixels; } private set { gainXPixels = value; } }

        public SampleDimension(float PrinterResX, float PrinterResY, double gain, double speed, double SampleTime)
        {
            rate = (int)speed;
            oneSampleXOneMs = SampleTime / 1000;
            // Equals PrinterResX / 25.4, pixels per millimetre when the resolution is in dots per
            // inch: 96 gives about 3.78. Only the X resolution is used.
            Pixelmm = 1 / (1 * (MM_TO_INCH_CONVERSION_FACTOR / PrinterResX));
            // With SampleTime 1000 and speed 25 this is 1000 / 1 / 25 = 40. rate is speed
            // truncated to int, so a speed below 1 gives 0 and this double division gives
            // infinity.
            samplemm = 1000 / oneSampleXOneMs / rate;
            samplepixel = samplemm / Pixelmm;
            // Gain scaled by pixels per millimetre and rounded: gain 10 at 96 dpi gives
            // round(37.8) = 38.
            gainXPixels = (int)Math.Round(Pixelmm * gain);
            ResolutionDpi = new PointF(PrinterResX, PrinterResY);
        }

        public double GetDistanceInPixel(int index)
        {
            // index / samplemm is a distance in millimetres, then scaled to pixels: with samplemm
            // 40 and 96 dpi, index 40 gives about 3.78.
            return (1 / samplemm) * index * Pixelmm;
        }
    }

    /// <summary>
    /// Classe che effettua l'auto scan BT e USB del dispositivo HDplus
    /// </summary>
    public class SearchHDplus
    {
        public delegate void SearchHandler(object sender, ReturnCodeEventsArgs e);
        public delegate void MessageHandler(object sender, MessageEventsArgs e);
        public delegate void LocationHandler(object sender);

        /// <summary>
        /// Shared by all instances and by the static CreateDevice.
        /// </summary>
        private static NLog.Logger myLogger = NLog.LogManager.GetLogger("default");

        /// <summary>
        /// Static, so every instance reads and writes the device of the view passed to the most
        /// recent constructor call.
        /// </summary>
        static Cyrinor.views.MainFormView ma;

        public event LocationHandler OnLocationEvent;
        public event SearchHandler OnSearchEvent;
        public event MessageHandler OnMessageEvent;

        /// <summary>
        ///  Variabile:
        ///  - true: lo scanner si arresta al volo senza aver effettuato il controllo del tipo di periferica e delle upgrades
        ///  - false (default): lo scanner termina le operazioni e si arresta
        /// </summary>
        private bool stopReally = false;
        /// <summary>
        /// False while Start is running; set to true only as Start's last steps, after the final
        /// OnSearchEvent.
        /// </summary>
        public bool StopReally
        {
            get { return stopReally; }
        }

        /// <summary>
        /// Read only at the top of Start's loop, so a stop takes effect after the current connect
        /// attempt and sleep.
        /// </summary>
        private bool stop;

        /// <summary>
        /// Pause in milliseconds between failed attempts in Start.
        /// </summary>
        private const ushort threadSleep = 1500;
        /// <summary>
        /// OK and CANCELED are the two codes Start can report apart from HDPLUS_NOT_LICENSED;
        /// RESET_PLUGIN is raised by CheckOptions.
        /// </summary>
        public enum RETURN_CODE : short
        {
            OK = -1,
            CANCELED = 0,
            BLUETOOTH_OFF = 10,
            HDPLUS_NOT_FOUND = 20,
            BATTERY_LOW = 30,
            HDPLUS_NOT_LICENSED = 40,
            RESET_PLUGIN = 50
        }

        /// <summary>
        /// Stored on the main form view, not on this object, so the connected device outlives the
        /// search.
        /// </summary>
        public Cyrinor.HDplus.Manager.IHDplus HDplus
        {
            get { return ma.HdPlus; }
            private set { ma.HdPlus = value; }
        }

        public SearchHDplus(Cyrinor.views.MainFormView MainFormView)
        {
            ma = MainFormView;
        }

        public bool Stop { get => stop; set => stop = value; }

        private void NotifyLocation()
        {
            OnLocationEvent?.Invoke(this);
        }

        private void NotifySearch(RETURN_CODE returnCode)
        {
            OnSearchEvent?.Invoke(this, new ReturnCodeEventsArgs(returnCode));
        }
        private void NotifySearchAsync(RETURN_CODE returnCode)
        {
            OnSearchEvent?.BeginInvoke(this, new ReturnCodeEventsArgs(returnCode), null, null);
        }



        private void NotifyMessageAsync(Enumeration.LOG_LEVEL level, string message)
        {
            var t = OnMessageEvent?.BeginInvoke(this, new MessageEventsArgs(level, message), null, null);
            OnMessageEvent?.EndInvoke(t);
        }
        private void NotifyMessage(Enumeration.LOG_LEVEL level, string message)
        {
            OnMessageEvent?.Invoke(this, new MessageEventsArgs(level, message));
        }

        /// <summary>
        /// Returns true only when the options loaded from the device grant the current platform:
        /// Android on Unix, Windows elsewhere.
        /// </summary>
        bool CheckOptions()
        {
            bool r = false;
            string msg = string.Empty;
            try
            {
                // A failure here is logged and returns false before RESET_PLUGIN is raised.
                SettingsCore.ReadHDplusOptions(HDplus);
            }
            catch (Exception ex)
            {

                myLogger.Error(ex);

                return false;
            }
            // A refused option sends a localized error text through OnMessageEvent; the caller
            // then disconnects the device.
            if (SettingsCore.OSVersion.Platform == PlatformID.Unix)
            {
                if (!SettingsCore.AcquisitionDevice.Android)
                {
                    msg = Localization.ResourceLocalizer.LocalizeString("searchhdplus.search_hdplusnotc3");
                    myLogger.Debug(msg);
                    NotifyMessage(Enumeration.LOG_LEVEL.ERROR, msg);
                }
                else
                    r = true;
            }
            else if (!SettingsCore.AcquisitionDevice.Windows)
            {
                msg = Localization.ResourceLocalizer.LocalizeString("searchhdplus.search_hdplusnotc3");
                myLogger.Debug(msg);
                NotifyMessage(Enumeration.LOG_LEVEL.ERROR, msg);
            }
            else
                r = true;
            // Raised on both outcomes once the options were read, so subscribers see RESET_PLUGIN
            // before the final code from Start.
            NotifySearch(RETURN_CODE.RESET_PLUGIN);
            return r;
        }

        /// <summary>
        /// Search loop, run on its own thread: makes the recorder, connects it and checks its
        /// options, every threadSleep ms until it is found or Stop is set. A recorder without the
        /// option of this platform is disconnected and reported as HDPLUS_NOT_LICENSED.
        /// OnSearchEvent reports the result; StopReally is set on exit.
        /// </summary>
        public void Start()
        {
            myLogger.Debug("BEGIN");
            // Reset at entry so callers polling StopReally can wait for this run to finish.
            stopReally = false;
            // Stays CANCELED if Stop ends the loop before any device connects.
            RETURN_CODE returnCode = RETURN_CODE.CANCELED;
            while (!stop)
            {
                try
                {
                    // Reuses the current device when it is already connected; otherwise a new one
                    // is built from the settings.
                    HDplus = CreateDevice(HDplus);
                    // IsConnect short-circuits, so Connect runs only for a device that is not yet
                    // connected.
                    if (HDplus.IsConnect() || HDplus.Connect(SettingsCore.CONNECT_TIME_OUT, false, false))
                    {
                        if (CheckOptions())
                        {
                            returnCode = RETURN_CODE.OK;
                        }
                        else
                        {
                            HDplus.Disconnect();
                            returnCode = RETURN_CODE.HDPLUS_NOT_LICENSED;
                        }
                        // Leaves the loop after one connected attempt whatever the option check
                        // says, skipping the sleep.
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from building, connecting or checking is logged and the loop
                    // retries after the pause.
                    myLogger.Warn(ex);
                }
                Thread.Sleep(threadSleep);
            }
            // Raised synchronously on the search thread, so handlers run there, not on a UI
            // thread.
            NotifySearch(returnCode);
            stopReally = true;
            myLogger.Debug("END");
        }

        /// <summary>
        /// Picks the first match in a fixed order: demo serial, USB recorder, USB dongle, then
        /// Bluetooth. The chosen device type is copied into SettingsCore.ConnectionType. A
        /// connected device passed in is returned unchanged.
        /// </summary>
        internal static Cyrinor.HDplus.Manager.IHDplus CreateDevice(Cyrinor.HDplus.Manager.IHDplus ihdplus)
        {
            myLogger.Debug("BEGIN");
            if (ihdplus != null && ihdplus.IsConnect())
                return ihdplus;
            // The serial "DEMO" selects a virtual device, fed in order of preference by an
            // existing sample file, a sample stream, or the demo channels.
            if (SettingsCore.HDplusSN == "DEMO")
            {
                if (SettingsCore.FileHeartBeatSamples != null && File.Exists(SettingsCore.FileHeartBeatSamples))
                    ihdplus = Cyrinor.HDplus.Manager.Factory.CreateHDplusVirtual(SettingsCore.FileHeartBeatSamples);
                else
                {
                    if (SettingsCore.StreamHeartBeatSamples != null)
                        ihdplus = Cyrinor.HDplus.Manager.Factory.CreateHDplusVirtual(SettingsCore.StreamHeartBeatSamples);
                    else
                        ihdplus = Cyrinor.HDplus.Manager.Factory.CreateHDplusVirtual(SettingsCore.DemoChannels);
                }
            }
            else if (Cyrinor.HDplus.Manager.Factory.IsHDV2USBConnected(1000))
                ihdplus = Cyrinor.HDplus.Manager.Factory.CreateHDplus("HDR2USB", "HD2_" + SettingsCore.HDplusSN, Cyrinor.HDplus.Manager.CONN_TYPE.USB, Cyrinor.HDplus.Manager.TypeDevice.CONN_HDPLUS_V2, false);
            else if (Cyrinor.HDplus.Manager.Factory.IsDongleV2Connected(1000))
                ihdplus = Cyrinor.HDplus.Manager.Factory.CreateHDplus("DONGLER2", "HD2_" + SettingsCore.HDplusSN, Cyrinor.HDplus.Manager.CONN_TYPE.USB, Cyrinor.HDplus.Manager.TypeDevice.CONN_HDPLUS_V2_DONGLE, false);
            else
            {

                // Names of classic Bluetooth devices found, queried before the dongle check so
                // both branches can look up "HDplus" plus the serial.
                var devicesBT = Cyrinor.HDplus.Manager.Factory.QueryDevicesHDV1();
                if (Cyrinor.HDplus.Manager.Factory.IsDongleV1Connected())
                {
                    // A listed name uses its dictionary value as the address; without it, the
                    // stored MAC is tried, or the name alone when no MAC is stored.
                    if (devicesBT.ContainsKey("HDplus" + SettingsCore.HDplusSN))
                    {
                        ihdplus = Cyrinor.HDplus.Manager.Factory.CreateHDplus("HDR1BTMACDLG", devicesBT.First(h => h.Key == "HDplus" + SettingsCore.HDplusSN).Value, Cyrinor.HDplus.Manager.CONN_TYPE.BT_CLASSIC_DLG, Cyrinor.HDplus.Manager.TypeDevice.CONN_HDPLUS_V1_DLG, false);
                    }
                    else if (SettingsCore.HDplusMacAddress == null || SettingsCore.HDplusMacAddress == string.Empty)
                    {

                        ihdplus = Cyrinor.HDplus.Manager.Factory.CreateHDplus("HDR1BTNAMEDLG", "HDplus" + SettingsCore.HDplusSN, Cyrinor.HDplus.Manager.CONN_TYPE.BT_CLASSIC_DLG, Cyrinor.HDplus.Manager.TypeDevice.CONN_HDPLUS_V1_DLG, false);
                    }
                    else
                    {
                        // The stored MAC text is passed as its ASCII bytes.
                        ihdplus = Cyrinor.HDplus.Manager.Factory.CreateHDplus("HDR1BTMACDLG", System.Text.Encoding.ASCII.GetBytes(SettingsCore.HDplusMacAddress), Cyrinor.HDplus.Manager.CONN_TYPE.BT_CLASSIC_DLG, Cyrinor.HDplus.Manager.TypeDevice.CONN_HDPLUS_V1_DLG, false);
                    }
                }
                else if (devicesBT.ContainsKey("HDplus" + SettingsCore.HDplusSN))
                {
                    // Without the dongle, a listed name is reached through the system's classic
                    // Bluetooth connection.
                    ihdplus = Cyrinor.HDplus.Manager.Factory.CreateHDplus("HDR1BTMAC", devicesBT.First(h => h.Key == "HDplus" + SettingsCore.HDplusSN).Value, Cyrinor.HDplus.Manager.CONN_TYPE.BT_CLASSIC, Cyrinor.HDplus.Manager.TypeDevice.CONN_HDPLUS_V1, false);
                }
                else
                {
                    myLogger.Debug("SettingsCore.HDplusSN=" + SettingsCore.HDplusSN);
                    // Not found as a classic device, so a Bluetooth LE version 2 device is tried,
                    // by stored MAC if one exists, else by the name "HD2_" plus the serial.
                    if (SettingsCore.HDplusMacAddress != null && SettingsCore.HDplusMacAddress != string.Empty) // potrei averlo già. nel caso ci riprovo
                    {
                        myLogger.Debug("SettingsCore.HDplusMacAddress=" + SettingsCore.HDplusMacAddress);
                        ihdplus = Cyrinor.HDplus.Manager.Factory.CreateHDplus("HDR2BTMAC", System.Text.Encoding.ASCII.GetBytes(SettingsCore.HDplusMacAddress), Cyrinor.HDplus.Manager.CONN_TYPE.BT_LE, Cyrinor.HDplus.Manager.TypeDevice.CONN_HDPLUS_V2, false);
                    }
                    else
                    {
                        ihdplus = Cyrinor.HDplus.Manager.Factory.CreateHDplus("HDR2BTNAME", "HD2_" + SettingsCore.HDplusSN, Cyrinor.HDplus.Manager.CONN_TYPE.BT_LE, Cyrinor.HDplus.Manager.TypeDevice.CONN_HDPLUS_V2, false);
                    }

                }
            }
            // Recorded on every path that builds a device, including demo devices; a connected
            // device returned early skips this.
            SettingsCore.ConnectionType = ihdplus.TypeDevice;
            myLogger.Info("ConnectionType=" + ihdplus.TypeDevice.ToString());
            return ihdplus;
        }
    }
}
