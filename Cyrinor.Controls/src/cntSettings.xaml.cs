/*
 * Exposes three grids created by InitializeComponent, each with a setter that only repoints its
 * field and leaves the displayed layout unchanged.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrinor.controls
{    
    public partial class cntSettings : ContentView
    {
        public cntSettings()
        {
            InitializeComponent();
        }

        public Grid myGrid { get { return _myGrid; } set { _myGrid = value; } }
        public Grid myGridButtons { get { return _myGridButtons; } set { _myGridButtons = value; } }
        public Grid Main { get { return _main; } set { _main = value; } }

    }
}
