/*
 * Guards the names of the PDF report enums against their aliases. Enum members keep their original
 * names both in ToString and in XmlSerializer output, while the alias names compare equal to those
 * originals. The two tests together let code use either name without changing resource keys or the
 * settings file.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Cyrinor.PDF;

namespace Cyrinor.Report.Tests
{
    public class NamesTests
    {
        /// <summary>
        /// The names other parts give the report's enums are aliases: the resource keys (ToString) and the
        /// XML settings file keep the original names.
        /// </summary>
        [Theory]
        [InlineData(typeof(PDFCore.StringtoLocalize), "id,id2,firstname,lastname,male,female,sexnotknow,sexunspecified,race_unspec,race_caucasian,race_black,race_oriental,hours,days,weeks,months,years,ageunitnotspecified,height,weight,heightunitnotspecified,cm,inch,mm,weightunitnotspecified,kg,gr,pd,oz,drugs,technician,accession,hr,pr,bpm,ms,qrs,qt_qtc,qtcb,qtcf,axis,bp,confirmedby,notconfirmed,mm_sec,mm_mV,mmHg,Herz,off,department,Pduration,PRinterval,QRSinterval,QTinterval,Qduration,Rduration,Sduration,R1duration,S1duration,Qamplitude,Ramplitude,Samplitude,R1amplitude,S1amplitude,Jpointamplitude,Pplusamplitude,Pminusamplitude,Tplusamplitude,Tminusamplitude,STslope,Pmorph,Tmorph,IntrDeflection,NotUsed3,STampJ20,STampJ60,STampJ80,NotUsed,NotUsed1,NotUsed2,STRR16,STRR8,page,notes,Sv1R56,SokLyon,mV,PatientData,Address,Phone,ManualEditWarning,Anamnesi,DiagnosticQuestion,Demo,AvgRR")]
        [InlineData(typeof(PDFCore.LeadView), "_12x1,_6x2,_3x1_1,_3x1_2,_3x1_3,_3x1_4,_3x4,_3x4P1,_3x4P3,_12COMPLEX,_1x1,_3x1")]
        [InlineData(typeof(PDFCore.PrintSpeed), "speed5mms,speed10mms,speed25mms,speed50mms")]
        [InlineData(typeof(PDFCore.FontTTF), "NotoSans_Bold,NotoSans_Regular")]
        [InlineData(typeof(PDFCore.MeasurementBlockContent), "RestingFull")]
        public void OriginalNamesStayTheNamesPrinted(Type type, string names)
        {
            // Each original name is parsed and turned back into a string; any result other than
            // the same name fails.
            foreach (string name in names.Split(','))
                Assert.Equal(name, Enum.Parse(type, name).ToString());
        }

        [Fact]
        public void SettingsFileKeepsTheOriginalNames()
        {
            // The settings are built only from alias names; serialization must still write the
            // original ones.
            var s = new PDFCore.Settings { LayoutName = PDFCore.LeadView.R121x10, Speed = PDFCore.PrintSpeed.SPEED_50, MeasBlockContent = PDFCore.MeasurementBlockContent.OnlyGlobalMeasurementsWithIntervals };
            var writer = new StringWriter();
            new XmlSerializer(typeof(PDFCore.Settings)).Serialize(writer, s);
            // The same serialized text is checked three times, once for each enum field.
            Assert.Contains("<LayoutName>_12x1</LayoutName>", writer.ToString());
            Assert.Contains("<Speed>speed50mms</Speed>", writer.ToString());
            Assert.Contains("<MeasBlockContent>RestingFull</MeasBlockContent>", writer.ToString());
            // Alias and original are the same value, so each alias assertion compares two names
            // for a single member.
            Assert.Equal(PDFCore.LeadView._3x1_3, PDFCore.LeadView.R3x10V1V3);
            Assert.Equal(PDFCore.StringtoLocalize.STRR8, PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_81);
        }
    }
}
