/*
 * A patient status view exposes its images and labels for outside code to update, and raises
 * static events when the patient, sound or alarm image is pressed. Because the events are static,
 * every subscriber hears presses from every cntPatient instance, with that instance as sender.
 */
using System;

using Cyrinor.controls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrinor.controls
{
    public partial class cntPatient : ContentView
    {
        public cntPatient()
        {
            InitializeComponent();
        }
        public  Image imgBatteryPercentage { get { return _imgBatteryPercentage; } }
        public  Image imgLeadFail { get { return _imgLeadFail; } }
        public  Image imgPatient { get { return _imgPatient; } }
        public  Image imgAlarm { get { return _imgAlarm; } }
        public  Image imgHeart { get { return _imgHeart; } }
        public  Image imgBlueTooth { get { return _imgBlueTooth; } }
        public  Image imgSound { get { return _imgSound; } }
        public  Label lblMessage { get { return _lblMessage; } }
        public Label lblHeart { get { return _lblHeart; } }
        public Label lblLinkCounter { get { return _lblLinkCounter; } }
        /// <summary>
        /// A handler must be subscribed before any press, since each press handler calls Invoke
        /// directly on its event.
        /// </summary>
        public static event EventHandler IDEvent;
        public static event EventHandler SOUNDEvent;
        public static event EventHandler ALARMEvent;
        public Image imgLinkCounter { get { return _imgLinkCounter; } }
        public Label lblPatient { get { return _lblPatient; } }

        void imgPatient_MouseDown(object sender, EventArgs e)
        {
            // Forwards the original event arguments, whereas the sound and alarm handlers send
            // fresh EventArgs.
            IDEvent.Invoke(this, e);
        }

        public void imgSound_MouseDown(object sender, EventArgs e)
        {
            SOUNDEvent.Invoke(this, new EventArgs());
        }

        public void imgAlarm_MouseDown(object sender, EventArgs e)
        {
            ALARMEvent.Invoke(this, new EventArgs());
        }

        public void PrintCounter(short counter)
        {
           
        }



    }
}
