/*
 * Wraps a toggle control from the XAML layout: isChecked reads and writes its state, a gesture
 * handler flips it, and each change of the inner toggle is re-raised as SlideChange and then
 * Toggled.
 */
using System;
using Xamarin.Forms;

namespace Cyrinor.uicontrols
{
    public partial class viwSlider : ContentView
    {        
        public event EventHandler<ToggledEventArgs> SlideChange;
        public event EventHandler<ToggledEventArgs> Toggled;

        public viwSlider()
        {
            InitializeComponent();            

            // Setting isChecked and the gesture handler both change IsToggled, so this
            // subscription is how either one reaches the two events.
            myCheckBox.Toggled += MyCheckBox_Click;

        }

        public bool isChecked
        {
            get { return this.myCheckBox.IsToggled; }
            set { this.myCheckBox.IsToggled = value; }
        }

        /// <summary>
        /// A touch gesture flips the state directly.
        /// </summary>
        private void UserControl_ManipulationStarting(object sender, EventArgs e)
        {
            if (this.myCheckBox.IsToggled == true)
            {
                this.myCheckBox.IsToggled = false;
            }
            else
            {
                this.myCheckBox.IsToggled = true;
            }
        }        

        /// <summary>
        /// Forwards the inner button as sender, not this control.
        /// </summary>
        private void MyCheckBox_Click(object sender, ToggledEventArgs e)
        {
            if(SlideChange!= null)
                SlideChange(sender,e);
            // This runs after SlideChange, with this view as sender, so subscribers here can tell
            // which slider changed.
            Toggled?.Invoke(this, e);
        }
    }
}
