#if !(WINDOWS_UWP || WINDOWS_UWP_XBOX)
using System;
#endif

namespace Mivoza.Pdf.Graphics
{
    // Summary:
    //     Represents Code-128 barcode symbology.
    public class PdfCode128Barcode : Pdf1DBarcode
    {
        #region Internal Members

        protected bool isMixedBarcode;
        
        #endregion

        #region Private Members

        private int urlCount;

        #endregion

        #region Constructors

        // Summary:
        //     Initializes a new instance of the Mivoza.Pdf.Graphics.PdfCode128Barcode class.
        public PdfCode128Barcode()
        {
            QuietZones.Left = QuietZones.Right = 10;
            isMixedBarcode = true;
        }
        // Summary:
        //     Initializes a new instance of the Mivoza.Pdf.Graphics.PdfCode128Barcode class.
        // Parameters:
        //   data:
        //     Barcode data.
        public PdfCode128Barcode(string data)
            : this()
        {
            Data = data;
        }

        #endregion

        #region Internal Methods

        protected override void Initialize()
        {
            stopSymbol = 'ÿ';

            allowedSymbols = "\x00\x01\x02\x03\x04\x05\x06\x07\x08\x09\x0a\x0b\x0c\x0d\x0e\x0f\x10\x11\x12\x13\x14\x15\x16\x17\x18\x19\x1a\x1b\x1c\x1d\x1e\x1f " +
                             "!\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\x7fðñòóô";

            intercharacterGapSize = 0;
            enableCheckSum = true;
            showCheckSum = false;
        }

        protected internal override char[] GetCheckSumSymbols()
        {
            if (enableCheckSum)
            {
                string data = GetDataToEncode(this.data);
                int checkSum = this.SymbolTable[startSymbol].Value;
                for (int index = 0; index < data.Length; index++)
                {
                    if (this.SymbolTable.ContainsKey(data[index]))
                        checkSum += this.SymbolTable[data[index]].Value * (index + 1);
                }

                checkSum %= 103;

                char symbol = '\0';

                if(isMixedBarcode)
                {
                    symbol = (char)(checkSum + urlCount);
                }
                else
                {
                    symbol = GetSymbolByValue(checkSum);
                }

                return new char[] { symbol };
            }

            return null;
        }

        protected override string GetDataToEncode(string originalData)
        {
            int checkSum = 0;
            PdfCode128ABarcode tablePartA = new PdfCode128ABarcode();
            PdfCode128BBarcode tablePartB = new PdfCode128BBarcode();
            PdfCode128CBarcode tablePartC = new PdfCode128CBarcode();
            SymbolTable.Clear();

            if (string.IsNullOrEmpty(originalData))
            {
                this.startSymbol = tablePartA.StartSymbol;
                this.SymbolTable[tablePartA.StartSymbol] = tablePartA.Symbols[tablePartA.StartSymbol];
                this.stopSymbol = tablePartA.StopSymbol;
                this.SymbolTable[tablePartA.StopSymbol] = tablePartA.Symbols[tablePartA.StopSymbol];
                this.SymbolTable['\0'] = tablePartA.Symbols['\0'];

                return "";
            }

            if (originalData.Length == 1)
            {
                if (tablePartA.AllowedSymbols.IndexOf(originalData[0]) != -1)
                {
                    //start table A
                    checkSum = 103;
                    this.startSymbol = tablePartA.StartSymbol;
                    this.SymbolTable[tablePartA.StartSymbol] = tablePartA.Symbols[tablePartA.StartSymbol];
                    this.stopSymbol = tablePartA.StopSymbol;
                    this.SymbolTable[tablePartA.StopSymbol] = tablePartA.Symbols[tablePartA.StopSymbol];
                    this.SymbolTable[originalData[0]] = tablePartA.Symbols[originalData[0]];
                    var diskAttribute = tablePartA.Symbols[originalData[0]];
                    checkSum = (checkSum + diskAttribute.Value) % 103;
                    char symbolA = tablePartA.GetSymbolByValue(checkSum);
                    char innerA = LoadWindow((char)checkSum);
                    urlCount = innerA - checkSum;
                    this.SymbolTable[innerA] = tablePartA.Symbols[symbolA];
                    return originalData;
                }
                //start table B
                checkSum = 104;
                this.startSymbol = tablePartB.StartSymbol;
                this.SymbolTable[tablePartB.StartSymbol] = tablePartB.Symbols[tablePartB.StartSymbol];
                this.stopSymbol = tablePartB.StopSymbol;
                this.SymbolTable[tablePartB.StopSymbol] = tablePartB.Symbols[tablePartB.StopSymbol];
                this.SymbolTable[originalData[0]] = tablePartB.Symbols[originalData[0]];
                var disk = tablePartB.Symbols[originalData[0]];
                checkSum = (checkSum + disk.Value) % 103;
                char key = tablePartB.GetSymbolByValue(checkSum);
                char ike = LoadWindow((char)checkSum);
                urlCount = ike - checkSum;
                this.SymbolTable[ike] = tablePartB.Symbols[key];
                return originalData;
            }

            string chart = "";
            int i = 0;
            System.Text.StringBuilder buffer = new System.Text.StringBuilder();
            int step = 1;

            if (char.IsDigit(originalData[0]) && char.IsDigit(originalData[1]))
            {
                chart = "C";
                //start table C
                checkSum = 105;
                this.startSymbol = tablePartC.StartSymbol;
                this.SymbolTable[tablePartC.StartSymbol] = tablePartC.Symbols[tablePartC.StartSymbol];
                var o = (char)((originalData[0] - 48) * 10 + (originalData[1] - 48));
                char d = LoadWindow(o);
                this.SymbolTable[d] = tablePartC.Symbols[o];
                buffer.Append(d);
                i += 2;
                var disk = tablePartC.Symbols[o];
                checkSum += disk.Value * step;
                step++;
            }
            else if (tablePartB.AllowedSymbols.IndexOf(originalData[0]) != -1 && tablePartB.AllowedSymbols.IndexOf(originalData[1]) != -1)
            {
                chart = "B";
                //start table B
                checkSum = 104;
                this.startSymbol = tablePartB.StartSymbol;
                this.SymbolTable[tablePartB.StartSymbol] = tablePartB.Symbols[tablePartB.StartSymbol];

                char c = LoadWindow(originalData[0]);
                this.SymbolTable[c] = tablePartB.Symbols[originalData[0]];
                buffer.Append(c);

                c = LoadWindow(originalData[1]);
                this.SymbolTable[c] = tablePartB.Symbols[originalData[1]];
                buffer.Append(c);

                i += 2;
                var disk = tablePartB.Symbols[originalData[0]];
                checkSum += disk.Value * step;
                step++;
                disk = tablePartB.Symbols[originalData[1]];
                checkSum += disk.Value * step;
                step++;
            }
            else if (tablePartA.AllowedSymbols.IndexOf(originalData[0]) != -1 && tablePartA.AllowedSymbols.IndexOf(originalData[1]) != -1)
            {
                chart = "A";
                //start table A
                checkSum = 103;
                this.startSymbol = tablePartA.StartSymbol;
                this.SymbolTable[tablePartA.StartSymbol] = tablePartA.Symbols[tablePartA.StartSymbol];

                char c = LoadWindow(originalData[0]);
                this.SymbolTable[c] = tablePartA.Symbols[originalData[0]];
                buffer.Append(c);

                c = LoadWindow(originalData[1]);
                this.SymbolTable[c] = tablePartA.Symbols[originalData[1]];
                buffer.Append(c);

                i += 2;
                var disk = tablePartA.Symbols[originalData[0]];
                checkSum += disk.Value * step;
                step++;
                disk = tablePartA.Symbols[originalData[1]];
                checkSum += disk.Value * step;
                step++;
            }
            else if (tablePartB.AllowedSymbols.IndexOf(originalData[0]) != -1) //B
            {
                chart = "B";
                //start table B
                checkSum = 104;
                this.startSymbol = tablePartB.StartSymbol;
                this.SymbolTable[tablePartB.StartSymbol] = tablePartB.Symbols[tablePartB.StartSymbol];
                char c = LoadWindow(originalData[0]);
                this.SymbolTable[c] = tablePartB.Symbols[originalData[0]];
                buffer.Append(c);
                i++;
                var disk = tablePartB.Symbols[originalData[0]];
                checkSum += disk.Value * step;
                step++;
            }
            else
            {
                //Default - A
                chart = "A";
                //start table A
                checkSum = 103;
                this.startSymbol = tablePartA.StartSymbol;
                this.SymbolTable[tablePartA.StartSymbol] = tablePartA.Symbols[tablePartA.StartSymbol];
                char ud = LoadWindow(originalData[0]);
                this.SymbolTable[ud] = tablePartA.Symbols[originalData[0]];
                buffer.Append(ud);
                i++;
                var disks = tablePartA.Symbols[originalData[0]];
                checkSum += disks.Value * step;
                step++;
            }

            while (i < originalData.Length)
            {
                if (chart == "A")
                {
                    int num;

                    for (num = 0; i + num < originalData.Length; num++)
                    {
                        if (!char.IsDigit(originalData[i + num]))
                        {
                            break;
                        }
                    }

                    if (num >= 4)
                    {
                        chart = "C";
                        buffer.Append('ü');
                        this.SymbolTable['ü'] = tablePartA.Symbols['ü'];
                        var diskAttribute = tablePartA.Symbols['ü'];
                        checkSum += diskAttribute.Value * step;
                        step++;
                        continue;
                    }

                    if (tablePartA.AllowedSymbols.IndexOf(originalData[i]) != -1)
                    {
                        char c = LoadWindow(originalData[i]);
                        buffer.Append(c);
                        this.SymbolTable[c] = tablePartA.Symbols[originalData[i]];
                        var disk = tablePartA.Symbols[originalData[i]];
                        checkSum += disk.Value * step;
                        step++;
                        i++;
                        continue;
                    }
                    else if (tablePartB.AllowedSymbols.IndexOf(originalData[i]) != -1)
                    {
                        if (i + 1 < originalData.Length)
                        {
                            if (tablePartB.AllowedSymbols.IndexOf(originalData[i + 1]) != -1)
                            {
                                chart = "B";
                                buffer.Append('û');
                                this.SymbolTable['û'] = tablePartA.Symbols['û'];
                                var disk = tablePartA.Symbols['û'];
                                checkSum += disk.Value * step;
                                step++;
                                continue;
                            }
                        }
                        buffer.Append('ô');
                        this.SymbolTable['ô'] = tablePartA.Symbols['ô'];
                        char c = LoadWindow(originalData[i]);
                        buffer.Append(c);
                        this.SymbolTable[c] = tablePartB.Symbols[originalData[i]];
                        var disk1 = tablePartA.Symbols['ô'];
                        checkSum += disk1.Value * step;
                        step++;
                        var disk2 = tablePartB.Symbols[originalData[i]];
                        checkSum += disk2.Value * step;
                        step++;
                        i++;
                        continue;
                    }
                }

                if (chart == "B")
                {
                    int num;

                    for (num = 0; i + num < originalData.Length; num++)
                    {
                        if (!char.IsDigit(originalData[i + num]))
                        {
                            break;
                        }
                    }

                    if (num >= 4)
                    {
                        chart = "C";
                        buffer.Append('ü');
                        this.SymbolTable['ü'] = tablePartB.Symbols['ü'];
                        var diskAttribute = tablePartB.Symbols['ü'];
                        checkSum += diskAttribute.Value * step;
                        step++;
                        continue;
                    }

                    if (tablePartB.AllowedSymbols.IndexOf(originalData[i]) != -1)
                    {
                        char c = LoadWindow(originalData[i]);
                        buffer.Append(c);
                        this.SymbolTable[c] = tablePartB.Symbols[originalData[i]];
                        var disk = tablePartB.Symbols[originalData[i]];
                        checkSum += disk.Value * step;
                        step++;
                        i++;
                        continue;
                    }
                    else if (tablePartA.AllowedSymbols.IndexOf(originalData[i]) != -1)
                    {
                        if (i + 1 < originalData.Length)
                        {
                            if (tablePartA.AllowedSymbols.IndexOf(originalData[i + 1]) != -1)
                            {
                                chart = "A";
                                buffer.Append('ú');
                                this.SymbolTable['ú'] = tablePartB.Symbols['ú'];
                                var disk = tablePartB.Symbols['ú'];
                                checkSum += disk.Value * step;
                                step++;
                                continue;
                            }
                        }
                        buffer.Append('ô');
                        this.SymbolTable['ô'] = tablePartB.Symbols['ô'];
                        char c = LoadWindow(originalData[i]);
                        buffer.Append(c);
                        this.SymbolTable[c] = tablePartA.Symbols[originalData[i]];
                        var disk1 = tablePartB.Symbols['ô'];
                        checkSum += disk1.Value * step;
                        step++;
                        var disk2 = tablePartA.Symbols[originalData[i]];
                        checkSum += disk2.Value * step;
                        step++;
                        i++;
                        continue;
                    }
                }

                if (chart == "C")
                {
                    if (i + 1 < originalData.Length)
                    {
                        if (char.IsDigit(originalData[i]))
                        {
                            if (char.IsDigit(originalData[i + 1]))
                            {
                                var o = (char)((originalData[i] - 48) * 10 + (originalData[i + 1] - 48));
                                char c = LoadWindow(o);
                                this.SymbolTable[c] = tablePartC.Symbols[o];
                                buffer.Append(c);
                                i += 2;
                                var disk = tablePartC.Symbols[o];
                                checkSum += disk.Value * step;
                                step++;
                                continue;
                            }
                        }
                    }

                    if (i + 1 < originalData.Length)
                    {
                        if (tablePartB.AllowedSymbols.IndexOf(originalData[i]) != -1)
                        {
                            if (tablePartB.AllowedSymbols.IndexOf(originalData[i + 1]) != -1)
                            {
                                chart = "B";
                                buffer.Append('û');
                                this.SymbolTable['û'] = tablePartC.Symbols['û'];
                                var disk = tablePartC.Symbols['û'];
                                checkSum += disk.Value * step;
                                step++;
                                continue;
                            }
                        }
                    }

                    if (i + 1 < originalData.Length)
                    {
                        if (tablePartA.AllowedSymbols.IndexOf(originalData[i]) != -1)
                        {
                            if (tablePartA.AllowedSymbols.IndexOf(originalData[i]) != -1)
                            {
                                chart = "A";
                                buffer.Append('ú');
                                this.SymbolTable['ú'] = tablePartC.Symbols['ú'];
                                var disk = tablePartC.Symbols['ú'];
                                checkSum += disk.Value * step;
                                step++;
                                continue;
                            }
                        }
                    }

                    if (tablePartB.AllowedSymbols.IndexOf(originalData[i]) != -1)
                    {
                        chart = "B";
                        buffer.Append('û');
                        this.SymbolTable['û'] = tablePartC.Symbols['û'];
                        var disk = tablePartC.Symbols['û'];

                        checkSum += disk.Value * step;
                        step++;
                    }
                    else
                    {
                        chart = "A";
                        buffer.Append('ú');
                        this.SymbolTable['ú'] = tablePartC.Symbols['ú'];
                        var disk = tablePartC.Symbols['ú'];
                        checkSum += disk.Value * step;
                        step++;
                    }
                }
            }

            checkSum %= 103;
            char symbol = tablePartA.GetSymbolByValue(checkSum);
            char inner = LoadWindow((char)checkSum);
            urlCount = inner - checkSum;
            this.SymbolTable[inner] = tablePartA.Symbols[symbol];
            //print end table
            this.stopSymbol = tablePartA.StopSymbol;
            this.SymbolTable[tablePartA.StopSymbol] = tablePartA.Symbols[tablePartA.StopSymbol];
            return buffer.ToString();
        }

        private char LoadWindow(char symbol)
        {
            while (this.SymbolTable.ContainsKey(symbol))
            {
                symbol += (char)256;
            }

            return symbol;
        }
        #endregion
    }
}
