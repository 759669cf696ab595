// QAVISwin32: the wavelet scaleogram of the series a section or point object sampled last
// (Scaleogram), and the signal restored from a band of its scales.
#include "qaviswin32.h"
#include <algorithm>
#include <cmath>

// The Fourier transform PSI(u) = integral of psi(t) exp(-iut) dt of the wavelets of WaveletType:
// 0 Gauss -t exp(-t^2/2), 1 Sombrero (1 - t^2) exp(-t^2/2), 2 Morlet pi^-1/4 exp(6it) exp(-t^2/2).
static cplx Psi(int wavelet, double u)
{
    double g = std::sqrt(2 * M_PI) * std::exp(-u * u / 2);
    if (wavelet == 0)
        return cplx(0, u * g);
    if (wavelet == 1)
        return u * u * g;
    return std::pow(M_PI, -0.25) * std::sqrt(2 * M_PI) * std::exp(-(u - 6) * (u - 6) / 2);
}

QAPI void *CScaleogramCalculate(void *generic1d, const float *scales, int32_t height, int32_t wavelet,
                                BOOL32 modulus, BOOL32 autoscale, float amplifier, float *range, float *result,
                                int32_t recY1, int32_t recY2, float *reconstructed)
{
    const std::vector<float> &s = Series(generic1d);
    int length = s.size(), m = 1;
    while (m < 2 * length)
        m <<= 1;
    double mean = 0;
    int count = 0;
    for (float v : s)
        if (!std::isnan(v)) {
            mean += v;
            count++;
        }
    mean = count ? mean / count : 0;
    std::vector<cplx> f(m), w(m);
    for (int t = 0; t < length; t++)
        f[t] = std::isnan(s[t]) ? 0 : s[t] - mean;
    Dft dft(m);
    dft(f.data());
    auto omega = [m](int k) { return 2 * M_PI * (k <= m / 2 ? k : k - m) / m; };

    // W(a, .) = IFFT(F(w) * a^1/2 * conj(PSI(a w))), the correlation with a^-1/2 psi(t/a).
    float largest = 0;
    for (int y = 0; y < height; y++) {
        for (int k = 0; k < m; k++)
            w[k] = f[k] * std::sqrt(double(scales[y])) * std::conj(Psi(wavelet, scales[y] * omega(k)));
        dft.Inverse(w.data());
        for (int x = 0; x < length; x++) {
            float &r = result[size_t(y) * length + x];
            r = modulus ? std::abs(w[x]) : w[x].real();
            largest = std::max(largest, std::fabs(r));
        }
    }
    if (autoscale)
        *range = largest > 0 ? largest : 1;
    std::vector<uint32_t> pixels(size_t(length) * height);
    for (size_t i = 0; i < pixels.size(); i++)
        pixels[i] = PaletteColour(0, modulus ? amplifier * result[i] / *range
                                             : (128 + 127 * amplifier * result[i] / *range) / 255);

    if (reconstructed) {
        double c = 0, du = 1e-3; // the admissibility constant
        for (double u = du / 2; u < 40; u += du)
            c += std::norm(Psi(wavelet, u)) / u * du;
        int y1 = std::max(recY1, 0), y2 = std::min(recY2, height - 1);
        for (int k = 0; k < m; k++) {
            double g = 0;
            for (int y = y1; y <= y2; y++) {
                double da = std::fabs(scales[std::min(y + 1, height - 1)] - scales[std::max(y - 1, 0)]);
                da /= y > 0 && y < height - 1 ? 2 : 1;
                g += std::norm(Psi(wavelet, scales[y] * std::fabs(omega(k)))) * da / scales[y] / c;
            }
            w[k] = f[k] * g;
        }
        dft.Inverse(w.data());
        for (int x = 0; x < length; x++)
            reconstructed[x] = mean + w[x].real();
    }
    return MakeBitmap(length, height, pixels);
}
