/*
 * Turns a GDT record, given as a stream, into an encoded SCP ECG record that carries the patient
 * header. GdtToScp reads the whole stream into one byte array, and every later step searches that
 * same array. The version and the character-set value are taken first. The first two lines are
 * then checked as a header whose declared length must equal the byte count, and only after that
 * are patient fields looked up one tag at a time and put into a new SCP2000 session. Encode must
 * be set before ProcessPatientBlock, because every name is re-decoded with it.
 */
using System;
using System.Text;
using System.IO;
using Cyrinor.ECG;
using System.Globalization;

namespace Cyrinor
{
    public class GDTToScp
    {
        enum EncodingType
        {
            /// <summary>
            /// CP437 and CP1252 hold the code page numbers themselves, so (int)Encode goes straight
            /// to Encoding.GetEncoding; UTF7 is 0 and takes its own path in ConvertFromCPToUnicode.
            /// </summary>
            UTF7 = 0,
            CP437 = 437,
            CP1252 = 1252
        }
        EncodingType Encode;
        private string GDTversion = "2.10";
        private GDTManagement GDTM = new GDTManagement();

        /// <summary>
        /// The buffer is sized from the stream's Length before any read. GDTUncompatibleFileEx is
        /// thrown when the header check fails.
        /// </summary>
        public static byte[] GdtToScp(Stream in_Gdt)
        {
            int bytelines = 0;
            int counts_bytes_to_read = 0;
            int lenght = (int)in_Gdt.Length;

            byte[] buffer_gdt = new byte[lenght];

            // Read may return fewer bytes than asked, so the loop keeps filling from the next free
            // offset until the whole length is read.
            while (lenght > 0)
            {
                bytelines = in_Gdt.Read(buffer_gdt, counts_bytes_to_read, lenght);
                counts_bytes_to_read += bytelines;
                lenght -= bytelines;
            }

            GDTToScp gdtscp = new GDTToScp();

            gdtscp.GDTversion = gdtscp.IdentifyGDTVersion(buffer_gdt);

            gdtscp.Encode = gdtscp.GetEncodingType(buffer_gdt);

            // ProcessFirstBlock returns 0 unless the first line is a type 6302 record and the
            // second declares a length equal to the buffer size.
            if (gdtscp.ProcessFirstBlock(buffer_gdt) == 0)
                throw new GDTUncompatibleFileEx("File not GDT or corrupted");

            SCP2000 decoder = new SCP2000(SCPDefs.INIT_SESSION.SCP2000_LITE_AMPLITUDE_MEASURES);

            gdtscp.ProcessPatientBlock(buffer_gdt, decoder);

            return decoder.SCPEncode();
        }

        private void ProcessPatientBlock(byte[] buffer , SCP2000 decoder)
        {
            string s;
            GDTLine line;
            
            // Each lookup scans every line of the buffer. FieldType equals the requested tag only
            // if a line matched, and when several match, the last one's content is used.
            line = GDTM.IdentifyLineFromBuffer(buffer, GDTTAGS.PATIENT_SURNAME);
            if (line.FieldType == GDTTAGS.PATIENT_SURNAME)
            {
                s = ConvertFromCPToUnicode(line.Content,   (int)Encode);
                decoder.SCPPutString(SCPDefs.TAGS.HEADER_EXAM_LAST_NAME, s);
            }


            line = GDTM.IdentifyLineFromBuffer(buffer, GDTTAGS.PATIENT_NAME);
            if (line.FieldType == GDTTAGS.PATIENT_NAME)
            {
                s = ConvertFromCPToUnicode(line.Content, (int)Encode);
                decoder.SCPPutString(SCPDefs.TAGS.HEADER_EXAM_FIRST_NAME, s);
            }


            line = GDTM.IdentifyLineFromBuffer(buffer, GDTTAGS.PATIENT_NUMBER);
            if (line.FieldType == GDTTAGS.PATIENT_NUMBER)
            {
                s = ConvertFromCPToUnicode(line.Content, (int)Encode);
                decoder.SCPPutString(SCPDefs.TAGS.HEADER_EXAM_ID, s);
            }


            line = GDTM.IdentifyLineFromBuffer(buffer, GDTTAGS.PATIENT_BIRTHDATE);
            if (line.FieldType == GDTTAGS.PATIENT_BIRTHDATE)
            {
                // The content must be exactly eight digits in day, month, year order; otherwise
                // ParseExact throws a FormatException and the conversion stops.
                DateTime dt = DateTime.ParseExact(line.Content, "ddMMyyyy", CultureInfo.InvariantCulture);

                decoder.SCPPutDateTime(SCPDefs.TAGS.HEADER_EXAM_BIRTH_DATE, dt );

                // The age is derived from the birth date rather than read from the file, with the
                // unit the calculation gives (months, weeks or days for infants).
                SCP2000.Age age = SCP2000.SCPUtilsCalcAge(dt);
                decoder.SCPPutInteger(SCPDefs.TAGS.HEADER_EXAM_AGE, (int)(age.value), (int)age.type);
            }

            line = GDTM.IdentifyLineFromBuffer(buffer, GDTTAGS.PATIENT_HEIGHT);
            if (line.FieldType == GDTTAGS.PATIENT_HEIGHT)
            {
                float heightfloat;

                int height = 0;

                // The value is parsed with a decimal point and truncated toward zero, so 172.9
                // gives 172. Text that does not parse leaves 0, and that 0 is still written.
                if (float.TryParse(line.Content, NumberStyles.Float, CultureInfo.InvariantCulture, out heightfloat))
                {
                    height=(int)heightfloat;
                }

                decoder.SCPPutInteger(SCPDefs.TAGS.HEADER_EXAM_HEIGHT, height, 1);
            }

            line = GDTM.IdentifyLineFromBuffer(buffer, GDTTAGS.PATIENT_WEIGHT);
            if (line.FieldType == GDTTAGS.PATIENT_WEIGHT)
            {
                float weightfloat;
                
                int weight = 0;
                
                if (float.TryParse(line.Content, NumberStyles.Float, CultureInfo.InvariantCulture, out weightfloat))
                {
                    weight = (int)weightfloat;
                }

                decoder.SCPPutInteger(SCPDefs.TAGS.HEADER_EXAM_WEIGHT, weight, 1);
            }   

            line = GDTM.IdentifyLineFromBuffer(buffer, GDTTAGS.PATIENT_SEX);
            if (line.FieldType == GDTTAGS.PATIENT_SEX)
            {
                // int.Parse throws on empty or non-numeric content, so such a sex field ends the
                // conversion with an exception.
                int gender = int.Parse(line.Content);

                decoder.SCPPutInteger(SCPDefs.TAGS.HEADER_EXAM_GENDER, gender);
            } 
        }

        /// <summary>
        /// Content was already decoded as 1252 by IdentifyLineFromBuffer; this takes its bytes back
        /// through 1252 and decodes them with the declared code page.
        /// </summary>
        private string ConvertFromCPToUnicode(string cpString, int cptype)
        {
            if (cptype == (int)EncodingType.UTF7)
                return (ConvertFromUTF7ToUnicode(cpString));
            
            Encoding cpEncoding = Encoding.GetEncoding(cptype);
            Encoding unicodeEncoding  = Encoding.Unicode;

            // The bytes are read with the declared code page, for example 437 when the file's 9206
            // field held 2.
            Byte[] cpBytes = Encoding.GetEncoding(1252).GetBytes(cpString);
            Byte[] unicodeBytes = Encoding.Convert(cpEncoding, unicodeEncoding, cpBytes);

            Char[] unicodeChars = new Char[unicodeEncoding.GetCharCount(unicodeBytes, 0, unicodeBytes.Length)];
            unicodeEncoding.GetChars(unicodeBytes, 0, unicodeBytes.Length, unicodeChars, 0);


            return (new String(unicodeChars));

        }
        private string ConvertFromUTF7ToUnicode(string cpString)
        {
            Encoding cpEncoding = Encoding.UTF7;
            Encoding unicodeEncoding = Encoding.Unicode;

            // Encoding to UTF-7 and converting back to UTF-16 gives the same characters, so the
            // result is the text as IdentifyLineFromBuffer read it through 1252.
            Byte[] cpBytes = cpEncoding.GetBytes(cpString);
            Byte[] unicodeBytes = Encoding.Convert(cpEncoding, unicodeEncoding, cpBytes);

            Char[] unicodeChars = new Char[unicodeEncoding.GetCharCount(unicodeBytes, 0, unicodeBytes.Length)];
            unicodeEncoding.GetChars(unicodeBytes, 0, unicodeBytes.Length, unicodeChars, 0);

            return (new String(unicodeChars));
        }

        EncodingType GetEncodingType(byte[] buffer)
        {
            // 3 is kept when there is no 9206 field or its value is not an integer; like any value
            // other than 1 and 2, it selects CP1252.
            int encoding = 3;
            string sbuffer = Encoding.GetEncoding(1252).GetString(buffer, 0, buffer.Length);

            // The tag digits are searched anywhere in the text, so their first occurrence is used.
            // The value runs from just after them to the next CR; for example, 0109206 followed by
            // 3 yields 3.
            if (sbuffer.Contains(((int)GDTTAGS.CHARTYPE_USED).ToString()))
            {
                int index = sbuffer.IndexOf(((int)GDTTAGS.CHARTYPE_USED).ToString());

                int index1 = sbuffer.IndexOf('\r', index);

               string senctype = sbuffer.Substring(index + ((int)GDTTAGS.CHARTYPE_USED).ToString().Length, index1 - index - ((int)GDTTAGS.CHARTYPE_USED).ToString().Length);

               int enctype=0;

               if (int.TryParse(senctype, NumberStyles.Integer, CultureInfo.InvariantCulture, out enctype))
               {
                   encoding = enctype;
               }
            }

            if (encoding == 1)
                return EncodingType.UTF7;
            else
                if (encoding == 2)
                    return EncodingType.CP437;
                else
                    return EncodingType.CP1252;
        }
        
        string IdentifyGDTVersion(byte[] buffer)
        {
            string version = "0.0";

            string sbuffer = Encoding.GetEncoding(1252).GetString(buffer, 0, buffer.Length);

            if (sbuffer.Contains(((int)GDTTAGS.GDT_VERSION).ToString()))
            {
                int index = sbuffer.IndexOf(((int)GDTTAGS.GDT_VERSION).ToString());

                int index1 = sbuffer.IndexOf('\r', index);

                version = sbuffer.Substring(index + ((int)GDTTAGS.GDT_VERSION).ToString().Length, index1 - index - ((int)GDTTAGS.GDT_VERSION).ToString().Length);
            }

            return version;
        }

        int ProcessFirstBlock(byte[] bufferGdt)
        {
            GDTLine line;

            int ByteLines = 0;
            int value = 0;

            line = GetGdtLine(bufferGdt, 0);
            if (ProcessRecord(GDTTAGS.GDT_TYPE, line))
            {
                if (int.TryParse(line.Content, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                {
                    if (value == (int)GDTTAGS.EXAM_NEW)
                    {
                        // The +2 steps over the CR LF that GetGdtLine leaves out of GdtLine.
                        ByteLines += (line.GdtLine.Length + 2);

                        line = GetGdtLine(bufferGdt, ByteLines);

                        if (ProcessRecord(GDTTAGS.GDT_LENGHT, line))
                        {
                            if (int.TryParse(line.Content, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                            {
                                if (value == bufferGdt.Length)
                                {
                                    return ByteLines += (line.GdtLine.Length + 2);
                                }
                            }
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Finds the tag digits in the raw line and requires the text before them, the length
        /// prefix, to parse as an integer; on success it stores the tag and the rest of the line as
        /// Content. In 01380006302, 8000 sits at index 3, 013 parses, and Content becomes 6302. The
        /// single-space default line returns false.
        /// </summary>
        bool ProcessRecord(GDTTAGS identifier, GDTLine line)
        {
            if (line.GdtLine.Contains(((int)identifier).ToString()))
            {
                int indexField = line.GdtLine.IndexOf(((int)identifier).ToString());
                int lenght;

                if (int.TryParse(line.GdtLine.Substring(0, indexField), NumberStyles.Integer, CultureInfo.InvariantCulture, out lenght))
                {
                    line.FieldType = identifier;
                    line.Content = line.GdtLine.Substring(indexField + ((int)identifier).ToString().Length, line.GdtLine.Length - indexField - ((int)identifier).ToString().Length);
                    
                    return true;
                }
            }
            return false;
        }  

        /// <summary>
        /// Reads from index up to the first CR. The text is set only when an LF follows that CR;
        /// otherwise, or when the CR is the last byte, GdtLine keeps the single-space default,
        /// which no tag matches.
        /// </summary>
        GDTLine GetGdtLine(byte[] in_GdtBuffer, int index)
        {
            GDTLine Gline = new GDTLine();
            
            int j=index;

            for (; (j < in_GdtBuffer.Length) && (in_GdtBuffer[j] != (byte)SpecialCharacter.CR) ; j++) ;

            if (j + 1 < in_GdtBuffer.Length)
            {
                if (in_GdtBuffer[j + 1] == (byte)SpecialCharacter.LF)
                {
                    Gline.GdtLine = Encoding.GetEncoding(1252).GetString(in_GdtBuffer, index, j-index);
                }
            }

            return Gline;
        }
    }
}
