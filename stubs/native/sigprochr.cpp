/* Stand-in for libSigProcHR.so, the outside real-time heart-rate library that Cyrinor.ECG.HeartRate P/Invokes
 * (as Cyrinor/src/filter.cs calls it once per sample). FastQRSDetector sums the 10 ms slopes of the
 * 8 channels not flagged in the lead-fail mask, integrates them over 80 ms and reports a beat when the
 * result passes an adaptive threshold between the signal and noise levels (lower for a higher
 * sensitivity), with a 200 ms refractory time and blanking after a pacemaker spike. ComputeAvgRR
 * averages the last 8 RR intervals and reports each new average. */
#include <cmath>
#include <cstdint>
#include <deque>
#include <vector>

#define HR_API extern "C" __attribute__((visibility("default")))

namespace {

const int CHANNELS = 8;

struct Detector {
    int fs = 500, sensitivity = 1;
    long n = 0, last_beat = -100000, crossed = 0;
    std::vector<std::vector<int16_t>> hist; /* last k+1 samples per channel */
    std::vector<double> ring;
    size_t pos = 0;
    double sum = 0, spk = 0, npk = 0, peak = 0;
    bool in_qrs = false;
    int blank = 0;

    void reset()
    {
        int k = fs / 100 > 0 ? fs / 100 : 1, w = fs * 8 / 100 > 0 ? fs * 8 / 100 : 1;
        hist.assign(CHANNELS, std::vector<int16_t>(k + 1, 0));
        ring.assign(w, 0.0);
        pos = 0;
        n = 0;
        last_beat = -100000;
        sum = spk = npk = peak = 0;
        in_qrs = false;
        blank = 0;
    }

    bool step(const int16_t *x, bool pace, int lf_mask)
    {
        size_t k = hist[0].size() - 1, slot = n % (k + 1), old = (n + 1) % (k + 1);
        double e = 0;
        for (int c = 0; c < CHANNELS; c++) {
            hist[c][slot] = x[c];
            if (n >= (long)k && !(lf_mask & (1 << c)))
                e += fabs((double)x[c] - hist[c][old]);
        }
        if (pace)
            blank = fs * 3 / 100;
        if (blank > 0) {
            blank--;
            e = 0;
        }
        sum += e - ring[pos];
        ring[pos] = e;
        pos = (pos + 1) % ring.size();
        double m = sum / ring.size();
        n++;
        if (n < 2 * fs) { /* learning */
            spk = m > spk ? m : spk;
            npk += (m - npk) / n;
            return false;
        }
        const double coef[3] = {0.45, 0.3, 0.2};
        double thr = npk + coef[sensitivity] * (spk - npk);
        if (!in_qrs) {
            if (m > thr && n - last_beat > fs / 5) {
                in_qrs = true;
                peak = m;
                crossed = n;
            } else
                npk = 0.995 * npk + 0.005 * m;
            if (n - last_beat > 2 * fs && (n - last_beat) % fs == 0) /* lost the beats: lower the level */
                spk = npk + 0.6 * (spk - npk);
            return false;
        }
        peak = m > peak ? m : peak;
        if (m < 0.5 * peak || n - crossed > fs * 15 / 100) {
            in_qrs = false;
            spk = 0.875 * spk + 0.125 * peak;
            last_beat = n;
            return true;
        }
        return false;
    }
} det;

struct {
    long since = 0;
    bool have_last = false;
    std::deque<int> rr;
    int avg = 0;
} avg_state;

} // namespace

HR_API void InitializeHRLibrary(int sampling_rate)
{
    det.fs = sampling_rate > 0 ? sampling_rate : 500;
    det.reset();
    avg_state = {};
}

HR_API void SynchQRSInit(short sensitivity, int /*sync_slope*/)
{
    det.sensitivity = sensitivity >= 0 && sensitivity <= 2 ? sensitivity : 1;
    det.reset();
}

HR_API int FastQRSDetector(const int16_t *sample, int pace, short lf_mask)
{
    if (!sample)
        return 0;
    if (det.hist.empty())
        det.reset();
    return det.step(sample, pace != 0, (uint16_t)lf_mask) ? 1 : 0;
}

HR_API void ResetComputeAvgRRState(void) { avg_state = {}; }

HR_API int ComputeAvgRR(int detect, short *avg_rr)
{
    int fresh = 0;
    avg_state.since++;
    if (detect) {
        int rr = (int)(avg_state.since * 1000 / det.fs);
        if (avg_state.have_last && rr >= 250 && rr <= 3000) {
            avg_state.rr.push_back(rr);
            if (avg_state.rr.size() > 8)
                avg_state.rr.pop_front();
            long s = 0;
            for (int x : avg_state.rr)
                s += x;
            avg_state.avg = (int)(s / (long)avg_state.rr.size());
            fresh = 1;
        }
        avg_state.have_last = true;
        avg_state.since = 0;
    }
    if (avg_rr)
        *avg_rr = (short)avg_state.avg;
    return fresh;
}
