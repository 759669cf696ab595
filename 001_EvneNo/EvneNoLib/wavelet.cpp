// EvneNoLib: the wavelet scalogram and coherence (WaveletView), the scale-averaged power
// (WaveletDerivedView) and the band reconstruction that GetPoints reads with rec = true.
// The transform follows Torrence & Compo (1998), the coherence Grinsted et al. (2004).
#include "evnenolib.h"
#include <algorithm>
#include <cmath>

enum { Gauss, Sombrero, Morlet };        // WaveletParam.Wavelets
enum { ExtMirror, ExtChannel, ExtNone }; // WaveletParam.ExtentionMethod

// The Gauss wavelet is the first derivative of a Gaussian, narrowed so that its scale is its
// Fourier period, as WaveletParam.ScaleToPeriod takes it.
const double GaussWidth = sqrt(1.5) / (2 * M_PI);

// The wavelet's Fourier transform at u = scale * angular frequency, of unit energy.
static cplx PsiHat(int wavelet, double u)
{
  switch (wavelet) {
  case Gauss:
    u *= GaussWidth;
    return cplx(0, -sqrt(GaussWidth / tgamma(1.5)) * u * exp(-u * u / 2));
  case Sombrero: // the Mexican hat, the second derivative
    return u * u * exp(-u * u / 2) / sqrt(tgamma(2.5));
  default: // Morlet, omega0 = 6
    return u > 0 ? pow(M_PI, -0.25) * exp(-(u - 6) * (u - 6) / 2) : 0;
  }
}

// Fourier period / scale (WaveletParam.ScaleToPeriod) and e-folding time / scale.
static double PeriodFactor(int wavelet)
{
  return wavelet == Morlet ? 4 * M_PI / (6 + sqrt(38.0)) : wavelet == Sombrero ? 2 * M_PI / sqrt(2.5) : 1;
}

static double EFolding(int wavelet)
{
  return wavelet == Gauss ? sqrt(2.0) * GaussWidth : sqrt(2.0);
}

// i reflected into 0..n-1 (... 1 0 | 0 1 ... n-1 | n-1 n-2 ...).
static int Reflect(int64_t i, int n)
{
  int64_t m = ((i % (2 * n)) + 2 * n) % (2 * n);
  return m < n ? m : 2 * n - 1 - m;
}

struct EvneScalogram {
  EvneDataFile *df;
  int W = 0, D = 0, H = 0, wavelet = Morlet; // image width, extended width, height (CreateScalogram)
  std::vector<double> scales;                // of rows 0..H-1, smallest at the top, in columns
  BOOL32 showCOI = 0, showSignificance = 0, logPalette = 0, autoscale = 1;
  int palette = 0;
  float amp = 1, max = 0, min = 0;
  int chan = -1, L = 0;                      // of the last CalculateScalogram
  std::vector<std::complex<float>> w;        // its coefficients, W x H, row by row
  std::vector<float> value;                  // what the last bitmap shows, W x H
};

EXPORT EvneScalogram *NewScalogram(EvneDataFile *df)
{
  return new EvneScalogram{df};
}

EXPORT void DeleteScalogram(EvneScalogram *sc)
{
  delete sc;
}

// s1, s2 are the scales of the top and bottom rows in image columns, spaced logarithmically or
// linearly. The wavelet is also the one Reconstruct uses on this data file.
EXPORT void CreateScalogram(EvneScalogram *sc, int32_t imgWidth, int32_t dataWidth, int32_t imgHeight, float s1, float s2,
                            int32_t wavelet, BOOL32 log)
{
  sc->W = imgWidth;
  sc->D = std::max(dataWidth, imgWidth);
  sc->H = imgHeight;
  sc->wavelet = sc->df->wavelet = wavelet;
  sc->scales.resize(imgHeight);
  for (int y = 0; y < imgHeight; y++) {
    double t = imgHeight > 1 ? y / (imgHeight - 1.0) : 0;
    sc->scales[y] = log ? s1 * pow(s2 / s1, t) : s1 + t * (s2 - s1);
  }
}

// A range passed with autoscale off is used as it is; otherwise the next bitmap's own.
EXPORT void SetScalogramPlotParam(EvneScalogram *sc, BOOL32 showCOI, BOOL32 showSignificance, BOOL32 log, int32_t palette,
                                  float amp, BOOL32 autoscale, float max, float min)
{
  sc->showCOI = showCOI;
  sc->showSignificance = showSignificance;
  sc->logPalette = log;
  sc->palette = palette;
  sc->amp = amp;
  sc->autoscale = autoscale || max <= min;
  sc->max = max;
  sc->min = min;
}

// Samples left..right of chan on W columns (the mean of each column's samples, or interpolated
// when fewer), extended to D columns when D > W: Mirror reflects the range, Channel takes the
// file's samples around it (reflected at the file's ends), None pads zeros; the range's mean is
// taken off. real gets the columns of file data before and after the range in the extension.
static bool Columns(EvneScalogram *sc, int chan, int left, int right, int extMethod, std::vector<double> &c, double real[2])
{
  int L = right - left + 1, W = sc->W, D = sc->D, np = sc->df->header.npoints;
  int E = D > W ? (int64_t)L * D / W : L, off = (E - L) / 2, a = left, b = right;
  if (extMethod == ExtChannel)
    a = std::max(left - off, 0), b = std::min(left - off + E - 1, np - 1);
  std::vector<double> x;
  if (L < 1 || W < 1 || !Samples(sc->df, chan, false, a, b, x))
    return false;
  double mean = 0;
  for (int i = left; i <= right; i++)
    mean += x[i - a] / L;
  std::vector<float> e(E), v(D);
  for (int i = 0; i < E; i++) {
    int64_t t = left - off + i;
    e[i] = extMethod == ExtNone && (t < left || t > right) ? 0 : x[Reflect(t - a, x.size())] - mean;
  }
  PixelMap(e.data(), nullptr, 0, E - 1, D, false, v.data(), nullptr, nullptr);
  c.assign(v.begin(), v.end());
  real[0] = (left - a) * (double)W / L;
  real[1] = (b - right) * (double)W / L;
  return true;
}

// The transform of the column signal c at the rows' scales, its central W columns:
// W(s, n) = sum_k c^_k conj(psi^(s w_k)) sqrt(2 pi s) e^(i w_k n), with c zero-padded. False when
// cancelled; progress goes from p0 to p1 percent, and back to 0 once p1 is 100.
static bool Transform(EvneScalogram *sc, const std::vector<double> &c, std::vector<std::complex<float>> &w, int p0, int p1)
{
  int D = c.size(), W = sc->W, H = sc->H, N = 1, first = (D - W) / 2;
  while (N < 2 * D)
    N <<= 1;
  std::vector<cplx> X(N), F(N);
  for (int i = 0; i < D; i++)
    X[i] = c[i] / N;
  FFT(X);
  w.resize((size_t)W * H);
  for (int y = 0; y < H; y++) {
    if (Progress(p0 + (p1 - p0) * y / H))
      return false;
    double s = sc->scales[y];
    for (int k = 0; k < N; k++)
      F[k] = X[k] * std::conj(PsiHat(sc->wavelet, s * 2 * M_PI * (k <= N / 2 ? k : k - N) / N)) * sqrt(2 * M_PI * s);
    FFT(F, true);
    for (int x = 0; x < W; x++)
      w[(size_t)y * W + x] = std::complex<float>(F[first + x]);
  }
  if (p1 == 100)
    Progress(0);
  return true;
}

std::vector<RGBQUAD> Colours(const std::vector<float> &v, int palette, float max, float min, bool log)
{
  RGBQUAD colours[256];
  Palette(palette, colours);
  std::vector<RGBQUAD> pixels(v.size());
  for (size_t i = 0; i < v.size(); i++) {
    double t = log ? (::log(v[i]) - ::log(min)) / (::log(max) - ::log(min)) : (v[i] - min) / (max - min);
    pixels[i] = colours[std::isnan(t) ? 0 : (int)std::min(std::max(255 * t, 0.0), 255.0)];
  }
  return pixels;
}

// Greys the pixels the edges reach: where the e-folding time of the row's scale exceeds the
// distance to the nearest end of real data (real: columns of it beyond the range).
static void Cone(EvneScalogram *sc, std::vector<RGBQUAD> &pixels, const double real[2])
{
  for (int y = 0; y < sc->H; y++)
    for (int x = 0; x < sc->W; x++)
      if (EFolding(sc->wavelet) * sc->scales[y] > std::min(x + 0.5 + real[0], sc->W - x - 0.5 + real[1])) {
        RGBQUAD &p = pixels[(size_t)y * sc->W + x];
        p = {uint8_t((p.rgbBlue + 128) / 2), uint8_t((p.rgbGreen + 128) / 2), uint8_t((p.rgbRed + 128) / 2), 0};
      }
}

EXPORT void *CalculateScalogram(EvneScalogram *sc, int32_t chan, int32_t left, int32_t right, BOOL32 modulus, int32_t extMethod,
                                float *max, float *min)
{
  std::vector<double> c;
  std::vector<std::complex<float>> w;
  double real[2];
  if (!Columns(sc, chan, left, right, extMethod, c, real) || !Transform(sc, c, w, 0, 100))
    return nullptr;
  int W = sc->W, H = sc->H;
  sc->w = std::move(w);
  sc->chan = chan;
  sc->L = right - left + 1;
  sc->value.resize(sc->w.size());
  float mx = 0, mn = INFINITY, least = INFINITY;
  for (size_t i = 0; i < sc->w.size(); i++) {
    float v = sc->value[i] = modulus ? std::abs(sc->w[i]) : sc->w[i].real();
    mx = std::max(mx, fabsf(v));
    mn = std::min(mn, v);
    if (v > 0)
      least = std::min(least, v);
  }
  // the modulus from its least to amp times its greatest value, the real part symmetric about 0
  *max = sc->autoscale ? mx * sc->amp : sc->max;
  *min = sc->autoscale ? modulus ? mn : -*max : sc->min;
  if (sc->logPalette && sc->autoscale)
    *min = std::max(least, *max * 1e-3f);
  std::vector<RGBQUAD> pixels = Colours(sc->value, sc->palette, *max, *min, sc->logPalette);
  if (sc->showCOI)
    Cone(sc, pixels, real);
  if (sc->showSignificance) {
    // Power at the 95% level against red noise of the range's lag-1 autocorrelation and
    // variance, its boundary drawn black.
    double var = 0, lag = 0;
    int first = (c.size() - W) / 2;
    for (int x = 0; x < W; x++) {
      var += c[first + x] * c[first + x] / W;
      if (x)
        lag += c[first + x] * c[first + x - 1] / (W - 1);
    }
    double alpha = var > 0 ? lag / var : 0, chi = sc->wavelet == Morlet ? 2.9957 : 3.8415; // chi2(0.95) / dof
    auto significant = [&](int x, int y) {
      double f = 2 * M_PI / (PeriodFactor(sc->wavelet) * sc->scales[y]);
      double P = (1 - alpha * alpha) / (1 + alpha * alpha - 2 * alpha * cos(f));
      return std::norm(sc->w[(size_t)y * W + x]) >= var * P * chi;
    };
    for (int y = 0; y < H; y++)
      for (int x = 0; x < W; x++)
        if (significant(x, y) && ((x && !significant(x - 1, y)) || (x + 1 < W && !significant(x + 1, y)) ||
                                  (y && !significant(x, y - 1)) || (y + 1 < H && !significant(x, y + 1))))
          pixels[(size_t)y * W + x] = {0, 0, 0, 0};
  }
  return NewBitmap(W, H, pixels.data());
}

// Each row of v (W x H) convolved in time with a Gaussian of sigma = the row's scale, then
// averaged over the rows within 0.6 octaves (Grinsted et al., for the Morlet wavelet).
static void Smooth(EvneScalogram *sc, std::vector<cplx> &v)
{
  int W = sc->W, H = sc->H, N = 1;
  while (N < 2 * W)
    N <<= 1;
  std::vector<cplx> F(N), r(v.size());
  for (int y = 0; y < H; y++) {
    std::fill(F.begin(), F.end(), 0);
    std::copy(v.begin() + (size_t)y * W, v.begin() + (size_t)(y + 1) * W, F.begin());
    FFT(F);
    for (int k = 0; k < N; k++) {
      double w = sc->scales[y] * 2 * M_PI * std::min(k, N - k) / N;
      F[k] *= exp(-w * w / 2) / N;
    }
    FFT(F, true);
    std::copy(F.begin(), F.begin() + W, v.begin() + (size_t)y * W);
  }
  for (int y = 0; y < H; y++) {
    int n = 0;
    for (int j = 0; j < H; j++)
      if (fabs(log2(sc->scales[j] / sc->scales[y])) <= 0.3) {
        for (int x = 0; x < W; x++)
          r[(size_t)y * W + x] += v[(size_t)j * W + x];
        n++;
      }
    for (int x = 0; x < W; x++)
      r[(size_t)y * W + x] /= n;
  }
  v = std::move(r);
}

// The squared wavelet coherence R^2 of chan1 and chan2, coloured on 0..1, and in arg (when
// given) the phase of their smoothed cross-transform at the arrow grid's points (argStep apart,
// from argStep / 2): positive where chan1 leads, -10 where R^2 < 0.5.
EXPORT void *CalculateWCoherence(EvneScalogram *sc, int32_t chan1, int32_t chan2, int32_t left, int32_t right, int32_t extMethod,
                                 float *max, float *min, float *arg, int32_t argNX, int32_t argNY, int32_t argStep)
{
  std::vector<double> c1, c2;
  std::vector<std::complex<float>> w1, w2;
  double real[2];
  if (!Columns(sc, chan1, left, right, extMethod, c1, real) || !Columns(sc, chan2, left, right, extMethod, c2, real) ||
      !Transform(sc, c1, w1, 0, 50) || !Transform(sc, c2, w2, 50, 100))
    return nullptr;
  int W = sc->W, H = sc->H;
  std::vector<cplx> xy(w1.size()), xxyy(w1.size()); // W_X conj(W_Y) / s and |W_X|^2 / s + i |W_Y|^2 / s
  for (size_t i = 0; i < w1.size(); i++) {
    double s = sc->scales[i / W];
    xy[i] = cplx(w1[i]) * std::conj(cplx(w2[i])) / s;
    xxyy[i] = cplx(std::norm(w1[i]), std::norm(w2[i])) / s;
  }
  Smooth(sc, xy);
  Smooth(sc, xxyy);
  sc->chan = -1;
  sc->w.clear();
  sc->value.resize(xy.size());
  for (size_t i = 0; i < xy.size(); i++) {
    double d = xxyy[i].real() * xxyy[i].imag();
    sc->value[i] = d > 0 ? std::norm(xy[i]) / d : 0;
  }
  for (int y = 0; arg && y < argNY; y++)
    for (int x = 0; x < argNX; x++) {
      int px = argStep / 2 + x * argStep, py = argStep / 2 + y * argStep;
      size_t i = (size_t)py * W + px;
      arg[y * argNX + x] = px < W && py < H && sc->value[i] >= 0.5 ? std::arg(xy[i]) : -10;
    }
  *max = 1;
  *min = 0;
  std::vector<RGBQUAD> pixels = Colours(sc->value, sc->palette, 1, 0, false);
  if (sc->showCOI)
    Cone(sc, pixels, real);
  return NewBitmap(W, H, pixels.data());
}

// The value at bitmap pixel (x, y), NaN outside.
EXPORT float GetScalogramValue(EvneScalogram *sc, int32_t x, int32_t y)
{
  return x >= 0 && y >= 0 && x < sc->W && y < sc->H && sc->value.size() == (size_t)sc->W * sc->H ? sc->value[(size_t)y * sc->W + x]
                                                                                                  : NAN;
}

EXPORT int32_t GetScalogramChannelId(EvneScalogram *sc)
{
  return sc->chan;
}

// The scale-averaged wavelet power sum |W|^2 / s over the rows whose scales lie in s1..s2 (in
// samples), its square root when sqroot, as a share of its greatest value, in buffer[0..W-1].
EXPORT void SAWP(EvneScalogram *sc, float *buffer, float s1, float s2, BOOL32 sqroot)
{
  int W = sc->W;
  std::vector<double> p(W);
  double k = sc->L ? (double)W / sc->L : 0, top = 0;
  for (int y = 0; y < sc->H && !sc->w.empty(); y++)
    if (sc->scales[y] >= s1 * k * (1 - 1e-4) && sc->scales[y] <= s2 * k * (1 + 1e-4))
      for (int x = 0; x < W; x++)
        p[x] += std::norm(sc->w[(size_t)y * W + x]) / sc->scales[y];
  for (double &v : p)
    top = std::max(top, v = sqroot ? sqrt(v) : v);
  for (int x = 0; x < W; x++)
    buffer[x] = top > 0 ? p[x] / top : 0;
}

// Keeps the wavelet scales s1..s2 (in samples) of chan's samples left..right: the inverse
// transform over that band, a zero-phase filter X(w) (Phi(s2 |w|) - Phi(s1 |w|)) on the range
// reflected by L/2 at each end, Phi(u) being the share of the wavelet's power |psi^(v)|^2 dv / v
// below u. The wavelet is that of the file's last CreateScalogram. The result is chan's rec.
EXPORT void Reconstruct(EvneDataFile *df, int32_t chan, int32_t left, int32_t right, float s1, float s2)
{
  std::vector<double> x;
  Channel *ch = FindChannel(df, chan);
  if (!ch || !Samples(df, chan, false, left, right, x))
    return;
  const int n = 2000;
  const double u0 = 1e-4, range = log(1e7); // Phi on u0 .. u0 e^range, log-spaced
  std::vector<double> phi(n + 1);
  for (int i = 1; i <= n; i++) {
    double u = u0 * exp(range * (i - 0.5) / n);
    phi[i] = phi[i - 1] + (std::norm(PsiHat(df->wavelet, u)) + std::norm(PsiHat(df->wavelet, -u))) * range / n;
  }
  auto Phi = [&](double u) {
    double t = u > 0 ? log(u / u0) / range * n : 0;
    int i = std::min(std::max(t, 0.0), n - 1.0);
    return std::min(std::max(phi[i] + (phi[i + 1] - phi[i]) * (t - i), 0.0), phi[n]) / phi[n];
  };
  int L = x.size(), N = 2 * L, off = L / 2;
  double mean = 0;
  for (double v : x)
    mean += v / L;
  std::vector<cplx> X(N);
  for (int i = 0; i < N; i++)
    X[i] = x[Reflect(i - off, L)] - mean;
  FFT(X);
  for (int k = 0; k < N; k++) {
    double w = 2 * M_PI * std::min(k, N - k) / N;
    X[k] *= (Phi(s2 * w) - Phi(s1 * w)) / N;
  }
  FFT(X, true);
  ch->rec.resize(L);
  for (int i = 0; i < L; i++)
    ch->rec[i] = X[i + off].real();
  ch->recLeft = left;
}
