using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cyrinor.ECG;
using Cyrinor.ECG.Tests;

namespace GDT.Tests
{
    /// <summary>
    /// GDT files as a practice system writes and reads them: lines "LLLFFFFcontent" + CR LF, where LLL
    /// is the line length in bytes and FFFF the field number; field 8100 holds the file length.
    /// </summary>
    internal static class GdtFile
    {
        static GdtFile()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>A request (record 6302) in the code page of the charset field 9206 (2 = 437, 3 = 1252).</summary>
        public static byte[] Request(int charset, params (int field, string content)[] fields)
        {
            Encoding encoding = Encoding.GetEncoding(charset == 2 ? 437 : 1252);
            var body = new List<(int, string)> { (9206, charset.ToString()), (9218, "02.10") };
            body.AddRange(fields);
            // 8000 and 8100 lines are 11 + 3 and 12 + 2 bytes long
            int length = 13 + 14 + body.Sum(f => Line(f.Item1, f.Item2, encoding).Length);
            var file = new List<byte>();
            file.AddRange(Line(8000, "6302", encoding));
            file.AddRange(Line(8100, length.ToString("D5"), encoding));
            foreach (var f in body)
                file.AddRange(Line(f.Item1, f.Item2, encoding));
            return file.ToArray();
        }

        private static byte[] Line(int field, string content, Encoding encoding)
        {
            byte[] text = encoding.GetBytes(content);
            return encoding.GetBytes((text.Length + 9).ToString("D3") + field).Concat(text).Concat(new byte[] { 13, 10 }).ToArray();
        }

        /// <summary>The lines of a result file as (field, content), read as code page 1252.</summary>
        public static List<(int field, string content)> Lines(byte[] file)
        {
            string text = Encoding.GetEncoding(1252).GetString(file);
            Assert.EndsWith("\r\n", text);
            return text.Substring(0, text.Length - 2).Split("\r\n")
                .Select(l => { Assert.Equal(l.Length + 2, int.Parse(l.Substring(0, 3))); return (int.Parse(l.Substring(3, 4)), l.Substring(7)); })
                .ToList();
        }

        public static string Field(this List<(int field, string content)> lines, int field)
        {
            return lines.Single(l => l.field == field).content;
        }

        /// <summary>
        /// A recorded 12-lead exam as Cyrinor SCPHelper.New saves it: patient data, then the samples
        /// analysed by Cyrinor.ECG.RestingAnalysis RestingAnalysis into the same record.
        /// </summary>
        public static byte[] AnalysedRecord()
        {
            short[][] leads = SyntheticEcg.Leads(SyntheticEcg.Regular(0.8));
            var criteria = new RestingAnalysis.AnalysisInput();
            criteria.shortInterpretation = true;
            criteria.SetGender(SCPDefs.SEX.SEX_FEMALE);
            criteria.SetRace(SCPDefs.RACE.RACE_CAUCASIAN);
            using (var scp = new SCP2000(SCPDefs.INIT_SESSION.MODE_ALL))
            {
                scp.SCPPutString(SCPDefs.TAGS.ID, "4711");
                scp.SCPPutString(SCPDefs.TAGS.FIRSTNAME, "Jörg");
                scp.SCPPutString(SCPDefs.TAGS.LASTNAME, "Müller");
                scp.SCPPutInteger(SCPDefs.TAGS.SEX, (int)SCPDefs.SEX.SEX_FEMALE);
                scp.SCPPutDateTime(SCPDefs.TAGS.BIRTHDATE, new DateTime(1961, 4, 23));
                scp.SCPPutInteger(SCPDefs.TAGS.HEIGHT, 168, (int)SCPDefs.HEIGHT.CENTIMETERS);
                scp.SCPPutInteger(SCPDefs.TAGS.WEIGHT, 64, (int)SCPDefs.WEIGHT.KILOGRAMS);
                scp.SCPPutDateTime(SCPDefs.TAGS.EXAMHDATE, new DateTime(2024, 6, 10, 9, 31, 5));
                RestingAnalysis.RASCPAnalysis(scp, SyntheticEcg.AnalysisInput(leads), RestingAnalysis.RALanguage.EN, criteria);
                return scp.SCPEncode();
            }
        }
    }
}
