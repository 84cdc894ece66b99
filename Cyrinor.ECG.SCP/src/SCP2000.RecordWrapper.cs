/*
 * Wraps a native SCP-ECG record handle and gives typed access to its tags, waveforms, measurements
 * and print settings. Each instance owns one SCPRecordHandle, which is created from a session,
 * cloned, or decoded from bytes. Nearly every method passes that handle to NativeMethods and
 * converts the results. Sentinel integers become invalid MeasurePoint values, packed integers
 * become DateTime or Age, and raw lead buffers become LeadSet objects. Dispose releases the handle
 * and clears the field, and print settings round-trip through PrintoutInfo, whose setters accept
 * only listed values.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;

using static Cyrinor.ECG.SCPNative;
using SizeType = System.UInt32;

namespace Cyrinor.ECG
{
	/// <summary>
	/// SCP2000 library wrapper
	/// </summary>
	/// <remarks>
	/// </remarks>
	public partial class SCP2000 : IDisposable, ICloneable
	{
		#region Class status
		/// <summary>
		/// The object's one native resource; a constructor sets it and Dispose sets it back to
		/// null.
		/// </summary>
		private SCPRecordHandle _handle;

		[Conditional("DEBUG")]
		private void CheckValidObjectState()
		{
		}
		#endregion

		#region Constructor, Dispose, Clone, ICloneable
		/// <summary>
		/// Contructor: creates a new object based on a session object
		/// </summary>
		/// <param name="s"></param>
		public SCP2000(SCPDefs.INIT_SESSION s)
		{
			_handle = NativeMethods.SCPCreateRecord(s);
		}

		/// <summary>
		/// Clone and SCPDecode use this to wrap a handle that native code has already produced; a
		/// null handle is rejected here.
		/// </summary>
		private SCP2000(SCPRecordHandle h)
		{
			if (h == null)
				throw new ArgumentNullException("SCPRecordHandle h");

			_handle = h;
		}

		/// <summary>
		/// Explicit dispose
		/// </summary>
		public void Dispose()
		{
			// A second Dispose call finds the field null and returns, so disposing twice does
			// nothing more.
			if (_handle == null)
				return;
			_handle.Dispose();
			_handle = null;
		}

		/// <summary>
		/// Gives callers the handle for direct native calls. Throws ObjectDisposedException after
		/// Dispose, or when the handle is closed or invalid.
		/// </summary>
		public SCPRecordHandle RawRecordHandle {
			get {
				if (_handle == null)
					throw new ObjectDisposedException("Internal Handle is null");
				if (_handle.IsClosed || _handle.IsInvalid)
					throw new ObjectDisposedException("Internal Handle is closed/invalid");

				return _handle;
			}
		}

		/// <summary>
		/// Clone a SCP object. 
		/// We cannot clone a record if it is in the middle of an 
		/// unfinished operation (for example if we have putted
		/// only comments or only ecg data, but not both); also
		/// we could only clone a valid object.
		/// </summary>
		/// 
		public SCP2000 Clone()
		{
			return new SCP2000(NativeMethods.SCPCloneRecord(_handle));
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}
		#endregion


		#region Utilities
		public static string GetReleaseVersion()
		{
			return NativeMethods.GetReleaseVersion();
		}
		#endregion

		#region Lower level SCP funcs - Get/Put
		/// <summary>
		/// Reads a tag that native code returns as two integers and keeps only the first.
		/// </summary>
		public int SCPGetInteger(SCPDefs.TAGS nCode, out int pnValue1)
		{
			int pnValue2;
			return NativeMethods.SCPGetInteger(_handle, nCode, out pnValue1, out pnValue2);
		}
		public int SCPGetInteger(SCPDefs.TAGS nCode, out int pnValue1, out int pnValue2)
		{
			return NativeMethods.SCPGetInteger(_handle, nCode, out pnValue1, out pnValue2);
		}

		public int SCPGetLeadMeas(SCPDefs.LEADMEAS nCode, int lead_number, out Int16 pnValue)
		{
			pnValue = 0;
			return NativeMethods.SCPGetLeadMeas(_handle, nCode, lead_number, out pnValue);
		}

		// SCPGetBuffer
		public byte[] SCPGetBuffer(Cyrinor.ECG.SCPDefs.TAGS nCode)
		{
			// The native call fills up to 32768 bytes and returns the count written, and the array
			// is then resized to that count, so a 10-byte tag yields a 10-byte array.
			byte[] buffer = new byte[32768];
			int ret = NativeMethods.SCPGetBuffer(_handle, nCode, buffer, buffer.Length);
			if (ret != buffer.Length)
				Array.Resize(ref buffer, ret);
			return buffer;
		}
		// SCPPutBuffer
		public void SCPPutBuffer(Cyrinor.ECG.SCPDefs.TAGS nCode, byte[] buffer)
		{
			int ret = NativeMethods.SCPPutBuffer(_handle, nCode, buffer, buffer.Length);
		}

		// SCPGetText
		public string SCPGetString(SCPDefs.TAGS nCode)
		{
			int buff_size = 32768;
			StringBuilder buff = new StringBuilder(buff_size);

			// The native text reader is tried first; a return of 0 switches to reading the tag as
			// raw bytes.
			int ret = NativeMethods.SCPGetText(_handle, nCode, buff, buff_size);
			if (ret == 0) {
				// fallback to raw string gathering
				byte[] rawbuff = this.SCPGetBuffer(nCode);
				if (rawbuff.Length == 0)
					return String.Empty;
				// Raw bytes are decoded as ASCII up to the first zero byte, or to the end when
				// there is none; the bytes 'A','B',0,'C' give "AB".
				int zeroPos = Array.IndexOf(rawbuff, (byte) 0);
				if (zeroPos < 0)
					zeroPos = rawbuff.Length;
				return Encoding.ASCII.GetString(rawbuff, 0, zeroPos).Trim('\0');
			}
			return buff.ToString().Trim('\0');
		}

		/// <summary>
		/// Maps a Windows code page number to a native recode identifier; any code page not listed
		/// here selects identifier 0.
		/// </summary>
		public void SCPRecodeText(int target_codepage)
		{
			if (target_codepage == 1250)
				NativeMethods.SCPRecodeText(_handle, 3);//RECODE_LATIN2
			else if (target_codepage == 1251)
				NativeMethods.SCPRecodeText(_handle, 19);//RECODE_1251
			else if (target_codepage == 1252)
				NativeMethods.SCPRecodeText(_handle, 1);//RECODE_LATIN1
			else if (target_codepage == 1253)
				NativeMethods.SCPRecodeText(_handle, 35); //RECODE_1253
			else if (target_codepage == 1257)
				NativeMethods.SCPRecodeText(_handle, 11); //RECODE_LATIN7
			else if (target_codepage == 1255) //Hebrew
				NativeMethods.SCPRecodeText(_handle, 43);
			else if (target_codepage == 1254) //Turkish
				NativeMethods.SCPRecodeText(_handle, 59);
			else if (target_codepage == 1256) //Arabic
				NativeMethods.SCPRecodeText(_handle, 27); //RECODE_CP1256
			else
				NativeMethods.SCPRecodeText(_handle, 0); //default
		}

		// SCPPutText
		public int SCPPutString(SCPDefs.TAGS nCode, string szGeneric)
		{
			// If the native text writer returns 0, the string is written again as ASCII bytes plus
			// a terminating zero through SCPPutBuffer, and that call's result is returned instead.
			int ret = NativeMethods.SCPPutText(_handle, nCode, szGeneric);
			if (ret == 0) {
				byte[] buff = Encoding.ASCII.GetBytes(szGeneric + '\0');
				ret = NativeMethods.SCPPutBuffer(_handle, nCode, buff, buff.Length);
			}
			return ret;
		}

		/// <summary>
		/// Null intervals are sent as 29999, a value IsValidMeasure rejects, so readers see them as
		/// missing.
		/// </summary>
		public void SCPPutQRSDatHd(int nQRSTypes, int? nRRInterval, int? nPPInterval)
		{
			NativeMethods.SCPPutQRSDatHd(_handle, nQRSTypes, nRRInterval ?? 29999, nPPInterval ?? 29999);
		}

		/// <summary>
		/// Null fiducial times become 29999 and null axes become 999, the same sentinels that
		/// IsValidMeasure and IsValidAxis reject when the values are read back.
		/// </summary>
		public void SCPPutQRSDat(int? nPons, int? nPoff, int? nQons, int? nQoff, int? nToff, int? nPAxis, int? nQAxis, int? nTAxis)
		{
			NativeMethods.SCPPutQRSDat(_handle, nPons ?? 29999, nPoff ?? 29999, nQons ?? 29999, nQoff ?? 29999, nToff ?? 29999, nPAxis ?? 999, nQAxis ?? 999, nTAxis ?? 999);
		}
		#endregion


		#region SCPGetDate
		// SCPGetDateTime
		// This one use SCPGetInteger
		public DateTime? SCPGetDate(SCPDefs.TAGS nCode)
		{
			// The first integer holds the day in bits 0-7, the month in bits 8-15 and the year
			// from bit 16 (DICOM_SHORTSTRING_LEN is 16). The second holds second, minute and hour
			// in the same layout.
			int dval1 = 0, dval2 = 0;
			int res = this.SCPGetInteger(nCode, out dval1, out dval2);
			// A failed read (0) or a zero date word gives null; a time word of 0 is kept and
			// yields midnight.
			if (res == 0)
				return null;
			if (0 == dval1)
				return null; // no day, no way
			int day = (dval1 & 0xFF);
			int month = (dval1 >> 8) & 0xFF;
			int year = ((dval1 >> DICOM_SHORTSTRING_LEN) & 0xFFFF);

			int sec = (dval2 & 0xFF);
			int min = (dval2 >> 8) & 0xFF;
			int hour = ((dval2 >> DICOM_SHORTSTRING_LEN) & 0xFF);

			// Impossible values such as month 13 make the DateTime constructor throw, and that
			// exception is turned into null.
			try {
				return new DateTime(year, month, day, hour, min, sec);
			}
			catch (ArgumentOutOfRangeException) {
				return null;
			}
		}
		#endregion

		#region SCPPutDateTime/Integer
		/// <summary>
		/// Packs the value in the layout SCPGetDate expects, so 14:30:05 gives
		/// (14&lt;&lt;16)+(30&lt;&lt;8)+5 = 925189. A null DateTime writes 0 and 0, which
		/// SCPGetDate reads back as null.
		/// </summary>
		public int SCPPutDateTime(SCPDefs.TAGS nCode, DateTime? sDateTime)
		{
			int nValue1 = 0, nValue2 = 0;
			if (sDateTime != null) {
				nValue1 = (sDateTime.Value.Year << DICOM_SHORTSTRING_LEN) + (sDateTime.Value.Month << 8) + sDateTime.Value.Day;
				nValue2 = (sDateTime.Value.Hour << DICOM_SHORTSTRING_LEN) + (sDateTime.Value.Minute << 8) + sDateTime.Value.Second;
			}
			return this.SCPPutInteger(nCode, nValue1, nValue2);
		}

		public int SCPPutInteger(SCPDefs.TAGS nCode, int nValue1, int nValue2)
		{
			return NativeMethods.SCPPutInteger(_handle, nCode, nValue1, nValue2);
		}

		public int SCPPutInteger(SCPDefs.TAGS nCode, int nValue1)
		{
			int nValue2 = 0;
			return NativeMethods.SCPPutInteger(_handle, nCode, nValue1, nValue2);
		}
		#endregion

		#region Fetch LeadSet from SCP API
		/// <summary>
		/// Holds one lead's identifier and its samples; LeadData may be null, which
		/// GetLeadSamples_mv treats as a flat zero signal.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct SamplesLead
		{
			[MarshalAs(UnmanagedType.I4)]
			public readonly SCPDefs.LEAD LeadID;
			public readonly Int16[] LeadData;

			public SamplesLead(SCPDefs.LEAD id, Int16[] data)
			{
				LeadID = id;
				LeadData = data;
			}

		};

		// Optimized LeadSet structure
		public class LeadSet
		{
			/// <summary>
			/// Samples always has MAX_LEADS slots, but only the first LeadsCount are read. Each raw
			/// sample counts in units of SamplesLSB_nV nanovolts.
			/// </summary>
			public const int MAX_LEADS = 16;

			public readonly int LeadsCount;
			public readonly int SamplesCount;
			public readonly int SamplesDuration_us;
			public readonly int SamplesLSB_nV;

			public readonly SamplesLead[] Samples; //[MAX_LEADS]

			public LeadSet(int lc, int sc, int sdur, int lsb)
			{
				LeadsCount = lc;
				SamplesCount = sc;
				SamplesDuration_us = sdur;
				SamplesLSB_nV = lsb;

				Samples = new SamplesLead[MAX_LEADS];
			}

			/// <summary>
			/// Converts raw counts to millivolts as sample × LSB_nV / 1,000,000, so with an LSB of
			/// 5000 nV a sample of 200 gives 1.0 mV. A lead without data gives SamplesCount zeros,
			/// and an ordinal outside 0..LeadsCount-1 throws.
			/// </summary>
			public double[] GetLeadSamples_mv(int lead_ordinal)
			{
				if (lead_ordinal < 0 || lead_ordinal >= LeadsCount)
					throw new ArgumentOutOfRangeException("lead_ordinal", lead_ordinal, "must be between 0 and LeadsCount-1");
				if (Samples[lead_ordinal].LeadData == null)
					return new double[SamplesCount];
				else
					return Array.ConvertAll(Samples[lead_ordinal].LeadData, sv => (double) sv * (double) SamplesLSB_nV / 1000000);
			}
		};

		/// <summary>
		/// Runs a native fetch in a fixed order. init_f fills in the sizes, AllocateSamplesBuffer
		/// reserves sample memory from them, and get_f copies the samples into it. The raw set is
		/// then converted to a managed LeadSet and disposed when the using block exits.
		/// </summary>
		private static LeadSet FetchLeadSet(Action<LeadSetRAW> init_f, Action<LeadSetRAW> get_f)
		{
			using (LeadSetRAW ls = new LeadSetRAW()) {
				init_f(ls);
				ls.AllocateSamplesBuffer(); // important!
				get_f(ls);
				return ls.ToLeadSet();
			}
		}

		// throws SCPLowLevelException if no average available
		public LeadSet SCPFetchAVGLeadsSet()
		{
			return FetchLeadSet(
				(raw) => { NativeMethods.SCPInitAVGLeadsSet(_handle, raw); },
				(raw) => { NativeMethods.SCPGetAVGComplexes(_handle, raw); }); //throws SCPLowLevelException
		}

		// throws SCPLowLevelException if no rhythm available
		public LeadSet SCPFetchRhythmLeadsSet()
		{
			return FetchLeadSet(
				(raw) => { NativeMethods.SCPInitRhyLeadsSet(_handle, raw); },
				(raw) => { NativeMethods.SCPGetRhythm(_handle, raw); }); // throws SCPLowLevelException
		}

		// throws ArgumentException if error
		public static LeadSet SCPDeriveXYZ(SCP2000.LeadSet ls)
		{
			using (SCPNative.LeadSetRAW IN = new SCPNative.LeadSetRAW(ls)) {
				using (SCPNative.LeadSetRAW OUT = new SCPNative.LeadSetRAW(new LeadSet(3, ls.SamplesCount, ls.SamplesDuration_us, ls.SamplesLSB_nV))) {
					OUT.AllocateSamplesBuffer(); // important!
					int ret = NativeMethods.SCPDeriveXYZ(IN, OUT);
					if (ret <= 0)
						throw new ArgumentException(
							$"Failed to return X-Y-Z calculation (error code {ret}): check for correct input leads. It must contain a Standard/Pediatric leadset, 8 leads minumum",
							"ls");

					return OUT.ToLeadSet();
				}
			}
		}
		#endregion

		#region SCPPutECG
		/// <summary>
		/// Writes rhythm leads and optional average leads; a null avg is passed on as null. The raw
		/// copies are disposed in finally, even when the native call throws.
		/// </summary>
		public void SCPPutECG(LeadSet rhy, LeadSet avg)
		{
			LeadSetRAW rt = null, ra = null;
			try {
				rt = new LeadSetRAW(rhy);
				if (avg != null)
					ra = new LeadSetRAW(avg);

				NativeMethods.SCPPutECG(_handle, rt, ra);
			}
			finally {
				if (rt != null)
					rt.Dispose();
				if (ra != null)
					ra.Dispose();
			}
		}
		#endregion

		#region SCPGetAge
		/// <summary>
		/// Pairs an age number with its unit; Invalid uses the unspecified unit and 0.
		/// </summary>
		public struct Age
		{
			public readonly SCPDefs.AGE_TYPE type;
			public readonly short value;
			public Age(SCPDefs.AGE_TYPE myType, short Value)
			{
				this.type = myType;
				this.value = Value;
			}
			public static readonly Age Invalid = new Age(SCPDefs.AGE_TYPE.AGE_UNITS_UNSPEC, 0);
		}

		/// <summary>
		/// Only the AGE tag is accepted; any other tag returns Age.Invalid without a native read.
		/// The tag holds the number first and the unit code second.
		/// </summary>
		public Age SCPGetAge(SCPDefs.TAGS code)
		{
			if (code != SCPDefs.TAGS.AGE)
				return Age.Invalid;
			int age, age_type;
			this.SCPGetInteger(code, out age, out age_type);
			return new Age((SCPDefs.AGE_TYPE) age_type, (short) age);
		}

		/// <summary>
		/// This function returns the correct age (age, age_type) calculated from
		/// bornDate to the ref_date
		/// </summary>
		/// 
		/// <param name="bornDate"></param>
		/// 
		/// <returns>the calculated age, or Age.Invalid if bornDate is after the reference
		/// date or is less than 01/01/1900</returns>
		public static Age SCPUtilsCalcAge(DateTime bornDate)
		{
			return SCPUtilsCalcAge(bornDate, DateTime.Now);
		}

		/// <summary>
		/// Rejects a birth date after refDate or before the year 1900. The native result packs the
		/// unit in the low 4 bits and the number above them, so 483 gives unit code 3 and value 30.
		/// </summary>
		public static Age SCPUtilsCalcAge(DateTime bornDate, DateTime refDate)
		{
			if (bornDate > refDate)
				return Age.Invalid;
			if (bornDate < new DateTime(1900, 1, 1))
				return Age.Invalid;

			int bd_y = bornDate.Year, bd_m = bornDate.Month, bd_d = bornDate.Day;
			int nd_y = refDate.Year, nd_m = refDate.Month, nd_d = refDate.Day;

			int age = NativeMethods.SCPUtilsCalcAge(bd_y, bd_m, bd_d, nd_y, nd_m, nd_d);
			return new Age((SCPDefs.AGE_TYPE) (age & 0xF), (short) (age >> 4));
		}

		#endregion

		#region Encode and Decode
		/// <summary>
		/// Encode the record to a byte[]
		/// </summary>
		public byte[] SCPEncode()
		{
			// The first attempt uses a 65536-byte buffer. The native call returns 0 on failure,
			// the encoded length when the record fitted, or minus the needed length when it did
			// not.
			byte[] encodedBuffer = new byte[65536];
			// try #1 with big buffer size
			Int32 res = NativeMethods.SCPEncode(_handle, encodedBuffer, encodedBuffer.Length);
			byte[] ret = new byte[0];
			if (res == 0) {
				// encoding failed
				return ret;
			}

			bool needsReencode = false;

			// A negative result means the buffer was too small. Its magnitude (-70000 becomes
			// 70000) sets the new buffer size, and the record is encoded again into the resized
			// array.
			if (res < 0) {
				res = -res;
				needsReencode = true; // buffer has been not reallocated, we need to do it again :-(
			}

			// Trim internal buffer to record actual length
			Array.Resize(ref encodedBuffer, res);

			if (needsReencode) {
				// fill the array one more time
				res = NativeMethods.SCPEncode(_handle, encodedBuffer, encodedBuffer.Length);
				// If the second result does not equal the buffer length, the method returns the
				// empty array.
				if (res != encodedBuffer.Length)
					encodedBuffer = ret;
			}

			return encodedBuffer;
		}

		/// <summary>
		/// Create a new SCP object from a scp_record array (SCP structure in binary form)
		/// </summary>
		public static SCP2000 SCPDecode(byte[] scp_record, bool enforceCRC = false)
		{
			Int32 scp_len = 0;

			// Null or empty input returns null without calling native code; enforceCRC is passed
			// to native code as 1 or 0.
			if (scp_record == null)
				return null;

			scp_len = scp_record.Length;
			if (scp_len == 0)
				return null;

			SCPRecordHandle h = NativeMethods.SCPDecode(scp_record, scp_len, (enforceCRC ? 1 : 0));

			// A failed decode yields an invalid handle, which is reported as
			// ObjectDisposedException instead of being wrapped.
			if (h.IsInvalid)
				throw new ObjectDisposedException("Failure to decode SCP record. Returned handle is invalid");

			return new SCP2000(h);
		}
		#endregion

		#region Props related with Diagnosis measurements

		/// <summary>
		/// A measurement that may be missing, plus a flag for manual editing; a default
		/// MeasurePoint is invalid and unedited. Reading Value on an invalid point throws
		/// InvalidOperationException from Nullable.
		/// </summary>
		public struct MeasurePoint
		{
			private Nullable<Int16> _v;
			public readonly bool ManuallyEdited;

			public MeasurePoint(Nullable<Int16> v, bool man)
			{
				_v = v;
				ManuallyEdited = man;
			}

			public Int16 Value {
				get {
					return _v.Value;
				}
			}

			public bool Valid {
				get {
					return _v.HasValue;
				}
			}

			/// <summary>
			/// An invalid value shows as "---", and a manual edit adds a trailing "*", so an edited
			/// 120 prints "120*".
			/// </summary>
			public override string ToString()
			{
				string s = string.Empty;
				if (_v.HasValue)
					s = _v.ToString();
				else
					s = "---";
				if (ManuallyEdited)
					s += "*";
				return s;
			}
		};

		/// <summary>
		/// Turns a native value and manual flag into a MeasurePoint; a sentinel value becomes a
		/// missing value, but the edited flag is still kept.
		/// </summary>
		static MeasurePoint makeMP(int v, int m)
		{
			if (IsValidMeasure(v))
				return new MeasurePoint((Int16) v, (m != 0));
			else
				return new MeasurePoint(null, (m != 0));
		}

		/// <summary>
		/// Each interval getter below makes one native call that returns the value and a
		/// manual-edit flag.
		/// </summary>
		public MeasurePoint PDuration {
			get {
				int ManualP;
				int pVal = NativeMethods.SCPGetPDuration(this._handle, out ManualP);
				return makeMP(pVal, ManualP);
			}
		}

		public MeasurePoint PRInterval {
			get {
				int ManualPR;
				int prVal = NativeMethods.SCPGetPRInterval(this._handle, out ManualPR);
				return makeMP(prVal, ManualPR);
			}
		}

		public MeasurePoint QRSDuration {
			get {
				int ManualQRS;
				int qrsVal = NativeMethods.SCPGetQRSDuration(this._handle, out ManualQRS);
				return makeMP(qrsVal, ManualQRS);
			}
		}

		public MeasurePoint QTInterval {
			get {
				int ManualQT;
				int qtVal = NativeMethods.SCPGetQTInterval(this._handle, out ManualQT);
				return makeMP(qtVal, ManualQT);
			}
		}

		/// <summary>
		/// Returns the P, R and T axes in that order. A slot whose tag reads 999 is left at its
		/// default and so is invalid, and axes are never marked as edited.
		/// </summary>
		public MeasurePoint[] Axis {
			get {
				MeasurePoint[] a = new MeasurePoint[3];
				int axisVal = 999;
				this.SCPGetInteger(SCPDefs.TAGS.PAXIS, out axisVal);
				if (IsValidAxis(axisVal)) {
					a[0] = new MeasurePoint((Int16) axisVal, false);
				}
				axisVal = 999;
				this.SCPGetInteger(SCPDefs.TAGS.RAXIS, out axisVal);
				if (IsValidAxis(axisVal)) {
					a[1] = new MeasurePoint((Int16) axisVal, false);
				}
				axisVal = 999;
				this.SCPGetInteger(SCPDefs.TAGS.TAXIS, out axisVal);
				if (IsValidAxis(axisVal)) {
					a[2] = new MeasurePoint((Int16) axisVal, false);
				}
				axisVal = 999;
				return a;
			}
		}

		/// <summary>
		/// Computed as 60000 / RR in ms with integer division, so 800 ms gives 75. Without a valid
		/// positive RR, it falls back to the VENTR_RATE tag, reported as not edited.
		/// </summary>
		public MeasurePoint HeartRate {
			get {
				MeasurePoint rrm = this.RRInterval;
				if (rrm.Valid && 0 < rrm.Value)
					return makeMP(60000 / rrm.Value, rrm.ManuallyEdited ? 1 : 0);
				else {
					int ventricular_rate = 0;
					this.SCPGetInteger(SCPDefs.TAGS.VENTR_RATE, out ventricular_rate);
					return makeMP(ventricular_rate, 0);
				}
			}
		}

		/// <summary>
		/// The three Sokolow-Lyon outputs are read in one call; this property returns the first.
		/// </summary>
		public MeasurePoint AbsSv1 {
			get {
				int v3, v5, v6;
				NativeMethods.SCPGetSokolowLyonParams(this._handle, out v3, out v5, out v6);
				return makeMP(v3, 0);
			}
		}

		/// <summary>
		/// The first two out arguments are given in the order v5, v3, so v3 here receives the
		/// native second output, which is returned.
		/// </summary>
		public MeasurePoint MaxAbsRv5Rv6 {
			get {
				int v3, v5, v6;
				NativeMethods.SCPGetSokolowLyonParams(this._handle, out v5, out v3, out v6);
				return makeMP(v3, 0);
			}
		}

		public MeasurePoint RRInterval {
			get {
				int ManualRRFlag;
				int rrVal = NativeMethods.SCPGetRRInterval(this._handle, out ManualRRFlag);
				return makeMP(rrVal, ManualRRFlag);
			}
		}

		/// <summary>
		/// QTC Hodges computed using measured QT value read from SCP tags, or nearest Q waveform and T wave end fiducial point(s)
		/// </summary>
		public MeasurePoint QTC_Hodges {
			get {
				int ManualQTch;
				int qtachVal = NativeMethods.SCPGetQTCHodges(this._handle, out ManualQTch);
				return makeMP(qtachVal, ManualQTch);
			}
		}

		public MeasurePoint QTC_Bazett {
			get {
				int ManualQTc;
				int qtcVal = NativeMethods.SCPGetQTCBazett(this._handle, out ManualQTc);
				return makeMP(qtcVal, ManualQTc);
			}
		}

		public MeasurePoint QTC_Fridericia {
			get {
				int ManualQTcz;
				int qteczVal = NativeMethods.SCPGetQTCFredericia(this._handle, out ManualQTcz);
				return makeMP(qteczVal, ManualQTcz);
			}
		}

		/// <summary>
		/// Returns the third output of the same native call.
		/// </summary>
		public MeasurePoint SokolowLyonIndex {
			get {
				int v3, v5, v6;
				NativeMethods.SCPGetSokolowLyonParams(this._handle, out v3, out v5, out v6);
				return makeMP(v6, 0);
			}
		}
		#endregion

		/// <summary>
		/// Both members are marked obsolete as errors, so any use fails to compile; each forwards
		/// to its replacement property.
		/// </summary>
		[Obsolete("Use MaxAbsRv5Rv6 instead", true)]
		public MeasurePoint MaxRV5V6 { get { return MaxAbsRv5Rv6;  } }
		[Obsolete("Use property AbsSv1 instead", true)]
		public MeasurePoint MaxSV1 { get { return AbsSv1; } }

		/// <summary>
		/// Wraps the raw fiducial record. Each point has a value and a flag word in which bit 0 set
		/// means invalid and bit 1 set means edited. Edit points with the Set_ methods, then pass
		/// the struct to UpdateFiducialPoints to write it to the record.
		/// </summary>
		public struct FiductialPoints
		{
			private SCPNative.FiducialPointsRAW _fpraw;
			public short RPeak { get { return _fpraw._RPeak; } }
			internal SCPNative.FiducialPointsRAW RawFP {get {return _fpraw;}}
			internal FiductialPoints(SCPNative.FiducialPointsRAW fpr)
			{
				_fpraw = fpr;
			}

			static private bool isEdited(short f) { return (((f & 2) == 2)); }
			static private bool isValid(short f) { return (((f & 0x01) == 0)); }

			/// <summary>
			/// A point is valid only when bit 0 of its flag is clear; the edited bit is reported
			/// whether or not the point is valid.
			/// </summary>
			static private MeasurePoint getFiducial(short m, short f)
			{
				Nullable<short> x = null;
				if (isValid(f))
					x = m;
				return new MeasurePoint(x, isEdited(f));
			}
			/// <summary>
			/// A null value is stored as 19999. Any change marks the point as edited, and a
			/// sentinel value also sets the invalid bit. A valid value clears the invalid bit.
			/// </summary>
			static private void setFiducial(Nullable<short> v, ref short m, ref short f)
			{
				// Example: a point of 120 with flags 0, set to null, stores 19999 and ends with
				// flags 3 (edited and invalid). Setting a point to its current value leaves the
				// edited bit alone, but bit 0 is still recomputed.
				short v2 = v ?? 19999;
				if (v2 != m) {
					m = v2;
					f = (short) (f | 2);
				}
				if (!SCP2000.IsValidMeasure(m))
					f = (short) (f | 1);
				else
					f = (short) (f & ~1);
			}

			public MeasurePoint Ponset { get { return getFiducial(this._fpraw._Pons, this._fpraw._PonsF); } }
			public MeasurePoint Poffset { get { return getFiducial(this._fpraw._Poff, this._fpraw._PoffF); } }
			public MeasurePoint Qonset { get { return getFiducial(this._fpraw._Qons, this._fpraw._QonsF); } }
			public MeasurePoint Qoffset { get { return getFiducial(this._fpraw._Qoff, this._fpraw._QoffF); } }
			public MeasurePoint Toffset { get { return getFiducial(this._fpraw._Toff, this._fpraw._ToffF); } }

			public void Set_Ponset(Nullable<short> value) { setFiducial(value, ref this._fpraw._Pons, ref this._fpraw._PonsF); }
			public void Set_Poffset(Nullable<short> value) { setFiducial(value, ref this._fpraw._Poff, ref this._fpraw._PoffF); }
			public void Set_Qonset(Nullable<short> value) { setFiducial(value, ref this._fpraw._Qons, ref this._fpraw._QonsF); }
			public void Set_Qoffset(Nullable<short> value) { setFiducial(value, ref this._fpraw._Qoff, ref this._fpraw._QoffF); }
			public void Set_Toffset(Nullable<short> value) { setFiducial(value, ref this._fpraw._Toff, ref this._fpraw._ToffF); }
		}

		/// <summary>
		/// Native code fills a new raw record from the handle.
		/// </summary>
		public FiductialPoints GetFiducialPoints()
		{
			FiducialPointsRAW fpraw = new FiducialPointsRAW();
			NativeMethods.SCPGetFiducial(_handle, fpraw);
			return new FiductialPoints(fpraw);
		}

		public void UpdateFiducialPoints(FiductialPoints fp)
		{
			NativeMethods.SCPUpdateFiducial(_handle, fp.RawFP);
		}

		#region Helper routines for Diagnosis section
		/// <summary>
		/// 29999, 29998 and 19999 mark a missing measure; every other value counts as valid,
		/// including zero and negatives.
		/// </summary>
		private static bool IsValidMeasure(int v)
		{
			if (v == 29999 || v == 29998 || v == 19999)
				return false;
			return true;
		}

		/// <summary>
		/// 999 marks a missing axis; every other value is valid.
		/// </summary>
		private static bool IsValidAxis(int v)
		{
			if (v == 999)
				return false;
			return true;
		}
		#endregion

		#region Utilities for AC
		/// <summary>
		/// Only 50 and 60 map to named values; anything else becomes unspecified.
		/// </summary>
		public static SCPDefs.ACMAINS ConvertToEnumAC(int valueAC)
		{
			if (valueAC == 50)
				return SCPDefs.ACMAINS.SCP_ACMAINS_50HZ;
			else if (valueAC == 60)
				return SCPDefs.ACMAINS.SCP_ACMAINS_60HZ;
			else
				return SCPDefs.ACMAINS.SCP_ACMAINS_UNSPEC;
		}

		/// <summary>
		/// The reverse of ConvertToEnumAC, taking the enum as an int; unspecified or unknown values
		/// give 0.
		/// </summary>
		public static int ConvertFromEnumAC(int valueAC)
		{
			switch (valueAC) {
			case (int) SCPDefs.ACMAINS.SCP_ACMAINS_50HZ:
				return 50;
			case (int) SCPDefs.ACMAINS.SCP_ACMAINS_60HZ:
				return 60;
			default:
				return 0;
			}
		}

		#endregion

		#region SCPGetFilterInfo
		/// <summary>
		/// The baseline frequency arrives in hundredths of a hertz, so 5 becomes 0.05 Hz; any
		/// nonzero status sets artifact_flag.
		/// </summary>
		public void SCPGetFilterInfo(out float baseline_freq_Hz, out int AC_freq_Hz, out int ecg_bandwidth_Hz, out bool artifact_flag)
		{
			int abline, estat;
			NativeMethods.SCPGetFilterInfo(_handle, out abline, out AC_freq_Hz, out ecg_bandwidth_Hz, out estat);
			baseline_freq_Hz = abline / 100.0f;
			artifact_flag = (estat != 0);
		}
		#endregion

		#region Spikes Handling

		public void SCPPutSpikesList(UInt16[] spikeTimes_ms)
		{
			SCPPutSpikesList(spikeTimes_ms, null, null);
		}

		/// <summary>
		/// Amplitudes and widths are optional, but when given they must match the number of spike
		/// times; null arrays are passed through to native code as null.
		/// </summary>
		public void SCPPutSpikesList(UInt16[] spikeTimes_ms, Int16[] spikesAmpl_uv, UInt16[] spikesWidth_us)
		{
			if (spikeTimes_ms == null)
				throw new ArgumentNullException("spikeTimes_ms");
			if (spikesAmpl_uv != null && (spikeTimes_ms.Length != spikesAmpl_uv.Length))
				throw new ArgumentException("spikeTimes_ms and spikesAmpl_uv must have the same length");
			if (spikesWidth_us != null && (spikeTimes_ms.Length != spikesWidth_us.Length))
				throw new ArgumentException("spikesWidth_us and spikesOnset must have the same length");
			NativeMethods.SCPPutSpikesList(_handle, spikeTimes_ms.Length, spikeTimes_ms, spikesAmpl_uv, spikesWidth_us, null);
		}

		/// <summary>
		/// A negative native count is turned into InvalidOperationException.
		/// </summary>
		public int SCPGetSpikesCount()
		{
			int ret = NativeMethods.SCPGetSpikesCount(_handle);
			if (ret < 0)
				throw new InvalidOperationException("Failed to retrieve spikes count");
			return ret;
		}

		/// <summary>
		/// With zero spikes, the native reader is skipped and an empty array is returned; the count
		/// is fetched again on every call.
		/// </summary>
		public UInt16[] SCPGetSpikesTime_ms()
		{
			int sc = SCPGetSpikesCount();
			UInt16[] buff = new UInt16[sc];

			if (0 < sc)
				NativeMethods.SCPGetSpikesTime(_handle, buff);

			return buff;
		}

		/// <summary>
		/// Follows the same pattern as SCPGetSpikesTime_ms, for widths in microseconds.
		/// </summary>
		public UInt16[] SCPGetSpikesWidth_us()
		{
			int sc = SCPGetSpikesCount();
			UInt16[] buff = new UInt16[sc];

			if (0 < sc)
				NativeMethods.SCPGetSpikesWidth(_handle, buff);

			return buff;
		}

		#endregion

		#region Printout Layout
		
		/// <summary>
		/// Holds print settings read from or written to the record. Each setter accepts only a
		/// fixed set of values and stores null for anything else, so an unsupported speed such as
		/// 10 reads back as null.
		/// </summary>
		[Serializable]
		// This class holds printout parameters
		public class PrintoutInfo
		{
			public string Layout { get; private set; } 
			public Nullable<SCPDefs.LEAD> RhyLead1 { get; private set; }
			public Nullable<SCPDefs.LEAD> RhyLead2 { get; private set; }
			public Nullable<SCPDefs.LEAD> RhyLead3 { get; private set; }
			public Nullable<Int16> Speed_mms { get; private set; }
			public Nullable<Int16> Gain_mmmV { get; private set; }
			public Nullable<UInt16> LPFlt_Hz { get; private set; }
			public byte LPFlt_Type { get; private set; }
			public Nullable<bool> LeadOrder { get; private set; }

			/// <summary>
			/// All four fields are cleared first, so an empty or unknown layout leaves everything
			/// null. Rhythm leads are kept only for "_3x4P1" (first lead) and "_3x4P3" (all three).
			/// </summary>
			public void SetLayout(string l, Nullable<SCPDefs.LEAD> r1, Nullable<SCPDefs.LEAD> r2, Nullable<SCPDefs.LEAD> r3)
			{
				this.Layout = null;
				this.RhyLead1 = null;
				this.RhyLead2 = null;
				this.RhyLead3 = null;
				if (String.IsNullOrEmpty(l))
					return;
				switch (l) {
				case "_12x1":
					this.Layout = "_12x1";
					break;
				case "_6x2":
					this.Layout = "_6x2";
					break;
				case "_3x4":
					this.Layout = "_3x4";
					break;
				case "_3x4P1":
					this.Layout = "_3x4P1";
					this.RhyLead1 = r1;
					break;
				case "_3x4P3":
					this.Layout = "_3x4P3";
					this.RhyLead1 = r1;
					this.RhyLead2 = r2;
					this.RhyLead3 = r3;
					break;
				default:
					break;
				}
			}
			public void SetSpeed(Nullable<Int16> speed)
			{
				if (speed == null)
					this.Speed_mms = null;
				else {
					switch (speed.Value) {
					case 25:
						this.Speed_mms = 25;
						break;
					case 50:
						this.Speed_mms = 50;
						break;
					default:
						this.Speed_mms = null;
						break;
				}}
			}
			public void SetGain(Nullable<Int16> gain)
			{
				if (gain == null)
					this.Gain_mmmV = null;
				else {
					switch (gain.Value) {
					case 2:
						this.Gain_mmmV = 2;
						break;
					case 5:
						this.Gain_mmmV = 5;
						break;
					case 10:
						this.Gain_mmmV = 10;
						break;
					case 20:
						this.Gain_mmmV = 20;
						break;
					case 40:
						this.Gain_mmmV = 40;
						break;
					default:
						this.Gain_mmmV = null;
						break;
				}}
			}
			/// <summary>
			/// A null frequency also resets the filter type to 0. An unsupported frequency stores
			/// null but keeps the given type, and 0xFFFF is accepted as a value of its own.
			/// </summary>
			public void SetLPFilt(Nullable<UInt16> flt, byte type)
			{
				if (flt == null) {
					this.LPFlt_Hz = null;
					this.LPFlt_Type = 0;
				}
				else {
					this.LPFlt_Type = type;
					switch (flt.Value) {
					case 25:
						this.LPFlt_Hz = 25;
						break;
					case 30:
						this.LPFlt_Hz = 30;
						break;
					case 40:
						this.LPFlt_Hz = 40;
						break;
					case 150:
						this.LPFlt_Hz = 150;
						break;
					case 0xFFFF:
						this.LPFlt_Hz = 0xFFFF;
						break;
					default:
						this.LPFlt_Hz = null;
						break;
				}}
			}
			public void SetLeadOrder(Nullable<bool> lo)
			{
				this.LeadOrder = lo;
			}

			public PrintoutInfo()
			{
				this.Layout = null;
				this.Speed_mms = null;
				this.Gain_mmmV = null;
				this.LPFlt_Hz = null;
				this.RhyLead1 = null;
				this.RhyLead2 = null;
				this.RhyLead3 = null;
				this.LeadOrder = null;
				this.LPFlt_Type = 0;
			}
		}

		/// <summary>
		/// Return info about the state of print selection in case
		/// of a record of this kind
		/// </summary>
		public PrintoutInfo SCPPrintoutInfo {
			// Reads each print tag and passes it through the PrintoutInfo setters, so values
			// outside their accepted lists become null. The same local variable is reused for
			// speed, gain and lead order.
			get {
				PrintoutInfo pi = new PrintoutInfo();

				// 1) print layout (string)
				string layout = SCPGetString(SCPDefs.TAGS.PRINTLAYOUT);
				// 2) 3 leads for rhythm
				int PrintLDRhy1, PrintLDRhy2, PrintLDRhy3;
				this.SCPGetInteger(SCPDefs.TAGS.PRINTLDRHY1, out PrintLDRhy1);
				this.SCPGetInteger(SCPDefs.TAGS.PRINTLDRHY2, out PrintLDRhy2);
				this.SCPGetInteger(SCPDefs.TAGS.PRINTLDRHY3, out PrintLDRhy3);
				pi.SetLayout(layout, (SCPDefs.LEAD) PrintLDRhy1, (SCPDefs.LEAD) PrintLDRhy2, (SCPDefs.LEAD) PrintLDRhy3);

				int printspeed;
				// 3) print speed
				this.SCPGetInteger(SCPDefs.TAGS.PRINTSPEED, out printspeed);
				pi.SetSpeed((Int16) printspeed);
				// 4) print gain
				this.SCPGetInteger(SCPDefs.TAGS.PRINTGAIN, out printspeed);
				pi.SetGain((Int16) printspeed);
				// 5) LP filter
				int Filt, FiltType;
				this.SCPGetInteger(SCPDefs.TAGS.PRINTLPFILTER, out Filt);
				this.SCPGetInteger(SCPDefs.TAGS.PRINTLPFILTER_TYPE, out FiltType);
				pi.SetLPFilt((UInt16) Filt, (byte) FiltType);
				// 6) lead order
				this.SCPGetInteger(SCPDefs.TAGS.PRINTLDORDER, out printspeed);
				// Lead order becomes true for long-lead printing and false for short-lead
				// printing; any other code leaves it null.
				switch (printspeed) {
				case (int) SCPDefs.PRNT_LEADSORDER.TO_PRINT_BY_LONGLEAD:
					pi.SetLeadOrder(true);
					break;
				case (int) SCPDefs.PRNT_LEADSORDER.TO_PRINT_BY_SHORTLEAD:
					pi.SetLeadOrder(false);
					break;
				default:
					break;
			}
				return pi;
			}
		}

		/// <summary>
		/// Writes every field back: the layout as ASCII with a trailing zero byte, null numeric
		/// fields as 0, and a null lead order as the unspecified code. A later read turns 0 into
		/// null wherever 0 is not in a setter's accepted list.
		/// </summary>
		public void SetSCPPrintoutInfo(PrintoutInfo pi)
		{
			byte[] bufferStringTAG = Encoding.ASCII.GetBytes((pi.Layout ?? string.Empty) + "\0"); // '\0'-ending string
			this.SCPPutBuffer(SCPDefs.TAGS.PRINTLAYOUT, bufferStringTAG);

			Int32 valueTAG = 0;
			valueTAG = pi.RhyLead1.HasValue ? (Int32) pi.RhyLead1.Value : 0;
			this.SCPPutInteger(SCPDefs.TAGS.PRINTLDRHY1, valueTAG);

			valueTAG = pi.RhyLead2.HasValue ? (Int32) pi.RhyLead2.Value : 0;
			this.SCPPutInteger(SCPDefs.TAGS.PRINTLDRHY2, valueTAG);

			valueTAG = pi.RhyLead3.HasValue ? (Int32) pi.RhyLead3.Value : 0;
			this.SCPPutInteger(SCPDefs.TAGS.PRINTLDRHY3, valueTAG);

			this.SCPPutInteger(SCPDefs.TAGS.PRINTSPEED, pi.Speed_mms ?? (Int16) 0);

			this.SCPPutInteger(SCPDefs.TAGS.PRINTGAIN, pi.Gain_mmmV ?? 0);

			this.SCPPutInteger(SCPDefs.TAGS.PRINTLPFILTER, pi.LPFlt_Hz ?? 0);

			this.SCPPutInteger(SCPDefs.TAGS.PRINTLPFILTER_TYPE, (Int32) pi.LPFlt_Type);

			valueTAG = pi.LeadOrder.HasValue ? ((pi.LeadOrder.Value) ? (int) SCPDefs.PRNT_LEADSORDER.TO_PRINT_BY_LONGLEAD : (int) SCPDefs.PRNT_LEADSORDER.TO_PRINT_BY_SHORTLEAD) : (int) SCPDefs.PRNT_LEADSORDER.TO_PRINT_UNSPEC;
			this.SCPPutInteger(SCPDefs.TAGS.PRINTLDORDER, valueTAG);
		}
		#endregion

	} //end class SCP2000
} // end ns
