using System;

namespace Cyrinor.views
{
    /// <summary>
    /// The answer of a yes/no question on the button bar: the event the question was asked for
    /// (the EVENTS value given to ChangeButton) and whether the answer was yes.
    /// </summary>
    public class DialogEventsArgs : EventArgs
    {
        public DialogEventsArgs(Enumeration.EVENTS events, bool answerYes)
        {
            Events = events;
            AnswerYes = answerYes;
        }

        public Enumeration.EVENTS Events { get; private set; }

        public bool AnswerYes { get; private set; }
    }
}
