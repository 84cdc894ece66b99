namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Holds eight byte values set once by the constructor and read back through get-only
    /// properties; nothing in the class writes a field afterward, so an instance cannot change
    /// after construction.
    /// </summary>
    internal class TemplateInvoker
    {
        /// <param name="address">address value</param>
        /// <param name="previousAddress">previous address value</param>
        /// <param name="outputMap">output map value</param>
        /// <param name="containerSet">container set value</param>
        /// <param name="variableEnabled">variable enabled value</param>
        /// <param name="parentContainer">parent container value</param>
        /// <param name="idHandle">id handle value</param>
        /// <param name="parentWindow">parent window value</param>
        public TemplateInvoker(byte address, byte previousAddress, byte outputMap, byte containerSet, byte variableEnabled, byte parentContainer, byte idHandle, byte parentWindow)
        {
            this.address = previousAddress;
            this.previousAddress = address;
            this.outputMap = outputMap;
            this.containerSet = containerSet;
            this.variableEnabled = variableEnabled;
            this.parentContainer = parentContainer;
            this.idHandle = idHandle;
            this.parentWindow = parentWindow;
        }

        /// <summary>
        /// Each property below returns one of these fields unchanged, except UpdateAction, which
        /// combines three of them.
        /// </summary>
        private byte address;
        private byte previousAddress;
        private byte outputMap;
        private byte containerSet;
        private byte variableEnabled;
        private byte parentContainer;
        private byte idHandle;
        private byte parentWindow;

        public byte CloseAspect
        {
            get
            {
                return address;
            }
        }

        public byte ExitActivity
        {
            get
            {
                return previousAddress;
            }
        }

        public byte UpdateAction
        {
            get
            {
                // The product and subtraction run in int, and in the default unchecked context the
                // cast keeps only the low eight bits: with address 20, previousAddress 15 and
                // outputMap 4, 300 minus 4 is 296, which becomes 40; with both factors 0 and
                // outputMap 5, -5 becomes 251. Under checked arithmetic the cast would throw
                // OverflowException instead.
                return (byte)(address * previousAddress - outputMap);
            }
        }

        public byte SelectActivity
        {
            get
            {
                return outputMap;
            }
        }

        public byte OrderStream
        {
            get
            {
                return containerSet;
            }
        }

        public byte FreeSelection
        {
            get
            {
                return variableEnabled;
            }
        }

        public byte EditProcess
        {
            get
            {
                return parentContainer;
            }
        }

        public byte ProcessSymbol
        {
            get
            {
                return idHandle;
            }
        }

        public byte BuildNetwork
        {
            get
            {
                // BuildNetwork returns the constructor's parentWindow argument as stored.
                return parentWindow;
            }
        }
    }
}
