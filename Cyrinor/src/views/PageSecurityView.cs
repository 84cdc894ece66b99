using Cyrinor.controls;
using Xamarin.Forms;

namespace Cyrinor.views
{
    /// <summary>
    /// The PIN question asked before the settings open when security is on (SettingsCore.Security).
    /// </summary>
    public class PageSecurityView : ContentView
    {
        private static cntSecurity myCntSecurity = null;

        public System.Drawing.Size mySize = new System.Drawing.Size(0, 0);

        public PageSecurityView(cntSecurity control)
        {
            myCntSecurity = control;
            myCntSecurity.txtPin.Placeholder = Cyrinor.Localization.ResourceLocalizer.LocalizeString("pagesettingsview.pin");
            myCntSecurity.txtPin.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Entry));
            myCntSecurity.txtPin.Behaviors.Add(new behavior.MaxLengthValidator { MaxLength = 4 });
            Content = myCntSecurity;
        }

        /// <summary>
        /// True when the PIN typed matches the stored one. The box is emptied for the next try.
        /// </summary>
        public bool CheckPin()
        {
            string pin = myCntSecurity.txtPin.Text ?? string.Empty;
            myCntSecurity.txtPin.Text = string.Empty;
            return pin == SettingsCore.Pin;
        }
    }
}
