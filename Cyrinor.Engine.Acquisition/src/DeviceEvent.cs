/*
 * Defines the event argument types used to report device and signal activity. These cover warning,
 * QRS and pacemaker flags with a millisecond time index, sample batches, arbitrary objects, typed
 * log messages, lost packets, connection status, battery level, button presses and electrode lead
 * information. Each type receives all its values in the constructor and keeps them in readonly
 * fields or privately set properties.
 */
using Cyrinor.HDplus.Manager.Sample;
using System;

namespace Cyrinor.Engine.Acquisition
{
    /// <summary>
    /// Base class for the flag-carrying arguments. IsTrue holds whatever flag the derived
    /// constructor passes, e.g. the warn state in WarningEventsArgs.
    /// </summary>
    public class BoolEventArgs : EventArgs
    {
        public readonly bool IsTrue;

        public BoolEventArgs(bool value)
        {
            IsTrue = value;
        }
    }
    public class WarningEventsArgs : BoolEventArgs
    {
        private readonly int _indexMs;

        /// <summary>
        /// Get warning event time index;
        /// </summary>
        public int IndexMs
        {
            get
            {
                return _indexMs;
            }
        }

        public WarningEventsArgs(bool warn, Int32 indexMs) : base(warn)
        {
            this._indexMs = indexMs;
        }
    }
    public class QrsEventArgs : BoolEventArgs
    {
        /// <summary>
        /// Get QRS Event time index;
        /// </summary>
        private readonly int _indexMs;

        public int IndexMs
        {
            get
            {
                return _indexMs;
            }
        }

        /// <summary>
        /// Has the same shape as WarningEventsArgs: the flag goes to the base class and indexMs is
        /// kept here.
        /// </summary>
        public QrsEventArgs(bool value, int indexMs) : base(value)
        {
            this._indexMs = indexMs;
        }
    }
    public class PaceMakerEventArgs : BoolEventArgs
    {
        /// <summary>
        /// Get PaceMaker Event time index;
        /// </summary>
        private readonly int _indexMs;

        public int IndexMs
        {
            get
            {
                return _indexMs;
            }
        }

        public PaceMakerEventArgs(bool value, int indexMs) : base(value)
        {
            this._indexMs = indexMs;
        }
    }
    public class SamplesEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the caller's array reference itself, so later changes to that array are visible to
        /// handlers.
        /// </summary>
        public readonly LeadSample[] Sample;
        public SamplesEventArgs(LeadSample[] sample)
        {
            Sample = sample;
        }
    }
    public class ObjectEventsArgs : EventArgs
    {
        /// <summary>
        /// The value can be read both through this public field and through Value.
        /// </summary>
        public readonly object _obj;

        /// <summary>
        /// Obj
        /// </summary>
        public object Value
        {
            get
            {
                return _obj;
            }
        }

        public ObjectEventsArgs(object obj)
        {
            this._obj = obj;
        }
    }
    /// <summary>
    /// Inherits Error, Cancelled and UserState from AsyncCompletedEventArgs, so a message can also
    /// carry the exception that produced it.
    /// </summary>
    public class MessageEventsArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        public enum TYPE : byte
        {
            Trace,
            Info,
            Warning,
            Error
        }

        readonly string _message = string.Empty;
        readonly TYPE _type = TYPE.Info;
        readonly int _indexMs;

        /// <summary>
        /// the Message 
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }
        }

        /// <summary>
        /// Gets type of message
        /// </summary>
        public TYPE Type
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// Gets time index;
        /// </summary>
        public int IndexMs
        {
            get
            {
                return _indexMs;
            }
        }

        public MessageEventsArgs(TYPE type, string message, Exception error, bool cancelled, object userStat, int indexMs) : base(error, cancelled, userStat)
        {
            this._type = type;
            this._message = message;
            this._indexMs = indexMs;
        }
    }
    /// <summary>
    /// Reports a packet problem with a numeric value and a time index. Error distinguishes an
    /// informational removal (ERROR) from a critical loss (LOST).
    /// </summary>
    public class LostEventArgs : EventArgs
    {
        public enum TYPE : byte
        {
            /// <summary>
            /// Only info remove package is lost
            /// </summary>
            ERROR,
            /// <summary>
            /// Critical Error package is lost
            /// </summary>
            LOST
        }

        private readonly int _value;
        private readonly TYPE _error;
        private readonly int _indexMs;

        /// <summary>
        /// value 
        /// </summary>
        public TYPE Error
        {
            get
            {
                return _error;
            }
        }

        /// <summary>
        /// value 
        /// </summary>
        public int Value
        {
            get
            {
                return _value;
            }
        }

        /// <summary>
        /// value 
        /// </summary>
        public int IndexMs
        {
            get
            {
                return _indexMs;
            }
        }

        public LostEventArgs(TYPE error, int value, int indexMs)
        {
            this._error = error;
            this._value = value;
            this._indexMs = indexMs;
        }
    }
    public class StatusEventsArgs : EventArgs
    {
        /// <summary>
        /// CONNET and OPEN take 0 and 1 by position, while CLOSE is fixed at 9. The values 2 to 8
        /// therefore have no named member, and a cast from such a byte succeeds but matches none of
        /// them.
        /// </summary>
        public enum STATUS : byte
        {
            /// <summary>
            /// Connessione e parametri confermati
            /// </summary>
            CONNET,
            /// <summary>
            /// Acquisizione dati abilitata
            /// </summary>
            OPEN,
            /// <summary>
            /// Close
            /// </summary>
            CLOSE = 9
        }

        private readonly STATUS _status;

        public STATUS Status
        {
            get
            {
                return _status;
            }
        }

        public StatusEventsArgs(STATUS status)
        {
            this._status = status;
        }
    }
    public class BatteryEventArgs : EventArgs
    {
        /// <summary>
        /// Stored as passed with no masking or range check, so any descriptor bits reach handlers
        /// unchanged.
        /// </summary>
        private readonly ushort _value;

        /// <summary>
        /// battery  value with a 2 bits descriptor far front
        /// </summary>
        public ushort Percentage
        {
            get
            {
                return _value;
            }
        }

        public BatteryEventArgs(ushort percentage)
        {
            this._value = percentage;
        }
    }
    public class ButtonEventArgs : EventArgs
    {
        /// <summary>
        /// The members are distinct powers of two, so several buttons can be combined with |. For
        /// example, LEFT | UP is 10, and NONE (0) means no button is pressed.
        /// </summary>
        public enum BUTTON : byte
        {
            NONE = 0,
            CENTER = 1,
            LEFT = 2,
            RIGHT = 4,
            UP = 8,
            DOWN = 16
        }

        private readonly BUTTON _button;

        public BUTTON Button
        {
            get
            {
                return _button;
            }
        }

        public ButtonEventArgs(BUTTON button)
        {
            this._button = button;
        }
    }
    public class LeadInfoEventArgs : EventArgs
    {
        /// <summary>
        /// Get electrode leadInfo;
        /// </summary>
        public LEAD_INFO LeadInfo { get; private set; }

        private readonly int _indexMs;

        /// <summary>
        /// Get index in milliseconds;
        /// </summary>
        public int IndexMs
        {
            get
            {
                return _indexMs;
            }
        }

        /// <summary>
        /// Takes indexMs before leadInfo, the reverse of the other time-indexed arguments here.
        /// </summary>
        public LeadInfoEventArgs(int indexMs, LEAD_INFO leadInfo)
        {
            this.LeadInfo = leadInfo;
            this._indexMs = indexMs;
        }
    }
}
