/*
 * Gives the rendering surface types explicit values 0 to 10, with Unknown as 0, which is also the
 * default of this type.
 */
namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Represents PDF rendering surface types.
    /// </summary>
    public enum PdfRenderingSurfaceType
    {
        Unknown = 0,

        /// <summary>
        /// Each channel order has both an Int variant and a Byte variant, except RgbByte and
        /// BgrByte, which have no Int form.
        /// </summary>
        ArgbInt = 1,

        ArgbByte = 2,

        RgbaInt = 3,

        RgbaByte = 4,

        RgbByte = 5,

        BgraInt = 6,

        BgraByte = 7,

        BgrByte = 8,

        Gray8 = 9,

        BlackWhite = 10,
    }
}
