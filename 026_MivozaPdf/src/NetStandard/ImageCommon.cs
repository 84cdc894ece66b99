namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// One symbol's entry: its character, its numeric value for checksums, and its run widths in
    /// modules.
    /// </summary>
    internal class DiskAttribute
    {
        protected char address;
        protected int previousAddress;
        protected byte[] outputMap;

        internal DiskAttribute()
        {

        }

        internal DiskAttribute(char address, int previousAddress, params byte[] outputMap)
        {
            this.address = address;
            this.previousAddress = previousAddress;
            this.outputMap = outputMap;
        }

        internal char AddDialog
        {
            get { return this.address; }
            set { this.address = value; }
        }

        internal int CloneBuilder
        {
            get { return this.previousAddress; }
            set { this.previousAddress = value; }
        }

        internal byte[] BatchBuildClient
        {
            get { return this.outputMap; }
            set { this.outputMap = value; }
        }

        /// <summary>
        /// Width in modules. With ratio 1 the runs are summed. Otherwise every run over 1 counts as
        /// widthRatio, e.g. {1,2,1} at ratio 3 gives 5.
        /// </summary>
        internal virtual double CloseBitmap(double widthRatio)
        {
            double result = 0.0;
            double width = 1;

            if (this.outputMap != null)
            {
                if (widthRatio == 1)
                {
                    for (int i = 0; i < this.outputMap.Length; i++)
                    {
                        result += this.outputMap[i];
                    }
                }
                else
                {
                    for (int i = 0; i < this.outputMap.Length; i++)
                    {
                        if (this.outputMap[i] > 0x1)
                        {
                            result += widthRatio * width;
                        }
                        else
                        {
                            result += width;
                        }
                    }
                }
            }
            return result;
        }
    }

    internal class ConnectionHelper : DiskAttribute
    {
        internal ConnectionHelper()
        {

        }

        internal ConnectionHelper(char address, int previousAddress, byte[] outputMap) :
            base(address, previousAddress, outputMap)
        {

        }

        /// <summary>
        /// Ignores the stored widths and counts every run as one module wide: 2·length−1, e.g. 4
        /// entries give 7.
        /// </summary>
        internal override double CloseBitmap(double widthRatio)
        {
            double result = 0;

            if (outputMap != null)
            {
                result = 2 * this.outputMap.Length - 1;
            }
            return result;
        }
    }
}
