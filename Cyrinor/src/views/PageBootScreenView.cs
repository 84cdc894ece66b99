using Cyrinor.controls;
using Xamarin.Forms;

namespace Cyrinor.views
{
    /// <summary>
    /// The boot screen, shown at start when SettingsCore.BootScreen is on: asks for the department
    /// id(s) of this session (a comma-separated list, checked by SettingsCore.SetDepartmentIdList
    /// when confirmed).
    /// </summary>
    public class PageBootScreenView : ContentView
    {
        private static cntBootScreen myCntBootScreen = null;

        public PageBootScreenView(cntBootScreen control)
        {
            myCntBootScreen = control;
            myCntBootScreen.lblDepartmentID.Text = Cyrinor.Localization.ResourceLocalizer.LocalizeString("pagesettingsview.department_id");
            myCntBootScreen.lblDepartmentID.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Label));
            myCntBootScreen.txtDepartmentID.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Entry));
            myCntBootScreen.txtDepartmentID.Text = SettingsCore.DepartmentId;
            Content = myCntBootScreen;
        }

        public Entry txtDepartmentID
        {
            get { return myCntBootScreen.txtDepartmentID; }
        }
    }
}
