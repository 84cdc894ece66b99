/*
 * Holds a left and top offset as a pair of mutable float values.
 */
namespace Cyrinor.controls
{
    public struct EllipseStartPosition
    {
        public float Left { get; set; }

        public float Top { get; set; }
    }
}
