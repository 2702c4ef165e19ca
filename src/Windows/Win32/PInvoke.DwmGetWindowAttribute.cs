/*
 * Reads one Desktop Window Manager attribute of a window into a buffer that the caller supplies.
 * The public method forwards to a local extern function.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dwm;

namespace Windows.Win32;

/// <content>
/// Contains the <see cref="PInvoke.DwmGetWindowAttribute(HWND, DWMWINDOWATTRIBUTE, void*, uint)"/> method.
/// </content>
internal static partial class PInvoke
{
    [SupportedOSPlatform("windows6.0.6000")]
    internal static unsafe HRESULT DwmGetWindowAttribute(HWND hwnd, [MarshalAs(UnmanagedType.U4)] DWMWINDOWATTRIBUTE dwAttribute, void* pvAttribute, uint cbAttribute)
    {
        // The attribute enum is marshalled as a 4-byte unsigned value. cbAttribute must give the
        // buffer size in bytes, for example 16 for a RECT of four ints. Failure comes back in the
        // HRESULT, where Failed is true for any negative value.
        return DwmGetWindowAttributeNative(hwnd, dwAttribute, pvAttribute, cbAttribute);

        [DllImport("dwmapi.dll", EntryPoint = "DwmGetWindowAttribute", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern unsafe HRESULT DwmGetWindowAttributeNative(HWND hwnd, [MarshalAs(UnmanagedType.U4)] DWMWINDOWATTRIBUTE dwAttribute, void* pvAttribute, uint cbAttribute);
    }
}
