namespace Cyrinor.ECG
{
    /// <summary>
    /// FilterDefs
    /// </summary>
    public static class FilterDefs
    {
        /// <summary>
        /// MaxChannels
        /// </summary>
        public static int MaxChannels
        {
            // Asks the native library on every read; the value is not cached.
            get
            {
                return NativeMethods.FilterLib_MaxChannels();
            }
        }

        /// <summary>
        /// PM_SPIKE_FLAG
        /// </summary>
        public const int PM_SPIKE_FLAG = 0x8000;
    }
}
