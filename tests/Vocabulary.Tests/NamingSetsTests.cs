/*
 * Builds one ECG record under one set of tag names, encodes it to bytes, decodes those bytes, and
 * reads every value back under other names, so each pair of names must resolve to the same field.
 * The theory checks that enum members still parse from, and print as, the exact names other code
 * prints or parses. The last test checks that the display's filter enums convert by name into the
 * filter library's enums, which is how filter.cs passes them.
 */
using System;
using System.Linq;
using Cyrinor.ECG;
using Cyrinor.ECG.SCPDefs;

namespace Cyrinor.Vocabulary.Tests
{
    /// <summary>
    /// The parts name the same SCP tags and codes differently (worklist Cyrinor.Tools, GDT Cyrinor.GDT, report Cyrinor.PDF,
    /// exam Cyrinor); each name must reach the same field of the record.
    /// </summary>
    public class NamingSetsTests
    {
        /// <summary>
        /// The writing record is disposed before decoding, so only the encoded bytes carry the
        /// values to the reader.
        /// </summary>
        [Fact]
        public void TagsWrittenUnderOneNamingSetReadBackUnderTheOthers()
        {
            byte[] blob;
            using (var scp = new SCP2000(INIT_SESSION.initSessionFull))
            {
                // as the GDT import (Cyrinor.GDT GDTToScp) and the worklist (Cyrinor.Tools SCPHelper) write them
                scp.SCPPutString(TAGS.HEADER_EXAM_LAST_NAME, "Rossi");
                scp.SCPPutString(TAGS.FIRST_NAME, "Anna");
                scp.SCPPutString(TAGS.HEADER_EXAM_ID, "P-7");
                // Sex is written as a number from SEX and compared against PATIENT_GENDER, so both
                // enums must give female the same number.
                scp.SCPPutInteger(TAGS.PATIENT_SEX, (int)SEX.SCP_SEX_FEMALE);
                scp.SCPPutDateTime(TAGS.DATE_OF_BIRTH, new DateTime(1970, 5, 17));
                scp.SCPPutDateTime(TAGS.ECG_DATE, new DateTime(2024, 3, 1, 9, 30, 0));
                // The unit travels as a second integer and is read back by the two-out overload,
                // so CENTIMETERS and SCP_HEIGHT_CENTIMETERS must share one value; the same holds
                // for KILOGRAMS and KG below.
                scp.SCPPutInteger(TAGS.HEADER_EXAM_HEIGHT, 172, (int)HEIGHT.CENTIMETERS);
                scp.SCPPutInteger(TAGS.PATIENT_WEIGHT, 65, (int)WEIGHT.KILOGRAMS);
                scp.SCPPutString(TAGS.ACCESSION_NUMBER, "ACC-1");
                scp.SCPPutString(TAGS.QUERY_ORDER, "ORD-2");
                scp.SCPPutString(TAGS.HOSPITAL_ID, "VIS-3");
                scp.SCPPutInteger(TAGS.DEPARTMENT_ID, 12);
                scp.SCPPutString(TAGS.INTERPRETATION, "Sinus rhythm");
                // SCPEncode must run inside the using block, while the record is still alive.
                blob = scp.SCPEncode();
            }

            using (var scp = SCP2000.SCPDecode(blob, true))
            {
                // as the exam (Cyrinor), the GDT export (Cyrinor.GDT) and the report (Cyrinor.PDF) read them
                Assert.Equal("Rossi", scp.SCPGetString(TAGS.LASTNAME));
                // The last name is checked under two read names, because different readers use
                // different ones.
                Assert.Equal("Rossi", scp.SCPGetString(TAGS.PAT_LAST_NAME));
                Assert.Equal("Anna", scp.SCPGetString(TAGS.SCPTAG_FIRST_NAME));
                Assert.Equal("P-7", scp.SCPGetString(TAGS.PATIENT_ID));
                // Only the out value is checked; the call's return value is ignored.
                scp.SCPGetInteger(TAGS.GENDER, out int sex);
                Assert.Equal((int)Enumeration.PATIENT_GENDER.SEX_FEMALE, sex);
                Assert.Equal(new DateTime(1970, 5, 17), scp.SCPGetDate(TAGS.HEADER_EXAM_BIRTH_DATE));
                Assert.Equal(new DateTime(2024, 3, 1, 9, 30, 0), scp.SCPGetDate(TAGS.ACQUISITION_DATE_TIME));
                scp.SCPGetInteger(TAGS.PATIENT_HEIGHT, out int height, out int heightUnit);
                // Comparing tuples checks number and unit in one assertion and shows both when it
                // fails.
                Assert.Equal((172, HEIGHT.SCP_HEIGHT_CENTIMETERS), (height, (HEIGHT)heightUnit));
                scp.SCPGetInteger(TAGS.HEADER_EXAM_WEIGHT, out int weight, out int weightUnit);
                Assert.Equal((65, WEIGHT.KG), (weight, (WEIGHT)weightUnit));
                Assert.Equal("ACC-1", scp.SCPGetString(TAGS.SCPTAG_ACCNO));
                Assert.Equal("ORD-2", scp.SCPGetString(TAGS.RESERVED_POINTER_SECTION));
                Assert.Equal("VIS-3", scp.SCPGetString(TAGS.ACCESSION_NUMBER_2_HIS));
                scp.SCPGetInteger(TAGS.DEPARTMENT_CODE, out int department);
                Assert.Equal(12, department);
                // The interpretation written once must come back under both conclusion names.
                Assert.Equal("Sinus rhythm", scp.SCPGetString(TAGS.CONCLUSION_JUMBLE_CODE));
                Assert.Equal("Sinus rhythm", scp.SCPGetString(TAGS.INTERPRETIVE_STATEMENTS));
            }
        }

        /// <summary>
        /// Names that the code prints or parses: lead labels (GDT result table, report, language-file
        /// keys "enumeration.lead.*"), view keys ("enumeration.leads_view.*"), and the filter
        /// settings that filter.cs maps onto the filter library's enums by name.
        /// </summary>
        [Theory]
        [InlineData(typeof(LEAD), "UNSPEC,I,II,III,AVR,AVL,AVF,AVR_NEG,V1,V2,V3,V4,V5,V6,X,Y,Z")]
        [InlineData(typeof(Enumeration.LEADS_VIEW), "VIEW_3X1_1,VIEW_3X1_2,VIEW_3X1_3,VIEW_3X1_4,VIEW_3X1_5,VIEW_12X1,VIEW_15X1,VIEW_6X2,VIEW_3X1,VIEW_3X4P0,VIEW_3X4P1,VIEW_3X4P3,VIEW_3X5P0,VIEW_3X5P1,VIEW_3X5P3,VIEW_6P6,VIEW_6X3,VIEW_1X1,VIEW_12COMPLEX")]
        [InlineData(typeof(Enumeration.ACFreq), "acfreq50Hz,acfreq60Hz,acfreqOff")]
        [InlineData(typeof(Enumeration.HPFreq), "hpfreqOff,hpfreqOn")]
        [InlineData(typeof(Enumeration.EXAM_TYPE), "SHORT,LONG")]
        [InlineData(typeof(Enumeration.TRASMITTED), "NO,YES,TOSEND")]
        public void NamesPrintedByTheCodeStayTheOriginalOnes(Type type, string names)
        {
            // Enum.Parse throws for a renamed member, and ToString may print an alias that has the
            // same value, so either change fails here.
            foreach (string name in names.Split(','))
                Assert.Equal(name, Enum.Parse(type, name).ToString());
        }

        /// <summary>
        /// filter.cs converts a setting by printing its name and parsing that name in the library,
        /// so a name the library lacks fails at run time rather than at build time.
        /// </summary>
        [Fact]
        public void FilterSettingsMapOntoTheFilterLibraryByName()
        {
            // filter.cs: (ACFilter.ACFreq)Enum.Parse(typeof(ACFilter.ACFreq), _filterAC.ToString())
            foreach (Enumeration.ACFreq ac in Enum.GetValues(typeof(Enumeration.ACFreq)))
                Assert.Equal((int)ac, (int)Enum.Parse(typeof(ACFilter.ACFreq), ac.ToString()));
            // For HP only the names are checked here, not their values.
            foreach (Enumeration.HPFreq hp in Enum.GetValues(typeof(Enumeration.HPFreq)))
                Assert.True(Enum.IsDefined(typeof(HPFilter.HPFreq), hp.ToString()));
            // F_05 has no library member of its own, so the name it prints must parse to hpfreqOn.
            Assert.Equal(HPFilter.HPFreq.hpfreqOn, Enum.Parse(typeof(HPFilter.HPFreq), Enumeration.HPFreq.F_05.ToString()));
        }
    }
}
