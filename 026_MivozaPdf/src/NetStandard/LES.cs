using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class DatabaseStack : OtfChainingContextPositioning
    {
        private ImageSet[] category;
        private ImageSet[] logDisposed;
        private ImageSet[] messageLength;
        private ushort[] generatorEnabled;

        internal DatabaseStack()
        {}

        internal static DatabaseStack FindSolution(Stream address)
        {
            long start = address.Position;
            DatabaseStack lookup = new DatabaseStack();
            lookup.pathToken = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort backtrackCount = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort[] backtrackOffsets = new ushort[backtrackCount];
            OtfTable.DisposeMethod(address, backtrackOffsets, ref lookup.isValid);
            lookup.category = new ImageSet[backtrackCount];
            ushort inputCount = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort[] inputOffsets = new ushort[inputCount];
            OtfTable.DisposeMethod(address, inputOffsets, ref lookup.isValid);
            lookup.logDisposed = new ImageSet[inputCount];
            ushort lookaheadCount = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort[] lookaheadOffsets = new ushort[lookaheadCount];
            OtfTable.DisposeMethod(address, lookaheadOffsets, ref lookup.isValid);
            lookup.messageLength = new ImageSet[lookaheadCount];
            ushort recordCount = OtfTable.PublishDevice(address, ref lookup.isValid);
            lookup.generatorEnabled = new ushort[recordCount * 2];
            OtfTable.DisposeMethod(address, lookup.generatorEnabled, ref lookup.isValid);
            for (int i = 0; i < backtrackCount; i++)
            {
                if (backtrackOffsets[i] > 0)
                {
                    address.Seek(start + backtrackOffsets[i], SeekOrigin.Begin);
                    lookup.category[i] = ImageSet.InsertServer(address);
                }
            }

            for (int i = 0; i < inputCount; i++)
            {
                if (inputOffsets[i] > 0)
                {
                    address.Seek(start + inputOffsets[i], SeekOrigin.Begin);
                    lookup.logDisposed[i] = ImageSet.InsertServer(address);
                }
            }

            for (int i = 0; i < lookaheadCount; i++)
            {
                if (lookaheadOffsets[i] > 0)
                {
                    address.Seek(start + lookaheadOffsets[i], SeekOrigin.Begin);
                    lookup.messageLength[i] = ImageSet.InsertServer(address);
                }
            }

            return lookup;
        }

        public override string GetLookupName()
        {
            return "Chaining context lookup - format 3";
        }
    }

    internal class FunctionEventArgs : LineInvoker
    {
        protected ushort pathToken;
        SolutionTable lineCount;

        public FunctionEventArgs()
        {}

        internal ushort ClearDomain
        {
            get
            {
                return pathToken;
            }
            set
            {
                pathToken = value;
            }
        }

        internal SolutionTable InsertAssistant
        {
            get
            {
                return lineCount;
            }
            set
            {
                lineCount = value;
            }
        }

        internal static FunctionEventArgs InsertServer(
            Stream address, SolutionTable previousAddress)
        {
            long start = address.Position;
            FunctionEventArgs lookup = null;
            bool valid = true;
            ushort format = OtfTable.PublishDevice(address, ref valid);
            if (valid)
            {
                address.Seek(-2, SeekOrigin.Current);
                switch (format)
                {
                    case 1:
                        lookup = ProjectType.InsertStream(address);
                        break;

                    case 2:
                        lookup = ToolboxSettings.GeneratePage(address);
                        break;

                    case 3:
                        lookup = DatabaseOptions.FindSolution(address);
                        break;
                }
            }

            if (lookup != null)
            {
                lookup.lineCount = previousAddress;
            }

            return lookup;
        }

        public virtual string DisablePlugin()
        {
            return "Context lookup";
        }
    }
    //Subtable: 1
    internal class ProjectType : FunctionEventArgs
    {
        ImageSet childWindow;
        DriveSite[][] handlerSet;

        internal ProjectType()
        {}

        internal static ProjectType InsertStream(Stream address)
        {
            long start = address.Position;
            ProjectType lookup = new ProjectType();
            lookup.pathToken = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort coverageOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort ruleSetCount = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort[] ruleSetOffsets = new ushort[ruleSetCount];
            OtfTable.DisposeMethod(address, ruleSetOffsets, ref lookup.isValid);
            if (coverageOffset > 0)
            {
                address.Seek(start + coverageOffset, SeekOrigin.Begin);
                lookup.childWindow = ImageSet.InsertServer(address);
            }

            lookup.handlerSet = new DriveSite[ruleSetCount][];
            for (int i = 0; i < ruleSetCount; i++)
            {
                if (ruleSetOffsets[i] != 0)
                {
                    address.Seek(start + ruleSetOffsets[i], SeekOrigin.Begin);
                    ushort ruleCount = OtfTable.PublishDevice(address, ref lookup.isValid);
                    ushort[] ruleOffsets = new ushort[ruleCount];
                    OtfTable.DisposeMethod(address, ruleOffsets, ref lookup.isValid);
                    lookup.handlerSet[i] = new DriveSite[ruleCount];
                    for (int j = 0; j < ruleCount; j++)
                    {
                        address.Seek(start + ruleSetOffsets[i] + ruleOffsets[j], SeekOrigin.Begin);
                        lookup.handlerSet[i][j] = DriveSite.InsertServer(address);
                    }
                }
            }

            return lookup;
        }

        public override string DisablePlugin()
        {
            return "Context lookup - format 1";
        }
    }
    //Subtable: 2
    internal class ToolboxSettings : FunctionEventArgs
    {
        ImageSet childWindow;
        SolutionEditor wrapperToken;
        DriveSite[][] handlerSet;

        internal ToolboxSettings()
        {}

        internal static ToolboxSettings GeneratePage(Stream address)
        {
            long start = address.Position;
            ToolboxSettings lookup = new ToolboxSettings();
            lookup.pathToken = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort coverageOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort classDefOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort classSetCount = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort[] classSetOffsets = new ushort[classSetCount];
            OtfTable.DisposeMethod(address, classSetOffsets, ref lookup.isValid);
            if (coverageOffset > 0)
            {
                address.Seek(start + coverageOffset, SeekOrigin.Begin);
                lookup.childWindow = ImageSet.InsertServer(address);
            }

            if (classDefOffset > 0)
            {
                address.Seek(start + classDefOffset, SeekOrigin.Begin);
                lookup.wrapperToken = SolutionEditor.InsertServer(address);
            }

            lookup.handlerSet = new DriveSite[classSetCount][];
            for (int i = 0; i < classSetCount; i++)
            {
                if (classSetOffsets[i] != 0)
                {
                    address.Seek(start + classSetOffsets[i], SeekOrigin.Begin);
                    ushort ruleCount = OtfTable.PublishDevice(address, ref lookup.isValid);
                    ushort[] ruleOffsets = new ushort[ruleCount];
                    OtfTable.DisposeMethod(address, ruleOffsets, ref lookup.isValid);
                    lookup.handlerSet[i] = new DriveSite[ruleCount];
                    for (int j = 0; j < ruleCount; j++)
                    {
                        address.Seek(start + classSetOffsets[i] + ruleOffsets[j], SeekOrigin.Begin);
                        lookup.handlerSet[i][j] = DriveSite.InsertServer(address);
                    }
                }
            }

            return lookup;
        }

        public override string DisablePlugin()
        {
            return "Context lookup - format 2";
        }
    }
    //Subtable: 3
    internal class DatabaseOptions : FunctionEventArgs
    {
        ImageSet[] namesCollection;
        ushort[] generatorEnabled;

        internal DatabaseOptions()
        {}

        internal static DatabaseOptions FindSolution(Stream address)
        {
            long start = address.Position;
            DatabaseOptions lookup = new DatabaseOptions();
            lookup.pathToken = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort glyphCount = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort recordCount = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort[] coverageOffsets = new ushort[glyphCount];
            OtfTable.DisposeMethod(address, coverageOffsets, ref lookup.isValid);
            lookup.namesCollection = new ImageSet[glyphCount];
            lookup.generatorEnabled = new ushort[recordCount * 2];
            OtfTable.DisposeMethod(address, lookup.generatorEnabled, ref lookup.isValid);
            for (int i = 0; i < coverageOffsets.Length; i++)
            {
                if (coverageOffsets[i] > 0)
                {
                    address.Seek(start + coverageOffsets[i], SeekOrigin.Begin);
                    lookup.namesCollection[i] = ImageSet.InsertServer(address);
                }
            }

            return lookup;
        }

        public override string DisablePlugin()
        {
            return "Context lookup - format 3";
        }
    }
    internal class PathResolver : LineInvoker
    {
        protected ushort pathToken;
        protected ImageSet childWindow;
        protected ViewEventArgs[] timerSet;

        public PathResolver()
        {}

        internal ushort ClearDomain
        {
            get
            {
                return pathToken;
            }
            set
            {
                pathToken = value;
            }
        }

        internal static PathResolver InsertServer(Stream address)
        {
            long start = address.Position;
            PathResolver lookup = new PathResolver();
            lookup.pathToken = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort coverageOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort entryExitCount = OtfTable.PublishDevice(address, ref lookup.isValid);
            lookup.timerSet = new ViewEventArgs[entryExitCount * 2];
            ushort[] anchorOffsets = new ushort[entryExitCount * 2];
            OtfTable.DisposeMethod(address, anchorOffsets, ref lookup.isValid);
            if (coverageOffset > 0)
            {
                address.Seek(start + coverageOffset, SeekOrigin.Begin);
                lookup.childWindow = ImageSet.InsertServer(address);
            }

            for (int i = 0; i < anchorOffsets.Length; i++)
            {
                if (anchorOffsets[i] != 0)
                {
                    address.Seek(start + anchorOffsets[i], SeekOrigin.Begin);
                    lookup.timerSet[i] = ViewEventArgs.InsertServer(address);
                }
            }

            return lookup;
        }

        public virtual string DisablePlugin()
        {
            return "Cursive attachment lookup - format 1";
        }
    }
    internal class MenuItemQueue : ViewStream
    {
        public MenuItemQueue()
        {}

        internal static LineInvoker InsertServer(
            Stream address, SolutionTable previousAddress, out ushort outputMap)
        {
            long start = address.Position;
            bool valid = true;
            ushort format = OtfTable.PublishDevice(address, ref valid);
            outputMap = OtfTable.PublishDevice(address, ref valid);
            uint extensionOffset = OtfTable.ExitNetwork(address, ref valid);
            address.Seek(start + extensionOffset, SeekOrigin.Begin);
            switch (outputMap)
            {
                case 1: return IconLoader.InsertServer(address);
                case 2: return DeviceInfo.InsertServer(address);
                case 3: return PathResolver.InsertServer(address);
                case 4: return MemoryManager.InsertServer(address);
                case 5: return PcitureDesigner.InsertServer(address);
                case 6: return PageSettings.InsertServer(address);
                case 7: return FunctionEventArgs.InsertServer(address, previousAddress);
                case 8: return OtfChainingContextPositioning.Read(address, previousAddress);
            }

            return null;
        }

        public virtual string DisablePlugin()
        {
            return "Extension positioning lookup";
        }
    }
    internal class LineInvoker : OtfTable
    {
        public LineInvoker()
        {}
    }

    internal class PluginOptions : LineList
    {
        LineInvoker[] rootFilter;

        internal PluginOptions()
        {}

        internal LineInvoker[] AllocateMenu
        {
            get
            {
                return rootFilter;
            }
        }

        internal static PluginOptions InsertServer(
            Stream address, int previousAddress, SolutionTable outputMap)
        {
            long start = address.Position;
            PluginOptions table = new PluginOptions();
            if (previousAddress > 0)
            {
                table.IsValid = start + previousAddress <= address.Length;
            }

            LineList.PublishCommand(table, address);
            table.rootFilter = new LineInvoker[table.parentKeywords.Length];
            for (int i = 0; i < table.parentKeywords.Length; i++)
            {
                address.Seek(start + table.parentKeywords[i], SeekOrigin.Begin);
                ushort lookupType = table.captionCollection;
                switch (lookupType)
                {
                    case 1:
                        table.rootFilter[i] = IconLoader.InsertServer(address);
                        continue;
                    case 2:
                        table.rootFilter[i] = DeviceInfo.InsertServer(address);
                        continue;
                    case 3:
                        table.rootFilter[i] = PathResolver.InsertServer(address);
                        continue;
                    case 4:
                        table.rootFilter[i] = MemoryManager.InsertServer(address);
                        continue;
                    case 5:
                        table.rootFilter[i] = PcitureDesigner.InsertServer(address);
                        continue;
                    case 6:
                        table.rootFilter[i] = PageSettings.InsertServer(address);
                        continue;
                    case 7:
                        table.rootFilter[i] = FunctionEventArgs.InsertServer(address, outputMap);
                        continue;
                    case 8:
                        table.rootFilter[i] = OtfChainingContextPositioning.Read(address, outputMap);
                        continue;
                    case 9:
                        ushort extensionType;
                        table.rootFilter[i] = MenuItemQueue.InsertServer(address, outputMap, out extensionType);
                        continue;
                }
            }

            return table;
        }

        public virtual string DisablePlugin()
        {
            return "Unknown lookup type";
        }
    }
    internal class ContextContext
    {
        internal const ushort address = 1;
        internal const ushort previousAddress = 2;
        internal const ushort outputMap = 3;
        internal const ushort containerSet = 4;
        internal const ushort variableEnabled = 5;
        internal const ushort parentContainer = 6;
        internal const ushort idHandle = 7;
        internal const ushort parentWindow = 8;
        internal const ushort parentUrl = 9;

        public ContextContext()
        {}
    }

    internal class ToolboxService : OtfTable
    {
        public ToolboxService()
        {}

        internal static PluginLoader[] InsertServer(Stream address)
        {
            PluginLoader[] records = null;
            bool valid = true;
            uint start = (uint)address.Position;
            ushort count = OtfTable.PublishDevice(address, ref valid);
            records = new PluginLoader[count];
            for (ushort i = 0; i < count; i++)
            {
                records[i] = PluginLoader.InsertServer(address, start);
            }

            return records;
        }
    }

    internal class PluginLoader : OtfTable
    {
        private ushort dataInitialized;
        private ViewEventArgs uriLength;

        public PluginLoader()
        {}

        internal static PluginLoader InsertServer(Stream address, uint previousAddress)
        {
            PluginLoader record = new PluginLoader();
            record.dataInitialized = OtfTable.PublishDevice(address, ref record.isValid);
            ushort anchorOffset = OtfTable.PublishDevice(address, ref record.isValid);
            if (anchorOffset != 0)
            {
                long position = address.Position;
                address.Seek(previousAddress + anchorOffset, SeekOrigin.Begin);
                record.uriLength = ViewEventArgs.InsertServer(address);
                address.Position = position;
            }

            return record;
        }
    }

    internal class MemoryManager : LineInvoker
    {
        protected ushort pathToken;
        private ImageSet childLog;
        private ImageSet pathDisposed;
        private PluginLoader[] queryHeader;
        private ViewEventArgs[][] variableCount;

        public MemoryManager()
        {}

        internal ushort ClearDomain
        {
            get
            {
                return pathToken;
            }
            set
            {
                pathToken = value;
            }
        }

        internal static MemoryManager InsertServer(Stream address)
        {
            long start = address.Position;
            MemoryManager lookup = new MemoryManager();
            lookup.pathToken = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort markCoverageOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort baseCoverageOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort classCount = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort markArrayOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort baseArrayOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            if (markCoverageOffset > 0)
            {
                address.Seek(start + markCoverageOffset, SeekOrigin.Begin);
                lookup.childLog = ImageSet.InsertServer(address);
            }

            if (baseCoverageOffset > 0)
            {
                address.Seek(start + baseCoverageOffset, SeekOrigin.Begin);
                lookup.pathDisposed = ImageSet.InsertServer(address);
            }

            if (markArrayOffset > 0)
            {
                address.Seek(start + markArrayOffset, SeekOrigin.Begin);
                lookup.queryHeader = ToolboxService.InsertServer(address);
            }

            if (baseArrayOffset > 0)
            {
                address.Seek(start + baseArrayOffset, SeekOrigin.Begin);
                ushort baseCount = OtfTable.PublishDevice(address, ref lookup.isValid);
                ushort[] anchorOffsets = new ushort[baseCount * classCount];
                OtfTable.DisposeMethod(address, anchorOffsets, ref lookup.isValid);
                lookup.variableCount = new ViewEventArgs[baseCount][];
                for (int i = 0; i < baseCount; i++)
                {
                    lookup.variableCount[i] = new ViewEventArgs[classCount];
                    for (int j = 0; j < classCount; j++)
                    {
                        if (anchorOffsets[i * classCount + j] != 0)
                        {
                            address.Seek(start + baseArrayOffset + anchorOffsets[i * classCount + j], SeekOrigin.Begin);
                            lookup.variableCount[i][j] = ViewEventArgs.InsertServer(address);
                        }
                    }
                }
            }

            return lookup;
        }

        public virtual string DisablePlugin()
        {
            return "Mark-to-Base attachment lookup - format 1";
        }
    }
    internal class PcitureDesigner : LineInvoker
    {
        protected ushort pathToken;
        private ImageSet childLog;
        private ImageSet previousPropStore;
        private PluginLoader[] queryHeader;
        private ViewEventArgs[][][] childName;

        public PcitureDesigner()
        {}

        internal ushort ClearDomain
        {
            get
            {
                return pathToken;
            }
            set
            {
                pathToken = value;
            }
        }

        internal static PcitureDesigner InsertServer(Stream address)
        {
            long start = address.Position;
            PcitureDesigner lookup = new PcitureDesigner();
            lookup.pathToken = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort markCoverageOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort ligatureCoverageOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort classCount = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort markArrayOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort ligatureArrayOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            if (markCoverageOffset > 0)
            {
                address.Seek(start + markCoverageOffset, SeekOrigin.Begin);
                lookup.childLog = ImageSet.InsertServer(address);
            }

            if (ligatureCoverageOffset > 0)
            {
                address.Seek(start + ligatureCoverageOffset, SeekOrigin.Begin);
                lookup.previousPropStore = ImageSet.InsertServer(address);
            }

            if (markArrayOffset > 0)
            {
                address.Seek(start + markArrayOffset, SeekOrigin.Begin);
                lookup.queryHeader = ToolboxService.InsertServer(address);
            }

            if (ligatureArrayOffset > 0)
            {
                address.Seek(start + ligatureArrayOffset, SeekOrigin.Begin);
                ushort ligatureCount = OtfTable.PublishDevice(address, ref lookup.isValid);
                ushort[] ligatureOffsets = new ushort[ligatureCount];
                OtfTable.DisposeMethod(address, ligatureOffsets, ref lookup.isValid);
                lookup.childName = new ViewEventArgs[ligatureCount][][];
                for (int i = 0; i < ligatureCount; i++)
                {
                    address.Seek(start + ligatureArrayOffset + ligatureOffsets[i], SeekOrigin.Begin);
                    ushort componentCount = OtfTable.PublishDevice(address, ref lookup.isValid);
                    lookup.childName[i] = new ViewEventArgs[componentCount][];
                    ushort[] anchorOffsets = new ushort[componentCount * classCount];
                    OtfTable.DisposeMethod(address, anchorOffsets, ref lookup.isValid);
                    for (int j = 0; j < componentCount; j++)
                    {
                        lookup.childName[i][j] = new ViewEventArgs[classCount];
                        for (int k = 0; k < classCount; k++)
                        {
                            if (anchorOffsets[j * classCount + k] != 0)
                            {
                                address.Seek(start + ligatureArrayOffset + ligatureOffsets[i] + anchorOffsets[j * classCount + k], SeekOrigin.Begin);
                                lookup.childName[i][j][k] = ViewEventArgs.InsertServer(address);
                            }
                        }
                    }
                }
            }

            return lookup;
        }

        public virtual string DisablePlugin()
        {
            return "Mark-to-Ligature attachment lookup - format 1";
        }
    }
    internal class PageSettings : LineInvoker
    {
        protected ushort pathToken;
        private ImageSet log;
        private ImageSet optionsAvailable;
        private PluginLoader[] firstGenerator;
        private ViewEventArgs[][] reasonHeader;

        public PageSettings()
        {}

        internal ushort ClearDomain
        {
            get
            {
                return pathToken;
            }
            set
            {
                pathToken = value;
            }
        }

        internal static PageSettings InsertServer(Stream address)
        {
            long start = address.Position;
            PageSettings lookup = new PageSettings();
            lookup.pathToken = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort mark1CoverageOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort mark2CoverageOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort classCount = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort mark1ArrayOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort mark2ArrayOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            if (mark1CoverageOffset > 0)
            {
                address.Seek(start + mark1CoverageOffset, SeekOrigin.Begin);
                lookup.log = ImageSet.InsertServer(address);
            }

            if (mark2CoverageOffset > 0)
            {
                address.Seek(start + mark2CoverageOffset, SeekOrigin.Begin);
                lookup.optionsAvailable = ImageSet.InsertServer(address);
            }

            if (mark1ArrayOffset > 0)
            {
                address.Seek(start + mark1ArrayOffset, SeekOrigin.Begin);
                lookup.firstGenerator = ToolboxService.InsertServer(address);
            }

            if (mark2ArrayOffset > 0)
            {
                address.Seek(start + mark2ArrayOffset, SeekOrigin.Begin);
                ushort mark2Count = OtfTable.PublishDevice(address, ref lookup.isValid);
                ushort[] anchorOffsets = new ushort[mark2Count * classCount];
                OtfTable.DisposeMethod(address, anchorOffsets, ref lookup.isValid);
                lookup.reasonHeader = new ViewEventArgs[mark2Count][];
                for (int i = 0; i < mark2Count; i++)
                {
                    lookup.reasonHeader[i] = new ViewEventArgs[classCount];
                    for (int j = 0; j < classCount; j++)
                    {
                        if (anchorOffsets[i * classCount + j] != 0)
                        {
                            address.Seek(start + mark2ArrayOffset + anchorOffsets[i * classCount + j], SeekOrigin.Begin);
                            lookup.reasonHeader[i][j] = ViewEventArgs.InsertServer(address);
                        }
                    }
                }
            }

            return lookup;
        }

        public virtual string DisablePlugin()
        {
            return "Mark-to-Mark attachment lookup - format 1";
        }
    }
    internal class DeviceInfo : LineInvoker
    {
        protected ushort pathToken;
        protected ushort rootOptions;
        protected ushort namesEnabled;
        protected ImageSet childWindow;

        public DeviceInfo()
        {}

        internal ushort ClearDomain
        {
            get
            {
                return pathToken;
            }
            set
            {
                pathToken = value;
            }
        }

        internal static DeviceInfo InsertServer(Stream address)
        {
            long start = address.Position;
            DeviceInfo lookup = null;
            bool valid = true;
            ushort format = OtfTable.PublishDevice(address, ref valid);
            if (valid)
            {
                address.Seek(-2, SeekOrigin.Current);
                switch (format)
                {
                    case 1:
                        lookup = BuilderLayout.InsertStream(address);
                        break;

                    case 2:
                        lookup = PathManager.GeneratePage(address);
                        break;
                }
            }

            return lookup;
        }
    }

    internal class BuilderLayout : DeviceInfo
    {
        private StreamStack[][] reasonCount;

        internal BuilderLayout()
        {}

        internal static BuilderLayout InsertStream(Stream address)
        {
            long start = address.Position;
            BuilderLayout lookup = new BuilderLayout();
            lookup.pathToken = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort coverageOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            lookup.rootOptions = OtfTable.PublishDevice(address, ref lookup.isValid);
            lookup.namesEnabled = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort pairSetCount = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort[] pairSetOffsets = new ushort[pairSetCount];
            OtfTable.DisposeMethod(address, pairSetOffsets, ref lookup.isValid);
            lookup.reasonCount = new StreamStack[pairSetCount][];
            for (int i = 0; i < pairSetCount; i++)
            {
                address.Seek(start + pairSetOffsets[i], SeekOrigin.Begin);
                ushort pairCount = OtfTable.PublishDevice(address, ref lookup.isValid);
                lookup.reasonCount[i] = new StreamStack[pairCount];
                for (int j = 0; j < pairCount; j++)
                {
                    lookup.reasonCount[i][j] = StreamStack.InsertServer(address, true, lookup.rootOptions, lookup.namesEnabled);
                }
            }

            if (coverageOffset > 0)
            {
                address.Seek(start + coverageOffset, SeekOrigin.Begin);
                lookup.childWindow = ImageSet.InsertServer(address);
            }

            return lookup;
        }

        public virtual string DisablePlugin()
        {
            return "Pair adjustment lookup - format 1";
        }
    }
    internal class PathManager : DeviceInfo
    {
        SolutionEditor addressAvailable;
        SolutionEditor containerCollection;
        private StreamStack[][] rootOutput;

        internal PathManager()
        {}

        internal static PathManager GeneratePage(Stream address)
        {
            long start = address.Position;
            PathManager lookup = new PathManager();
            lookup.pathToken = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort coverageOffset = OtfTable.PublishDevice(address, ref lookup.isValid);
            lookup.rootOptions = OtfTable.PublishDevice(address, ref lookup.isValid);
            lookup.namesEnabled = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort classDef1Offset = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort classDef2Offset = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort class1Count = OtfTable.PublishDevice(address, ref lookup.isValid);
            ushort class2Count = OtfTable.PublishDevice(address, ref lookup.isValid);
            lookup.rootOutput = new StreamStack[class1Count][];
            for (int i = 0; i < class1Count; i++)
            {
                lookup.rootOutput[i] = new StreamStack[class2Count];
                for (int j = 0; j < class2Count; j++)
                {
                    lookup.rootOutput[i][j] = StreamStack.InsertServer(address, false, lookup.rootOptions, lookup.namesEnabled);
                }
            }

            if (coverageOffset > 0)
            {
                address.Seek(start + coverageOffset, SeekOrigin.Begin);
                lookup.childWindow = ImageSet.InsertServer(address);
            }

            if (classDef1Offset > 0)
            {
                address.Seek(start + classDef1Offset, SeekOrigin.Begin);
                lookup.addressAvailable = SolutionEditor.InsertServer(address);
            }

            if (classDef2Offset > 0)
            {
                address.Seek(start + classDef2Offset, SeekOrigin.Begin);
                lookup.containerCollection = SolutionEditor.InsertServer(address);
            }

            return lookup;
        }

        public virtual string DisablePlugin()
        {
            return "Pair adjustment lookup - format 2";
        }
    }
    internal class StreamStack : OtfTable
    {
        private ushort userDataHandle;
        private OtfValueRecord propStoreHeader;
        private OtfValueRecord variableHandle;

        public StreamStack()
        {}

        internal static StreamStack InsertServer(
            Stream address, bool previousAddress, ushort outputMap, ushort containerSet)
        {
            StreamStack record = new StreamStack();
            if (previousAddress)
            {
                record.userDataHandle = OtfTable.PublishDevice(address, ref record.isValid);
            }

            if (outputMap != 0)
            {
                record.propStoreHeader = OtfValueRecord.Read(address);
            }

            if (containerSet != 0)
            {
                record.variableHandle = OtfValueRecord.Read(address);
            }

            return record;
        }
    }
}
