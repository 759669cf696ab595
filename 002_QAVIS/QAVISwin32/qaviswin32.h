// QAVISwin32: what the parts of the native core of QAVIS share (screen source, values,
// statistics, DFT, colour maps, bitmaps).
#pragma once
#include <complex>
#include <cstdint>
#include <vector>

#define QAPI extern "C" __attribute__((visibility("default")))

typedef int32_t BOOL32; // C# bool arrives as a 4-byte BOOL
typedef std::complex<double> cplx;

// Screen pixels come as 0x00RRGGBB, row by row; this bit marks a pixel outside the screen.
const uint32_t OFFSCREEN = 0x01000000;

// The w x h pixels at (x, y) of the screen.
std::vector<uint32_t> Capture(int x, int y, int w, int h);

// The value of a pixel through the source channel or the palette; false when it has none.
bool Value(uint32_t rgb, float &value);
// The value range of the source: histograms and source pictures span it.
float Low();
float High();
float DefaultValue();

// Statistics (mean, variance, deviation, skewness, excess kurtosis, max, min) and the 256-bin
// histogram over the value range; either pointer may be NULL.
void Statistics(const std::vector<float> &values, float *stats, int32_t *hist);

// Window function of the ApFunction values: 0 none, 1 Hann, 2 (or any other) Hamming.
std::vector<double> Apodization(int apfunc, int n);

// Forward DFT of exactly n points (radix 2, or Bluestein for other lengths), in place.
class Dft
{
public:
    explicit Dft(int n);
    void operator()(cplx *a, int stride = 1);
    void Inverse(cplx *a, int stride = 1); // with its 1/n
private:
    int n, m;
    std::vector<cplx> chirp, kernel, work;
};

// The series a Spectrum1d or Spectrum0d object (void* of Create) sampled last, before smoothing:
// the section, or the mean series of the point; NaN where there is none.
const std::vector<float> &Series(void *generic1d);

// Colour of t in [0, 1] (NaN as 0) through the palette 0 JET, 1 GREY, 2 HOT, as 0xFFRRGGBB.
uint32_t PaletteColour(int palette, double t);

// A libgdiplus bitmap (the HBITMAP of Mono) of w x h pixels 0xFFRRGGBB.
void *MakeBitmap(int w, int h, std::vector<uint32_t> &pixels);
extern "C" int GdipDisposeImage(void *image);
