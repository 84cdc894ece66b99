using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinor.controls;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Cyrinor.views
{
    /// <summary>
    /// The message strip over the screen. Messages are queued by SetMessage and shown one at a time
    /// by ShowMessage, which the pop-up tick of MainFormView calls. A message that does not hide by
    /// itself stays until RemMessage takes it away; one that asks for confirmation keeps the strip
    /// (Confirm) until its button is pressed. The queue and the shown message are static, like the
    /// control, so every instance works on the same strip.
    /// </summary>
    public class PagePopUpView : ContentView
    {
        /// <summary>
        /// One message: its token (returned by SetMessage), level, text and how it leaves.
        /// </summary>
        public class MESSAGE
        {
            public string Token = string.Empty;
            public Enumeration.LOG_LEVEL Level = Enumeration.LOG_LEVEL.NONE;
            public string Text = string.Empty;
            public bool AutoHide = true;
            public bool Confirm = false;
        }

        private static cntPopUp myCntPopUp = null;
        private static readonly List<MESSAGE> myMessages = new List<MESSAGE>();
        private static MESSAGE myMessage = new MESSAGE();
        private static bool autoHide = true;
        private static bool confirm = false;

        /// <summary>
        /// Raised when the confirmation button of the shown message is pressed.
        /// </summary>
        public static event EventHandler TICKPOPUP_CLOSEEvent;

        public PagePopUpView(cntPopUp control)
        {
            myCntPopUp = control;
            myCntPopUp.btnMessage.Text = "OK";
            myCntPopUp.btnMessage.IsVisible = false;
            myCntPopUp.spinner.IsVisible = false;
            myCntPopUp.lblMessage.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Label));
            Content = myCntPopUp;
        }

        /// <summary>
        /// Queues a message and returns its token.
        /// </summary>
        public string SetMessage(Enumeration.LOG_LEVEL type, string message, bool autoHide, bool confirm)
        {
            MESSAGE newMessage = new MESSAGE
            {
                Token = Guid.NewGuid().ToString(),
                Level = type,
                Text = message,
                AutoHide = autoHide,
                Confirm = confirm
            };
            lock (myMessages)
            {
                myMessages.Add(newMessage);
            }
            return newMessage.Token;
        }

        /// <summary>
        /// Shows the next queued message; false when none is waiting.
        /// </summary>
        public bool ShowMessage()
        {
            lock (myMessages)
            {
                if (myMessages.Count == 0)
                {
                    return false;
                }
                myMessage = myMessages[0];
                myMessages.RemoveAt(0);
            }
            myCntPopUp.lblMessage.Text = myMessage.Text;
            myCntPopUp.imgMessage.Fill = new SolidColorBrush(LevelColor(myMessage.Level));
            myCntPopUp.spinner.IsVisible = myMessage.Level == Enumeration.LOG_LEVEL.WAIT;
            myCntPopUp.spinner.IsRunning = myMessage.Level == Enumeration.LOG_LEVEL.WAIT;
            myCntPopUp.btnMessage.IsVisible = myMessage.Confirm;
            AutoHide = myMessage.AutoHide;
            Confirm = myMessage.Confirm;
            return true;
        }

        private static Color LevelColor(Enumeration.LOG_LEVEL level)
        {
            switch (level)
            {
                case Enumeration.LOG_LEVEL.Warn: return Color.Orange;
                case Enumeration.LOG_LEVEL.Error: return Color.Red;
                case Enumeration.LOG_LEVEL.Fatal: return Color.DarkRed;
                case Enumeration.LOG_LEVEL.Wait: return Color.SteelBlue;
                default: return Color.Green;
            }
        }

        /// <summary>
        /// The message shown last.
        /// </summary>
        public MESSAGE Message
        {
            get { return myMessage; }
            set { myMessage = value; }
        }

        public bool AutoHide
        {
            get { return autoHide; }
            set { autoHide = value; }
        }

        public bool Confirm
        {
            get { return confirm; }
            set { confirm = value; }
        }

        /// <summary>
        /// Takes away the message of that token: a queued one is dropped, the shown one hides at the
        /// next tick. An empty token takes away the shown message.
        /// </summary>
        public bool RemMessage(string cancelToken)
        {
            lock (myMessages)
            {
                if (myMessages.RemoveAll(m => m.Token == cancelToken) > 0)
                {
                    return true;
                }
            }
            if (cancelToken == string.Empty || myMessage.Token == cancelToken)
            {
                myMessage.AutoHide = true;
                AutoHide = true;
                Confirm = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The next message waiting, or null.
        /// </summary>
        public MESSAGE GetMessage()
        {
            lock (myMessages)
            {
                return myMessages.FirstOrDefault();
            }
        }

        public void btnMessage_Click(object sender, EventArgs e)
        {
            myMessage.AutoHide = true;
            myCntPopUp.btnMessage.IsVisible = false;
            TICKPOPUP_CLOSEEvent?.Invoke(this, e);
        }
    }
}
