
/*
 * Exposes the security view's grid and PIN entry created by InitializeComponent; the PIN entry's
 * setter only repoints the field, not the on-screen Entry.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrinor.controls
{    
    public partial class cntSecurity : ContentView
    {
        public cntSecurity()
        {
            InitializeComponent();
        }
        public Grid myGrid { get { return _myGrid; } }
        public Entry txtPin
        {
            get { return _txtPin; }
            set { _txtPin = value; }
        }
    }
}
