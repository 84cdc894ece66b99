using Xamarin.Forms;

namespace Cyrinor.controls
{
    /// <summary>
    /// Bottom strip of the start screen: software details on the left, the logo in the middle and
    /// the copyright on the right (filled by PageBottomView).
    /// </summary>
    public partial class cntBottom : ContentView
    {
        public cntBottom()
        {
            InitializeComponent();
        }
    }
}
