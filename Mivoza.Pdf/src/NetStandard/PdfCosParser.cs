/*
 * Turns lexer tokens into COS objects: arrays, dictionaries, names, numbers, strings, booleans,
 * null and indirect references. ResolveCosObject reads a whole "N G obj" unit, and when a
 * dictionary is followed by the stream keyword it reads the raw bytes through ReadStreamData.
 * ParseArray and ResolveKeyValues call each other to handle nested containers, and
 * ParseDirectObject reads one bare value that has no obj header. Each token is written into the
 * caller's buffer from index 0, so a token's bytes must be used or copied before the next
 * ReadToken call. Strings and stream data are decrypted with whatever SecurityHandler is set when
 * they are read, so it must be set before parsing starts.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Security;


namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Reads one object at a time from a PDF-style byte stream, using PdfLexer to split it
    /// into tokens. Strings and stream data pass through the current security handler as they are
    /// read. Every parse method returns null on malformed input or on a failed token read, and
    /// callers pass that null upward.
    /// </summary>
    internal class PdfCosParser
    {
        /// <summary>
        /// The same stream the lexer reads from; stream data after the stream keyword is read from
        /// here directly, not through the lexer.
        /// </summary>
        PdfStream m_Stream;
        /// <summary>
        /// Tokenizer over m_Stream; every ReadToken call writes into the buffer argument and
        /// returns the token length, or a negative value on failure.
        /// </summary>
        PdfLexer m_Parser;
        /// <summary>
        /// Starts as a pass-through handler, so nothing is decrypted until a caller assigns a real
        /// handler through SecurityHandler.
        /// </summary>
        PdfSecurityHandler m_SecurityHandler;

        internal PdfCosParser(PdfStream stream)
        {
            m_Stream = stream;
            m_Parser = new PdfLexer(stream);
            m_SecurityHandler = new PassThroughSecurityHandler();
        }

        internal PdfStream Stream
        {
            get
            {
                return this.m_Stream;
            }
        }


        internal PdfLexer Parser
        {
            get
            {
                return this.m_Parser;
            }
        }

        /// <summary>
        /// Replacing the handler affects only objects parsed afterwards; strings and streams parsed
        /// earlier keep the bytes they were decrypted with.
        /// </summary>
        internal PdfSecurityHandler SecurityHandler
        {
            get
            {
                return this.m_SecurityHandler;
            }

            set
            {
                this.m_SecurityHandler = value;
            }
        }


        /// <summary>
        /// Called after the opening bracket has been read, and reads up to the matching closing
        /// bracket. ResolveCosObject passes the object and generation numbers as streamOffset and
        /// documentPermission, and these are handed to DecryptString for every string in the array
        /// and in any nested container.
        /// </summary>
        internal PdfCosArray ParseArray(byte[] buffer, long streamOffset, int documentPermission)
        {
            // Up to two integers are held back here, because "a b R" can only be recognised as a
            // reference once the R token arrives. arrayItemsCount counts how many are pending,
            // from 0 to 2.
            int integer1 = 0;
            int integer2 = 0;
            int arrayItemsCount = 0;
            PdfCosArray itemsArray = new PdfCosArray();
            while (true)
            {
                PdfTokenType nextSymbol;
                int symbolLength = m_Parser.ReadToken(buffer, out nextSymbol);
                if (symbolLength < 0)
                    return null;

                switch (nextSymbol)
                {
                    // Any token other than an integer or R means the pending integers were plain
                    // numbers, so they are written out before that token is handled. For example,
                    // "[5 /Name]" stores 5 when /Name is read.
                    default:
                        if (arrayItemsCount > 0)
                            itemsArray.Add(new PdfCosNumber(integer1));
                        if (arrayItemsCount > 1)
                            itemsArray.Add(new PdfCosNumber(integer2));
                        arrayItemsCount = 0;
                        break;
                    case PdfTokenType.Integer:
                        break;
                    case PdfTokenType.Reference:
                        break;
                }

                // When a third integer arrives, the oldest pending one cannot be part of a
                // reference, so it is stored and the window shifts. Trace "[1 2 3]": at 3 the
                // parser stores 1 and sets integer1 to 2, then integer2 takes 3, and ArrayEnd
                // flushes 2 and 3, giving [1 2 3].
                if (nextSymbol == PdfTokenType.Integer && arrayItemsCount == 2)
                {
                    itemsArray.Add(new PdfCosNumber(integer1));
                    integer1 = integer2;
                    --arrayItemsCount;
                }

                switch (nextSymbol)
                {
                    case PdfTokenType.Trailer:
                    case PdfTokenType.Obj:
                    case PdfTokenType.EndObj:
                    case PdfTokenType.DictionaryEnd:
                    case PdfTokenType.ProcedureStart:
                    case PdfTokenType.ProcedureEnd:
                        return null;
                    case PdfTokenType.ArrayEnd:
                        // Arrays built by this parser are marked with IsModified false before they
                        // are returned.
                        itemsArray.IsModified = false;
                        return itemsArray;
                    case PdfTokenType.Integer:
                        {
                            // The integer text is parsed and cast to int, so a value outside the
                            // int range wraps or truncates here, and a number too large for int
                            // cannot be used as a reference number.
                            if (arrayItemsCount == 0)
                                integer1 = (int)PdfValueConverter.ParseNumber(buffer, 0, symbolLength);
                            if (arrayItemsCount == 1)
                                integer2 = (int)PdfValueConverter.ParseNumber(buffer, 0, symbolLength);
                            ++arrayItemsCount;
                            break;
                        }
                    case PdfTokenType.Reference:
                        {
                            // R is only valid right after exactly two integers. "[1 R]", for
                            // example, makes the whole array fail.
                            if (arrayItemsCount != 2)
                                return null;

                            // Indirect reference object.
                            itemsArray.Add(new PdfCosIndirectReference(integer1, integer2));
                            arrayItemsCount = 0;
                            break;
                        }
                    case PdfTokenType.ArrayStart:
                        {
                            // A nested array uses the same buffer and lexer. If it fails, the null
                            // is passed up, so one bad inner element discards the whole outer
                            // array.
                            PdfCosArray subItemsArray = ParseArray(buffer, streamOffset, documentPermission);
                            if (subItemsArray == null)
                                return null;

                            itemsArray.Add(subItemsArray);
                            break;
                        }
                    case PdfTokenType.DictionaryStart:
                        {
                            PdfCosDictionary subDictionary = ParseDictionary(buffer, streamOffset, documentPermission);
                            if (subDictionary == null)
                                return null;

                            itemsArray.Add(subDictionary);
                            break;
                        }
                    case PdfTokenType.Name:
                        {
                            // Name tokens come without the leading slash, so it is added back
                            // before the name is looked up with PdfNames.
                            itemsArray.Add(PdfNames.GetMatchingName("/" + SingleByteEncoding.Shared.Decode(buffer, 0, symbolLength)));
                            break;
                        }
                    case PdfTokenType.Real:
                        {
                            itemsArray.Add(new PdfCosNumber(PdfValueConverter.ParseNumber(buffer, 0, symbolLength)));
                            break;
                        }
                    case PdfTokenType.String:
                        {
                            // The string bytes are copied out of the shared buffer, because the
                            // next token read would overwrite them.
                            byte[] strbuffer = new byte[symbolLength];
                            Array.Copy(buffer, strbuffer, symbolLength);
                            // The object and generation numbers received by this method serve as
                            // the decryption key inputs. With the default pass-through handler the
                            // bytes come back as they are.
                            strbuffer = m_SecurityHandler.DecryptString(strbuffer, (int)streamOffset, documentPermission);
                            // When the handler returns null, the string is kept as an empty value
                            // rather than failing the array.
                            if (strbuffer == null)
                                strbuffer = new byte[0];

                            PdfCosString strObj = new PdfCosString(PdfValueConverter.DecodeTextString(strbuffer, 0, strbuffer.Length));
                            strObj.BinaryValue = strbuffer;
                            itemsArray.Add(strObj);
                            break;
                        }
                    case PdfTokenType.True:
                        {
                            itemsArray.Add(new PdfCosBoolean(true));
                            break;
                        }
                    case PdfTokenType.False:
                        {
                            itemsArray.Add(new PdfCosBoolean(false));
                            break;
                        }
                    case PdfTokenType.Null:
                        {
                            itemsArray.Add(PdfCosNull.Instance);
                            break;
                        }
                    default:
                        return null;
                }
            }
        }


        /// <summary>
        /// Returns a dictionary over the result of ResolveKeyValues. That result is null when
        /// parsing fails, and it is passed on to the PdfCosDictionary constructor.
        /// </summary>
        internal PdfCosDictionary ParseDictionary(byte[] buffer, long streamOffset, int documentPermission)
        {
            return new PdfCosDictionary(ResolveKeyValues(buffer, streamOffset, documentPermission));
        }

        /// <summary>
        /// Reads key and value pairs after the dictionary start until the end-of-dictionary token,
        /// or until the ID keyword of inline image data. It returns null on a key that is not a
        /// name, on an unsupported value token, or on a failed read.
        /// </summary>
        internal Dictionary<PdfCosName, PdfCosObject> ResolveKeyValues(
            byte[] buffer,
            long streamOffset,
            int documentPermission)
        {
            string keyName = null;
            bool needToContinueParsing = true;
            // Written with the indexer, so a key that appears twice keeps its last value instead
            // of throwing.
            Dictionary<PdfCosName, PdfCosObject> dictionary = new Dictionary<PdfCosName, PdfCosObject>();

            while (true)
            {
                PdfTokenType nextSymbol;
                int symbolLength = m_Parser.ReadToken(buffer, out nextSymbol);
                if (symbolLength < 0)
                    return null;

                // The inner loop runs again without reading a new token when the integer case has
                // already read ahead and the token it read belongs to the next entry.
                needToContinueParsing = true;

                while (needToContinueParsing)
                {
                    needToContinueParsing = false;

                    if (nextSymbol == PdfTokenType.DictionaryEnd)
                    {
                        // End of dictionary.
                        return dictionary;
                    }
                    if (nextSymbol == PdfTokenType.Keyword && symbolLength == 2 && buffer[0] == 73 && buffer[1] == 68)
                    {
                        // End of  dictionary ">>ID"
                        return dictionary;
                    }
                    // Inside a dictionary every entry must start with a name key; a number or a
                    // string in the key position rejects the whole dictionary.
                    if (nextSymbol != PdfTokenType.Name)
                        return null;

                    // The key is decoded before the value token is read, because reading the value
                    // overwrites the buffer.
                    keyName = SingleByteEncoding.Shared.Decode(buffer, 0, symbolLength);
                    symbolLength = m_Parser.ReadToken(buffer, out nextSymbol);
                    if (symbolLength < 0)
                        return null;

                    PdfCosObject value;
                    switch (nextSymbol)
                    {
                        case PdfTokenType.ArrayStart:
                            {
                                value = ParseArray(buffer, streamOffset, documentPermission);
                                if (value == null)
                                    return null;
                                break;
                            }
                        case PdfTokenType.DictionaryStart:
                            {
                                value = ParseDictionary(buffer, streamOffset, documentPermission);
                                if (value == null)
                                    return null;
                                break;
                            }
                        case PdfTokenType.Name:
                            {
                                value = PdfNames.GetMatchingName("/" + SingleByteEncoding.Shared.Decode(buffer, 0, symbolLength));
                                break;
                            }
                        case PdfTokenType.Real:
                            {
                                value = new PdfCosNumber(PdfValueConverter.ParseNumber(buffer, 0, symbolLength));
                                break;
                            }
                        case PdfTokenType.String:
                            {
                                byte[] strbuffer = new byte[symbolLength];
                                Array.Copy(buffer, strbuffer, symbolLength);
                                // Unlike in arrays, a null result from the handler here gives an
                                // empty PdfCosString without any BinaryValue.
                                strbuffer = m_SecurityHandler.DecryptString(strbuffer, (int)streamOffset, documentPermission);
                                if (strbuffer != null)
                                {
                                    value = new PdfCosString(PdfValueConverter.DecodeTextString(strbuffer, 0, strbuffer.Length));
                                    (value as PdfCosString).BinaryValue = strbuffer;
                                }
                                else
                                    value = new PdfCosString();
                                break;
                            }
                        case PdfTokenType.True:
                            {
                                value = new PdfCosBoolean(true);
                                break;
                            }
                        case PdfTokenType.False:
                            {
                                value = new PdfCosBoolean(false);
                                break;
                            }
                        case PdfTokenType.Null:
                            {
                                value = PdfCosNull.Instance;
                                break;
                            }
                        // An integer may be a number or the start of an "N G R" reference, so one
                        // more token is read to decide. Here the value is held as a long, while
                        // references cast it to int.
                        case PdfTokenType.Integer:
                            {
                                long integer1 = (long)PdfValueConverter.ParseNumber(buffer, 0, symbolLength);

                                symbolLength = m_Parser.ReadToken(buffer, out nextSymbol);
                                if (symbolLength < 0)
                                    return null;

                                // The token after the integer already starts the next entry or
                                // ends the dictionary. For "/Count 3 /Kids", 3 is stored under
                                // Count and the loop runs again with /Kids as the current token.
                                if (nextSymbol == PdfTokenType.DictionaryEnd || nextSymbol == PdfTokenType.Name || nextSymbol == PdfTokenType.Keyword && symbolLength == 2 && (buffer[0] == 73 && buffer[1] == 68))
                                {
                                    PdfCosName key = PdfNames.GetMatchingName("/" + keyName);
                                    dictionary[key] = new PdfCosNumber(integer1);
                                    needToContinueParsing = true;
                                    // This continue leaves the switch and goes back to the inner
                                    // while loop, skipping the shared store step at the bottom.
                                    continue;
                                }
                                // Two integers must be followed by R. "/Rect 1 2 /X", for example,
                                // makes the dictionary fail, since such values belong in an array.
                                if (nextSymbol == PdfTokenType.Integer)
                                {
                                    long integer2 = (long)PdfValueConverter.ParseNumber(buffer, 0, symbolLength);
                                    symbolLength = m_Parser.ReadToken(buffer, out nextSymbol);
                                    if (symbolLength < 0)
                                        return null;
                                    if (nextSymbol == PdfTokenType.Reference)
                                    {
                                        value = new PdfCosIndirectReference((int)integer1, (int)integer2);
                                        break;
                                    }
                                    return null;
                                }
                                return null;
                            }
                        default:
                            return null;
                    }

                    // keyName is always set by this point, because a name token is required above;
                    // it is cleared after each entry.
                    if (keyName != null)
                    {
                        PdfCosName key = PdfNames.GetMatchingName("/" + keyName);
                        dictionary[key] = value;
                    }
                    keyName = null;
                    value = null;
                }
            }
        }


        /// <summary>
        /// Reads one value with no "N G obj" header. Nested containers are parsed with object and
        /// generation number 0, and a top-level string is decoded without going through the
        /// security handler.
        /// </summary>
        internal PdfCosObject ParseDirectObject(byte[] buffer, int documentPermission)
        {
            PdfCosObject result = null;

            PdfTokenType nextSymbol;
            int symbolLength = m_Parser.ReadToken(buffer, out nextSymbol);
            if (symbolLength < 0)
                return null;

            switch (nextSymbol)
            {
                case PdfTokenType.ArrayStart:
                    // Passing 0 for both numbers means strings inside this container are decrypted
                    // as though they belonged to object 0, generation 0.
                    result = ParseArray(buffer, 0L, 0);
                    if (result == null)
                        return null;
                    break;
                case PdfTokenType.DictionaryStart:
                    Dictionary<PdfCosName, PdfCosObject> cosObjectDictionary = ResolveKeyValues(buffer, 0L, 0);
                    if (cosObjectDictionary == null)
                        return null;
                    // documentPermission is recorded here as the object number of the resulting
                    // dictionary container.
                    result = new PdfCosDictionaryContainer(cosObjectDictionary);
                    (result as PdfCosDictionaryContainer).LoadedObjectNumber = documentPermission;
                    (result as PdfCosDictionaryContainer).OriginalObjectNumber = documentPermission;
                    break;
                case PdfTokenType.Name:
                    result = PdfNames.GetMatchingName("/" + SingleByteEncoding.Shared.Decode(buffer, 0, symbolLength));
                    break;
                case PdfTokenType.Integer:
                case PdfTokenType.Real:
                    result = new PdfCosNumber(PdfValueConverter.ParseNumber(buffer, 0, symbolLength));
                    break;
                case PdfTokenType.String:
                    // The raw token bytes are decoded in place and no BinaryValue is kept, unlike
                    // the string handling in the other methods.
                    result = new PdfCosString(PdfValueConverter.DecodeTextString(buffer, 0, symbolLength));
                    break;
                case PdfTokenType.True:
                    result = new PdfCosBoolean(true);
                    break;
                case PdfTokenType.False:
                    result = new PdfCosBoolean(false);
                    break;
                case PdfTokenType.Null:
                    // This branch makes a new PdfCosNull, while the other methods return the
                    // shared PdfCosNull.Instance.
                    result = new PdfCosNull();
                    break;
                default:
                    return null;
            }

            return result;
        }



        /// <summary>
        /// Reads "N G obj", then one value, then expects endobj or stream. When isStreamCandidate
        /// is false the stream data is not read here. When arrayItem is "number", any value that is
        /// not numeric is rejected.
        /// </summary>
        internal PdfCosObject ResolveCosObject(byte[] buffer, bool isStreamCandidate = true, string arrayItem = "")
        {
            long integer = 0L;
            int integer1 = 0;
            long streamOffset = 0L;
            PdfBlockStream selectionBuffer = null;

            PdfCosObject result = null;

            bool mappingComplete = false;

            PdfTokenType nextSymbol;
            // The object number and then the generation number must be integers, followed by the
            // obj keyword; anything else returns null.
            int symbolLength = m_Parser.ReadToken(buffer, out nextSymbol);
            if (symbolLength < 0)
                return null;
            if (nextSymbol != PdfTokenType.Integer)
                return null;
            // The number is cast to int before being stored in the long, so the object number is
            // limited to the int range.
            integer = (int)PdfValueConverter.ParseNumber(buffer, 0, symbolLength);

            symbolLength = m_Parser.ReadToken(buffer, out nextSymbol);
            if (symbolLength < 0)
                return null;
            if (nextSymbol != PdfTokenType.Integer)
                return null;
            integer1 = (int)PdfValueConverter.ParseNumber(buffer, 0, symbolLength);

            symbolLength = m_Parser.ReadToken(buffer, out nextSymbol);
            if (symbolLength < 0)
                return null;

            if (nextSymbol != PdfTokenType.Obj)
                return null;

            symbolLength = m_Parser.ReadToken(buffer, out nextSymbol);
            if (symbolLength < 0)
                return null;

            // This check runs before the value is parsed, so a caller that expects a number stops
            // without building arrays or dictionaries.
            if (arrayItem == "number" && nextSymbol != PdfTokenType.Real && nextSymbol != PdfTokenType.Integer)
                return null;

            switch (nextSymbol)
            {
                case PdfTokenType.ArrayStart:
                    result = ParseArray(buffer, integer, integer1);
                    if (result == null)
                        return null;
                    break;
                case PdfTokenType.DictionaryStart:
                    result = ParseDictionary(buffer, integer, integer1);
                    if (result == null)
                        return null;
                    break;
                case PdfTokenType.Name:
                    result = PdfNames.GetMatchingName("/" + SingleByteEncoding.Shared.Decode(buffer, 0, symbolLength));
                    break;
                case PdfTokenType.Real:
                    result = new PdfCosNumber(PdfValueConverter.ParseNumber(buffer, 0, symbolLength));
                    break;
                case PdfTokenType.String:
                    byte[] strbuffer = new byte[symbolLength];
                    Array.Copy(buffer, strbuffer, symbolLength);
                    strbuffer = m_SecurityHandler.DecryptString(strbuffer, (int)integer, integer1);
                    if (strbuffer != null)
                    {
                        result = new PdfCosString(PdfValueConverter.DecodeTextString(strbuffer, 0, strbuffer.Length));
                        (result as PdfCosString).BinaryValue = strbuffer;
                    }
                    else
                        result = PdfCosNull.Instance;
                    break;
                case PdfTokenType.True:
                    result = new PdfCosBoolean(true);
                    break;
                case PdfTokenType.False:
                    result = new PdfCosBoolean(false);
                    break;
                case PdfTokenType.Null:
                    result = PdfCosNull.Instance;
                    break;
                case PdfTokenType.Integer:
                    {
                        // A value that starts with an integer may be a plain number or a
                        // reference, so up to two more tokens are read to decide.
                        int integer2 = (int)PdfValueConverter.ParseNumber(buffer, 0, symbolLength);

                        symbolLength = m_Parser.ReadToken(buffer, out nextSymbol);
                        if (symbolLength < 0)
                            return null;

                        // A number followed directly by stream or endobj is final. mappingComplete
                        // records that the closing token has already been consumed, so it is not
                        // read again below.
                        if (nextSymbol == PdfTokenType.Stream || nextSymbol == PdfTokenType.EndObj)
                        {
                            result = new PdfCosNumber(integer2);
                            mappingComplete = true;
                        }
                        else
                        {
                            // "N G obj a b R" becomes a reference to object a, generation b. Any
                            // other token after the second integer, or a missing R, gives null.
                            if (nextSymbol == PdfTokenType.Integer)
                            {
                                int integer3 = (int)PdfValueConverter.ParseNumber(buffer, 0, symbolLength);
                                symbolLength = m_Parser.ReadToken(buffer, out nextSymbol);
                                if (symbolLength < 0)
                                    return null;
                                if (nextSymbol == PdfTokenType.Reference)
                                {
                                    result = new PdfCosIndirectReference(integer2, integer3);
                                    break;
                                }
                            }
                            // Two integers without R, or an integer followed by something other
                            // than stream, endobj or another integer, are not accepted as a value.
                            return null;
                        }
                        break;
                    }
                // An empty object body, as in "N G obj endobj", gives null, and the closing token
                // has already been read.
                case PdfTokenType.EndObj:
                    result = PdfCosNull.Instance;
                    mappingComplete = true;
                    break;
                default:
                    return null;
            }

            // Reads the token after the value, which decides below whether stream data follows.
            if (!mappingComplete)
            {
                symbolLength = m_Parser.ReadToken(buffer, out nextSymbol);
                if (symbolLength < 0)
                    return null;
            }


            // Only a dictionary can come before the stream keyword; any other value followed by
            // stream returns null.
            if (nextSymbol == PdfTokenType.Stream)
            {
                PdfCosDictionary streamDictionary = result as PdfCosDictionary;
                if (streamDictionary == null)
                    return null;

                // Bytes are read from m_Stream directly after the keyword: spaces are skipped, and
                // a carriage return is consumed along with a following line feed, so the data
                // offset points at the first data byte.
                int integer4 = m_Stream.ReadByte();
                int num;
                for (; integer4 == 32; integer4 = num)
                    num = m_Stream.ReadByte();
                if (integer4 == 13)
                {
                    integer4 = m_Stream.Peek();
                    if (integer4 == 10)
                        integer4 = m_Stream.ReadByte();
                }

                // The offset is taken even when the data is not read now, so it can be loaded
                // later from the same position.
                streamOffset = m_Stream.Position;
                // A missing or non-integer-valued Length gives -1, which skips reading; a Length
                // held as an indirect reference cannot be read here either.
                int num1 = streamDictionary.GetInt("/Length", -1);
                // A non-candidate keeps its data offset but its bytes are not read now. ContentNotLoaded
                // records this.
                if (num1 >= 0 & isStreamCandidate)
                    selectionBuffer = ReadStreamData(num1, (int)integer, integer1, m_SecurityHandler, buffer);
            }
            else if (nextSymbol == PdfTokenType.EndObj)
            {
                streamOffset = 0L;
            }
            else
            {
                streamOffset = 0L;
            }


            // Only dictionaries are wrapped; other values are returned without any object number
            // attached.
            if (result.Type == PdfCosObjectType.Dictionary)
            {
                PdfCosDictionaryContainer s = null;
                // A positive streamOffset means stream data followed, so the dictionary becomes a
                // PdfCosStream. Otherwise it becomes an indirect dictionary container.
                if (streamOffset > 0L)
                {
                    s = (result as PdfCosDictionary).ToStream();
                    (s as PdfCosStream).InternalStream = selectionBuffer;
                    (s as PdfCosStream).DataOffset = streamOffset;
                    (s as PdfCosStream).ContentNotLoaded = !isStreamCandidate;
                }
                else
                    s = (result as PdfCosDictionary).ToIndirectDictionary();
                // The object number from the "N G obj" header is stored as both the loaded and the
                // original number, and the generation number becomes SequenceNumber.
                s.LoadedObjectNumber = integer;
                s.OriginalObjectNumber = integer;
                s.SequenceNumber = integer1;
                result = s;
            }

            return result;
        }

        /// <summary>
        /// Copies length bytes from the current m_Stream position into a new PdfBlockStream, using
        /// buffer as scratch space, then passes the whole block to the handler's DecryptData.
        /// </summary>
        internal PdfBlockStream ReadStreamData(
            int length,
            int objectNumber,
            int generationNumber,
            PdfSecurityHandler securityHandler,
            byte[] buffer)
        {
            int num1 = 0;
            int num2 = 0;
            PdfBlockStream pdfBlockStream = new PdfBlockStream();
            // Each pass reads at most one buffer's worth. For example, with length 10000 and a
            // 4096-byte buffer, the reads are 4096, 4096 and 1808 bytes, and the loop stops when
            // length reaches 0.
            do
            {
                // The chunk is capped by the remaining length, so no bytes past the declared
                // Length are consumed.
                num1 = buffer.Length < length ? buffer.Length : length;
                num2 = m_Stream.Read(buffer, 0, num1);
                pdfBlockStream.Write(buffer, 0, num2);
                length -= num2;
                if (length <= 0)
                    break;
            }
            while (num1 == num2);
            // Rewound so the handler reads the data from its first byte.
            pdfBlockStream.Position = 0L;
            // The as cast gives null if the handler returns a Stream that is not a PdfBlockStream,
            // and that null is what the caller stores as the stream's InternalStream.
            pdfBlockStream = securityHandler.DecryptData((Stream)pdfBlockStream, objectNumber, generationNumber) as PdfBlockStream;
            return pdfBlockStream;
        }
    }
}
