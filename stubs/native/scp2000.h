/* Stand-in for the header of the SCP2000 SCP-ECG record library (libSCP2000.so), the outside native
 * library that Cyrinor.ECG.SCP P/Invokes (NativeMethods.cs). It declares the exports the C# code calls,
 * with the layouts of SCPNative.LeadSetRAW and SCPNative.FiducialPointsRAW, and the exports the
 * RaGlw stand-in uses to write its results into a record. Tag numbers are those of SCPDefs.TAGS
 * (Cyrinor.ECG.SCP/src/SCPLib.cs). */
#ifndef SCP2000_H
#define SCP2000_H

#include <stdint.h>
#include <wchar.h>

#define SCP_API __attribute__((visibility("default")))

#ifdef __cplusplus
extern "C" {
#endif

/* SCPNative.LeadSetRAW: four ints, then 16 x { int LeadID; int16* data } */
typedef struct {
    int LeadID;
    int16_t *LeadData;
} SCPLeadRaw;

typedef struct {
    int LeadsCount;
    int SamplesCount;
    int SamplesDuration_us;
    int SamplesLSB_nV;
    SCPLeadRaw raw[16];
} LeadSetRAW;

/* SCPNative.FiducialPointsRAW: value/flag pairs (flag bit0 = invalid, bit1 = edited), then RPeak */
typedef struct {
    int16_t Pons, PonsF, Poff, PoffF, Qons, QonsF, Qoff, QoffF, Toff, ToffF, RPeak;
} FiducialPointsRAW;

/* SCPDefs.TAGS values used by this library and RaGlw */
enum {
    TAG_LASTNAME = 100, TAG_FIRSTNAME = 101, TAG_ID = 102, TAG_SEX = 103, TAG_BIRTHDATE = 104,
    TAG_EXAMHDATE = 105, TAG_HEIGHT = 106, TAG_WEIGHT = 107, TAG_AGE = 108, TAG_SECONDNAME = 109,
    TAG_RACE = 110, TAG_AVG_LEN_MSEC = 134, TAG_AVG_FID_SAMPLE = 135,
    TAG_INT_CONFIRMED = 140, TAG_INT_DATE = 141, TAG_INT_STATEMENT = 143, TAG_STAT = 145,
    TAG_QRS_NUMBER = 160, TAG_BASELINE_FILTER = 170, TAG_LOWPASS_FILTER = 171, TAG_FILTER_MAP = 172,
    TAG_ACQ_INSTITUTION = 180, TAG_ANL_INSTITUTION = 181, TAG_ACQ_DEPARTMENT = 182,
    TAG_ANL_DEPARTMENT = 183, TAG_REFERRING_PHYSICIAN = 184, TAG_OVERREADING_PHYSICIAN = 185,
    TAG_TECHNICIAN = 186, TAG_ROOM = 187, TAG_FREETEXT = 188, TAG_FREETEXTMEDHISTORY = 189,
    TAG_BP = 190, TAG_ECG_SEQUENCE_NUMBER = 191, TAG_INDICATION = 193, TAG_MAN_RR = 196,
    TAG_MAN_PON = 200, TAG_MAN_POFS = 201, TAG_MAN_QRSON = 202, TAG_MAN_QRSOFS = 203, TAG_MAN_TOFS = 204,
    TAG_ACQ_ANLPROG = 208, TAG_ACQ_SERNUM = 209, TAG_ACQ_SWID = 210, TAG_ACQ_SCPID = 211,
    TAG_ACQ_MANUFACTURER = 212, TAG_ANL_ANLPROG = 213, TAG_ANL_SERNUM = 214, TAG_ANL_SWID = 215,
    TAG_ANL_SCPID = 216, TAG_ANL_MANUFACTURER = 217,
    TAG_ACQDEV_INST_NUM = 218, TAG_ACQDEV_DEP_NUM = 219, TAG_ACQDEV_ID = 220, TAG_ACQDEV_TYPE = 221,
    TAG_ACQDEV_CODE = 222, TAG_ACQDEV_MODEL = 223, TAG_ACQDEV_SCPREVNUM = 224, TAG_ACQDEV_SCPLEVEL = 225,
    TAG_ACQDEV_LANGUAGE = 226, TAG_ACQDEV_CAPABILITY = 227, TAG_ACQDEV_AC_MAINS = 228,
    TAG_ANLDEV_INST_NUM = 229, TAG_ANLDEV_MODEL = 234, TAG_ANLDEV_AC_MAINS = 239,
    TAG_QRS_TYPES = 260, TAG_RR_INTERVAL = 262, TAG_PP_INTERVAL = 263, TAG_VENTR_RATE = 264,
    TAG_ATRIAL_RATE = 265, TAG_QTC = 266, TAG_QTC_FORMULA = 267,
    TAG_PON = 280, TAG_POFS = 281, TAG_QRSON = 282, TAG_QRSOFS = 283, TAG_TOFS = 284,
    TAG_PAXIS = 285, TAG_RAXIS = 286, TAG_TAXIS = 287,
    TAG_QTCBAZETT = 301, TAG_QTCFRIDERICIA = 302, TAG_DIAGNOSTIC_SUMMARY = 306,
    TAG_SOKOLOWLYON_INDEX = 400, TAG_MAX_ABS_RV5_RV6 = 401, TAG_ABS_SV1 = 402
};

/* SCPDefs.LEADMEAS values: 0..28 are section-10 measurements 0..28, then these */
enum { LM_LEADID = 30, LM_RECORDLENGTH = 31, LM_STRR16 = 32, LM_STRR8 = 33, LM_COUNT = 31 };

/* SCPDefs.WAVE */
enum { SCP_WAVE_NOT_FOUND = 19999, SCP_NOT_CALCULATED = 29999, SCP_REJECTION_ERR = 29998, SCP_AXIS_UNDEFINED = 999 };

SCP_API void SCPFreeHandle(void *h);
SCP_API char *GetReleaseVersion(void);
SCP_API void *SCPDecode(const uint8_t *scp_record, int size, int enforce_CRC);
SCP_API int SCPEncode(void *h, uint8_t *outbuf, int outbuff_size);
SCP_API void *SCPCreateRecord(int nType);
SCP_API void *SCPCloneRecord(void *h);
SCP_API int SCPPutBuffer(void *h, int nCode, const uint8_t *buffer, int nLen);
SCP_API int SCPGetBuffer(void *h, int nCode, uint8_t *buffer, int nLen);
SCP_API int SCPPutText(void *h, int nCode, const wchar_t *text);
SCP_API int SCPGetText(void *h, int nCode, wchar_t *text, int nLen);
SCP_API void SCPRecodeText(void *h, int charCoding);
SCP_API int SCPPutInteger(void *h, int nCode, int nValue1, int nValue2);
SCP_API int SCPGetInteger(void *h, int nCode, int *pnValue1, int *pnValue2);
SCP_API int SCPGetLeadMeas(void *h, int type, int lead_num, int16_t *pnValue);
SCP_API int SCPPutQRSDatHd(void *h, int nQRSTypes, int nRRInterval, int nPPInterval);
SCP_API int SCPPutQRSDat(void *h, int nPon, int nPoff, int nQRSon, int nQRSoff, int nToff, int nPAxis, int nRAxis, int nTAxis);
SCP_API void SCPPutLeadMeasHd(void *h, int nLeads);
SCP_API int SCPPutLeadMeas(void *h, int type, int lead_num, int nValue);
SCP_API void SCPPutECG(void *h, const LeadSetRAW *rhy, const LeadSetRAW *avg);
SCP_API int SCPUtilsCalcAge(int dob_yy, int dob_mm, int dob_dd, int ref_yy, int ref_mm, int ref_dd);
SCP_API void SCPInitAVGLeadsSet(void *h, LeadSetRAW *ls);
SCP_API void SCPGetAVGComplexes(void *h, const LeadSetRAW *ls);
SCP_API void SCPInitRhyLeadsSet(void *h, LeadSetRAW *ls);
SCP_API void SCPGetRhythm(void *h, const LeadSetRAW *ls);
SCP_API int SCPDeriveXYZ(const LeadSetRAW *in, LeadSetRAW *out);
SCP_API int SCPGetPDuration(void *h, int *manual_edit);
SCP_API int SCPGetPRInterval(void *h, int *manual_edit);
SCP_API int SCPGetQRSDuration(void *h, int *manual_edit);
SCP_API int SCPGetQTInterval(void *h, int *manual_edit);
SCP_API int SCPGetQTCHodges(void *h, int *manual_edit);
SCP_API int SCPGetQTCBazett(void *h, int *manual_edit);
SCP_API int SCPGetQTCFredericia(void *h, int *manual_edit);
SCP_API int SCPGetRRInterval(void *h, int *manual_edit);
SCP_API void SCPGetSokolowLyonParams(void *h, int *absSV1_uV, int *absRV56_uV, int *SLI_uV);
SCP_API void SCPGetFiducial(void *h, FiducialPointsRAW *fp);
SCP_API void SCPUpdateFiducial(void *h, const FiducialPointsRAW *fp);
SCP_API void SCPGetFilterInfo(void *h, int *baseline_freq_100thHz, int *AC_freq_Hz, int *ecg_bandwidth_Hz, int *artifact_flag);
SCP_API void SCPPutSpikesList(void *h, int nspikes, const uint16_t *time_ms, const int16_t *ampl_uV, const uint16_t *width_us, const uint8_t *onsetDelta_ms);
SCP_API int SCPGetSpikesCount(void *h);
SCP_API void SCPGetSpikesTime(void *h, uint16_t *out_time_ms);
SCP_API void SCPGetSpikesWidth(void *h, uint16_t *out_width_us);

#ifdef __cplusplus
}
#endif

#endif
