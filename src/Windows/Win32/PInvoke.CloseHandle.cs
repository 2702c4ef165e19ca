/*
 * Declares the kernel32 CloseHandle import, which releases a handle and reports success as a
 * nonzero BOOL.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;

namespace Windows.Win32;

/// <content>
/// Contains the <see cref="PInvoke.CloseHandle(HANDLE)"/> method.
/// </content>
internal static partial class PInvoke
{
    /// <summary>
    /// SetLastError keeps the Win32 error code, so Marshal.GetLastWin32Error can read it after a
    /// zero result.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "CloseHandle", ExactSpelling = true, SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    internal static extern BOOL CloseHandle(HANDLE hObject);
}
