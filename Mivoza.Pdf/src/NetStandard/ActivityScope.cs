/*
 * Reads an 8-byte record from a byte array at a given offset, giving the base class its start and
 * end offsets and filling fields from FileQueue.ExtractSolution.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class ActivityScope : PageCollection
    {
        internal int variableEnabled;
        internal int outputMap;
        internal int containerSet;

        /// <summary>
        /// The end offset passed to the base is the start plus 8, the width of the two values read
        /// at offsets 0 and 4.
        /// </summary>
        protected internal ActivityScope(int address, byte[] previousAddress, int outputMap) : base(address, previousAddress, outputMap, outputMap + 8)
        {
            this.containerSet = FileQueue.ExtractSolution(previousAddress, outputMap);
            this.outputMap = FileQueue.ExtractSolution(previousAddress, outputMap + 4);
            this.variableEnabled = FileQueue.ExtractSolution(previousAddress, outputMap + 4);
        }
    }
}
