using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Substitution table reader. Each enabled feature's lookup indices are collected so they can
    /// be applied to glyphs later.
    /// </summary>
    internal class VectorToken : OtfTable
    {
        private ushort address;
        private ushort previousAddress;
        private ushort propStoreHandle;
        private ushort syncObjectInstance;
        private ushort lineAvailable;
        private OtfScriptList childMessage;
        private OtfFeatureList currentKeywords;
        private OtfLookupList rootVersion;
        private List<int> nextLog;
        private List<int> timer;
        private List<int> previousSession;
        private List<int> uriEnabled;
        private List<int> keywordsToken;
        private List<int> timerID;
        private List<int> outputPosition;
        private List<int> windowInitialized;

        internal VectorToken()
        {
            this.tag = 1196643650;
            this.nextLog = new List<int>();
            this.timer = new List<int>();
            this.previousSession = new List<int>();
            this.uriEnabled = new List<int>();
            this.keywordsToken = new List<int>();
            this.timerID = new List<int>();
            this.outputPosition = new List<int>();
            this.windowInitialized = new List<int>();
        }

        internal ushort AttachProcess
        {
            get => this.address;
            set => this.address = value;
        }

        internal ushort JoinNetwork
        {
            get => this.previousAddress;
            set => this.previousAddress = value;
        }

        internal ushort LoadPartition
        {
            get => this.propStoreHandle;
            set => this.propStoreHandle = value;
        }

        internal ushort SearchControl
        {
            get => this.syncObjectInstance;
            set => this.syncObjectInstance = value;
        }

        internal ushort FormatSelection
        {
            get => this.lineAvailable;
            set => this.lineAvailable = value;
        }

        internal OtfScriptList ShowReference
        {
            get => this.childMessage;
            set => this.childMessage = value;
        }

        internal OtfFeatureList ReduceAssembly
        {
            get => this.currentKeywords;
            set => this.currentKeywords = value;
        }

        internal OtfLookupList FreeDialog
        {
            get => this.rootVersion;
            set => this.rootVersion = value;
        }

        /// <summary>
        /// Offsets in the header are relative to position1, the start of the table.
        /// </summary>
        internal static VectorToken InsertServer(
          System.IO.Stream address,
          uint previousAddress,
          PdfTrueTypeFontFeatures outputMap)
        {
            var position1 = address.Position;
            var instance = new VectorToken();
            if (previousAddress > 0U)
                instance.IsValid = position1 + previousAddress <= address.Length;
            instance.address = PublishDevice(address, ref instance.isValid);
            instance.previousAddress = PublishDevice(address, ref instance.isValid);
            instance.propStoreHandle = PublishDevice(address, ref instance.isValid);
            instance.syncObjectInstance = PublishDevice(address, ref instance.isValid);
            instance.lineAvailable = PublishDevice(address, ref instance.isValid);
            // Script list first, then feature list. The feature scans below need the feature list
            // already loaded.
            var num1 = address.Seek(position1 + instance.propStoreHandle, System.IO.SeekOrigin.Begin);
            instance.childMessage = OtfScriptList.Read(address, 0);
            var position2 = address.Seek(position1 + instance.syncObjectInstance, System.IO.SeekOrigin.Begin);
            instance.currentKeywords = OtfFeatureList.Read(address, 0, outputMap);
            // Each enabled feature fills its own index list from the matching feature records.
            // Disabled features leave their list empty, so applying them changes nothing.
            if (outputMap.EnableVerticalGlyphs)
                instance.DisableMenuItem(instance.nextLog, OtfFeatureTag.Vert);
            if (outputMap.EnableSmallCapsForUppercase)
                instance.DisableMenuItem(instance.timer, OtfFeatureTag.C2sc);
            if (outputMap.EnableSmallCapsForLowercase)
                instance.DisableMenuItem(instance.previousSession, OtfFeatureTag.Smcp);
            if (outputMap.EnableOldStyleFigures)
                instance.DisableMenuItem(instance.uriEnabled, OtfFeatureTag.Onum);
            if (outputMap.EnableStandardLigatures)
                instance.DisableMenuItem(instance.outputPosition, OtfFeatureTag.Liga);
            // Lookups are read last and are given this instance, after the feature lists are
            // filled.
            var position3 = address.Seek(position1 + instance.lineAvailable, System.IO.SeekOrigin.Begin);
            instance.rootVersion = OtfLookupList.Read(address, 0, instance, null);
            return instance;
        }

        /// <summary>
        /// Appends every feature record whose tag equals previousAddress, in table order.
        /// </summary>
        internal void BuildToolbox(List<OtfFeatureRecord> address, OtfFeatureTag previousAddress)
        {
            var index = 0;
            while (index < this.currentKeywords.FeatureRecords.Count)
            {
                if (this.currentKeywords.FeatureRecords[index].FeatureTag == previousAddress)
                    address.Add(this.currentKeywords.FeatureRecords[index]);
                ++index;
            }
        }

        /// <summary>
        /// Merges the lookup indices of all records with this feature tag. The set removes
        /// duplicates, and sorting makes lookups run in ascending index order.
        /// </summary>
        internal void DisableMenuItem(
          List<int> address,
          OtfFeatureTag previousAddress)
        {
            var hashSet = new HashSet<int>();
            var index1 = 0;
            while (index1 < this.currentKeywords.FeatureRecords.Count)
            {
                if (this.currentKeywords.FeatureRecords[index1].FeatureTag == previousAddress)
                {
                    var index2 = 0;
                    while (index2 < this.currentKeywords.FeatureRecords[index1].Feature.DeployWindow.Length)
                    {
                        var num = hashSet.Add(this.currentKeywords.FeatureRecords[index1].Feature.DeployWindow[index2]) ? 1 : 0;
                        ++index2;
                    }
                }
                ++index1;
            }
            address.AddRange(hashSet);
            address.Sort();
        }

        /// <summary>
        /// Runs the vertical-form lookups in order, each taking the previous result as input.
        /// Indices outside the lookup array are skipped, and an empty list returns the glyph
        /// unchanged.
        /// </summary>
        internal int EnableMethod(int address)
        {
            var num1 = address;
            var index1 = 0;
            while (index1 < this.nextLog.Count)
            {
                var num2 = this.nextLog[index1];
                if (num2 >= 0 && num2 < this.rootVersion.Lookups.Length)
                    num1 = (this.rootVersion.Lookups[num2] as OtfSubstitutionLookup).DisposeBookmark(num1);
                ++index1;
            }
            return num1;
        }

        /// <summary>
        /// Same chain as above, using the small-capitals lookups for uppercase.
        /// </summary>
        internal int CleanContext(int address)
        {
            var num1 = address;
            var index1 = 0;
            while (index1 < this.timer.Count)
            {
                var num2 = this.timer[index1];
                if (num2 >= 0 && num2 < this.rootVersion.Lookups.Length)
                    num1 = (this.rootVersion.Lookups[num2] as OtfSubstitutionLookup).DisposeBookmark(num1);
                ++index1;
            }
            return num1;
        }

        /// <summary>
        /// Same chain as above, for the lowercase small-capitals lookups.
        /// </summary>
        internal int GenerateActivator(int address)
        {
            var num1 = address;
            var index1 = 0;
            while (index1 < this.previousSession.Count)
            {
                var num2 = this.previousSession[index1];
                if (num2 >= 0 && num2 < this.rootVersion.Lookups.Length)
                    num1 = (this.rootVersion.Lookups[num2] as OtfSubstitutionLookup).DisposeBookmark(num1);
                ++index1;
            }
            return num1;
        }

        /// <summary>
        /// Old-style figure lookups, applied with the same range checks as the other chains.
        /// </summary>
        internal int UpdateTextFile(int address)
        {
            var num1 = address;
            var index1 = 0;
            while (index1 < this.uriEnabled.Count)
            {
                var num2 = this.uriEnabled[index1];
                if (IsInRange(num2) && isValid(num2))
                    num1 = getPosition(num2).DisposeBookmark(num1);
                ++index1;
            }
            return num1;
            bool IsInRange(int val) => val >= 0;
            bool isValid(int val) => val < this.rootVersion.Lookups.Length;
            OtfSubstitutionLookup getPosition(int val) => this.rootVersion.Lookups[val] as OtfSubstitutionLookup;
        }

        internal int UnregisterActivity(int address)
        {
            var num1 = address;
            var index1 = 0;
            while (index1 < this.keywordsToken.Count)
            {
                var num2 = this.keywordsToken[index1];
                if (num2 >= 0 && num2 < this.rootVersion.Lookups.Length)
                    num1 = (this.rootVersion.Lookups[num2] as OtfSubstitutionLookup).DisposeBookmark(num1);
                ++index1;
            }
            return num1;
        }

        internal int SortConfig(int address)
        {
            var num1 = address;
            var index1 = 0;
            while (index1 < this.timerID.Count)
            {
                var num2 = this.timerID[index1];
                if (num2 >= 0 && num2 < this.rootVersion.Lookups.Length)
                    num1 = (this.rootVersion.Lookups[num2] as OtfSubstitutionLookup).DisposeBookmark(num1);
                ++index1;
            }
            return num1;
        }

        /// <summary>
        /// Ligature lookups work on the whole glyph array, since one lookup can change its length.
        /// Each lookup's output feeds the next.
        /// </summary>
        internal ushort[] RegisterPlugin(ushort[] address)
        {
            var numArray = address;
            var index = 0;
            while (index < this.outputPosition.Count)
            {
                var num = this.outputPosition[index];
                if (num >= 0 && num < this.rootVersion.Lookups.Length)
                    numArray = (this.rootVersion.Lookups[num] as OtfSubstitutionLookup).CloneDevice(numArray);
                ++index;
            }
            return numArray;
        }

        internal ushort[] PublishNode(ushort[] address)
        {
            var numArray = address;
            var index1 = 0;
            while (index1 < this.windowInitialized.Count)
            {
                var index2 = this.windowInitialized[index1];
                if (index2 >= 0 && index2 < this.rootVersion.Lookups.Length)
                    numArray = (this.rootVersion.Lookups[index2] as OtfSubstitutionLookup).CloneDevice(numArray);
                ++index1;
            }
            return numArray;
        }
    }
}
