/*
 * Imports MonitorFromWindow, which maps a window handle to a monitor handle chosen according to
 * the flags.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;

namespace Windows.Win32;

/// <content>
/// Contains the <see cref="PInvoke.MonitorFromWindow(HWND, MONITOR_FROM_FLAGS)"/> method.
/// </content>
internal static partial class PInvoke
{
    /// <summary>
    /// The result can be HMONITOR.Null, so test IsNull before passing it to GetMonitorInfo.
    /// </summary>
    [DllImport("USER32.dll", EntryPoint = "MonitorFromWindow", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    internal static extern HMONITOR MonitorFromWindow(HWND hwnd, MONITOR_FROM_FLAGS dwFlags);
}
