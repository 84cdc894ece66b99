/*
 * Exposes the ImgBrush image created by InitializeComponent as the read-only imgBrush property.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrinor.controls
{
    public partial class cntCenter : ContentView
    {
        public cntCenter()
        {
            InitializeComponent();
        }

        public Image imgBrush { get { return ImgBrush; } }
    }

}
