using Xamarin.Forms;

namespace Cyrinor.Forms
{
    /// <summary>
    /// The shell: a grid with the top bar (row 0), the centre and the right-hand button bar (row 1),
    /// the bottom bar (row 2) and a pop-up frame over all of them.
    /// </summary>
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
