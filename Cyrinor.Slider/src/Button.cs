namespace Cyrinor.uicontrols
{
    /// <summary>
    /// The button the screens place beside their fields; a Xamarin.Forms button.
    /// </summary>
    public class Button : Xamarin.Forms.Button
    {
    }
}
