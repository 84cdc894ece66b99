using Cyrinor.controls;
using Xamarin.Forms;

namespace Cyrinor.views
{
    /// <summary>
    /// definizione della pagina bottom
    /// </summary>
    public class PageBottomView : ContentView
    {
        #region Variabili private
        //custom control rappresentante la bottom view
        static private cntBottom myCntBottom;
        #endregion

        #region Minimum Constructor
        /// <summary>
        /// costruttore di default
        /// </summary>
        public PageBottomView(cntBottom control)
        {
            // Static, so the most recently constructed view's control is the one held.
            myCntBottom = control;
            // Appends to the existing label text only once, so constructing twice on the same control
            // does not repeat the details.
            if (!(myCntBottom.lblLeft.Text ?? string.Empty).EndsWith(SettingsCore.SoftwareDetails, System.StringComparison.Ordinal))
                myCntBottom.lblLeft.Text += SettingsCore.SoftwareDetails;
            myCntBottom.lblLeft.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Label));
            myCntBottom.myImage.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.TME20.ToString()];
            myCntBottom.lblRight.Text = SettingsCore.CompanyCopyright;
            myCntBottom.lblRight.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Label));
            Content = myCntBottom;
        }
        #endregion
    }

}
