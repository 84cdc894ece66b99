/*
 * Describes a named alarm that fires once or repeatedly, with an index, a callback that takes one
 * object argument, and the argument to pass to it. A parameterless callback is wrapped so that
 * both kinds of callback are exposed through the same ActionObj property.
 */
using System;

namespace Cyrinor.Engine.Acquisition
{
    public class Alarm
    {

        public enum TYPE : byte
        {
            ONETIME, REPEAT
        }




        # region <<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<< Properties >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>

        private TYPE _type;
        private int _index;
        private Action<object> _action;
        private object _parameter;


        public string Name
        {
            get
            {
                return _name;
            }
        }

        public TYPE Type
        {
            get
            {
                return _type;
            }
        }
        public int Index
        {
            get
            {
                return _index;
            }
        }

        public Action<object> ActionObj
        {
            get
            {
                return _action;
            }
        }

        public object Parameter
        {
            get
            {
                return _parameter;
            }
        }
        # endregion Properties


        string _name = string.Empty;


        /// <summary>
        /// Casting null to Action selects the Action overload, and Convert then returns null, so
        /// ActionObj is null for alarms built this way.
        /// </summary>
        public Alarm(TYPE type, int index) : this(string.Empty, type, index, (Action)null, null)
        {
        }



        public Alarm(string name, TYPE type, int index, Action<object> action, object parameter)
        {
            _name = name;
            _type = type;
            _index = index;

            _action = action;
            _parameter = parameter;
        }
        public Alarm(string name, TYPE type, int index, Action action, object parameter)
        {
            _name = name;
            _type = type;
            _index = index;

            _action = Convert(action);
            _parameter = parameter;
        }

        /// <summary>
        /// The wrapper casts its object argument to T before calling the typed callback, so an
        /// argument of any other type makes the cast throw InvalidCastException.
        /// </summary>
        Action<object> Convert<T>(Action<T> myActionT)
        {
            if (myActionT == null) return null;
            else return new Action<object>(o => myActionT((T)o));
        }
        /// <summary>
        /// The wrapper ignores its argument. A null callback stays null instead of becoming a
        /// wrapper that would fail when invoked.
        /// </summary>
        Action<object> Convert(Action myActionT)
        {
            if (myActionT == null) return null;
            else return new Action<object>(o => myActionT());
        }



        private delegate void DisplayMessage<T>(T message); //Define a delegate type

    }
}
