namespace Cyrinor.controls
{
    using Cyrinor.views;
    using System;
    using Xamarin.Forms;

    public partial class cntPopUp : ContentView
    {
        /// <summary>
        /// The view that shows this control (it takes the control as its Content).
        /// </summary>
        private PagePopUpView myView { get { return (PagePopUpView)Parent; } }

        public cntPopUp()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Set app Logging message
        /// </summary>
        /// <param name="type">Log level</param>
        /// <param name="message">Log message</param>
        /// <param name="autoHide">Auto hide popup</param>
        /// <param name="confirm">Show button To hide popup</param>
        /// <returns>CancelToken</returns>
        public string SetMessage(Enumeration.LOG_LEVEL type, string message, bool autoHide, bool confirm)
        {
            // Returns the token that RemMessage later takes to remove exactly this message.
            return myView.SetMessage(type, message, autoHide, confirm);
        }

        private void btnMessage_Click(object sender, EventArgs e)
        {
            myView.btnMessage_Click(sender, e);
        }

        /// <summary>
        /// Execute Fade
        /// </summary>
        /// <returns></returns>
        public bool ShowMessage()
        {
            return myView.ShowMessage();
        }

        /// <summary>
        /// Current message to show
        /// </summary>
        public PagePopUpView.MESSAGE Message
        {
            get { return myView.Message; }
            set { myView.Message = value; }
        }

        /// <summary>
        /// Auto hide Before new Message
        /// </summary>
        public Boolean AutoHide
        {
            get { return myView.AutoHide; }
            set { myView.AutoHide = value; }
        }

        /// <summary>
        /// Remove Message
        /// </summary>
        public bool RemMessage(string CancelToken)
        {
            return myView.RemMessage(CancelToken);
        }

        public bool RemMessage()
        {
            // An empty token is passed here rather than a specific message's token.
            return myView.RemMessage(string.Empty);
        }

        /// <summary>
        /// test presence
        /// </summary>
        public PagePopUpView.MESSAGE GetMessage()
        {
            return myView.GetMessage();
        }

        public Boolean Confirm
        {
            get { return myView.Confirm; }
            set { myView.Confirm = value; }
        }
    }
}
