/* Stand-in for libRaGlw.so, the outside resting-ECG analysis and interpretation engine that
 * Cyrinor.ECG.RestingAnalysis (RestingAnalysis.cs) P/Invokes. It is not the original engine: RASCPAnalysis stores
 * the 12 (or 15) leads in the SCP record (III, aVR, aVL, aVF derived when not given), the pacemaker
 * spikes, and unless the analysis is omitted it detects the QRS complexes, builds the median beats,
 * finds the fiducial points and computes intervals, axes, heart rate and per-lead measurements from the
 * signal, then writes a plain rule-based statement text (English only, whatever language is asked)
 * and the overall class. The arrhythmia and limb-lead reversal checks work on the signal too.
 * Everything is written through the exports of libSCP2000.so. */
#include "scp2000.h"

#include <algorithm>
#include <cmath>
#include <cstring>
#include <string>
#include <vector>

#define RA_API extern "C" __attribute__((visibility("default")))

/* RestingAnalysis.AnalysisInput (Pack 8) */
typedef struct {
    uint8_t sex, race;
    int omitAnalysis, shortInterpretation;
    int16_t bradyLimit, tachyLimit;
    int med1, med2, hst1, hst2, ageDays, store500Hz;
    char *dumpFN;
} AnalysisInput;

/* RestingAnalysis.RASamplesInputRAW (Pack 8) */
enum { RA_MAX_LEADS = 15, RA_MAX_SPIKES = 50 };
typedef struct {
    int NLeads, NSamples, QAOverride, useV4R;
    int16_t *Leads[RA_MAX_LEADS];
    int16_t ExtraLeadID[3];
    int NSpikes;
    uint16_t SpikeList_ms[RA_MAX_SPIKES];
    int8_t Onsets_ms[RA_MAX_SPIKES], Offsets_ms[RA_MAX_SPIKES];
} RASamplesInput;

namespace {

const int LSB_NV = 2500;
const double UV = LSB_NV / 1000.0; /* microvolts per sample unit */
/* input positions: I, II, III, aVR, aVL, aVF, V1..V6, then the extra leads */
const int STD_IDS[12] = {1, 2, 61, 62, 63, 64, 3, 4, 5, 6, 7, 8};
const int INDEPENDENT[8] = {0, 1, 6, 7, 8, 9, 10, 11}; /* I, II, V1..V6 */
enum { L_I = 0, L_II = 1, L_AVR = 3, L_AVF = 5, L_V1 = 6, L_V5 = 10, L_V6 = 11 };
const int NA = SCP_NOT_CALCULATED;

typedef std::vector<double> Signal;

struct Ecg {
    int fs = 0, ns = 0;
    std::vector<Signal> lead; /* microvolts */
    std::vector<int> ids;
};

bool load(const RASamplesInput *in, Ecg &e)
{
    if (!in || (in->NSamples != 5000 && in->NSamples != 10000) || in->NLeads < 12 || in->NLeads > RA_MAX_LEADS ||
        !in->Leads[0] || !in->Leads[1])
        return false;
    e.ns = in->NSamples;
    e.fs = e.ns / 10;
    e.lead.assign(in->NLeads, Signal(e.ns, 0.0));
    for (int c = 0; c < in->NLeads; c++) {
        e.ids.push_back(c < 12 ? STD_IDS[c] : in->ExtraLeadID[c - 12]);
        if (in->Leads[c])
            for (int i = 0; i < e.ns; i++)
                e.lead[c][i] = in->Leads[c][i] * UV;
    }
    for (int i = 0; i < e.ns; i++) {
        double I = e.lead[0][i], II = e.lead[1][i];
        if (!in->Leads[2]) e.lead[2][i] = II - I;
        if (!in->Leads[3]) e.lead[3][i] = -(I + II) / 2;
        if (!in->Leads[4]) e.lead[4][i] = I - II / 2;
        if (!in->Leads[5]) e.lead[5][i] = II - I / 2;
    }
    return true;
}

double percentile(Signal v, double p)
{
    if (v.empty())
        return 0;
    size_t k = (size_t)(p * (v.size() - 1));
    std::nth_element(v.begin(), v.begin() + k, v.end());
    return v[k];
}

/* QRS fiducials (sample index of the peak slope energy of the independent leads) */
std::vector<int> detect_beats(const Ecg &e)
{
    int k = std::max(1, e.fs / 100), w = std::max(1, e.fs * 8 / 100);
    Signal energy(e.ns, 0.0), smooth(e.ns, 0.0);
    for (int c : INDEPENDENT)
        for (int n = k; n < e.ns - k; n++)
            energy[n] += fabs(e.lead[c][n + k] - e.lead[c][n - k]);
    double sum = 0;
    for (int n = 0; n < e.ns; n++) {
        sum += energy[n];
        if (n >= w)
            sum -= energy[n - w];
        if (n - w / 2 >= 0)
            smooth[n - w / 2] = sum / w;
    }
    double thr = 0.3 * percentile(smooth, 0.99);
    std::vector<int> peaks;
    if (thr <= 0)
        return peaks;
    for (int n = 0; n < e.ns;) {
        if (smooth[n] <= thr) {
            n++;
            continue;
        }
        int best = n;
        for (; n < e.ns && smooth[n] > thr; n++)
            if (smooth[n] > smooth[best])
                best = n;
        if (!peaks.empty() && best - peaks.back() < e.fs / 4) {
            if (smooth[best] > smooth[peaks.back()])
                peaks.back() = best;
        } else
            peaks.push_back(best);
    }
    Signal heights;
    for (int p : peaks)
        heights.push_back(smooth[p]);
    double typical = percentile(heights, 0.5);
    std::vector<int> beats;
    for (int p : peaks)
        if (smooth[p] >= 0.4 * typical)
            beats.push_back(p);
    return beats;
}

std::vector<int> rr_ms(const std::vector<int> &beats, int fs)
{
    std::vector<int> rr;
    for (size_t i = 1; i < beats.size(); i++)
        rr.push_back((beats[i] - beats[i - 1]) * 1000 / fs);
    return rr;
}

double mean(const std::vector<int> &v)
{
    double s = 0;
    for (int x : v)
        s += x;
    return v.empty() ? 0 : s / v.size();
}

int median_int(std::vector<int> v)
{
    if (v.empty())
        return 0;
    std::nth_element(v.begin(), v.begin() + v.size() / 2, v.end());
    return v[v.size() / 2];
}

/* the median beat of each lead, from pre seconds before to post seconds after each fiducial */
struct Median {
    int fs = 0, len = 0, fid = 0;
    std::vector<Signal> lead;
    int on = 0, off = 0, rpeak = 0, pon = -1, poff = -1, toff = -1; /* sample indices; -1 = not found */
    std::vector<double> iso;
};

bool build_median(const Ecg &e, const std::vector<int> &beats, Median &m)
{
    m.fs = e.fs;
    m.fid = e.fs * 4 / 10;
    m.len = m.fid + e.fs * 6 / 10; // 1.0 s: the report's median cell holds 1.1 s
    std::vector<int> use;
    for (int b : beats)
        if (b - m.fid >= 0 && b - m.fid + m.len <= e.ns)
            use.push_back(b);
    if (use.empty())
        return false;
    m.lead.assign(e.lead.size(), Signal(m.len, 0.0));
    Signal v(use.size());
    for (size_t c = 0; c < e.lead.size(); c++)
        for (int i = 0; i < m.len; i++) {
            for (size_t b = 0; b < use.size(); b++)
                v[b] = e.lead[c][use[b] - m.fid + i];
            m.lead[c][i] = percentile(v, 0.5);
        }
    return true;
}

/* walk from 'from' in direction dir until 'quiet' samples in a row are below thr; returns the last
 * sample before the quiet run, not beyond 'limit' */
int walk(const Signal &s, int from, int dir, double thr, int quiet, int limit)
{
    int run = 0;
    for (int n = from; dir < 0 ? n > limit : n < limit; n += dir) {
        run = s[n] < thr ? run + 1 : 0;
        if (run >= quiet)
            return n - dir * quiet;
    }
    return limit;
}

void find_fiducials(Median &m, int rr)
{
    int fs = m.fs, len = m.len, F = m.fid;
    Signal vel(len, 0.0), mag(len, 0.0);
    for (int c : INDEPENDENT)
        for (int n = 1; n < len - 1; n++)
            vel[n] += fabs(m.lead[c][n + 1] - m.lead[c][n - 1]);
    int lo = std::max(1, F - fs * 6 / 100), hi = std::min(len - 2, F + fs * 6 / 100), iv = lo;
    for (int n = lo; n <= hi; n++)
        if (vel[n] > vel[iv])
            iv = n;
    double thr = 0.08 * vel[iv];
    int quiet = std::max(2, fs / 100);
    m.on = walk(vel, iv, -1, thr, quiet, std::max(1, F - fs * 15 / 100));
    m.off = walk(vel, iv, +1, thr, quiet, std::min(len - 2, F + fs * 20 / 100));

    m.iso.assign(m.lead.size(), 0.0);
    int a = std::max(0, m.on - fs * 16 / 1000), b = std::max(a + 1, m.on - fs * 4 / 1000);
    for (size_t c = 0; c < m.lead.size(); c++) {
        for (int n = a; n < b; n++)
            m.iso[c] += m.lead[c][n];
        m.iso[c] /= (b - a);
    }
    for (int c : INDEPENDENT)
        for (int n = 0; n < len; n++)
            mag[n] += fabs(m.lead[c][n] - m.iso[c]);
    m.rpeak = m.on;
    for (int n = m.on; n <= m.off; n++)
        if (mag[n] > mag[m.rpeak])
            m.rpeak = n;
    double qrs_mag = mag[m.rpeak];

    double rr_s = rr > 0 && rr != NA ? rr / 1000.0 : 1.0;
    int t_from = m.off + fs * 6 / 100;
    int t_to = std::min(len - 1, F + (int)(fs * std::min(0.7 * rr_s, 0.6)));
    m.toff = -1;
    if (t_from < t_to) {
        int tp = t_from;
        for (int n = t_from; n < t_to; n++)
            if (mag[n] > mag[tp])
                tp = n;
        if (mag[tp] > 0.05 * qrs_mag) {
            m.toff = t_to;
            for (int n = tp; n < t_to; n++)
                if (mag[n] < 0.15 * mag[tp]) {
                    m.toff = n;
                    break;
                }
        }
    }
    int p_from = std::max({1, m.on - fs * 30 / 100, F - (int)(fs * (rr_s - 0.4))});
    int p_to = m.on - fs * 2 / 100;
    m.pon = m.poff = -1;
    if (p_from < p_to) {
        int pp = p_from;
        for (int n = p_from; n < p_to; n++)
            if (mag[n] > mag[pp])
                pp = n;
        if (mag[pp] > 0.04 * qrs_mag && pp > p_from && pp < p_to - 1) {
            m.pon = p_from;
            for (int n = pp; n > p_from; n--)
                if (mag[n] < 0.2 * mag[pp]) {
                    m.pon = n;
                    break;
                }
            m.poff = m.on;
            for (int n = pp; n < m.on; n++)
                if (mag[n] < 0.2 * mag[pp]) {
                    m.poff = n;
                    break;
                }
        }
    }
}

int ms(const Median &m, int n) { return n < 0 ? NA : n * 1000 / m.fs; }

double area(const Median &m, int c, int a, int b)
{
    double s = 0;
    for (int n = a; n <= b && n < m.len; n++)
        s += m.lead[c][n] - m.iso[c];
    return s;
}

/* frontal axis from the net areas of I and aVF (aVF = E sin(a) sqrt(3)/2, I = E cos(a)) */
int axis(const Median &m, int a, int b)
{
    if (a < 0 || b < a)
        return SCP_AXIS_UNDEFINED;
    double i = area(m, L_I, a, b), f = area(m, L_AVF, a, b);
    if (fabs(i) + fabs(f) < 1e-6)
        return SCP_AXIS_UNDEFINED;
    return (int)lround(atan2(f * 2 / sqrt(3.0), i) * 180 / M_PI);
}

/* section-10 measurements of one lead, in the SCPDefs.LEADMEAS order */
void lead_measures(const Median &m, int c, int rr, int16_t out[LM_COUNT])
{
    for (int k = 0; k < LM_COUNT; k++)
        out[k] = 0;
    const Signal &x = m.lead[c];
    double iso = m.iso[c];
    auto at = [&](int n) { return (int)lround(x[std::min(std::max(n, 0), m.len - 1)] - iso); };
    auto dur = [&](int n) { return n * 1000 / m.fs; };
    bool p = m.pon >= 0;
    out[0] = p ? ms(m, m.poff) - ms(m, m.pon) : 0;
    out[1] = p ? ms(m, m.on) - ms(m, m.pon) : NA;
    out[2] = ms(m, m.off) - ms(m, m.on);
    out[3] = m.toff >= 0 ? ms(m, m.toff) - ms(m, m.on) : NA;
    int r = m.on;
    for (int n = m.on; n <= m.off; n++)
        if (x[n] > x[r])
            r = n;
    int q = m.on, s = r;
    for (int n = m.on; n <= r; n++)
        if (x[n] < x[q])
            q = n;
    for (int n = r; n <= m.off; n++)
        if (x[n] < x[s])
            s = n;
    int qa = std::min(0, at(q)), ra = std::max(0, at(r)), sa = std::min(0, at(s));
    int qd = 0, rd = 0, sd = 0;
    if (qa < 0)
        for (int n = m.on; n < r && x[n] < iso; n++)
            qd++;
    if (ra > 0)
        for (int n = m.on; n <= m.off; n++)
            rd += (x[n] > iso && n <= r + (r - m.on)) ? 1 : 0;
    if (sa < 0)
        for (int n = r; n <= m.off; n++)
            sd += x[n] < iso ? 1 : 0;
    out[4] = dur(qd);
    out[5] = dur(rd);
    out[6] = dur(sd);
    out[9] = qa;
    out[10] = ra;
    out[11] = sa;
    int j = m.off, j80 = j + m.fs * 8 / 100;
    out[14] = at(j);
    double pmax = 0, pmin = 0, tmax = 0, tmin = 0;
    int pmaxn = 0, pminn = 0, tmaxn = 0, tminn = 0;
    for (int n = m.pon; p && n <= m.poff; n++) {
        double v = x[n] - iso;
        if (v > pmax) { pmax = v; pmaxn = n; }
        if (v < pmin) { pmin = v; pminn = n; }
    }
    for (int n = m.off; m.toff >= 0 && n <= m.toff; n++) {
        double v = x[n] - iso;
        if (v > tmax) { tmax = v; tmaxn = n; }
        if (v < tmin) { tmin = v; tminn = n; }
    }
    auto morph = [](double plus, double minus, int nplus, int nminus) {
        if (plus == 0 && minus == 0) return 0;
        if (plus > 2 * -minus) return 1;
        if (-minus > 2 * plus) return 2;
        return nplus < nminus ? 3 : 4;
    };
    out[15] = (int16_t)lround(pmax);
    out[16] = (int16_t)lround(pmin);
    out[17] = (int16_t)lround(tmax);
    out[18] = (int16_t)lround(tmin);
    out[19] = (int16_t)((at(j80) - at(j)) * 1000 / 80); /* uV/s */
    out[20] = p ? morph(pmax, pmin, pmaxn, pminn) : 0;
    out[21] = m.toff >= 0 ? morph(tmax, tmin, tmaxn, tminn) : 0;
    out[24] = ms(m, r) - ms(m, m.on);
    out[26] = at(j + m.fs * 2 / 100);
    out[27] = at(j + m.fs * 6 / 100);
    out[28] = at(j80);
    int rrs = rr > 0 && rr != NA ? rr * m.fs / 1000 : 0;
    out[29] = rrs ? at(j + rrs / 16) : NA;
    out[30] = rrs ? at(j + rrs / 8) : NA;
}

void put_text(void *h, int tag, const std::string &s)
{
    std::wstring w(s.begin(), s.end());
    SCPPutText(h, tag, w.c_str());
}

struct Statements {
    std::vector<std::string> lines;
    int cls = 1; /* SCPDefs.DIAGNOSTIC_SUMMARY: 1 normal, 2 borderline, 3 abnormal */
    bool longText = false;
    void add(const std::string &s, int severity, const std::string &detail = "")
    {
        lines.push_back(longText && !detail.empty() ? s + " (" + detail + ")" : s);
        cls = std::max(cls, severity);
    }
    std::string text() const
    {
        std::string t;
        for (const std::string &l : lines)
            t += (t.empty() ? "" : "\n") + l;
        return t;
    }
};

std::string num(int v, const char *unit) { return std::to_string(v) + " " + unit; }

bool irregular(const std::vector<int> &rr)
{
    if (rr.size() < 3)
        return false;
    double m = mean(rr), var = 0;
    for (int x : rr)
        var += (x - m) * (x - m);
    return sqrt(var / rr.size()) > 0.12 * m;
}

/* samples before this index are the zero padding the callers put in front of a short window */
int first_signal(const Ecg &e)
{
    for (int n = 0; n < e.ns; n++)
        for (int c : INDEPENDENT)
            if (e.lead[c][n] != 0)
                return n;
    return e.ns;
}

void store_leads(void *h, const RASamplesInput *in, const Ecg &e, const Median *m)
{
    std::vector<std::vector<int16_t>> rhy(e.lead.size(), std::vector<int16_t>(e.ns)), avg;
    LeadSetRAW r, a;
    memset(&r, 0, sizeof r);
    memset(&a, 0, sizeof a);
    r.LeadsCount = (int)e.lead.size();
    r.SamplesCount = e.ns;
    r.SamplesDuration_us = 1000000 / e.fs;
    r.SamplesLSB_nV = LSB_NV;
    for (size_t c = 0; c < e.lead.size(); c++) {
        for (int i = 0; i < e.ns; i++)
            rhy[c][i] = in->Leads[c] ? in->Leads[c][i] : (int16_t)lround(e.lead[c][i] / UV);
        r.raw[c].LeadID = e.ids[c];
        r.raw[c].LeadData = rhy[c].data();
    }
    if (m) {
        a = r;
        a.SamplesCount = m->len;
        avg.assign(e.lead.size(), std::vector<int16_t>(m->len));
        for (size_t c = 0; c < e.lead.size(); c++) {
            for (int i = 0; i < m->len; i++)
                avg[c][i] = (int16_t)lround(m->lead[c][i] / UV);
            a.raw[c].LeadData = avg[c].data();
        }
    }
    SCPPutECG(h, &r, m ? &a : nullptr);
    std::vector<uint16_t> spikes(in->SpikeList_ms, in->SpikeList_ms + std::min(std::max(in->NSpikes, 0), (int)RA_MAX_SPIKES));
    SCPPutSpikesList(h, (int)spikes.size(), spikes.data(), nullptr, nullptr, nullptr);
}

void interpret(const Median &m, const std::vector<int> &rr_list, int rr, int qtc, const AnalysisInput *ai, bool qa,
               Statements &st)
{
    int hr = rr > 0 ? 60000 / rr : 0;
    bool p = m.pon >= 0, irr = irregular(rr_list);
    std::string rate = num(hr, "bpm");
    if (p && !irr)
        st.add(hr < 60 ? "Sinus bradycardia" : hr > 100 ? "Sinus tachycardia" : "Sinus rhythm", hr < 50 || hr > 120 ? 3 : hr < 60 || hr > 100 ? 2 : 1, rate);
    else if (p)
        st.add("Sinus rhythm with irregular RR intervals", 2, rate);
    else if (irr)
        st.add("Atrial fibrillation", 3, rate);
    else
        st.add("Undetermined regular rhythm, no P waves", 3, rate);
    if (ai && hr > 0 && hr < ai->bradyLimit)
        st.add("Marked bradycardia", 3, rate);
    if (ai && ai->tachyLimit > 0 && hr > ai->tachyLimit)
        st.add("Marked tachycardia", 3, rate);
    if (p) {
        int pr = ms(m, m.on) - ms(m, m.pon);
        if (pr > 210)
            st.add("First degree AV block", 2, num(pr, "ms"));
        else if (pr < 120)
            st.add("Short PR interval", 2, num(pr, "ms"));
    }
    int qrs = ms(m, m.off) - ms(m, m.on);
    if (qrs >= 120)
        st.add("Wide QRS complex, intraventricular conduction delay", 3, num(qrs, "ms"));
    else if (qrs >= 110)
        st.add("Incomplete intraventricular conduction delay", 2, num(qrs, "ms"));
    int ax = axis(m, m.on, m.off);
    bool adult = !ai || ai->ageDays < 0 || ai->ageDays >= 16 * 365;
    if (ax != SCP_AXIS_UNDEFINED) {
        if (ax < -90)
            st.add("Indeterminate QRS axis", 3, num(ax, "deg"));
        else if (ax < -30)
            st.add("Left axis deviation", 2, num(ax, "deg"));
        else if (adult && ax > 90)
            st.add("Right axis deviation", 3, num(ax, "deg"));
    }
    int qtc_limit = ai && ai->sex == 2 ? 470 : ai && ai->sex == 1 ? 450 : 460;
    if (qtc != NA && qtc > qtc_limit)
        st.add("Prolonged QT interval", 3, "QTc " + num(qtc, "ms"));
    int16_t v1[LM_COUNT], v5[LM_COUNT], v6[LM_COUNT];
    lead_measures(m, L_V1, rr, v1);
    lead_measures(m, L_V5, rr, v5);
    lead_measures(m, L_V6, rr, v6);
    int sokolow = -v1[11] + std::max(v5[10], v6[10]);
    if (adult && sokolow > 3500)
        st.add("Left ventricular hypertrophy by voltage (Sokolow-Lyon)", 3, num(sokolow, "uV"));
    double limb_max = 0;
    for (int c = 0; c < 6; c++) {
        double hi = -1e9, lo = 1e9;
        for (int n = m.on; n <= m.off; n++) {
            hi = std::max(hi, m.lead[c][n]);
            lo = std::min(lo, m.lead[c][n]);
        }
        limb_max = std::max(limb_max, hi - lo);
    }
    if (limb_max < 500)
        st.add("Low QRS voltage in limb leads", 2, num((int)limb_max, "uV"));
    if (qa)
        st.lines.push_back("*** Poor data quality, interpretation may be adversely affected ***");
    st.lines.push_back(st.cls == 1 ? "*** Normal ECG ***" : st.cls == 2 ? "*** Borderline ECG ***" : "*** Abnormal ECG ***");
}

} // namespace

RA_API void RAInitAnalysisInput(AnalysisInput *ai)
{
    if (!ai)
        return;
    memset(ai, 0, sizeof *ai);
    ai->bradyLimit = 40;
    ai->tachyLimit = 150;
    ai->ageDays = -1;
}

RA_API void RASAMPLES_INIT(RASamplesInput *ra)
{
    if (ra)
        memset(ra, 0, sizeof *ra);
}

RA_API void RASetAnalysisInputRace(AnalysisInput *ai, int race)
{
    if (ai)
        ai->race = (uint8_t)race;
}

RA_API void RASetAnalysisInputGender(AnalysisInput *ai, int sex)
{
    if (ai)
        ai->sex = (uint8_t)sex;
}

RA_API int RASCPAnalysis(void *h, const RASamplesInput *in, int /*language*/, const AnalysisInput *ai)
{
    Ecg e;
    if (!h || !load(in, e))
        return 0;
    if (ai && ai->omitAnalysis) {
        store_leads(h, in, e, nullptr);
        return 1;
    }
    std::vector<int> beats = detect_beats(e), rr_list = rr_ms(beats, e.fs);
    int rr = rr_list.empty() ? NA : (int)lround(mean(rr_list));
    Median m;
    Statements st;
    st.longText = ai && !ai->shortInterpretation;
    if (!build_median(e, beats, m)) {
        store_leads(h, in, e, nullptr);
        SCPPutQRSDatHd(h, 0, rr, NA);
        SCPPutQRSDat(h, NA, NA, NA, NA, NA, SCP_AXIS_UNDEFINED, SCP_AXIS_UNDEFINED, SCP_AXIS_UNDEFINED);
        SCPPutLeadMeasHd(h, 0);
        put_text(h, TAG_INT_STATEMENT, "No QRS complexes detected, analysis not possible\n*** Unanalyzable ECG ***");
        SCPPutInteger(h, TAG_DIAGNOSTIC_SUMMARY, 0, 0);
        return 1;
    }
    find_fiducials(m, rr);
    store_leads(h, in, e, &m);
    int qt = m.toff >= 0 ? ms(m, m.toff) - ms(m, m.on) : NA;
    int qtc = qt != NA && rr != NA ? (int)lround(qt / sqrt(rr / 1000.0)) : NA;
    SCPPutQRSDatHd(h, 1, rr, m.pon >= 0 ? rr : NA);
    SCPPutQRSDat(h, ms(m, m.pon), ms(m, m.poff), ms(m, m.on), ms(m, m.off), ms(m, m.toff),
                 m.pon >= 0 ? axis(m, m.pon, m.poff) : SCP_AXIS_UNDEFINED, axis(m, m.on, m.off),
                 m.toff >= 0 ? axis(m, m.off, m.toff) : SCP_AXIS_UNDEFINED);
    SCPPutInteger(h, TAG_VENTR_RATE, rr != NA ? 60000 / rr : NA, 0);
    SCPPutInteger(h, TAG_QTC, qtc, 0);
    SCPPutInteger(h, TAG_QTC_FORMULA, 1, 0); /* Bazett */
    SCPPutInteger(h, TAG_AVG_FID_SAMPLE, m.rpeak + 1, 0);
    SCPPutInteger(h, TAG_AVG_LEN_MSEC, m.len * 1000 / m.fs, 0);
    SCPPutLeadMeasHd(h, (int)e.lead.size());
    for (size_t c = 0; c < e.lead.size(); c++) {
        int16_t v[LM_COUNT];
        lead_measures(m, (int)c, rr, v);
        SCPPutLeadMeas(h, LM_LEADID, (int)c, e.ids[c]);
        for (int k = 0; k < LM_COUNT; k++)
            SCPPutLeadMeas(h, k < 29 ? k : k + 3, (int)c, v[k]);
    }
    interpret(m, rr_list, rr, qtc, ai, in->QAOverride != 0, st);
    put_text(h, TAG_INT_STATEMENT, st.text());
    SCPPutInteger(h, TAG_DIAGNOSTIC_SUMMARY, st.cls, 0);
    return 1;
}

RA_API int RASCPArrhythmiaDetection(void *h, const RASamplesInput *in, int /*language*/, const AnalysisInput *ai)
{
    Ecg e;
    if (!h || !load(in, e))
        return 0;
    int start = first_signal(e);
    if ((e.ns - start) < 2 * e.fs)
        return 0;
    std::vector<int> beats = detect_beats(e), rr_list = rr_ms(beats, e.fs);
    Statements st;
    if (beats.empty() && e.ns - start >= 3 * e.fs)
        st.add("No QRS complexes detected", 3);
    if (!rr_list.empty()) {
        int med = median_int(rr_list), hr = 60000 / std::max(1, (int)lround(mean(rr_list)));
        int brady = ai ? ai->bradyLimit : 40, tachy = ai ? ai->tachyLimit : 150;
        if (hr < brady)
            st.add("Marked bradycardia " + num(hr, "bpm"), 3);
        if (tachy > 0 && hr > tachy)
            st.add("Marked tachycardia " + num(hr, "bpm"), 3);
        int longest = *std::max_element(rr_list.begin(), rr_list.end());
        if (longest > 2000 || longest > 1.8 * med)
            st.add("Pause " + num(longest, "ms"), 3);
        int premature = 0;
        for (int x : rr_list)
            premature += x < 0.75 * med ? 1 : 0;
        if (premature)
            st.add(premature == 1 ? "Premature beat" : "Premature beats", 3);
        else if (irregular(rr_list))
            st.add("Irregular rhythm", 3);
    }
    if (st.lines.empty())
        return 0;
    st.lines.push_back("*** Arrhythmia ***");
    put_text(h, TAG_INT_STATEMENT, st.text());
    return (int)st.lines.size() - 1;
}

/* right/left arm electrodes swapped: lead I inverted (negative QRS, and negative P when there is one)
 * while aVR turns positive */
RA_API int RASCPLeadReversalDetection(const RASamplesInput *in)
{
    Ecg e;
    if (!load(in, e))
        return 0;
    std::vector<int> beats = detect_beats(e), rr_list = rr_ms(beats, e.fs);
    Median m;
    if (beats.size() < 2 || !build_median(e, beats, m))
        return 0;
    find_fiducials(m, rr_list.empty() ? NA : median_int(rr_list));
    double qrs_i = area(m, L_I, m.on, m.off), qrs_avr = area(m, L_AVR, m.on, m.off);
    bool p_ok = m.pon < 0 || area(m, L_I, m.pon, m.poff) < 0;
    return qrs_i < 0 && qrs_avr > 0 && p_ok ? 1 : 0;
}
