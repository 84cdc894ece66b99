using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(Cyrinor.Forms.RendererResolver))]

namespace Cyrinor.Forms
{
    /// <summary>
    /// The Android platform's IRendererResolver: an element has a renderer while the platform shows it.
    /// </summary>
    public class RendererResolver : Interface.IRendererResolver
    {
        public bool HasRenderer(Element element)
        {
            return element is VisualElement view && Platform.GetRenderer(view) != null;
        }
    }
}
