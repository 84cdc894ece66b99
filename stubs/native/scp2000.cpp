/* Stand-in for libSCP2000.so, the outside SCP-ECG record library that Cyrinor.ECG.SCP P/Invokes.
 * A record holds tags (two integers, a text or a byte buffer per SCPDefs.TAGS number), the rhythm and
 * median lead sets, pacemaker spikes and the per-lead measurement table. It encodes to and decodes from
 * an SCP-ECG byte record: section 0 (pointers), 1 (header tags: the standard SCP-ECG tags where a value
 * fits them exactly, every other value in manufacturer tag 200 carrying the API tag number), 3 (lead
 * definition), 5 and 6 (median and rhythm samples, uncompressed 16 bit), 7 (global measurements and
 * spikes), 8 (interpretation statements) and 10 (lead measurements), each with its CRC-CCITT, and the
 * record CRC. Records Huffman-coded with section 2 decode without samples. */
#include "scp2000.h"

#include <algorithm>
#include <cmath>
#include <cstdlib>
#include <cstring>
#include <iconv.h>
#include <map>
#include <string>
#include <vector>

namespace {

enum Kind { K_INT = 1, K_TEXT = 2, K_BUF = 3 };

struct Entry {
    int kind = 0;
    int v1 = 0, v2 = 0;
    std::string data; /* UTF-8 text or raw bytes */
    bool operator==(const Entry &o) const
    {
        return kind == o.kind && (kind == K_INT ? (v1 == o.v1 && v2 == o.v2) : data == o.data);
    }
};

struct Leads {
    int lsb = 0, period = 0, ns = 0;
    std::vector<int> ids;
    std::vector<std::vector<int16_t>> data;
};

struct Spike {
    uint16_t time;
    int16_t ampl;
    uint16_t width;
};

struct LeadMeas {
    int id;
    int16_t v[LM_COUNT];
};

struct Record {
    std::map<int, Entry> tags;
    Leads rhy, avg;
    std::vector<Spike> spikes;
    std::vector<LeadMeas> meas;
    int charset = 7; /* SCPDefs.CHARSET of section-1 texts; 7 (ISO 10646) is written as UTF-8 */
};

Record *rec(void *h) { return static_cast<Record *>(h); }

const Entry *find(const Record &r, int tag, int kind = 0)
{
    auto it = r.tags.find(tag);
    if (it == r.tags.end() || (kind && it->second.kind != kind))
        return nullptr;
    return &it->second;
}

void put_int(Record &r, int tag, int v1, int v2)
{
    Entry e;
    e.kind = K_INT;
    e.v1 = v1;
    e.v2 = v2;
    r.tags[tag] = e;
}

void put_str(Record &r, int tag, int kind, const std::string &s)
{
    Entry e;
    e.kind = kind;
    e.data = s;
    r.tags[tag] = e;
}

/* ---------- text conversions ---------- */

std::string utf8_from_wide(const wchar_t *w)
{
    std::string s;
    for (; *w; w++) {
        uint32_t c = (uint32_t)*w;
        if (c < 0x80)
            s += (char)c;
        else if (c < 0x800) {
            s += (char)(0xC0 | (c >> 6));
            s += (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            s += (char)(0xE0 | (c >> 12));
            s += (char)(0x80 | ((c >> 6) & 0x3F));
            s += (char)(0x80 | (c & 0x3F));
        } else {
            s += (char)(0xF0 | (c >> 18));
            s += (char)(0x80 | ((c >> 12) & 0x3F));
            s += (char)(0x80 | ((c >> 6) & 0x3F));
            s += (char)(0x80 | (c & 0x3F));
        }
    }
    return s;
}

std::wstring wide_from_utf8(const std::string &s)
{
    std::wstring w;
    for (size_t i = 0; i < s.size();) {
        unsigned char c = s[i];
        uint32_t cp;
        int n;
        if (c < 0x80) { cp = c; n = 0; }
        else if ((c & 0xE0) == 0xC0) { cp = c & 0x1F; n = 1; }
        else if ((c & 0xF0) == 0xE0) { cp = c & 0x0F; n = 2; }
        else { cp = c & 0x07; n = 3; }
        i++;
        for (int k = 0; k < n && i < s.size(); k++, i++)
            cp = (cp << 6) | (s[i] & 0x3F);
        w += (wchar_t)cp;
    }
    return w;
}

const char *charset_name(int cs)
{
    switch (cs) {
    case 0: return "ASCII";
    case 1: return "ISO-8859-1";
    case 3: return "ISO-8859-2";
    case 11: return "ISO-8859-4";
    case 19: return "ISO-8859-5";
    case 27: return "ISO-8859-6";
    case 35: return "ISO-8859-7";
    case 43: return "ISO-8859-8";
    case 51: return "ISO-8859-11";
    case 59: return "ISO-8859-15";
    default: return "UTF-8";
    }
}

std::string convert(const std::string &s, const char *to, const char *from)
{
    if (!strcmp(to, from) || s.empty())
        return s;
    iconv_t cd = iconv_open(to, from);
    if (cd == (iconv_t)-1)
        return s;
    std::string out(s.size() * 4 + 8, '\0');
    char *in = const_cast<char *>(s.data()), *op = &out[0];
    size_t inl = s.size(), outl = out.size();
    while (inl > 0) {
        if (iconv(cd, &in, &inl, &op, &outl) == (size_t)-1) {
            if (outl == 0)
                break;
            *op++ = '?';
            outl--;
            in++;
            inl--;
        }
    }
    iconv_close(cd);
    out.resize(out.size() - outl);
    return out;
}

std::string to_charset(const std::string &utf8, int cs)
{
    std::string to = charset_name(cs);
    if (to != "UTF-8")
        to += "//TRANSLIT";
    return convert(utf8, to.c_str(), "UTF-8");
}

std::string from_charset(const std::string &raw, int cs) { return convert(raw, "UTF-8", charset_name(cs)); }

/* ---------- byte writer / reader ---------- */

struct W {
    std::vector<uint8_t> b;
    void u8(int v) { b.push_back((uint8_t)v); }
    void u16(int v) { u8(v & 0xFF); u8((v >> 8) & 0xFF); }
    void u32(uint32_t v) { u16(v & 0xFFFF); u16(v >> 16); }
    void raw(const void *p, size_t n) { b.insert(b.end(), (const uint8_t *)p, (const uint8_t *)p + n); }
    void str(const std::string &s) { raw(s.data(), s.size()); u8(0); }
    void tag(int t, const W &v) { u8(t); u16((int)v.b.size()); raw(v.b.data(), v.b.size()); }
};

struct R {
    const uint8_t *p;
    size_t n, pos = 0;
    bool ok = true;
    R(const uint8_t *d, size_t len) : p(d), n(len) {}
    bool need(size_t k) { if (pos + k > n) { ok = false; pos = n; return false; } return true; }
    int u8() { return need(1) ? p[pos++] : 0; }
    int u16() { if (!need(2)) return 0; int v = p[pos] | (p[pos + 1] << 8); pos += 2; return v; }
    int i16() { return (int16_t)u16(); }
    uint32_t u32() { uint32_t lo = u16(); return lo | ((uint32_t)u16() << 16); }
    /* text up to its NUL within max bytes; a fixed field skips all max bytes, else only past the NUL */
    std::string cstr(size_t max, bool fixed = true)
    {
        size_t e = pos, lim = pos + max < n ? pos + max : n;
        while (e < lim && p[e])
            e++;
        std::string s((const char *)p + pos, e - pos);
        pos = fixed ? lim : (e < lim ? e + 1 : lim);
        return s;
    }
    bool more() const { return pos < n; }
};

uint16_t crc_ccitt(const uint8_t *p, size_t n)
{
    uint16_t crc = 0xFFFF;
    for (size_t i = 0; i < n; i++) {
        crc ^= (uint16_t)p[i] << 8;
        for (int k = 0; k < 8; k++)
            crc = (crc & 0x8000) ? (uint16_t)((crc << 1) ^ 0x1021) : (uint16_t)(crc << 1);
    }
    return crc;
}

/* ---------- section 1: header tags ---------- */

const int CUSTOM_TAG = 200;

struct TextMap { int std, api; };
const TextMap TEXT_TAGS[] = {
    {0, TAG_LASTNAME}, {1, TAG_FIRSTNAME}, {2, TAG_ID}, {3, TAG_SECONDNAME}, {13, TAG_INDICATION},
    {16, TAG_ACQ_INSTITUTION}, {17, TAG_ANL_INSTITUTION}, {18, TAG_ACQ_DEPARTMENT}, {19, TAG_ANL_DEPARTMENT},
    {20, TAG_REFERRING_PHYSICIAN}, {21, TAG_OVERREADING_PHYSICIAN}, {22, TAG_TECHNICIAN}, {23, TAG_ROOM},
    {30, TAG_FREETEXT}, {31, TAG_ECG_SEQUENCE_NUMBER}, {35, TAG_FREETEXTMEDHISTORY}};

/* tag 14 (acquiring device) and 15 (analysing device): the API tags of each field, in tag-14 order */
struct DeviceMap {
    int std, inst, dep, id, type, code, model, scprev, scplevel, language, capability, mains;
    int anlprog, sernum, swid, scpid, manufacturer;
};
const DeviceMap DEVICES[] = {
    {14, 218, 219, 220, 221, 222, 223, 224, 225, 226, 227, 228, 208, 209, 210, 211, 212},
    {15, 229, 230, 231, 232, 233, 234, 235, 236, 237, 238, 239, 213, 214, 215, 216, 217}};
const int DEV_REVISION = 20, DEV_LEVEL = 0xA0, DEV_CAPABILITY = 0xD0, DEV_MANUFACTURER = 255;

int ival(const Record &r, int tag, int def)
{
    const Entry *e = find(r, tag, K_INT);
    return e ? e->v1 : def;
}

std::string sval(const Record &r, int tag)
{
    const Entry *e = find(r, tag, K_TEXT);
    return e ? e->data : std::string();
}

void date_bytes(W &v, int packed)
{
    v.u16((packed >> 16) & 0xFFFF);
    v.u8((packed >> 8) & 0xFF);
    v.u8(packed & 0xFF);
}

int date_packed(R &v)
{
    int y = v.u16(), m = v.u8(), d = v.u8();
    return (y << 16) | (m << 8) | d;
}

void build_device(const Record &r, const DeviceMap &d, int lang, W &out)
{
    W v;
    v.u16(ival(r, d.inst, 0));
    v.u16(ival(r, d.dep, 0));
    v.u16(ival(r, d.id, 0));
    v.u8(ival(r, d.type, 0));
    v.u8(ival(r, d.code, DEV_MANUFACTURER));
    std::string model = to_charset(sval(r, d.model), lang);
    char m[6] = {0};
    memcpy(m, model.data(), model.size() < 5 ? model.size() : 5);
    v.raw(m, 6);
    v.u8(ival(r, d.scprev, DEV_REVISION));
    v.u8(ival(r, d.scplevel, DEV_LEVEL));
    v.u8(lang);
    v.u8(ival(r, d.capability, DEV_CAPABILITY));
    v.u8(ival(r, d.mains, 0));
    for (int i = 0; i < 16; i++)
        v.u8(0);
    std::string prog = to_charset(sval(r, d.anlprog), lang);
    v.u8((int)prog.size() + 1);
    v.str(prog);
    v.str(to_charset(sval(r, d.sernum), lang));
    v.str(to_charset(sval(r, d.swid), lang));
    v.str(to_charset(sval(r, d.scpid), lang));
    v.str(to_charset(sval(r, d.manufacturer), lang));
    out.tag(d.std, v);
}

void parse_device(R &v, const DeviceMap &d, int lang, Record &r)
{
    auto num = [&](int tag, int value, int def) { if (value != def) put_int(r, tag, value, 0); };
    auto txt = [&](int tag, const std::string &s) { if (!s.empty()) put_str(r, tag, K_TEXT, from_charset(s, lang)); };
    num(d.inst, v.u16(), 0);
    num(d.dep, v.u16(), 0);
    num(d.id, v.u16(), 0);
    num(d.type, v.u8(), 0);
    num(d.code, v.u8(), DEV_MANUFACTURER);
    txt(d.model, v.cstr(6));
    num(d.scprev, v.u8(), DEV_REVISION);
    num(d.scplevel, v.u8(), DEV_LEVEL);
    v.u8(); /* language: read by parse_section1 */
    num(d.capability, v.u8(), DEV_CAPABILITY);
    num(d.mains, v.u8(), 0);
    v.pos += 16;
    int proglen = v.u8();
    if (!v.ok)
        return;
    txt(d.anlprog, v.cstr(proglen));
    txt(d.sernum, v.cstr(v.n - v.pos, false));
    txt(d.swid, v.cstr(v.n - v.pos, false));
    txt(d.scpid, v.cstr(v.n - v.pos, false));
    txt(d.manufacturer, v.cstr(v.n - v.pos, false));
}

/* the character set the texts are written in: the one tag 14 declares */
int lang_of(const Record &r) { return ival(r, TAG_ACQDEV_LANGUAGE, r.charset); }

/* The standard tags of section 1 for what the record holds (no terminator). */
void build_section1(const Record &r, W &s)
{
    int lang = lang_of(r);
    for (const TextMap &t : TEXT_TAGS) {
        const Entry *e = find(r, t.api, K_TEXT);
        if (e) {
            W v;
            v.str(to_charset(e->data, lang));
            s.tag(t.std, v);
        }
    }
    auto int_tag = [&](int std, int api, bool with_unit) {
        const Entry *e = find(r, api, K_INT);
        if (!e)
            return;
        W v;
        v.u16(e->v1);
        if (with_unit)
            v.u8(e->v2);
        s.tag(std, v);
    };
    auto byte_tag = [&](int std, int api) {
        const Entry *e = find(r, api, K_INT);
        if (!e)
            return;
        W v;
        v.u8(e->v1);
        s.tag(std, v);
    };
    int_tag(4, TAG_AGE, true);
    int_tag(6, TAG_HEIGHT, true);
    int_tag(7, TAG_WEIGHT, true);
    byte_tag(8, TAG_SEX);
    byte_tag(9, TAG_RACE);
    byte_tag(24, TAG_STAT);
    int_tag(27, TAG_BASELINE_FILTER, false);
    if (const Entry *e = find(r, TAG_BIRTHDATE, K_INT)) {
        W v;
        date_bytes(v, e->v1);
        s.tag(5, v);
    }
    if (const Entry *e = find(r, TAG_BP, K_INT)) {
        W sys, dia;
        sys.u16(e->v1);
        dia.u16(e->v2);
        s.tag(11, sys);
        s.tag(12, dia);
    }
    if (const Entry *e = find(r, TAG_EXAMHDATE, K_INT)) {
        W d, t;
        date_bytes(d, e->v1);
        t.u8((e->v2 >> 16) & 0xFF);
        t.u8((e->v2 >> 8) & 0xFF);
        t.u8(e->v2 & 0xFF);
        s.tag(25, d);
        s.tag(26, t);
    }
    if (const Entry *e = find(r, TAG_LOWPASS_FILTER, K_INT)) {
        W f, map;
        f.u16(e->v1);
        s.tag(28, f);
        /* filter bit map: 0x01 notch 60 Hz, 0x02 notch 50 Hz, 0x04 artifact filter, 0x08 baseline filter */
        int mains = ival(r, TAG_ACQDEV_AC_MAINS, 0);
        map.u8((mains == 2 ? 1 : 0) | (mains == 1 ? 2 : 0) | (e->v2 != 0 ? 4 : 0) | (ival(r, TAG_BASELINE_FILTER, 0) > 0 ? 8 : 0));
        s.tag(29, map);
    }
    build_device(r, DEVICES[0], lang, s);
    for (int t = DEVICES[1].inst; t <= DEVICES[1].mains; t++)
        if (find(r, t))
            return build_device(r, DEVICES[1], lang, s);
    for (int t = DEVICES[1].anlprog; t <= DEVICES[1].manufacturer; t++)
        if (find(r, t))
            return build_device(r, DEVICES[1], lang, s);
}

void custom_tag(W &s, int api, const Entry &e)
{
    W v;
    v.u16(api);
    v.u8(e.kind);
    if (e.kind == K_INT) {
        v.u32((uint32_t)e.v1);
        v.u32((uint32_t)e.v2);
    } else
        v.raw(e.data.data(), e.data.size() < 65000 ? e.data.size() : 65000);
    s.tag(CUSTOM_TAG, v);
}

void parse_section1(const uint8_t *p, size_t n, Record &r)
{
    /* the texts are in the character set named by tag 14, which may follow them */
    int lang = 0;
    for (R s(p, n); s.more();) {
        int t = s.u8(), len = s.u16();
        if (!s.ok || t == 255)
            break;
        if (t == 14 && len > 16)
            lang = p[s.pos + 16];
        s.pos += len;
    }
    r.charset = lang;
    for (R s(p, n); s.more();) {
        int t = s.u8(), len = s.u16();
        if (!s.ok || t == 255 || !s.need(len))
            break;
        R v(p + s.pos, len);
        s.pos += len;
        for (const TextMap &m : TEXT_TAGS)
            if (m.std == t)
                put_str(r, m.api, K_TEXT, from_charset(v.cstr(len), lang));
        switch (t) {
        case 4: case 6: case 7: {
            int api = t == 4 ? TAG_AGE : t == 6 ? TAG_HEIGHT : TAG_WEIGHT;
            int a = v.u16(), b = v.u8();
            put_int(r, api, a, b);
            break;
        }
        case 5: put_int(r, TAG_BIRTHDATE, date_packed(v), 0); break;
        case 8: put_int(r, TAG_SEX, v.u8(), 0); break;
        case 9: put_int(r, TAG_RACE, v.u8(), 0); break;
        case 24: put_int(r, TAG_STAT, v.u8(), 0); break;
        case 27: put_int(r, TAG_BASELINE_FILTER, v.u16(), 0); break;
        case 11: { int sys = v.u16(); const Entry *e = find(r, TAG_BP, K_INT); put_int(r, TAG_BP, sys, e ? e->v2 : 0); break; }
        case 12: { int dia = v.u16(); const Entry *e = find(r, TAG_BP, K_INT); put_int(r, TAG_BP, e ? e->v1 : 0, dia); break; }
        case 25: { const Entry *e = find(r, TAG_EXAMHDATE, K_INT); put_int(r, TAG_EXAMHDATE, date_packed(v), e ? e->v2 : 0); break; }
        case 26: {
            int hh = v.u8(), mm = v.u8(), ss = v.u8();
            const Entry *e = find(r, TAG_EXAMHDATE, K_INT);
            put_int(r, TAG_EXAMHDATE, e ? e->v1 : 0, (hh << 16) | (mm << 8) | ss);
            break;
        }
        case 28: { const Entry *e = find(r, TAG_LOWPASS_FILTER, K_INT); put_int(r, TAG_LOWPASS_FILTER, v.u16(), e ? e->v2 : 0); break; }
        case 29: { int map = v.u8(); const Entry *e = find(r, TAG_LOWPASS_FILTER, K_INT); put_int(r, TAG_LOWPASS_FILTER, e ? e->v1 : 0, (map & 4) ? 1 : 0); break; }
        case 14: parse_device(v, DEVICES[0], lang, r); break;
        case 15: parse_device(v, DEVICES[1], lang, r); break;
        case CUSTOM_TAG: {
            int api = v.u16(), kind = v.u8();
            if (!v.ok || api < 100 || api > 999)
                break;
            if (kind == K_INT) {
                int a = (int)v.u32(), b = (int)v.u32();
                if (v.ok)
                    put_int(r, api, a, b);
            } else if (kind == K_TEXT || kind == K_BUF)
                put_str(r, api, kind, std::string((const char *)v.p + v.pos, len - v.pos));
            break;
        }
        default: break;
        }
    }
}

/* ---------- section 7: global measurements and spikes ---------- */

const int S7_TAGS[] = {TAG_QRS_TYPES, TAG_RR_INTERVAL, TAG_PP_INTERVAL, TAG_VENTR_RATE, TAG_ATRIAL_RATE, TAG_QTC,
                       TAG_QTC_FORMULA, TAG_PON, TAG_POFS, TAG_QRSON, TAG_QRSOFS, TAG_TOFS, TAG_PAXIS, TAG_RAXIS, TAG_TAXIS};

bool build_section7(const Record &r, W &s)
{
    bool any = !r.spikes.empty(), meas = false;
    for (int t : S7_TAGS)
        any = any || find(r, t, K_INT);
    for (int t = TAG_PON; t <= TAG_TAXIS; t++)
        meas = meas || find(r, t, K_INT);
    if (!any)
        return false;
    int nb = ival(r, TAG_QRS_TYPES, meas ? 1 : 0);
    size_t nspikes = r.spikes.size() < 255 ? r.spikes.size() : 255;
    s.u8(nb);
    s.u8((int)nspikes);
    s.u16(ival(r, TAG_RR_INTERVAL, SCP_NOT_CALCULATED));
    s.u16(ival(r, TAG_PP_INTERVAL, SCP_NOT_CALCULATED));
    for (int k = 0; k < nb; k++) {
        for (int t = TAG_PON; t <= TAG_TOFS; t++)
            s.u16(k == 0 ? ival(r, t, SCP_NOT_CALCULATED) : SCP_NOT_CALCULATED);
        for (int t = TAG_PAXIS; t <= TAG_TAXIS; t++)
            s.u16(k == 0 ? ival(r, t, SCP_AXIS_UNDEFINED) : SCP_AXIS_UNDEFINED);
    }
    for (size_t i = 0; i < nspikes; i++) {
        s.u16(r.spikes[i].time);
        s.u16(r.spikes[i].ampl);
    }
    for (size_t i = 0; i < nspikes; i++) {
        s.u8(255); /* type unknown */
        s.u8(0);   /* source unknown */
        s.u16(0);  /* triggered QRS */
        s.u16(r.spikes[i].width);
    }
    s.u16(0); /* no per-QRS type list */
    s.u16(ival(r, TAG_VENTR_RATE, SCP_NOT_CALCULATED));
    s.u16(ival(r, TAG_ATRIAL_RATE, SCP_NOT_CALCULATED));
    s.u16(ival(r, TAG_QTC, SCP_NOT_CALCULATED));
    s.u8(ival(r, TAG_QTC_FORMULA, 0));
    s.u16(0); /* no tagged fields */
    return true;
}

void parse_section7(const uint8_t *p, size_t n, Record &r)
{
    R s(p, n);
    auto set = [&](int tag, int v, int def) { if (s.ok && v != def) put_int(r, tag, v, 0); };
    int nb = s.u8(), nspikes = s.u8();
    set(TAG_QRS_TYPES, nb, 0);
    set(TAG_RR_INTERVAL, s.u16(), SCP_NOT_CALCULATED);
    set(TAG_PP_INTERVAL, s.u16(), SCP_NOT_CALCULATED);
    for (int k = 0; k < nb; k++) {
        for (int t = TAG_PON; t <= TAG_TOFS; t++) {
            int v = s.u16();
            if (k == 0)
                set(t, v, SCP_NOT_CALCULATED);
        }
        for (int t = TAG_PAXIS; t <= TAG_TAXIS; t++) {
            int v = s.i16();
            if (k == 0)
                set(t, v, SCP_AXIS_UNDEFINED);
        }
    }
    std::vector<Spike> spikes(nspikes);
    for (Spike &sp : spikes) {
        sp.time = (uint16_t)s.u16();
        sp.ampl = (int16_t)s.i16();
    }
    for (Spike &sp : spikes) {
        s.u8();
        s.u8();
        s.u16();
        sp.width = (uint16_t)s.u16();
    }
    if (!s.ok)
        return;
    r.spikes = spikes;
    int nqrs = s.u16();
    s.pos += nqrs;
    if (s.pos + 9 > n)
        return;
    set(TAG_VENTR_RATE, s.u16(), SCP_NOT_CALCULATED);
    set(TAG_ATRIAL_RATE, s.u16(), SCP_NOT_CALCULATED);
    set(TAG_QTC, s.u16(), SCP_NOT_CALCULATED);
    set(TAG_QTC_FORMULA, s.u8(), 0);
}

/* ---------- section 8: interpretation statements ---------- */

bool build_section8(const Record &r, W &s)
{
    const Entry *text = find(r, TAG_INT_STATEMENT, K_TEXT);
    if (!text && !find(r, TAG_INT_CONFIRMED, K_INT) && !find(r, TAG_INT_DATE, K_INT))
        return false;
    std::vector<std::string> lines;
    if (text && !text->data.empty()) {
        size_t a = 0;
        for (size_t b; (b = text->data.find('\n', a)) != std::string::npos; a = b + 1)
            lines.push_back(text->data.substr(a, b - a));
        lines.push_back(text->data.substr(a));
    }
    if (lines.size() > 255)
        lines.resize(255);
    const Entry *date = find(r, TAG_INT_DATE, K_INT);
    s.u8(ival(r, TAG_INT_CONFIRMED, 0));
    date_bytes(s, date ? date->v1 : 0);
    int t = date ? date->v2 : 0;
    s.u8((t >> 16) & 0xFF);
    s.u8((t >> 8) & 0xFF);
    s.u8(t & 0xFF);
    s.u8((int)lines.size());
    for (size_t i = 0; i < lines.size(); i++) {
        std::string l = to_charset(lines[i], lang_of(r));
        s.u8((int)i + 1);
        s.u16((int)l.size() + 1);
        s.str(l);
    }
    return true;
}

void parse_section8(const uint8_t *p, size_t n, Record &r)
{
    R s(p, n);
    int confirmed = s.u8();
    int date = date_packed(s);
    int hh = s.u8(), mm = s.u8(), ss = s.u8();
    int count = s.u8();
    if (!s.ok)
        return;
    if (confirmed)
        put_int(r, TAG_INT_CONFIRMED, confirmed, 0);
    if (date)
        put_int(r, TAG_INT_DATE, date, (hh << 16) | (mm << 8) | ss);
    std::string text;
    for (int i = 0; i < count && s.ok; i++) {
        s.u8();
        int len = s.u16();
        std::string l = s.cstr(len);
        text += (i ? "\n" : "") + from_charset(l, r.charset);
    }
    if (count > 0)
        put_str(r, TAG_INT_STATEMENT, K_TEXT, text);
}

/* ---------- sections 3, 5, 6: leads ---------- */

void build_section3(const Leads &l, W &s)
{
    int n = (int)l.ids.size();
    s.u8(n);
    s.u8(0x04 | ((n & 0x1F) << 3)); /* all leads recorded simultaneously */
    for (int i = 0; i < n; i++) {
        s.u32(1);
        s.u32((uint32_t)l.ns);
        s.u8(l.ids[i]);
    }
}

/* section 5 and 6 share a layout: AVM, sample time, encoding, a reserved/bimodal byte, lengths, samples */
void build_samples(const Leads &l, const std::vector<int> &order, W &s)
{
    s.u16(l.lsb);
    s.u16(l.period);
    s.u8(0);
    s.u8(0);
    std::vector<const std::vector<int16_t> *> data;
    for (int id : order) {
        const std::vector<int16_t> *d = nullptr;
        for (size_t i = 0; i < l.ids.size(); i++)
            if (l.ids[i] == id)
                d = &l.data[i];
        data.push_back(d);
        s.u16(l.ns * 2);
    }
    for (auto d : data)
        for (int i = 0; i < l.ns; i++)
            s.u16(d ? (*d)[i] : 0);
}

bool parse_samples(const uint8_t *p, size_t n, const std::vector<int> &ids, Leads &l)
{
    R s(p, n);
    l.lsb = s.u16();
    l.period = s.u16();
    int encoding = s.u8();
    s.u8();
    std::vector<int> len(ids.size());
    for (int &x : len)
        x = s.u16();
    if (!s.ok || encoding > 2)
        return false;
    l.ns = 0;
    for (int x : len)
        l.ns = x / 2 > l.ns ? x / 2 : l.ns;
    l.ids = ids;
    l.data.assign(ids.size(), std::vector<int16_t>(l.ns, 0));
    for (size_t k = 0; k < ids.size(); k++) {
        for (int i = 0; i < len[k] / 2; i++)
            l.data[k][i] = (int16_t)s.i16();
        std::vector<int16_t> &x = l.data[k]; /* first or second differences */
        for (int i = encoding; encoding && i < l.ns; i++)
            x[i] = (int16_t)(encoding == 1 ? x[i] + x[i - 1] : x[i] + 2 * x[i - 1] - x[i - 2]);
    }
    return s.ok;
}

/* ---------- section 10: lead measurements ---------- */

void build_section10(const Record &r, W &s)
{
    s.u16((int)r.meas.size());
    s.u16(0);
    for (const LeadMeas &m : r.meas) {
        s.u16(m.id);
        s.u16(LM_COUNT * 2);
        for (int k = 0; k < LM_COUNT; k++)
            s.u16(m.v[k]);
    }
}

void parse_section10(const uint8_t *p, size_t n, Record &r)
{
    R s(p, n);
    int nleads = s.u16();
    s.u16();
    std::vector<LeadMeas> meas;
    for (int i = 0; i < nleads && s.ok; i++) {
        LeadMeas m;
        m.id = s.u16();
        int len = s.u16(), k;
        for (k = 0; k < LM_COUNT; k++)
            m.v[k] = (int16_t)(2 * k < len ? s.i16() : SCP_NOT_CALCULATED);
        s.pos += len > LM_COUNT * 2 ? len - LM_COUNT * 2 : 0;
        if (s.ok)
            meas.push_back(m);
    }
    r.meas = meas;
}

/* ---------- record ---------- */

std::vector<uint8_t> section(int id, const std::vector<uint8_t> &data)
{
    W s;
    s.u16(0);
    s.u16(id);
    size_t len = 16 + data.size() + (data.size() & 1);
    s.u32((uint32_t)len);
    s.u8(20);
    s.u8(20);
    s.raw(id == 0 ? "SCPECG" : "\0\0\0\0\0\0", 6);
    s.raw(data.data(), data.size());
    if (data.size() & 1)
        s.u8(0);
    uint16_t crc = crc_ccitt(s.b.data() + 2, s.b.size() - 2);
    s.b[0] = crc & 0xFF;
    s.b[1] = crc >> 8;
    return s.b;
}

std::vector<uint8_t> encode(const Record &r)
{
    W s1, s7, s8;
    build_section1(r, s1);
    bool has7 = build_section7(r, s7), has8 = build_section8(r, s8);
    /* every value the standard fields do not give back exactly goes into a manufacturer tag */
    Record back;
    parse_section1(s1.b.data(), s1.b.size(), back);
    if (has7)
        parse_section7(s7.b.data(), s7.b.size(), back);
    if (has8)
        parse_section8(s8.b.data(), s8.b.size(), back);
    for (const auto &kv : r.tags) {
        const Entry *e = find(back, kv.first);
        if (!e || !(*e == kv.second))
            custom_tag(s1, kv.first, kv.second);
    }
    s1.u8(255);
    s1.u16(0);

    std::map<int, std::vector<uint8_t>> secs;
    secs[1] = section(1, s1.b);
    const Leads &def = r.rhy.ids.empty() ? r.avg : r.rhy;
    if (!def.ids.empty()) {
        W s3;
        build_section3(def, s3);
        secs[3] = section(3, s3.b);
    }
    if (!r.avg.ids.empty() && r.avg.ns > 0) {
        W s5;
        build_samples(r.avg, def.ids, s5);
        secs[5] = section(5, s5.b);
    }
    if (!r.rhy.ids.empty() && r.rhy.ns > 0) {
        W s6;
        build_samples(r.rhy, def.ids, s6);
        secs[6] = section(6, s6.b);
    }
    if (has7)
        secs[7] = section(7, s7.b);
    if (has8)
        secs[8] = section(8, s8.b);
    if (!r.meas.empty()) {
        W s10;
        build_section10(r, s10);
        secs[10] = section(10, s10.b);
    }

    const size_t sec0_len = 16 + 12 * 10;
    W p0;
    size_t pos = 6 + sec0_len;
    for (int id = 0; id < 12; id++) {
        p0.u16(id);
        if (id == 0) {
            p0.u32((uint32_t)sec0_len);
            p0.u32(7);
        } else if (secs.count(id)) {
            p0.u32((uint32_t)secs[id].size());
            p0.u32((uint32_t)pos + 1);
            pos += secs[id].size();
        } else {
            p0.u32(0);
            p0.u32(0);
        }
    }
    W out;
    out.u16(0);
    out.u32(0);
    std::vector<uint8_t> s0 = section(0, p0.b);
    out.raw(s0.data(), s0.size());
    for (auto &kv : secs)
        out.raw(kv.second.data(), kv.second.size());
    uint32_t total = (uint32_t)out.b.size();
    for (int i = 0; i < 4; i++)
        out.b[2 + i] = (total >> (8 * i)) & 0xFF;
    uint16_t crc = crc_ccitt(out.b.data() + 2, total - 2);
    out.b[0] = crc & 0xFF;
    out.b[1] = crc >> 8;
    return out.b;
}

Record *decode(const uint8_t *p, size_t size, bool check_crc)
{
    if (!p || size < 6 + 16)
        return nullptr;
    R hdr(p, size);
    int crc = hdr.u16();
    size_t len = hdr.u32();
    if (len < 6 + 16 || len > size)
        return nullptr;
    if (check_crc && crc != crc_ccitt(p + 2, len - 2))
        return nullptr;
    struct Span { size_t off, len; };
    std::map<int, Span> secs;
    R s0(p + 6, len - 6);
    s0.u16();
    if (s0.u16() != 0)
        return nullptr;
    size_t s0len = s0.u32();
    if (s0len < 16 || 6 + s0len > len)
        return nullptr;
    for (R ptr(p + 6 + 16, s0len - 16); ptr.pos + 10 <= ptr.n;) {
        int id = ptr.u16();
        size_t slen = ptr.u32(), idx = ptr.u32();
        if (slen == 0 || idx == 0)
            continue;
        if (slen < 16 || idx - 1 + slen > len)
            return nullptr;
        R sh(p + idx - 1, slen);
        int scrc = sh.u16();
        if (sh.u16() != id)
            return nullptr;
        if (check_crc && scrc != crc_ccitt(p + idx + 1, slen - 2))
            return nullptr;
        secs[id] = {idx - 1 + 16, slen - 16};
    }
    if (!secs.count(1))
        return nullptr;
    Record *r = new Record();
    auto data = [&](int id) { return p + secs[id].off; };
    parse_section1(data(1), secs[1].len, *r);
    std::vector<int> ids;
    if (secs.count(3)) {
        R s3(data(3), secs[3].len);
        int n = s3.u8();
        s3.u8();
        for (int i = 0; i < n && s3.ok; i++) {
            s3.u32();
            s3.u32();
            int id = s3.u8();
            if (s3.ok)
                ids.push_back(id);
        }
    }
    if (!secs.count(2)) {
        if (secs.count(6) && !parse_samples(data(6), secs[6].len, ids, r->rhy))
            r->rhy = Leads();
        if (secs.count(5) && !parse_samples(data(5), secs[5].len, ids, r->avg))
            r->avg = Leads();
    }
    if (secs.count(7))
        parse_section7(data(7), secs[7].len, *r);
    if (secs.count(8))
        parse_section8(data(8), secs[8].len, *r);
    if (secs.count(10))
        parse_section10(data(10), secs[10].len, *r);
    /* the manufacturer tags of section 1 carry the exact values, over those of sections 7 and 8 */
    Record custom;
    parse_section1(data(1), secs[1].len, custom);
    for (auto &kv : custom.tags)
        r->tags[kv.first] = kv.second;
    return r;
}

/* ---------- lead sets ---------- */

void init_set(const Leads &l, LeadSetRAW *ls)
{
    if (!ls)
        return;
    memset(ls, 0, sizeof(*ls));
    if (l.ids.empty() || l.ns == 0)
        return;
    ls->LeadsCount = (int)l.ids.size();
    ls->SamplesCount = l.ns;
    ls->SamplesDuration_us = l.period;
    ls->SamplesLSB_nV = l.lsb;
    for (size_t i = 0; i < l.ids.size() && i < 16; i++)
        ls->raw[i].LeadID = l.ids[i];
}

void get_set(const Leads &l, const LeadSetRAW *ls)
{
    if (!ls)
        return;
    for (int i = 0; i < ls->LeadsCount && i < (int)l.ids.size() && i < 16; i++) {
        if (!ls->raw[i].LeadData)
            continue;
        int n = ls->SamplesCount < l.ns ? ls->SamplesCount : l.ns;
        memcpy(ls->raw[i].LeadData, l.data[i].data(), n * sizeof(int16_t));
    }
}

Leads from_raw(const LeadSetRAW *ls)
{
    Leads l;
    if (!ls || ls->LeadsCount <= 0 || ls->SamplesCount <= 0)
        return l;
    int n = ls->LeadsCount < 16 ? ls->LeadsCount : 16;
    l.ns = ls->SamplesCount;
    l.period = ls->SamplesDuration_us;
    l.lsb = ls->SamplesLSB_nV;
    for (int i = 0; i < n; i++) {
        l.ids.push_back(ls->raw[i].LeadID);
        std::vector<int16_t> d(l.ns, 0);
        if (ls->raw[i].LeadData)
            memcpy(d.data(), ls->raw[i].LeadData, l.ns * sizeof(int16_t));
        l.data.push_back(d);
    }
    return l;
}

/* ---------- measurements ---------- */

bool valid(int v) { return v != SCP_NOT_CALCULATED && v != SCP_REJECTION_ERR && v != SCP_WAVE_NOT_FOUND; }

/* a fiducial in ms from the start of the median beat: the manual value when there is one */
int fiducial(const Record &r, int tag, int man_tag, int *manual)
{
    if (const Entry *e = find(r, man_tag, K_INT)) {
        *manual = 1;
        return e->v1;
    }
    return ival(r, tag, SCP_NOT_CALCULATED);
}

int interval(void *h, int from_tag, int from_man, int to_tag, int to_man, int *manual_edit)
{
    int manual = 0, dummy;
    if (!manual_edit)
        manual_edit = &dummy;
    *manual_edit = 0;
    if (!h)
        return SCP_NOT_CALCULATED;
    int a = fiducial(*rec(h), from_tag, from_man, &manual), b = fiducial(*rec(h), to_tag, to_man, &manual);
    *manual_edit = manual;
    if (!valid(a))
        return a;
    if (!valid(b))
        return b;
    return b - a;
}

int rr_ms(const Record &r, int *manual)
{
    return fiducial(r, TAG_RR_INTERVAL, TAG_MAN_RR, manual);
}

enum Qtc { BAZETT, FRIDERICIA, HODGES };

int qtc(void *h, Qtc kind, int *manual_edit)
{
    int manual = 0, qt = SCPGetQTInterval(h, &manual), dummy;
    if (!manual_edit)
        manual_edit = &dummy;
    *manual_edit = 0;
    if (!h)
        return SCP_NOT_CALCULATED;
    const Record &r = *rec(h);
    int stored = kind == BAZETT ? ival(r, TAG_QTCBAZETT, SCP_NOT_CALCULATED)
                 : kind == FRIDERICIA ? ival(r, TAG_QTCFRIDERICIA, SCP_NOT_CALCULATED)
                 : (ival(r, TAG_QTC_FORMULA, 0) == 2 ? ival(r, TAG_QTC, SCP_NOT_CALCULATED) : SCP_NOT_CALCULATED);
    if (valid(stored))
        return stored;
    int rr = rr_ms(r, &manual);
    *manual_edit = manual;
    if (!valid(qt))
        return qt;
    if (!valid(rr) || rr <= 0)
        return SCP_NOT_CALCULATED;
    double s = rr / 1000.0;
    if (kind == BAZETT)
        return (int)lround(qt / sqrt(s));
    if (kind == FRIDERICIA)
        return (int)lround(qt / cbrt(s));
    return (int)lround(qt + 1.75 * (60.0 / s - 60.0));
}

const LeadMeas *meas_of(const Record &r, int lead_id)
{
    for (const LeadMeas &m : r.meas)
        if (m.id == lead_id)
            return &m;
    return nullptr;
}

int days_from_civil(int y, int m, int d)
{
    y -= m <= 2;
    int era = (y >= 0 ? y : y - 399) / 400, yoe = y - era * 400;
    int doy = (153 * (m + (m > 2 ? -3 : 9)) + 2) / 5 + d - 1;
    return era * 146097 + yoe * 365 + yoe / 4 - yoe / 100 + doy;
}

} // namespace

/* ================= exports ================= */

extern "C" {

void SCPFreeHandle(void *h) { delete rec(h); }

char *GetReleaseVersion(void) { return strdup("SCP2000 stand-in 1.0 (SCP-ECG 2.0)"); }

void *SCPDecode(const uint8_t *scp_record, int size, int enforce_CRC)
{
    return size > 0 ? decode(scp_record, (size_t)size, enforce_CRC != 0) : nullptr;
}

int SCPEncode(void *h, uint8_t *outbuf, int outbuff_size)
{
    if (!h)
        return 0;
    std::vector<uint8_t> b = encode(*rec(h));
    if (!outbuf || outbuff_size < (int)b.size())
        return -(int)b.size();
    memcpy(outbuf, b.data(), b.size());
    return (int)b.size();
}

void *SCPCreateRecord(int) { return new Record(); }

void *SCPCloneRecord(void *h) { return h ? new Record(*rec(h)) : nullptr; }

int SCPPutBuffer(void *h, int nCode, const uint8_t *buffer, int nLen)
{
    if (!h || nLen < 0 || (!buffer && nLen > 0))
        return 0;
    put_str(*rec(h), nCode, K_BUF, std::string((const char *)buffer, (size_t)nLen));
    return 1;
}

int SCPGetBuffer(void *h, int nCode, uint8_t *buffer, int nLen)
{
    const Entry *e = h ? find(*rec(h), nCode) : nullptr;
    if (!e || e->kind == K_INT || !buffer || nLen <= 0)
        return 0;
    int n = (int)e->data.size() < nLen ? (int)e->data.size() : nLen;
    memcpy(buffer, e->data.data(), n);
    return n;
}

int SCPPutText(void *h, int nCode, const wchar_t *text)
{
    if (!h || !text)
        return 0;
    put_str(*rec(h), nCode, K_TEXT, utf8_from_wide(text));
    return 1;
}

int SCPGetText(void *h, int nCode, wchar_t *text, int nLen)
{
    const Entry *e = h ? find(*rec(h), nCode) : nullptr;
    if (!e || e->kind == K_BUF || !text || nLen <= 0)
        return 0;
    std::wstring w = wide_from_utf8(e->kind == K_INT ? std::to_string(e->v1) : e->data);
    size_t n = w.size() < (size_t)nLen - 1 ? w.size() : (size_t)nLen - 1;
    wmemcpy(text, w.data(), n);
    text[n] = 0;
    return (int)n + 1;
}

void SCPRecodeText(void *h, int charCoding)
{
    if (h)
        rec(h)->charset = charCoding;
}

int SCPPutInteger(void *h, int nCode, int nValue1, int nValue2)
{
    if (!h)
        return 0;
    put_int(*rec(h), nCode, nValue1, nValue2);
    return 1;
}

int SCPGetInteger(void *h, int nCode, int *pnValue1, int *pnValue2)
{
    const Entry *e = h ? find(*rec(h), nCode) : nullptr;
    /* an absent value is -1, or the "not calculated" code of the section-7 measurements */
    int v1 = -1, v2 = 0, ret = 0;
    for (int t : S7_TAGS)
        if (t == nCode && t != TAG_QRS_TYPES && t != TAG_QTC_FORMULA)
            v1 = t >= TAG_PAXIS ? SCP_AXIS_UNDEFINED : SCP_NOT_CALCULATED;
    if (e && e->kind == K_INT) {
        v1 = e->v1;
        v2 = e->v2;
        ret = 1;
    } else if (e && e->kind == K_TEXT) {
        v1 = atoi(e->data.c_str());
        ret = 1;
    }
    if (pnValue1)
        *pnValue1 = v1;
    if (pnValue2)
        *pnValue2 = v2;
    return ret;
}

int SCPGetLeadMeas(void *h, int type, int lead_num, int16_t *pnValue)
{
    if (pnValue)
        *pnValue = SCP_NOT_CALCULATED;
    if (!h || lead_num < 0 || lead_num >= (int)rec(h)->meas.size())
        return 0;
    const LeadMeas &m = rec(h)->meas[lead_num];
    int v = SCP_NOT_CALCULATED;
    if (type >= 0 && type <= 28)
        v = m.v[type];
    else if (type == LM_STRR16 || type == LM_STRR8)
        v = m.v[type - 3];
    else if (type == LM_LEADID)
        v = m.id;
    else if (type == LM_RECORDLENGTH)
        v = LM_COUNT * 2;
    if (pnValue)
        *pnValue = (int16_t)v;
    return 1;
}

int SCPPutQRSDatHd(void *h, int nQRSTypes, int nRRInterval, int nPPInterval)
{
    if (!h)
        return 0;
    put_int(*rec(h), TAG_QRS_TYPES, nQRSTypes, 0);
    put_int(*rec(h), TAG_RR_INTERVAL, nRRInterval, 0);
    put_int(*rec(h), TAG_PP_INTERVAL, nPPInterval, 0);
    return 1;
}

int SCPPutQRSDat(void *h, int nPon, int nPoff, int nQRSon, int nQRSoff, int nToff, int nPAxis, int nRAxis, int nTAxis)
{
    if (!h)
        return 0;
    int v[] = {nPon, nPoff, nQRSon, nQRSoff, nToff, nPAxis, nRAxis, nTAxis};
    for (int i = 0; i < 8; i++)
        put_int(*rec(h), TAG_PON + i, v[i], 0);
    return 1;
}

void SCPPutLeadMeasHd(void *h, int nLeads)
{
    if (!h || nLeads < 0)
        return;
    Record &r = *rec(h);
    r.meas.assign(nLeads, LeadMeas());
    for (int i = 0; i < nLeads; i++) {
        r.meas[i].id = i < (int)r.rhy.ids.size() ? r.rhy.ids[i] : 0;
        for (int k = 0; k < LM_COUNT; k++)
            r.meas[i].v[k] = SCP_NOT_CALCULATED;
    }
}

int SCPPutLeadMeas(void *h, int type, int lead_num, int nValue)
{
    if (!h || lead_num < 0 || lead_num >= (int)rec(h)->meas.size())
        return 0;
    LeadMeas &m = rec(h)->meas[lead_num];
    if (type >= 0 && type <= 28)
        m.v[type] = (int16_t)nValue;
    else if (type == LM_STRR16 || type == LM_STRR8)
        m.v[type - 3] = (int16_t)nValue;
    else if (type == LM_LEADID)
        m.id = nValue;
    else
        return 0;
    return 1;
}

void SCPPutECG(void *h, const LeadSetRAW *rhy, const LeadSetRAW *avg)
{
    if (!h)
        return;
    rec(h)->rhy = from_raw(rhy);
    rec(h)->avg = from_raw(avg);
}

int SCPUtilsCalcAge(int y, int m, int d, int ry, int rm, int rd)
{
    int days = days_from_civil(ry, rm, rd) - days_from_civil(y, m, d);
    if (days < 0)
        return 0;
    int before = (rm < m || (rm == m && rd < d)) ? 1 : 0;
    int years = ry - y - before;
    if (years >= 1)
        return (years << 4) | 1;
    int months = (ry - y) * 12 + rm - m - (rd < d ? 1 : 0);
    if (months >= 1)
        return (months << 4) | 2;
    if (days >= 7)
        return ((days / 7) << 4) | 3;
    return (days << 4) | 4;
}

void SCPInitAVGLeadsSet(void *h, LeadSetRAW *ls)
{
    static const Leads none;
    init_set(h ? rec(h)->avg : none, ls);
}

void SCPGetAVGComplexes(void *h, const LeadSetRAW *ls)
{
    if (h)
        get_set(rec(h)->avg, ls);
}

void SCPInitRhyLeadsSet(void *h, LeadSetRAW *ls)
{
    static const Leads none;
    init_set(h ? rec(h)->rhy : none, ls);
}

void SCPGetRhythm(void *h, const LeadSetRAW *ls)
{
    if (h)
        get_set(rec(h)->rhy, ls);
}

/* X, Y, Z from I, II, V1-V6 by the Kors regression matrix */
int SCPDeriveXYZ(const LeadSetRAW *in, LeadSetRAW *out)
{
    static const double K[3][8] = {{0.38, -0.07, -0.13, 0.05, -0.01, 0.14, 0.06, 0.54},
                                   {-0.07, 0.93, 0.06, -0.02, -0.05, 0.06, -0.17, 0.13},
                                   {0.11, -0.23, -0.43, -0.06, -0.14, -0.20, -0.11, 0.31}};
    static const int IDS[8] = {1, 2, 3, 4, 5, 6, 7, 8}; /* I, II, V1..V6 */
    if (!in || !out)
        return 0;
    const int16_t *src[8];
    for (int k = 0; k < 8; k++) {
        src[k] = nullptr;
        for (int i = 0; i < in->LeadsCount && i < 16; i++)
            if (in->raw[i].LeadID == IDS[k])
                src[k] = in->raw[i].LeadData;
        if (!src[k])
            return 0;
    }
    for (int j = 0; j < 3; j++)
        if (!out->raw[j].LeadData)
            return 0;
    int n = in->SamplesCount < out->SamplesCount ? in->SamplesCount : out->SamplesCount;
    for (int j = 0; j < 3; j++) {
        out->raw[j].LeadID = 16 + j;
        for (int i = 0; i < n; i++) {
            double v = 0;
            for (int k = 0; k < 8; k++)
                v += K[j][k] * src[k][i];
            out->raw[j].LeadData[i] = (int16_t)lround(v);
        }
    }
    out->LeadsCount = 3;
    out->SamplesCount = n;
    out->SamplesDuration_us = in->SamplesDuration_us;
    out->SamplesLSB_nV = in->SamplesLSB_nV;
    return 3;
}

int SCPGetPDuration(void *h, int *m) { return interval(h, TAG_PON, TAG_MAN_PON, TAG_POFS, TAG_MAN_POFS, m); }
int SCPGetPRInterval(void *h, int *m) { return interval(h, TAG_PON, TAG_MAN_PON, TAG_QRSON, TAG_MAN_QRSON, m); }
int SCPGetQRSDuration(void *h, int *m) { return interval(h, TAG_QRSON, TAG_MAN_QRSON, TAG_QRSOFS, TAG_MAN_QRSOFS, m); }
int SCPGetQTInterval(void *h, int *m) { return interval(h, TAG_QRSON, TAG_MAN_QRSON, TAG_TOFS, TAG_MAN_TOFS, m); }
int SCPGetQTCHodges(void *h, int *m) { return qtc(h, HODGES, m); }
int SCPGetQTCBazett(void *h, int *m) { return qtc(h, BAZETT, m); }
int SCPGetQTCFredericia(void *h, int *m) { return qtc(h, FRIDERICIA, m); }

int SCPGetRRInterval(void *h, int *manual_edit)
{
    int manual = 0, v = h ? rr_ms(*rec(h), &manual) : SCP_NOT_CALCULATED;
    if (manual_edit)
        *manual_edit = manual;
    return v;
}

void SCPGetSokolowLyonParams(void *h, int *absSV1_uV, int *absRV56_uV, int *SLI_uV)
{
    int sv1 = SCP_NOT_CALCULATED, rv = SCP_NOT_CALCULATED, sli = SCP_NOT_CALCULATED;
    if (h) {
        const Record &r = *rec(h);
        const LeadMeas *v1 = meas_of(r, 3), *v5 = meas_of(r, 7), *v6 = meas_of(r, 8);
        if (v1 && valid(v1->v[11])) /* the S wave of V1, or its QS wave when there is no R */
            sv1 = v1->v[10] == 0 && valid(v1->v[9]) ? std::max(abs(v1->v[9]), abs(v1->v[11])) : abs(v1->v[11]);
        for (const LeadMeas *m : {v5, v6})
            if (m && valid(m->v[10]) && (!valid(rv) || abs(m->v[10]) > rv))
                rv = abs(m->v[10]);
        sv1 = ival(r, TAG_ABS_SV1, sv1);
        rv = ival(r, TAG_MAX_ABS_RV5_RV6, rv);
        sli = ival(r, TAG_SOKOLOWLYON_INDEX, valid(sv1) && valid(rv) ? sv1 + rv : SCP_NOT_CALCULATED);
    }
    if (absSV1_uV)
        *absSV1_uV = sv1;
    if (absRV56_uV)
        *absRV56_uV = rv;
    if (SLI_uV)
        *SLI_uV = sli;
}

void SCPGetFiducial(void *h, FiducialPointsRAW *fp)
{
    if (!fp)
        return;
    memset(fp, 0, sizeof(*fp));
    if (!h)
        return;
    const Record &r = *rec(h);
    int16_t *v[5][2] = {{&fp->Pons, &fp->PonsF}, {&fp->Poff, &fp->PoffF}, {&fp->Qons, &fp->QonsF},
                        {&fp->Qoff, &fp->QoffF}, {&fp->Toff, &fp->ToffF}};
    for (int i = 0; i < 5; i++) {
        int manual = 0, x = fiducial(r, TAG_PON + i, TAG_MAN_PON + i, &manual);
        *v[i][0] = (int16_t)x;
        *v[i][1] = (int16_t)((valid(x) ? 0 : 1) | (manual ? 2 : 0));
    }
    int fid = ival(r, TAG_AVG_FID_SAMPLE, 0);
    fp->RPeak = (int16_t)(fid > 0 ? (fid - 1) * (long)r.avg.period / 1000 : 0);
}

void SCPUpdateFiducial(void *h, const FiducialPointsRAW *fp)
{
    if (!h || !fp)
        return;
    const int16_t v[5][2] = {{fp->Pons, fp->PonsF}, {fp->Poff, fp->PoffF}, {fp->Qons, fp->QonsF},
                             {fp->Qoff, fp->QoffF}, {fp->Toff, fp->ToffF}};
    for (int i = 0; i < 5; i++)
        if (v[i][1] & 2)
            put_int(*rec(h), TAG_MAN_PON + i, v[i][0], 0);
}

void SCPGetFilterInfo(void *h, int *baseline, int *ac, int *bandwidth, int *artifact)
{
    int b = 0, a = 0, bw = 0, art = 0;
    if (h) {
        const Record &r = *rec(h);
        b = ival(r, TAG_BASELINE_FILTER, 0);
        int mains = ival(r, TAG_ACQDEV_AC_MAINS, 0);
        a = mains == 1 ? 50 : mains == 2 ? 60 : 0;
        const Entry *lp = find(r, TAG_LOWPASS_FILTER, K_INT);
        const Entry *map = find(r, TAG_FILTER_MAP, K_INT);
        bw = lp ? lp->v1 : 0;
        art = map ? ((map->v1 & 4) ? 1 : 0) : (lp && lp->v2 ? 1 : 0);
    }
    if (baseline)
        *baseline = b;
    if (ac)
        *ac = a;
    if (bandwidth)
        *bandwidth = bw;
    if (artifact)
        *artifact = art;
}

void SCPPutSpikesList(void *h, int nspikes, const uint16_t *time_ms, const int16_t *ampl_uV, const uint16_t *width_us, const uint8_t *)
{
    if (!h || nspikes < 0 || (nspikes > 0 && !time_ms))
        return;
    std::vector<Spike> s(nspikes);
    for (int i = 0; i < nspikes; i++)
        s[i] = {time_ms[i], (int16_t)(ampl_uV ? ampl_uV[i] : 0), (uint16_t)(width_us ? width_us[i] : 0)};
    rec(h)->spikes = s;
}

int SCPGetSpikesCount(void *h) { return h ? (int)rec(h)->spikes.size() : -1; }

void SCPGetSpikesTime(void *h, uint16_t *out)
{
    if (h && out)
        for (size_t i = 0; i < rec(h)->spikes.size(); i++)
            out[i] = rec(h)->spikes[i].time;
}

void SCPGetSpikesWidth(void *h, uint16_t *out)
{
    if (h && out)
        for (size_t i = 0; i < rec(h)->spikes.size(); i++)
            out[i] = rec(h)->spikes[i].width;
}

} // extern "C"
