/*
 * Reads GDT exam requests into SCP records through GDTToScp.GdtToScp and checks the result. Read
 * turns the request bytes into an SCP record and decodes it with the checksum test on. The tests
 * cover a full patient request, one with only the id and name, an infant whose age must not be in
 * years, and files that are rejected because of a wrong record type or a wrong length.
 */
using System;
using System.IO;
using Cyrinor;
using Cyrinor.ECG;

namespace GDT.Tests
{
    /// <summary>A GDT exam request (record 6302) read by Cyrinor.GDT GDTToScp into the SCP record of a new exam.</summary>
    public class GdtRequestTests
    {
        private static SCP2000 Read(byte[] request)
        {
            // GdtToScp takes a stream and returns encoded SCP bytes, so every request is also
            // checked to make a well-formed record.
            return SCP2000.SCPDecode(GDTToScp.GdtToScp(new MemoryStream(request)), true);
        }

        [Fact]
        public void ARequestWithPatientDataBecomesARecordWithThoseValues()
        {
            // charset 2: code page 437, where "ü" is the byte 0x81
            byte[] request = GdtFile.Request(2, (3000, "4711"), (3101, "Müller"), (3102, "Jörg"), (3103, "23041961"),
                (3110, "1"), (3622, "181"), (3623, "79.5"));

            using (SCP2000 scp = Read(request))
            {
                Assert.Equal("4711", scp.SCPGetString(SCPDefs.TAGS.ID));
                Assert.Equal("Müller", scp.SCPGetString(SCPDefs.TAGS.LASTNAME));
                Assert.Equal("Jörg", scp.SCPGetString(SCPDefs.TAGS.FIRSTNAME));
                Assert.Equal(new DateTime(1961, 4, 23), scp.SCPGetDate(SCPDefs.TAGS.BIRTHDATE));
                scp.SCPGetInteger(SCPDefs.TAGS.SEX, out int sex);
                // In a request, sex code "1" maps to male.
                Assert.Equal(SCPDefs.SEX.SEX_MALE, (SCPDefs.SEX)sex);
                scp.SCPGetInteger(SCPDefs.TAGS.HEIGHT, out int height, out int heightUnit);
                Assert.Equal((181, SCPDefs.HEIGHT.CENTIMETERS), (height, (SCPDefs.HEIGHT)heightUnit));
                scp.SCPGetInteger(SCPDefs.TAGS.WEIGHT, out int weight, out int weightUnit);
                // The fraction is dropped: a weight of 79.5 is stored as 79 kg.
                Assert.Equal((79, SCPDefs.WEIGHT.KILOGRAMS), (weight, (SCPDefs.WEIGHT)weightUnit));
                SCP2000.Age age = scp.SCPGetAge(SCPDefs.TAGS.AGE);
                // The age is worked out against today's date, so the expected value uses the same
                // calculation instead of a fixed number.
                Assert.Equal(SCP2000.SCPUtilsCalcAge(new DateTime(1961, 4, 23)).value, age.value);
                Assert.Equal(SCPDefs.AGE_TYPE.AGE_UNITS_YEARS, age.type);
            }
        }

        [Fact]
        public void ARequestWithoutTheOptionalPatientFieldsIsStillRead()
        {
            byte[] request = GdtFile.Request(3, (3000, "4711"), (3101, "Müller"));

            using (SCP2000 scp = Read(request))
            {
                Assert.Equal("4711", scp.SCPGetString(SCPDefs.TAGS.ID));
                Assert.Equal("Müller", scp.SCPGetString(SCPDefs.TAGS.LASTNAME));
                Assert.Equal(string.Empty, scp.SCPGetString(SCPDefs.TAGS.FIRSTNAME));
                Assert.Null(scp.SCPGetDate(SCPDefs.TAGS.BIRTHDATE));
            }
        }

        [Fact]
        public void AnInfantsAgeIsStoredInTheUnitTheAgeCalculationGives()
        {
            // Five months and three days old is under a year, so the age calculation picks a
            // smaller unit, which the request reader must keep.
            DateTime born = DateTime.Today.AddMonths(-5).AddDays(-3);
            byte[] request = GdtFile.Request(3, (3000, "4712"), (3103, born.ToString("ddMMyyyy")));

            using (SCP2000 scp = Read(request))
            {
                SCP2000.Age age = scp.SCPGetAge(SCPDefs.TAGS.AGE);
                SCP2000.Age expected = SCP2000.SCPUtilsCalcAge(born);
                Assert.NotEqual(SCPDefs.AGE_TYPE.AGE_UNITS_YEARS, expected.type);
                Assert.Equal((expected.value, expected.type), (age.value, age.type));
            }
        }

        [Fact]
        public void AFileThatIsNotARequestOrDoesNotHaveItsDeclaredLengthIsRejected()
        {
            byte[] request = GdtFile.Request(3, (3000, "4711"));
            byte[] otherRecord = (byte[])request.Clone();
            // Each line holds three length digits and four field digits before its content, so
            // index 10 is the last digit of the record type in the first line.
            otherRecord[10] = (byte)'1'; // record type 6302 -> 6301

            Assert.Throws<GDTUncompatibleFileEx>(() => GDTToScp.GdtToScp(new MemoryStream(otherRecord)));
            // Dropping the last two bytes leaves the file shorter than the length it declares,
            // which is enough to reject it.
            Assert.Throws<GDTUncompatibleFileEx>(() => GDTToScp.GdtToScp(new MemoryStream(request[..^2])));
        }
    }
}
