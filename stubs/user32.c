/* Stand-in for the Windows API user32.dll under Mono. Under Mono's X11 driver a window handle is
   an X window whose parent is the frame; ShowWindow and SetWindowPos show, hide, raise, place and
   size that frame with Xlib. */
#include <X11/Xlib.h>
#include <stdint.h>

#define SW_HIDE 0
#define SWP_NOSIZE 0x0001
#define SWP_NOMOVE 0x0002
#define SWP_SHOWWINDOW 0x0040
#define SWP_HIDEWINDOW 0x0080

static Display *display;

static Window frame(void *hwnd)
{
    Window root, parent, *children;
    unsigned int count;
    if (!display && !(display = XOpenDisplay(NULL)))
        return 0;
    if (!XQueryTree(display, (Window)(uintptr_t)hwnd, &root, &parent, &children, &count))
        return 0;
    if (children)
        XFree(children);
    return parent == root ? (Window)(uintptr_t)hwnd : parent;
}

static void show(void *hwnd, Window w, int visible)
{
    if (visible) {
        XMapWindow(display, (Window)(uintptr_t)hwnd);
        XMapRaised(display, w);
    } else
        XUnmapWindow(display, w);
}

int ShowWindow(void *hwnd, int cmd)
{
    Window w = frame(hwnd);
    if (!w)
        return 0;
    show(hwnd, w, cmd != SW_HIDE);
    XFlush(display);
    return 1;
}

int SetWindowPos(void *hwnd, int insertAfter, int x, int y, int cx, int cy, unsigned int flags)
{
    Window w = frame(hwnd);
    if (!w)
        return 0;
    if (!(flags & SWP_NOMOVE))
        XMoveWindow(display, w, x, y);
    if (!(flags & SWP_NOSIZE) && cx > 0 && cy > 0) {
        XResizeWindow(display, w, cx, cy);
        XResizeWindow(display, (Window)(uintptr_t)hwnd, cx, cy); /* the client of a borderless form */
    }
    if (flags & (SWP_SHOWWINDOW | SWP_HIDEWINDOW))
        show(hwnd, w, flags & SWP_SHOWWINDOW);
    else
        XRaiseWindow(display, w);
    XFlush(display);
    return 1;
}

void *LoadCursorFromFile(const char *fileName) { return 0; }

int SystemParametersInfo(unsigned int action, unsigned int param, void *value, unsigned int winIni) { return 1; }
