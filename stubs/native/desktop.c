/*
 * Stand-in for Windows' desktop: the USER32 and dwmapi functions that MonitorGeometry calls.
 * Not Windows' code: the monitors and windows come from a text that StandInSetDesktop is given,
 * not from a display. stubs/Stubs.targets builds this file twice, as USER32.dll and dwmapi.dll,
 * so each library has every function and a desktop of its own.
 *
 * The text is items separated by ';', rectangles written left,top,right,bottom as in a RECT:
 *   monitor <device> <rect> work <rect> mode <x>,<y> <width>x<height>
 *   window <handle> <rect> [frame <rect>]
 * e.g. "monitor \\.\DISPLAY1 0,0,1920,1080 work 0,0,1920,1040 mode 0,0 1920x1080;
 *       window 0x1001 100,100,900,700 frame 107,100,893,693".
 * The monitor at 0,0 is the primary one. Structs have Windows' layouts, checked below.
 */
#include <ctype.h>
#include <pthread.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t BOOL;
typedef int32_t HRESULT;
typedef uint32_t DWORD;
typedef void *HWND;
typedef void *HMONITOR;

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t x, y; } POINTL;
typedef struct { DWORD cbSize; RECT rcMonitor; RECT rcWork; DWORD dwFlags; } MONITORINFO;
typedef struct { MONITORINFO info; uint16_t szDevice[32]; } MONITORINFOEXW;
typedef struct
{
    uint16_t dmDeviceName[32];
    uint16_t dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    DWORD dmFields;
    union
    {
        struct { int16_t dmOrientation, dmPaperSize, dmPaperLength, dmPaperWidth, dmScale, dmCopies, dmDefaultSource, dmPrintQuality; };
        struct { POINTL dmPosition; DWORD dmDisplayOrientation, dmDisplayFixedOutput; };
    };
    int16_t dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
    uint16_t dmFormName[32];
    uint16_t dmLogPixels;
    DWORD dmBitsPerPel, dmPelsWidth, dmPelsHeight;
    union { DWORD dmDisplayFlags, dmNup; };
    DWORD dmDisplayFrequency, dmICMMethod, dmICMIntent, dmMediaType, dmDitherType;
    DWORD dmReserved1, dmReserved2, dmPanningWidth, dmPanningHeight;
} DEVMODEW;

_Static_assert(sizeof(RECT) == 16, "RECT");
_Static_assert(sizeof(MONITORINFO) == 40 && offsetof(MONITORINFO, rcWork) == 20, "MONITORINFO");
_Static_assert(sizeof(MONITORINFOEXW) == 104 && offsetof(MONITORINFOEXW, szDevice) == 40, "MONITORINFOEXW");
_Static_assert(sizeof(DEVMODEW) == 220 && offsetof(DEVMODEW, dmSize) == 68 && offsetof(DEVMODEW, dmPosition) == 76
               && offsetof(DEVMODEW, dmPelsWidth) == 172 && offsetof(DEVMODEW, dmPelsHeight) == 176, "DEVMODEW");

#define MONITOR_DEFAULTTOPRIMARY 1
#define MONITOR_DEFAULTTONEAREST 2
#define MONITORINFOF_PRIMARY 1
#define ENUM_CURRENT_SETTINGS 0xFFFFFFFFu
#define DM_POSITION 0x20
#define DM_PELSWIDTH 0x80000
#define DM_PELSHEIGHT 0x100000
#define DWMWA_EXTENDED_FRAME_BOUNDS 9
#define S_OK 0
#define E_FAIL ((HRESULT)0x80004005)
#define E_HANDLE ((HRESULT)0x80070006)
#define E_INVALIDARG ((HRESULT)0x80070057)

#define MAX_MONITORS 8
#define MAX_WINDOWS 32

struct monitor { uint16_t device[32]; RECT bounds, work; POINTL position; DWORD width, height; };
struct window { uintptr_t handle; RECT rect, frame; int has_frame; };
struct desktop { int monitors, windows; struct monitor monitor[MAX_MONITORS]; struct window window[MAX_WINDOWS]; };

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct desktop desktop;

static int parse_item(const char *item, struct desktop *d)
{
    char device[32];
    int n = 0, m = 0;
    while (isspace((unsigned char)*item)) item++;
    if (*item == '\0') return 1;
    if (d->monitors < MAX_MONITORS)
    {
        struct monitor *mon = &d->monitor[d->monitors];
        if (sscanf(item, "monitor %31s %d,%d,%d,%d work %d,%d,%d,%d mode %d,%d %ux%u %n", device,
                   &mon->bounds.left, &mon->bounds.top, &mon->bounds.right, &mon->bounds.bottom,
                   &mon->work.left, &mon->work.top, &mon->work.right, &mon->work.bottom,
                   &mon->position.x, &mon->position.y, &mon->width, &mon->height, &n) == 13 && item[n] == '\0')
        {
            size_t i = 0;
            for (; device[i] != '\0'; i++) mon->device[i] = (unsigned char)device[i];
            mon->device[i] = 0;
            d->monitors++;
            return 1;
        }
    }
    if (d->windows < MAX_WINDOWS)
    {
        struct window *win = &d->window[d->windows];
        long long handle;
        if (sscanf(item, "window %lli %d,%d,%d,%d %n", &handle,
                   &win->rect.left, &win->rect.top, &win->rect.right, &win->rect.bottom, &n) == 5)
        {
            win->handle = (uintptr_t)handle;
            win->has_frame = item[n] != '\0';
            if (win->has_frame && !(sscanf(item + n, "frame %d,%d,%d,%d %n", &win->frame.left, &win->frame.top,
                                           &win->frame.right, &win->frame.bottom, &m) == 4 && item[n + m] == '\0'))
                return 0;
            d->windows++;
            return 1;
        }
    }
    return 0;
}

/* Replaces the desktop with the one the text describes; a text that doesn't parse leaves an empty
 * desktop and gives 0. */
int StandInSetDesktop(const char *description)
{
    struct desktop parsed = { 0 };
    char *text = strdup(description != NULL ? description : ""), *rest = text, *item;
    int ok = text != NULL;
    while (ok && (item = strtok_r(rest, ";", &rest)) != NULL)
        ok = parse_item(item, &parsed);
    free(text);
    if (!ok) memset(&parsed, 0, sizeof parsed);
    pthread_mutex_lock(&lock);
    desktop = parsed;
    pthread_mutex_unlock(&lock);
    return ok;
}

static struct window *find_window(HWND hwnd)
{
    for (int i = 0; i < desktop.windows; i++)
        if (desktop.window[i].handle == (uintptr_t)hwnd) return &desktop.window[i];
    return NULL;
}

static long long overlap(int32_t a0, int32_t a1, int32_t b0, int32_t b1)
{
    int32_t lo = a0 > b0 ? a0 : b0, hi = a1 < b1 ? a1 : b1;
    return hi > lo ? hi - lo : 0;
}

static long long gap(int32_t a0, int32_t a1, int32_t b0, int32_t b1)
{
    return b0 >= a1 ? (long long)b0 - a1 : a0 >= b1 ? (long long)a0 - b1 : 0;
}

/* The monitor with the largest part of the window; without one, the nearest or the primary as the
 * flags ask, or NULL. */
HMONITOR MonitorFromWindow(HWND hwnd, DWORD flags)
{
    uintptr_t largest = 0, nearest = 0, primary = 0;
    long long largest_area = 0, nearest_distance = 0;
    pthread_mutex_lock(&lock);
    struct window *win = find_window(hwnd);
    for (int i = 0; win != NULL && i < desktop.monitors; i++)
    {
        RECT w = win->rect, m = desktop.monitor[i].bounds;
        long long area = overlap(w.left, w.right, m.left, m.right) * overlap(w.top, w.bottom, m.top, m.bottom);
        long long dx = gap(w.left, w.right, m.left, m.right), dy = gap(w.top, w.bottom, m.top, m.bottom);
        if (area > largest_area) { largest_area = area; largest = i + 1; }
        if (nearest == 0 || dx * dx + dy * dy < nearest_distance) { nearest_distance = dx * dx + dy * dy; nearest = i + 1; }
        if (m.left == 0 && m.top == 0) primary = i + 1;
    }
    pthread_mutex_unlock(&lock);
    return (HMONITOR)(largest != 0 ? largest : flags == MONITOR_DEFAULTTONEAREST ? nearest : flags == MONITOR_DEFAULTTOPRIMARY ? primary : 0);
}

/* Fills a MONITORINFO, and a MONITORINFOEXW's device name when cbSize says it is one. */
BOOL GetMonitorInfoW(HMONITOR hmonitor, MONITORINFO *info)
{
    BOOL ok = 0;
    uintptr_t index = (uintptr_t)hmonitor;
    pthread_mutex_lock(&lock);
    if (info != NULL && index >= 1 && index <= (uintptr_t)desktop.monitors &&
        (info->cbSize == sizeof(MONITORINFO) || info->cbSize == sizeof(MONITORINFOEXW)))
    {
        struct monitor *m = &desktop.monitor[index - 1];
        info->rcMonitor = m->bounds;
        info->rcWork = m->work;
        info->dwFlags = m->bounds.left == 0 && m->bounds.top == 0 ? MONITORINFOF_PRIMARY : 0;
        if (info->cbSize == sizeof(MONITORINFOEXW))
            memcpy(((MONITORINFOEXW *)info)->szDevice, m->device, sizeof m->device);
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* The current display mode's position and size of the named device; no other modes. */
BOOL EnumDisplaySettingsW(const uint16_t *device, DWORD mode, DEVMODEW *devmode)
{
    BOOL ok = 0;
    if (device == NULL || mode != ENUM_CURRENT_SETTINGS || devmode == NULL || devmode->dmSize != sizeof(DEVMODEW))
        return 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; !ok && i < desktop.monitors; i++)
    {
        struct monitor *m = &desktop.monitor[i];
        size_t c = 0;
        while (c < 32 && m->device[c] == device[c] && device[c] != 0) c++;
        if (c < 32 && m->device[c] == device[c])
        {
            devmode->dmFields = DM_POSITION | DM_PELSWIDTH | DM_PELSHEIGHT;
            devmode->dmPosition = m->position;
            devmode->dmPelsWidth = m->width;
            devmode->dmPelsHeight = m->height;
            ok = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

BOOL GetWindowRect(HWND hwnd, RECT *rect)
{
    pthread_mutex_lock(&lock);
    struct window *win = rect != NULL ? find_window(hwnd) : NULL;
    if (win != NULL) *rect = win->rect;
    pthread_mutex_unlock(&lock);
    return win != NULL;
}

/* Only DWMWA_EXTENDED_FRAME_BOUNDS, for windows that have frame bounds. */
HRESULT DwmGetWindowAttribute(HWND hwnd, DWORD attribute, void *value, DWORD size)
{
    HRESULT hr = E_HANDLE;
    if (attribute != DWMWA_EXTENDED_FRAME_BOUNDS || value == NULL || size != sizeof(RECT))
        return E_INVALIDARG;
    pthread_mutex_lock(&lock);
    struct window *win = find_window(hwnd);
    if (win != NULL) hr = win->has_frame ? S_OK : E_FAIL;
    if (hr == S_OK) memcpy(value, &win->frame, sizeof(RECT));
    pthread_mutex_unlock(&lock);
    return hr;
}
