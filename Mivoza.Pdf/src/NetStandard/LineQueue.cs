/*
 * Base type for an object built either from one ToolbarContext or from three ToolbarContext values
 * paired index by index with three VectorManager values. The static UpdateAction overloads create
 * the matching shape through DockingPaneType or MenuQueue, and subclasses supply ExitActivity.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
    internal abstract class LineQueue
    {
        internal const int address = 0;
        internal const int previousAddress = 1;
        /// <summary>
        /// These static readonly indices select slots in the arrays; containerSet keeps the
        /// default value of 0.
        /// </summary>
        internal static readonly int outputMap = 2;
        internal static readonly int containerSet;
        internal static readonly int variableEnabled = 1;
        internal static readonly int parentContainer = 0;
        /// <summary>
        /// Null in the single-value form; otherwise it holds three entries that line up by index
        /// with parentUrl.
        /// </summary>
        internal VectorManager[] parentWindow;
        internal ToolbarContext[] parentUrl;

        internal abstract int ExitActivity
        {
            get;
        }

        /// <summary>
        /// Single-value form: parentUrl gets one slot, filled at index containerSet, which is 0.
        /// </summary>
        protected internal LineQueue(ToolbarContext address)
        {
            this.parentUrl = new ToolbarContext[1];
            this.parentWindow = null;
            this.parentUrl[LineQueue.containerSet] = address;
        }

        /// <summary>
        /// The three pairs land at indices 0, 1 and 2 through parentContainer, variableEnabled and
        /// outputMap, so parentUrl[i] and parentWindow[i] belong together.
        /// </summary>
        protected internal LineQueue(ToolbarContext address, ToolbarContext previousAddress, ToolbarContext outputMap, VectorManager containerSet, VectorManager variableEnabled, VectorManager parentContainer)
        {
            this.parentUrl = new ToolbarContext[3];
            this.parentWindow = new VectorManager[3];
            this.parentUrl[LineQueue.parentContainer] = address;
            this.parentUrl[LineQueue.variableEnabled] = previousAddress;
            this.parentUrl[LineQueue.outputMap] = outputMap;
            this.parentWindow[LineQueue.parentContainer] = containerSet;
            this.parentWindow[LineQueue.variableEnabled] = variableEnabled;
            this.parentWindow[LineQueue.outputMap] = parentContainer;
        }

        /// <summary>
        /// Holds the platform line separator, "\r\n" on Windows and "\n" elsewhere.
        /// </summary>
        internal static readonly string idHandle = Environment.NewLine;

        internal static LineQueue UpdateAction(ToolbarContext address, ToolbarContext previousAddress, ToolbarContext outputMap, VectorManager containerSet, VectorManager variableEnabled, VectorManager parentContainer)
        {
            return DockingPaneType.UpdateAction(address, previousAddress, outputMap, containerSet, variableEnabled, parentContainer);
        }

        internal static LineQueue UpdateAction(ToolbarContext address)
        {
            return MenuQueue.UpdateAction(address);
        }
    }
}
