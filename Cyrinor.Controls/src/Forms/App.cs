using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace Cyrinor.Forms
{
    /// <summary>
    /// The Xamarin.Forms application: its main page is the shell whose frames the activity fills
    /// with the screens.
    /// </summary>
    public class App : Application
    {
        public MainPage main { get; }

        public App()
        {
            main = new MainPage();
            MainPage = main;
        }
    }
}
