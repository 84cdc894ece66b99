
/*
 * Exposes the dialog's grid, its physician, interpretation and overall labels, and its conclusion
 * editor and physician entry, all created by InitializeComponent; the labels are read-only, while
 * the two input fields have setters.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrinor.controls
{
    public partial class cntDialog : ContentView
    {
        public cntDialog()
        {
            InitializeComponent();
        }
        public Grid myGrid { get { return _myGrid; } }
        public Label lblPhysician { get { return _lblPhysician; } }
        public Label lblInterpretation { get { return _lblInterpretation; } }
        public Label lblOverall { get { return _lblOverall; } }
        public Editor txtConclusion 
        {
            get { return _txtConclusion; }
            // Assigning only changes the field, not the Editor already in the layout.
            set { _txtConclusion = value; }
        }
        public Entry txtPhysician
        {
            get { return _txtPhysician; }
            set { _txtPhysician = value; }
        }
    }
}
