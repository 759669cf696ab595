// QAVISwin32: the 2-D correlation of a screen rectangle (Correlation): the newest frame against the
// one n - 1 samples before it, or against itself.
#include "qaviswin32.h"
#include <algorithm>
#include <cmath>
#include <deque>

struct CCorrelation
{
    CCorrelation(int cx, int cy, int n) : cx(cx), cy(cy), n(n), rows(cx), columns(cy) {}
    std::vector<cplx> Transform(const std::vector<float> &frame, const std::vector<double> &wx,
                                const std::vector<double> &wy);
    int cx, cy, n;
    Dft rows, columns;
    std::deque<std::vector<float>> frames; // values (NaN: none), oldest first
    std::vector<float> result;             // the last result, empty before the first
};

// The 2-D DFT of the frame less its mean, through the window; pixels without a value count as 0.
std::vector<cplx> CCorrelation::Transform(const std::vector<float> &frame, const std::vector<double> &wx,
                                          const std::vector<double> &wy)
{
    double mean = 0;
    int count = 0;
    for (float v : frame)
        if (!std::isnan(v)) {
            mean += v;
            count++;
        }
    mean = count ? mean / count : 0;
    std::vector<cplx> f(frame.size());
    for (int y = 0; y < cy; y++) {
        for (int x = 0; x < cx; x++) {
            float v = frame[size_t(y) * cx + x];
            f[size_t(y) * cx + x] = std::isnan(v) ? 0 : (v - mean) * wx[x] * wy[y];
        }
        rows(&f[size_t(y) * cx]);
    }
    for (int x = 0; x < cx; x++)
        columns(&f[x], cx);
    return f;
}

QAPI void *CreateCCorrelation(int32_t cx, int32_t cy, int32_t n)
{
    return new CCorrelation(cx, cy, n);
}

QAPI void DisposeCCorrelation(void *p)
{
    delete static_cast<CCorrelation *>(p);
}

// Butterworth gain of the FilterType at rho (1 = Nyquist).
static double Gain(int type, int order, double cutoff1, double cutoff2, double rho)
{
    auto low = [&](double cutoff) { return 1 / std::sqrt(1 + std::pow(rho / cutoff, 2 * order)); };
    auto high = [&](double cutoff) { return rho > 0 ? 1 / std::sqrt(1 + std::pow(cutoff / rho, 2 * order)) : 0; };
    return type == 1 ? low(cutoff1) : type == 2 ? high(cutoff1) * low(cutoff2) : type == 3 ? high(cutoff2) : 1;
}

QAPI void *CCorrelationCalculate(void *ptr, int32_t l, int32_t t, int32_t mode, BOOL32 advance, BOOL32 source,
                                 BOOL32 autoscale, float amplifier, int32_t apfunc, int32_t filterType, int32_t order,
                                 double cutoff1, double cutoff2, int32_t *xmax, int32_t *ymax)
{
    CCorrelation &s = *static_cast<CCorrelation *>(ptr);
    int cx = s.cx, cy = s.cy, size = cx * cy;
    std::vector<uint32_t> screen = Capture(l, t, cx, cy);
    std::vector<float> frame(size);
    for (int i = 0; i < size; i++)
        if (!Value(screen[i], frame[i]))
            frame[i] = NAN;
    if (!advance && !s.frames.empty())
        s.frames.back().swap(frame);
    else
        s.frames.push_back(frame);
    while (int(s.frames.size()) > s.n)
        s.frames.pop_front();

    std::vector<double> wx = Apodization(apfunc, cx), wy = Apodization(apfunc, cy);
    std::vector<cplx> fb = s.Transform(s.frames.back(), wx, wy);
    std::vector<cplx> fa = mode == 0 ? s.Transform(s.frames.front(), wx, wy) : fb;
    double sa = 0, sb = 0;
    for (int ky = 0; ky < cy; ky++)
        for (int kx = 0; kx < cx; kx++) {
            double fx = double(kx <= cx / 2 ? kx : kx - cx) / cx, fy = double(ky <= cy / 2 ? ky : ky - cy) / cy;
            double h = Gain(filterType, order, cutoff1, cutoff2, 2 * std::sqrt(fx * fx + fy * fy));
            cplx &a = fa[size_t(ky) * cx + kx], &b = fb[size_t(ky) * cx + kx];
            sa += std::norm(a) * h;
            sb += std::norm(b) * h;
            b = std::conj(a) * b * h;
        }
    for (int ky = 0; ky < cy; ky++)
        s.rows.Inverse(&fb[size_t(ky) * cx]);
    for (int kx = 0; kx < cx; kx++)
        s.columns.Inverse(&fb[kx], cx);
    // Pixel (cx/2 + sx, cy/2 + sy) holds the shift (sx, sy).
    s.result.resize(size);
    double norm = size / std::sqrt(sa * sb), largest = 0;
    float best = NAN;
    for (int y = 0; y < cy; y++)
        for (int x = 0; x < cx; x++) {
            float &v = s.result[size_t(y) * cx + x];
            v = fb[size_t((y - cy / 2 + cy) % cy) * cx + (x - cx / 2 + cx) % cx].real() * norm;
            if (std::isnan(best) || v > best) {
                best = v;
                *xmax = x;
                *ymax = y;
            }
            largest = std::max(largest, double(std::fabs(v)));
        }

    std::vector<uint32_t> pixels(size);
    double m = autoscale && largest > 0 ? largest : 1;
    for (int i = 0; i < size; i++)
        pixels[i] = PaletteColour(1, source ? (s.frames.back()[i] - Low()) / (High() - Low())
                                            : (128 + 127 * amplifier * s.result[i] / m) / 255);
    return MakeBitmap(cx, cy, pixels);
}

QAPI float CCorrelationGetResult(void *ptr, int32_t x, int32_t y)
{
    CCorrelation &s = *static_cast<CCorrelation *>(ptr);
    return !s.result.empty() && x >= 0 && x < s.cx && y >= 0 && y < s.cy ? s.result[size_t(y) * s.cx + x] : NAN;
}
