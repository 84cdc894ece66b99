using Cyrinor.controls;
using static Cyrinor.SettingsCore;

namespace Cyrinor.views
{
    /// <summary>
    /// Wraps the shared center control; each new page replaces the static reference, so every
    /// instance shows the same control.
    /// </summary>
    public class PageCenterView : Xamarin.Forms.ContentView
    {
        private static cntCenter myCntCenter = null;

        public PageCenterView(cntCenter control)
        {
            // Store a reference to the static Content once when the App starts-up.
            myCntCenter = control;
            // Because these Content are static, they will only be created the first
            // time the App is created. Later, other Pages will be created and passed 
            // this Content already initlized.
            myCntCenter.imgBrush.Source = (Xamarin.Forms.ImageSource)DContentRes[Enumeration.IMAGELIST.saturation_map.ToString()];
            // A view can have only one parent, so showing this control here takes it from any page
            // that held it before.
            Content = myCntCenter;
        }

    }
}
