/*
 * Hosts the settings user control, whose logic lives in a PageSettingsView. The constructor builds
 * that view, binds it as the data context and keeps it in a static field that all instances share.
 * License refresh and button changes are forwarded to the view.
 */
namespace Cyrinor.controls
{
    using Cyrinor.views;
    using System.Windows;
    using System.Windows.Controls;

    public partial class cntSettings : UserControl
    {
        private static PageSettingsView myPageSettingsView;

        public cntSettings()
        {
            this.InitializeComponent();
            myPageSettingsView = new PageSettingsView(this);
            DataContext = myPageSettingsView;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A size of (0, 0) equals Size.Empty, so only the first size change records the
            // control's size. Change() then runs its layout with that size.
            if (myPageSettingsView.mySize == new System.Drawing.Size(0, 0))
            {
                System.Drawing.Size mSize = new System.Drawing.Size((int)e.NewSize.Width, (int)e.NewSize.Height);
                myPageSettingsView.mySize = mSize;
                myPageSettingsView.Change();
            }
        }

        /// <summary>
        /// Refresh License Button
        /// </summary>
        public void RefreshLicense()
        {
            myPageSettingsView.RefreshLicense();
        }

        /// <summary>
        /// Change current SETTINGS_BUTTON
        /// </summary>
        /// <param name="view"></param>
        public void Change(Enumeration.SETTINGS_BUTTON view)
        {
            myPageSettingsView.Change(view);
        }
    }
}
