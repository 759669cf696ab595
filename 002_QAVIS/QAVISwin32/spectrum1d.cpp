// QAVISwin32: the 1-D analyses. CGeneric1d turns a signal of its length into a spectrum; the
// section (CSpectrum1d) takes the signal along a line of the screen, the point (CSpectrum0d) the
// time series of the mean and RMSD of a disk.
#include "qaviswin32.h"
#include <algorithm>
#include <cmath>

typedef struct { void *source, *used; } PairHBitmap;

class CGeneric1d
{
public:
    explicit CGeneric1d(int length) : length(length), dft(length), phase(length), series(length, NAN) {}
    static void Smooth(float *x, int n, const std::vector<float> &mask);
    void Spectrum(std::vector<float> s, float *output, float *maxMin, int left, int right, int n,
                  float *phaseOutput = nullptr);

    int length, mode = 0; // SpectrumMode: Magnitude, LogMagnitude, SquareMagnitude, Phase
    std::vector<float> sourceMask, spectrumMask;
    Dft dft;
    std::vector<double> phase; // of the last spectrum, by output bin
    std::vector<float> series; // the source as sampled last, before smoothing (for the scaleogram)
};

// y[k] = sum of mask[j] * x[k + j - h] over the samples that exist, divided by the sum of their
// weights; an empty mask leaves x as it is.
void CGeneric1d::Smooth(float *x, int n, const std::vector<float> &mask)
{
    int half = int(mask.size()) / 2;
    std::vector<float> y(x, x + n);
    for (int k = 0; k < n && !mask.empty(); k++) {
        double sum = 0, weight = 0;
        for (int j = std::max(0, half - k); j < int(mask.size()) && k + j - half < n; j++) {
            sum += mask[j] * y[k + j - half];
            weight += mask[j];
        }
        x[k] = sum / weight;
    }
}

// The mean taken out, the DFT of the length; output bin i holds frequency i - z (mod length),
// z = length/2 (+1 when odd) as Generic1d.ZeroFrequencyIndex. Amplitude |X|/length, smoothed,
// mapped by the mode, then the bins left..right resampled to n points by a natural cubic spline.
// maxMin gets the largest and smallest output.
void CGeneric1d::Spectrum(std::vector<float> s, float *output, float *maxMin, int left, int right, int n,
                          float *phaseOutput)
{
    int z = length / 2 + length % 2;
    double mean = 0;
    for (float x : s)
        mean += x / length;
    std::vector<cplx> x(s.begin(), s.end());
    for (cplx &c : x)
        c -= mean;
    dft(x.data());
    std::vector<float> f(length);
    for (int i = 0; i < length; i++) {
        cplx c = x[(i - z + length) % length];
        f[i] = std::abs(c) / length;
        phase[i] = std::arg(c);
    }
    Smooth(f.data(), length, spectrumMask);
    for (int i = 0; i < length; i++)
        f[i] = mode == 1 ? 10 * std::log10(std::max(f[i], 1e-10f))
             : mode == 2 ? f[i] * f[i]
             : mode == 3 ? phase[i] : f[i];

    if (left == 0 && right == length - 1 && n == length)
        std::copy(f.begin(), f.end(), output);
    else {
        int m = right - left + 1; // second derivatives of the spline through f[left..right]
        std::vector<double> d(m), c(m);
        for (int i = 1; i < m - 1; i++) {
            double w = 4 - c[i - 1];
            c[i] = 1 / w;
            d[i] = (6 * (f[left + i + 1] - 2 * f[left + i] + f[left + i - 1]) - d[i - 1]) / w;
        }
        std::vector<double> second(m);
        for (int i = m - 2; i > 0; i--)
            second[i] = d[i] - c[i] * second[i + 1];
        for (int j = 0; j < n; j++) {
            double at = n > 1 ? double(j) * (m - 1) / (n - 1) : 0;
            int i = std::min(int(at), m - 2);
            double t = at - i, u = 1 - t;
            output[j] = u * f[left + i] + t * f[left + i + 1]
                      + ((u * u * u - u) * second[i] + (t * t * t - t) * second[i + 1]) / 6;
        }
    }
    for (int j = 0; phaseOutput && j < n; j++) // the phase of the nearest bin
        phaseOutput[j] = phase[left + int(std::lround(n > 1 ? double(j) * (right - left) / (n - 1) : 0))];
    float max = NAN, min = NAN;
    for (int j = 0; j < n; j++) {
        if (!(output[j] <= max))
            max = output[j];
        if (!(output[j] >= min))
            min = output[j];
    }
    maxMin[0] = max;
    maxMin[1] = min;
}

static CGeneric1d *Generic(void *p) { return static_cast<CGeneric1d *>(p); }

// smoothing 0: none, 1: moving average of width w, 2: the weights of mask (w of them).
static std::vector<float> Mask(int smoothing, int w, const float *mask)
{
    if (!smoothing)
        return {};
    return smoothing == 2 && mask ? std::vector<float>(mask, mask + w) : std::vector<float>(w, 1.0f);
}

const std::vector<float> &Series(void *generic1d)
{
    return Generic(generic1d)->series;
}

QAPI void CGeneric1dSourceSmoothing(void *p, int32_t smS, int32_t wS, float *maskS)
{
    Generic(p)->sourceMask = Mask(smS, wS, maskS);
}

QAPI void CGeneric1dSpectrumSmoothing(void *p, int32_t smF, int32_t wF, float *maskF)
{
    Generic(p)->spectrumMask = Mask(smF, wF, maskF);
}

QAPI void CGeneric1dFunction(void *p, int32_t mode)
{
    Generic(p)->mode = mode;
}

// The spectrum of input (of the object's length) as the view shows it, without source smoothing.
QAPI void CGeneric1dCalculate(void *p, float *input, float *output, float *maxMin, int32_t leftI, int32_t rightI, int32_t n)
{
    Generic(p)->Spectrum(std::vector<float>(input, input + Generic(p)->length), output, maxMin, leftI, rightI, n);
}

QAPI double CGeneric1dGetPhase(void *p, int32_t index)
{
    CGeneric1d &g = *Generic(p);
    return index >= 0 && index < g.length ? g.phase[index] : 0;
}

// The section: sample k of length lies at p1 + k/length*(p2 - p1) and is the mean of the values
// of the width pixels across the line there.
class CSpectrum1d : public CGeneric1d
{
public:
    using CGeneric1d::CGeneric1d;
    ~CSpectrum1d() { FreeDebug(); }
    void Sample(int x1, int y1, int x2, int y2, int width, float *stats, int32_t *hist);
    void FreeDebug()
    {
        GdipDisposeImage(debug.source);
        GdipDisposeImage(debug.used);
        debug = {};
    }

    int boxLeft, boxTop, boxWidth, boxHeight; // the band's bounding box on the screen
    std::vector<uint32_t> screen;
    std::vector<float> across, samples; // width x length values (NaN: none), the samples
    PairHBitmap debug = {};
};

void CSpectrum1d::Sample(int x1, int y1, int x2, int y2, int width, float *stats, int32_t *hist)
{
    double dx = x2 - x1, dy = y2 - y1, d = std::hypot(dx, dy), nx = d ? -dy / d : 0, ny = d ? dx / d : 0;
    int half = (width - 1) / 2;
    boxLeft = int(std::floor(std::min(x1, x2) - half * std::fabs(nx))) - 1;
    boxTop = int(std::floor(std::min(y1, y2) - half * std::fabs(ny))) - 1;
    boxWidth = int(std::ceil(std::max(x1, x2) + half * std::fabs(nx))) + 2 - boxLeft;
    boxHeight = int(std::ceil(std::max(y1, y2) + half * std::fabs(ny))) + 2 - boxTop;
    screen = Capture(boxLeft, boxTop, boxWidth, boxHeight);
    across.assign(size_t(width) * length, NAN);
    samples.assign(length, DefaultValue());
    std::vector<float> valid;
    for (int k = 0; k < length; k++) {
        double sum = 0;
        int count = 0;
        for (int j = -half; j <= half; j++) {
            int x = int(std::lround(x1 + dx * k / length + j * nx)) - boxLeft;
            int y = int(std::lround(y1 + dy * k / length + j * ny)) - boxTop;
            float v;
            if (Value(screen[size_t(y) * boxWidth + x], v)) {
                across[size_t(j + half) * length + k] = v;
                sum += v;
                count++;
            }
        }
        if (count)
            valid.push_back(samples[k] = sum / count);
    }
    Statistics(valid, stats, hist);
    series = samples;
    Smooth(samples.data(), length, sourceMask);
}

static CSpectrum1d *Section(void *p) { return static_cast<CSpectrum1d *>(Generic(p)); }

QAPI void *CreateCSpectrum1d(int32_t length)
{
    return static_cast<CGeneric1d *>(new CSpectrum1d(length));
}

QAPI void DisposeCSpectrum1d(void *p)
{
    delete Section(p);
}

QAPI int32_t CSpectrum1dGetSource(void *p, int32_t x1, int32_t y1, int32_t x2, int32_t y2, uint8_t width,
                                  float *output, float *stats, int32_t *hist)
{
    CSpectrum1d &s = *Section(p);
    s.Sample(x1, y1, x2, y2, width, stats, hist);
    std::copy(s.samples.begin(), s.samples.end(), output);
    return s.length;
}

QAPI void CSpectrum1dCalculate(void *p, int32_t x1, int32_t y1, int32_t x2, int32_t y2, uint8_t width,
                               float *output, float *maxMin, int32_t intpLeft, int32_t intpRight, int32_t intpN,
                               float *stats, int32_t *hist, float *phase)
{
    CSpectrum1d &s = *Section(p);
    s.Sample(x1, y1, x2, y2, width, stats, hist);
    s.Spectrum(s.samples, output, maxMin, intpLeft, intpRight, intpN, phase);
}

// The captured bounding box of the band, and the band straightened (length x width, grey over
// the value range). The object keeps them until the next call.
QAPI PairHBitmap CSpectrum1dDebugBitmaps(void *p, int32_t x1, int32_t y1, int32_t x2, int32_t y2, uint8_t width)
{
    CSpectrum1d &s = *Section(p);
    s.FreeDebug();
    s.Sample(x1, y1, x2, y2, width, nullptr, nullptr);
    for (uint32_t &c : s.screen)
        c = c & OFFSCREEN ? 0xFF000000 : 0xFF000000 | c;
    std::vector<uint32_t> used;
    for (float v : s.across)
        used.push_back(std::isnan(v) ? 0xFF000000 : PaletteColour(1, (v - Low()) / (High() - Low())));
    s.debug = {MakeBitmap(s.boxWidth, s.boxHeight, s.screen), MakeBitmap(s.length, width, used)};
    return s.debug;
}

// The point: the mean and RMSD of the values of the disk of radius around (x, y), kept as time
// series of the object's length, newest last; until they are filled, their first sample stands in
// for the samples not taken yet.
class CSpectrum0d : public CGeneric1d
{
public:
    CSpectrum0d(int radius, int length) : CGeneric1d(length), radius(radius) { Clear(); }
    void Clear()
    {
        count = 0;
        mean.assign(length, NAN);
        rmsd.assign(length, NAN);
    }
    void Take(int x, int y, bool advance, float *stats, int32_t *hist);

    int radius, count = 0;
    std::vector<float> mean, rmsd;
};

// Advancing shifts the series left and appends (the oldest sample drops out); otherwise the newest
// is replaced.
void CSpectrum0d::Take(int x, int y, bool advance, float *stats, int32_t *hist)
{
    int side = 2 * radius + 1;
    std::vector<uint32_t> screen = Capture(x - radius, y - radius, side, side);
    std::vector<float> valid;
    double sum = 0, squares = 0;
    for (int j = -radius; j <= radius; j++)
        for (int i = -radius; i <= radius; i++) {
            float v;
            if (i * i + j * j <= radius * radius && Value(screen[size_t(j + radius) * side + i + radius], v)) {
                valid.push_back(v);
                sum += v;
            }
        }
    Statistics(valid, stats, hist);
    double mu = valid.empty() ? DefaultValue() : sum / valid.size();
    for (float v : valid)
        squares += (v - mu) * (v - mu);
    if (advance || !count) {
        std::rotate(mean.begin(), mean.begin() + 1, mean.end());
        std::rotate(rmsd.begin(), rmsd.begin() + 1, rmsd.end());
        count = std::min(count + 1, length);
    }
    float sigma = valid.empty() ? 0 : std::sqrt(squares / valid.size());
    std::fill(count == 1 ? mean.begin() : mean.end() - 1, mean.end(), mu);
    std::fill(count == 1 ? rmsd.begin() : rmsd.end() - 1, rmsd.end(), sigma);
    series = mean;
}

static CSpectrum0d *Point(void *p) { return static_cast<CSpectrum0d *>(Generic(p)); }

QAPI void *CreateCSpectrum0d(int32_t radius, int32_t bufferLength)
{
    return static_cast<CGeneric1d *>(new CSpectrum0d(radius, bufferLength));
}

QAPI void DisposeCSpectrum0d(void *p)
{
    delete Point(p);
}

QAPI void CSpectrum0dClearBuffer(void *p)
{
    Point(p)->Clear();
}

// output gets the mean series (source-smoothed), rmsd the RMSD series; either may be NULL.
QAPI void CSpectrum0dGetSource(void *p, int32_t x, int32_t y, float *output, BOOL32 advance,
                               float *stats, int32_t *hist, float *rmsd)
{
    CSpectrum0d &s = *Point(p);
    s.Take(x, y, advance, stats, hist);
    if (output) {
        std::copy(s.mean.begin(), s.mean.end(), output);
        s.Smooth(output + s.length - s.count, s.count, s.sourceMask);
    }
    if (rmsd)
        std::copy(s.rmsd.begin(), s.rmsd.end(), rmsd);
}

// The spectrum of the mean (type 0) or RMSD (type 1) series; samples not filled yet count as
// the series' mean.
QAPI void CSpectrum0dCalculate(void *p, int32_t x, int32_t y, float *output, float *maxMin, BOOL32 advance,
                               int32_t leftI, int32_t rightI, int32_t splineN, float *stats, int32_t *hist, int32_t type)
{
    CSpectrum0d &s = *Point(p);
    s.Take(x, y, advance, stats, hist);
    std::vector<float> series = type ? s.rmsd : s.mean;
    s.Smooth(series.data() + s.length - s.count, s.count, s.sourceMask);
    double mean = 0;
    for (int i = s.length - s.count; i < s.length; i++)
        mean += series[i] / s.count;
    std::fill(series.begin(), series.end() - s.count, mean);
    s.Spectrum(series, output, maxMin, leftI, rightI, splineN);
}
