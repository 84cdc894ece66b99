/*
 * Declares an internal enumeration of five members named only by position, Step0 through Step4;
 * none is assigned a value, so they take 0 to 4 in declaration order.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    using System.Diagnostics.CodeAnalysis;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Rendering;
    using Mivoza.Pdf.Rendering.Core;

    internal enum FiveStepState
    {
        /// <summary>
        /// Step0 is 0, the value a field of this type holds before anything is assigned.
        /// </summary>
        Step0,

        Step1,

        Step2,

        Step3,

        Step4,
    }
}
