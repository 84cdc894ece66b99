using System;

namespace Cyrinor
{
    /// <summary>
    /// Result of a recorder search, raised by SearchHDplus.OnSearchEvent.
    /// </summary>
    public class ReturnCodeEventsArgs : EventArgs
    {
        public ReturnCodeEventsArgs(SearchHDplus.RETURN_CODE returnCode)
        {
            ReturnCode = returnCode;
        }

        public SearchHDplus.RETURN_CODE ReturnCode { get; private set; }
    }

    /// <summary>
    /// A message for the user from a recorder search, raised by SearchHDplus.OnMessageEvent.
    /// </summary>
    public class MessageEventsArgs : EventArgs
    {
        public MessageEventsArgs(Enumeration.LOG_LEVEL level, string message)
        {
            Level = level;
            Message = message;
        }

        public Enumeration.LOG_LEVEL Level { get; private set; }
        public string Message { get; private set; }
    }
}
