/* Stand-in for libSigProcFlt.so, the outside ECG filter library that Cyrinor.ECG.Filters P/Invokes, with the
 * calls the code makes: the AC mains notch (50/60 Hz, process-wide state), the baseline high-pass
 * (int input with its DC offset, 16-bit output, process-wide state; 0.67 Hz when on, as after HPinit,
 * 0.05 Hz when off)
 * and the low-pass filters (25/30/40/150 Hz or off, one object per handle, Butterworth or, as the
 * smoothing variant, critically damped 4th order). Filtering goes one sample of every channel per call.
 * The lead-fail flags, with the pacemaker bit 0x8000, come out delayed by the filter's own delay. */
#include <cmath>
#include <cstdint>
#include <deque>
#include <vector>

#define FLT_API extern "C" __attribute__((visibility("default")))

namespace {

/* second-order section, transposed direct form II */
struct Biquad {
    double b0 = 1, b1 = 0, b2 = 0, a1 = 0, a2 = 0;
    std::vector<double> z1, z2;
    std::vector<bool> primed;

    void resize(int nch)
    {
        z1.assign(nch, 0.0);
        z2.assign(nch, 0.0);
        primed.assign(nch, false);
    }
    void set(double nb0, double nb1, double nb2, double a0, double na1, double na2)
    {
        b0 = nb0 / a0; b1 = nb1 / a0; b2 = nb2 / a0; a1 = na1 / a0; a2 = na2 / a0;
    }
    void lowpass(double f, double fs, double q)
    {
        double w = 2 * M_PI * f / fs, c = cos(w), al = sin(w) / (2 * q);
        set((1 - c) / 2, 1 - c, (1 - c) / 2, 1 + al, -2 * c, 1 - al);
    }
    void notch(double f, double fs, double q)
    {
        double w = 2 * M_PI * f / fs, c = cos(w), al = sin(w) / (2 * q);
        set(1, -2 * c, 1, 1 + al, -2 * c, 1 - al);
    }
    void bypass() { set(1, 0, 0, 1, 0, 0); }
    double run(int ch, double x)
    {
        if (!primed[ch]) { /* start in the steady state of the first sample */
            double y = x * (b0 + b1 + b2) / (1 + a1 + a2);
            z2[ch] = b2 * x - a2 * y;
            z1[ch] = b1 * x - a1 * y + z2[ch];
            primed[ch] = true;
        }
        double y = b0 * x + z1[ch];
        z1[ch] = b1 * x - a1 * y + z2[ch];
        z2[ch] = b2 * x - a2 * y;
        return y;
    }
};

int16_t clip(double v) { return (int16_t)lround(v > 32767 ? 32767 : v < -32768 ? -32768 : v); }

/* ---------- low-pass ---------- */

struct LowPass {
    int nch, fs, freq, smoothing;
    Biquad s[2];
    std::deque<int16_t> flags;

    void configure(int f)
    {
        freq = f;
        const double butter[2] = {0.5412, 1.3066}, damped[2] = {0.5, 0.5};
        double delay = 0;
        for (int k = 0; k < 2; k++) {
            double q = smoothing ? damped[k] : butter[k];
            if (f > 0 && f < fs / 2) {
                s[k].lowpass(f, fs, q);
                delay += 1 / (q * 2 * M_PI * f); /* group delay at 0 Hz, seconds */
            } else
                s[k].bypass();
        }
        flags.assign((size_t)lround(delay * fs), 0);
    }
    LowPass(int n, int f, int rate, int smooth) : nch(n), fs(rate), freq(f), smoothing(smooth)
    {
        s[0].resize(n);
        s[1].resize(n);
        configure(f);
    }
    int16_t filter(const int16_t *in, int16_t in_flags, int16_t *out)
    {
        for (int c = 0; c < nch; c++)
            out[c] = clip(s[1].run(c, s[0].run(c, in[c])));
        flags.push_back(in_flags);
        int16_t f = flags.front();
        flags.pop_front();
        return f;
    }
};

/* ---------- AC notch ---------- */

struct {
    int nch = 0, fs = 500;
    Biquad notch;
} ac;

void ac_configure(int freq)
{
    if ((freq == 50 || freq == 60) && freq < ac.fs / 2)
        ac.notch.notch(freq, ac.fs, 10);
    else
        ac.notch.bypass();
}

/* ---------- high-pass ---------- */

struct {
    int nch = 0, fs = 500, on = 0;
    double a = 1;
    std::vector<double> x, y;
    std::vector<bool> primed;
} hp;

void hp_configure()
{
    double fc = hp.on ? 0.67 : 0.05;
    hp.a = 1 / (1 + 2 * M_PI * fc / hp.fs);
}

} // namespace

FLT_API void *LPCreate(short numchan, int lpfreq, int sampling_rate, int smoothing)
{
    if (numchan <= 0 || sampling_rate <= 0 || lpfreq < 0)
        return nullptr;
    return new LowPass(numchan, lpfreq, sampling_rate, smoothing);
}

FLT_API void LPDestroy(void *handle) { delete static_cast<LowPass *>(handle); }

FLT_API void LPSwitchFilter(void *handle, int nFilter)
{
    if (handle)
        static_cast<LowPass *>(handle)->configure(nFilter);
}

FLT_API void LPfilter(void *handle, const int16_t *raw, int16_t in_flags, int16_t *filtered, int16_t *out_flags)
{
    int16_t f = handle ? static_cast<LowPass *>(handle)->filter(raw, in_flags, filtered) : in_flags;
    if (out_flags)
        *out_flags = f;
}

FLT_API void LPFilterBuffer(int lpfreq, int smoothing, int sampling_rate, const int16_t *in, int16_t *out, int n)
{
    if (n <= 0 || sampling_rate <= 0)
        return;
    LowPass lp(1, lpfreq, sampling_rate, smoothing);
    for (int i = 0; i < n; i++)
        lp.filter(in + i, 0, out + i);
}

FLT_API void ACinit(short numchan, int acfreq, int sampling_rate)
{
    ac.nch = numchan > 0 ? numchan : 0;
    ac.fs = sampling_rate > 0 ? sampling_rate : 500;
    ac.notch.resize(ac.nch);
    ac_configure(acfreq);
}

FLT_API void ACSwitchFilter(int acfreq) { ac_configure(acfreq); }

FLT_API void ACfilter(const int16_t *raw, int16_t *filtered)
{
    for (int c = 0; c < ac.nch; c++)
        filtered[c] = clip(ac.notch.run(c, raw[c]));
}

FLT_API void HPinit(short numchan, int sampling_rate)
{
    hp.nch = numchan > 0 ? numchan : 0;
    hp.fs = sampling_rate > 0 ? sampling_rate : 500;
    hp.x.assign(hp.nch, 0.0);
    hp.y.assign(hp.nch, 0.0);
    hp.primed.assign(hp.nch, false);
    hp.on = 1;
    hp_configure();
}

FLT_API void HPSwitchFilter(int on)
{
    hp.on = on != 0;
    hp_configure();
}

FLT_API void HPfilter(const int32_t *raw, int16_t in_flags, int16_t *filtered, int16_t *delayed_flags)
{
    for (int c = 0; c < hp.nch; c++) {
        if (!hp.primed[c]) { /* the first sample is all DC offset */
            hp.x[c] = raw[c];
            hp.primed[c] = true;
        }
        hp.y[c] = hp.a * (hp.y[c] + raw[c] - hp.x[c]);
        hp.x[c] = raw[c];
        filtered[c] = clip(hp.y[c]);
    }
    if (delayed_flags)
        *delayed_flags = in_flags;
}
