/*
 * Gets a window's bounding rectangle as a RECT, through a pointer import and an out overload for
 * managed callers.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;

namespace Windows.Win32;

/// <content>
/// Contains the <see cref="PInvoke.GetWindowRect(HWND, RECT*)"/> methods.
/// </content>
internal static partial class PInvoke
{
    [DllImport("USER32.dll", EntryPoint = "GetWindowRect", ExactSpelling = true, SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    internal static extern unsafe BOOL GetWindowRect(HWND hWnd, RECT* lpRect);

    [SupportedOSPlatform("windows5.0")]
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal static unsafe BOOL GetWindowRect(HWND hWnd, out RECT lpRect)
    {
        // The out struct is pinned and passed as the native output. Read lpRect only after a
        // nonzero result, and on failure read the error with Marshal.GetLastWin32Error.
        fixed (RECT* pLpRect = &lpRect)
            return PInvoke.GetWindowRect(hWnd, pLpRect);
    }
}
