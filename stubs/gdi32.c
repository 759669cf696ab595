/* Stand-in for the Windows API gdi32.dll under Mono: the drawing calls draw nothing and answer
   success; DeleteObject frees the GDI+ bitmaps (libgdiplus GpBitmap*) that the native libraries
   hand out as HBITMAP. */
#include <stdint.h>

int GdipDisposeImage(void *image);

static char pen, region, stock, selected;

int SetROP2(void *hdc, int mode) { return 13; /* R2_COPYPEN, the previous mode */ }
void *CreatePen(int style, int width, uint32_t color) { return &pen; }
void *CreateRectRgn(int left, int top, int right, int bottom) { return &region; }
void *GetStockObject(int index) { return &stock; }
void *SelectObject(void *hdc, void *object) { return &selected; }
int SelectClipRgn(void *hdc, void *region) { return 2; /* SIMPLEREGION */ }
int MoveToEx(void *hdc, int x, int y, void *point) { return 1; }
int LineTo(void *hdc, int x, int y) { return 1; }
int Ellipse(void *hdc, int left, int top, int right, int bottom) { return 1; }

int DeleteObject(void *object)
{
    if (!object)
        return 0;
    if (object == &pen || object == &region || object == &stock || object == &selected)
        return 1;
    return GdipDisposeImage(object) == 0;
}
