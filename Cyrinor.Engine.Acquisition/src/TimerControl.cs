using System;
using System.Timers;

namespace Cyrinor.Engine.Acquisition
{
    /// <summary>
    /// new TimerControl <see cref="System.Timers.Timer"/> with periodic callback means the callback will be called 
    /// when the elapsed time which is a lower bound for the next callback is reached.
    /// 
    /// </summary>
    internal class TimerControl : System.Timers.Timer
    {
        /// <summary>
        /// autoStart is ignored and the timer always starts. With autoReset false it fires only
        /// once.
        /// </summary>
        public TimerControl(Action<Object, ElapsedEventArgs> callBack, ushort timerThreshold, bool autoStart = true, bool autoReset = false) : base(timerThreshold)
        {
            AutoReset = autoReset;
            Elapsed += new ElapsedEventHandler(callBack);

            Start();
        }

    }
}
