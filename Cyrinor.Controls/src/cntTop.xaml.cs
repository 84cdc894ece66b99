/*
 * Exposes the _lblMessage label created by InitializeComponent as the read-only lblMessage
 * property.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrinor.controls
{    
    public partial class cntTop : ContentView
    {
        public cntTop()
        {
            InitializeComponent();
        }

        public Label lblMessage { get { return _lblMessage; } }
    }
}
