// EvneNoLib: periodogram and Welch spectra, the Butterworth band mask, cross-spectra,
// correlation and linear fit.
#include "evnenolib.h"
#include <algorithm>
#include <cfloat>
#include <cmath>

const int MinimalFFTLength = 16; // MainSettings.MinimalFFTLength

struct Spectra {
  Spectrum xx;                 // of x
  std::vector<double> yy;      // of y
  std::vector<cplx> xy;        // c_k conj(X) Y / (fs U)
};

// Averages the one-sided periodograms of K segments of m samples, m - overlap apart, each
// detrended and windowed; of x alone, or of x and y. Returns K, 0 when none fits, or BR_CANCEL.
// Progress goes from 0 to 100 percent over the segments, and back to 0 when done.
static int Segments(const std::vector<double> &x, const std::vector<double> *y, int m, int overlap,
                    int degree, const WindowingParam &win, double fs, Spectra &s)
{
  int K = m >= 2 && m > overlap ? ((int)x.size() - overlap) / (m - overlap) : 0, h = m / 2 + 1;
  if (K < 1)
    return 0;
  std::vector<double> w = Window(win, m);
  double U = 0, S = 0;
  for (double v : w)
    U += v * v, S += v;
  s.xx = {std::vector<double>(h), m, fs, U, S};
  s.yy.assign(h, 0);
  s.xy.assign(h, 0);
  std::vector<cplx> X, Y;
  for (int j = 0; j < K; j++) {
    if (Progress(100 * j / K))
      return BR_CANCEL;
    for (auto [src, F] : {std::make_pair(&x, &X), std::make_pair(y, &Y)})
      if (src) {
        std::vector<double> seg(src->begin() + j * (m - overlap), src->begin() + j * (m - overlap) + m);
        Detrend(seg, degree);
        F->resize(m);
        for (int i = 0; i < m; i++)
          (*F)[i] = seg[i] * w[i];
        FFT(*F);
      }
    for (int k = 0; k < h; k++) {
      double c = (k == 0 || 2 * k == m ? 1 : 2) / (fs * U * K);
      s.xx.P[k] += c * std::norm(X[k]);
      if (y) {
        s.yy[k] += c * std::norm(Y[k]);
        s.xy[k] += c * std::conj(X[k]) * Y[k];
      }
    }
  }
  Progress(0);
  return K;
}

// A moving average over w bins, narrower at the ends (Daniell smoothing).
template <class T> static std::vector<T> Smooth(const std::vector<T> &P, int w)
{
  int n = P.size(), h = w / 2;
  std::vector<T> sum(n + 1), r(n);
  for (int i = 0; i < n; i++)
    sum[i + 1] = sum[i] + P[i];
  for (int k = 0; k < n; k++) {
    int a = std::max(0, k - h), b = std::min(n - 1, k + h);
    r[k] = (sum[b + 1] - sum[a]) / double(b - a + 1);
  }
  return r;
}

static void ZeroOption(std::vector<double> &P, int option)
{
  if (P.size() > 1 && option != ZeroKeep)
    P[0] = option == ZeroNull ? 0 : P[1];
}

// The extremes of the values written, NaN when none.
static void Extremes(int n, const float *b1, const float *b2, float &max, float &min)
{
  max = -INFINITY;
  min = INFINITY;
  for (int p = 0; p < n; p++)
    for (const float *b : {b1, b2})
      if (b) {
        max = fmaxf(max, b[p]);
        min = fminf(min, b[p]);
      }
  if (max < min)
    max = min = NAN;
}

// Shows bins left..right of s (its P possibly smoothed) on n pixels as dp asks: amplitude or PSD,
// dB, log frequency axis.
static bool Display(const Spectrum &s, const std::vector<double> &P, int left, int right, int n,
                    float *buffer1, float *buffer2, float *averages, SpectrumDisplayParam *dp)
{
  int h = P.size();
  left = std::max(left, 0);
  right = std::min(right, h - 1);
  if (left > right || n <= 0)
    return false;
  std::vector<float> v(h);
  double least = INFINITY;
  for (int k = 0; k < h; k++) {
    double c = k == 0 || 2 * k == s.N ? 1 : 2;
    v[k] = dp->spectrumMethod == Amplitude ? sqrt(c * P[k] * s.fs * s.U) / s.S : P[k];
    if (v[k] > 0)
      least = std::min(least, (double)v[k]);
  }
  if (dp->dB)
    for (float &x : v) // zeros get the smallest value present
      x = 10 * log10(x > 0 ? x : least < INFINITY ? least : FLT_MIN);
  PixelMap(v.data() + left, nullptr, left, right, n, dp->xlog, buffer1, buffer2, averages);
  Extremes(n, buffer1, buffer2, dp->max, dp->min);
  return true;
}

EXPORT int32_t CalculateSpectrum(EvneDataFile *df, int32_t chan, BOOL32 rec, int32_t left, int32_t right, PeriodogramParam *p)
{
  std::vector<double> x;
  Spectra s;
  std::pair<int, bool> key(chan, rec);
  if (right - left + 1 < MinimalFFTLength || !Samples(df, chan, rec, left, right, x)) {
    df->spectra.erase(key);
    return 0;
  }
  int K = Segments(x, nullptr, x.size(), 0, p->polyfitDegree, p->winParam, df->header.freq, s);
  if (K < 1)
    return K;
  df->spectra[key] = s.xx;
  return x.size() / 2 + 1;
}

// The zero-frequency option and the smoothing are applied here, the detrending and the window
// in CalculateSpectrum.
EXPORT BOOL32 GetSpectrumPoints(EvneDataFile *df, int32_t chan, BOOL32 rec, int32_t left, int32_t right, int32_t n,
                                float *buffer1, float *buffer2, float *averages, PeriodogramParam *pp, SpectrumDisplayParam *dp)
{
  auto it = df->spectra.find({chan, rec});
  if (it == df->spectra.end())
    return 0;
  std::vector<double> P = it->second.P;
  ZeroOption(P, pp->zeroOption);
  P = Smooth(P, pp->smoothingWindow);
  ZeroOption(P, pp->zeroOption);
  return Display(it->second, P, left, right, n, buffer1, buffer2, averages, dp);
}

EXPORT int32_t CalculateWelchSpectrum(EvneDataFile *df, int32_t chan, int32_t left, int32_t right, WelchParam *wp)
{
  std::vector<double> x;
  Spectra s;
  int K = Samples(df, chan, false, left, right, x) ?
          Segments(x, nullptr, wp->fftSize, wp->overlap, wp->polyfitDegree, wp->winParam, df->header.freq, s) : 0;
  if (K > 0)
    df->welch[chan] = s.xx;
  else if (K == 0)
    df->welch.erase(chan);
  return K;
}

EXPORT void GetWelchSpectrumPoints(EvneDataFile *df, int32_t chan, int32_t left, int32_t right, int32_t n,
                                   float *buffer1, float *buffer2, float *averages, SpectrumDisplayParam *dp)
{
  auto it = df->welch.find(chan);
  if (it == df->welch.end() || !Display(it->second, it->second.P, left, right, n, buffer1, buffer2, averages, dp))
    dp->max = dp->min = NAN;
}

// The analog Butterworth power response |H(f)|^2 of the band, pixel i at bin
// left + i (right - left) / maskLength.
EXPORT void GetButterworthMask(int32_t type, double c1, double c2, int32_t order, double sampleRate,
                               float *output, int32_t maskLength, int32_t left, int32_t right, int32_t spectrumLength)
{
  for (int i = 0; i < maskLength; i++) {
    double f = (left + (double)i * (right - left) / maskLength) * sampleRate / 2 / (spectrumLength - 1), r;
    switch (type) {
    case 0: // ffLP
      r = f / c2;
      break;
    case 1: // ffHP
      r = c1 / f;
      break;
    case 2: // ffBP
      r = (f * f - c1 * c2) / (f * (c2 - c1));
      break;
    default: // ffBR
      r = f * (c2 - c1) / (f * f - c1 * c2);
    }
    output[i] = 1 / (1 + pow(r, 2 * order));
  }
}

// The cross-spectrum of c1 and c2 over channelLeft..channelRight, from one periodogram (m = 0)
// or Welch segments of m samples, shown by dp->displayMode on bins spectrumLeft..spectrumRight.
static BOOL32 CrossSpectrum(EvneDataFile *df, int c1, int c2, bool rec, int channelLeft, int channelRight,
                            int spectrumLeft, int spectrumRight, int n, float *buffer1, float *buffer2,
                            int m, int overlap, int degree, const WindowingParam &win, int smoothing,
                            CrossSpectrumDisplayParam *dp)
{
  std::vector<double> x, y;
  Spectra s;
  if (!Samples(df, c1, rec, channelLeft, channelRight, x) || !Samples(df, c2, rec, channelLeft, channelRight, y) ||
      (int)x.size() < MinimalFFTLength ||
      Segments(x, &y, m ? m : x.size(), overlap, degree, win, df->header.freq, s) < 1)
    return 0;
  std::vector<double> xx = Smooth(s.xx.P, smoothing), yy = Smooth(s.yy, smoothing);
  std::vector<cplx> xy = Smooth(s.xy, smoothing);
  int h = xx.size();
  std::vector<float> v(h);
  for (int k = 0; k < h; k++)
    switch (dp->displayMode) {
    case Real: v[k] = xy[k].real(); break;
    case Im: v[k] = xy[k].imag(); break;
    case Module: v[k] = std::abs(xy[k]); break;
    case Phase: v[k] = std::arg(xy[k]); break;
    case Coherency: v[k] = xx[k] * yy[k] > 0 ? std::norm(xy[k]) / (xx[k] * yy[k]) : 0; break;
    case FilterAFC: v[k] = xx[k] > 0 ? std::abs(xy[k]) / xx[k] : 0; break;
    }
  spectrumLeft = std::max(spectrumLeft, 0);
  spectrumRight = std::min(spectrumRight, h - 1);
  if (spectrumLeft > spectrumRight || n <= 0)
    return 0;
  PixelMap(v.data() + spectrumLeft, nullptr, spectrumLeft, spectrumRight, n, dp->xlog, buffer1, buffer2, nullptr);
  Extremes(n, buffer1, buffer2, dp->max, dp->min);
  return 1;
}

EXPORT BOOL32 GetCrossSpectrumPoints(EvneDataFile *df, int32_t c1, int32_t c2, BOOL32 rec, int32_t channelLeft, int32_t channelRight,
                                     int32_t spectrumLeft, int32_t spectrumRight, int32_t n, float *buffer1, float *buffer2,
                                     PeriodogramParam *pp, CrossSpectrumDisplayParam *dp)
{
  return CrossSpectrum(df, c1, c2, rec, channelLeft, channelRight, spectrumLeft, spectrumRight, n, buffer1, buffer2,
                       0, 0, pp->polyfitDegree, pp->winParam, pp->smoothingWindow, dp);
}

EXPORT BOOL32 GetWelchCrossSpectrumPoints(EvneDataFile *df, int32_t c1, int32_t c2, int32_t channelLeft, int32_t channelRight,
                                          int32_t spectrumLeft, int32_t spectrumRight, int32_t n, float *buffer1, float *buffer2,
                                          WelchParam *wp, CrossSpectrumDisplayParam *dp)
{
  return CrossSpectrum(df, c1, c2, false, channelLeft, channelRight, spectrumLeft, spectrumRight, n, buffer1, buffer2,
                       wp->fftSize, wp->overlap, wp->polyfitDegree, wp->winParam, 1, dp);
}

// Stores r(k) = sum x'(t) y'(t+k) / (L sx sy) of the centred ranges at index L + k (k = -L..L-1,
// r(-L) = 0) under the id (min << 16) + max, which it returns.
EXPORT int32_t Correlate(EvneDataFile *df, int32_t c1, int32_t c2, BOOL32 rec, int32_t left, int32_t right)
{
  std::vector<double> x, y;
  if (!Samples(df, c1, rec, left, right, x) || !Samples(df, c2, rec, left, right, y))
    return -1;
  int L = x.size(), M = 1;
  while (M < 2 * L)
    M <<= 1;
  double mx = 0, my = 0, sx = 0, sy = 0;
  for (int i = 0; i < L; i++)
    mx += x[i] / L, my += y[i] / L;
  std::vector<cplx> X(M), Y(M);
  for (int i = 0; i < L; i++) {
    X[i] = x[i] - mx;
    Y[i] = y[i] - my;
    sx += std::norm(X[i]);
    sy += std::norm(Y[i]);
  }
  std::vector<float> R(2 * L, 0.f);
  if (sx > 0 && sy > 0) {
    FFT(X);
    FFT(Y);
    for (int k = 0; k < M; k++)
      X[k] = std::conj(X[k]) * Y[k];
    FFT(X, true);
    for (int k = 1 - L; k < L; k++)
      R[L + k] = X[(k + M) % M].real() / M / sqrt(sx * sy);
  }
  int id = (std::min(c1, c2) << 16) + std::max(c1, c2);
  df->correlations[{id, rec != 0}] = R;
  return id;
}

// y = c2(t + shift) against x = c1(t): slope and intercept by least squares, the rms of the
// residual, and the rms of y - x.
EXPORT void LinearFit(EvneDataFile *df, int32_t c1, int32_t c2, int32_t left, int32_t right, int32_t shift,
                      double *slope, double *intercept, double *rms, double *originalRMS)
{
  std::vector<double> x, y;
  int a = std::max(left, -shift), b = std::min(right, df->header.npoints - 1 - shift);
  if (a > b || !Samples(df, c1, false, a, b, x) || !Samples(df, c2, false, a + shift, b + shift, y))
    return;
  int n = x.size();
  double mx = 0, my = 0, sxx = 0, sxy = 0, e = 0, o = 0;
  for (int i = 0; i < n; i++)
    mx += x[i] / n, my += y[i] / n;
  for (int i = 0; i < n; i++) {
    sxx += (x[i] - mx) * (x[i] - mx);
    sxy += (x[i] - mx) * (y[i] - my);
  }
  double k = sxx > 0 ? sxy / sxx : 0, c = my - k * mx;
  for (int i = 0; i < n; i++) {
    e += (y[i] - k * x[i] - c) * (y[i] - k * x[i] - c);
    o += (y[i] - x[i]) * (y[i] - x[i]);
  }
  *slope = k;
  *intercept = c;
  *rms = sqrt(e / n);
  *originalRMS = sqrt(o / n);
}
