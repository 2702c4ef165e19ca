/*
 * Fills a MONITORINFO for a monitor handle, through a raw-pointer import and a ref overload that
 * pins the struct for the call.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;

namespace Windows.Win32;

/// <content>
/// Contains the <see cref="PInvoke.GetMonitorInfo(HMONITOR, ref MONITORINFO)"/> methods.
/// </content>
internal static partial class PInvoke
{
    [DllImport("USER32.dll", EntryPoint = "GetMonitorInfoW", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    internal static extern unsafe BOOL GetMonitorInfo(HMONITOR hMonitor, MONITORINFO* lpmi);

    [SupportedOSPlatform("windows5.0")]
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal static unsafe BOOL GetMonitorInfo(HMONITOR hMonitor, ref MONITORINFO lpmi)
    {
        // The import writes straight into the caller's struct, so the caller sets its size field
        // before the call, as the Win32 API requires.
        fixed (MONITORINFO* pLpmi = &lpmi)
            return PInvoke.GetMonitorInfo(hMonitor, pLpmi);
    }
}
