// QAVISwin32: the 2-D spectrum of a screen rectangle (Spectrum2d) and the two curves taken from
// it, ISC (amplitude by direction) and IFC (amplitude by ring).
#include "qaviswin32.h"
#include <algorithm>
#include <cmath>

// The cx x cy pixels are zero-padded to w x h; zero frequency lies at (w/2, h/2), y grows
// downwards as on the screen.
struct CSpectrum2d
{
    CSpectrum2d(int cx, int cy, int w, int h)
        : cx(cx), cy(cy), w(w), h(h), rows(w), columns(h), f(size_t(w) * h), amplitude(f.size()), result(f.size()), phase(f.size()) {}
    int cx, cy, w, h;
    Dft rows, columns;
    std::vector<cplx> f;
    std::vector<float> amplitude, result, phase; // linear amplitude, displayed value, phase
    bool calculated = false, scaled = false;
    float scale = 0;
};

QAPI void *CreateCSpectrum2d(int32_t cx, int32_t cy, int32_t spw, int32_t sph, int32_t mode)
{
    return new CSpectrum2d(cx, cy, spw, sph);
}

QAPI void DisposeCSpectrum2d(void *p)
{
    delete static_cast<CSpectrum2d *>(p);
}

// Captures the rectangle at (l, t), fills stats and hist from its values and computes the
// spectrum. Returns the spectrum picture (plot 1), the source picture (plot 2) or NULL (plot 0).
QAPI void *CSpectrum2dCalculate(void *ptr, int32_t l, int32_t t, float amplifier, BOOL32 autoAdjust,
                                int32_t apfunc, int32_t plot, BOOL32 log, int32_t palette, float *stats, int32_t *hist)
{
    CSpectrum2d &s = *static_cast<CSpectrum2d *>(ptr);
    std::vector<uint32_t> screen = Capture(l, t, s.cx, s.cy);
    std::vector<float> v(screen.size()), valid;
    std::vector<char> ok(screen.size());
    double mean = 0;
    for (size_t i = 0; i < screen.size(); i++)
        if ((ok[i] = Value(screen[i], v[i]))) {
            valid.push_back(v[i]);
            mean += v[i];
        }
    Statistics(valid, stats, hist);
    mean = valid.empty() ? 0 : mean / valid.size();

    std::vector<double> wx = Apodization(apfunc, s.cx), wy = Apodization(apfunc, s.cy);
    std::fill(s.f.begin(), s.f.end(), 0);
    for (int y = 0; y < s.cy; y++) {
        for (int x = 0; x < s.cx; x++)
            if (ok[y * s.cx + x])
                s.f[size_t(y) * s.w + x] = (v[y * s.cx + x] - mean) * wx[x] * wy[y];
        s.rows(&s.f[size_t(y) * s.w]);
    }
    for (int x = 0; x < s.w; x++)
        s.columns(&s.f[x], s.w);
    for (int iy = 0; iy < s.h; iy++)
        for (int ix = 0; ix < s.w; ix++) {
            cplx c = s.f[size_t((iy + s.h - s.h / 2) % s.h) * s.w + (ix + s.w - s.w / 2) % s.w];
            size_t i = size_t(iy) * s.w + ix;
            bool dc = ix == s.w / 2 && iy == s.h / 2; // the mean is taken out
            s.amplitude[i] = dc ? 0 : std::abs(c) / (double(s.cx) * s.cy);
            s.phase[i] = dc ? 0 : std::arg(c);
            s.result[i] = log ? 10 * std::log10(std::max(s.amplitude[i], 1e-10f)) : s.amplitude[i];
        }
    s.calculated = true;
    if (autoAdjust || !s.scaled) {
        s.scale = *std::max_element(s.result.begin(), s.result.end());
        s.scaled = true;
    }

    std::vector<uint32_t> pixels;
    if (plot == 1) { // linear: 0..scale, log: the 50 dB below scale
        for (float x : s.result)
            pixels.push_back(PaletteColour(palette, log ? (x + 10 * std::log10(amplifier) - s.scale + 50) / 50
                                                        : s.scale > 0 ? amplifier * x / s.scale : 0));
        return MakeBitmap(s.w, s.h, pixels);
    }
    if (plot == 2) {
        for (float x : v)
            pixels.push_back(PaletteColour(palette, (x - Low()) / (High() - Low())));
        return MakeBitmap(s.cx, s.cy, pixels);
    }
    return nullptr;
}

QAPI float CSpectrum2dGetResult(void *ptr, int32_t ix, int32_t iy)
{
    CSpectrum2d &s = *static_cast<CSpectrum2d *>(ptr);
    return s.calculated && ix >= 0 && ix < s.w && iy >= 0 && iy < s.h ? s.result[size_t(iy) * s.w + ix] : NAN;
}

// Phase in radians, the origin at the top left of the rectangle.
QAPI double CSpectrum2dGetPhase(void *ptr, int32_t ix, int32_t iy)
{
    CSpectrum2d &s = *static_cast<CSpectrum2d *>(ptr);
    return ix >= 0 && ix < s.w && iy >= 0 && iy < s.h ? s.phase[size_t(iy) * s.w + ix] : 0;
}

// The maximum of the displayed value over the pixels for which inside(ix, iy) holds; NaN and
// the position left alone when there are none.
template <class Inside> static float Maximum(CSpectrum2d &s, Inside inside, int32_t *xmax, int32_t *ymax)
{
    float best = NAN;
    for (int iy = 0; s.calculated && iy < s.h; iy++)
        for (int ix = 0; ix < s.w; ix++)
            if (inside(ix, iy) && !(s.result[size_t(iy) * s.w + ix] <= best)) {
                best = s.result[size_t(iy) * s.w + ix];
                *xmax = ix;
                *ymax = iy;
            }
    return best;
}

// Right and bottom are exclusive.
QAPI float CSpectrum2dRectMaximum(void *ptr, int32_t ix1, int32_t iy1, int32_t ix2, int32_t iy2,
                                  int32_t *xmax, int32_t *ymax)
{
    return Maximum(*static_cast<CSpectrum2d *>(ptr),
                   [=](int ix, int iy) { return ix >= ix1 && ix < ix2 && iy >= iy1 && iy < iy2; }, xmax, ymax);
}

// The ring innerR..outerR of CenteredRing: the radius is (int)sqrt(dx^2 + (dy*w/h)^2).
QAPI float CSpectrum2dRingMaximum(void *ptr, int32_t outerR, int32_t innerR, int32_t *xmax, int32_t *ymax)
{
    CSpectrum2d &s = *static_cast<CSpectrum2d *>(ptr);
    double ratio = double(s.h) / s.w;
    return Maximum(s, [&](int ix, int iy) {
        int dx = ix - s.w / 2, dy = iy - s.h / 2;
        int r = int(std::sqrt(dx * dx + dy * dy / ratio / ratio));
        return r >= innerR && r <= outerR;
    }, xmax, ymax);
}

// ISC and IFC sum the linear amplitude over n areas of the spectrum, each pixel mapped in advance
// to its area (or -1). Radii and angles are taken after scaling the spectrum to a square of its
// shorter side; angles run counter-clockwise in degrees, y up, as Spectrum2d.Angle.
struct CAreas
{
    int n;
    std::vector<int> area;
};

template <class AreaOf> static CAreas *Areas(int w, int h, int n, AreaOf areaOf)
{
    CAreas *a = new CAreas{n, {}};
    double side = std::min(w, h);
    for (int iy = 0; iy < h; iy++)
        for (int ix = 0; ix < w; ix++) {
            double x = (ix - w / 2) * side / w, y = (h / 2 - iy) * side / h;
            double angle = std::atan2(y, x) * 180 / M_PI;
            a->area.push_back(x || y ? areaOf(std::hypot(x, y), angle < 0 ? angle + 360 : angle) : -1);
        }
    return a;
}

static void DisposeAreas(void *p)
{
    delete static_cast<CAreas *>(p);
}

static void Sum(void *p, void *spectrum2d, float *output)
{
    const CAreas &a = *static_cast<CAreas *>(p);
    const std::vector<float> &amplitude = static_cast<CSpectrum2d *>(spectrum2d)->amplitude;
    std::fill(output, output + a.n, 0.0f);
    for (size_t i = 0; i < a.area.size(); i++)
        if (a.area[i] >= 0)
            output[a.area[i]] += amplitude[i];
}

typedef struct { int32_t N, radius1, radius2; } IscParam;
typedef struct { int32_t angle1, angle2, N, radius1, radius2; BOOL32 full; } IfcParam;

// Sector i is centred on the direction i*360/N degrees, over the radii radius1..radius2.
QAPI void *CreateCIsc(int32_t cx, int32_t cy, IscParam p)
{
    return Areas(cx, cy, p.N, [=](double r, double angle) {
        return r < p.radius1 || r > p.radius2 ? -1 : int(std::floor(angle * p.N / 360 + 0.5)) % p.N;
    });
}

QAPI void DisposeCIsc(void *p) { DisposeAreas(p); }

QAPI void CIscCalculate(void *p, void *spectrum2d, float *output) { Sum(p, spectrum2d, output); }

// Ring j spans radius1 + j*dR .. radius1 + (j+1)*dR, dR = (radius2 - radius1)/N, within
// angle1 -+ angle2/2 degrees, and also within the opposite window when full.
QAPI void *CreateCIfc(int32_t cx, int32_t cy, IfcParam p)
{
    double dr = double(p.radius2 - p.radius1) / p.N;
    return Areas(cx, cy, p.N, [=](double r, double angle) {
        auto within = [&](double centre) { return std::fabs(std::remainder(angle - centre, 360.0)) <= p.angle2 / 2.0; };
        int ring = dr > 0 ? int(std::floor((r - p.radius1) / dr)) : -1;
        return ring >= 0 && ring < p.N && (within(p.angle1) || (p.full && within(p.angle1 + 180))) ? ring : -1;
    });
}

QAPI void DisposeCIfc(void *p) { DisposeAreas(p); }

QAPI void CIfcCalculate(void *p, void *spectrum2d, float *output) { Sum(p, spectrum2d, output); }
