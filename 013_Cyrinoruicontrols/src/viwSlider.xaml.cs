using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Cyrinor.uicontrols
{
    public partial class viwSlider : UserControl
    {        
        public event RoutedEventHandler SlideChange;

        public viwSlider()
        {
            InitializeComponent();            

            myCheckBox.Click += new RoutedEventHandler(MyCheckBox_Click);

        }

        /// <summary>
        /// Nullable because ToggleButton supports a third, indeterminate state.
        /// </summary>
        public bool? isChecked
        {
            get { return this.myCheckBox.IsChecked; }
            set { this.myCheckBox.IsChecked = value; }
        }

        /// <summary>
        /// A touch gesture flips the state directly; setting IsChecked does not raise Click, so
        /// SlideChange is not fired for touch toggles.
        /// </summary>
        private void UserControl_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // A null (indeterminate) state counts as unchecked here and becomes true.
            if (this.myCheckBox.IsChecked == true)
            {
                this.myCheckBox.IsChecked = false;
            }
            else
            {
                this.myCheckBox.IsChecked = true;
            }
        }        

        /// <summary>
        /// Forwards the inner button as sender, not this control.
        /// </summary>
        private void MyCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if(SlideChange!= null)
                SlideChange(sender,e);
        }
    }
}
