// EvneNoLib: the filters of the filtration window (FiltrationForm). Each filters the whole record
// of channel chan into a new channel of the file and returns its id, or -1 when chan is unknown;
// samples missing in chan stay missing in the result.
#include "evnenolib.h"
#include <algorithm>
#include <cmath>
#include <random>

struct FFParam { int32_t order, type; double lowFrequency, highFrequency; };                       // 24 bytes
struct WaveletFilterParam { float lowerScale, upperScale; int32_t wavelet, resolution, extMethod; }; // 20 bytes
enum { intLinear, intSpline, intFFT }; // InterpolationType

EXPORT void GetButterworthMask(int32_t type, double c1, double c2, int32_t order, double sampleRate,
                               float *output, int32_t maskLength, int32_t left, int32_t right, int32_t spectrumLength);
EXPORT void Reconstruct(EvneDataFile *df, int32_t chan, int32_t left, int32_t right, float s1, float s2);

static bool Record(EvneDataFile *df, int chan, std::vector<double> &x)
{
  return Samples(df, chan, false, 0, df->header.npoints - 1, x);
}

static int32_t Store(EvneDataFile *df, int chan, const std::vector<double> &y)
{
  const std::vector<float> &x = FindChannel(df, chan)->data;
  std::vector<float> v(y.begin(), y.end());
  for (size_t i = 0; i < v.size(); i++)
    if (std::isnan(x[i]))
      v[i] = NAN;
  df->channels[df->nextId].data = std::move(v);
  return df->nextId++;
}

// The least-squares polynomial of the given degree subtracted (or, extract, kept alone).
EXPORT int32_t RemoveTrend(EvneDataFile *df, int32_t chan, int32_t degree, BOOL32 extract)
{
  std::vector<double> x, y;
  if (!Record(df, chan, x))
    return -1;
  y = x;
  Detrend(y, degree);
  if (extract)
    for (size_t i = 0; i < y.size(); i++)
      y[i] = x[i] - y[i];
  return Store(df, chan, y);
}

// Fills the samples marked in gap from the others: on the line between the known neighbours, on
// the natural cubic spline through all known samples, or (intFFT) band-limited: from the linear
// fill, the Fourier components weaker than 1% of the strongest are dropped and the known samples
// put back, 50 times over (Papoulis-Gerchberg). Beyond the first or last known sample it holds it.
static void Fill(std::vector<double> &x, const std::vector<bool> &gap, int method)
{
  int n = x.size();
  std::vector<int> k;
  for (int i = 0; i < n; i++)
    if (!gap[i])
      k.push_back(i);
  int m = k.size();
  if (m == 0 || m == n)
    return;
  std::vector<double> M(m, 0.0); // the spline's second derivatives at the known samples
  if (method == intSpline && m > 2) {
    std::vector<double> c(m, 0.0), d(m, 0.0);
    for (int j = 1; j < m - 1; j++) {
      double h0 = k[j] - k[j - 1], h1 = k[j + 1] - k[j];
      double r = 6 * ((x[k[j + 1]] - x[k[j]]) / h1 - (x[k[j]] - x[k[j - 1]]) / h0);
      double b = 2 * (h0 + h1) - h0 * c[j - 1];
      c[j] = h1 / b;
      d[j] = (r - h0 * d[j - 1]) / b;
    }
    for (int j = m - 2; j > 0; j--)
      M[j] = d[j] - c[j] * M[j + 1];
  }
  for (int i = 0, j = 0; i < n; i++) {
    while (j < m && k[j] < i)
      j++;
    if (!gap[i])
      continue;
    if (j == 0 || j == m) {
      x[i] = x[k[j == 0 ? 0 : m - 1]];
      continue;
    }
    int a = k[j - 1], b = k[j];
    double h = b - a, t = (i - a) / h, s = 1 - t;
    x[i] = s * x[a] + t * x[b] + h * h / 6 * ((s * s * s - s) * M[j - 1] + (t * t * t - t) * M[j]);
  }
  if (method != intFFT)
    return;
  std::vector<double> known = x;
  std::vector<cplx> X(n);
  for (int pass = 0; pass < 50; pass++) {
    X.assign(x.begin(), x.end());
    FFT(X);
    double top = 0;
    for (cplx v : X)
      top = std::max(top, std::abs(v));
    for (cplx &v : X)
      v = std::abs(v) < top / 100 ? 0 : v / (double)n;
    FFT(X, true);
    for (int i = 0; i < n; i++)
      x[i] = gap[i] ? X[i].real() : known[i];
  }
}

// Samples farther than threshold standard deviations from the mean are spikes; they are filled
// as interpolation (InterpolationType) says. count: the samples replaced.
EXPORT int32_t RemoveSpikes(EvneDataFile *df, int32_t chan, float threshold, int32_t interpolation, int32_t *count)
{
  std::vector<double> x;
  if (!Record(df, chan, x))
    return -1;
  int n = x.size();
  double mean = 0, var = 0;
  for (double v : x)
    mean += v / n;
  for (double v : x)
    var += (v - mean) * (v - mean) / n;
  std::vector<bool> spike(n);
  *count = 0;
  for (int i = 0; i < n; i++)
    if (fabs(x[i] - mean) > threshold * sqrt(var))
      spike[i] = true, ++*count;
  Fill(x, spike, interpolation);
  return Store(df, chan, x);
}

// A jump between neighbouring samples higher than height is a step: it is taken out of all the
// samples after it. count: the steps removed.
EXPORT int32_t RemoveSteps(EvneDataFile *df, int32_t chan, float height, int32_t *count)
{
  std::vector<double> x;
  if (!Record(df, chan, x))
    return -1;
  double shift = 0, prev = x[0];
  *count = 0;
  for (size_t i = 1; i < x.size(); i++) {
    double d = x[i] - prev;
    prev = x[i];
    if (fabs(d) > height)
      shift += d, ++*count;
    x[i] -= shift;
  }
  return Store(df, chan, x);
}

// The zero-phase Butterworth filter whose power response is the band mask the spectrum view
// draws (GetButterworthMask), applied in the frequency domain to the record followed by its
// mirror image, so that its ends don't meet in a jump.
EXPORT int32_t FrequencyFilter(EvneDataFile *df, int32_t chan, const FFParam *p)
{
  std::vector<double> x;
  if (!Record(df, chan, x))
    return -1;
  int n = x.size(), N = 2 * n;
  std::vector<cplx> X(N);
  for (int i = 0; i < n; i++)
    X[i] = X[N - 1 - i] = x[i];
  FFT(X);
  std::vector<float> mask(n + 1); // bins 0..n, bin k at k fs / N
  GetButterworthMask(p->type, p->lowFrequency, p->highFrequency, p->order, df->header.freq, mask.data(), n + 1, 0,
                     n + 1, n + 1);
  for (int k = 0; k < N; k++)
    X[k] *= mask[std::min(k, N - k)] / (double)N;
  FFT(X, true);
  for (int i = 0; i < n; i++)
    x[i] = X[i].real();
  return Store(df, chan, x);
}

// The wavelet scales lowerScale..upperScale (in samples) kept by the band reconstruction of the
// scalogram (Reconstruct), with the filter's wavelet, on the record as Reconstruct mirrors it at
// the ends, or (extMethod 0, DataPaddingMethod.Constant) first padded by half its length with its
// edge values on a scratch channel that counts as the file's length meanwhile. That band is
// reconstructed over all its scales, so the resolution (image rows in the band) isn't needed.
EXPORT int32_t WaveletFilter(EvneDataFile *df, int32_t chan, const WaveletFilterParam *p)
{
  std::vector<double> x;
  if (!Record(df, chan, x))
    return -1;
  int n = x.size(), pad = p->extMethod == 0 ? n / 2 : 0, npoints = df->header.npoints, wavelet = df->wavelet;
  Channel &t = df->channels[-1];
  t.data.assign(pad, x[0]);
  t.data.insert(t.data.end(), x.begin(), x.end());
  t.data.insert(t.data.end(), pad, x[n - 1]);
  df->header.npoints = t.data.size();
  df->wavelet = p->wavelet;
  Reconstruct(df, -1, 0, t.data.size() - 1, p->lowerScale, p->upperScale);
  df->header.npoints = npoints;
  df->wavelet = wavelet;
  x.assign(t.rec.begin() + pad, t.rec.begin() + pad + n);
  df->channels.erase(-1);
  return Store(df, chan, x);
}

// Rounded to a multiple of step; with noise, a uniform noise of +-step/2 is added first.
EXPORT int32_t Quantize(EvneDataFile *df, int32_t chan, double step, BOOL32 noise)
{
  std::vector<double> x;
  if (!Record(df, chan, x))
    return -1;
  std::mt19937 random;
  std::uniform_real_distribution<double> u(-step / 2, step / 2);
  for (double &v : x)
    v = step * std::round((v + (noise ? u(random) : 0)) / step);
  return Store(df, chan, x);
}
