using System;
using System.Threading;

namespace Cyrinor.Engine.Acquisition
{
    internal static class CancellationTokenExtensions
    {
        /// <summary>
        /// Wait for the given timeout; returns true if cancellation was requested meanwhile.
        /// </summary>
        public static bool WaitCancellationRequested(this CancellationToken token, TimeSpan timeout)
        {
            // This blocks for up to the timeout. It returns early with true as soon as the token
            // is cancelled.
            return token.WaitHandle.WaitOne(timeout);
        }
    }
}
