/*
 * Writes an analysed SCP record as a GDT result file through ScpToGDT.ScpToGdt and parses the
 * output line by line. The test checks the record type, the declared length, patient and exam
 * fields, the PDF path, and the interpretation lines. It then checks the fixed-width lead table
 * against lead measurements read back from the same record through AssertRow.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Cyrinor;
using Cyrinor.ECG;

namespace GDT.Tests
{
    /// <summary>An analysed exam written by Cyrinor.GDT ScpToGDT as a GDT result file (record 6310).</summary>
    public class GdtResultTests
    {
        [Fact]
        public void AnAnalysedRecordBecomesAResultFileWithItsMeasurementsAndThePdfPath()
        {
            byte[] record = GdtFile.AnalysedRecord();
            MemoryStream file = new MemoryStream();

            // The PDF path is written into field 6305 as given; the writer does not check that the
            // file exists.
            ScpToGDT.ScpToGdt(record, file, "/data/gdt/4711.PDF");

            var lines = GdtFile.Lines(file.ToArray());
            Assert.Equal("6310", lines.Field(8000));
            // Field 8100 must equal the byte length of the whole file, written as five digits
            // padded with zeros.
            Assert.Equal(file.Length.ToString("D5"), lines.Field(8100));
            Assert.Equal("4711", lines.Field(3000));
            Assert.Equal("Müller", lines.Field(3101));
            Assert.Equal("Jörg", lines.Field(3102));
            Assert.Equal("23041961", lines.Field(3103));
            Assert.Equal("2", lines.Field(3110));
            Assert.Equal("168", lines.Field(3622));
            Assert.Equal("64", lines.Field(3623));
            Assert.Equal("EKG01", lines.Field(8402));
            Assert.Equal(("10062024", "093105"), (lines.Field(6200), lines.Field(6201)));
            Assert.Equal("/data/gdt/4711.PDF", lines.Field(6305));

            using (SCP2000 scp = SCP2000.SCPDecode(record, true))
            {
                var report = lines.Where(l => l.field == 6220).Select(l => l.content).ToList();
                Assert.StartsWith("Sinus rhythm", report[0]);
                // One report line must hold the record's heart rate after a colon and a space.
                Assert.Contains(report, l => l.Contains(": " + scp.HeartRate.ToString()));

                // the lead table: a header with the lead names, then one row per measurement, each
                // value under its lead
                var table = lines.Where(l => l.field == 6228).Select(l => l.content).ToList();
                Assert.Equal("I      II     III    AVR    AVL    AVF    V1     V2     V3     V4     V5     V6", table[0].Trim());
                AssertRow(table, scp, @"^QRS", SCPDefs.LEADMEAS.QRSinterval);
                AssertRow(table, scp, @"J\+\s*20", SCPDefs.LEADMEAS.STampJ20);
                AssertRow(table, scp, @"J\+\s*80", SCPDefs.LEADMEAS.STampJ80);
                AssertRow(table, scp, @"RR\s*[/+]\s*16", SCPDefs.LEADMEAS.STRR16);
                AssertRow(table, scp, @"RR\s*[/+]\s*8\b", SCPDefs.LEADMEAS.STRR8);
            }
        }

        private static void AssertRow(System.Collections.Generic.List<string> table, SCP2000 scp, string label, SCPDefs.LEADMEAS measure)
        {
            // The row label sits in the first 30 characters, and Single demands that exactly one
            // row matches; the \b in the RR/8 pattern keeps the 8 from matching the start of a
            // longer number.
            string row = Assert.Single(table, r => Regex.IsMatch(r.Substring(0, 30), label));
            for (int lead = 0; lead < 12; lead++)
            {
                scp.SCPGetLeadMeas(measure, lead, out short value);
                // Each lead takes a 7-character column after the label, so lead III (index 2)
                // fills columns 44 to 50, and each row must be at least 114 characters long.
                Assert.Equal(value.ToString(), row.Substring(30 + 7 * lead, 7).Trim());
            }
        }
    }
}
