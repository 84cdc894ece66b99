using Xamarin.Forms;

namespace Cyrinor.uicontrols
{
    /// <summary>
    /// A Xamarin.Forms label that also carries the Content and Tag of the desktop label the
    /// screens were written against: Content is what it shows, Tag a value kept for the caller.
    /// </summary>
    public class Label : Xamarin.Forms.Label
    {
        private object content;

        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                Text = value?.ToString();
            }
        }

        public object Tag { get; set; }
    }
}
