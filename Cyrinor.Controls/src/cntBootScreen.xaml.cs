
/*
 * Exposes the boot screen's grid, department ID entry and label, created by InitializeComponent,
 * to code outside the view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrinor.controls
{
    public partial class cntBootScreen : ContentView
    {
        public cntBootScreen()
        {
            InitializeComponent();
        }

        public Grid myGrid { get { return _myGrid; } }

        public Entry txtDepartmentID
        {
            get { return _txtDepartmentID; }
            // Only repoints the field; the Entry already placed in the layout stays where it is.
            set { _txtDepartmentID = value; }
        }

        public Label lblDepartmentID
        {
            get { return _lblDepartmentID; }
            set { _lblDepartmentID = value; }
        }


    }
}
