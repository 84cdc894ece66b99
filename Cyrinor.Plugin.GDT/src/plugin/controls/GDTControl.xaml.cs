using Xamarin.Forms;

namespace Cyrinor.plugin.controls
{
    /// <summary>
    /// Settings view of the GDT plug-in: input folder, output folder or file, PDF name pattern and
    /// the PDF switch. GDTPlugin binds the fields and sets the labels.
    /// </summary>
    public partial class GDTControl : ContentView
    {
        public GDTControl()
        {
            InitializeComponent();
        }
    }
}
