/*
 * Parses a record from a byte array by reading three values in sequence at 4-byte steps, then
 * copying a payload whose length is the third value minus one.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
    internal class MethodSet : PageCollection
    {
        internal byte[] namesMap;
        internal int outputMap;
        internal int userDataDisposed;
        internal int containerSet;

        protected internal MethodSet(int address, byte[] previousAddress, int outputMap, int containerSet) : base(address, previousAddress, outputMap, containerSet)
        {
            this.containerSet = FileQueue.ExtractSolution(previousAddress, outputMap);
            outputMap += 4;
            
            this.outputMap = FileQueue.ExtractSolution(previousAddress, outputMap);
            outputMap += 4;

            this.userDataDisposed = FileQueue.ExtractSolution(previousAddress, outputMap);
            outputMap += 4;

            // Rejects a length below 1 or a payload that runs past the array, using long
            // arithmetic to avoid int overflow. For example, with a 20-byte array and the offset
            // at 16, a length of 5 needs 4 bytes and fits exactly.
            if (this.userDataDisposed < 1 || (long)this.userDataDisposed - 1 > (long)previousAddress.Length - outputMap)
            {
                throw new ArgumentException("Record length exceeds the available data.", nameof(previousAddress));
            }

            this.namesMap = new byte[this.userDataDisposed - 1];
            Array.Copy(previousAddress, outputMap, namesMap, 0, this.userDataDisposed - 1);
        }
    }
}
