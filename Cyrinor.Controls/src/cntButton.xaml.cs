/*
 * Exposes the grid and scroll view created by InitializeComponent as read-only properties for code
 * outside this view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrinor.controls
{    
    public partial class cntButton : ContentView
    {
        public cntButton()
        {
            InitializeComponent();
        }
        public Grid myGrid { get { return _myGrid; } }
        public ScrollView myScrollView { get { return _myScrollView; } }

    }
}
