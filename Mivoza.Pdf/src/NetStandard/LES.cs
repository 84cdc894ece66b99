/*
 * Parses OpenType glyph positioning lookups and their subtables from a seekable stream into object
 * trees. PositioningLookup.Read is the entry point for one lookup: it seeks to each subtable
 * offset and hands off to a static reader chosen by the lookup type. Some readers, such as
 * ContextPositioning.Read and PairPositioning.Read, first check the format word and then call a
 * per-format reader. Each reader saves its own start position before reading anything, because
 * every offset it reads is relative to that start. It reads the fixed header and offset arrays in
 * order, then seeks to each nonzero offset to read child tables, so an offset of zero leaves a
 * null slot. Field reads share a validity flag passed by reference. The stream is left wherever
 * the last child read ended.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Chained context positioning, format 3: each position in the backtrack, input and lookahead
    /// sequences has its own coverage table.
    /// </summary>
    internal class ChainContextPositioningFormat3 : OtfChainingContextPositioning
    {
        /// <summary>
        /// One coverage table for each backtrack position, in the order the offsets appear; a slot
        /// stays null when its offset was zero.
        /// </summary>
        private CoverageTable[] backtrackCoverages;
        private CoverageTable[] inputCoverages;
        private CoverageTable[] lookaheadCoverages;
        /// <summary>
        /// Lookup records flattened two ushorts per record, so record k sits at indices 2k and
        /// 2k+1. A record count of 3 gives a six-element array.
        /// </summary>
        private ushort[] lookupRecords;

        internal ChainContextPositioningFormat3()
        {}

        internal static ChainContextPositioningFormat3 Read(Stream stream)
        {
            // All coverage offsets below resolve against this position, so it must be saved before
            // the first read moves the stream.
            long start = stream.Position;
            ChainContextPositioningFormat3 lookup = new ChainContextPositioningFormat3();
            // The leading format word is stored in pathToken, and every read below passes the same
            // isValid flag by reference.
            lookup.pathToken = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            // The three counted offset arrays and the record count are packed back to back in the
            // header. They must be read in exactly this order before any seek, because seeking
            // away would lose the header position.
            ushort backtrackCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort[] backtrackOffsets = new ushort[backtrackCount];
            OtfTable.ReadUInt16Array(stream, backtrackOffsets, ref lookup.isValid);
            lookup.backtrackCoverages = new CoverageTable[backtrackCount];
            ushort inputCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort[] inputOffsets = new ushort[inputCount];
            OtfTable.ReadUInt16Array(stream, inputOffsets, ref lookup.isValid);
            lookup.inputCoverages = new CoverageTable[inputCount];
            ushort lookaheadCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort[] lookaheadOffsets = new ushort[lookaheadCount];
            OtfTable.ReadUInt16Array(stream, lookaheadOffsets, ref lookup.isValid);
            lookup.lookaheadCoverages = new CoverageTable[lookaheadCount];
            ushort recordCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            // The product is computed as int before allocation, so the largest count, 65535, gives
            // 131070 entries without wrapping.
            lookup.lookupRecords = new ushort[recordCount * 2];
            OtfTable.ReadUInt16Array(stream, lookup.lookupRecords, ref lookup.isValid);
            // Coverage tables are read only after the whole header has been read. Example: with
            // start 1000 and a backtrack offset of 24, the table is read at position 1024.
            for (int i = 0; i < backtrackCount; i++)
            {
                // A zero offset marks an absent table, so the slot stays null and consumers must
                // allow for it.
                if (backtrackOffsets[i] > 0)
                {
                    stream.Seek(start + backtrackOffsets[i], SeekOrigin.Begin);
                    lookup.backtrackCoverages[i] = CoverageTable.Read(stream);
                }
            }

            for (int i = 0; i < inputCount; i++)
            {
                if (inputOffsets[i] > 0)
                {
                    stream.Seek(start + inputOffsets[i], SeekOrigin.Begin);
                    lookup.inputCoverages[i] = CoverageTable.Read(stream);
                }
            }

            for (int i = 0; i < lookaheadCount; i++)
            {
                if (lookaheadOffsets[i] > 0)
                {
                    stream.Seek(start + lookaheadOffsets[i], SeekOrigin.Begin);
                    lookup.lookaheadCoverages[i] = CoverageTable.Read(stream);
                }
            }

            return lookup;
        }

        public override string GetDescription()
        {
            return "Chaining context lookup - format 3";
        }
    }

    /// <summary>
    /// Base for the three context positioning formats. Read checks the format word, builds the
    /// matching subclass and attaches the owning layout table to it.
    /// </summary>
    internal class ContextPositioning : PositioningSubtable
    {
        /// <summary>
        /// Format number, filled from the subtable header by the per-format readers.
        /// </summary>
        protected ushort format;
        /// <summary>
        /// Owning table. It is set only by the static Read after the per-format reader returns; the
        /// per-format readers never set it.
        /// </summary>
        OtfGsubTable layoutTable;

        public ContextPositioning()
        {}

        internal ushort Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }

        internal OtfGsubTable LayoutTable
        {
            get
            {
                return layoutTable;
            }
            set
            {
                layoutTable = value;
            }
        }

        /// <summary>
        /// Returns null when the format word cannot be read or is not 1, 2 or 3. The caller must
        /// position the stream at the first byte of the subtable.
        /// </summary>
        internal static ContextPositioning Read(
            Stream stream, OtfGsubTable ownerTable)
        {
            long start = stream.Position;
            ContextPositioning lookup = null;
            bool valid = true;
            ushort format = OtfTable.ReadUInt16(stream, ref valid);
            if (valid)
            {
                // Steps back over the format word so the per-format reader starts at the
                // subtable's first byte and saves the same start that its offsets are relative to.
                stream.Seek(-2, SeekOrigin.Current);
                switch (format)
                {
                    case 1:
                        lookup = ContextPositioningFormat1.Read(stream);
                        break;

                    case 2:
                        lookup = ContextPositioningFormat2.Read(stream);
                        break;

                    case 3:
                        lookup = ContextPositioningFormat3.Read(stream);
                        break;
                }
            }

            // Only a subtable that was built gets the owner; a null result is returned unchanged.
            if (lookup != null)
            {
                lookup.layoutTable = ownerTable;
            }

            return lookup;
        }

        public virtual string GetDescription()
        {
            return "Context lookup";
        }
    }
    //Subtable: 1
    internal class ContextPositioningFormat1 : ContextPositioning
    {
        /// <summary>
        /// Coverage of the first glyph of each context. The rule set at index i belongs to coverage
        /// index i.
        /// </summary>
        CoverageTable coverage;
        /// <summary>
        /// Jagged array with one rule array per rule set; an entry is null where the rule set
        /// offset was zero.
        /// </summary>
        ContextRule[][] ruleSets;

        internal ContextPositioningFormat1()
        {}

        internal static ContextPositioningFormat1 Read(Stream stream)
        {
            // Both the rule set offsets and the rule offsets nested inside them are resolved from
            // this start.
            long start = stream.Position;
            ContextPositioningFormat1 lookup = new ContextPositioningFormat1();
            lookup.format = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort coverageOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort ruleSetCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort[] ruleSetOffsets = new ushort[ruleSetCount];
            OtfTable.ReadUInt16Array(stream, ruleSetOffsets, ref lookup.isValid);
            // Read after the offset array, because the header fields must be consumed in order
            // before the stream can be moved.
            if (coverageOffset > 0)
            {
                stream.Seek(start + coverageOffset, SeekOrigin.Begin);
                lookup.coverage = CoverageTable.Read(stream);
            }

            lookup.ruleSets = new ContextRule[ruleSetCount][];
            for (int i = 0; i < ruleSetCount; i++)
            {
                // A zero rule set offset leaves this entry null, with no rule array allocated.
                if (ruleSetOffsets[i] != 0)
                {
                    stream.Seek(start + ruleSetOffsets[i], SeekOrigin.Begin);
                    // The rule set begins with its own rule count, followed at once by the rule
                    // offsets.
                    ushort ruleCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
                    ushort[] ruleOffsets = new ushort[ruleCount];
                    OtfTable.ReadUInt16Array(stream, ruleOffsets, ref lookup.isValid);
                    lookup.ruleSets[i] = new ContextRule[ruleCount];
                    for (int j = 0; j < ruleCount; j++)
                    {
                        // Rule offsets are relative to the rule set, not to the subtable. Example:
                        // start 500, rule set offset 40 and rule offset 8 put the count at 540 and
                        // this rule at 548.
                        stream.Seek(start + ruleSetOffsets[i] + ruleOffsets[j], SeekOrigin.Begin);
                        lookup.ruleSets[i][j] = ContextRule.Read(stream);
                    }
                }
            }

            return lookup;
        }

        public override string GetDescription()
        {
            return "Context lookup - format 1";
        }
    }
    //Subtable: 2
    internal class ContextPositioningFormat2 : ContextPositioning
    {
        /// <summary>
        /// Coverage of the first glyph; the rule sets themselves are chosen through the class
        /// definition below.
        /// </summary>
        CoverageTable coverage;
        OtfClassDefinition classDefinition;
        /// <summary>
        /// One rule array per class set, indexed by position in the class set offset array; an
        /// entry is null where the offset was zero.
        /// </summary>
        ContextRule[][] classRuleSets;

        internal ContextPositioningFormat2()
        {}

        internal static ContextPositioningFormat2 Read(Stream stream)
        {
            long start = stream.Position;
            ContextPositioningFormat2 lookup = new ContextPositioningFormat2();
            lookup.format = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort coverageOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            // Offset of the class definition that maps glyphs to the classes used by the class
            // rule sets.
            ushort classDefOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort classSetCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort[] classSetOffsets = new ushort[classSetCount];
            OtfTable.ReadUInt16Array(stream, classSetOffsets, ref lookup.isValid);
            if (coverageOffset > 0)
            {
                stream.Seek(start + coverageOffset, SeekOrigin.Begin);
                lookup.coverage = CoverageTable.Read(stream);
            }

            // The class definition is read only when its offset is nonzero; otherwise
            // classDefinition stays null.
            if (classDefOffset > 0)
            {
                stream.Seek(start + classDefOffset, SeekOrigin.Begin);
                lookup.classDefinition = OtfClassDefinition.Read(stream);
            }

            lookup.classRuleSets = new ContextRule[classSetCount][];
            for (int i = 0; i < classSetCount; i++)
            {
                if (classSetOffsets[i] != 0)
                {
                    // Each class set starts with its rule count, followed by that many rule
                    // offsets.
                    stream.Seek(start + classSetOffsets[i], SeekOrigin.Begin);
                    ushort ruleCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
                    ushort[] ruleOffsets = new ushort[ruleCount];
                    OtfTable.ReadUInt16Array(stream, ruleOffsets, ref lookup.isValid);
                    lookup.classRuleSets[i] = new ContextRule[ruleCount];
                    for (int j = 0; j < ruleCount; j++)
                    {
                        // Same nesting as format 1: subtable start plus class set offset plus rule
                        // offset. Example: 200 + 30 + 6 gives 236.
                        stream.Seek(start + classSetOffsets[i] + ruleOffsets[j], SeekOrigin.Begin);
                        lookup.classRuleSets[i][j] = ContextRule.Read(stream);
                    }
                }
            }

            return lookup;
        }

        public override string GetDescription()
        {
            return "Context lookup - format 2";
        }
    }
    //Subtable: 3
    internal class ContextPositioningFormat3 : ContextPositioning
    {
        /// <summary>
        /// One coverage table for each input position, in sequence order.
        /// </summary>
        CoverageTable[] coverages;
        /// <summary>
        /// Lookup records flattened two ushorts per record, as in the chained format.
        /// </summary>
        ushort[] lookupRecords;

        internal ContextPositioningFormat3()
        {}

        internal static ContextPositioningFormat3 Read(Stream stream)
        {
            long start = stream.Position;
            ContextPositioningFormat3 lookup = new ContextPositioningFormat3();
            lookup.format = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            // Here the record count comes before the coverage offsets but the records come after
            // them, so the count is kept until the offsets have been read.
            ushort glyphCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort recordCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort[] coverageOffsets = new ushort[glyphCount];
            OtfTable.ReadUInt16Array(stream, coverageOffsets, ref lookup.isValid);
            lookup.coverages = new CoverageTable[glyphCount];
            lookup.lookupRecords = new ushort[recordCount * 2];
            OtfTable.ReadUInt16Array(stream, lookup.lookupRecords, ref lookup.isValid);
            // Seeks happen only after the records are read, because the records follow the offsets
            // directly in the stream.
            for (int i = 0; i < coverageOffsets.Length; i++)
            {
                if (coverageOffsets[i] > 0)
                {
                    stream.Seek(start + coverageOffsets[i], SeekOrigin.Begin);
                    lookup.coverages[i] = CoverageTable.Read(stream);
                }
            }

            return lookup;
        }

        public override string GetDescription()
        {
            return "Context lookup - format 3";
        }
    }
    /// <summary>
    /// Cursive attachment subtable: a coverage table plus an entry anchor and an exit anchor for
    /// each covered glyph.
    /// </summary>
    internal class CursivePositioning : PositioningSubtable
    {
        protected ushort format;
        protected CoverageTable coverage;
        /// <summary>
        /// Flat pairs of anchors: the entry for coverage index i sits at 2i and the exit at 2i+1; a
        /// missing anchor is null.
        /// </summary>
        protected AnchorTable[] entryExitAnchors;

        public CursivePositioning()
        {}

        internal ushort Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }

        internal static CursivePositioning Read(Stream stream)
        {
            long start = stream.Position;
            CursivePositioning lookup = new CursivePositioning();
            lookup.format = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort coverageOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort entryExitCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            // Example: an entry/exit count of 4 gives 8 slots, with coverage index 2 using slots 4
            // and 5.
            lookup.entryExitAnchors = new AnchorTable[entryExitCount * 2];
            ushort[] anchorOffsets = new ushort[entryExitCount * 2];
            OtfTable.ReadUInt16Array(stream, anchorOffsets, ref lookup.isValid);
            // Coverage is read after the whole anchor offset array, so the header is consumed
            // before any seek.
            if (coverageOffset > 0)
            {
                stream.Seek(start + coverageOffset, SeekOrigin.Begin);
                lookup.coverage = CoverageTable.Read(stream);
            }

            for (int i = 0; i < anchorOffsets.Length; i++)
            {
                if (anchorOffsets[i] != 0)
                {
                    // Anchor offsets are relative to the subtable start, so each anchor is found
                    // by seeking rather than reading in sequence.
                    stream.Seek(start + anchorOffsets[i], SeekOrigin.Begin);
                    lookup.entryExitAnchors[i] = AnchorTable.Read(stream);
                }
            }

            return lookup;
        }

        public virtual string GetDescription()
        {
            return "Cursive attachment lookup - format 1";
        }
    }
    /// <summary>
    /// Extension wrapper whose 32-bit offset points to the real positioning subtable. The unwrapped
    /// type is returned through the out parameter.
    /// </summary>
    internal class ExtensionPositioning : LookupSubtable
    {
        public ExtensionPositioning()
        {}

        /// <summary>
        /// Reads the wrapper header and returns the subtable it points to, or null for a type this
        /// switch does not list.
        /// </summary>
        internal static PositioningSubtable Read(
            Stream stream, OtfGsubTable ownerTable, out ushort lookupType)
        {
            long start = stream.Position;
            bool valid = true;
            // Format word of the wrapper, read only to move past it.
            OtfTable.ReadUInt16(stream, ref valid);
            lookupType = OtfTable.ReadUInt16(stream, ref valid);
            // The 32-bit offset can reach beyond the 64K range of the ushort offsets used
            // elsewhere.
            uint extensionOffset = OtfTable.ReadUInt32(stream, ref valid);
            // Example: wrapper at 2000 with offset 70000 moves to 72000, and the inner reader then
            // treats 72000 as its own start.
            stream.Seek(start + extensionOffset, SeekOrigin.Begin);
            // Types 1 to 8 map to the same readers that PositioningLookup.Read uses. Any other
            // value, including 9, gives null.
            switch (lookupType)
            {
                case 1: return SinglePositioning.Read(stream);
                case 2: return PairPositioning.Read(stream);
                case 3: return CursivePositioning.Read(stream);
                case 4: return MarkToBasePositioning.Read(stream);
                case 5: return MarkToLigaturePositioning.Read(stream);
                case 6: return MarkToMarkPositioning.Read(stream);
                // Context readers take the owner table so it can be attached to the result.
                case 7: return ContextPositioning.Read(stream, ownerTable);
                case 8: return OtfChainingContextPositioning.Read(stream, ownerTable);
            }

            return null;
        }

        public virtual string GetDescription()
        {
            return "Extension positioning lookup";
        }
    }
    /// <summary>
    /// Common base that lets a lookup keep subtables of any kind in one array.
    /// </summary>
    internal class PositioningSubtable : OtfTable
    {
        public PositioningSubtable()
        {}
    }

    internal class PositioningLookup : LookupTable
    {
        /// <summary>
        /// One entry per subtable offset, null where the lookup type or format could not be read
        /// into an object.
        /// </summary>
        PositioningSubtable[] subtables;

        internal PositioningLookup()
        {}

        internal PositioningSubtable[] Subtables
        {
            get
            {
                return subtables;
            }
        }

        /// <summary>
        /// The stream must be at the start of the lookup table. Length is optional, and a value of
        /// zero or less skips the bounds check.
        /// </summary>
        internal static PositioningLookup Read(
            Stream stream, int length, OtfGsubTable ownerTable)
        {
            long start = stream.Position;
            PositioningLookup table = new PositioningLookup();
            if (length > 0)
            {
                // Example: a lookup at 100 with length 50 in a 140-byte stream ends at 150, past
                // the end, so IsValid becomes false.
                table.IsValid = start + length <= stream.Length;
            }

            // ReadHeader must run first, because it supplies the lookupType and subtableOffsets
            // used below.
            LookupTable.ReadHeader(table, stream);
            // The array is sized from the offset count, so a lookup with no subtables gives an
            // empty array.
            table.subtables = new PositioningSubtable[table.subtableOffsets.Length];
            for (int i = 0; i < table.subtableOffsets.Length; i++)
            {
                // Subtable offsets are relative to the lookup start. A seek is needed before each
                // subtable because every reader leaves the stream at the end of its last child
                // table.
                stream.Seek(start + table.subtableOffsets[i], SeekOrigin.Begin);
                ushort lookupType = table.lookupType;
                // All subtables of a lookup share the lookup's type. An unlisted type matches no
                // case and leaves the slot null.
                switch (lookupType)
                {
                    case 1:
                        table.subtables[i] = SinglePositioning.Read(stream);
                        continue;
                    case 2:
                        table.subtables[i] = PairPositioning.Read(stream);
                        continue;
                    case 3:
                        table.subtables[i] = CursivePositioning.Read(stream);
                        continue;
                    case 4:
                        table.subtables[i] = MarkToBasePositioning.Read(stream);
                        continue;
                    case 5:
                        table.subtables[i] = MarkToLigaturePositioning.Read(stream);
                        continue;
                    case 6:
                        table.subtables[i] = MarkToMarkPositioning.Read(stream);
                        continue;
                    case 7:
                        table.subtables[i] = ContextPositioning.Read(stream, ownerTable);
                        continue;
                    case 8:
                        table.subtables[i] = OtfChainingContextPositioning.Read(stream, ownerTable);
                        continue;
                    case 9:
                        ushort extensionType;
                        // The unwrapped type returned by the extension is discarded here; the
                        // subtable object it returns is stored directly.
                        table.subtables[i] = ExtensionPositioning.Read(stream, ownerTable, out extensionType);
                        continue;
                }
            }

            return table;
        }

        public virtual string GetDescription()
        {
            return "Unknown lookup type";
        }
    }
    /// <summary>
    /// Named values for the lookup type numbers used as case labels in the readers above.
    /// </summary>
    internal class PositioningLookupType
    {
        internal const ushort Single = 1;
        internal const ushort Pair = 2;
        internal const ushort Cursive = 3;
        internal const ushort MarkToBase = 4;
        internal const ushort MarkToLigature = 5;
        internal const ushort MarkToMark = 6;
        internal const ushort Context = 7;
        internal const ushort ChainedContext = 8;
        internal const ushort Extension = 9;

        public PositioningLookupType()
        {}
    }

    internal class MarkArray : OtfTable
    {
        public MarkArray()
        {}

        /// <summary>
        /// Returns the mark records themselves, not a MarkArray object. A count of zero gives an
        /// empty array.
        /// </summary>
        internal static MarkRecord[] Read(Stream stream)
        {
            MarkRecord[] records = null;
            bool valid = true;
            // Saved as the base for every anchor offset in the records that follow.
            uint start = (uint)stream.Position;
            ushort count = OtfTable.ReadUInt16(stream, ref valid);
            records = new MarkRecord[count];
            // The records are fixed-size pairs stored back to back. This loop depends on each
            // MarkRecord.Read leaving the stream just after its own four bytes.
            for (ushort i = 0; i < count; i++)
            {
                records[i] = MarkRecord.Read(stream, start);
            }

            return records;
        }
    }

    internal class MarkRecord : OtfTable
    {
        /// <summary>
        /// Mark class of this mark, the index into the class dimension of the base, ligature or
        /// mark2 anchor arrays.
        /// </summary>
        private ushort markClass;
        private AnchorTable markAnchor;

        public MarkRecord()
        {}

        /// <summary>
        /// The stream must be at the record; the anchor offset is resolved against the mark array
        /// start passed in, not against the record.
        /// </summary>
        internal static MarkRecord Read(Stream stream, uint markArrayStart)
        {
            MarkRecord record = new MarkRecord();
            record.markClass = OtfTable.ReadUInt16(stream, ref record.isValid);
            ushort anchorOffset = OtfTable.ReadUInt16(stream, ref record.isValid);
            if (anchorOffset != 0)
            {
                // Saves the position so the anchor detour does not break the sequential reading of
                // the next record.
                long position = stream.Position;
                // Example: a mark array at 3000 with an anchor offset of 12 reads the anchor at
                // 3012.
                stream.Seek(markArrayStart + anchorOffset, SeekOrigin.Begin);
                record.markAnchor = AnchorTable.Read(stream);
                stream.Position = position;
            }

            return record;
        }
    }

    /// <summary>
    /// Mark-to-base attachment subtable: mark and base coverages, the mark records, and a
    /// base-by-class grid of anchors.
    /// </summary>
    internal class MarkToBasePositioning : PositioningSubtable
    {
        protected ushort format;
        private CoverageTable markCoverage;
        private CoverageTable baseCoverage;
        private MarkRecord[] markArray;
        /// <summary>
        /// Indexed as baseAnchors[base][markClass]; an entry is null where its anchor offset was
        /// zero.
        /// </summary>
        private AnchorTable[][] baseAnchors;

        public MarkToBasePositioning()
        {}

        internal ushort Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }

        internal static MarkToBasePositioning Read(Stream stream)
        {
            long start = stream.Position;
            MarkToBasePositioning lookup = new MarkToBasePositioning();
            lookup.format = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort markCoverageOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort baseCoverageOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort classCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort markArrayOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort baseArrayOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            // All four child tables are located by seeking, so their reading order does not depend
            // on their order in the file.
            if (markCoverageOffset > 0)
            {
                stream.Seek(start + markCoverageOffset, SeekOrigin.Begin);
                lookup.markCoverage = CoverageTable.Read(stream);
            }

            if (baseCoverageOffset > 0)
            {
                stream.Seek(start + baseCoverageOffset, SeekOrigin.Begin);
                lookup.baseCoverage = CoverageTable.Read(stream);
            }

            if (markArrayOffset > 0)
            {
                stream.Seek(start + markArrayOffset, SeekOrigin.Begin);
                lookup.markArray = MarkArray.Read(stream);
            }

            if (baseArrayOffset > 0)
            {
                stream.Seek(start + baseArrayOffset, SeekOrigin.Begin);
                ushort baseCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
                // The base array stores classCount anchor offsets per base in row-major order.
                ushort[] anchorOffsets = new ushort[baseCount * classCount];
                OtfTable.ReadUInt16Array(stream, anchorOffsets, ref lookup.isValid);
                lookup.baseAnchors = new AnchorTable[baseCount][];
                for (int i = 0; i < baseCount; i++)
                {
                    lookup.baseAnchors[i] = new AnchorTable[classCount];
                    for (int j = 0; j < classCount; j++)
                    {
                        // Example: with classCount 3, base 2 and class 1 use offset index 2*3+1 =
                        // 7.
                        if (anchorOffsets[i * classCount + j] != 0)
                        {
                            // Base anchor offsets are relative to the base array, so the base
                            // array offset is added to the subtable start.
                            stream.Seek(start + baseArrayOffset + anchorOffsets[i * classCount + j], SeekOrigin.Begin);
                            lookup.baseAnchors[i][j] = AnchorTable.Read(stream);
                        }
                    }
                }
            }

            return lookup;
        }

        public virtual string GetDescription()
        {
            return "Mark-to-Base attachment lookup - format 1";
        }
    }
    /// <summary>
    /// Mark-to-ligature attachment subtable, where each ligature has separate anchors per component
    /// and mark class.
    /// </summary>
    internal class MarkToLigaturePositioning : PositioningSubtable
    {
        protected ushort format;
        private CoverageTable markCoverage;
        private CoverageTable ligatureCoverage;
        private MarkRecord[] markArray;
        /// <summary>
        /// Indexed as ligatureAnchors[ligature][component][markClass], with null for absent
        /// anchors.
        /// </summary>
        private AnchorTable[][][] ligatureAnchors;

        public MarkToLigaturePositioning()
        {}

        internal ushort Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }

        internal static MarkToLigaturePositioning Read(Stream stream)
        {
            long start = stream.Position;
            MarkToLigaturePositioning lookup = new MarkToLigaturePositioning();
            lookup.format = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort markCoverageOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort ligatureCoverageOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort classCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort markArrayOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort ligatureArrayOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            if (markCoverageOffset > 0)
            {
                stream.Seek(start + markCoverageOffset, SeekOrigin.Begin);
                lookup.markCoverage = CoverageTable.Read(stream);
            }

            if (ligatureCoverageOffset > 0)
            {
                stream.Seek(start + ligatureCoverageOffset, SeekOrigin.Begin);
                lookup.ligatureCoverage = CoverageTable.Read(stream);
            }

            if (markArrayOffset > 0)
            {
                stream.Seek(start + markArrayOffset, SeekOrigin.Begin);
                lookup.markArray = MarkArray.Read(stream);
            }

            if (ligatureArrayOffset > 0)
            {
                stream.Seek(start + ligatureArrayOffset, SeekOrigin.Begin);
                ushort ligatureCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
                ushort[] ligatureOffsets = new ushort[ligatureCount];
                OtfTable.ReadUInt16Array(stream, ligatureOffsets, ref lookup.isValid);
                lookup.ligatureAnchors = new AnchorTable[ligatureCount][][];
                for (int i = 0; i < ligatureCount; i++)
                {
                    // Each ligature attach table sits at the ligature array start plus that
                    // ligature's offset.
                    stream.Seek(start + ligatureArrayOffset + ligatureOffsets[i], SeekOrigin.Begin);
                    // Each ligature has its own component count, so the second dimension can
                    // differ between ligatures.
                    ushort componentCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
                    lookup.ligatureAnchors[i] = new AnchorTable[componentCount][];
                    // One row of classCount anchor offsets per component, row-major, read straight
                    // after the component count.
                    ushort[] anchorOffsets = new ushort[componentCount * classCount];
                    OtfTable.ReadUInt16Array(stream, anchorOffsets, ref lookup.isValid);
                    for (int j = 0; j < componentCount; j++)
                    {
                        lookup.ligatureAnchors[i][j] = new AnchorTable[classCount];
                        for (int k = 0; k < classCount; k++)
                        {
                            if (anchorOffsets[j * classCount + k] != 0)
                            {
                                // Anchor offsets are relative to the ligature attach table.
                                // Example: start 0, ligature array 100, ligature offset 20 and
                                // anchor offset 6 give 126.
                                stream.Seek(start + ligatureArrayOffset + ligatureOffsets[i] + anchorOffsets[j * classCount + k], SeekOrigin.Begin);
                                lookup.ligatureAnchors[i][j][k] = AnchorTable.Read(stream);
                            }
                        }
                    }
                }
            }

            return lookup;
        }

        public virtual string GetDescription()
        {
            return "Mark-to-Ligature attachment lookup - format 1";
        }
    }
    /// <summary>
    /// Mark-to-mark attachment subtable: mark1 records give the attaching marks' classes and
    /// anchors, and mark2 anchors form a grid by class.
    /// </summary>
    internal class MarkToMarkPositioning : PositioningSubtable
    {
        protected ushort format;
        private CoverageTable mark1Coverage;
        private CoverageTable mark2Coverage;
        private MarkRecord[] mark1Array;
        /// <summary>
        /// Indexed as mark2Anchors[mark2][markClass]; null where the offset was zero.
        /// </summary>
        private AnchorTable[][] mark2Anchors;

        public MarkToMarkPositioning()
        {}

        internal ushort Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }

        internal static MarkToMarkPositioning Read(Stream stream)
        {
            long start = stream.Position;
            MarkToMarkPositioning lookup = new MarkToMarkPositioning();
            lookup.format = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort mark1CoverageOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort mark2CoverageOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort classCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort mark1ArrayOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort mark2ArrayOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            if (mark1CoverageOffset > 0)
            {
                stream.Seek(start + mark1CoverageOffset, SeekOrigin.Begin);
                lookup.mark1Coverage = CoverageTable.Read(stream);
            }

            if (mark2CoverageOffset > 0)
            {
                stream.Seek(start + mark2CoverageOffset, SeekOrigin.Begin);
                lookup.mark2Coverage = CoverageTable.Read(stream);
            }

            if (mark1ArrayOffset > 0)
            {
                stream.Seek(start + mark1ArrayOffset, SeekOrigin.Begin);
                lookup.mark1Array = MarkArray.Read(stream);
            }

            if (mark2ArrayOffset > 0)
            {
                stream.Seek(start + mark2ArrayOffset, SeekOrigin.Begin);
                ushort mark2Count = OtfTable.ReadUInt16(stream, ref lookup.isValid);
                // Row-major grid with classCount offsets per mark2 entry, read in one block.
                ushort[] anchorOffsets = new ushort[mark2Count * classCount];
                OtfTable.ReadUInt16Array(stream, anchorOffsets, ref lookup.isValid);
                lookup.mark2Anchors = new AnchorTable[mark2Count][];
                for (int i = 0; i < mark2Count; i++)
                {
                    lookup.mark2Anchors[i] = new AnchorTable[classCount];
                    for (int j = 0; j < classCount; j++)
                    {
                        if (anchorOffsets[i * classCount + j] != 0)
                        {
                            // Offsets are relative to the mark2 array, so they are added to both
                            // the subtable start and the mark2 array offset.
                            stream.Seek(start + mark2ArrayOffset + anchorOffsets[i * classCount + j], SeekOrigin.Begin);
                            lookup.mark2Anchors[i][j] = AnchorTable.Read(stream);
                        }
                    }
                }
            }

            return lookup;
        }

        public virtual string GetDescription()
        {
            return "Mark-to-Mark attachment lookup - format 1";
        }
    }
    /// <summary>
    /// Base for the pair adjustment formats. The value formats tell which value records each pair
    /// record contains.
    /// </summary>
    internal class PairPositioning : PositioningSubtable
    {
        protected ushort format;
        /// <summary>
        /// A nonzero value format means the matching value record is present in each pair record;
        /// zero means it is omitted.
        /// </summary>
        protected ushort valueFormat1;
        protected ushort valueFormat2;
        protected CoverageTable coverage;

        public PairPositioning()
        {}

        internal ushort Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }

        /// <summary>
        /// Returns null when the format word cannot be read or is not 1 or 2.
        /// </summary>
        internal static PairPositioning Read(Stream stream)
        {
            long start = stream.Position;
            PairPositioning lookup = null;
            bool valid = true;
            ushort format = OtfTable.ReadUInt16(stream, ref valid);
            if (valid)
            {
                // Steps back so the format reader's start is the subtable's first byte, which its
                // offsets are relative to.
                stream.Seek(-2, SeekOrigin.Current);
                switch (format)
                {
                    case 1:
                        lookup = PairPositioningFormat1.ReadFormat1(stream);
                        break;

                    case 2:
                        lookup = PairPositioningFormat2.ReadFormat2(stream);
                        break;
                }
            }

            return lookup;
        }
    }

    internal class PairPositioningFormat1 : PairPositioning
    {
        /// <summary>
        /// One array of pair records per pair set, in the order of the pair set offsets.
        /// </summary>
        private PairValueRecord[][] pairSets;

        internal PairPositioningFormat1()
        {}

        internal static PairPositioningFormat1 ReadFormat1(Stream stream)
        {
            long start = stream.Position;
            PairPositioningFormat1 lookup = new PairPositioningFormat1();
            lookup.format = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort coverageOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            lookup.valueFormat1 = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            lookup.valueFormat2 = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort pairSetCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort[] pairSetOffsets = new ushort[pairSetCount];
            OtfTable.ReadUInt16Array(stream, pairSetOffsets, ref lookup.isValid);
            lookup.pairSets = new PairValueRecord[pairSetCount][];
            for (int i = 0; i < pairSetCount; i++)
            {
                // Each pair set holds a count followed by that many records stored back to back,
                // so only one seek is needed per set.
                stream.Seek(start + pairSetOffsets[i], SeekOrigin.Begin);
                ushort pairCount = OtfTable.ReadUInt16(stream, ref lookup.isValid);
                lookup.pairSets[i] = new PairValueRecord[pairCount];
                for (int j = 0; j < pairCount; j++)
                {
                    // Format 1 records begin with the second glyph id, so readSecondGlyph is true.
                    lookup.pairSets[i][j] = PairValueRecord.Read(stream, true, lookup.valueFormat1, lookup.valueFormat2);
                }
            }

            // Coverage is read last. Every table here is reached by an absolute seek, so this
            // order does not affect the other reads.
            if (coverageOffset > 0)
            {
                stream.Seek(start + coverageOffset, SeekOrigin.Begin);
                lookup.coverage = CoverageTable.Read(stream);
            }

            return lookup;
        }

        public virtual string GetDescription()
        {
            return "Pair adjustment lookup - format 1";
        }
    }
    internal class PairPositioningFormat2 : PairPositioning
    {
        OtfClassDefinition classDefinition1;
        OtfClassDefinition classDefinition2;
        /// <summary>
        /// Grid of class1Count by class2Count records, indexed as class1Records[class1][class2].
        /// </summary>
        private PairValueRecord[][] class1Records;

        internal PairPositioningFormat2()
        {}

        internal static PairPositioningFormat2 ReadFormat2(Stream stream)
        {
            long start = stream.Position;
            PairPositioningFormat2 lookup = new PairPositioningFormat2();
            lookup.format = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort coverageOffset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            lookup.valueFormat1 = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            lookup.valueFormat2 = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort classDef1Offset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort classDef2Offset = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort class1Count = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            ushort class2Count = OtfTable.ReadUInt16(stream, ref lookup.isValid);
            // The class grid follows the header directly, so it is read with no seek and must come
            // before any seek below moves the stream. Example: class counts 2 and 3 give six
            // records, and class1 1, class2 2 is the sixth.
            lookup.class1Records = new PairValueRecord[class1Count][];
            for (int i = 0; i < class1Count; i++)
            {
                lookup.class1Records[i] = new PairValueRecord[class2Count];
                for (int j = 0; j < class2Count; j++)
                {
                    // Format 2 records have no second glyph field, so readSecondGlyph is false.
                    lookup.class1Records[i][j] = PairValueRecord.Read(stream, false, lookup.valueFormat1, lookup.valueFormat2);
                }
            }

            if (coverageOffset > 0)
            {
                stream.Seek(start + coverageOffset, SeekOrigin.Begin);
                lookup.coverage = CoverageTable.Read(stream);
            }

            // Each class definition is read only when its offset is nonzero; otherwise the field
            // stays null.
            if (classDef1Offset > 0)
            {
                stream.Seek(start + classDef1Offset, SeekOrigin.Begin);
                lookup.classDefinition1 = OtfClassDefinition.Read(stream);
            }

            if (classDef2Offset > 0)
            {
                stream.Seek(start + classDef2Offset, SeekOrigin.Begin);
                lookup.classDefinition2 = OtfClassDefinition.Read(stream);
            }

            return lookup;
        }

        public virtual string GetDescription()
        {
            return "Pair adjustment lookup - format 2";
        }
    }
    /// <summary>
    /// One pair adjustment record: an optional second glyph plus optional value records for the
    /// first and second glyph.
    /// </summary>
    internal class PairValueRecord : OtfTable
    {
        private ushort secondGlyph;
        private OtfValueRecord value1;
        private OtfValueRecord value2;

        public PairValueRecord()
        {}

        /// <summary>
        /// The stream must be at the record. Reads continue in sequence, so the caller's next
        /// record begins where this one ends.
        /// </summary>
        internal static PairValueRecord Read(
            Stream stream, bool readSecondGlyph, ushort valueFormat1, ushort valueFormat2)
        {
            PairValueRecord record = new PairValueRecord();
            // Only format 1 pair records carry the second glyph id. Format 2 leaves secondGlyph at
            // zero.
            if (readSecondGlyph)
            {
                record.secondGlyph = OtfTable.ReadUInt16(stream, ref record.isValid);
            }

            // A zero value format means the record holds no first value, so value1 stays null and
            // nothing is read.
            if (valueFormat1 != 0)
            {
                record.value1 = OtfValueRecord.Read(stream);
            }

            if (valueFormat2 != 0)
            {
                record.value2 = OtfValueRecord.Read(stream);
            }

            return record;
        }
    }
}
