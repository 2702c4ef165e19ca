/*
 * Asks USER32 for one display mode of a display device, through a pointer-level import and a
 * managed overload that pins its arguments.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;

namespace Windows.Win32;

/// <content>
/// Contains the <see cref="PInvoke.EnumDisplaySettings(string, ENUM_DISPLAY_SETTINGS_MODE, ref DEVMODEW)"/> methods.
/// </content>
internal static partial class PInvoke
{
    [DllImport("USER32.dll", EntryPoint = "EnumDisplaySettingsW", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    internal static extern unsafe BOOL EnumDisplaySettings(PCWSTR lpszDeviceName, ENUM_DISPLAY_SETTINGS_MODE iModeNum, DEVMODEW* lpDevMode);

    /// <summary>
    /// OverloadResolutionPriority(1) makes a call with a string and a ref DEVMODEW bind to this
    /// overload.
    /// </summary>
    [SupportedOSPlatform("windows5.0")]
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal static unsafe BOOL EnumDisplaySettings(string? lpszDeviceName, ENUM_DISPLAY_SETTINGS_MODE iModeNum, ref DEVMODEW lpDevMode)
    {
        // Fixing a null string yields a null pointer, which reaches the import as a null PCWSTR.
        // Both pins last only for the call.
        fixed (char* pLpszDeviceName = lpszDeviceName)
        fixed (DEVMODEW* pLpDevMode = &lpDevMode)
            return PInvoke.EnumDisplaySettings(pLpszDeviceName, iModeNum, pLpDevMode);
    }
}
