using System;
using System.Runtime.InteropServices;

namespace Cyrinor.ECG
{
    /// <summary>
    /// Defines method to interface to C unmanaged functions.
    /// </summary>
    internal static class SCPNative
    {
        /// <summary>
        /// Structure used to map objects for exchange between C/C++ and C#.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public class LeadSetRAW : IDisposable
        {
            /// <summary>
            /// Leads number.
            /// </summary>
            public int LeadsCount;

            /// <summary>
            /// Samples number.
            /// </summary>
            public int SamplesCount;

            /// <summary>
            /// Samples duration in ums (microseconds).
            /// </summary>
            public int SamplesDuration_us;

            /// <summary>
            /// LSB value in nV.
            /// </summary>
            public int SamplesLSB_nV;

            /// <summary>
            /// List of samples for the LeadSet.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            readonly SamplesLeadRaw[] _raw_samples;

            /// <summary>
            /// The constructor method.
            /// </summary>
            public LeadSetRAW() : this(new SCP2000.LeadSet(0, 0, 0, 0))
            {
            }

            /// <summary>
            /// Serializing constructor, building a LeadSetRAW object from a C# LeadSet object.
            /// </summary>
            /// <param name="sa"><c>LeadSet</c> object.</param>
            public LeadSetRAW(SCP2000.LeadSet sa)
            {
                // The four scalar fields are copied first so native code sees the same header the
                // managed LeadSet reports; LeadsCount also bounds the loops in ToLeadSet and
                // FreeMem.
                this.LeadsCount = sa.LeadsCount;
                this.SamplesCount = sa.SamplesCount;
                this.SamplesDuration_us = sa.SamplesDuration_us;
                this.SamplesLSB_nV = sa.SamplesLSB_nV;

                // The array must hold exactly 16 entries to match the ByValArray SizeConst, or
                // marshalling of the fixed native block fails; entries start with LeadData at
                // IntPtr.Zero.
                this._raw_samples = new SamplesLeadRaw[16];

                // Iterates over every managed sample slot, not over LeadsCount, so a Samples array
                // longer than 16 would index past the raw array and throw.
                for (int i = 0; i < sa.Samples.Length; i++)
                {
                    // Slots with no data keep a zero pointer and the UNSPEC lead id, which FreeMem
                    // then skips.
                    if (sa.Samples[i].LeadData == null) continue;

                    // Buffer size in bytes is taken from the managed array length, e.g. 5000
                    // samples times 2 bytes gives 10000 bytes.
                    int sizeof_leadata = sa.Samples[i].LeadData.Length * Marshal.SizeOf(typeof(Int16));
                    this._raw_samples[i].LeadData = Marshal.AllocHGlobal(sizeof_leadata);
                    // Copies SamplesCount values, so each LeadData array must hold at least
                    // SamplesCount samples or Marshal.Copy throws.
                    Marshal.Copy(sa.Samples[i].LeadData, 0, this._raw_samples[i].LeadData, sa.SamplesCount);

                    // The lead id is cast through SCPDefs.LEAD so it marshals as the 4-byte
                    // integer declared on SamplesLeadRaw.
                    this._raw_samples[i].LeadID = (SCPDefs.LEAD)sa.Samples[i].LeadID;
                }
            }

            /// <summary>
            /// Returns this instance as C# <c>LeadSet</c> object type, useful for calling C# methods.
            /// </summary>
            public SCP2000.LeadSet ToLeadSet()
            {
                // Builds a new managed set; the unmanaged buffers stay owned by this instance and
                // are released only by Dispose.
                SCP2000.LeadSet sa = new SCP2000.LeadSet(LeadsCount, SamplesCount, SamplesDuration_us, SamplesLSB_nV);

                // Reads the first LeadsCount slots, each of which must hold a buffer of at least
                // SamplesCount Int16 values.
                for (int i = 0; i < LeadsCount; i++)
                {
                    Int16[] leaddata = new Int16[SamplesCount];

                    // Copies out of native memory, so the returned LeadSet stays valid after this
                    // instance is disposed.
                    Marshal.Copy(this._raw_samples[i].LeadData, leaddata, 0, SamplesCount);

                    SCP2000.SamplesLead sample = new SCP2000.SamplesLead(this._raw_samples[i].LeadID, leaddata);

                    sa.Samples[i] = sample;
                }

                return sa;
            }

            /// <summary>
            /// Allocates dynamic memory for leads sample data.
            /// </summary>
            public void AllocateSamplesBuffer()
            {
                // Existing buffers are released first so that reallocating does not leak the
                // previous memory.
                FreeMem();

                for (int i = 0; i < LeadsCount; i++)
                {
                    // Two bytes per sample because each sample is an Int16; native code fills
                    // these buffers.
                    this._raw_samples[i].LeadData = Marshal.AllocHGlobal(this.SamplesCount * 2);
                }
            }

            void FreeMem()
            {
                // Only the first LeadsCount slots are visited, so buffers in slots beyond
                // LeadsCount are not released here.
                for (int i = 0; i < LeadsCount; i++)
                {
                    if (this._raw_samples != null && this._raw_samples[i].LeadData != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(this._raw_samples[i].LeadData);
                        // Zeroing the pointer makes a second FreeMem or Dispose call a no-op for
                        // this slot.
                        this._raw_samples[i].LeadData = IntPtr.Zero;
                    }
                }
            }

            /// <summary>
            /// Implementation of IDisposable method.
            /// </summary>
            public void Dispose()
            {
                // There is no finalizer, so callers must call Dispose to release the unmanaged
                // buffers.
                FreeMem();
            }

            /// <summary>
            /// Structure for a single sample data lead.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 8)]
            struct SamplesLeadRaw
            {
                /// <summary>
                /// Forces the enum to marshal as a 4-byte integer to match the native layout.
                /// </summary>
                [MarshalAs(UnmanagedType.I4)]
                public SCPDefs.LEAD LeadID;

                /// <summary>
                /// Points to unmanaged memory from AllocHGlobal, released in FreeMem.
                /// </summary>
                public IntPtr LeadData;
            }
        }

        /// <summary>
        /// Defines object to exchange fidpoints to C/C++ functions.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public class FiducialPointsRAW
        {
            /// <summary>
            /// The field order and the Int16 type form the native layout under sequential layout
            /// and must not be reordered.
            /// </summary>
            public Int16 _Pons;
            public Int16 _PonsF;
            public Int16 _Poff;
            public Int16 _PoffF;
            public Int16 _Qons;
            public Int16 _QonsF;
            public Int16 _Qoff;
            public Int16 _QoffF;
            public Int16 _Toff;
            public Int16 _ToffF;
            public Int16 _RPeak;

            /// <summary>
            /// Constractor.
            /// </summary>
            public FiducialPointsRAW()
            {
            }
        }
    }
}
