// EvneNoLib: the spectrogram (SpectrogramView) and the quantities integrated over its frequency
// band (SpectrogramDerivedView).
#include "evnenolib.h"
#include <algorithm>
#include <cmath>
#include <fstream>

struct EvneSpectrogram {
  EvneDataFile *df;
  int W = 0, H = 0, chan = -1, left = 0;
  double f0 = 0, f1 = 0, step = 0;   // band in Hz, samples per column
  bool log = true, reverse = false;
  std::vector<float> psd, value;     // W x H, row by row: the PSD and what is shown (dB when log)
};

EXPORT EvneSpectrogram *NewSpectrogram(EvneDataFile *df)
{
  return new EvneSpectrogram{df};
}

EXPORT void DeleteSpectrogram(EvneSpectrogram *sp)
{
  delete sp;
}

// Column x is the one-sided PSD of the wp->fftSize samples centred on sample
// left + (x + 0.5) (right - left + 1) / imgWidth (file samples beyond the range, zeros beyond the
// file), detrended and windowed. Row y is frequency f1 - y (f1 - f0) / (imgHeight - 1) (from f0
// when reverseOYScale): the PSD interpolated there, or its mean over the row's band when that
// holds more bins. Cancelled, the spectrogram stays as it was.
EXPORT void CalculateSpectrogram(EvneSpectrogram *sp, int32_t imgWidth, int32_t imgHeight, int32_t chan, int32_t left, int32_t right,
                                 double f0, double f1, BOOL32 log, WelchParam *wp, BOOL32 reverseOYScale)
{
  int W = imgWidth, H = imgHeight, N = wp->fftSize, h = N / 2 + 1;
  double fs = sp->df->header.freq, step = (right - left + 1.0) / W, rowStep = H > 1 ? (f1 - f0) / (H - 1) : 0;
  int a = std::max(left - N, 0), b = std::min(right + N, sp->df->header.npoints - 1);
  std::vector<double> x;
  if (W < 1 || H < 1 || N < 1 || !Samples(sp->df, chan, false, a, b, x))
    return;
  std::vector<double> w = Window(wp->winParam, N), seg(N), P(h);
  double U = 0;
  for (double v : w)
    U += v * v;
  std::vector<cplx> X(N);
  std::vector<float> psd((size_t)W * H), value(psd.size());
  for (int c = 0; c < W; c++) {
    if (Progress(100 * c / W))
      return;
    int start = (int)(left + (c + 0.5) * step) - N / 2;
    for (int i = 0; i < N; i++)
      seg[i] = start + i >= a && start + i <= b ? x[start + i - a] : 0;
    Detrend(seg, wp->polyfitDegree);
    for (int i = 0; i < N; i++)
      X[i] = seg[i] * w[i];
    FFT(X);
    for (int k = 0; k < h; k++)
      P[k] = (k == 0 || 2 * k == N ? 1 : 2) * std::norm(X[k]) / (fs * U);
    for (int y = 0; y < H; y++) {
      double f = reverseOYScale ? f0 + y * rowStep : f1 - y * rowStep, k = f * N / fs, v = 0;
      int k0 = std::max((int)ceil(k - fabs(rowStep) * N / fs / 2), 0), k1 = std::min((int)floor(k + fabs(rowStep) * N / fs / 2), h - 1);
      if (k1 > k0) {
        for (int i = k0; i <= k1; i++)
          v += P[i] / (k1 - k0 + 1);
      } else {
        k = std::min(std::max(k, 0.0), h - 1.0);
        int i = std::min((int)k, h - 2);
        v = i < 0 ? P[0] : P[i] + (P[i + 1] - P[i]) * (k - i);
      }
      psd[(size_t)y * W + c] = v;
    }
  }
  float least = INFINITY; // shown in dB, zeros get the least power present
  for (float v : psd)
    if (v > 0)
      least = std::min(least, v);
  for (size_t i = 0; i < psd.size(); i++)
    value[i] = log ? 10 * log10(std::max(psd[i], least)) : psd[i];
  *sp = {sp->df, W, H, chan, left, f0, f1, step, log != 0, reverseOYScale != 0, std::move(psd), std::move(value)};
}

// Samples per column: the scroll step.
EXPORT double GetSpectrogramBandStep(EvneSpectrogram *sp)
{
  return sp->step;
}

// With autoscale, or no range given, the range of the values, scaled by amp about its middle in
// dB, its top by amp otherwise; it goes back in max/min.
EXPORT void *GetSpectrogramBitmap(EvneSpectrogram *sp, int32_t palette, float amp, BOOL32 autoscale, float *max, float *min)
{
  if (sp->value.empty())
    return nullptr;
  if (autoscale || *max <= *min) {
    float mx = -INFINITY, mn = INFINITY;
    for (float v : sp->value)
      if (std::isfinite(v))
        mx = std::max(mx, v), mn = std::min(mn, v);
    float mid = (mx + mn) / 2;
    *max = sp->log ? mid + (mx - mid) * amp : mx * amp;
    *min = sp->log ? mid - (mx - mid) * amp : mn;
  }
  return NewBitmap(sp->W, sp->H, Colours(sp->value, palette, *max, *min, false).data());
}

// The shown value at bitmap pixel (x, y), NaN outside.
EXPORT float GetSpectrogramValue(EvneSpectrogram *sp, int32_t x, int32_t y)
{
  return x >= 0 && y >= 0 && x < sp->W && y < sp->H && !sp->value.empty() ? sp->value[(size_t)y * sp->W + x] : NAN;
}

// The trail in the ellipse over the drag (x1, y1)-(x2, y2), of half minor axis b: in each column,
// the row of the greatest power inside the ellipse; fitted as row = regSlope column + intercept,
// corr the correlation of the two. NaN when fewer than two columns hold it.
EXPORT void GetTrailRegression(EvneSpectrogram *sp, int32_t x1, int32_t y1, int32_t x2, int32_t y2, double b,
                               double *regSlope, double *intercept, double *corr)
{
  double mx = (x1 + x2) / 2.0, my = (y1 + y2) / 2.0, a = hypot(x2 - x1, y2 - y1) / 2, angle = atan2(y2 - y1, x2 - x1);
  double n = 0, sx = 0, sy = 0, sxx = 0, syy = 0, sxy = 0;
  for (int x = 0; x < sp->W && a > 0 && b > 0 && !sp->value.empty(); x++) {
    int best = -1;
    for (int y = 0; y < sp->H; y++) {
      double u = (x - mx) * cos(angle) + (y - my) * sin(angle), v = (y - my) * cos(angle) - (x - mx) * sin(angle);
      if (u * u / (a * a) + v * v / (b * b) <= 1 && (best < 0 || sp->value[(size_t)y * sp->W + x] > sp->value[(size_t)best * sp->W + x]))
        best = y;
    }
    if (best >= 0)
      n++, sx += x, sy += best, sxx += (double)x * x, syy += (double)best * best, sxy += (double)x * best;
  }
  double vx = sxx - sx * sx / n, vy = syy - sy * sy / n, cxy = sxy - sx * sy / n;
  bool ok = n >= 2 && vx > 0;
  *regSlope = ok ? cxy / vx : NAN;
  *intercept = ok ? (sy - *regSlope * sx) / n : NAN;
  *corr = ok ? cxy / sqrt(vx * vy) : NAN;
}

// The edges in the rectangle (bitmap pixels): black where the Sobel gradient of the shown values
// exceeds its mean by two standard deviations, white elsewhere.
EXPORT void *GetEdges(EvneSpectrogram *sp, int32_t left, int32_t top, int32_t w, int32_t h)
{
  if (sp->value.empty() || w < 1 || h < 1)
    return nullptr;
  auto v = [&](int x, int y) {
    x = std::min(std::max(left + x, 0), sp->W - 1);
    y = std::min(std::max(top + y, 0), sp->H - 1);
    return (double)sp->value[(size_t)y * sp->W + x];
  };
  std::vector<double> g((size_t)w * h);
  double mean = 0, var = 0;
  for (int y = 0; y < h; y++)
    for (int x = 0; x < w; x++) {
      double gx = v(x + 1, y - 1) + 2 * v(x + 1, y) + v(x + 1, y + 1) - v(x - 1, y - 1) - 2 * v(x - 1, y) - v(x - 1, y + 1);
      double gy = v(x - 1, y + 1) + 2 * v(x, y + 1) + v(x + 1, y + 1) - v(x - 1, y - 1) - 2 * v(x, y - 1) - v(x + 1, y - 1);
      mean += (g[(size_t)y * w + x] = hypot(gx, gy)) / g.size();
    }
  for (double e : g)
    var += (e - mean) * (e - mean) / g.size();
  std::vector<RGBQUAD> pixels(g.size());
  for (size_t i = 0; i < g.size(); i++)
    pixels[i] = g[i] > mean + 2 * sqrt(var) ? RGBQUAD{0, 0, 0, 0} : RGBQUAD{255, 255, 255, 0};
  return NewBitmap(w, h, pixels.data());
}

// Per column, m0 = the sum of the PSD times the row step over rows y1..y2 (type 0), or
// Hm0 = 4 sqrt(m0) (type 1).
static std::vector<float> Integrated(EvneSpectrogram *sp, int y1, int y2, int type)
{
  std::vector<float> q(sp->W);
  double rowStep = sp->H > 1 ? fabs(sp->f1 - sp->f0) / (sp->H - 1) : 0;
  for (int x = 0; x < sp->W; x++) {
    double m0 = 0;
    for (int y = std::max(y1, 0); y <= std::min(y2, sp->H - 1); y++)
      m0 += sp->psd[(size_t)y * sp->W + x] * rowStep;
    q[x] = type == 1 ? 4 * sqrt(m0) : m0;
  }
  return q;
}

EXPORT void IntegratedQuantity(EvneSpectrogram *sp, float *buffer, int32_t y1, int32_t y2, int32_t type)
{
  std::vector<float> q = Integrated(sp, y1, y2, type);
  std::copy(q.begin(), q.end(), buffer);
}

// A text file: '#' lines with the quantity, band, channel, file start and sampling rate, then
// one line per column, its time in seconds from the file's start, a tab and the value.
EXPORT void SaveIntegratedQuantity(EvneSpectrogram *sp, const char16_t *fileName, int32_t y1, int32_t y2, int32_t type)
{
  std::vector<float> q = Integrated(sp, y1, y2, type);
  const DataFileHeader &hd = sp->df->header;
  double rowStep = sp->H > 1 ? (sp->f1 - sp->f0) / (sp->H - 1) : 0;
  auto f = [&](int y) { return sp->reverse ? sp->f0 + y * rowStep : sp->f1 - y * rowStep; };
  std::ofstream out(Utf8(fileName));
  out.precision(9);
  out << "# " << (type == 1 ? "Hm0" : "m0") << "\n# band = " << std::min(f(y1), f(y2)) << " - " << std::max(f(y1), f(y2))
      << " Hz\n# channel = " << sp->chan << "\n# start = " << hd.start << "\n# freq = " << hd.freq << "\n";
  for (int x = 0; x < sp->W; x++)
    out << (sp->left + (x + 0.5) * sp->step) / hd.freq << '\t' << q[x] << '\n';
}
