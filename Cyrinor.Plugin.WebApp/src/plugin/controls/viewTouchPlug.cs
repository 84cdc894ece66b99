/*
 * A Xamarin.Forms content view whose layout is declared in paired XAML markup rather than built in
 * code.
 */
using Xamarin.Forms;

namespace Cyrinor.plugin.controls
{
    /// <summary>
    /// Intercation logic for viewTouchPlug
    /// </summary>
    public partial class viewTouchPlug : ContentView
    {
        #region CONSTANT DEFINATION
        const string CLASS_NAME = "TouchPlugWebApp";
        #endregion CONSTANT DEFINATION

        public viewTouchPlug()
        {
            // Loads the XAML layout; fields for any XAML-named elements stay null until this call
            // completes.
            InitializeComponent();
        }
    }
}
