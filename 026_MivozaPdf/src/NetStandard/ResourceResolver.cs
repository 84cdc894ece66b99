using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Base for the five mapping formats; the format number in the shared header picks the
    /// subclass.
    /// </summary>
    internal class ResourceResolver : OtfTable
    {
        protected TextFileCollection rootCaption;

        internal ResourceResolver()
        {
        }

        internal TextFileCollection OpenWindow => rootCaption;

        internal static ResourceResolver InsertServer(
          System.IO.Stream address,
          uint previousAddress)
        {
            // Any format number other than 1 to 5 yields null, so callers must handle a missing
            // mapping.
            ResourceResolver resourceResolver = null;
            // Zero skips the length check here, because the header length is fixed.
            var instance = TextFileCollection.InsertServer(address, 0U);
            switch (instance.AddDatabase)
            {
                case 1:
                    resourceResolver = PaneToken.InsertServer(address, previousAddress);
                    break;
                case 2:
                    resourceResolver = ProjectLoader.InsertServer(address);
                    break;
                case 3:
                    resourceResolver = PathContext.InsertServer(address, previousAddress);
                    break;
                case 4:
                    resourceResolver = IndexSubtableFormat4.Read(address);
                    break;
                case 5:
                    resourceResolver = ProjectProvider.InsertServer(address);
                    break;
            }
            if (resourceResolver != null)
                resourceResolver.rootCaption = instance;
            return resourceResolver;
        }

        /// <summary>
        /// With no data, every glyph maps to offset 0.
        /// </summary>
        internal virtual uint ReplaceNetwork(ushort address, ushort previousAddress) => 0;
    }
}
