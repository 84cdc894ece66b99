/*
 * Wraps a native SCP record handle so it is freed through SCPFreeHandle on release, and reports a
 * fixed unmanaged size to the garbage collector while the handle lives.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace Cyrinor.ECG
{
    public class SCPRecordHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        const int GLOBAL_STRUCTURE_SIZE = 123904;
        const int DECODED_RHY_SIZE = 300000;
        const int DECODED_AVG_SIZE = 0x7530;
        const int UNMANAGED_MEMORY_SIZE = GLOBAL_STRUCTURE_SIZE + DECODED_RHY_SIZE + DECODED_AVG_SIZE;

        public SCPRecordHandle()
            : base(true)
        {
            GC.AddMemoryPressure(UNMANAGED_MEMORY_SIZE);
        }

        protected override bool ReleaseHandle()
        {
            // Removes the same amount the constructor added.
            GC.RemoveMemoryPressure(UNMANAGED_MEMORY_SIZE);
            NativeMethods.SCPFreeHandle(base.handle);
            return true;
        }
    }
}
