/*
 * Reads a font's glyph substitution table from a stream and turns it into per-feature chains of
 * lookups that map glyph ids. Read parses the header, then the script list, feature list and
 * lookup list, each found by seeking from the table start by an offset taken from the header.
 * Between the feature list and the lookup list, each feature enabled in PdfTrueTypeFontFeatures
 * has its lookup indices gathered into a private list by CollectLookupIndices. The Apply methods
 * each walk one such list, passing a single glyph id or a glyph array through every in-range
 * lookup in turn, so Read must finish before any of them is called.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Substitution table reader. Each enabled feature's lookup indices are collected so they can
    /// be applied to glyphs later.
    /// </summary>
    internal class GsubTable : OtfTable
    {
        /// <summary>
        /// Header values in the order Read takes them from the stream; the three offsets are
        /// 16-bit, so each list can start at most 65535 bytes past the table start.
        /// </summary>
        private ushort majorVersion;
        private ushort minorVersion;
        private ushort scriptListOffset;
        private ushort featureListOffset;
        private ushort lookupListOffset;
        private OtfScriptList scriptList;
        private OtfFeatureList featureList;
        private OtfLookupList lookupList;
        /// <summary>
        /// Each list holds lookup indices that one Apply method walks in order; Read fills the
        /// vertical, small-caps, old-style and ligature lists through CollectLookupIndices, which
        /// leaves them sorted and free of duplicates.
        /// </summary>
        private List<int> verticalGlyphLookups;
        private List<int> smallCapsForUppercaseLookups;
        private List<int> smallCapsForLowercaseLookups;
        private List<int> oldStyleFigureLookups;
        private List<int> keywordsToken;
        private List<int> timerID;
        private List<int> standardLigatureLookups;
        private List<int> windowInitialized;

        internal GsubTable()
        {
            this.tag = 1196643650;
            // All index lists start empty, so every Apply method returns its input unchanged until
            // a list has been filled.
            this.verticalGlyphLookups = new List<int>();
            this.smallCapsForUppercaseLookups = new List<int>();
            this.smallCapsForLowercaseLookups = new List<int>();
            this.oldStyleFigureLookups = new List<int>();
            this.keywordsToken = new List<int>();
            this.timerID = new List<int>();
            this.standardLigatureLookups = new List<int>();
            this.windowInitialized = new List<int>();
        }

        /// <summary>
        /// Read assigns the backing fields directly, so these setters are not part of the parsing
        /// path.
        /// </summary>
        internal ushort MajorVersion
        {
            get => this.majorVersion;
            set => this.majorVersion = value;
        }

        internal ushort MinorVersion
        {
            get => this.minorVersion;
            set => this.minorVersion = value;
        }

        internal ushort ScriptListOffset
        {
            get => this.scriptListOffset;
            set => this.scriptListOffset = value;
        }

        internal ushort FeatureListOffset
        {
            get => this.featureListOffset;
            set => this.featureListOffset = value;
        }

        internal ushort LookupListOffset
        {
            get => this.lookupListOffset;
            set => this.lookupListOffset = value;
        }

        internal OtfScriptList ScriptList
        {
            get => this.scriptList;
            set => this.scriptList = value;
        }

        internal OtfFeatureList FeatureList
        {
            get => this.featureList;
            set => this.featureList = value;
        }

        internal OtfLookupList LookupList
        {
            get => this.lookupList;
            set => this.lookupList = value;
        }

        /// <summary>
        /// Offsets in the header are relative to position1, the start of the table.
        /// </summary>
        internal static GsubTable Read(
          System.IO.Stream stream,
          uint length,
          PdfTrueTypeFontFeatures features)
        {
            // The table start; every header offset is added to this position, so the stream must
            // already sit at the first byte of the table when Read is called.
            var position1 = stream.Position;
            var instance = new GsubTable();
            // With a nonzero length the table counts as valid only if it fits inside the stream,
            // for example a start of 100 and a length of 50 need a stream of at least 150 bytes; a
            // zero length skips this check.
            if (length > 0U)
                instance.IsValid = position1 + length <= stream.Length;
            // The five header values are read back to back without repositioning, so their order
            // here must match their order in the table.
            instance.majorVersion = ReadUInt16(stream, ref instance.isValid);
            instance.minorVersion = ReadUInt16(stream, ref instance.isValid);
            instance.scriptListOffset = ReadUInt16(stream, ref instance.isValid);
            instance.featureListOffset = ReadUInt16(stream, ref instance.isValid);
            instance.lookupListOffset = ReadUInt16(stream, ref instance.isValid);
            // Script list first, then feature list. The feature scans below need the feature list
            // already loaded.
            stream.Seek(position1 + instance.scriptListOffset, System.IO.SeekOrigin.Begin);
            instance.scriptList = OtfScriptList.Read(stream, 0);
            stream.Seek(position1 + instance.featureListOffset, System.IO.SeekOrigin.Begin);
            instance.featureList = OtfFeatureList.Read(stream, 0, features);
            // Each enabled feature fills its own index list from the matching feature records.
            // Disabled features leave their list empty, so applying them changes nothing.
            if (features.EnableVerticalGlyphs)
                instance.CollectLookupIndices(instance.verticalGlyphLookups, OtfFeatureTag.Vert);
            if (features.EnableSmallCapsForUppercase)
                instance.CollectLookupIndices(instance.smallCapsForUppercaseLookups, OtfFeatureTag.C2sc);
            if (features.EnableSmallCapsForLowercase)
                instance.CollectLookupIndices(instance.smallCapsForLowercaseLookups, OtfFeatureTag.Smcp);
            if (features.EnableOldStyleFigures)
                instance.CollectLookupIndices(instance.oldStyleFigureLookups, OtfFeatureTag.Onum);
            if (features.EnableStandardLigatures)
                instance.CollectLookupIndices(instance.standardLigatureLookups, OtfFeatureTag.Liga);
            // Lookups are read last and are given this instance, after the feature lists are
            // filled.
            stream.Seek(position1 + instance.lookupListOffset, System.IO.SeekOrigin.Begin);
            instance.lookupList = OtfLookupList.Read(stream, 0, instance, null);
            return instance;
        }

        /// <summary>
        /// Appends every feature record whose tag equals previousAddress, in table order.
        /// </summary>
        internal void FindFeatureRecords(List<OtfFeatureRecord> records, OtfFeatureTag featureTag)
        {
            // Every record is scanned rather than stopping at the first match, because several
            // records may share one tag; the results are appended, so the list passed in is never
            // cleared.
            var index = 0;
            while (index < this.featureList.FeatureRecords.Count)
            {
                if (this.featureList.FeatureRecords[index].FeatureTag == featureTag)
                    records.Add(this.featureList.FeatureRecords[index]);
                ++index;
            }
        }

        /// <summary>
        /// Merges the lookup indices of all records with this feature tag. The set removes
        /// duplicates, and sorting makes lookups run in ascending index order.
        /// </summary>
        internal void CollectLookupIndices(
          List<int> lookupIndices,
          OtfFeatureTag featureTag)
        {
            // Example: two Liga records with indices [3, 1] and [1, 5] give the set {3, 1, 5},
            // which becomes [1, 3, 5] in the target list.
            var hashSet = new HashSet<int>();
            var index1 = 0;
            while (index1 < this.featureList.FeatureRecords.Count)
            {
                if (this.featureList.FeatureRecords[index1].FeatureTag == featureTag)
                {
                    var index2 = 0;
                    while (index2 < this.featureList.FeatureRecords[index1].Feature.LookupListIndices.Length)
                    {
                        // Add returns false for an index already in the set, so an index listed by
                        // several records is kept only once.
                        var num = hashSet.Add(this.featureList.FeatureRecords[index1].Feature.LookupListIndices[index2]) ? 1 : 0;
                        ++index2;
                    }
                }
                ++index1;
            }
            // AddRange appends to whatever the list already holds and Sort then orders the whole
            // list, so a caller passing a non-empty list gets both sets merged and sorted, though
            // duplicates across the two are not removed.
            lookupIndices.AddRange(hashSet);
            lookupIndices.Sort();
        }

        /// <summary>
        /// Runs the vertical-form lookups in order, each taking the previous result as input.
        /// Indices outside the lookup array are skipped, and an empty list returns the glyph
        /// unchanged.
        /// </summary>
        internal int ApplyVerticalGlyphs(int glyphId)
        {
            // Example: with lookups [2, 7] and glyph 40, lookup 2 maps 40 and lookup 7 maps that
            // result; an index of Lookups.Length or more is passed over and leaves the glyph as it
            // was.
            var num1 = glyphId;
            var index1 = 0;
            while (index1 < this.verticalGlyphLookups.Count)
            {
                var num2 = this.verticalGlyphLookups[index1];
                if (num2 >= 0 && num2 < this.lookupList.Lookups.Length)
                    num1 = (this.lookupList.Lookups[num2] as OtfSubstitutionLookup).ApplyToGlyph(num1);
                ++index1;
            }
            return num1;
        }

        /// <summary>
        /// Same chain as above, using the small-capitals lookups for uppercase.
        /// </summary>
        internal int ApplySmallCapsForUppercase(int glyphId)
        {
            // The input glyph flows through each in-range lookup of the uppercase small-caps list,
            // the output of one becoming the input of the next.
            var num1 = glyphId;
            var index1 = 0;
            while (index1 < this.smallCapsForUppercaseLookups.Count)
            {
                var num2 = this.smallCapsForUppercaseLookups[index1];
                if (num2 >= 0 && num2 < this.lookupList.Lookups.Length)
                    num1 = (this.lookupList.Lookups[num2] as OtfSubstitutionLookup).ApplyToGlyph(num1);
                ++index1;
            }
            return num1;
        }

        /// <summary>
        /// Same chain as above, for the lowercase small-capitals lookups.
        /// </summary>
        internal int ApplySmallCapsForLowercase(int glyphId)
        {
            // Identical loop to the uppercase chain, reading the lowercase small-caps list
            // instead, so the two can be applied independently.
            var num1 = glyphId;
            var index1 = 0;
            while (index1 < this.smallCapsForLowercaseLookups.Count)
            {
                var num2 = this.smallCapsForLowercaseLookups[index1];
                if (num2 >= 0 && num2 < this.lookupList.Lookups.Length)
                    num1 = (this.lookupList.Lookups[num2] as OtfSubstitutionLookup).ApplyToGlyph(num1);
                ++index1;
            }
            return num1;
        }

        /// <summary>
        /// Old-style figure lookups, applied with the same range checks as the other chains.
        /// </summary>
        internal int ApplyOldStyleFigures(int glyphId)
        {
            var num1 = glyphId;
            var index1 = 0;
            while (index1 < this.oldStyleFigureLookups.Count)
            {
                var num2 = this.oldStyleFigureLookups[index1];
                if (IsInRange(num2) && isValid(num2))
                    num1 = getPosition(num2).ApplyToGlyph(num1);
                ++index1;
            }
            return num1;
            // The local functions split the range check into its lower and upper bound and fetch
            // the lookup at the index as a substitution lookup, giving the same result as the
            // inline checks in the other chains.
            bool IsInRange(int val) => val >= 0;
            bool isValid(int val) => val < this.lookupList.Lookups.Length;
            OtfSubstitutionLookup getPosition(int val) => this.lookupList.Lookups[val] as OtfSubstitutionLookup;
        }

        /// <summary>
        /// Same single-glyph chain and range check as the methods above, walking the keywordsToken
        /// indices.
        /// </summary>
        internal int UnregisterActivity(int glyphId)
        {
            var num1 = glyphId;
            var index1 = 0;
            while (index1 < this.keywordsToken.Count)
            {
                var num2 = this.keywordsToken[index1];
                if (num2 >= 0 && num2 < this.lookupList.Lookups.Length)
                    num1 = (this.lookupList.Lookups[num2] as OtfSubstitutionLookup).ApplyToGlyph(num1);
                ++index1;
            }
            return num1;
        }

        /// <summary>
        /// Same single-glyph chain and range check, walking the timerID indices.
        /// </summary>
        internal int SortConfig(int glyphId)
        {
            var num1 = glyphId;
            var index1 = 0;
            while (index1 < this.timerID.Count)
            {
                var num2 = this.timerID[index1];
                if (num2 >= 0 && num2 < this.lookupList.Lookups.Length)
                    num1 = (this.lookupList.Lookups[num2] as OtfSubstitutionLookup).ApplyToGlyph(num1);
                ++index1;
            }
            return num1;
        }

        /// <summary>
        /// Ligature lookups work on the whole glyph array, since one lookup can change its length.
        /// Each lookup's output feeds the next.
        /// </summary>
        internal ushort[] ApplyStandardLigatures(ushort[] glyphIds)
        {
            // The array passed in is not copied here; when no index passes the range check, the
            // very same array reference is returned to the caller.
            var numArray = glyphIds;
            var index = 0;
            while (index < this.standardLigatureLookups.Count)
            {
                var num = this.standardLigatureLookups[index];
                // Each in-range ligature lookup receives the array produced by the previous one,
                // so a ligature formed early can be seen by later lookups.
                if (num >= 0 && num < this.lookupList.Lookups.Length)
                    numArray = (this.lookupList.Lookups[num] as OtfSubstitutionLookup).ApplyToGlyphs(numArray);
                ++index;
            }
            return numArray;
        }

        /// <summary>
        /// Array form of the chain, like ApplyStandardLigatures, walking the windowInitialized
        /// indices; with no in-range index the input array itself is returned.
        /// </summary>
        internal ushort[] PublishNode(ushort[] glyphIds)
        {
            var numArray = glyphIds;
            var index1 = 0;
            while (index1 < this.windowInitialized.Count)
            {
                var index2 = this.windowInitialized[index1];
                if (index2 >= 0 && index2 < this.lookupList.Lookups.Length)
                    numArray = (this.lookupList.Lookups[index2] as OtfSubstitutionLookup).ApplyToGlyphs(numArray);
                ++index1;
            }
            return numArray;
        }
    }
}
