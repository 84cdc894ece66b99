/*
 * Declares virtual blending entry points for four-channel buffers (int or byte pixels), gray,
 * gray-with-alpha and three-channel buffers, and a derived blender overrides the formats it
 * supports. Each format has one overload that reads a source buffer from sourceOffset and one that
 * takes a single int source value. Every overload also takes a destination offset, a count, and a
 * mask array with its own offset. Every overload here except the single-value BlendThreeChannel
 * throws NotSupportedException, and that one returns without writing.
 */
using System;

namespace Mivoza.Pdf.Render.NetStandard
{
    class Blender
    {
        /// <summary>
        /// A format that a subclass has not overridden fails at once with NotSupportedException
        /// instead of leaving the destination unchanged.
        /// </summary>
        internal virtual void BlendFourChannel(int[] destination, int destinationOffset, int count, int[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            throw new NotSupportedException();
        }

        internal virtual void BlendFourChannel(int[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
            throw new NotSupportedException();
        }

        internal virtual void BlendFourChannel(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            throw new NotSupportedException();
        }

        internal virtual void BlendFourChannel(byte[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
            throw new NotSupportedException();
        }

        internal virtual void BlendGray(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            throw new NotSupportedException();
        }

        internal virtual void BlendGray(byte[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
            throw new NotSupportedException();
        }

        internal virtual void BlendGrayAlpha(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            throw new NotSupportedException();
        }

        internal virtual void BlendGrayAlpha(byte[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
            throw new NotSupportedException();
        }

        internal virtual void BlendThreeChannel(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            throw new NotSupportedException();
        }

        internal virtual void BlendThreeChannel(byte[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
        }
    }
}
