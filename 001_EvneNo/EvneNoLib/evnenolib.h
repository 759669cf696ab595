// EvneNoLib internals shared by its .cpp files: the structs the C# side passes, the data file
// with its channels and caches, and the numerical building blocks.
#pragma once
#include <cstdint>
#include <complex>
#include <map>
#include <string>
#include <utility>
#include <vector>

#define EXPORT extern "C"
typedef int32_t BOOL32;   // every C# bool crosses as a 4-byte int
const int BR_CANCEL = -1; // returned by a calculation the progress callback cancelled

struct DataFileHeader {   // DataFileHeader.cs, 1184 bytes
  int32_t nchan, npoints;
  double freq;            // Hz
  int64_t start;          // seconds since 1970 on the file's clock
  int32_t milliseconds;
  char chanNames[1024];   // ';'-separated, UTF-8
  char units[128];
  int32_t framesPerSec;   // 0: the argument is time
};
struct WindowingParam { double winFactor; int32_t winType; };
enum { Rectangular, Hann, Hamming, Tukey, Gaussian, Blackman };
struct PeriodogramParam { int32_t polyfitDegree; WindowingParam winParam; int32_t zeroOption; int32_t smoothingWindow; };
enum { ZeroKeep, ZeroNull, ZeroExtrapolate };
struct WelchParam { int32_t polyfitDegree; WindowingParam winParam; int32_t fftSize; int32_t overlap; };
struct SpectrumDisplayParam { int32_t spectrumMethod; BOOL32 dB; BOOL32 xlog; float max; float min; };
enum { Amplitude, PSD };
struct CrossSpectrumDisplayParam { int32_t displayMode; BOOL32 xlog; float max; float min; };
enum { Real, Im, Module, Phase, Coherency, FilterAFC };
struct RGBQUAD { uint8_t rgbBlue, rgbGreen, rgbRed, rgbReserved; };

struct Channel {
  std::vector<float> data;  // npoints samples, NaN where the file has none
  std::vector<float> rec;   // reconstructed copy of samples recLeft.. (Reconstruct), read with rec = true
  int recLeft = 0;
};

// A one-sided power spectral density, bins 0..N/2, with what the display needs to rescale it.
struct Spectrum {
  std::vector<double> P;    // c_k |X_k|^2 / (fs U)
  int N = 0;                // FFT length
  double fs = 1, U = 1, S = 1; // sampling rate, sum of w^2, sum of w
};

struct EvneDataFile {
  DataFileHeader header;
  std::map<int, Channel> channels;                        // file channels 0..nchan-1, then added ones
  int nextId;
  std::map<std::pair<int, bool>, Spectrum> spectra;       // CalculateSpectrum, by (chan, rec)
  std::map<int, Spectrum> welch;                          // CalculateWelchSpectrum, by chan
  std::map<std::pair<int, bool>, std::vector<float>> correlations; // Correlate, by (id, rec)
  int wavelet = 2;                                        // of the last CreateScalogram, for Reconstruct (Morlet)
};

std::string Utf8(const char16_t *s);
Channel *FindChannel(EvneDataFile *df, int chan);
// The values of a GetPoints/GetLimits source: channel chan, its reconstructed copy (rec; 0 where it
// covers nothing) or the correlation function of id chan (corr). left/right are clamped to the
// source; false for an unknown source or an empty range.
bool ReadSource(EvneDataFile *df, int chan, bool corr, bool rec, int &left, int &right, std::vector<float> &x);
// Samples left..right of chan (or its reconstructed copy) for analysis, gaps filled linearly.
bool Samples(EvneDataFile *df, int chan, bool rec, int left, int right, std::vector<double> &x);
// Fills x[a..b] on the line from x[a-1] to x[b+1] (constant at the ends).
void Interpolate(float *x, int n, int a, int b);
// Maps x[0..right-left] (bins or samples left..right) onto n pixels: n == L copies,
// n < L gives max/min (mean with one buffer) per group skipping masked (mask != 0) and NaN values
// (NaN where none is left), n > L interpolates; xlog spaces the groups geometrically. Any output
// may be NULL.
void PixelMap(const float *x, const float *mask, int left, int right, int n, bool xlog,
              float *outMax, float *outMin, float *outAvg);

typedef std::complex<double> cplx;
void FFT(std::vector<cplx> &a, bool inverse = false); // any length; the inverse is not divided by n
std::vector<double> Window(const WindowingParam &w, int n);
void Detrend(std::vector<double> &x, int degree);     // -1 none, 0 mean, d least-squares polynomial
void Palette(int id, RGBQUAD *colors);                // 256 entries: JET, GREY, HOT, COPPER, COOL
void *NewBitmap(int w, int h, const RGBQUAD *pixels); // a libgdiplus bitmap (HBITMAP for C#), rows top down
// The palette's colour of each value, min..max mapped linearly (or logarithmically) onto it.
std::vector<RGBQUAD> Colours(const std::vector<float> &v, int palette, float max, float min, bool log);
int Progress(int percent);                            // nonzero: the user cancelled
