/*
 * Renders a DataMatrix barcode through the painter. The input bytes are encoded with the mode
 * chosen by GetEncodingMode, and a symbol is picked from the table: either the fixed size, or the
 * first entry that fits. The codewords are then padded and extended with Reed-Solomon check bytes,
 * and drawn as region borders plus data modules laid out by DataMatrixPlacement. The size getters
 * and Render each repeat the encoding and symbol search on every call, with nothing cached between
 * them. When no symbol can hold the data, width and height come out as 0 and Render throws.
 */
using System;
using Mivoza.Pdf;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a DataMatrix 2D barcode.
    /// </summary>
    public class PdfDataMatrixBarcode : Pdf2DBarcode
    {
        /// <summary>
        /// Passed unchanged as the last argument to every ReedSolomon.ComputeCheckSymbols call in
        /// this class.
        /// </summary>
        const int propStoreCount = 301;
        DataMatrixBarcodeSize barcodeSize;
        DataMatrixEncoding dataEncoding;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfDataMatrixBarcode"/>.
        /// </summary>
        public PdfDataMatrixBarcode()
        {
            // Defaults are automatic size selection, ASCII encoding and a one-module quiet zone on
            // each side; the size and drawing code multiply quiet zones by xDimension.
            this.barcodeSize = DataMatrixBarcodeSize.Auto;
            this.dataEncoding = DataMatrixEncoding.ASCII;
            this.QuietZones.Left = this.QuietZones.Right = this.QuietZones.Top = this.QuietZones.Bottom = 1;
        }

        /// <summary>
        /// Symbol table searched by FindSymbolVersion. A fixed BarcodeSize is used as a direct
        /// index into it, so the enum's integer values must line up with these positions. In Auto
        /// mode the first entry in array order with enough DataCodewords wins, so the order here
        /// decides which symbol is picked.
        /// </summary>
        static DataMatrixSymbol[] symbolVersions = new[] {   new DataMatrixSymbol(10, 10, 1, 1, 3, 5, 1, 3),
                                                       new DataMatrixSymbol(12, 12, 1, 1, 5, 7, 1, 5),
                                                       new DataMatrixSymbol(14, 14, 1, 1, 8, 10, 1, 8),
                                                       new DataMatrixSymbol(16, 16, 1, 1, 12, 12, 1, 12),
                                                       new DataMatrixSymbol(18, 18, 1, 1, 18, 14, 1, 18),
                                                       new DataMatrixSymbol(20, 20, 1, 1, 22, 18, 1, 22),
                                                       new DataMatrixSymbol(22, 22, 1, 1, 30, 20, 1, 30),
                                                       new DataMatrixSymbol(24, 24, 1, 1, 36, 24, 1, 32),
                                                       new DataMatrixSymbol(26, 26, 1, 1, 44, 28, 1, 44),
                                                       new DataMatrixSymbol(32, 32, 2, 2, 62, 36, 1, 62),
                                                       new DataMatrixSymbol(36, 36, 2, 2, 86, 42, 1, 86),
                                                       new DataMatrixSymbol(40, 40, 2, 2, 114, 48, 1, 114),
                                                       new DataMatrixSymbol(44, 44, 2, 2, 144, 56, 1, 144),
                                                       new DataMatrixSymbol(48, 48, 2, 2, 174, 68, 1, 174),
                                                       new DataMatrixSymbol(52, 52, 2, 2, 204, 84, 2, 102),
                                                       new DataMatrixSymbol(64, 64, 4, 4, 280, 112, 2, 140),
                                                       new DataMatrixSymbol(72, 72, 4, 4, 368, 144, 4, 92),
                                                       new DataMatrixSymbol(80, 80, 4, 4, 456, 192, 4, 114),
                                                       new DataMatrixSymbol(88, 88, 4, 4, 576, 224, 4, 144),
                                                       new DataMatrixSymbol(96, 96, 4, 4, 696, 272, 4, 174),
                                                       new DataMatrixSymbol(104, 104, 4, 4, 816, 336, 6, 136),
                                                       new DataMatrixSymbol(120, 120, 6, 6, 1050, 408, 6, 175),
                                                       new DataMatrixSymbol(132, 132, 6, 6, 1304, 496, 8, 163),
                                                       new DataMatrixSymbol(144, 144, 6, 6, 1558, 620, 10, 156),
                                                       new DataMatrixSymbol(8, 18, 1, 1, 5, 7, 1, 5),
                                                       new DataMatrixSymbol(8, 32, 2, 1, 10, 11, 1, 10),
                                                       new DataMatrixSymbol(12, 26, 1, 1, 16, 14, 1, 16),
                                                       new DataMatrixSymbol(12, 36, 2, 1, 22, 18, 1, 22),
                                                       new DataMatrixSymbol(16, 36, 2, 1, 32, 24, 1, 32),
                                                       new DataMatrixSymbol(16, 48, 2, 1, 49, 28, 1, 49)};
        /// <summary>
        /// Gets or sets the used data matrix barcode size.
        /// </summary>
        public DataMatrixBarcodeSize BarcodeSize
        {
            get { return this.barcodeSize; }
            set { this.barcodeSize = value; }
        }

        /// <summary>
        /// Gets or sets the data encoding mode.
        /// </summary>
        public DataMatrixEncoding DataEncoding
        {
            get { return this.dataEncoding; }
            set { this.dataEncoding = value; }
        }

        /// <summary>
        /// Width is (SymbolColumns + QuietZoneLeft + QuietZoneRight) * xDimension. With 10 columns,
        /// quiet zones of 1 and xDimension 2 this is (10 + 1 + 1) * 2 = 24; it stays 0 when no
        /// symbol holds the data.
        /// </summary>
        protected override double GetActualWidth()
        {
            double actualWidth = 0;

            byte[] data = this.EncodeData();
            DataMatrixSymbol version = this.FindSymbolVersion(data);
            if (version != null)
            {
                actualWidth = version.SymbolColumns * this.xDimension +
                    (this.QuietZoneLeft + this.QuietZoneRight) * this.xDimension;
            }

            return actualWidth;
        }

        /// <summary>
        /// Mirrors GetActualWidth, using SymbolRows and the top and bottom quiet zones, and
        /// likewise returns 0 when no symbol fits.
        /// </summary>
        protected override double GetActualHeight()
        {
            double actualHeight = 0;

            byte[] data = this.EncodeData();
            DataMatrixSymbol version = this.FindSymbolVersion(data);
            if (version != null)
            {
                actualHeight = version.SymbolRows * this.xDimension +
                    (this.QuietZoneTop + this.QuietZoneBottom) * this.xDimension;
            }

            return actualHeight;
        }

        /// <summary>
        /// Scrambles a pad codeword by its 0-based position, which the formula turns into 1-based;
        /// sums above 254 wrap by subtracting 254. For pad 129 at position 5: 149 * 6 = 894, 894 %
        /// 253 = 135, plus 1 gives 136; 129 + 136 = 265 exceeds 254, so the result is 11.
        /// </summary>
        public byte Randomize253State(int padCodeword, int position)
        {
            //149*pos mod 253 + 1
            int pseudoRandom = (149 * (position + 1) % 253) + 1;
            int tempVar = padCodeword + pseudoRandom;
            if (tempVar <= 254)
                return (byte)tempVar;
            else
                return (byte)(tempVar - 254);
        }

        /// <summary>
        /// Resolves the mode actually used: an explicit setting is returned as is, and AutoDetect
        /// scans the raw data. Numeric wins when every byte is an ASCII digit, which includes empty
        /// data. Otherwise Base256 is chosen after four consecutive bytes above 127, and ASCII in
        /// all other cases.
        /// </summary>
        private DataMatrixEncoding GetEncodingMode()
        {
            DataMatrixEncoding mode = DataMatrixEncoding.ASCII;
            if (this.dataEncoding != DataMatrixEncoding.AutoDetect)
            {
                mode = this.dataEncoding;
            }
            else
            {
                bool numeric = true;
                bool containsBase256Mode = false;
                int nonAscii = 0;
                byte[] data = this.GetData();

                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] < 48 || data[i] > 57)
                    {
                        numeric = false;
                    }

                    if (data[i] > 127)
                    {
                        //It is advantageous to use the Base 256 mode, if the input data stream 
                        //contains four or more consecutive, unextendable bytes with values above 127.
                        nonAscii++;
                        if (nonAscii > 3)
                        {
                            containsBase256Mode = true;
                            // Stopping early does not affect the numeric check, since a byte above
                            // 127 has already cleared it.
                            break;
                        }
                    }
                    else
                    {
                        // Any byte of 127 or below ends the run, so four high bytes split by one
                        // ASCII byte do not select Base256.
                        nonAscii = 0;
                    }
                }

                if (numeric)
                {
                    mode = DataMatrixEncoding.Numeric;
                }
                else if (containsBase256Mode)
                {
                    mode = DataMatrixEncoding.Base256;
                }
                else
                {
                    //default ASCII
                    mode = DataMatrixEncoding.ASCII;
                }
            }

            return mode;
        }

        /// <summary>
        /// Maps a resolved mode to its encoder; every mode other than Base256 and Numeric falls to
        /// the ASCII encoder.
        /// </summary>
        private DataMatrixEncoder CreateEncoder(DataMatrixEncoding mode)
        {
            DataMatrixEncoder editor = null;
            switch (mode)
            {
                case DataMatrixEncoding.Base256:
                    editor = new Base256Encoder();
                    break;
                case DataMatrixEncoding.Numeric:
                    editor = new DataMatrixNumericEncoder();
                    break;
                default:
                    editor = new DataMatrixAsciiEncoder();
                    break;
            }

            return editor;
        }

        /// <summary>
        /// Produces the codeword bytes whose length drives symbol selection; it reruns mode
        /// detection and encoding on each call.
        /// </summary>
        private byte[] EncodeData()
        {
            DataMatrixEncoding mode = this.GetEncodingMode();
            DataMatrixEncoder editor = this.CreateEncoder(mode);
            return editor.Encode(this.GetData());
        }

        /// <summary>
        /// Returns null instead of throwing when the data does not fit. For a fixed size this
        /// happens when the codewords exceed that entry's DataCodewords; in Auto mode it happens
        /// when no entry is large enough. Callers treat null as zero size or as an encoding
        /// failure.
        /// </summary>
        private DataMatrixSymbol FindSymbolVersion(byte[] data)
        {
            DataMatrixSymbol version = null;
            if (this.barcodeSize != DataMatrixBarcodeSize.Auto)
            {
                version = symbolVersions[(int)this.barcodeSize];
                if (data.Length > version.DataCodewords)
                {
                    version = null;
                }
            }
            else
            {
                for (int i = 0; i < symbolVersions.Length; i++)
                {
                    if (data.Length <= symbolVersions[i].DataCodewords)
                    {
                        version = symbolVersions[i];
                        break;
                    }
                }
            }

            return version;
        }

        /// <summary>
        /// Fills the unused capacity up to DataCodewords. The first pad is 129 as is, and each
        /// later pad is 129 scrambled by Randomize253State with its array index. For 3 data bytes
        /// in a 5-codeword symbol, index 3 gets 129 and index 4 gets Randomize253State(129, 4).
        /// When the data already fills the capacity, the same array is returned without copying.
        /// </summary>
        private byte[] PadData(byte[] data, DataMatrixSymbol version)
        {
            byte[] correctedData = data;
            if (data.Length < version.DataCodewords)
            {
                correctedData = new byte[version.DataCodewords];
                Array.Copy(data, 0, correctedData, 0, data.Length);

                for (int i = data.Length; i < correctedData.Length; i++)
                {
                    if (i == data.Length)
                    {
                        correctedData[i] = 129;
                    }
                    else
                    {
                        correctedData[i] = this.Randomize253State(129, i);
                    }
                }
            }

            return correctedData;
        }

        /// <summary>
        /// Appends Reed-Solomon check codewords to the padded data: one call for single-block
        /// symbols, and per-block calls with interleaving otherwise.
        /// </summary>
        private byte[] AddErrorCorrection(byte[] data, DataMatrixSymbol version)
        {
            byte[] updatedData = null;
            byte[] paddedData = this.PadData(data, version);

            if (version.BlockCount == 1)
            {
                byte[] ecc = ReedSolomon.ComputeCheckSymbols(paddedData, version.ErrorCodewords, 256, propStoreCount);
                updatedData = new byte[paddedData.Length + ecc.Length - 1];
                Array.Copy(paddedData, 0, updatedData, 0, paddedData.Length);
                // Only the first ecc.Length - 1 entries of the returned check array are appended,
                // so the result is one byte shorter than padded data plus the full array.
                Array.Copy(ecc, 0, updatedData, paddedData.Length, ecc.Length - 1);
            }
            else
            {
                // For this symbol, the last two blocks encode one codeword fewer than DataCodewordsPerBlock.
                bool specialCase = version.SymbolRows == 144 && version.SymbolColumns == 144;

                byte[][] blockPackets = new byte[version.BlockCount][];
                byte[][] blockEcc = new byte[version.BlockCount][];

                int dataBlockLen = version.DataCodewordsPerBlock;
                // Integer division gives each block an equal share of the check codewords.
                int eccBlockLen = version.ErrorCodewords / version.BlockCount;
                for (int i = 0; i < version.BlockCount; i++)
                {
                    blockPackets[i] = new byte[dataBlockLen];
                }

                // Interleaves the data codewords. Codeword i goes to block i % BlockCount at
                // position i / BlockCount, so with 2 blocks, codewords 0, 2, 4 land in block 0.
                // Slots past the padded data stay 0.
                for (int x = 0; x < dataBlockLen; x++)
                {
                    for (int y = 0; y < version.BlockCount; y++)
                    {
                        int dataPos = x * version.BlockCount + y;
                        if (dataPos < paddedData.Length)
                        {
                            blockPackets[y][x] = paddedData[dataPos];
                        }
                    }
                }

                for (int n = 0; n < version.BlockCount; n++)
                {
                    int dataLen = blockPackets[n].Length;
                    if (specialCase && n >= version.BlockCount - 2)
                    {
                        dataLen--;
                    }

                    // For the two special-case blocks, the shortened length is passed separately
                    // while the block array keeps its full size.
                    blockEcc[n] = ReedSolomon.ComputeCheckSymbols(blockPackets[n], dataLen, eccBlockLen, 256, propStoreCount);
                }

                // The error-correction codewords are interleaved the same way, with codeword c of
                // block n at c * BlockCount + n. ErrorCodewords must divide evenly by BlockCount,
                // or the tail stays 0.
                byte[] allEccBytes = new byte[version.ErrorCodewords];
                for (int c = 0; c < eccBlockLen; c++)
                {
                    for (int n = 0; n < version.BlockCount; n++)
                    {
                        allEccBytes[c * version.BlockCount + n] = blockEcc[n][c];
                    }
                }

                // Data codewords come first, then the interleaved check codewords; Render's
                // placement indices address this combined array.
                updatedData = new byte[paddedData.Length + allEccBytes.Length];
                Array.Copy(paddedData, 0, updatedData, 0, paddedData.Length);
                Array.Copy(allEccBytes, 0, updatedData, paddedData.Length, allEccBytes.Length);
            }

            return updatedData;
        }

        protected internal override void Render()
        {
            byte[] data = this.EncodeData();
            DataMatrixSymbol version = this.FindSymbolVersion(data);
            if (version == null)
            {
                // Unlike the size getters, which return 0, drawing rejects data that no symbol can
                // hold.
                throw new PdfBarcodeException("The data can not be encoded as a DataMatrix barcode.");
            }

            byte[] correctedData = this.AddErrorCorrection(data, version);

            DataMatrixPlacement formater = new DataMatrixPlacement();
            // The placement array is row-major over MappingRows by MappingColumns. Each entry is 0
            // for an empty module, 1 for a module drawn dark, or a packed codeword and bit number
            // decoded further down.
            int[] placement = formater.CreatePlacement(version.MappingRows, version.MappingColumns);

            double xSize = this.xDimension;
            // Modules are square: horizontal and vertical size are both xDimension.
            double oSize = this.xDimension;
            double offsetX = this.left;
            double offsetY = this.Top;

            if (this.backgroundColor != null)
                this.Painter.FillBar(offsetX, offsetY, this.Width, this.Height, this.backgroundColor);

            offsetX += this.QuietZoneLeft * this.xDimension;
            offsetY += this.QuietZoneTop * this.xDimension;

            // Each region is drawn with a one-module border on every side, so a region of
            // RegionColumns columns spans RegionColumns + 2 modules.
            double cellWidth = (version.RegionColumns + 2) * xSize;
            double cellHeight = (version.RegionRows + 2) * oSize;
            for (int y = 0; y < version.VerticalRegions; y++)
            {
                for (int x = 0; x < version.HorizontalRegions; x++)
                {
                    // A solid bar runs down the left side and along the bottom of each region.
                    this.Painter.FillBar(offsetX + x * cellWidth, offsetY + y * cellHeight, xSize, cellHeight, this.barColor);
                    this.Painter.FillBar(offsetX + x * cellWidth, offsetY + y * cellHeight + cellHeight - oSize, cellWidth, oSize, this.barColor);

                    for (int k = 0; k < version.RegionColumns; k++)
                    {
                        if (k % 2 == 1)
                        {
                            // The top row gets dark modules only at odd steps, giving an
                            // alternating edge; the extra xSize skips the left border column.
                            this.Painter.FillBar(offsetX + x * cellWidth + xSize + k * xSize, offsetY + y * cellHeight, xSize, oSize, this.barColor);
                        }
                    }

                    for (int k = 0; k < version.RegionRows; k++)
                    {
                        if (k % 2 == 1)
                        {
                            // The right column alternates the same way, with dark modules at odd
                            // rows only.
                            this.Painter.FillBar(offsetX + x * cellWidth + cellWidth - xSize, offsetY + y * cellHeight + k * oSize, xSize, oSize, this.barColor);
                        }
                    }
                }
            }

            // Data modules start one module inside the first region's border.
            offsetX = this.left + this.QuietZoneLeft * this.xDimension + xSize;
            offsetY = this.Top + this.QuietZoneTop * this.xDimension + oSize;
            for (int y = 0; y < version.MappingRows; y++)
            {
                for (int x = 0; x < version.MappingColumns; x++)
                {
                    int index = placement[y * version.MappingColumns + x];
                    if (index != 0)
                    {
                        double g_x = offsetX + x * xSize;
                        double g_y = offsetY + y * oSize;
                        // Each full region passed adds two modules, skipping the borders between
                        // regions. With RegionColumns 14, mapping column 20 lies in the second
                        // region and moves right by 2 modules.
                        g_x += ((x / version.RegionColumns) * 2) * xSize;
                        g_y += ((y / version.RegionRows) * 2) * oSize;
                        if (index == 1)
                        {
                            this.Painter.FillBar(g_x, g_y, xSize, oSize, this.barColor);
                        }
                        else
                        {
                            // Other entries pack a 1-based codeword number times 10 plus a bit
                            // number from 1 to 8, where 1 is the most significant bit. For 235
                            // this reads codeword index 22 and shifts right by 3.
                            int correctedDataIndex = (index / 10) - 1;
                            int bitPosition = index % 10;
                            if (((byte)(correctedData[correctedDataIndex] >> (8 - bitPosition)) & 1) == 1)
                            {
                                this.Painter.FillBar(g_x, g_y, xSize, oSize, this.barColor);
                            }
                        }
                    }
                }
            }
        }
    }
}
