/*
 * Maps character codes from PDF content to CIDs, using a parsed CMap stream, an identity map or a
 * named predefined map. Parse, AddCid and AddCidRange fill the segment list. OptimizeSegments then
 * sorts and merges that list, which GetCid and GetCids need because they binary-search it by code.
 * ReadCode splits a byte string into codes using the codespace ranges before lookup. Segments of
 * some kinds keep their CIDs in the shared chars2 pool and store only an index into it. A code
 * that no segment covers is passed on to the chained Next map.
 */
using System;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal partial class CMap
    {
        private string name;
        /// <summary>
        /// Fallback map that GetCid and GetCids consult when no segment of this map covers a code;
        /// null ends the chain.
        /// </summary>
        private CMap next;
        private bool twoBytes;
        /// <summary>
        /// Codespace ranges that ReadCode matches by byte length and value.
        /// </summary>
        private System.Collections.Generic.List<CodeSpaceRange> ranges;
        /// <summary>
        /// Mapping segments, each covering Low through High with a Kind and a Cid. They must be
        /// sorted by Low, as OptimizeSegments leaves them, for the binary searches in GetCid and
        /// GetCids to work.
        /// </summary>
        private System.Collections.Generic.List<CMapSegment> chars;
        /// <summary>
        /// Shared pool of ushort values: outputMap segments index it once per code, and
        /// containerSet segments point at a count followed by that many CIDs.
        /// </summary>
        private System.Collections.Generic.List<ushort> chars2;
        
        internal CMap()
        {
            ranges = new System.Collections.Generic.List<CodeSpaceRange>();
            chars = new System.Collections.Generic.List<CMapSegment>();
            chars2 = new System.Collections.Generic.List<ushort>();
        }
        
        internal string Name
        {
            get => name;
            set => name = value;
        }
        
        internal CMap Next
        {
            get => next;
            set => next = value;
        }
        
        internal bool TwoBytes
        {
            get => twoBytes;
            set => twoBytes = value;
        }
        
        internal System.Collections.Generic.List<CodeSpaceRange> Ranges => ranges;
        
        internal System.Collections.Generic.List<CMapSegment> Chars => chars;
        
        internal System.Collections.Generic.List<ushort> Chars2 => chars2;
        
        /// <summary>
        /// Appends a value to chars2 and returns false once the pool holds 65536 entries, so every
        /// pool index fits the ushort Cid field. On false, callers keep the segment unmerged.
        /// </summary>
        private bool AddToCMap(ushort code)
        {
            if (chars2.Count >= 65536)
                return false;
            
            chars2.Add(code);
            return true;
        }
        
        /// <summary>
        /// Adds one segment that maps codes low..high to CIDs counting up from cid; an inverted
        /// range adds nothing. Spans over 16383 are split recursively, and the second part starts
        /// at low + 16383 with cid + 16383, so the shared boundary code gets the same CID either
        /// way. Example: 0..65535 from CreateIdentity becomes five segments starting at 0, 16383,
        /// 32766, 49149 and 65532.
        /// </summary>
        internal void AddCidRange(ushort lowScalarValue, ushort highScalarValue, CommandHelper kind, ushort cid)
        {
            if (lowScalarValue > highScalarValue)
                return;
            
            if (highScalarValue - lowScalarValue > 16383)
            {
                AddCidRange(lowScalarValue, (ushort)(lowScalarValue + 16383), kind, cid);
                AddCidRange((ushort)(lowScalarValue + 16383), highScalarValue, kind, (ushort)(cid + 16383));
            }
            else
            {
                var range = new CMapSegment();
                range.Low = lowScalarValue;
                range.Span = (ushort)(highScalarValue - lowScalarValue);
                range.Kind = kind;
                range.Cid = cid;
                chars.Add(range);
            }
        }
        
        internal void AddCid(ushort lowScalarValue, ushort highScalarValue, ushort cid)
        {
            // A single code is stored with kind address and a real range with previousAddress;
            // OptimizeSegments merges the two kinds differently.
            AddCidRange(lowScalarValue, highScalarValue, highScalarValue - lowScalarValue == 0 ? CommandHelper.address : CommandHelper.previousAddress, cid);
        }
        
        /// <summary>
        /// Sorts the segments by Low and compacts them in place. currentIndex marks the last kept
        /// segment; each later segment is either merged into it or copied into the next slot, and
        /// the leftover tail is removed at the end. Only neighbours whose codes touch are merged,
        /// and a merged span stays within 16383.
        /// </summary>
        internal void OptimizeSegments()
        {
            if (chars.Count <= 1)
                return;
            
            chars.Sort(CMapSegment.CompareByLow);
            var currentIndex = 0;
            var next = chars[1];
            for (var nextIndex = 1; nextIndex < chars.Count; nextIndex++)
            {
                if (next.Kind == CommandHelper.containerSet)
                {
                    chars[++currentIndex] = chars[nextIndex];
                    continue;
                }
                
                // The codes are adjacent: the next segment starts right after the current one
                // ends.
                if (chars[currentIndex].High + 1 == chars[nextIndex].Low)
                {
                    // The CIDs also continue: the current segment's last CID plus one equals the
                    // next segment's first CID. Example: 0x20→5 followed by 0x21→6 passes, and the
                    // current segment becomes previousAddress 0x20..0x21 starting at CID 5.
                    if (chars[currentIndex].High - chars[currentIndex].Low + chars[currentIndex].Cid + 1 == chars[nextIndex].Cid)
                    {
                        if (chars[currentIndex].Kind == CommandHelper.address || chars[currentIndex].Kind == CommandHelper.previousAddress)
                        {
                            if (chars[nextIndex].High - chars[currentIndex].Low <= 16383)
                            {
                                chars[currentIndex].Kind = CommandHelper.previousAddress;
                                chars[currentIndex].Span = (ushort)(chars[nextIndex].High - chars[currentIndex].Low);
                                continue;
                            }
                        }
                        
                        // An outputMap segment's pool entries are the last ones in chars2, because
                        // a segment is never revisited once currentIndex moves past it. Appending
                        // the next code's CID therefore extends it by exactly one code.
                        if (chars[currentIndex].Kind == CommandHelper.outputMap && chars[nextIndex].Kind == CommandHelper.address)
                        {
                            if (chars[nextIndex].High - chars[currentIndex].Low <= 16383)
                            {
                                if (AddToCMap(chars[nextIndex].Cid))
                                    chars[currentIndex].Span = (ushort)(chars[nextIndex].High - chars[currentIndex].Low);
                                else
                                    chars[++currentIndex] = chars[nextIndex];

                                continue;
                            }
                        }
                        
                        if (chars[currentIndex].Kind == CommandHelper.outputMap)
                        {
                            if (chars[nextIndex].Kind == CommandHelper.previousAddress)
                            {
                                chars[++currentIndex] = chars[nextIndex];
                                continue;
                            }
                        }
                        
                        chars[++currentIndex] = chars[nextIndex];
                    }
                    else
                    {
                        // The CIDs jump, so two single codes become one outputMap whose Cid is the
                        // pool index of the first of the two appended CIDs. Example: 0x20→5 and
                        // 0x21→9 with an empty pool give chars2 [5, 9] and an outputMap 0x20..0x21
                        // with Cid 0, so GetCid(0x21) reads chars2[1] = 9.
                        if (chars[currentIndex].Kind == CommandHelper.address)
                        {
                            if (chars[nextIndex].Kind == CommandHelper.address)
                            {
                                if (AddToCMap(chars[currentIndex].Cid) && AddToCMap(chars[nextIndex].Cid))
                                {
                                    chars[currentIndex].Kind = CommandHelper.outputMap;
                                    chars[currentIndex].Span = (ushort)(chars[nextIndex].High - chars[currentIndex].Low);
                                    chars[currentIndex].Cid = (ushort)(chars2.Count - 2);
                                }
                                else
                                    chars[++currentIndex] = chars[nextIndex];

                                continue;
                            }
                        }
                        
                        if (chars[currentIndex].Kind == CommandHelper.outputMap)
                        {
                            if (chars[nextIndex].Kind == CommandHelper.address)
                            {
                                if (chars[nextIndex].High - chars[currentIndex].Low <= 16383)
                                {
                                    if (AddToCMap(chars[nextIndex].Cid))
                                        chars[currentIndex].Span = (ushort)(chars[nextIndex].High - chars[currentIndex].Low);
                                    else
                                        chars[++currentIndex] = chars[nextIndex];

                                    continue;
                                }
                            }
                        }
                        
                        chars[++currentIndex] = chars[nextIndex];
                    }
                }
                else
                    chars[++currentIndex] = chars[nextIndex];
            }
            
            // Drops the slots past the last kept segment; if three segments merged into one,
            // currentIndex is 0 and two entries are removed.
            chars.RemoveRange(currentIndex + 1, chars.Count - currentIndex - 1);
        }
        
        /// <summary>
        /// Reads one code starting at charCodeOffset. It appends up to four bytes big-endian and,
        /// after each byte, tests the codespace ranges of that byte length; the first hit ends the
        /// read. Example: bytes 0x81 0x40, with a 1-byte range 0x00..0x80 and a 2-byte range
        /// 0x8140..0x9FFC, miss at 0x81 and match 0x8140, so consumed is 2. With no match, one byte
        /// is consumed and 0 is returned so the caller still moves forward.
        /// </summary>
        internal int ReadCode(byte[] charCode, int charCodeOffset, out int consumed)
        {
            var code = 0;
            var length = Math.Min(charCode.Length - charCodeOffset, 4);
            for (var i = 0; i < length; i++)
            {
                code = (code << 8) | charCode[i + charCodeOffset];
                for (var j = 0; j < ranges.Count; j++)
                {
                    if (ranges[j].CodeLength == i + 1)
                    {
                        if (code >= ranges[j].Low)
                        {
                            if (code <= ranges[j].High)
                            {
                                consumed = i + 1;
                                return code;
                            }
                        }
                    }
                }
            }
            
            consumed = 1;
            return 0;
        }
        /// <summary>
        /// Binary-searches the sorted segments for the one covering code and computes code - Low +
        /// Cid. For outputMap that value is a pool index, containerSet gives -1, and other kinds
        /// return it as the CID. Unmatched codes go to Next; -1 means no map in the chain covers
        /// the code.
        /// </summary>
        internal int GetCid(int code)
        {
            var rangeLow = 0;
            var rangeHigh = chars.Count - 1;
            while (rangeLow <= rangeHigh)
            {
                var range = (rangeLow + rangeHigh) >> 1;
                if (code < chars[range].Low)
                    rangeHigh = range - 1;
                else if (code > chars[range].High)
                    rangeLow = range + 1;
                else
                {
                    var cid = code - chars[range].Low + chars[range].Cid;
                    if (chars[range].Kind == CommandHelper.outputMap)
                        return cid >= 0 && cid < chars2.Count ? chars2[cid] : -1;

                    if (chars[range].Kind == CommandHelper.containerSet)
                        return -1;

                    return cid;
                }
            }
            
            return next?.GetCid(code) ?? -1;
        }
        /// <summary>
        /// Like GetCid, but can yield several CIDs: it writes them into cidArray and returns how
        /// many, or 0 when nothing in the chain covers the code. Single-CID kinds need cidArray to
        /// hold at least one element.
        /// </summary>
        internal int GetCids(int code, int[] cidArray)
        {
            var rangeLow = 0;
            var rangeHigh = chars.Count - 1;
            while (rangeLow <= rangeHigh)
            {
                var range = (rangeLow + rangeHigh) >> 1;
                if (code < chars[range].Low)
                    rangeHigh = range - 1;
                else if (code > chars[range].High)
                    rangeLow = range + 1;
                else
                {
                    var cid = code - chars[range].Low + chars[range].Cid;
                    if (chars[range].Kind == CommandHelper.outputMap)
                    {
                        if (cid < 0 || cid >= chars2.Count)
                            return 0;

                        cidArray[0] = chars2[cid];
                        return 1;
                    }
                    if (chars[range].Kind == CommandHelper.containerSet)
                    {
                        // For containerSet, the Cid field is a pool position that holds a count,
                        // followed by that many CIDs.
                        int start = chars[range].Cid;
                        if (start >= chars2.Count)
                            return 0;

                        // The count is clamped to the pool entries after start and to the room in
                        // cidArray. Example: a pool holding 3, 10, 11, 12 from start, with a
                        // 2-element cidArray, copies 10 and 11 and returns 2.
                        var count = Math.Min((int)chars2[start], Math.Min(chars2.Count - start - 1, cidArray.Length));
                        for (var i = 0; i < count; i++)
                            cidArray[i] = chars2[start + i + 1];
                        
                        return count;
                    }
                    
                    cidArray[0] = cid;
                    return 1;
                }
            }
            
            return next?.GetCids(code, cidArray) ?? 0;
        }

        /// <summary>
        /// Builds a map with one codespace range of codeLength bytes over 0..65535, where each code
        /// maps to the CID of the same value; twoBytes picks the H or V suffix of the name.
        /// </summary>
        internal static CMap CreateIdentity(bool twoBytes, int codeLength)
        {
            var map = new CMap();
            map.Name = "Identity-" + (twoBytes ? "H" : "V");
            map.TwoBytes = twoBytes;
            map.Ranges.Add(new CodeSpaceRange((ushort)codeLength, 0, 65535));
            map.AddCid(0, 65535, 0);
            map.OptimizeSegments();
            return map;
        }
        
        /// <summary>
        /// Scans the decoded stream token by token. Begin and end keywords switch between
        /// codespace, char and range sections, and tokens inside a section are collected into
        /// number as value and byte-length pairs. A codespace entry or a char entry (code, CID)
        /// completes after two tokens, and a range entry (low, high, CID) after three. Tokens
        /// outside any section are ignored, and the segments are optimized before the map is
        /// returned.
        /// </summary>
        internal static CMap Parse(PdfCosStream cmapStream)
        {
            var cmap = new CMap();
            cmap.TwoBytes = true;
            var bytes = new byte[16384];
            var inCidChar = false;
            var inCidRange = false;
            var inCodeSpaceRange = false;
            var lexer = cmapStream.DecodedStream as PdfBlockStream;
            var endOfFile = false;
            var length = 0;
            var numberCount = 0;
            var number = new ushort[128];
            var tokenizer = new PdfLexer(lexer);
            var tokenType = PdfTokenType.EndOfFile;
            while (!endOfFile)
            {
                length = tokenizer.ReadToken(bytes, out tokenType);
                if (length < 0 || tokenType == PdfTokenType.EndOfFile)
                {
                    endOfFile = true;
                    break;
                }
                
                var keyword = Encoding.UTF8.GetString(bytes, 0, length).Trim();
                if (keyword == "begincodespacerange")
                {
                    inCodeSpaceRange = true;
                    numberCount = 0;
                }
                else if (keyword == "endcodespacerange")
                    inCodeSpaceRange = false;
                else if (keyword == "begincidchar" || keyword == "beginbfchar")
                {
                    inCidChar = true;
                    numberCount = 0;
                }
                else if (keyword == "begincidrange" || keyword == "beginbfrange")
                {
                    inCidRange = true;
                    numberCount = 0;
                }
                else if (keyword == "endcidchar" || keyword == "endbfchar")
                    inCidChar = false;
                else if (keyword == "endcidrange" || keyword == "endbfrange")
                    inCidRange = false;
                else if (inCodeSpaceRange)
                {
                    // Stores the code value and then the token's byte length; the low token's
                    // length becomes the range's code length.
                    number[numberCount++] = ParseCode(bytes, length);
                    number[numberCount++] = (ushort)length;
                    if (numberCount == 4)
                    {
                        cmap.Ranges.Add(new CodeSpaceRange(number[1], number[0], number[2]));
                        numberCount = 0;
                    }
                }
                else if (inCidChar || inCidRange)
                {
                    // String tokens are read as 1- or 2-byte big-endian codes and other tokens as
                    // decimal numbers, so hex codes and CID numbers each fit one ushort slot.
                    if (tokenType == PdfTokenType.String)
                        number[numberCount++] = ParseCode(bytes, length);
                    else
                        number[numberCount++] = (ushort)ParseNumber(bytes, length);
                    
                    number[numberCount++] = (ushort)length;
                    if (numberCount == 4)
                    {
                        if (inCidChar)
                        {
                            // number[0] is the code and number[2] the CID; the byte lengths in the
                            // odd slots are not used here.
                            cmap.AddCidRange(number[0], number[0], CommandHelper.address, number[2]);
                            numberCount = 0;
                        }
                        else if (!inCidRange)
                            numberCount = 0;
                    }
                    
                    if (numberCount == 6)
                    {
                        if (inCidRange)
                            cmap.AddCidRange(number[0], number[2], CommandHelper.previousAddress, number[4]);
                        
                        numberCount = 0;
                    }
                }
            }
            
            cmap.OptimizeSegments();
            return cmap;
        }
        
        /// <summary>
        /// Copies one whitespace-delimited token from stream into bytes. Leading space, LF, CR and
        /// tab are skipped, and the read stops at the next such byte, at end of stream or when
        /// bytes is full. Returns the byte count, which is 0 at end of stream.
        /// </summary>
        private static int ReadToken(System.IO.Stream stream, byte[] bytes)
        {
            var count = 0;
            var lastChar = 0;
            var inToken = false;
            while (count < bytes.Length)
            {
                lastChar = stream.ReadByte();
                if (lastChar == -1)
                    break;
                
                if (lastChar == 32 || lastChar == 10 || lastChar == 13 || lastChar == 9)
                {
                    if (inToken)
                        break;
                    
                    continue;
                }
                
                bytes[count++] = (byte)lastChar;
                inToken = true;
            }
            
            return count;
        }
        
        /// <summary>
        /// A 1-byte code is its byte and a 2-byte code is read big-endian, so 0x81 0x40 gives
        /// 33088; any other length gives 0.
        /// </summary>
        private static ushort ParseCode(byte[] codeArray, int length)
        {
            ushort ret = 0;
            if (length == 1)
                ret = codeArray[0];
            else if (length == 2)
                ret = (ushort)((256 * codeArray[0]) + codeArray[1]);
            
            return ret;
        }
        
        /// <summary>
        /// Reads ASCII decimal digits from the last one backwards with a growing place value, so
        /// '1','2','3' gives 3 + 20 + 100 = 123. There is no sign or digit check, so the input must
        /// be digits only.
        /// </summary>
        private static int ParseNumber(byte[] numberArray, int length)
        {
            var ret = 0;
            var step = 1;
            for (var i = length - 1; i >= 0; i--)
            {
                ret += (numberArray[i] - '0') * step;
                step *= 10;
            }
            return ret;
        }
        
        /// <summary>
        /// Maps a PDF name, including its leading slash, to the loader of a built-in map; several
        /// names share one loader. A null name returns null, and any name not listed throws
        /// NotSupportedException.
        /// </summary>
        internal static CMap GetPredefined(string name)
        {
            CMap map = null;
            if (name != null)
            {
                switch (name)
                {
                    case "/Adobe-CNS1-UCS2":
                        map = LoadAdobeCns1Ucs2();
                        break;
                        
                    case "/Adobe-GB1-UCS2":
                        map = LoadAdobeGb1Ucs2();
                        break;
                        
                    case "/Adobe-Japan1-UCS2":
                    case "/Adobe-Japan2-UCS2":
                        map = LoadAdobeJapan1Ucs2();
                        break;
                        
                    case "/Adobe-Korea1-UCS2":
                        map = LoadAdobeKorea1Ucs2();
                        break;
                        
                    case "/83pv-RKSJ-H":
                        map = Load83pvRksjH();
                        break;
                        
                    case "/90ms-RKSJ-H":
                    case "/90ms-RKSJ-V":
                        map = Load90msRksjH();
                        break;
                        
                    case "/90msp-RKSJ-H":
                        map = Load90mspRksjH();
                        break;
                        
                    case "/UniCNS-UCS2-H":
                        map = LoadUniCnsUcs2H();
                        break;
                        
                    case "/UniCNS-UTF16-H":
                        map = LoadUniCnsUtf16H();
                        break;
                        
                    case "/UniGB-UCS2-H":
                        map = LoadUniGbUcs2H();
                        break;
                        
                    case "/UniGB-UCS2-V":
                        map = CreateUniGbUcs2V();
                        break;
                        
                    case "/UniGB-UTF16-H":
                        map = LoadUniGbUtf16H();
                        break;
                        
                    case "/GBK-EUC-H":
                    case "/GBKp-EUC-H":
                        map = LoadGbkEucH();
                        break;
                        
                    case "/GBK2K-H":
                    case "/GBK2K-V":
                        map = LoadGbk2kH();
                        break;
                        
                    case "/UniJIS-UCS2-H":
                    case "/UniJIS-UTF16-H":
                        map = LoadUniJisUcs2H();
                        break;
                        
                    case "/UniJIS-UCS2-HW-H":
                        map = CreateUniJisUcs2HwH();
                        break;
                        
                    case "/KSCpc-EUC-H":
                        map = LoadKscPcEucH();
                        break;
                        
                    case "/KSCms-UHC-H":
                        map = LoadKscMsUhcH();
                        break;
                        
                    case "/KSC-EUC-H":
                        map = LoadKscEucH();
                        break;
                        
                    case "/UniKS-UCS2-H":
                        map = LoadUniKsUcs2H();
                        break;
                        
                    case "/UniKS-UTF16-H":
                        map = LoadUniKsUtf16H();
                        break;
                        
                    default:
                        throw new System.NotSupportedException();
                }
            }
            
            return map;
        }
    }
}
