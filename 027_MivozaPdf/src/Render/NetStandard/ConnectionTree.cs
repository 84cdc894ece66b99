namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Vertex list creation for anti-aliased rastarization.
    /// </summary>
    internal class ConnectionTree
    {
        // Head of vertex list.
        private ToolbarResolver address;

        // End of vertex list.
        private ToolbarResolver previousAddress;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionTree"/> class.
        /// </summary>
        internal ConnectionTree()
        {
            this.AddDialog();
        }
        /// <summary>
        /// Add point to the list.
        /// </summary>
        /// <param name="address">X position of a point.</param>
        /// <param name="previousAddress">Y position of a point.</param>
        /// <param name="outputMap">Initial cover value.</param>
        /// <param name="containerSet">Initial area value.</param>
        /// <returns><see cref="ToolbarResolver"/> class instance.</returns>
        internal ToolbarResolver ListMemory(int address, int previousAddress, int outputMap, int containerSet)
        {
            // Reuse Points in list.
            ToolbarResolver vertexTimestamp = this.previousAddress.parentContainer;

            // Reuse Points from the list or create new one.
            if (vertexTimestamp == null)
            {
                // The pool is used up, so a new node is allocated and linked after the tail; it
                // can then be reused after the next CloseBitmap.
                vertexTimestamp = new ToolbarResolver(address, previousAddress, outputMap, containerSet);
                this.previousAddress.parentContainer = vertexTimestamp;
            }
            else
            {
                // Update point in list.
                vertexTimestamp.address = address;
                vertexTimestamp.previousAddress = previousAddress;
                vertexTimestamp.outputMap = outputMap;
                vertexTimestamp.containerSet = containerSet;
                // Clearing both links is required: RebuildPath makes a cell the head of a row list
                // without resetting its row link.
                vertexTimestamp.variableEnabled = null;
                vertexTimestamp.idHandle = null;
            }

            // Update the end of the list.
            this.previousAddress = this.previousAddress.parentContainer;
            return vertexTimestamp;
        }

        internal void CloseBitmap()
        {
            // Rewinds the tail to the head, so later ListMemory calls reuse existing nodes and
            // overwrite cells handed out earlier.
            previousAddress = address;
        }

        internal void AddDialog()
        {
            // Drops the whole pool and starts from a new sentinel at (32767, 32767) with zero
            // cover and area.
            address = previousAddress = new ToolbarResolver(32767, 32767, 0, 0);
        }
    }
}
