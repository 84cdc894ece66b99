// Stand-in for the ECG recorder's manager library (Cyrinor.HDplus.Manager), which is not available here:
// only the members that Cyrinor.Engine.Acquisition and Cyrinor call. The factory makes the virtual
// (demo) recorder; no real recorder can be reached, so the others never connect.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyrinor.HDplus.Manager.Device;

namespace Cyrinor.HDplus.Manager
{
    /// <summary>
    /// Kind of recorder and link. Cyrinor.Engine.Acquisition and Cyrinor name the same kinds differently; both names are kept on one
    /// value.
    /// </summary>
    public enum TypeDevice
    {
        VIRTUAL = 0,
        CONN_HDPLUS_V1 = 1,
        BLUETOOTHV1 = CONN_HDPLUS_V1,
        CONN_HDPLUS_V1_DLG = 2,
        USBV1 = CONN_HDPLUS_V1_DLG,
        CONN_HDPLUS_V2 = 3,
        BLUETOOTHV2 = CONN_HDPLUS_V2,
        HDPlusHDVersion2 = CONN_HDPLUS_V2,
        T04 = CONN_HDPLUS_V2,
        CONN_HDPLUS_V2_DONGLE = 4,
        USBV2 = CONN_HDPLUS_V2_DONGLE,
        HDPlusDongleVersion2 = CONN_HDPLUS_V2_DONGLE,
        USB = CONN_HDPLUS_V2_DONGLE,
        HDV50 = 5,
        TCPIP = 6
    }

    public enum CONN_TYPE
    {
        USB,
        BT_CLASSIC_DLG,
        BT_CLASSIC,
        BT_LE
    }

    /// <summary>
    /// The dongle's TTL settings, sent before connecting.
    /// </summary>
    public class TTL
    {
        public TTL(bool signalLossSource)
        {
        }
    }

    public class ManagerException : Exception
    {
        public ManagerException(string message) : base(message) { }

        /// <summary>
        /// The recorder does not have the feature a command asks for.
        /// </summary>
        public class CommandFeatureException : ManagerException
        {
            public CommandFeatureException(string message) : base(message) { }
        }

        /// <summary>
        /// The recorder refused or did not answer a command.
        /// </summary>
        public class CommandException : ManagerException
        {
            public CommandException(string message) : base(message) { }
        }
    }

    public interface IHDplus : IDisposable
    {
        TypeDevice TypeDevice { get; }
        IDevice Device { get; }
        bool IsConnect();
        bool IsInConnection();
        bool Connect(int timeoutMs, bool onlyToDongle, bool liteInitialize);
        void Disconnect();
        void SetDongleTTL(TTL ttl);
        bool IsDemo();
    }

    /// <summary>
    /// The virtual (demo) recorder: connects at once, unless its device is out of range.
    /// </summary>
    public class HDplusVirtual : IHDplus
    {
        readonly DeviceVirtual _device;
        bool _connected;

        internal HDplusVirtual(ushort channelsCount, int[][] rows)
        {
            _device = new DeviceVirtual(channelsCount, rows, () => _connected);
        }

        public TypeDevice TypeDevice { get { return TypeDevice.VIRTUAL; } }
        public IDevice Device { get { return _device; } }
        public bool IsConnect() { return _connected; }
        public bool IsInConnection() { return false; }
        public bool IsDemo() { return true; }
        public void SetDongleTTL(TTL ttl) { }

        public bool Connect(int timeoutMs, bool onlyToDongle, bool liteInitialize)
        {
            _connected = !_device.OutOfRange;
            return _connected;
        }

        public void Disconnect()
        {
            _device.Stop(false, false);
            _connected = false;
        }

        public void Dispose()
        {
            Disconnect();
        }
    }

    /// <summary>
    /// A real recorder named by kind and address. None can be reached here: it never connects.
    /// </summary>
    public class HDplusRecorder : IHDplus
    {
        public HDplusRecorder(string kind, string address, CONN_TYPE connType, TypeDevice typeDevice)
        {
            TypeDevice = typeDevice;
        }

        public TypeDevice TypeDevice { get; private set; }
        public IDevice Device { get { return null; } }
        public bool IsConnect() { return false; }
        public bool IsInConnection() { return false; }
        public bool IsDemo() { return false; }
        public bool Connect(int timeoutMs, bool onlyToDongle, bool liteInitialize) { return false; }
        public void Disconnect() { }
        public void SetDongleTTL(TTL ttl) { }
        public void Dispose() { }
    }

    public static class Factory
    {
        /// <summary>
        /// A virtual recorder with 8 (I, II, V1..V6) or 11 channels (plus three extra) of synthetic ECG.
        /// </summary>
        public static IHDplus CreateHDplusVirtual(byte demoChannels)
        {
            if (demoChannels != 8 && demoChannels != 11)
            {
                throw new ArgumentOutOfRangeException(nameof(demoChannels));
            }
            return new HDplusVirtual(demoChannels, null);
        }

        /// <summary>
        /// A virtual recorder that plays the samples of a demo file in a loop: one sample a line, the
        /// channel values in recorder units separated by blanks, commas or semicolons.
        /// </summary>
        public static IHDplus CreateHDplusVirtual(string file)
        {
            using (var stream = File.OpenRead(file))
            {
                return CreateHDplusVirtual(stream);
            }
        }

        public static IHDplus CreateHDplusVirtual(Stream stream)
        {
            var rows = new List<int[]>();
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var values = line.Split(new[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if (values.Length > 0)
                    {
                        rows.Add(values.Select(int.Parse).ToArray());
                    }
                }
            }
            if (rows.Count == 0)
            {
                throw new InvalidDataException("no samples in the demo file");
            }
            return new HDplusVirtual((ushort)rows[0].Length, rows.ToArray());
        }

        public static IHDplus CreateHDplus(string kind, string name, CONN_TYPE connType, TypeDevice typeDevice, bool reserved)
        {
            return new HDplusRecorder(kind, name, connType, typeDevice);
        }

        public static IHDplus CreateHDplus(string kind, byte[] macAddress, CONN_TYPE connType, TypeDevice typeDevice, bool reserved)
        {
            return new HDplusRecorder(kind, System.Text.Encoding.ASCII.GetString(macAddress), connType, typeDevice);
        }

        public static bool IsHDV2USBConnected(int timeoutMs) { return false; }
        public static bool IsDongleV2Connected(int timeoutMs) { return false; }
        public static bool IsDongleV1Connected() { return false; }
        public static Dictionary<string, byte[]> QueryDevicesHDV1() { return new Dictionary<string, byte[]>(); }
    }
}
