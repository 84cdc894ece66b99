namespace Mivoza.Pdf.Render.NetStandard
{
    // Vertex position point used by painter's algorithm computation.
    internal class ToolbarResolver
    {
        /// <summary>
        /// Cell x and y in whole pixels, then the cover and area accumulated for that cell.
        /// </summary>
        internal int address;
        internal int previousAddress;
        internal int outputMap;
        internal int containerSet;
        /// <summary>
        /// variableEnabled links one row's cells sorted by x, parentContainer links the reuse pool,
        /// and idHandle links committed cells in the order they were made.
        /// </summary>
        internal ToolbarResolver variableEnabled;
        internal ToolbarResolver parentContainer;
        internal ToolbarResolver idHandle;

        internal ToolbarResolver(int address, int previousAddress, int outputMap, int containerSet)
        {
            this.address = address;
            this.previousAddress = previousAddress;
            this.containerSet = containerSet;
            this.outputMap = outputMap;
        }

        internal void OpenEditor(int vertexX, int vertexY, int gradientX, int gradientY)
        {
            this.address = vertexX;
            this.previousAddress = vertexY;
            this.containerSet = gradientY;
            this.outputMap = gradientX;
        }

        internal void CloseAspect(int gradientX, int gradientY)
        {
            this.address = gradientX;
            this.previousAddress = gradientY;
        }

        internal void ExitActivity(int gradientX, int gradientY)
        {
            // Overwrites cover and area, whereas UpdateAction adds to them.
            this.containerSet = gradientY;
            this.outputMap = gradientX;
        }

        internal void UpdateAction(int gradientX, int gradientY)
        {
            this.containerSet += gradientY;
            this.outputMap += gradientX;
        }
    }
}
