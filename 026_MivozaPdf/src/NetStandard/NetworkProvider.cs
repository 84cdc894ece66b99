namespace Mivoza.Pdf.NetStandard
{
    internal class NetworkProvider
    {
        private int address;
        private int previousAddress;
        private int outputMap;
        private int containerSet;
        private int variableEnabled;
        private int parentContainer;
        private int idHandle;
        private int parentWindow;

        /// <summary>
        /// Values are stored as given; no range checks, so derived properties can go negative or
        /// divide by zero.
        /// </summary>
        internal NetworkProvider(int address, int previousAddress, int outputMap, int containerSet, int variableEnabled,
            int parentContainer, int idHandle, int parentWindow)
        {
            this.address = address;
            this.previousAddress = previousAddress;
            this.outputMap = outputMap;
            this.containerSet = containerSet;
            this.variableEnabled = variableEnabled;
            this.parentContainer = parentContainer;
            this.idHandle = idHandle;
            this.parentWindow = parentWindow;
        }

        internal int CloseAspect { get { return address; } }
        internal int ExitActivity { get { return previousAddress; } }
        /// <summary>
        /// Strips two units of containerSet from address, then counts whole containerSet steps;
        /// e.g. address 30, containerSet 4 gives (30 - 8) / 4 = 5. Integer division drops any
        /// remainder, and containerSet of zero throws.
        /// </summary>
        internal int UpdateAction { get { return (address - (2 * containerSet)) / containerSet; } }
        /// <summary>
        /// Same rule as UpdateAction, applied to previousAddress and outputMap; outputMap must be
        /// non-zero.
        /// </summary>
        internal int SelectActivity { get { return (previousAddress - (2 * outputMap)) / outputMap; } }
        internal int OrderStream { get { return outputMap; } }
        internal int FreeSelection { get { return containerSet; } }
        /// <summary>
        /// Rounds down to a multiple of containerSet, so it can be smaller than address minus the
        /// two units: 5 * 4 = 20, not 22.
        /// </summary>
        internal int EditProcess { get { return UpdateAction * containerSet; } }
        internal int ProcessSymbol { get { return SelectActivity * outputMap; } }
        internal int BuildNetwork { get { return variableEnabled; } }
        internal int SortQueue { get { return parentContainer; } }
        internal int JoinEmulator { get { return idHandle; } }
        internal int ExitServer { get { return parentWindow; } }
    }
}
