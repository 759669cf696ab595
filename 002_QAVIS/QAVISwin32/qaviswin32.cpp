// QAVISwin32: the native core of QAVIS, called through DllImport("QAVISwin32.dll").
// This part: the screen source (X11, with Composite to leave the selector windows out), how a
// pixel becomes a value (source channel, palette file, palette on the screen), statistics, the
// DFT, colour maps, bitmaps and the magnifier.
#include "qaviswin32.h"
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/extensions/Xcomposite.h>
#include <algorithm>
#include <cmath>
#include <cstdio>
#include <cstring>
#include <unordered_map>

typedef struct { int32_t left, top, right, bottom; } RECT;

// Screen source

static Display *display;
static bool composite;

static bool Open()
{
    if (!display && (display = XOpenDisplay(nullptr))) {
        int event, error;
        // Automatic redirection keeps every top-level window's own picture, so a capture can be
        // put together without the selector windows that lie over the pixels they select.
        composite = XCompositeQueryExtension(display, &event, &error);
        if (composite)
            XCompositeRedirectSubwindows(display, DefaultRootWindow(display), CompositeRedirectAutomatic);
    }
    return display;
}

static int IgnoreErrors(Display *, XErrorEvent *) { return 0; }

static bool IsSelector(Window w, int depth)
{
    char *name = nullptr;
    bool found = XFetchName(display, w, &name) && name && !strcmp(name, "QAVIS selector");
    if (name)
        XFree(name);
    Window root, parent, *children = nullptr;
    unsigned int n = 0;
    if (found || !depth || !XQueryTree(display, w, &root, &parent, &children, &n))
        return found;
    for (unsigned int i = 0; i < n && !found; i++)
        found = IsSelector(children[i], depth - 1);
    if (children)
        XFree(children);
    return found;
}

// Copies w x h pixels of d at (x, y) to out (rows of stride pixels).
static void Paste(Drawable d, int x, int y, int w, int h, uint32_t *out, int stride)
{
    XImage *image = XGetImage(display, d, x, y, w, h, AllPlanes, ZPixmap);
    if (!image)
        return;
    for (int j = 0; j < h; j++)
        for (int i = 0; i < w; i++)
            out[j * stride + i] = XGetPixel(image, i, j) & 0xFFFFFF;
    XDestroyImage(image);
}

std::vector<uint32_t> Capture(int x, int y, int w, int h)
{
    std::vector<uint32_t> out(size_t(std::max(w, 0)) * std::max(h, 0), OFFSCREEN);
    if (!Open())
        return out;
    Window root = DefaultRootWindow(display);
    int x1 = std::max(x, 0), y1 = std::max(y, 0);
    int x2 = std::min(x + w, DisplayWidth(display, DefaultScreen(display)));
    int y2 = std::min(y + h, DisplayHeight(display, DefaultScreen(display)));
    if (x1 >= x2 || y1 >= y2)
        return out;
    uint32_t *first = &out[size_t(y1 - y) * w + x1 - x];
    for (int j = 0; j < y2 - y1; j++)
        std::fill(first + j * w, first + j * w + x2 - x1, 0);
    XErrorHandler previous = XSetErrorHandler(IgnoreErrors); // a window may vanish meanwhile
    Window parent, *children = nullptr;
    unsigned int n = 0;
    if (!composite || !XQueryTree(display, root, &root, &parent, &children, &n))
        Paste(root, x1, y1, x2 - x1, y2 - y1, first, w);
    // The top-level windows, bottom to top, each from its own picture.
    for (unsigned int i = 0; i < n; i++) {
        XWindowAttributes a;
        if (!XGetWindowAttributes(display, children[i], &a) || a.map_state != IsViewable
            || a.c_class != InputOutput || IsSelector(children[i], 2))
            continue;
        int wx = a.x + a.border_width, wy = a.y + a.border_width;
        int l = std::max(x1, wx), t = std::max(y1, wy);
        int r = std::min(x2, wx + a.width), b = std::min(y2, wy + a.height);
        if (l < r && t < b)
            Paste(children[i], l - wx, t - wy, r - l, b - t, &out[size_t(t - y) * w + l - x], w);
    }
    if (children)
        XFree(children);
    XSync(display, False);
    XSetErrorHandler(previous);
    return out;
}

// Mono draws the selector windows opaque (no TransparencyKey on X), where a screen copy on
// Windows leaves such layered windows out; so they are always left out here, whatever is asked.
QAPI void SetExcludeSelectors(BOOL32 value)
{
    Open();
}

// Values

enum { Channel, FilePalette, ScreenPalette };
static int mode = Channel, sourceType;
static float low = 0, high = 255, defaultValue;
static std::unordered_map<uint32_t, float> table;

float Low() { return low; }
float High() { return high; }
float DefaultValue() { return defaultValue; }

bool Value(uint32_t rgb, float &value)
{
    value = defaultValue;
    if (rgb & OFFSCREEN)
        return false;
    if (mode == Channel) {
        int r = rgb >> 16 & 255, g = rgb >> 8 & 255, b = rgb & 255;
        value = sourceType == 0 ? (r + g + b) / 3.0f : sourceType == 1 ? r : sourceType == 2 ? g : b;
        return true;
    }
    auto i = table.find(rgb);
    if (i == table.end())
        return false;
    value = i->second;
    return true;
}

static void UsePalette(int newMode, std::unordered_map<uint32_t, float> &colours, float minValue,
                       float maxValue, float defaultV)
{
    mode = newMode;
    table.swap(colours);
    low = minValue;
    high = maxValue;
    defaultValue = defaultV;
}

// 0 intensity, 1 R, 2 G, 3 B, over 0..255.
QAPI void SetSourceType(int32_t type)
{
    std::unordered_map<uint32_t, float> none;
    UsePalette(Channel, none, 0, 255, 0);
    sourceType = type;
}

// The palette file has one "R G B" line per index. Indices minI..maxI span minValue..maxValue,
// the others and unknown colours carry no value. False when the file cannot be read.
QAPI BOOL32 SetSourcePalette(const char *fileName, float minValue, float maxValue, float defaultV,
                             int32_t minI, int32_t maxI)
{
    FILE *file = fileName ? fopen(fileName, "r") : nullptr;
    if (!file)
        return 0;
    std::unordered_map<uint32_t, float> colours;
    int r, g, b, i = 0;
    for (; i < 256 && fscanf(file, "%d %d %d", &r, &g, &b) == 3; i++)
        if (i >= minI && i <= maxI)
            colours.emplace((r & 255) << 16 | (g & 255) << 8 | (b & 255),
                            maxI == minI ? minValue : minValue + (i - minI) * (maxValue - minValue) / (maxI - minI));
    fclose(file);
    if (!i)
        return 0;
    UsePalette(FilePalette, colours, minValue, maxValue, defaultV);
    return 1;
}

// The colour bar on the screen in rect runs from minValue to maxValue, left to right when
// it is wide, bottom to top when it is tall; its middle line is read. With exact borders the end
// pixels are exactly minValue and maxValue, otherwise each run of one colour takes the value of
// its centre.
QAPI void LoadScreenColorTable(RECT rect, float minValue, float maxValue, float defaultV, BOOL32 exactBorders)
{
    int w = rect.right - rect.left, h = rect.bottom - rect.top;
    std::vector<uint32_t> screen = Capture(rect.left, rect.top, w, h);
    bool wide = w >= h;
    int n = wide ? w : h;
    auto colour = [&](int k) { return wide ? screen[size_t(h / 2) * w + k] : screen[size_t(h - 1 - k) * w + w / 2]; };
    std::unordered_map<uint32_t, float> colours;
    for (int k = 0, end; k < n; k = end) {
        for (end = k + 1; !exactBorders && end < n && colour(end) == colour(k); end++)
            ;
        double position = exactBorders ? (n > 1 ? k / (n - 1.0) : 0) : (k + end) / 2.0 / n;
        if (!(colour(k) & OFFSCREEN))
            colours.emplace(colour(k), minValue + position * (maxValue - minValue));
    }
    UsePalette(ScreenPalette, colours, minValue, maxValue, defaultV);
}

// Numerics

void Statistics(const std::vector<float> &values, float *stats, int32_t *hist)
{
    if (hist) {
        std::fill(hist, hist + 256, 0);
        for (float v : values)
            hist[int(std::clamp(std::floor((v - low) / (high - low) * 256.0), 0.0, 255.0))]++;
    }
    if (!stats)
        return;
    double n = values.size(), mean = 0, m2 = 0, m3 = 0, m4 = 0;
    for (float v : values)
        mean += v;
    mean /= n;
    for (float v : values) {
        double d = v - mean;
        m2 += d * d / n;
        m3 += d * d * d / n;
        m4 += d * d * d * d / n;
    }
    const float nan = NAN;
    stats[0] = n ? mean : nan;
    stats[1] = n > 1 ? m2 * n / (n - 1) : nan;
    stats[2] = std::sqrt(stats[1]);
    stats[3] = m2 > 0 ? m3 / std::pow(m2, 1.5) : nan;
    stats[4] = m2 > 0 ? m4 / (m2 * m2) - 3 : nan;
    stats[5] = n ? *std::max_element(values.begin(), values.end()) : nan;
    stats[6] = n ? *std::min_element(values.begin(), values.end()) : nan;
}

std::vector<double> Apodization(int apfunc, int n)
{
    std::vector<double> w(n, 1.0);
    for (int i = 0; apfunc && n > 1 && i < n; i++) {
        double c = std::cos(2 * M_PI * i / (n - 1));
        w[i] = apfunc == 1 ? 0.5 - 0.5 * c : 0.54 - 0.46 * c;
    }
    return w;
}

static void Radix2(cplx *a, int m, bool inverse)
{
    for (int i = 1, j = 0; i < m; i++) {
        int bit = m >> 1;
        for (; j & bit; bit >>= 1)
            j ^= bit;
        j ^= bit;
        if (i < j)
            std::swap(a[i], a[j]);
    }
    for (int len = 2; len <= m; len <<= 1) {
        cplx step = std::polar(1.0, (inverse ? 2 : -2) * M_PI / len);
        for (int i = 0; i < m; i += len) {
            cplx w = 1;
            for (int k = 0; k < len / 2; k++, w *= step) {
                cplx u = a[i + k], v = a[i + k + len / 2] * w;
                a[i + k] = u + v;
                a[i + k + len / 2] = u - v;
            }
        }
    }
}

Dft::Dft(int n) : n(n), m(1)
{
    if (!(n & (n - 1))) {
        m = n;
        work.resize(n);
        return;
    }
    // Bluestein: the DFT as a convolution with a chirp, done by power-of-two transforms.
    while (m < 2 * n - 1)
        m <<= 1;
    chirp.resize(n);
    kernel.assign(m, 0);
    for (int k = 0; k < n; k++) {
        chirp[k] = std::polar(1.0, -M_PI * double(int64_t(k) * k % (2 * n)) / n);
        kernel[k] = std::conj(chirp[k]);
        if (k)
            kernel[m - k] = kernel[k];
    }
    Radix2(kernel.data(), m, false);
    work.resize(m);
}

void Dft::operator()(cplx *a, int stride)
{
    if (chirp.empty()) {
        for (int k = 0; k < n; k++)
            work[k] = a[k * stride];
        Radix2(work.data(), n, false);
        for (int k = 0; k < n; k++)
            a[k * stride] = work[k];
        return;
    }
    std::fill(work.begin(), work.end(), 0);
    for (int k = 0; k < n; k++)
        work[k] = a[k * stride] * chirp[k];
    Radix2(work.data(), m, false);
    for (int k = 0; k < m; k++)
        work[k] *= kernel[k];
    Radix2(work.data(), m, true);
    for (int k = 0; k < n; k++)
        a[k * stride] = work[k] * chirp[k] / double(m);
}

void Dft::Inverse(cplx *a, int stride)
{
    for (int k = 0; k < n; k++)
        a[k * stride] = std::conj(a[k * stride]);
    (*this)(a, stride);
    for (int k = 0; k < n; k++)
        a[k * stride] = std::conj(a[k * stride]) / double(n);
}

uint32_t PaletteColour(int palette, double t)
{
    t = std::isnan(t) ? 0 : std::clamp(t, 0.0, 1.0);
    double r = t, g = t, b = t;
    if (palette == 0) { // JET
        r = 1.5 - std::fabs(4 * t - 3);
        g = 1.5 - std::fabs(4 * t - 2);
        b = 1.5 - std::fabs(4 * t - 1);
    } else if (palette == 2) { // HOT
        r = 3 * t;
        g = 3 * t - 1;
        b = 3 * t - 2;
    }
    auto byte = [](double c) { return uint32_t(std::lround(std::clamp(c, 0.0, 1.0) * 255)); };
    return 0xFF000000 | byte(r) << 16 | byte(g) << 8 | byte(b);
}

// Bitmaps

extern "C" {
int GdiplusStartup(uintptr_t *token, const void *input, void *output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, uint8_t *scan0, void **bitmap);
int GdipCloneImage(void *image, void **clone);
}

void *MakeBitmap(int w, int h, std::vector<uint32_t> &pixels)
{
    static uintptr_t token;
    if (!token) { // GDI+ may not be started yet by System.Drawing
        struct { uint32_t version; void *callback; int32_t noThread, noCodecs; } input = {1, nullptr, 0, 0};
        GdiplusStartup(&token, &input, nullptr);
    }
    void *scan = nullptr, *bitmap = nullptr;
    const int PixelFormat32bppRGB = 0x00022009;
    if (w > 0 && h > 0
        && !GdipCreateBitmapFromScan0(w, h, w * 4, PixelFormat32bppRGB, (uint8_t *)pixels.data(), &scan)) {
        GdipCloneImage(scan, &bitmap); // the clone owns a copy of the pixels
        GdipDisposeImage(scan);
    }
    return bitmap;
}

static int FloorDiv(int a, int b) { return a / b - (a % b < 0); }

// 100 x 100 pixels: the screen around (x, y) enlarged ratio times, the pixel at (x, y) starting
// at (50, 50).
QAPI void *Magnify(int32_t x, int32_t y, int32_t ratio)
{
    const int side = 100, half = 50;
    int first = FloorDiv(-half, ratio), n = FloorDiv(side - 1 - half, ratio) - first + 1;
    std::vector<uint32_t> screen = Capture(x + first, y + first, n, n), pixels(side * side);
    for (int v = 0; v < side; v++)
        for (int u = 0; u < side; u++) {
            uint32_t c = screen[size_t(FloorDiv(v - half, ratio) - first) * n + FloorDiv(u - half, ratio) - first];
            pixels[v * side + u] = c & OFFSCREEN ? 0xFF000000 : 0xFF000000 | c;
        }
    return MakeBitmap(side, side, pixels);
}
