// EvneNoLib: the numerical core of EvneNo, called through DllImport("EvneNoLib.dll").
// This file: the data file and its channels, the oscillogram, masks, palettes, speed/direction,
// quantiles, and the building blocks the other files share (evnenolib.h).
#include "evnenolib.h"
#include <algorithm>
#include <charconv>
#include <climits>
#include <cmath>
#include <cstdio>
#include <cstring>
#include <ctime>
#include <fstream>
#include <string>

// ---- the data file (README, "Data file") ----

std::string Utf8(const char16_t *s)
{
  std::string r;
  for (; s && *s; s++) {
    uint32_t c = *s;
    if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
      c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
    if (c < 0x80)
      r += char(c);
    else if (c < 0x800)
      r += {char(0xC0 | c >> 6), char(0x80 | (c & 63))};
    else if (c < 0x10000)
      r += {char(0xE0 | c >> 12), char(0x80 | (c >> 6 & 63)), char(0x80 | (c & 63))};
    else
      r += {char(0xF0 | c >> 18), char(0x80 | (c >> 12 & 63)), char(0x80 | (c >> 6 & 63)), char(0x80 | (c & 63))};
  }
  return r;
}

// Copies s as NUL-terminated UTF-8 that C# can decode: cut at a character boundary, a byte that
// is not UTF-8 becomes '?'.
static void CopyText(char *dst, size_t size, const std::string &s)
{
  size_t n = 0;
  for (size_t i = 0; i < s.size();) {
    unsigned char c = s[i];
    size_t len = c < 0x80 ? 1 : c >> 5 == 6 ? 2 : c >> 4 == 14 ? 3 : c >> 3 == 30 ? 4 : 0;
    bool ok = len && i + len <= s.size();
    for (size_t k = 1; ok && k < len; k++)
      ok = (s[i + k] & 0xC0) == 0x80;
    if (!ok)
      len = 1;
    if (n + len >= size)
      break;
    if (ok)
      memcpy(dst + n, &s[i], len);
    else
      dst[n] = '?';
    n += len;
    i += len;
  }
  dst[n] = 0;
}

static std::string Trim(const std::string &s)
{
  size_t a = s.find_first_not_of(" \t\r"), b = s.find_last_not_of(" \t\r");
  return a == std::string::npos ? "" : s.substr(a, b - a + 1);
}

// "YYYY-MM-DD hh:mm:ss[.fff]" (or with 'T') or integer seconds since 1970, on the file's clock.
static bool ParseStart(const std::string &v, DataFileHeader &h)
{
  int Y, M, D, hh, mm, ss, n = 0;
  long long seconds;
  const char *s = v.c_str();
  if (sscanf(s, "%d-%d-%d%*1[ T]%d:%d:%d%n", &Y, &M, &D, &hh, &mm, &ss, &n) == 6) {
    tm t = {};
    t.tm_year = Y - 1900;
    t.tm_mon = M - 1;
    t.tm_mday = D;
    t.tm_hour = hh;
    t.tm_min = mm;
    t.tm_sec = ss;
    h.start = timegm(&t);
  } else if (sscanf(s, "%lld%n", &seconds, &n) == 1)
    h.start = seconds;
  else
    return false;
  h.milliseconds = 0;
  if (s[n] == '.')
    for (int k = 1, scale = 100; k <= 3 && isdigit((unsigned char)s[n + k]); k++, scale /= 10)
      h.milliseconds += (s[n + k] - '0') * scale;
  return true;
}

// One sample of every channel: numbers separated by blanks, ',' or ';'; NaN, or nothing between
// two ',' or ';', is a missing value.
static bool ParseRow(const char *s, const char *end, std::vector<float> &v)
{
  v.clear();
  for (;;) {
    while (s < end && (*s == ' ' || *s == '\t' || *s == '\r'))
      s++;
    if (s == end)
      return !v.empty();
    float x = NAN;
    if (*s != ',' && *s != ';') {
      if (*s == '+')
        s++;
      auto r = std::from_chars(s, end, x);
      if (r.ec != std::errc())
        return false;
      s = r.ptr;
      while (s < end && (*s == ' ' || *s == '\t' || *s == '\r'))
        s++;
    }
    v.push_back(x);
    if (s < end && (*s == ',' || *s == ';'))
      s++;
  }
}

// Reads the header and, if rows is given, the samples row by row. Returns 0, -2 when the file
// can't be opened, -3 when it is not of this form, -4 when it has no data rows.
static int ReadDataFile(const std::string &path, DataFileHeader &h, std::vector<float> *rows)
{
  std::ifstream f(path, std::ios::binary);
  if (!f)
    return -2;
  memset(&h, 0, sizeof h);
  h.freq = 1;
  std::string line, names, units;
  std::vector<float> v;
  while (std::getline(f, line)) {
    size_t p = line.find_first_not_of(" \t\r");
    if (p == std::string::npos)
      continue;
    if (line[p] == '#') {
      size_t eq = line.find('=');
      if (eq == std::string::npos)
        continue;
      std::string key = Trim(line.substr(p + 1, eq - p - 1)), value = Trim(line.substr(eq + 1));
      std::transform(key.begin(), key.end(), key.begin(), ::tolower);
      if (key == "freq") {
        auto r = std::from_chars(value.data(), value.data() + value.size(), h.freq);
        if (r.ec != std::errc() || !(h.freq > 0))
          return -3;
      } else if (key == "start") {
        if (!ParseStart(value, h))
          return -3;
      } else if (key == "names")
        names = value;
      else if (key == "units")
        units = value;
      continue;
    }
    if (!ParseRow(line.data() + p, line.data() + line.size(), v) || (h.npoints && (int)v.size() != h.nchan))
      return -3;
    h.nchan = v.size();
    h.npoints++;
    if (rows)
      rows->insert(rows->end(), v.begin(), v.end());
  }
  if (!h.npoints)
    return -4;
  // Channels beyond the names given are named chN.
  for (int c = names.empty() ? 0 : std::count(names.begin(), names.end(), ';') + 1; c < h.nchan; c++)
    names += (c ? "; ch" : "ch") + std::to_string(c + 1);
  CopyText(h.chanNames, sizeof h.chanNames, names);
  CopyText(h.units, sizeof h.units, units);
  return 0;
}

EXPORT int32_t LoadFileHeader(const char16_t *fileName, DataFileHeader *header)
{
  DataFileHeader h;
  int r = ReadDataFile(Utf8(fileName), h, nullptr);
  if (!r)
    *header = h;
  return r;
}

// narrowFileName is the same file's name as narrow (UTF-8) text, read when fileName is empty.
EXPORT EvneDataFile *OpenDataFile(const char16_t *fileName, const char *narrowFileName, DataFileHeader *dfh)
{
  std::string path = fileName && *fileName ? Utf8(fileName) : narrowFileName ? narrowFileName : "";
  DataFileHeader h;
  std::vector<float> rows;
  if (ReadDataFile(path, h, &rows))
    return nullptr;
  EvneDataFile *df = new EvneDataFile{h, {}, h.nchan};
  for (int c = 0; c < h.nchan; c++) {
    std::vector<float> &d = df->channels[c].data;
    d.resize(h.npoints);
    for (int i = 0; i < h.npoints; i++)
      d[i] = rows[(size_t)i * h.nchan + c];
  }
  *dfh = h;
  return df;
}

EXPORT void CloseDataFile(EvneDataFile *df)
{
  delete df;
}

// ---- channels and sources ----

Channel *FindChannel(EvneDataFile *df, int chan)
{
  auto it = df->channels.find(chan);
  return it == df->channels.end() ? nullptr : &it->second;
}

bool ReadSource(EvneDataFile *df, int chan, bool corr, bool rec, int &left, int &right, std::vector<float> &x)
{
  const std::vector<float> *v;
  int begin = 0, length = df->header.npoints;
  if (corr) {
    auto it = df->correlations.find({chan, rec});
    if (it == df->correlations.end())
      return false;
    v = &it->second;
    length = v->size();
  } else {
    Channel *c = FindChannel(df, chan);
    if (!c || (rec && c->rec.empty()))
      return false;
    v = rec ? &c->rec : &c->data;
    begin = rec ? c->recLeft : 0;
  }
  left = std::max(left, 0);
  right = std::min(right, length - 1);
  if (left > right)
    return false;
  x.assign(right - left + 1, 0.f);
  for (int i = std::max(left, begin); i <= right && i - begin < (int)v->size(); i++)
    x[i - left] = (*v)[i - begin];
  return true;
}

void Interpolate(float *x, int n, int a, int b)
{
  float y0 = a > 0 ? x[a - 1] : b < n - 1 ? x[b + 1] : 0, y1 = b < n - 1 ? x[b + 1] : y0;
  for (int i = a; i <= b; i++)
    x[i] = y0 + (y1 - y0) * (i - a + 1) / (b - a + 2);
}

// Bridges each run of missing (NaN) samples with a line.
static void FillGaps(std::vector<float> &v)
{
  int n = v.size();
  for (int a = 0; a < n; a++)
    if (std::isnan(v[a])) {
      int b = a;
      while (b + 1 < n && std::isnan(v[b + 1]))
        b++;
      Interpolate(v.data(), n, a, b);
      a = b;
    }
}

bool Samples(EvneDataFile *df, int chan, bool rec, int left, int right, std::vector<double> &x)
{
  std::vector<float> v;
  if (!ReadSource(df, chan, false, rec, left, right, v))
    return false;
  FillGaps(v);
  x.assign(v.begin(), v.end());
  return true;
}

void PixelMap(const float *x, const float *mask, int left, int right, int n, bool xlog,
              float *outMax, float *outMin, float *outAvg)
{
  int L = right - left + 1;
  auto bin = [&](int p) {
    int k = (int)((left + 1) * pow((right + 1.0) / (left + 1), (double)p / n));
    return std::min(std::max(k, left), right) - left;
  };
  for (int p = 0; p < n; p++) {
    int a, b;
    if (xlog) {
      a = bin(p);
      b = outMin ? std::max(a, bin(p + 1) - 1) : a;
    } else if (n >= L) {
      double t = n == L ? p : (double)p * (right - left) / n, f = t - (int)t;
      int i = t;
      float v = f > 0 && i + 1 < L ? x[i] + (x[i + 1] - x[i]) * f : x[i];
      for (float *o : {outMax, outMin, outAvg})
        if (o)
          o[p] = v;
      continue;
    } else {
      a = (int64_t)p * L / n;
      b = (int64_t)(p + 1) * L / n - 1;
    }
    float mx = NAN, mn = NAN;
    double sum = 0;
    int count = 0;
    for (int i = a; i <= b; i++) {
      if (std::isnan(x[i]) || (mask && mask[i]))
        continue;
      if (!count || x[i] > mx)
        mx = x[i];
      if (!count || x[i] < mn)
        mn = x[i];
      sum += x[i];
      count++;
    }
    float avg = count ? sum / count : NAN;
    if (outMax)
      outMax[p] = outMin ? mx : avg;
    if (outMin)
      outMin[p] = mn;
    if (outAvg)
      outAvg[p] = avg;
  }
}

EXPORT BOOL32 GetPoints(EvneDataFile *df, int32_t chan, BOOL32 corr, BOOL32 rec, int32_t left, int32_t right, int32_t n,
                        float *bufferMax, float *bufferMin, float *stats, int32_t maskId)
{
  std::vector<float> x, m;
  if (n <= 0 || !ReadSource(df, chan, corr, rec, left, right, x))
    return 0;
  int l = left, r = right;
  const float *mask = maskId >= 0 && ReadSource(df, maskId, false, false, l, r, m) ? m.data() : nullptr;
  if (stats) // Analysis histograms these samples, and NaN has no bucket: gaps are bridged as in every analysis
    FillGaps(x);
  PixelMap(x.data(), mask, left, right, n, false, bufferMax, bufferMin, nullptr);
  if (stats) {
    // mean, variance, standard deviation, skewness, excess kurtosis, max, min (Analysis.cs)
    double sum = 0, m2 = 0, m3 = 0, m4 = 0;
    float mx = 0, mn = 0;
    int count = 0;
    for (size_t i = 0; i < x.size(); i++)
      if (!std::isnan(x[i]) && !(mask && mask[i])) {
        mx = count ? std::max(mx, x[i]) : x[i];
        mn = count ? std::min(mn, x[i]) : x[i];
        sum += x[i];
        count++;
      }
    double mean = count ? sum / count : 0;
    for (size_t i = 0; i < x.size(); i++)
      if (!std::isnan(x[i]) && !(mask && mask[i])) {
        double d = x[i] - mean;
        m2 += d * d;
        m3 += d * d * d;
        m4 += d * d * d * d;
      }
    double var = count > 1 ? m2 / (count - 1) : 0;
    if (count) {
      m2 /= count;
      m3 /= count;
      m4 /= count;
    }
    float s[7] = {float(mean), float(var), float(sqrt(var)), float(m2 > 0 ? m3 / pow(m2, 1.5) : 0),
                  float(m2 > 0 ? m4 / (m2 * m2) - 3 : 0), mx, mn};
    memcpy(stats, s, sizeof s);
  }
  return 1;
}

EXPORT BOOL32 GetLimits(EvneDataFile *df, int32_t chan, BOOL32 corr, BOOL32 rec, float *max, float *min, int32_t *maxi)
{
  std::vector<float> x;
  int left = 0, right = INT_MAX, imax = -1;
  if (!ReadSource(df, chan, corr, rec, left, right, x))
    return 0;
  for (int i = 0; i < (int)x.size(); i++) {
    if (std::isnan(x[i]))
      continue;
    if (imax < 0 || x[i] > *max)
      *max = x[i];
    if (imax < 0 || x[i] < *min)
      *min = x[i];
    if (imax < 0 || fabs(x[i]) > fabs(x[imax]))
      imax = i;
  }
  if (imax >= 0)
    *maxi = imax;
  return 1;
}

EXPORT void GetMaskPoints(EvneDataFile *df, int32_t chan, int32_t left, int32_t right, int32_t n, float *buffer)
{
  std::vector<float> m;
  if (!ReadSource(df, chan, false, false, left, right, m))
    return;
  for (float &v : m)
    v = v != 0;
  // A pixel is missing (1) only when every sample in it is.
  PixelMap(m.data(), nullptr, left, right, n, false, nullptr, buffer, nullptr);
}

// y[t] = d + sum of alpha[k] * channel ids[k] at t - tau[k] (clamped to the file); n = 0 makes an
// empty mask channel.
EXPORT int32_t NewChannel(EvneDataFile *df, int32_t n, int32_t *ids, float *alpha, int32_t *tau, float d)
{
  int np = df->header.npoints;
  std::vector<float> y(np, d);
  for (int k = 0; k < n; k++) {
    Channel *c = FindChannel(df, ids[k]);
    if (!c)
      return -1;
    for (int t = 0; t < np; t++)
      y[t] += alpha[k] * c->data[std::min(std::max(t - tau[k], 0), np - 1)];
  }
  df->channels[df->nextId].data = std::move(y);
  return df->nextId++;
}

EXPORT BOOL32 RemoveChannel(EvneDataFile *df, int32_t chan)
{
  if (!df->channels.erase(chan))
    return 0;
  df->spectra.erase({chan, false});
  df->spectra.erase({chan, true});
  df->welch.erase(chan);
  for (auto it = df->correlations.begin(); it != df->correlations.end();)
    if (it->first.first >> 16 == chan || (it->first.first & 0xFFFF) == chan)
      it = df->correlations.erase(it);
    else
      ++it;
  return 1;
}

// With a mask channel the range is marked missing there; without one it is bridged by a line.
EXPORT void DeleteRange(EvneDataFile *df, int32_t chanId, int32_t left, int32_t right, int32_t method, int32_t maskChannelId)
{
  if (maskChannelId >= 0) {
    if (Channel *m = FindChannel(df, maskChannelId))
      std::fill(m->data.begin() + left, m->data.begin() + right + 1, 1.f);
  } else if (Channel *c = FindChannel(df, chanId))
    Interpolate(c->data.data(), c->data.size(), left, right);
}

// ---- speed/direction and the rose ----

EXPORT void GetSpeedDirectionPoints(EvneDataFile *df, int32_t speedChan, int32_t dirChan, int32_t left, int32_t right, int32_t n,
                                    float *speedBuffer, float *dirBuffer, BOOL32 findAverages, BOOL32 degrees, int32_t maskChanId)
{
  std::vector<float> s, d, m;
  int l = left, r = right;
  if (!ReadSource(df, speedChan, false, false, left, right, s) || !ReadSource(df, dirChan, false, false, l, r, d))
    return;
  bool masked = maskChanId >= 0 && ReadSource(df, maskChanId, false, false, l, r, m);
  int L = s.size();
  double k = degrees ? M_PI / 180 : 1;
  for (int p = 0; p < n; p++) {
    int a = (int64_t)p * L / n, b = std::max(a, int((int64_t)(p + 1) * L / n - 1)), first = -1, count = 0;
    double U = 0, V = 0;
    for (int i = a; i <= b; i++)
      if (!std::isnan(s[i]) && !std::isnan(d[i]) && !(masked && m[i])) {
        if (first < 0)
          first = i;
        U += s[i] * cos(d[i] * k);
        V += s[i] * sin(d[i] * k);
        count++;
      }
    // a vector average of the group, or its first sample as it is; 0 where all are missing
    bool average = findAverages && b > a && count;
    speedBuffer[p] = average ? hypot(U, V) / count : count ? s[first] : 0;
    dirBuffer[p] = average ? atan2(V, U) / k : count ? d[first] : 0;
  }
}

EXPORT float GetQuantile(EvneDataFile *df, int32_t chan, float level)
{
  Channel *c = FindChannel(df, chan);
  if (!c)
    return NAN;
  std::vector<float> x;
  for (float v : c->data)
    if (!std::isnan(v))
      x.push_back(v);
  if (x.empty())
    return NAN;
  std::sort(x.begin(), x.end());
  double h = level * (x.size() - 1);
  size_t i = h;
  return i + 1 < x.size() ? x[i] + (x[i + 1] - x[i]) * (h - i) : x[i];
}

// ---- palettes, bitmaps, progress ----

void Palette(int id, RGBQUAD *colors)
{
  auto clamp = [](double v) { return std::min(std::max(v, 0.0), 1.0); };
  for (int i = 0; i < 256; i++) {
    double t = i / 255.0, r, g, b;
    switch (id) {
    case 1: // GREY
      r = g = b = t;
      break;
    case 2: // HOT
      r = clamp(3 * t), g = clamp(3 * t - 1), b = clamp(3 * t - 2);
      break;
    case 3: // COPPER
      r = std::min(1.0, 1.25 * t), g = 0.7812 * t, b = 0.4975 * t;
      break;
    case 4: // COOL
      r = t, g = 1 - t, b = 1;
      break;
    default: // JET
      r = clamp(1.5 - fabs(4 * t - 3)), g = clamp(1.5 - fabs(4 * t - 2)), b = clamp(1.5 - fabs(4 * t - 1));
    }
    colors[i] = {uint8_t(lround(b * 255)), uint8_t(lround(g * 255)), uint8_t(lround(r * 255)), 0};
  }
}

EXPORT void GetPalette(int32_t id, RGBQUAD *buffer)
{
  Palette(id, buffer);
}

extern "C" {
int GdiplusStartup(uintptr_t *token, const void *input, void *output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, uint8_t *scan0, void **bitmap);
int GdipBitmapLockBits(void *bitmap, const int *rect, unsigned flags, int format, void *data);
int GdipBitmapUnlockBits(void *bitmap, void *data);
}

void *NewBitmap(int w, int h, const RGBQUAD *pixels)
{
  // GDI+ must be started before a bitmap is made, even if the managed side hasn't yet.
  static int started = [] {
    struct { uint32_t version; void *callback; int32_t noThread, noCodecs; } input = {1, nullptr, 0, 0};
    uintptr_t token;
    return GdiplusStartup(&token, &input, nullptr);
  }();
  (void)started;
  const int ARGB32 = 0x26200A, WriteOnly = 2;
  void *bitmap = nullptr;
  if (GdipCreateBitmapFromScan0(w, h, 0, ARGB32, nullptr, &bitmap))
    return nullptr;
  // libgdiplus's BitmapData is longer than GDI+'s, hence the padding.
  struct { uint32_t width, height; int32_t stride, format; uint8_t *scan0; uintptr_t reserved; uint8_t pad[256]; } data;
  int rect[4] = {0, 0, w, h};
  GdipBitmapLockBits(bitmap, rect, WriteOnly, ARGB32, &data);
  for (int y = 0; y < h; y++) {
    RGBQUAD *row = (RGBQUAD *)(data.scan0 + (ptrdiff_t)y * data.stride);
    for (int x = 0; x < w; x++) {
      row[x] = pixels[(size_t)y * w + x];
      row[x].rgbReserved = 255;
    }
  }
  GdipBitmapUnlockBits(bitmap, &data);
  return bitmap;
}

static int (*progressProc)(int percent);

EXPORT void SetProgressProc(int32_t (*proc)(int32_t percent))
{
  progressProc = proc;
}

int Progress(int percent)
{
  return progressProc ? progressProc(percent) : 0;
}

// ---- numerical building blocks ----

static void Radix2(std::vector<cplx> &a, bool inverse)
{
  size_t n = a.size();
  for (size_t i = 1, j = 0; i < n; i++) {
    size_t bit = n >> 1;
    for (; j & bit; bit >>= 1)
      j ^= bit;
    j ^= bit;
    if (i < j)
      std::swap(a[i], a[j]);
  }
  for (size_t len = 2; len <= n; len <<= 1) {
    std::vector<cplx> w(len / 2);
    for (size_t k = 0; k < len / 2; k++)
      w[k] = std::polar(1.0, (inverse ? 2 : -2) * M_PI * k / len);
    for (size_t i = 0; i < n; i += len)
      for (size_t k = 0; k < len / 2; k++) {
        cplx u = a[i + k], v = a[i + k + len / 2] * w[k];
        a[i + k] = u + v;
        a[i + k + len / 2] = u - v;
      }
  }
}

// Lengths other than powers of two go through Bluestein's chirp transform.
void FFT(std::vector<cplx> &a, bool inverse)
{
  size_t n = a.size(), m = 1;
  if (!(n & (n - 1))) {
    Radix2(a, inverse);
    return;
  }
  while (m < 2 * n - 1)
    m <<= 1;
  std::vector<cplx> w(n), A(m), B(m);
  for (size_t k = 0; k < n; k++) {
    w[k] = std::polar(1.0, (inverse ? M_PI : -M_PI) * (double)((uint64_t)k * k % (2 * n)) / n);
    A[k] = a[k] * w[k];
    B[k] = std::conj(w[k]);
    if (k)
      B[m - k] = B[k];
  }
  Radix2(A, false);
  Radix2(B, false);
  for (size_t k = 0; k < m; k++)
    A[k] *= B[k];
  Radix2(A, true);
  for (size_t k = 0; k < n; k++)
    a[k] = A[k] * w[k] / (double)m;
}

std::vector<double> Window(const WindowingParam &w, int n)
{
  std::vector<double> v(n, 1.0);
  double r = w.winFactor;
  for (int i = 0; i < n; i++) {
    double x = n > 1 ? i / (n - 1.0) : 0.5, c = cos(2 * M_PI * x);
    switch (w.winType) {
    case Hann:
      v[i] = 0.5 - 0.5 * c;
      break;
    case Hamming:
      v[i] = 0.54 - 0.46 * c;
      break;
    case Tukey: // a cosine taper over the fraction r: 0 rectangular, 1 Hann
      if (std::min(x, 1 - x) < r / 2)
        v[i] = 0.5 - 0.5 * cos(2 * M_PI * std::min(x, 1 - x) / r);
      break;
    case Gaussian: // r is sigma relative to half the length
      v[i] = exp(-0.5 * pow((x - 0.5) / (r / 2), 2));
      break;
    case Blackman:
      v[i] = 0.42 - 0.5 * c + 0.08 * cos(4 * M_PI * x);
      break;
    }
  }
  return v;
}

// Subtracts the least-squares polynomial, built from polynomials orthogonal on the abscissa
// scaled to [-1, 1] (Forsythe's three-term recurrence).
void Detrend(std::vector<double> &x, int degree)
{
  int n = x.size();
  if (degree < 0 || !n)
    return;
  degree = std::min(degree, n - 1);
  std::vector<double> t(n), p(n, 1.0), q(n, 0.0);
  for (int i = 0; i < n; i++)
    t[i] = n > 1 ? 2.0 * i / (n - 1) - 1 : 0;
  double ppPrev = 1;
  for (int k = 0;; k++) {
    double pp = 0, xp = 0, tpp = 0;
    for (int i = 0; i < n; i++) {
      pp += p[i] * p[i];
      xp += x[i] * p[i];
      tpp += t[i] * p[i] * p[i];
    }
    for (int i = 0; i < n; i++)
      x[i] -= xp / pp * p[i];
    if (k == degree)
      break;
    double a = tpp / pp, b = k ? pp / ppPrev : 0;
    for (int i = 0; i < n; i++) {
      double r = (t[i] - a) * p[i] - b * q[i];
      q[i] = p[i];
      p[i] = r;
    }
    ppPrev = pp;
  }
}
