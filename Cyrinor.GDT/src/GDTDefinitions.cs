/*
 * Numeric GDT field identifiers and the two line-ending bytes that the reader and the writer
 * share. Each tag's decimal digits follow the three-digit length at the start of a line, and CR
 * followed by LF ends every line.
 */
namespace Cyrinor
{
    public enum GDTTAGS
    {
        GDT_NOTVALID = 0,
        GDT_TYPE = 8000,
        GDT_LENGHT = 8100,
        GDT_OBJECT_ID = 8200,
        GDT_OBJECT_END = 8201,
        GDT_VERSION = 9218,

        PATIENT_NUMBER = 3000,
        PATIENT_SURNAME = 3101,
        PATIENT_NAME = 3102,
        PATIENT_BIRTHDATE = 3103,
        PATIENT_SOCIAL_SECURITY = 3105,
        PATIENT_SEX = 3110,
        PATIENT_HEIGHT = 3622,
        PATIENT_WEIGHT = 3623,

        DEPARTMENT_NAME = 4237,

        TEST_DATE = 6200,
        TEST_TIME = 6201,

        EXAM_TYPE = 8402,
        EXAM_NAME = 8411,
        EXAM_DATE = 8432,
        EXAM_TIME = 8433,
        EXAM_TIME_IMPORT = 8439,
        EXAM_MESURES = 8480,

        CHARTYPE_USED = 9206,

        EXAM_REPORT = 6220,
        EXAM_GENERALRESULTS = 6221,
        EXAM_RESULTTABLE = 6228,
        RAWNUMBER_RESULTTABLE = 6226,

        FILE_ATTRIBUTE = 6302,
        FILE_FORMAT = 6303,
        FILE_CONTENT = 6304,
        FILE_REFERENCE = 6305,

        /// <summary>
        /// EXAM_NEW has the same value, 6302, as FILE_ATTRIBUTE, so the two names compare equal.
        /// </summary>
        EXAM_NEW = 6302,
        EXAM_REVIEW = 6311,
        EXAM_OUTPUT = 6310,
    }

    public enum SpecialCharacter
    {
        CR = 13,
        LF = 10
    }
}
