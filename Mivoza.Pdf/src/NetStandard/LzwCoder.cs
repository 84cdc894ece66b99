/*
 * Compresses and expands LZW data with 9- to 12-bit codes, using one LzwOutputBuffer as the output
 * when encoding and as the input when decoding. Encoding runs BeginEncode, then Encode as often as
 * needed, then EndEncode: bytes are matched against a hash table of prefix-plus-byte strings,
 * codes are packed most significant bit first, and the buffer is flushed whenever it nears
 * capacity. Decoding runs BeginDecode, then DecodeCore, which reads codes either most- or
 * least-significant bit first and rebuilds each string by walking a predecessor chain backwards.
 * Both directions share the bit buffer and code width fields, so one instance does one job at a
 * time.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
    internal class LzwCoder
    {
        private const short InitBitCount = 9;
        private const short MaxBitCount = 12;
        /// <summary>
        /// Codes 0 to 255 stand for single bytes, 256 resets the string table, 257 ends the data,
        /// and new strings are numbered from 258.
        /// </summary>
        private const short ClearCode = 256;
        private const short EofCode = 257;
        private const short FirstUnusedEntry = 258;
        private const short MaxCode = 4095;
        private const short InitMaxCode = 511;
        private const int HashTableSize = 9001;
        private const int HashShift = 5;
        private const int DecodeTableSize = 5119;
        /// <summary>
        /// The encoder re-checks its compression ratio every this many input bytes.
        /// </summary>
        private const int RatioCheckInterval = 10000;

        /// <summary>
        /// Current code width in bits, used by both the encoder and the decoder.
        /// </summary>
        private short bitCount;
        private short maxCode;
        private short nextFreeCode;
        /// <summary>
        /// Bits not yet written or consumed; only the low bitBufferCount bits matter, and higher
        /// bits are simply shifted off.
        /// </summary>
        private int bitBuffer;
        private int bitBufferCount;
        private int decodeMask;
        /// <summary>
        /// How many leading bytes of pendingCode's string a previous DecodeCore call already wrote
        /// before its output ran out; nonzero means the next call finishes that string first.
        /// </summary>
        private int pendingCount;
        /// <summary>
        /// Compressed bits still unread, set from the buffer length; when fewer than one code width
        /// remain, ReadCode reports the end code.
        /// </summary>
        private long remainingInputBits;
        private bool isTableReady;
        private int pendingCode;
        private int previousCode;
        private int nextDecodeCode;
        private int decodeLimit;
        private LzwTableRecord[] decodeTable;
        /// <summary>
        /// Code of the longest string matched so far while encoding; -1 means nothing is pending
        /// and the next Encode starts with a clear code.
        /// </summary>
        private int currentPrefix;
        private int nextRatioCheck;
        private int compressionRatio;
        private int inputByteCount;
        private int outputBitCount;
        /// <summary>
        /// Buffer position past which Encode flushes before writing another code.
        /// </summary>
        private int flushThreshold;
        private LzwHashRecord[] hashTable;

        private LzwOutputBuffer outputCompressedBuffer;
        private bool limitInputToLength = true;

        internal LzwCoder(LzwOutputBuffer stream, string compatibility)
        {
            this.outputCompressedBuffer = stream;
        }

        /// <summary>
        /// Releases the code tables.
        /// </summary>
        internal bool Release()
        {
            decodeTable = null;
            isTableReady = false;
            hashTable = null;

            return true;
        }

        /// <summary>
        /// Initiates LZW decoding.
        /// </summary>
        internal bool BeginDecode(short bitCount)
        {
            return InitDecoder(bitCount);
        }

        /// <summary>
        /// Initiates LZW encoding.
        /// </summary>
        internal bool BeginEncode()
        {
            return InitEncoder();
        }

        /// <summary>
        /// Writes the pending code and the end-of-information code.
        /// </summary>
        internal bool EndEncode()
        {
            return FinishEncoder();
        }

        /// <summary>
        /// Drops the code tables.
        /// </summary>
        internal void Cleanup()
        {
            FreeTables();
        }

        /// <summary>
        /// Entries 0 to 255 become one-byte strings whose predecessor -1 ends every chain; entries
        /// 256 and 257 are zeroed, so their length 0 makes DecodeCore reject them as string codes.
        /// </summary>
        private bool AllocateDecodeTable()
        {
            if (decodeTable == null)
            {
                decodeTable = new LzwTableRecord[DecodeTableSize];

                int i = ClearCode - 1;

                do
                {
                    decodeTable[i].symbol = (byte)i;
                    decodeTable[i].firstSymbol = (byte)i;
                    decodeTable[i].length = 1;
                    decodeTable[i].predecessor = -1;
                } while (--i >= 0);

                Array.Clear(decodeTable, ClearCode, 2);
            }

            return true;
        }

        private bool InitDecoder(short inBits)
        {
            if (decodeTable == null)
            {
                AllocateDecodeTable();
            }

            // Data starting with a zero byte followed by a byte with its low bit set gives maxCode
            // 511; any other start gives 510.
            if (outputCompressedBuffer.buffer[0] == 0 && (outputCompressedBuffer.buffer[1] & 1) != 0)
            {
                if (!isTableReady)
                {
                    AllocateDecodeTable();
                    isTableReady = true;
                }

                maxCode = InitMaxCode;
            }
            else
            {
                maxCode = InitMaxCode - 1;
                isTableReady = false;
            }

            bitCount = InitBitCount;
            bitBufferCount = 0;
            bitBuffer = 0;
            pendingCount = 0;
            decodeMask = InitMaxCode;
            // The buffer length is in bytes, so it is shifted by 3 to count bits.
            remainingInputBits = (long)outputCompressedBuffer.length << 3;
            nextDecodeCode = FirstUnusedEntry;

            // Only the learned strings from 258 on are wiped; the single-byte entries stay valid.
            Array.Clear(decodeTable, nextDecodeCode, DecodeTableSize - FirstUnusedEntry);

            previousCode = -1;
            // One below the mask makes the width change one code early: after the entry that makes
            // nextDecodeCode 511, width goes to 10 bits, while the compatible mode's limit of 511
            // waits until it reaches 512.
            decodeLimit = decodeMask - 1;

            return true;
        }

        private bool Decode(byte[] inputBuffer, int inputOffset, int inputSize)
        {
            return DecodeCore(inputBuffer, inputOffset, inputSize, false, "LZWDecode");
        }

        private bool DecodeCompatible(byte[] inputBuffer, int inputOffset, int inputSize)
        {
            return DecodeCore(inputBuffer, inputOffset, inputSize, true, "LZWDecodeCompat");
        }

        /// <summary>
        /// Fills buffer from offset with up to size decoded bytes. It returns true when the space
        /// is full or the end code is reached, and false on a code the table cannot hold. Strings
        /// are stored backwards as predecessor chains, so each one is written from its last byte
        /// back to its first. A string that does not fit is written as far as it fits, and
        /// pendingCode and pendingCount let the next call continue it.
        /// </summary>
        private bool DecodeCore(byte[] buffer, int offset, int size, bool isCompatibleWithAcrobat, string filterName)
        {
            int k, length, n;

            if (pendingCount != 0)
            {
                k = pendingCode;
                // Bytes of the interrupted string not yet written; for a 10-byte string with 4
                // already written, 6 remain.
                length = decodeTable[k].length - pendingCount;

                // Still too long for this call: the chain walk skips the tail bytes that do not
                // fit, and only the next size bytes are written.
                if (length > size)
                {
                    pendingCount += size;

                    do
                    {
                        k = decodeTable[k].predecessor;
                    } while (--length > size && k != -1);

                    if (isCompatibleWithAcrobat || k != -1)
                    {
                        n = size;

                        do
                        {
                            --n;
                            buffer[offset + n] = decodeTable[k].symbol;
                            k = decodeTable[k].predecessor;
                        } while (--size != 0 && (isCompatibleWithAcrobat || k != -1));
                    }

                    return true;
                }

                // The rest fits, so offset moves to its end and the bytes are filled backwards
                // from there.
                offset += length;
                size -= length;

                n = 0;

                do
                {
                    --n;
                    buffer[offset + n] = decodeTable[k].symbol;
                    k = decodeTable[k].predecessor;
                } while (--length != 0 && (isCompatibleWithAcrobat || k != -1));

                pendingCount = 0;
            }

            short code = 0;

            while (size > 0)
            {
                ReadCode(out code, isCompatibleWithAcrobat);

                if (code == EofCode)
                {
                    break;
                }

                // A clear code resets the table and width; further clear codes are skipped, the
                // end code stops decoding, and the first real code must be a single byte, written
                // without adding a table entry.
                if (code == ClearCode)
                {
                    do
                    {
                        nextDecodeCode = FirstUnusedEntry;
                        Array.Clear(decodeTable, nextDecodeCode, DecodeTableSize - FirstUnusedEntry);
                        bitCount = InitBitCount;
                        decodeMask = InitMaxCode;
                        decodeLimit = decodeMask - (isCompatibleWithAcrobat ? 0 : 1);

                        ReadCode(out code, isCompatibleWithAcrobat);
                    } while (code == ClearCode);

                    if (code == EofCode)
                    {
                        break;
                    }

                    if (code > ClearCode)
                    {
                        return false;
                    }

                    buffer[offset] = (byte)code;
                    ++offset;
                    --size;
                    previousCode = code;
                    continue;
                }

                int i = code;

                if (nextDecodeCode < 0 || nextDecodeCode >= DecodeTableSize)
                {
                    return false;
                }

                // Every other code adds an entry made of the previous string plus one byte. The
                // data must therefore begin with a clear code, because previousCode is -1 until
                // one is seen and the check below returns false.
                decodeTable[nextDecodeCode].predecessor = previousCode;

                if (decodeTable[nextDecodeCode].predecessor < 0 || decodeTable[nextDecodeCode].predecessor >= DecodeTableSize)
                {
                    return false;
                }

                decodeTable[nextDecodeCode].firstSymbol = decodeTable[decodeTable[nextDecodeCode].predecessor].firstSymbol;
                decodeTable[nextDecodeCode].length = (short)(decodeTable[decodeTable[nextDecodeCode].predecessor].length + 1);
                // A code not yet in the table can only be the entry being built, whose last byte
                // is then its own first byte: after code 300 for "ab", code 301 decodes as "aba".
                decodeTable[nextDecodeCode].symbol = i < nextDecodeCode ? decodeTable[i].firstSymbol : decodeTable[nextDecodeCode].firstSymbol;

                ++nextDecodeCode;

                // The width grows by one bit each time the table passes its limit, up to 12 bits.
                if (nextDecodeCode > decodeLimit)
                {
                    ++bitCount;

                    if (bitCount > MaxBitCount)
                    {
                        bitCount = MaxBitCount;
                    }

                    decodeMask = GetMaxCode(bitCount);
                    decodeLimit = decodeMask - (isCompatibleWithAcrobat ? 0 : 1);
                }

                previousCode = code;

                if (code >= ClearCode)
                {
                    int start = offset;

                    // Length 0 marks an entry that is not defined, such as 256, 257 or a cleared
                    // slot.
                    if (decodeTable[i].length == 0)
                    {
                        return false;
                    }

                    if (isCompatibleWithAcrobat)
                    {
                        // When the string does not fit, the code is remembered, its leading size
                        // bytes are written, and the call ends with pendingCount recording how
                        // many were written.
                        if (decodeTable[i].length > size)
                        {
                            pendingCode = code;

                            do
                            {
                                i = decodeTable[i].predecessor;
                            } while (decodeTable[i].length > size);

                            pendingCount = size;

                            n = size;

                            do
                            {
                                --n;
                                buffer[offset + n] = decodeTable[i].symbol;
                                i = decodeTable[i].predecessor;
                            } while (--size != 0);

                            break;
                        }

                        // The string fits: offset moves past it and the bytes are filled backwards
                        // until start is reached or the chain ends.
                        offset += decodeTable[i].length;
                        size -= decodeTable[i].length;

                        n = offset;

                        do
                        {
                            --n;
                            buffer[n] = decodeTable[i].symbol;
                            i = decodeTable[i].predecessor;

                            if (i == -1)
                            {
                                break;
                            }
                        } while (n > start);
                    }
                    else
                    {
                        // The default mode also stops, without error, when a chain ends before its
                        // recorded length is reached.
                        if (decodeTable[i].length > size)
                        {
                            pendingCode = code;

                            do
                            {
                                i = decodeTable[i].predecessor;
                            } while (i != -1 && decodeTable[i].length > size);

                            if (i == -1)
                            {
                                break;
                            }

                            pendingCount = size;

                            n = size;

                            do
                            {
                                --n;
                                buffer[offset + n] = decodeTable[i].symbol;
                                i = decodeTable[i].predecessor;
                            } while (--size != 0 && i != -1);

                            if (i == -1)
                            {
                                break;
                            }

                            OnStringTruncated();
                            break;
                        }

                        int stringLength = decodeTable[i].length;
                        int n2 = stringLength;

                        do
                        {
                            --n2;
                            int symbol = decodeTable[i].symbol;
                            i = decodeTable[i].predecessor;
                            buffer[offset + n2] = (byte)symbol;
                        } while (i != -1 && n2 > 0);

                        // A chain longer than its recorded length stops decoding here instead of
                        // writing before offset.
                        if (i != -1)
                        {
                            OnStringTruncated();
                            break;
                        }

                        offset += stringLength;
                        size -= stringLength;
                    }
                }
                else
                {
                    buffer[offset] = (byte)code;

                    ++offset;
                    --size;
                }
            }

            // Output left unfilled counts as success only when decoding stopped at the end code,
            // which ReadCode also returns once the compressed bits run out.
            if (size > 0)
            {
                return code == EofCode;
            }
            else
            {
                return true;
            }
        }

        internal bool AllocateHashTable()
        {
            // New records have key 0, so the table is only usable after ClearHashTable, which
            // InitEncoder calls.
            hashTable = new LzwHashRecord[HashTableSize];
            return true;
        }

        private bool InitEncoder()
        {
            if (hashTable == null)
            {
                AllocateHashTable();
            }

            bitCount = InitBitCount;
            maxCode = InitMaxCode;
            nextFreeCode = FirstUnusedEntry;
            bitBufferCount = 0;
            bitBuffer = 0;
            nextRatioCheck = RatioCheckInterval;
            compressionRatio = 0;
            inputByteCount = 0;
            outputBitCount = 0;
            // Flushing once position passes capacity minus 5 keeps the at most two bytes that one
            // WriteCode adds inside the buffer.
            flushThreshold = outputCompressedBuffer.capacity - 1 - 4;

            ClearHashTable();

            currentPrefix = -1;

            return true;
        }

        private bool FinishEncoder()
        {
            // Pending output is flushed first so the last codes and padding start from position 0.
            if (outputCompressedBuffer.position > 0)
            {
                outputCompressedBuffer.length = outputCompressedBuffer.position;
                outputCompressedBuffer.Flush();
                outputCompressedBuffer.position = 0;
            }

            if (currentPrefix != -1)
            {
                WriteCode(currentPrefix);
                currentPrefix = -1;

                // Widens the code before the end code is written when the next code would exceed
                // maxCode, so the end code uses the width the decoder switches to after its entry
                // for this last string.
                if (nextFreeCode + 1 > maxCode)
                {
                    bitCount++;
                }
            }

            WriteCode(EofCode);

            if (bitBufferCount > 0)
            {
                // The remaining bits are padded with zeros on the right to fill a final byte.
                outputCompressedBuffer.buffer[outputCompressedBuffer.position] = (byte)(bitBuffer << (8 - bitBufferCount));
                outputCompressedBuffer.position++;
            }

            outputCompressedBuffer.length = outputCompressedBuffer.position;
            outputCompressedBuffer.Flush();

            return true;
        }

        /// <summary>
        /// Encodes input bytes.
        /// </summary>
        internal bool Encode(byte[] inputBuffer, int inputOffset, int inputSize)
        {
            // The first call of a run writes a clear code and takes the first byte as the initial
            // prefix.
            if (currentPrefix == -1 && inputSize > 0)
            {
                WriteCode(ClearCode);
                currentPrefix = inputBuffer[inputOffset];
                inputOffset++;
                inputSize--;
                inputByteCount++;
            }

            while (inputSize > 0)
            {
                int symbol = inputBuffer[inputOffset];
                inputOffset++;
                inputSize--;
                inputByteCount++;

                // Places the byte above 12 bits of prefix code, so every prefix and byte pair gets
                // a distinct key; byte 0x61 after prefix 300 gives 0x61 * 4096 + 300.
                int key = (symbol << MaxBitCount) + currentPrefix;
                int index = (symbol << HashShift) ^ currentPrefix;

                if (index >= HashTableSize)
                {
                    index -= HashTableSize;
                }

                if (hashTable[index].key == key)
                {
                    currentPrefix = hashTable[index].code;
                    continue;
                }

                bool found = false;

                // On a collision the probe steps backwards by table size minus index, wrapping at
                // 0, until it finds the key or an empty slot; that empty slot is where a new entry
                // goes.
                if (hashTable[index].key >= 0)
                {
                    int step = HashTableSize - index;

                    if (index == 0)
                    {
                        step = 1;
                    }

                    do
                    {
                        index -= step;

                        if (index < 0)
                        {
                            index += HashTableSize;
                        }

                        if (hashTable[index].key == key)
                        {
                            currentPrefix = hashTable[index].code;
                            found = true;
                            break;
                        }
                    } while (hashTable[index].key >= 0);
                }

                if (found)
                {
                    continue;
                }

                if (outputCompressedBuffer.position > flushThreshold)
                {
                    outputCompressedBuffer.length = outputCompressedBuffer.position;
                    outputCompressedBuffer.Flush();
                    outputCompressedBuffer.position = 0;
                }

                // Prefix plus byte is not in the table: the prefix's code is written, the byte
                // starts a new prefix, and the pair gets the next free code.
                WriteCode(currentPrefix);
                currentPrefix = symbol;
                hashTable[index].code = nextFreeCode;
                nextFreeCode++;
                hashTable[index].key = key;

                // Once codes reach 4094, the table is reset and a clear code is written, so the
                // decoder resets at the same point.
                if (nextFreeCode == MaxCode - 1)
                {
                    ClearHashTable();
                    compressionRatio = 0;
                    inputByteCount = 0;
                    outputBitCount = 0;
                    nextFreeCode = FirstUnusedEntry;
                    WriteCode(ClearCode);
                    bitCount = InitBitCount;
                    maxCode = InitMaxCode;
                }
                else if (nextFreeCode > maxCode)
                {
                    bitCount++;
                    maxCode = (short)GetMaxCode(bitCount);
                }
                else if (inputByteCount >= nextRatioCheck)
                {
                    nextRatioCheck = inputByteCount + RatioCheckInterval;

                    int ratio;

                    // Large input counts divide the bit count by 256 instead, so the count is not
                    // shifted past the int range.
                    if (inputByteCount > 0x7FFFFF)
                    {
                        ratio = outputBitCount >> 8;
                        ratio = ratio == 0 ? int.MaxValue : inputByteCount / ratio;
                    }
                    else
                    {
                        ratio = (inputByteCount << 8) / outputBitCount;
                    }

                    if (ratio <= compressionRatio)
                    {
                        ClearHashTable();
                        compressionRatio = 0;
                        inputByteCount = 0;
                        outputBitCount = 0;
                        nextFreeCode = FirstUnusedEntry;
                        WriteCode(ClearCode);
                        bitCount = InitBitCount;
                        maxCode = InitMaxCode;
                    }
                    else
                    {
                        compressionRatio = ratio;
                    }
                }
            }

            return true;
        }

        private void FreeTables()
        {
            decodeTable = null;
            hashTable = null;
        }

        private static int GetMaxCode(int bits)
        {
            return (1 << bits) - 1;
        }

        /// <summary>
        /// Appends a code most significant bit first. Fewer than 8 bits are always held on entry,
        /// so at least 9 are present after the shift and one byte is always written, plus a second
        /// when 8 or more bits still remain; a 9-bit code into an empty buffer writes one byte and
        /// keeps 1 bit.
        /// </summary>
        private void WriteCode(int code)
        {
            bitBuffer = (bitBuffer << bitCount) | code;
            bitBufferCount += bitCount;

            outputCompressedBuffer.buffer[outputCompressedBuffer.position] = (byte)(bitBuffer >> (bitBufferCount - 8));
            outputCompressedBuffer.position++;
            bitBufferCount -= 8;

            if (bitBufferCount >= 8)
            {
                outputCompressedBuffer.buffer[outputCompressedBuffer.position] = (byte)(bitBuffer >> (bitBufferCount - 8));
                outputCompressedBuffer.position++;
                bitBufferCount -= 8;
            }

            outputBitCount += bitCount;
        }

        private void ClearHashTable()
        {
            for (int i = HashTableSize - 1; i >= 0; i--)
            {
                // -1 marks an empty slot, because every real key is non-negative.
                hashTable[i].key = -1;
            }
        }

        /// <summary>
        /// Returns the end code instead of reading when fewer bits remain than the current width,
        /// so decoding never reads past the buffer's stated length.
        /// </summary>
        private void ReadCode(out short code, bool isCompatibleWithAcrobat)
        {
            if (limitInputToLength)
            {
                if (remainingInputBits < bitCount)
                {
                    code = EofCode;
                    return;
                }

                if (isCompatibleWithAcrobat)
                {
                    ReadCodeLsbFirst(out code);
                }
                else
                {
                    ReadCodeMsbFirst(out code);
                }

                remainingInputBits -= bitCount;
                return;
            }

            if (isCompatibleWithAcrobat)
            {
                ReadCodeLsbFirst(out code);
                return;
            }

            ReadCodeMsbFirst(out code);
        }

        private void ReadCodeMsbFirst(out short code)
        {
            bitBuffer = (bitBuffer << 8) | outputCompressedBuffer.buffer[outputCompressedBuffer.position];
            outputCompressedBuffer.position++;
            bitBufferCount += 8;

            // Fewer than 8 bits are held on entry, so one byte may not be enough for a code of up
            // to 12 bits, and a second is read when it is not.
            if (bitBufferCount < bitCount)
            {
                bitBuffer = (bitBuffer << 8) | outputCompressedBuffer.buffer[outputCompressedBuffer.position];
                outputCompressedBuffer.position++;
                bitBufferCount += 8;
            }

            code = (short)((bitBuffer >> (bitBufferCount - bitCount)) & decodeMask);
            bitBufferCount -= bitCount;
        }

        private void ReadCodeLsbFirst(out short code)
        {
            // Least significant bit first: each new byte goes above the held bits, the code is
            // taken from the low bits, and those bits are shifted out.
            bitBuffer |= outputCompressedBuffer.buffer[outputCompressedBuffer.position] << bitBufferCount;
            outputCompressedBuffer.position++;
            bitBufferCount += 8;

            if (bitBufferCount < bitCount)
            {
                bitBuffer |= outputCompressedBuffer.buffer[outputCompressedBuffer.position] << bitBufferCount;
                outputCompressedBuffer.position++;
                bitBufferCount += 8;
            }

            code = (short)(bitBuffer & decodeMask);
            bitBuffer >>= bitCount;
            bitBufferCount -= bitCount;
        }

        private void OnStringTruncated()
        {
        }
    }
}
