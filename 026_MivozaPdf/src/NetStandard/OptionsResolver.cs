using System;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal partial class OptionsResolver
    {
        private string name;
        private OptionsResolver next;
        private bool twoBytes;
        private System.Collections.Generic.List<PartitionCollection> ranges;
        private System.Collections.Generic.List<PageToken> chars;
        private System.Collections.Generic.List<ushort> chars2;
        
        internal OptionsResolver()
        {
            ranges = new System.Collections.Generic.List<PartitionCollection>();
            chars = new System.Collections.Generic.List<PageToken>();
            chars2 = new System.Collections.Generic.List<ushort>();
        }
        
        internal string Name
        {
            get => name;
            set => name = value;
        }
        
        internal OptionsResolver Next
        {
            get => next;
            set => next = value;
        }
        
        internal bool TwoBytes
        {
            get => twoBytes;
            set => twoBytes = value;
        }
        
        internal System.Collections.Generic.List<PartitionCollection> Ranges => ranges;
        
        internal System.Collections.Generic.List<PageToken> Chars => chars;
        
        internal System.Collections.Generic.List<ushort> Chars2 => chars2;
        
        private bool AddToCMap(ushort code)
        {
            if (chars2.Count >= 65536)
                return false;
            
            chars2.Add(code);
            return true;
        }
        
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
                var range = new PageToken();
                range.AddDialog = lowScalarValue;
                range.CloneBuilder = (ushort)(highScalarValue - lowScalarValue);
                range.OpenEditor = kind;
                range.CloseAspect = cid;
                chars.Add(range);
            }
        }
        
        internal void AddCid(ushort lowScalarValue, ushort highScalarValue, ushort cid)
        {
            AddCidRange(lowScalarValue, highScalarValue, highScalarValue - lowScalarValue == 0 ? CommandHelper.address : CommandHelper.previousAddress, cid);
        }
        
        internal void OptimizeSegments()
        {
            if (chars.Count <= 1)
                return;
            
            chars.Sort(PageToken.ExitActivity);
            var currentIndex = 0;
            var next = chars[1];
            for (var nextIndex = 1; nextIndex < chars.Count; nextIndex++)
            {
                if (next.OpenEditor == CommandHelper.containerSet)
                {
                    chars[++currentIndex] = chars[nextIndex];
                    continue;
                }
                
                if (chars[currentIndex].BatchBuildClient + 1 == chars[nextIndex].AddDialog)
                {
                    if (chars[currentIndex].BatchBuildClient - chars[currentIndex].AddDialog + chars[currentIndex].CloseAspect + 1 == chars[nextIndex].CloseAspect)
                    {
                        if (chars[currentIndex].OpenEditor == CommandHelper.address || chars[currentIndex].OpenEditor == CommandHelper.previousAddress)
                        {
                            if (chars[nextIndex].BatchBuildClient - chars[currentIndex].AddDialog <= 16383)
                            {
                                chars[currentIndex].OpenEditor = CommandHelper.previousAddress;
                                chars[currentIndex].CloneBuilder = (ushort)(chars[nextIndex].BatchBuildClient - chars[currentIndex].AddDialog);
                                continue;
                            }
                        }
                        
                        if (chars[currentIndex].OpenEditor == CommandHelper.outputMap && chars[nextIndex].OpenEditor == CommandHelper.address)
                        {
                            if (chars[nextIndex].BatchBuildClient - chars[currentIndex].AddDialog <= 16383)
                            {
                                if (AddToCMap(chars[nextIndex].CloseAspect))
                                    chars[currentIndex].CloneBuilder = (ushort)(chars[nextIndex].BatchBuildClient - chars[currentIndex].AddDialog);
                                else
                                    chars[++currentIndex] = chars[nextIndex];

                                continue;
                            }
                        }
                        
                        if (chars[currentIndex].OpenEditor == CommandHelper.outputMap)
                        {
                            if (chars[nextIndex].OpenEditor == CommandHelper.previousAddress)
                            {
                                chars[++currentIndex] = chars[nextIndex];
                                continue;
                            }
                        }
                        
                        chars[++currentIndex] = chars[nextIndex];
                    }
                    else
                    {
                        if (chars[currentIndex].OpenEditor == CommandHelper.address)
                        {
                            if (chars[nextIndex].OpenEditor == CommandHelper.address)
                            {
                                if (AddToCMap(chars[currentIndex].CloseAspect) && AddToCMap(chars[nextIndex].CloseAspect))
                                {
                                    chars[currentIndex].OpenEditor = CommandHelper.outputMap;
                                    chars[currentIndex].CloneBuilder = (ushort)(chars[nextIndex].BatchBuildClient - chars[currentIndex].AddDialog);
                                    chars[currentIndex].CloseAspect = (ushort)(chars2.Count - 2);
                                }
                                else
                                    chars[++currentIndex] = chars[nextIndex];

                                continue;
                            }
                        }
                        
                        if (chars[currentIndex].OpenEditor == CommandHelper.outputMap)
                        {
                            if (chars[nextIndex].OpenEditor == CommandHelper.address)
                            {
                                if (chars[nextIndex].BatchBuildClient - chars[currentIndex].AddDialog <= 16383)
                                {
                                    if (AddToCMap(chars[nextIndex].CloseAspect))
                                        chars[currentIndex].CloneBuilder = (ushort)(chars[nextIndex].BatchBuildClient - chars[currentIndex].AddDialog);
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
            
            chars.RemoveRange(currentIndex + 1, chars.Count - currentIndex - 1);
        }
        
        internal int ReadCode(byte[] charCode, int charCodeOffset, out int consumed)
        {
            var code = 0;
            var length = Math.Min(charCode.Length - charCodeOffset, 4);
            for (var i = 0; i < length; i++)
            {
                code = (code << 8) | charCode[i + charCodeOffset];
                for (var j = 0; j < ranges.Count; j++)
                {
                    if (ranges[j].CloseBitmap == i + 1)
                    {
                        if (code >= ranges[j].AddDialog)
                        {
                            if (code <= ranges[j].CloneBuilder)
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
        internal int GetCid(int code)
        {
            var rangeLow = 0;
            var rangeHigh = chars.Count - 1;
            while (rangeLow <= rangeHigh)
            {
                var range = (rangeLow + rangeHigh) >> 1;
                if (code < chars[range].AddDialog)
                    rangeHigh = range - 1;
                else if (code > chars[range].BatchBuildClient)
                    rangeLow = range + 1;
                else
                {
                    var cid = code - chars[range].AddDialog + chars[range].CloseAspect;
                    if (chars[range].OpenEditor == CommandHelper.outputMap)
                        return cid >= 0 && cid < chars2.Count ? chars2[cid] : -1;

                    if (chars[range].OpenEditor == CommandHelper.containerSet)
                        return -1;

                    return cid;
                }
            }
            
            return next?.GetCid(code) ?? -1;
        }
        internal int GetCids(int code, int[] cidArray)
        {
            var rangeLow = 0;
            var rangeHigh = chars.Count - 1;
            while (rangeLow <= rangeHigh)
            {
                var range = (rangeLow + rangeHigh) >> 1;
                if (code < chars[range].AddDialog)
                    rangeHigh = range - 1;
                else if (code > chars[range].BatchBuildClient)
                    rangeLow = range + 1;
                else
                {
                    var cid = code - chars[range].AddDialog + chars[range].CloseAspect;
                    if (chars[range].OpenEditor == CommandHelper.outputMap)
                    {
                        if (cid < 0 || cid >= chars2.Count)
                            return 0;

                        cidArray[0] = chars2[cid];
                        return 1;
                    }
                    if (chars[range].OpenEditor == CommandHelper.containerSet)
                    {
                        int start = chars[range].CloseAspect;
                        if (start >= chars2.Count)
                            return 0;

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

        internal static OptionsResolver CreateIdentity(bool twoBytes, int codeLength)
        {
            var map = new OptionsResolver();
            map.Name = "Identity-" + (twoBytes ? "H" : "V");
            map.TwoBytes = twoBytes;
            map.Ranges.Add(new PartitionCollection((ushort)codeLength, 0, 65535));
            map.AddCid(0, 65535, 0);
            map.OptimizeSegments();
            return map;
        }
        
        internal static OptionsResolver Parse(PdfCosStream cmapStream)
        {
            var cmap = new OptionsResolver();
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
            var tokenType = PackageDictionary.captionAvailable;
            while (!endOfFile)
            {
                length = tokenizer.ReadToken(bytes, out tokenType);
                if (length < 0 || tokenType == PackageDictionary.captionAvailable)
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
                    number[numberCount++] = ParseCode(bytes, length);
                    number[numberCount++] = (ushort)length;
                    if (numberCount == 4)
                    {
                        cmap.Ranges.Add(new PartitionCollection(number[1], number[0], number[2]));
                        numberCount = 0;
                    }
                }
                else if (inCidChar || inCidRange)
                {
                    if (tokenType == PackageDictionary.rootData)
                        number[numberCount++] = ParseCode(bytes, length);
                    else
                        number[numberCount++] = (ushort)ParseNumber(bytes, length);
                    
                    number[numberCount++] = (ushort)length;
                    if (numberCount == 4)
                    {
                        if (inCidChar)
                        {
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
        
        private static ushort ParseCode(byte[] codeArray, int length)
        {
            ushort ret = 0;
            if (length == 1)
                ret = codeArray[0];
            else if (length == 2)
                ret = (ushort)((256 * codeArray[0]) + codeArray[1]);
            
            return ret;
        }
        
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
        
        internal static OptionsResolver GetPredefined(string name)
        {
            OptionsResolver map = null;
            if (name != null)
            {
                switch (name)
                {
                    case "/Adobe-CNS1-UCS2":
                        map = UncheckStore();
                        break;
                        
                    case "/Adobe-GB1-UCS2":
                        map = AllocateDockingPane();
                        break;
                        
                    case "/Adobe-Japan1-UCS2":
                    case "/Adobe-Japan2-UCS2":
                        map = AttachProject();
                        break;
                        
                    case "/Adobe-Korea1-UCS2":
                        map = QuoteBitmap();
                        break;
                        
                    case "/83pv-RKSJ-H":
                        map = SplitPciture();
                        break;
                        
                    case "/90ms-RKSJ-H":
                    case "/90ms-RKSJ-V":
                        map = ConnectBuilder();
                        break;
                        
                    case "/90msp-RKSJ-H":
                        map = AllocateAssistant();
                        break;
                        
                    case "/UniCNS-UCS2-H":
                        map = QuoteReference();
                        break;
                        
                    case "/UniCNS-UTF16-H":
                        map = ReduceForm();
                        break;
                        
                    case "/UniGB-UCS2-H":
                        map = GenerateBuilder();
                        break;
                        
                    case "/UniGB-UCS2-V":
                        map = ConnectDockingPane();
                        break;
                        
                    case "/UniGB-UTF16-H":
                        map = ConnectDeployment();
                        break;
                        
                    case "/GBK-EUC-H":
                    case "/GBKp-EUC-H":
                        map = SearchWindow();
                        break;
                        
                    case "/GBK2K-H":
                    case "/GBK2K-V":
                        map = AllocateView();
                        break;
                        
                    case "/UniJIS-UCS2-H":
                    case "/UniJIS-UTF16-H":
                        map = OpenVector();
                        break;
                        
                    case "/UniJIS-UCS2-HW-H":
                        map = FindPage();
                        break;
                        
                    case "/KSCpc-EUC-H":
                        map = ConnectMenu();
                        break;
                        
                    case "/KSCms-UHC-H":
                        map = NavigateAssembly();
                        break;
                        
                    case "/KSC-EUC-H":
                        map = ViewDockingPane();
                        break;
                        
                    case "/UniKS-UCS2-H":
                        map = SortGroup();
                        break;
                        
                    case "/UniKS-UTF16-H":
                        map = NavigateToolbox();
                        break;
                        
                    default:
                        throw new System.NotSupportedException();
                }
            }
            
            return map;
        }
    }
}
