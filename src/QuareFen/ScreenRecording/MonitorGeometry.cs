/*
 * Resolves the monitor that holds a window and turns it into desktop rectangles: the monitor's
 * device name, its work area, or the area a recording captures. For a followed window, the code
 * first tries the DWM frame bounds, paired with the monitor's current display mode. If either of
 * those calls fails, it falls back to the plain window rectangle in the monitor's own space.
 * Either way, the rectangle that CaptureGeometry.MapToFrame returns is shifted back by the monitor
 * origin. NativeMethods wraps each Win32 call as a Try method that returns false instead of
 * throwing.
 */
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dwm;
using Windows.Win32.Graphics.Gdi;

namespace QuareFen.ScreenRecording;

/// <summary>
/// Resolves the area of the desktop a recording captures, either a whole monitor or a followed
/// window, from Windows' desktop geometry.
/// </summary>
internal static class MonitorGeometry
{
    /// <summary>
    /// Returns null when no monitor can be resolved, including for a zero handle.
    /// </summary>
    public static string? DeviceNameFor(nint windowHandle)
    {
        if (!NativeMethods.TryGetMonitorInfo(windowHandle, out var monitor)) return null;
        return monitor.szDevice.ToString();
    }

    /// <summary>The monitor's work area (excluding shell bars), as global desktop coordinates —
    /// the same coordinate space <see cref="CapturedAreaOnScreen"/> reports the frame in.</summary>
    public static ScreenArea? WorkAreaOnScreen(nint windowHandle)
    {
        if (!NativeMethods.TryGetMonitorInfo(windowHandle, out var monitor)) return null;
        var work = monitor.monitorInfo.rcWork;
        // The work rectangle's right and bottom edges are exclusive, so subtracting gives the
        // size: rcWork (0,0,1920,1040) becomes a 1920×1040 area at (0,0).
        return new ScreenArea(work.left, work.top, work.right - work.left, work.bottom - work.top);
    }

    public static ScreenArea? CapturedAreaOnScreen(nint windowHandle, bool followsWindow)
    {
        if (!NativeMethods.TryGetMonitorInfo(windowHandle, out var monitorInfo)) return null;

        var monitor = new DisplaySpace(
            monitorInfo.monitorInfo.rcMonitor.left,
            monitorInfo.monitorInfo.rcMonitor.top,
            monitorInfo.monitorInfo.rcMonitor.right - monitorInfo.monitorInfo.rcMonitor.left,
            monitorInfo.monitorInfo.rcMonitor.bottom - monitorInfo.monitorInfo.rcMonitor.top);

        // Without a followed window, the whole monitor rectangle is the captured area, already in
        // global coordinates.
        if (!followsWindow)
            return new ScreenArea(monitor.OriginX, monitor.OriginY, monitor.Width, monitor.Height);

        // Both calls must succeed for this path; if either fails, control falls through to the
        // GetWindowRect fallback below.
        if (NativeMethods.TryGetDisplayMode(monitorInfo.szDevice.ToString(), out var mode) &&
            NativeMethods.TryGetFrameBounds(windowHandle, out var frame))
        {
            return ToScreenArea(
                CaptureGeometry.MapToFrame(
                    new PixelRect(frame.left, frame.top, frame.right, frame.bottom),
                    DisplayModeSpace(mode),
                    monitor.Width,
                    monitor.Height),
                monitor);
        }

        // The fallback maps the window rectangle against the monitor rectangle itself rather than
        // a display-mode space.
        if (!NativeMethods.TryGetWindowRect(windowHandle, out var windowRect))
            return null;

        return ToScreenArea(
            CaptureGeometry.MapToFrame(
                new PixelRect(windowRect.left, windowRect.top, windowRect.right, windowRect.bottom),
                monitor,
                monitor.Width,
                monitor.Height),
            monitor);
    }

    /// <summary>
    /// Uses the display mode's position and pixel size; the unsigned pixel counts are cast to int.
    /// </summary>
    private static DisplaySpace DisplayModeSpace(DEVMODEW mode) =>
        new(mode.Anonymous1.Anonymous2.dmPosition.x,
            mode.Anonymous1.Anonymous2.dmPosition.y,
            (int)mode.dmPelsWidth,
            (int)mode.dmPelsHeight);

    private static ScreenArea? ToScreenArea(PixelRect? rect, DisplaySpace monitor)
    {
        // A null rectangle from MapToFrame makes the whole result null.
        if (rect is not { } frame)
            return null;

        // Adds the monitor origin to the mapped rectangle, so with origin (1920,0) and a frame of
        // (10,20,810,620) the result is (1930,20,800,600).
        return new ScreenArea(
            monitor.OriginX + frame.Left,
            monitor.OriginY + frame.Top,
            frame.Right - frame.Left,
            frame.Bottom - frame.Top);
    }
}

internal static class NativeMethods
{
    internal static unsafe bool TryGetMonitorInfo(nint windowHandle, out MONITORINFOEXW info)
    {
        // cbSize is set to the extended structure's size so that GetMonitorInfo also fills
        // szDevice. It is set before the zero-handle check, so the out value is initialised on
        // every path.
        info = new MONITORINFOEXW { monitorInfo = new MONITORINFO { cbSize = (uint)sizeof(MONITORINFOEXW) } };
        if (windowHandle == 0) return false;

        // MONITOR_DEFAULTTONEAREST maps a window lying off every monitor to the closest one
        // instead of returning no monitor.
        var monitor = PInvoke.MonitorFromWindow(new HWND(windowHandle), MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONEAREST);
        fixed (MONITORINFOEXW* pInfo = &info)
        {
            // The struct is pinned while its pointer is passed; it is cast to the base MONITORINFO
            // pointer that the API takes.
            return !monitor.IsNull && PInvoke.GetMonitorInfo(monitor, (MONITORINFO*)pInfo);
        }
    }

    internal static unsafe bool TryGetDisplayMode(string deviceName, out DEVMODEW mode)
    {
        // dmSize must be set before EnumDisplaySettings reads the structure.
        mode = new DEVMODEW { dmSize = (ushort)sizeof(DEVMODEW) };
        return PInvoke.EnumDisplaySettings(
                   deviceName,
                   ENUM_DISPLAY_SETTINGS_MODE.ENUM_CURRENT_SETTINGS,
                   ref mode)
               && mode.dmPelsWidth > 0
               && mode.dmPelsHeight > 0;
    }

    internal static unsafe bool TryGetFrameBounds(nint windowHandle, out RECT bounds)
    {
        bounds = default;

        fixed (RECT* pBounds = &bounds)
        {
            // Fails unless DWM succeeds and returns a non-empty rectangle, so a zero-size frame
            // triggers the fallback.
            return PInvoke.DwmGetWindowAttribute(
                       new HWND(windowHandle),
                       DWMWINDOWATTRIBUTE.DWMWA_EXTENDED_FRAME_BOUNDS,
                       pBounds,
                       (uint)sizeof(RECT)).Succeeded &&
                   bounds.right > bounds.left &&
                   bounds.bottom > bounds.top;
        }
    }

    internal static bool TryGetWindowRect(nint windowHandle, out RECT rect)
    {
        // Unlike the other wrappers, this one does not reject an empty rectangle.
        return PInvoke.GetWindowRect(new HWND(windowHandle), out rect);
    }
}
