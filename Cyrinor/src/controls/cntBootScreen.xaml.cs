/*
 * Builds a PageBootScreenView for this control and binds to it; the static field keeps only the
 * most recent instance's view.
 */
using Cyrinor.views;
using System.Windows.Controls;

namespace Cyrinor.controls
{
    /// <summary>
    /// Logica di interazione per cntBootScreen.xaml
    /// </summary>
    public partial class cntBootScreen : UserControl
    {
        static PageBootScreenView myView;
        public cntBootScreen()
        {
            InitializeComponent();
            myView = new PageBootScreenView(this);
            this.DataContext = myView;
        }
    }
}
