/*
 * Writes a decoded SCP ECG record as a GDT result record into a stream: header, patient and exam
 * data, text results, a per-lead measurement table, an optional PDF file reference, and finally
 * the true record length. Every line goes through GDTManagement.WriteLineInStream, which prefixes
 * a three-digit line length and the tag digits, encodes in code page 1252 and appends CR LF. The
 * header carries a five-digit placeholder length that WriteFileLenght later overwrites in place at
 * byte 13. The stream must therefore be seekable, must start empty and must get the calls in the
 * order ScpToGdt makes them.
 */
using System;
using System.Text;
using System.IO;
using Cyrinor.ECG;
using Cyrinor.PDF;
using System.Globalization;

namespace Cyrinor
{
    public class ScpToGDT
    {
        private const string GDT_VERSION = "2.10";
        private GDTManagement GDTM = new GDTManagement();
        private const string DATE_FORMAT_SHORT_GDT = "ddMMyyyy";
        private const string TIME_FORMAT_SHORT_GDT = "HHmmss";

        /// <summary>
        /// This culture goes to PDFCore for every localized label; ScpToGdt sets it from its
        /// optional argument, which may be null.
        /// </summary>
        public CultureInfo CultureInfo
        {
            get
            {
                return cultureInfo;
            }
            set
            {
                cultureInfo = value;
            }
        }

        private CultureInfo cultureInfo;

        /// <summary>
        /// Written as the 6305 field; WritePDFSpec runs only when ScpToGdt gets a non-null path.
        /// </summary>
        internal string PdfPath
        {
            get
            {
                return pdfPath;
            }
            set
            {
                pdfPath = value;
            }
        }
        private string pdfPath;

        /// <summary>
        /// WriteHeader must run first, because WriteFileLenght seeks to byte 13 and assumes the
        /// header starts the stream. WriteFileLenght must run last, because it takes the stream's
        /// Length after all other writes as the record length, CR LF pairs included. The SCP record
        /// is disposed when the using block ends.
        /// </summary>
        public static void ScpToGdt(byte[] buffer_scp, Stream out_Gdt, string path, CultureInfo culture = null)
        {
            using (SCP2000 scp_record = SCP2000.SCPDecode(buffer_scp, false))
            {
                ScpToGDT scp_to_gdt = new ScpToGDT();
                scp_to_gdt.cultureInfo = culture;
                scp_to_gdt.pdfPath = path;
                scp_to_gdt.WriteHeader(out_Gdt);
                scp_to_gdt.WritePatientData(out_Gdt, scp_record);
                scp_to_gdt.WriteExamData(out_Gdt, scp_record);
                scp_to_gdt.WriteResults(out_Gdt, scp_record);
                scp_to_gdt.WriteResultTable(out_Gdt, scp_record);

                if (path != null)
                    scp_to_gdt.WritePDFSpec(out_Gdt, scp_record);

                scp_to_gdt.WriteFileLenght(out_Gdt, scp_record);
            }
        }

        /// <summary>
        /// Integer division truncates: 1755 mm gives 175 cm, and 70 inches gives 70 / 0.3937 =
        /// 177.8, written as 177. UNSPECIFIED yields 0, which WritePatientData leaves out; any
        /// other unit returns the value unchanged.
        /// </summary>
        private int ConverttoCM(int height, SCPDefs.HEIGHT heightunit)
        {
            switch (heightunit)
            {
                case SCPDefs.HEIGHT.MILLIMETERS:
                    height = height / 10;
                    break;
                case SCPDefs.HEIGHT.INCHES:
                    height = (int)(height / 0.3937);
                    break;
                case SCPDefs.HEIGHT.UNSPECIFIED:
                    height = 0;
                    break;
                default: break;
            }
            return height;
        }

        /// <summary>
        /// Weight follows the same scheme: 72500 g gives 72 kg, and 160 lb gives 160 / 2.2046 =
        /// 72.6, truncated to 72. UNSPECIFIED gives 0, so no weight line is written, and other
        /// units pass through unchanged.
        /// </summary>
        private int ConverttoKG(int weight, SCPDefs.WEIGHT weightunit)
        {
            switch (weightunit)
            {
                case SCPDefs.WEIGHT.GRAMS:
                    weight = weight / 1000;
                    break;
                case SCPDefs.WEIGHT.OUNCES:
                    weight = (int)(weight / 35.274);
                    break;
                case SCPDefs.WEIGHT.POUNDS:
                    weight = (int)(weight / 2.2046);
                    break;
                case SCPDefs.WEIGHT.UNSPECIFIED:
                    weight = 0;
                    break;
                default: break;
            }

            return weight;
        }

        /// <summary>
        /// The text is round-tripped through code page 1252, so each character 1252 cannot hold
        /// becomes that encoding's fallback before WriteLineInStream encodes the line again.
        /// </summary>
        private string ConvertToCP1252(string unicodeString)
        {
            Encoding cpEncoding = Encoding.GetEncoding(1252);
            Encoding unicodeEncoding = Encoding.Unicode;

            Byte[] unicodeBytes = unicodeEncoding.GetBytes(unicodeString);
            Byte[] cpBytes = Encoding.Convert(unicodeEncoding, cpEncoding, unicodeBytes);

            Char[] cpChars = new Char[cpEncoding.GetCharCount(cpBytes, 0, cpBytes.Length)];
            cpEncoding.GetChars(cpBytes, 0, cpBytes.Length, cpChars, 0);

            return (new String(cpChars));
        }

        /// <summary>
        /// WriteHeader's first line, 0138000 followed by 6310, is 11 characters plus CR LF, so the
        /// 8100 line starts at byte 13. D5 keeps the content five digits wide while the length is
        /// below 100000, so the new line has the placeholder's 14 bytes and later lines stay
        /// intact. Afterwards the stream is at byte 27, not at its end.
        /// </summary>
        public void WriteFileLenght(Stream out_Gdt, SCP2000 scp_record)
        {
            long length = out_Gdt.Length;

            string lenght_string = length.ToString("D5");

            byte[] buffer = new byte[out_Gdt.Length];

            out_Gdt.Seek(13, SeekOrigin.Begin);

            GDTLine gline = new GDTLine();
            gline.FieldType = GDTTAGS.GDT_LENGHT;
            gline.Content = lenght_string;
            GDTM.WriteLineInStream(out_Gdt, gline);
        }
        /// <summary>
        /// The four file fields go out in the order 6302, 6303, 6304, 6305. The reference is
        /// PdfPath as given, without ConvertToCP1252.
        /// </summary>
        public void WritePDFSpec(Stream out_Gdt, SCP2000 scp_record)
        {
            GDTLine GLine = new GDTLine();

            GLine.FieldType = GDTTAGS.FILE_ATTRIBUTE;
            GLine.Content = "000001";
            GDTM.WriteLineInStream(out_Gdt, GLine);

            GLine.FieldType = GDTTAGS.FILE_FORMAT;
            GLine.Content = "PDF";
            GDTM.WriteLineInStream(out_Gdt, GLine);

            GLine.FieldType = GDTTAGS.FILE_CONTENT;
            GLine.Content = "EKG Data";
            GDTM.WriteLineInStream(out_Gdt, GLine);

            GLine.FieldType = GDTTAGS.FILE_REFERENCE;
            GLine.Content = PdfPath;
            GDTM.WriteLineInStream(out_Gdt, GLine);
        }
        /// <summary>
        /// Writes 6228 lines: a heading of lead names, then one line per measurement that has a
        /// value for the first lead. Each line is a 30-character label column followed by one
        /// 7-character column per lead.
        /// </summary>
        public void WriteResultTable(Stream out_Gdt, SCP2000 scp_record)
        {
            string line;
            // The labels are indexed by the numeric LEADMEAS value, and so are the localization
            // keys below. Both arrays have 34 entries and must stay aligned with each other and
            // with that numbering, since the loop runs over rows.Length and uses the same i for
            // both.
            string[] rows = new string[] {  "P duration (ms)",
                                            "PR (ms)",
                                            "QRS (ms)",
                                            "QT (ms)",
                                            "Q (ms)",
                                            "R (ms)",
                                            "S (ms)",
                                            "R' (ms)",
                                            "S' (ms)",
                                            "Q Amp (µV)",
                                            "R Amp (µV)",
                                            "S Amp (µV)",
                                            "R' Amp (µV)",
                                            "S' Amp (µV)",
                                            "J Amp (µV)",
                                            "P+ Amp (µV)",
                                            "P- Amp (µV)",
                                            "T+ Amp (µV)",
                                            "T- Amp (µV)",
                                            "ST Slope (µV/sec)",
                                            "P morphologie",
                                            "T morphologie",
                                            " ",
                                            " ",
                                            "Intrinsicoide Deflection (ms)",
                                            " ",
                                            "ST Amp@ J+ 20ms",
                                            "ST Amp@ J+ 60ms",
                                            "ST Amp@ J+ 80ms",
                                            " ",
                                            " ",
                                            " ",
                                            "ST Amp@ J+ RR/16",
                                            "ST Amp@ J+ RR/8" };

            PDFCore.StringtoLocalize[] strtolocalize = new PDFCore.StringtoLocalize[]
                                    {   PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_50,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_51,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_52,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_53,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_54,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_55,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_56,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_57,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_58,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_59,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_60,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_61,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_62,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_63,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_64,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_65,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_66,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_67,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_68,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_69,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_70,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_71,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_71,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_71,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_72,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_72,
                                        PDFCore.StringtoLocalize.STampJ20,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_75,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_76,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_80,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_80,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_80,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_80,
                                        PDFCore.StringtoLocalize.GLOBAL_LEADTIMES_81 };

            short result;
            GDTLine Gline = new GDTLine();

            int k = 0;
            
            Gline.FieldType = GDTTAGS.EXAM_RESULTTABLE;
            // The heading starts with 30 spaces so that the lead names sit above the value columns
            // that follow each label.
            Gline.Content = new string(' ', 30);

            int j = 0;
            // Lead indices are queried from 0 upward until SCPGetLeadMeas returns 0, so j ends as
            // the number of leads. The value read for each index is cast to SCPDefs.LEAD and
            // written by its name, padded to 7 characters.
            do
            {
                k = scp_record.SCPGetLeadMeas(SCPDefs.LEADMEAS.QONSET, j, out result);
                if (k != 0)
                {
                    Gline.Content += ((SCPDefs.LEAD)result).ToString().PadRight(7);
                    j++;
                }
            } while (k != 0);

            GDTM.WriteLineInStream(out_Gdt, Gline);

            for (int i = 0; i < rows.Length; i++)
            {
                if (i == (int)SCPDefs.LEADMEAS.ST_Slope ||
                    i == (int)SCPDefs.LEADMEAS.QONSET ||
                    i == (int)SCPDefs.LEADMEAS.RRInterval ||
                    i == (int)SCPDefs.LEADMEAS.STLevel ||
                    i == (int)SCPDefs.LEADMEAS.STLevel_Slope ||
                    i == (int)SCPDefs.LEADMEAS.Identifier)
                {
                    continue;
                }

                // Only lead 0 decides whether the row appears; SCP_WAVE_NOT_FOUND,
                // SCP_NOT_CALCULATED and 29998 all count as no value.
                scp_record.SCPGetLeadMeas((SCPDefs.LEADMEAS)i, 0, out result);

                if (result != (short)SCPDefs.WAVE.SCP_WAVE_NOT_FOUND && result != (short)SCPDefs.WAVE.SCP_NOT_CALCULATED && result != 29998)
                {
                    line = GetLocalizedString(strtolocalize[i], rows[i]).PadRight(30);
                    line += result.ToString().PadRight(7);

                    // Leads 1 to j - 1 follow in heading order, and a lead without a value gets "
                    // *   " so the columns stay aligned. With three leads where lead 1 has no
                    // value, the line is the label, lead 0's value, "   *   ", then lead 2's
                    // value.
                    for (int leads = 1; leads < j; leads++)
                    {
                        scp_record.SCPGetLeadMeas((SCPDefs.LEADMEAS)i, leads, out result);

                        if (result != (short)SCPDefs.WAVE.SCP_WAVE_NOT_FOUND && result != (short)SCPDefs.WAVE.SCP_NOT_CALCULATED && result != 29998)
                            line += result.ToString().PadRight(7);
                        else
                            line += ("   *   ").PadRight(7);
                    }

                    Gline.Content = line;
                    GDTM.WriteLineInStream(out_Gdt, Gline);
                }
            }
        }

        /// <summary>
        /// Writes the free-text results as 6220 lines: the conclusion first, then one line per
        /// valid global measurement. Each line is a localized label, a colon, the value and the
        /// unit, with no space before the unit.
        /// </summary>
        public void WriteResults(Stream out_Gdt, SCP2000 scp_record)
        {

            GDTLine GLine = new GDTLine();

            GLine.FieldType = GDTTAGS.EXAM_REPORT;

            string cnclJumbleCode = scp_record.SCPGetString(SCPDefs.TAGS.CONCLUSION_JUMBLE_CODE);
            if (cnclJumbleCode != null)
            {
                // CR becomes a space and the text is split on LF, so "A" CR LF "B" gives "A " and
                // "B". Parts that are empty or a single space are skipped.
                cnclJumbleCode = cnclJumbleCode.Replace('\r', ' ');
                string[] lines = cnclJumbleCode.Split(new char[] { '\n' });

                for (int kk = 0; kk < lines.Length; kk++)
                {
                    if (lines[kk] != " " && lines[kk] != "")
                    {
                        GLine.Content = lines[kk];
                        GDTM.WriteLineInStream(out_Gdt, GLine);
                    }
                }
            }
            SCP2000.MeasurePoint hrate = scp_record.HeartRate;
            GLine.FieldType = GDTTAGS.EXAM_REPORT;
            if (hrate.Valid)
            {
                GLine.Content = GetLocalizedString(PDFCore.StringtoLocalize.GLOBAL_PROGRESS_MEASURE_13,"HR") + ": " + hrate.ToString() + GetLocalizedString(PDFCore.StringtoLocalize.GLOBAL_PROGRESS_MEASURE_15,"bpm");
                GDTM.WriteLineInStream(out_Gdt, GLine);
            }

            SCP2000.MeasurePoint printerval = scp_record.PRInterval;

            if (printerval.Valid)
            {
                GLine.Content = GetLocalizedString(PDFCore.StringtoLocalize.GLOBAL_PROGRESS_MEASURE_14, "PR") + ": " + printerval.ToString() + GetLocalizedString(PDFCore.StringtoLocalize.GLOBAL_PROGRESS_MEASURE_16,"ms");
                GDTM.WriteLineInStream(out_Gdt, GLine);
            }

            SCP2000.MeasurePoint qrsduration = scp_record.QRSDuration;

            if (qrsduration.Valid)
            {
                GLine.Content = GetLocalizedString(PDFCore.StringtoLocalize.GLOBAL_PROGRESS_MEASURE_17,"QRS") + ": " + qrsduration.ToString() + GetLocalizedString(PDFCore.StringtoLocalize.GLOBAL_PROGRESS_MEASURE_16,"ms");
                GDTM.WriteLineInStream(out_Gdt, GLine);
            }


            // QT and the Hodges QTc share one line, with --- for each invalid half, and the line
            // is left out only when both are invalid. A valid QT with an invalid QTc gives the QT
            // value, a slash and ---.
            SCP2000.MeasurePoint qt = scp_record.QTInterval;

            string qt_qtc = null;

            if (qt.Valid)
            {
                qt_qtc = (qt.ToString() + "/");
            }
            else
            {
                qt_qtc = ("---/");
            }

            SCP2000.MeasurePoint qtc = scp_record.QTC_Hodges;


            if (qtc.Valid)
            {
                qt_qtc += qtc.ToString();
            }
            else
            {
                qt_qtc += ("---");
            }

            if (qt_qtc != "---/---")
            {
                GLine.Content = GetLocalizedString(PDFCore.StringtoLocalize.GLOBAL_PROGRESS_MEASURE_18,"QT/QTC") + ": " + qt_qtc.ToString() + GetLocalizedString(PDFCore.StringtoLocalize.GLOBAL_PROGRESS_MEASURE_16,"ms");
                GDTM.WriteLineInStream(out_Gdt, GLine);
            }

            SCP2000.MeasurePoint qtcb = scp_record.QTC_Bazett;

            if (qtcb.Valid)
            {
                GLine.Content = GetLocalizedString(PDFCore.StringtoLocalize.GLOBAL_PROGRESS_MEASURE_19,"QTcB") + ": " + qtcb.ToString() + GetLocalizedString(PDFCore.StringtoLocalize.GLOBAL_PROGRESS_MEASURE_16,"ms");
                GDTM.WriteLineInStream(out_Gdt, GLine);
            }

            SCP2000.MeasurePoint qtcf = scp_record.QTC_Fridericia;

            if (qtcf.Valid)
            {
                GLine.Content = GetLocalizedString(PDFCore.StringtoLocalize.GLOBAL_PROGRESS_MEASURE_20,"QTcF") + ": " + qtcf.ToString() + GetLocalizedString(PDFCore.StringtoLocalize.GLOBAL_PROGRESS_MEASURE_16,"ms");
                GDTM.WriteLineInStream(out_Gdt, GLine);
            }

            // Axis must have at least three entries. The line is written when any one of them is
            // valid; it then shows all three, followed by a single degree sign.
            SCP2000.MeasurePoint[] axis = scp_record.Axis;

            if (axis[0].Valid || axis[1].Valid || axis[2].Valid)
            {
                GLine.Content = GetLocalizedString(PDFCore.StringtoLocalize.GLOBAL_PROGRESS_MEASURE_21,"Axis") + ": " + axis[0].ToString() + "  " + axis[1].ToString() + "  " + axis[2].ToString() + "°";
                GDTM.WriteLineInStream(out_Gdt, GLine);
            }

        }

        /// <summary>
        /// Writes exam type EKG01. When the record has an ECG date, that one DateTime supplies both
        /// lines: the date as two-digit day, two-digit month and four-digit year, and the time as
        /// 24-hour hours, minutes and seconds, with no separators.
        /// </summary>
        public void WriteExamData(Stream out_Gdt, SCP2000 scp_record)
        {
            GDTLine GLine = new GDTLine();

            GLine.FieldType = GDTTAGS.EXAM_TYPE;
            GLine.Content = "EKG01";
            GDTM.WriteLineInStream(out_Gdt, GLine);

            DateTime? dt = scp_record.SCPGetDate(SCPDefs.TAGS.ECG_DATE);

            if (dt.HasValue)
            {
                GLine.FieldType = GDTTAGS.TEST_DATE;
                GLine.Content = dt.Value.ToString(DATE_FORMAT_SHORT_GDT);
                GDTM.WriteLineInStream(out_Gdt, GLine);

                GLine.FieldType = GDTTAGS.TEST_TIME;
                GLine.Content = dt.Value.ToString(TIME_FORMAT_SHORT_GDT);
                GDTM.WriteLineInStream(out_Gdt, GLine);
            }

        }
        /// <summary>
        /// Patient number, surname and first name are always written, even when empty; an empty
        /// number gives 009 followed by 3000. The birth date is written only when present, sex
        /// always, and height and weight only when their converted value is nonzero.
        /// </summary>
        public void WritePatientData(Stream out_Gdt, SCP2000 scp_record)
        {
            GDTLine GLine = new GDTLine();
            int value;
            int unit;
            GLine.FieldType = GDTTAGS.PATIENT_NUMBER;
            GLine.Content = ConvertToCP1252(scp_record.SCPGetString(SCPDefs.TAGS.HEADER_EXAM_ID));
            GDTM.WriteLineInStream(out_Gdt, GLine);

            GLine.FieldType = GDTTAGS.PATIENT_SURNAME;
            GLine.Content = ConvertToCP1252(scp_record.SCPGetString(SCPDefs.TAGS.HEADER_EXAM_LAST_NAME));
            GDTM.WriteLineInStream(out_Gdt, GLine);

            GLine.FieldType = GDTTAGS.PATIENT_NAME;
            GLine.Content = ConvertToCP1252(scp_record.SCPGetString(SCPDefs.TAGS.HEADER_EXAM_FIRST_NAME));
            GDTM.WriteLineInStream(out_Gdt, GLine);

            DateTime? dt = scp_record.SCPGetDate(SCPDefs.TAGS.HEADER_EXAM_BIRTH_DATE);

            if (dt.HasValue)
            {
                GLine.Content = dt.Value.ToString(DATE_FORMAT_SHORT_GDT);
                GLine.FieldType = GDTTAGS.PATIENT_BIRTHDATE;
                GDTM.WriteLineInStream(out_Gdt, GLine);
            }

            GLine.FieldType = GDTTAGS.PATIENT_SEX;
            scp_record.SCPGetInteger(SCPDefs.TAGS.HEADER_EXAM_GENDER, out value);
            // UNSPECIFIED is written as the NOT_KNOWN value, so the sex line always carries a
            // code.
            if (value == (int)SCPDefs.GENDER.UNSPECIFIED)
                value = (int)SCPDefs.GENDER.NOT_KNOWN;

            GLine.Content = value.ToString();
            GDTM.WriteLineInStream(out_Gdt, GLine);

            scp_record.SCPGetInteger(SCPDefs.TAGS.HEADER_EXAM_HEIGHT, out value, out unit);
            GLine.FieldType = GDTTAGS.PATIENT_HEIGHT;
            // The height is written in centimetres, converted when needed, when the result is
            // nonzero.
            {
                value = ConverttoCM(value, (SCPDefs.HEIGHT)unit);
                if (value != 0)
                {
                    GLine.Content = value.ToString();
                    GDTM.WriteLineInStream(out_Gdt, GLine);
                }
            }

            scp_record.SCPGetInteger(SCPDefs.TAGS.HEADER_EXAM_WEIGHT, out value, out unit);
            GLine.FieldType = GDTTAGS.PATIENT_WEIGHT;
            // Likewise the weight in kilograms.
            {
                value = ConverttoKG(value, (SCPDefs.WEIGHT)unit);
                if (value != 0)
                {
                    GLine.Content = value.ToString();
                    GDTM.WriteLineInStream(out_Gdt, GLine);
                }
            }
        }

        /// <summary>
        /// The four header lines go out in a fixed order whose sizes WriteFileLenght relies on:
        /// type 6310 (13 bytes), then the length placeholder (14 bytes), then character set 3,
        /// which GetEncodingType maps to CP1252, then the version.
        /// </summary>
        public void WriteHeader(Stream out_Gdt)
        { 
          
            GDTLine Gline = new GDTLine();
            
            Gline.FieldType = GDTTAGS.GDT_TYPE;
            Gline.Content = ((int)GDTTAGS.EXAM_OUTPUT).ToString();

            GDTM.WriteLineInStream(out_Gdt, Gline);
                      
            Gline.FieldType = GDTTAGS.GDT_LENGHT;
            // The placeholder is five digits wide so that WriteFileLenght can replace it with the
            // real length in the same number of bytes.
            Gline.Content = "00100";
            GDTM.WriteLineInStream(out_Gdt, Gline);
            
            Gline.FieldType = GDTTAGS.CHARTYPE_USED;
            Gline.Content = "3";            //USED CP1252 (ANSI)
            GDTM.WriteLineInStream(out_Gdt, Gline);
                      
            Gline.FieldType = GDTTAGS.GDT_VERSION;
            Gline.Content = GDT_VERSION;
            GDTM.WriteLineInStream(out_Gdt, Gline);
                     
        }

        //Local text comes from PDF resource files (use this function to access):
        public string GetLocalizedString(PDFCore.StringtoLocalize StringHeader, string defaultString)
        {
            // cultureInfo may be null when ScpToGdt was given no culture; defaultString is passed
            // along with the key.
            return PDFCore.GetLocalizedString(StringHeader, defaultString, cultureInfo);
        }
    }
}
