using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Three 32-bit values; the third is the offset of the subtable that follows.
    /// </summary>
    internal class SolutionAttribute : OtfTable
    {
        private uint pathToken;
        private uint nextColor;
        private uint childKeywords;
        private ActionHelper wrapperMap;

        internal SolutionAttribute()
        {
        }

        internal uint ClearDomain
        {
            get => this.pathToken;
            set => this.pathToken = value;
        }

        internal uint EditTextFile
        {
            get => this.nextColor;
            set => this.nextColor = value;
        }

        internal uint ToggleVector
        {
            get => this.childKeywords;
            set => this.childKeywords = value;
        }

        internal ActionHelper ProcessResource
        {
            get => this.wrapperMap;
            set => this.wrapperMap = value;
        }

        internal static SolutionAttribute InsertServer(
          System.IO.Stream address,
          int previousAddress,
          long outputMap)
        {
            var instance = new SolutionAttribute();
            if (previousAddress > 0)
                instance.IsValid = address.Position + previousAddress <= address.Length;
            instance.pathToken = ReadUInt32(address, ref instance.isValid);
            instance.nextColor = ReadUInt32(address, ref instance.isValid);
            instance.childKeywords = ReadUInt32(address, ref instance.isValid);
            // After this seek the stream sits past the subtable, not after this record. The caller
            // must re-seek if it expects the stream to be back after the record.
            address.Seek(outputMap + (long)instance.childKeywords, System.IO.SeekOrigin.Begin);
            instance.wrapperMap = ActionHelper.Read(address, 0);
            return instance;
        }
    }
}
