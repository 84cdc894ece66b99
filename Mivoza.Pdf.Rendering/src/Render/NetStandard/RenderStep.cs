/*
 * Declares an internal enumeration of twenty-four positional members, Step0 through Step23; with
 * no explicit values they number 0 to 23, so reordering or inserting members changes the value of
 * every member after the change.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    using System.Diagnostics.CodeAnalysis;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Rendering;
    using Mivoza.Pdf.Rendering.Core;

    internal enum RenderStep
    {
        /// <summary>
        /// Step0 is 0, the default value of a RenderStep field.
        /// </summary>
        Step0,

        Step1,

        Step2,

        Step3,

        Step4,

        Step5,

        Step6,

        Step7,

        Step8,

        Step9,

        Step10,

        Step11,

        Step12,

        Step13,

        Step14,

        Step15,

        Step16,

        Step17,

        Step18,

        Step19,

        Step20,

        Step21,

        Step22,

        Step23,
    }
}
