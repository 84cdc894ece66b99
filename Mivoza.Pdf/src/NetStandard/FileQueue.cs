/*
 * Parses profile data held in a byte array, checks its header, and offers big-endian and
 * little-endian byte helpers plus a hex dump formatter. The constructor takes the bytes from a
 * VectorLayout, builds a ToolboxTree and a ReferenceFactory from them, and rejects the input
 * unless three values exposed by the ToolboxTree match signature constants. Those constants are
 * four-character codes such as "acsp" and "rTRC", packed into ints by the static constructor so
 * that they can be compared directly with big-endian values read through ExtractSolution.
 * ViewDockingPane chooses a single-curve or three-channel result from the ReferenceFactory
 * entries, and NavigateAssembly writes the ToolboxTree and then the ReferenceFactory to a stream.
 */
namespace Mivoza.Pdf.NetStandard
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;

    internal abstract class FileQueue
    {
        #region additional_members
        internal const int address = 8;
        internal const int previousAddress = 32;
        internal const int outputMap = 64;
        internal const int containerSet = 16;
        internal const int variableEnabled = 2;
        internal const int parentContainer = 0x1;
        internal const int idHandle = 0x1;
        internal const int parentWindow = 0x4;
        internal const int parentUrl = 0x8;
        internal const int uriList = 0x2;
        internal const int versionCount = 2;
        internal const int sessionEnabled = 8;
        internal const int currentName = 0x4;
        internal const int lastKeywords = 0;
        internal const int captionAvailable = 0x1;
        internal const int pathToken = 0x4;
        internal const int nextGenerator = 0;
        internal const int rootContainer = 0x1;
        internal const int keywordsAvailable = 8;
        internal const int urlHandle = 0;
        internal const int containerInitialized = 0x2;
        #endregion

        #region fieldValue_members
        /// <summary>
        /// Raw bytes taken from the VectorLayout in the constructor; EnableDialog parses both
        /// urlCount and variableHeader from this same array.
        /// </summary>
        private readonly byte[] valuesHeader;
        internal static readonly int generatorCount;
        internal static readonly int lockDisposed;
        internal static readonly int rootData;
        #endregion

        #region fieldToken_members
        internal static readonly int rootNode;
        internal static readonly int activeUserData;
        #endregion

        #region fieldAssociation_members
        internal static readonly int lockCollection;
        #endregion

        #region propertyFactory_members
        /// <summary>
        /// Set once by EnableDialog during construction; the SortGroup, RemoveContext and
        /// AttachMethod properties read their values from it.
        /// </summary>
        private ToolboxTree urlCount;
        #endregion

        #region propertyHistory_members
        /// <summary>
        /// Built from the same bytes as urlCount; ViewDockingPane looks up entries in it by
        /// signature, and NavigateAssembly writes it after the ToolboxTree.
        /// </summary>
        private ReferenceFactory variableHeader;
        #endregion

        #region fieldTrigger_members
        internal static readonly int managerID;
        #endregion

        #region fieldFlag_members
        internal static readonly int windowInstance;
        #endregion

        #region fieldCache_members
        internal static readonly int idList;
        #endregion

        #region propertyFolder_members
        /// <summary>
        /// Forwards a ToolboxTree value that EnableDialog requires to equal either the "scnr" or
        /// the "mntr" signature.
        /// </summary>
        private int SortGroup
        {
            get
            {
                return this.urlCount.propStoreCount;
            }
        }
        #endregion

        #region propertyHeader_members
        /// <summary>
        /// Forwards a ToolboxTree value that EnableDialog requires to equal the "XYZ " signature.
        /// </summary>
        private int RemoveContext
        {
            get
            {
                return this.urlCount.idList;
            }
        }
        #endregion

        #region fieldType_members
        internal static readonly int childUrl;
        #endregion

        #region fieldFormat_members
        internal static readonly int propStoreCount;
        #endregion

        #region fieldWindow_members
        internal static readonly int pathMap;
        #endregion

        #region propertyDesign_members
        /// <summary>
        /// Forwards a ToolboxTree value that EnableDialog requires to equal the "acsp" signature.
        /// </summary>
        private int AttachMethod
        {
            get
            {
                return this.urlCount.pathMap;
            }
        }
        #endregion

        #region fieldClip_members
        internal static readonly int dataEnabled;
        #endregion

        #region fieldOption_members
        internal static readonly int managerCollection;
        #endregion

        #region propertyGroup_members
        internal virtual ToolboxTree RemoveFile
        {
            get
            {
                return this.urlCount;
            }
        }
        #endregion

        #region propertyFixture_members
        internal virtual ReferenceFactory ConnectMenu
        {
            get
            {
                return this.variableHeader;
            }
        }
        #endregion

        #region fieldCommand_members
        internal static readonly int cancelList;
        #endregion

        #region fieldView_members
        private static readonly string windowEnabled;
        internal static readonly int keywordsCache;
        #endregion

        #region fieldValue_members
        internal static readonly int fontPosition;
        #endregion

        #region static_constructor_members
        static FileQueue()
        {
            // Line separator that EditPartition appends after each dump row, so the output follows
            // the host platform's convention.
            FileQueue.windowEnabled = Environment.NewLine;

            // Each signature becomes an int whose value matches a big-endian read of the same four
            // bytes, which lets constants be compared with data read by ExtractSolution. For
            // "acsp" the bytes 61 63 73 70 are reversed to 70 73 63 61, and a little-endian
            // BitConverter yields 0x61637370.
            FileQueue.pathMap = FileQueue.RemovePlugin("acsp");
            FileQueue.dataEnabled = FileQueue.RemovePlugin("psca");
            FileQueue.idList = FileQueue.RemovePlugin("scnr");
            FileQueue.rootNode = FileQueue.RemovePlugin("mntr");
            FileQueue.keywordsCache = FileQueue.RemovePlugin("RGB ");
            FileQueue.activeUserData = FileQueue.RemovePlugin("Gray");
            FileQueue.fontPosition = FileQueue.RemovePlugin("XYZ ");
            FileQueue.lockCollection = FileQueue.RemovePlugin("kTRC");
            FileQueue.managerCollection = FileQueue.RemovePlugin("rXYZ");
            FileQueue.managerID = FileQueue.RemovePlugin("gXYZ");
            FileQueue.generatorCount = FileQueue.RemovePlugin("bXYZ");
            FileQueue.cancelList = FileQueue.RemovePlugin("rTRC");
            FileQueue.windowInstance = FileQueue.RemovePlugin("gTRC");
            FileQueue.lockDisposed = FileQueue.RemovePlugin("bTRC");
            FileQueue.rootData = FileQueue.RemovePlugin("cprt");
            FileQueue.childUrl = FileQueue.RemovePlugin("wtpt");
            FileQueue.propStoreCount = FileQueue.RemovePlugin("desc");
        }
        #endregion

        #region constructor
        /// <summary>
        /// Parsing and validation happen inside the constructor, so an instance that exists has
        /// already passed the header check in EnableDialog.
        /// </summary>
        protected internal FileQueue(VectorLayout address)
        {
            this.valuesHeader = address.FreeSelection;

            this.EnableDialog(this.valuesHeader);
        }
        #endregion

        #region additional_methods
        /// <summary>
        /// Reads a big-endian int from the first four bytes of the array that
        /// PartitionHelper.AllocateNode returns for the string, so fewer than four bytes throws.
        /// </summary>
        internal static int DetachMenu(string address)
        {
            return FileQueue.ExtractSolution(PartitionHelper.AllocateNode(address), 0);
        }

        /// <summary>
        /// Reads three consecutive big-endian ints, 12 bytes in all, from the offset onward.
        /// </summary>
        internal static TreeNodeSettings ConnectRegistry(byte[] address, int previousAddress)
        {
            int first = FileQueue.ExtractSolution(address, previousAddress);
            int second = FileQueue.ExtractSolution(address, previousAddress + 4);
            int third = FileQueue.ExtractSolution(address, previousAddress + 8);

            return new TreeNodeSettings(first, second, third);
        }

        /// <summary>
        /// Takes four raw bytes from the offset in order, with no byte-order conversion.
        /// </summary>
        internal static PackageAttribute HideImage(byte[] address, int previousAddress)
        {
            byte first = address[previousAddress];
            byte second = address[previousAddress + 1];
            byte third = address[previousAddress + 2];
            byte fourth = address[previousAddress + 3];

            return new PackageAttribute(first, second, third, fourth);
        }

        /// <summary>
        /// Reads six big-endian shorts at 2-byte steps, 12 bytes in all; each value keeps its sign,
        /// so FF FF becomes -1.
        /// </summary>
        internal static MenuItemEditor InsertComponent(byte[] address, int previousAddress)
        {
            short first = FileQueue.NavigateNetwork(address, previousAddress);
            short second = FileQueue.NavigateNetwork(address, previousAddress + 2);
            short third = FileQueue.NavigateNetwork(address, previousAddress + 4);
            short fourth = FileQueue.NavigateNetwork(address, previousAddress + 6);
            short fifth = FileQueue.NavigateNetwork(address, previousAddress + 8);
            short sixth = FileQueue.NavigateNetwork(address, previousAddress + 10);

            return new MenuItemEditor(first, second, third, fourth, fifth, sixth);
        }

        /// <summary>
        /// Copies outputMap bytes starting at the offset, in reverse when containerSet is true,
        /// then turns them into characters through PartitionHelper.JoinResource. For bytes 61 62 63
        /// 64 the reversed copy is 64 63 62 61.
        /// </summary>
        internal static string EnableDevice(byte[] address, int previousAddress, int outputMap, bool containerSet)
        {
            byte[] characters = new byte[outputMap];
            int step = containerSet == true ? -1 : 1;
            int start = containerSet == true ? previousAddress + outputMap - 1 : previousAddress;
            int index = 0;
            int position = start;
            for (; index < outputMap; index++)
            {
                characters[index] = address[position];
                position += step;
            }

            return new string(PartitionHelper.JoinResource(characters));
        }

        /// <summary>
        /// A false flag reads big-endian and a true flag reads little-endian; the bytes 12 34 give
        /// 0x1234 or 0x3412 respectively.
        /// </summary>
        internal static short NavigateNetwork(byte[] address, int previousAddress, bool outputMap)
        {
            int first = ((int)address[previousAddress] & 0xFF);
            int second = ((int)address[previousAddress + 1] & 0xFF);

            return outputMap == false ? (short)((first << 8) | second) : (short)((second << 8) | first);
        }

        /// <summary>
        /// Always big-endian: the first byte becomes the high half of the result.
        /// </summary>
        internal static short NavigateNetwork(byte[] address, int previousAddress)
        {
            int high = ((int)address[previousAddress] & 0xFF);
            int low = ((int)address[previousAddress + 1] & 0xFF);

            return (short)((high << 8) | low);
        }

        /// <summary>
        /// Writes into a new 4-byte array, so the result is the value's bytes in little-endian
        /// order.
        /// </summary>
        internal static byte[] ViewDisk(int address)
        {
            return FileQueue.ViewDisk(address, new byte[4]);
        }

        /// <summary>
        /// Stores the lowest byte first, so 0x01020304 becomes 04 03 02 01. A null buffer is
        /// replaced by a new one, and a buffer shorter than 4 throws; only the first four slots are
        /// written.
        /// </summary>
        internal static byte[] ViewDisk(int address, byte[] previousAddress)
        {
            if (previousAddress == null)
            {
                previousAddress = new byte[4];
            }

            for (int index = 0; index < 4; index++)
            {
                previousAddress[index] = (byte)(address & 0xFF);
                address >>= 8;
            }

            return previousAddress;
        }

        /// <summary>
        /// Writes into a new 8-byte array, giving the little-endian bytes of the long.
        /// </summary>
        internal static byte[] HideOptions(long address)
        {
            return FileQueue.HideOptions(address, new byte[8]);
        }

        /// <summary>
        /// Same scheme as ViewDisk but over 8 bytes, lowest byte first; a null buffer is replaced,
        /// and a buffer shorter than 8 throws.
        /// </summary>
        internal static byte[] HideOptions(long address, byte[] previousAddress)
        {
            if (previousAddress == null)
            {
                previousAddress = new byte[8];
            }

            for (int index = 0; index < 8; index++)
            {
                previousAddress[index] = (byte)(address & 0xFF);
                address >>= 8;
            }

            return previousAddress;
        }

        /// <summary>
        /// Combines two 16-bit halves read in the chosen byte order. Masking each half with 0xFFFF
        /// stops a negative short from filling the upper bits. In little-endian mode the bytes 01
        /// 02 03 04 give halves 0x0201 and 0x0403, which combine to 0x04030201.
        /// </summary>
        internal static int ExtractSolution(byte[] address, int previousAddress, bool outputMap)
        {
            int first = FileQueue.NavigateNetwork(address, previousAddress, outputMap) & 0xFFFF;
            int second = FileQueue.NavigateNetwork(address, previousAddress + 2, outputMap) & 0xFFFF;
            return outputMap == false ? ((first << 16) | second) : ((second << 16) | first);
        }

        /// <summary>
        /// Big-endian 32-bit read; the bytes FF FF 00 01 give 0xFFFF0001 because each half is
        /// masked before the shift.
        /// </summary>
        internal static int ExtractSolution(byte[] address, int previousAddress)
        {
            int high = FileQueue.NavigateNetwork(address, previousAddress) & 0xFFFF;
            int low = FileQueue.NavigateNetwork(address, previousAddress + 2) & 0xFFFF;
            return (high << 16) | low;
        }

        /// <summary>
        /// Big-endian 64-bit read built from two ints; masking the low int with 0xFFFFFFFF keeps a
        /// negative low half from setting all of the high 32 bits.
        /// </summary>
        internal static long ResolveConfig(byte[] address, int previousAddress)
        {
            long high = (long)FileQueue.ExtractSolution(address, previousAddress) & 0xFFFFFFFFL;
            long low = (long)FileQueue.ExtractSolution(address, previousAddress + 4) & 0xFFFFFFFFL;

            return (high << 32) | low;
        }

        /// <summary>
        /// Two lowercase hex digits for a byte, zero-padded, so 0x0A becomes "0a".
        /// </summary>
        internal static string InsertPath(byte address)
        {
            string text = ((address >= 0 && address < 16) ? "0" : "") + Convert.ToString(address, 16);
            if (text.Length > 2)
            {
                text = text.Substring(text.Length - 2);
            }

            return text;
        }

        /// <summary>
        /// Zero-pads non-negative values to four lowercase hex digits, so 0x1A becomes "001a"; a
        /// negative value prints its 16-bit two's complement, so -1 becomes "ffff".
        /// </summary>
        internal static string InsertPath(short address)
        {
            string text;

            if (address >= 0 && address < 16)
            {
                text = "000" + Convert.ToString(address, 16);
            }
            else
            {
                if (address >= 0 && address < 256)
                {
                    text = "00" + Convert.ToString(address, 16);
                }
                else
                {
                    if (address >= 0 && address < 4096)
                    {
                        text = "0" + Convert.ToString(address, 16);
                    }
                    else
                    {
                        text = Convert.ToString(address, 16);
                    }
                }
            }

            if (text.Length > 4)
            {
                text = text.Substring(text.Length - 4);
            }

            return text;
        }

        /// <summary>
        /// Zero-pads non-negative values to eight lowercase hex digits, so 255 becomes "000000ff";
        /// a negative value prints its 32-bit two's complement, so -1 becomes "ffffffff".
        /// </summary>
        internal static string InsertPath(int address)
        {
            string text;

            if (address >= 0 && address < 16)
            {
                text = "0000000" + Convert.ToString(address, 16);
            }
            else
            {
                if (address >= 0 && address < 256)
                {
                    text = "000000" + Convert.ToString(address, 16);
                }
                else
                {
                    if (address >= 0 && address < 4096)
                    {
                        text = "00000" + Convert.ToString(address, 16);
                    }
                    else
                    {
                        if (address >= 0 && address < 65536)
                        {
                            text = "0000" + Convert.ToString(address, 16);
                        }
                        else
                        {
                            if (address >= 0 && address < 1048576)
                            {
                                text = "000" + Convert.ToString(address, 16);
                            }
                            else
                            {
                                if (address >= 0 && address < 16777216)
                                {
                                    text = "00" + Convert.ToString(address, 16);
                                }
                                else
                                {
                                    if (address >= 0 && address < 268435456)
                                    {
                                        text = "0" + Convert.ToString(address, 16);
                                    }
                                    else
                                    {
                                        text = Convert.ToString(address, 16);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (text.Length > 8)
            {
                text = text.Substring(text.Length - 8);
            }

            return text;
        }

        /// <summary>
        /// Builds a text dump with 16 bytes per line: an offset, then hex pairs grouped two bytes
        /// at a time, then a character column. A final line for the leftover bytes is always
        /// appended, so a 32-byte input gives two full lines plus one line with blank hex, and an
        /// empty input gives that single line.
        /// </summary>
        internal static string EditPartition(byte[] address)
        {
            StringBuilder dump = new StringBuilder();
            int rowCount = address.Length / 16;
            int remainder = address.Length % 16;
            byte[] offsetBytes = new byte[8];

            for (int row = 0; row < rowCount; row++)
            {
                StringBuilder hex = new StringBuilder();
                StringBuilder text = new StringBuilder();

                Array.Clear(offsetBytes, 0, offsetBytes.Length);
                // The offset's hex digits are right-aligned in an 8-byte buffer that was just
                // cleared, so the positions before the digits stay zero bytes rather than '0'
                // characters.
                byte[] digits = Encoding.UTF8.GetBytes(Convert.ToString(row * 16, 16));
                Array.Copy(digits, 0, offsetBytes, offsetBytes.Length - digits.Length, digits.Length);
                StringBuilder offset = new StringBuilder(new string(PartitionHelper.JoinResource(offsetBytes)));

                int index = row * 16;
                for (int column = 0; column < 16; column++)
                {
                    byte value = address[index++];
                    // index has already been advanced, so a space follows every second byte; bytes
                    // at columns 0 and 1 print as "xxxx " before column 2 starts.
                    hex.Append(FileQueue.InsertPath(value)).Append(index % 2 == 0 ? " " : "");

                    // Only letters, '$' and '_' appear as themselves in the character column;
                    // every other byte, digits included, shows as '.'.
                    if (Char.IsLetter((char)value) || ((char)value).CompareTo('$') == 0 || ((char)value).CompareTo('_') == 0)
                    {
                        text.Append((char)value);
                    }
                    else
                    {
                        text.Append(".");
                    }
                }

                dump.Append(offset).Append(" :  ").Append(hex).Append(":  ").Append(text).Append(FileQueue.windowEnabled);
            }

            StringBuilder lastHex = new StringBuilder();
            StringBuilder lastText = new StringBuilder();

            Array.Clear(offsetBytes, 0, offsetBytes.Length);
            byte[] lastDigits = Encoding.UTF8.GetBytes(Convert.ToString(rowCount * 16, 16));
            Array.Copy(lastDigits, 0, offsetBytes, offsetBytes.Length - lastDigits.Length, lastDigits.Length);
            StringBuilder lastOffset = new StringBuilder(Encoding.UTF8.GetString(offsetBytes, 0, offsetBytes.Length));

            int lastIndex = rowCount * 16;
            for (int column = 0; column < remainder; column++)
            {
                byte value = address[lastIndex++];
                lastHex.Append(FileQueue.InsertPath(value)).Append(lastIndex % 2 == 0 ? " " : "");

                if (Char.IsLetter((char)value) || ((char)value).CompareTo('$') == 0 || ((char)value).CompareTo('_') == 0)
                {
                    lastText.Append((char)value);
                }
                else
                {
                    lastText.Append(".");
                }
            }

            // Adds blanks for each column that the final partial line lacks, so its character
            // column starts near the position used by full lines.
            for (int column = remainder; column < 16; column++)
            {
                lastHex.Append("  ").Append(column % 2 == 0 ? " " : "");
            }

            dump.Append(lastOffset).Append(" :  ").Append(lastHex).Append(":  ").Append(lastText).Append(FileQueue.windowEnabled);
            return dump.ToString();
        }
        #endregion

        #region method_members
        /// <summary>
        /// Prefers the single "kTRC" entry and, only when that is null, builds a three-channel
        /// result from the "rTRC", "gTRC" and "bTRC" entries plus the "rXYZ", "gXYZ" and "bXYZ"
        /// entries. Only the two curves tested here are checked for null; the other five are passed
        /// on unchecked. An entry of another type makes its cast throw.
        /// </summary>
        internal virtual LineQueue ViewDockingPane()
        {
            ToolbarContext grayCurve = (ToolbarContext)this.variableHeader[FileQueue.lockCollection];
            if (grayCurve != null)
            {
                return LineQueue.UpdateAction(grayCurve);
            }

            ToolbarContext redCurve = (ToolbarContext)this.variableHeader[FileQueue.cancelList];
            if (redCurve != null)
            {
                ToolbarContext greenCurve = (ToolbarContext)this.variableHeader[FileQueue.windowInstance];
                ToolbarContext blueCurve = (ToolbarContext)this.variableHeader[FileQueue.lockDisposed];
                VectorManager redColumn = (VectorManager)this.variableHeader[FileQueue.managerCollection];
                VectorManager greenColumn = (VectorManager)this.variableHeader[FileQueue.managerID];
                VectorManager blueColumn = (VectorManager)this.variableHeader[FileQueue.generatorCount];
                return LineQueue.UpdateAction(redCurve, greenCurve, blueCurve, redColumn, greenColumn, blueColumn);
            }

            // Reached when neither the single-curve entry nor the red-curve entry is present.
            throw new Exception();
        }

        /// <summary>
        /// Writes the ToolboxTree first and the ReferenceFactory after it, in that order, to the
        /// same stream.
        /// </summary>
        internal virtual void NavigateAssembly(Stream address)
        {
            this.RemoveFile.SearchWindow(address);
            this.ConnectMenu.AddDialog(address);
        }

        /// <summary>
        /// Parses both structures from one array and then validates them: any mismatch against the
        /// "acsp", "scnr" or "mntr", and "XYZ " signatures throws. The check runs after both
        /// objects are built, so a failing input still pays the full parsing cost.
        /// </summary>
        private void EnableDialog(byte[] address)
        {
            this.urlCount = new ToolboxTree(address);
            this.variableHeader = ReferenceFactory.CloneBuilder(address);

            if (this.AttachMethod != FileQueue.pathMap || ((this.SortGroup != FileQueue.idList && this.SortGroup != FileQueue.rootNode) || this.RemoveContext != FileQueue.fontPosition))
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Reverses the UTF-8 bytes so that a little-endian host packs the first character into the
        /// high byte. Only the first four bytes are used, and a string shorter than four bytes
        /// throws.
        /// </summary>
        private static int RemovePlugin(string address)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(address);
            Array.Reverse(bytes);
            return BitConverter.ToInt32(bytes, 0);
        }
        #endregion
    }
}
