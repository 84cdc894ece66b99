using Cyrinor.views;
using System.Windows.Controls;

namespace Cyrinor.controls
{
    /// <summary>
    /// Logica di interazione per cntCenter.xaml
    /// </summary>
    public partial class cntCenter : UserControl
    {
        /// <summary>
        /// Static field: a second cntCenter replaces the shared view model held here.
        /// </summary>
        static PageCenterView myCenter;
        public cntCenter()
        {
            InitializeComponent();
            myCenter = new PageCenterView(this);
            this.DataContext = myCenter;
        }
    }
}
