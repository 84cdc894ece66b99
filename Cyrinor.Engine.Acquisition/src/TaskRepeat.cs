/*
 * Runs one action repeatedly on a long-running task, waiting a poll interval before each call,
 * until the caller's cancellation source is cancelled. The state is static, so only one repetition
 * is tracked at a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cyrinor.Engine.Acquisition
{
    internal class TaskRepeat
    {
        private static CancellationTokenSource _tokenSource;
        private static Task _task;

        public static void Stop()
        {
            _tokenSource?.Cancel();
        }

        public static bool IsRunning { get; private set; }

        public static void Start(TimeSpan pollInterval, Action action, CancellationTokenSource tokenSource)
        {
            // Starting while already running cancels the current loop and then throws, so a second
            // Start does not quietly replace the first.
            if (IsRunning)
            {
                Stop();
                throw new ApplicationException("already start");
            }

            // Setting IsRunning before the task is queued makes an immediate second Start throw
            // even if the loop has not begun yet.
            IsRunning = true;
            _tokenSource = tokenSource;
            _task = Task.Factory.StartNew(
                () =>
                {
                    try
                    {
                    while (true)
                    {
                        // The wait comes before the action, so the first call happens one
                        // pollInterval after Start.
                        if (_tokenSource.Token.WaitCancellationRequested(pollInterval)) break;
                        action();
                    }
                    }
                    finally
                    {
                    // State is cleared whenever the loop exits, including when action throws.
                    IsRunning = false;
                    _tokenSource = null;
                    _task = null;
                    }
                }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }
    }
}
