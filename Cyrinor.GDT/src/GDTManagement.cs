using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Cyrinor
{
    public class GDTManagement
    {
        // Code pages 1252 and 437 come from the code pages provider, registered before the first
        // GDT line is read or written.
        static GDTManagement()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        private int ComputeGDTLineLenght(GDTLine line)
        {
            // Length counts the 3-digit length prefix, the identifier digits, the content and the
            // trailing CR LF; e.g. content "EKG01" with tag 8402 gives 5 + 4 + 5 = 14.
            return line.Content.Length + ((int)line.FieldType).ToString().Length + 5;
        }

        public void WriteLineInStream(Stream out_Gdt, GDTLine line)
        {
            int lenght = ComputeGDTLineLenght(line);

            // Line layout is a zero-padded 3-digit length, then the identifier, then the content,
            // e.g. "0148402EKG01".
            line.GdtLine = lenght.ToString("D3") + ((int)line.FieldType).ToString() + line.Content;
            
            
            // Lines are always written as code page 1252, matching the charset value 3 written in
            // the header.
            byte[] byteLines = Encoding.GetEncoding(1252).GetBytes(line.GdtLine);

            byte[] line_to_write = new byte[byteLines.Length + 2];
            byteLines.CopyTo(line_to_write, 0);

            line_to_write[byteLines.Length] = (byte)SpecialCharacter.CR;
            line_to_write[byteLines.Length + 1] = (byte)SpecialCharacter.LF;
                        
            // The count uses the string length, so it equals the byte count only because code page
            // 1252 maps each character to one byte.
            out_Gdt.Write(line_to_write, 0, line.GdtLine.Length+2);
        }

        public GDTLine IdentifyLineFromBuffer(byte[] buffer, GDTTAGS tag)
        {
            GDTLine linetans = new GDTLine();

            // The whole buffer is split on CR LF, so a line break inside content cannot be
            // represented.
            string[] lines = Encoding.GetEncoding(1252).GetString(buffer,0,buffer.Length).Split(new string[] { "\r\n" }, StringSplitOptions.None);
            
            foreach (string  line in lines)
            {
                // Seven characters are the minimum for a 3-digit length plus a 4-digit identifier.
                if (line.Length >= 7)
                {
                    // Contains on the 4-character identifier slot means a later matching line
                    // overwrites an earlier one, so the last occurrence wins.
                    if (line.Substring(3,4).Contains(((int)tag).ToString()))
                    {
                        linetans.FieldType = tag;
                        linetans.Content = line.Substring(7);
                    }
                }
            }

            // FieldType is set to the requested tag only when a line matched; otherwise it stays
            // GDT_NOTVALID and Content stays null.
            return linetans;
        }
    }
}
