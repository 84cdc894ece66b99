/*
 * Builds a PageSecurityView as data context, forwards PIN checks to it, records the control's
 * first size there and hides the PIN label once the PIN box gets focus.
 */
using Cyrinor.views;
using System.Windows.Controls;

namespace Cyrinor.controls
{
    /// <summary>
    /// Logica di interazione per cntSecurity.xaml
    /// </summary>
    public partial class cntSecurity : UserControl
    {
        static PageSecurityView mySecurityView;
        public cntSecurity()
        {
            InitializeComponent();
            mySecurityView = new PageSecurityView(this);
            this.DataContext = mySecurityView;
        }

        public bool CheckPin()
        {
            return mySecurityView.CheckPin();
        }

        private void UserControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Records only the first non-empty size; later resizes are ignored, and nothing is
            // redrawn here.
            if (mySecurityView.mySize == System.Drawing.Size.Empty)
                mySecurityView.mySize = new System.Drawing.Size((int)e.NewSize.Width, (int)e.NewSize.Height);
        }

        private void TxtPin_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Nothing here shows the label again.
            lblPin.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
