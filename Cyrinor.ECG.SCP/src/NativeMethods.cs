using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Text;

namespace Cyrinor.ECG
{
    /// <summary>
    /// Holds the P/Invoke declarations for the native record library. The static constructor runs
    /// before the first call into any of them, so the library search folder is set before the
    /// runtime first tries to load it.
    /// </summary>
    class NativeMethods
    {
        internal const string DLLNAME = "SCP2000";

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetDllDirectory(string path);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr AddDllDirectory(string path);

        [DllImport("kernel32.dll")]
        public static extern UInt32 GetLastError();

        /// <summary>
        /// The search path has to be set before the first native call resolves the library. If it
        /// fails, the type initializer throws and every later use of this class fails with it.
        /// </summary>
        static NativeMethods()
        {
            //static constructor to initialize DLLs search path

            string subPath = IntPtr.Size == 4 && RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? @"x86" : RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? @"x64" : string.Empty;

            // On non-Windows platforms the subfolder is empty, so nothing changes and the normal
            // loader search for the library name applies.
            if (subPath != string.Empty)
            {
                // CodeBase is a URI, which is why the next line converts it to a local path. A
                // shadow-copied or relocated assembly would look for the architecture folder next
                // to wherever the code was loaded from.
                string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                directory = new Uri(directory).LocalPath;
                directory = Path.Combine(directory, subPath);

                // SetDllDirectory replaces any directory set earlier in the process rather than
                // adding to it.
                if (!SetDllDirectory(directory))
                {
                    // GetLastError is called straight after the failed call so the error code
                    // still belongs to it. Marshal.GetLastWin32Error would be the value the
                    // runtime preserves when SetLastError is true.
                    UInt32 err = GetLastError();
                    throw new ApplicationException($"SetDllDirectory failed=" + directory + ";err=" + err.ToString());
                }
            }
        }


        //void SCPFreeHandle(HANDLE h);
        [DllImport(DLLNAME, EntryPoint = "SCPFreeHandle")]
        internal static extern void SCPFreeHandle(IntPtr h);


        //char* GetReleaseVersion();
        [DllImport(DLLNAME, EntryPoint = "GetReleaseVersion")]
        internal static extern string GetReleaseVersion();
        //HANDLE SCPDecode(const void *scp_record, 	/* scp_ecg record to decode from buffer */
        //		int size, 		/* size of scp record buffer */
        //		int enforce_CRC);	/* 0 = do not check; 1 = check */
        [DllImport(DLLNAME, EntryPoint = "SCPDecode")]
        internal static extern SCPRecordHandle SCPDecode([In] byte[] scp_record, int size, int enforce_CRC);

        //int SCPEncode(HANDLE h,		/* handle of scp_ecg structure */
        //void *outbuf,		/* output buffer */
        //int outbuff_size);	/* size of output buffer in bytes */

        [DllImport(DLLNAME, EntryPoint = "SCPEncode")]
        internal static extern int SCPEncode(SCPRecordHandle h, [Out] byte[] outbuf, int outbuff_size);

        //HANDLE SCPCreateRecord(INIT_SESSION nType);	/* the section to initialize */
        [DllImport(DLLNAME, EntryPoint = "SCPCreateRecord")]
        internal static extern SCPRecordHandle SCPCreateRecord(SCPDefs.INIT_SESSION nType);

        //HANDLE SCPCloneRecord(HANDLE h);		/* source record handle */
        [DllImport(DLLNAME, EntryPoint = "SCPCloneRecord")]
        internal static extern SCPRecordHandle SCPCloneRecord(SCPRecordHandle h);

        //int SCPPutBuffer(HANDLE h,		/* handle of scp_ecg structure */
        //TAGS nCode,		/* tag id of the entry */
        //const void *buffer,	/* buffer with binary data */
        //int nLen);		/* buffer length in bytes */
        [DllImport(DLLNAME, EntryPoint = "SCPPutBuffer")]
        internal static extern int SCPPutBuffer(SCPRecordHandle h, SCPDefs.TAGS nCode, [In] byte[] buffer, int nLen);

        //int SCPGetBuffer(HANDLE h,		/* handle of scp_ecg structure */
        //TAGS nCode,		/* tag id of the entry */
        //void *buffer,		/* buffer with binary data */		
        //int nLen);		/* sizeof data buffer */
        [DllImport(DLLNAME, EntryPoint = "SCPGetBuffer")]
        internal static extern int SCPGetBuffer(SCPRecordHandle h, SCPDefs.TAGS nCode, [Out] byte[] buffer, int nLen);

        //int SCPPutText(HANDLE h,		/* handle of scp_ecg structure */
        //TAGS nCode,		/* tag id of the entry */
        //char *text);		/* text string to be stored */
        [DllImport(DLLNAME, EntryPoint = "SCPPutText")]
        internal static extern int SCPPutTextAndroid(SCPRecordHandle h, SCPDefs.TAGS nCode, IntPtr text);
        /// <summary>
        /// The Windows overload passes the text as UTF-16. The Unix path passes UTF-32 bytes
        /// instead, because the native wide character is taken as four bytes there.
        /// </summary>
        [DllImport(DLLNAME, EntryPoint = "SCPPutText")]
        internal static extern int SCPPutTextWindow(SCPRecordHandle h, SCPDefs.TAGS nCode, [In] [param: MarshalAs(UnmanagedType.LPWStr)] string text);

        //int SCPGetText(HANDLE h,		/* handle of scp_ecg structure */
        //TAGS nCode,		/* tag id of the entry */
        //char *text,		/* text string (max 256 chars) */
        //int nLen);		/* max length of text string */
        [DllImport(DLLNAME, EntryPoint = "SCPGetText")]
        internal static extern int SCPGetTextAndroid(SCPRecordHandle h, SCPDefs.TAGS nCode, IntPtr text, int nLen);
        /// <summary>
        /// nLen is the capacity of the StringBuilder in characters. The caller has to size the
        /// builder to at least nLen, or the native side may write past it.
        /// </summary>
        [DllImport(DLLNAME, EntryPoint = "SCPGetText")]
        internal static extern int SCPGetTextWindows(SCPRecordHandle h, SCPDefs.TAGS nCode, [Out] [param: MarshalAs(UnmanagedType.LPWStr)] StringBuilder text, int nLen);

        //void SCPRecodeText(HANDLE h,		    /* handle to recodedata */
        //int   charCoding); /* 0 iso8859-1, 1 windows-1252, 2 utf8 */
        [DllImport(DLLNAME, EntryPoint = "SCPRecodeText")]
        internal static extern void SCPRecodeText(SCPRecordHandle h, Int32 charCoding);

        //int SCPPutInteger(HANDLE h,	/* handle of scp_ecg structure */
        //TAGS nCode,	/* tag id of the entry */
        //int nValue1,	/* 1st integer value to be stored */
        //int nValue2);	/* 2nd integer value or 0 to be stored */
        [DllImport(DLLNAME, EntryPoint = "SCPPutInteger")]
        internal static extern int SCPPutInteger(SCPRecordHandle h, SCPDefs.TAGS nCode, int nValue1, int nValue2);

        //int SCPGetInteger(HANDLE h,	/* handle of scp_ecg structure */
        //TAGS nCode,	/* tag id of the entry */
        //int *pnValue1,	/* 1st integer value returned */
        //int *pnValue2);	/* 2nd integer value returned */
        [DllImport(DLLNAME, EntryPoint = "SCPGetInteger")]
        internal static extern int SCPGetInteger(SCPRecordHandle h, SCPDefs.TAGS nCode, out int pnValue1, out int pnValue2);

        //int SCPGetIndexedInteger(HANDLE h,	/* handle of scp_ecg structure */
        //TAGS nCode,	/* tag id of the indexed entry */
        //int nIndex,	/* the index of data record to be accessed */
        //int *pnValue1,	/* 1st integer value returned */
        //int *pnValue2);	/* 2nd integer value returned */
        [DllImport(DLLNAME, EntryPoint = "SCPGetIndexedInteger")]
        internal static extern int SCPGetIndexedInteger(SCPRecordHandle h, SCPDefs.TAGS nCode, int nIndex, out int pnValue1, out int pnValue2);


        //int SCPGetLeadMeas(HANDLE h, 		/* handle of scp_ecg structure */
        //       INi32 type, 	/* Type of the measurement */
        //       i32 lead_num, 	/* Number of lead to which it applies */
        //	   i16* pnValue);	/* value of the measurement */
        [DllImport(DLLNAME, EntryPoint = "SCPGetLeadMeas")]
        internal static extern int SCPGetLeadMeas(SCPRecordHandle h, [MarshalAs(UnmanagedType.I4)] SCPDefs.LEADMEAS nType, int lead_num, out short pswValue);


        //int SCPGetQRSDatHd(HANDLE h,	/* handle of scp_ecg structure */
        //int *pnQRSTypes,	/* Number of distinct QRS types */
        //int *pnSpikeNum,	/* Number of spikes in the rhythm data */
        //int *pnRRInterval,	/* measured RR Interval in msec */
        //int *pnPPInterval);	/* measured PP Interval in msec */
        [DllImport(DLLNAME, EntryPoint = "SCPGetQRSDatHd")]
        internal static extern int SCPGetQRSDatHd(SCPRecordHandle h, out int pnQRSTypes, out int pnSpikeNum, out int pnRRInterval, out int pnPPInterval);

        //int SCPPutQRSLocHd(HANDLE h,
        //int nMedianDuration_ms, // in ms
        //int nFidLocSample,      // ms where location of fiducial point in median 
        //int nQrsNum);
        [DllImport(DLLNAME, EntryPoint = "SCPPutQRSLocHd")]
        internal static extern int SCPPutQRSLocHd(SCPRecordHandle h, int nMedianDuration_ms, int nFidLocSample, int nQrsNum);

        //int SCPPutQRSDatHd(HANDLE h,
        //int   nQRSTypes,
        //int   nRRInterval,      // in ms
        //int   nPPInterval       // in ms
        //)
        [DllImport(DLLNAME, EntryPoint = "SCPPutQRSDatHd")]
        internal static extern int SCPPutQRSDatHd(SCPRecordHandle h, int nQRSTypes, int nRRInterval, int nPPInterval);

        //int SCPPutQRSDat(HANDLE h,
        //int   nPon,
        //int   nPoff,
        //int   nQRSon,
        //int   nQRSoff,
        //int   nToff,
        //int   nPAxis,
        //int   nRAxis,
        //int   nTAxis);
        [DllImport(DLLNAME, EntryPoint = "SCPPutQRSDat")]
        internal static extern int SCPPutQRSDat(SCPRecordHandle h, int nPon, int nPoff, int nQRSon, int nQRSoff, int nToff, int nPAxis, int nRAxis, int nTAxis);

        /// <summary>
        /// The out parameters come back in the same order as the arguments of SCPPutQRSDat.
        /// </summary>
        [DllImport(DLLNAME, EntryPoint = "SCPGetQRSDat")]
        internal static extern int SCPGetQRSDat(SCPRecordHandle h, out int pnPon, out int pnPoff, out int pnQRSon, out int pnQRSoff, out int pnToff, out int pnPAxis, out int pnRAxis, out int pnTAxis);

        [DllImport(DLLNAME, EntryPoint = "SCPPutLeadMeasHd")]
        internal static extern void SCPPutLeadMeasHd(SCPRecordHandle h, int nLeads);
        //int SCPPutLeadMeas(HANDLE h, 		/* handle of scp_ecg structure */
        //       INi32 type, 	/* Type of the measurement */
        //       i32 lead_num, 	/* Number of lead to which it applies */
        //	   i16 value); 		/* value of the measurement */
        [DllImport(DLLNAME, EntryPoint = "SCPPutLeadMeas")]
        internal static extern int SCPPutLeadMeas(SCPRecordHandle h, [MarshalAs(UnmanagedType.I4)] SCPDefs.LEADMEAS nType, int lead_num, int nValue);

        [DllImport(DLLNAME, EntryPoint = "QrsLocPrepare")]
        internal static extern void QrsLocPrepare(SCPRecordHandle h);

        /// <summary>
        /// The rhythm lead set comes first and the averaged lead set second.
        /// </summary>
        [DllImport(DLLNAME, EntryPoint = "SCPPutECG")]
        internal static extern void SCPPutECG(SCPRecordHandle h, SCPNative.LeadSetRAW rhy, SCPNative.LeadSetRAW avg);

        [DllImport(DLLNAME, EntryPoint = "SCPUtilsCalcAge")]
        internal static extern int SCPUtilsCalcAge(int dob_yy, int dob_mm, int dob_dd, int ref_yy, int ref_mm, int ref_dd);

        /// <summary>
        /// The lead set is filled by the native side (Out), presumably ready for SCPGetAVGComplexes
        /// to be given the same object.
        /// </summary>
        [DllImport(DLLNAME, EntryPoint = "SCPInitAVGLeadsSet")]
        internal static extern void SCPInitAVGLeadsSet(SCPRecordHandle h, [Out] SCPNative.LeadSetRAW ls);

        [DllImport(DLLNAME, EntryPoint = "SCPGetAVGComplexes")]
        internal static extern void SCPGetAVGComplexes(SCPRecordHandle h, SCPNative.LeadSetRAW ls);

        /// <summary>
        /// This has the same pairing as the averaged set, but for SCPGetRhythm.
        /// </summary>
        [DllImport(DLLNAME, EntryPoint = "SCPInitRhyLeadsSet")]
        internal static extern void SCPInitRhyLeadsSet(SCPRecordHandle h, [Out] SCPNative.LeadSetRAW ls);
        
        [DllImport(DLLNAME, EntryPoint = "SCPGetRhythm")]
        internal static extern void SCPGetRhythm(SCPRecordHandle h, SCPNative.LeadSetRAW ls);
        /// <summary>
        /// Only the output set is marshalled in both directions, so the native side both reads it
        /// and writes it.
        /// </summary>
        [DllImport(DLLNAME, EntryPoint = "SCPDeriveXYZ")]
        internal static extern int SCPDeriveXYZ(SCPNative.LeadSetRAW input, [In][Out] SCPNative.LeadSetRAW output);

        [DllImport(DLLNAME, EntryPoint = "SCPGetPDuration")]
        internal static extern int SCPGetPDuration(SCPRecordHandle h, out int manual_edit);

        [DllImport(DLLNAME, EntryPoint = "SCPGetPRInterval")]
        internal static extern int SCPGetPRInterval(SCPRecordHandle h, out int manual_edit);

        [DllImport(DLLNAME, EntryPoint = "SCPGetQRSDuration")]
        internal static extern int SCPGetQRSDuration(SCPRecordHandle h, out int manual_edit);

        [DllImport(DLLNAME, EntryPoint = "SCPGetQTInterval")]
        internal static extern int SCPGetQTInterval(SCPRecordHandle h, out int manual_edit);

        [DllImport(DLLNAME, EntryPoint = "SCPGetQTCHodges")]
        internal static extern int SCPGetQTCHodges(SCPRecordHandle h, out int manual_edit);

        [DllImport(DLLNAME, EntryPoint = "SCPGetQTCBazett")]
        internal static extern int SCPGetQTCBazett(SCPRecordHandle h, out int manual_edit);

        [DllImport(DLLNAME, EntryPoint = "SCPGetQTCFredericia")]
        internal static extern int SCPGetQTCFredericia(SCPRecordHandle h, out int manual_edit);

        [DllImport(DLLNAME, EntryPoint = "SCPGetSokolowLyonParams")]
        internal static extern void SCPGetSokolowLyonParams(SCPRecordHandle h, out int absSV1_uV, out int absRV56_uV, out int SLI_uV);

        [DllImport(DLLNAME, EntryPoint = "SCPGetRRInterval")]
        internal static extern int SCPGetRRInterval(SCPRecordHandle h, out int manual_edit);

        [DllImport(DLLNAME, EntryPoint = "SCPGetFiducial")]
        internal static extern void SCPGetFiducial(SCPRecordHandle h, [Out] SCPNative.FiducialPointsRAW fp);

        [DllImport(DLLNAME, EntryPoint = "SCPUpdateFiducial")]
        internal static extern void SCPUpdateFiducial(SCPRecordHandle h, [In] SCPNative.FiducialPointsRAW fp);

        [DllImport(DLLNAME, EntryPoint = "SCPGetFilterInfo")]
        internal static extern void SCPGetFilterInfo(SCPRecordHandle h, out int baseline_freq_100thHz, out int AC_freq_Hz, out int ecg_bandwidth_Hz, out int artifact_flag);

        /// <summary>
        /// nspikes should not exceed the length of any of the four arrays. The arrays are passed by
        /// pointer, so the native side cannot see their real lengths.
        /// </summary>
        [DllImport(DLLNAME, EntryPoint = "SCPPutSpikesList")]
        internal static extern void SCPPutSpikesList(
                SCPRecordHandle h,
                int nspikes,
                [In] UInt16[] in_spikesListTime_ms,
                [In] Int16[] in_spikesListAmpl_uV,
                [In] UInt16[] in_spikesWidth_us,
                [In] byte[] in_spikesOnsetDelta_ms
            );

        /// <summary>
        /// The returned count is what sizes the arrays handed to SCPGetSpikesTime and
        /// SCPGetSpikesWidth.
        /// </summary>
        [DllImport(DLLNAME, EntryPoint = "SCPGetSpikesCount")]
        internal static extern int SCPGetSpikesCount(SCPRecordHandle h);
        [DllImport(DLLNAME, EntryPoint = "SCPGetSpikesTime")]
        internal static extern void SCPGetSpikesTime(SCPRecordHandle h, [Out] UInt16[] out_spikesListTime_ms);
        [DllImport(DLLNAME, EntryPoint = "SCPGetSpikesWidth")]
        internal static extern void SCPGetSpikesWidth(SCPRecordHandle h, [Out] UInt16[] out_spikesListWidth_us);


        /// <summary>
        /// Wraps the two native text readers and picks one by platform. The return value is the
        /// native result, and text is only replaced when that result is positive.
        /// </summary>
        internal static int SCPGetText(SCPRecordHandle h,SCPDefs.TAGS nCode, StringBuilder text, int nLen)
        {
            if(Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // nLen * 4 bytes holds nLen UTF-32 code units. For example, nLen 256 gives 1024
                // bytes.
                IntPtr UnManagedStr = Marshal.AllocHGlobal(nLen * 4);

                // The buffer is zeroed so that text without a terminator, or an unwritten tail,
                // decodes as NUL characters and the search below cuts it off.
                for (Int32 i = 0; i < (nLen * 4); i++)
                    Marshal.WriteByte(UnManagedStr, i, 0);

                Int32 iResult = NativeMethods.SCPGetTextAndroid(h, nCode, UnManagedStr, nLen);
                if (iResult > 0)
                {
                    byte[] buffer1 = new byte[nLen * 4];
                    Marshal.Copy(UnManagedStr, buffer1, 0, nLen * 4);
                    text.Clear();
                    string decoded = Encoding.UTF32.GetString(buffer1);
                    // Decoding reads the whole buffer, so the string is cut at the first NUL.
                    // Otherwise it would carry trailing NUL characters.
                    int terminator = decoded.IndexOf('\0');
                    if (terminator >= 0)
                        decoded = decoded.Substring(0, terminator);
                    text.Append(decoded);
                }
                // The native buffer is freed on both outcomes. An exception thrown between the
                // allocation and this line would leak it.
                Marshal.FreeHGlobal(UnManagedStr);
                return iResult;
            }
            else
            {
                return NativeMethods.SCPGetTextWindows(h, nCode, text, nLen);
            }
        }

        /// <summary>
        /// Wraps the two native text writers and picks one by platform, returning the native result
        /// unchanged.
        /// </summary>
        internal static int SCPPutText(SCPRecordHandle h, SCPDefs.TAGS nCode, string text)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // Encoding.UTF32.GetBytes throws on null text.
                byte[] buffer = Encoding.UTF32.GetBytes(text);
                // The four added zero bytes form the UTF-32 terminator, one code unit wide, that
                // the native side reads up to.
                Array.Resize(ref buffer, buffer.Length + 4);

                // The array is pinned so its address stays valid for the whole native call. The
                // pin is released right after, so the native side must not keep the pointer.
                GCHandle gcHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                IntPtr UnManagedStr = gcHandle.AddrOfPinnedObject();
                int iResult = NativeMethods.SCPPutTextAndroid(h, nCode, UnManagedStr);

                gcHandle.Free();
                return iResult;
            }
            else
            {
                return NativeMethods.SCPPutTextWindow(h, nCode, text);
            }
        }
    }
}
