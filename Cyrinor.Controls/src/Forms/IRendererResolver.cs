using Xamarin.Forms;

namespace Cyrinor.Forms.Interface
{
    /// <summary>
    /// Tells whether the platform has a native renderer for an element; each platform project
    /// registers one implementation in the DependencyService.
    /// </summary>
    public interface IRendererResolver
    {
        bool HasRenderer(Element element);
    }
}
