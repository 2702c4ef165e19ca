// The host's part of the desktop stand-in (stubs/native/desktop.c): points the library's USER32 and
// dwmapi imports at the stand-in's two builds in the output folder and hands them the desktop they
// describe. Not part of the library.
using System.Runtime.InteropServices;
using System.Text;

namespace QuareFen.ScreenRecording.StandIns;

/// <summary>
/// The desktop the stand-in shows: the setting QUAREFEN_STANDIN_DESKTOP, or what <see cref="Use"/>
/// was given last. Its format is described in stubs/native/desktop.c.
/// </summary>
public static unsafe class Desktop
{
    internal const string Setting = "QUAREFEN_STANDIN_DESKTOP";

    private static IntPtr user32;
    private static IntPtr dwmapi;

    /// <summary>Loads both libraries with the setting's desktop and resolves only their two names to them.</summary>
    internal static void Install()
    {
        if (OperatingSystem.IsWindows()) return;
        user32 = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "USER32.dll"));
        dwmapi = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "dwmapi.dll"));
        Use(Environment.GetEnvironmentVariable(Setting) ?? "");
        NativeLibrary.SetDllImportResolver(typeof(ScreenRecorder).Assembly, (name, _, _) =>
            name.Equals("USER32.dll", StringComparison.OrdinalIgnoreCase) ? user32 :
            name.Equals("dwmapi.dll", StringComparison.OrdinalIgnoreCase) ? dwmapi : IntPtr.Zero);
    }

    /// <summary>Shows <paramref name="description"/> as the desktop of this process, after StandIns.Install().</summary>
    public static void Use(string description)
    {
        if (user32 == IntPtr.Zero) throw new InvalidOperationException("The desktop stand-in is not installed.");
        byte[] text = Encoding.UTF8.GetBytes(description + "\0");
        fixed (byte* pText = text)
        {
            foreach (IntPtr library in new[] { user32, dwmapi })
            {
                var setDesktop = (delegate* unmanaged<byte*, int>)NativeLibrary.GetExport(library, "StandInSetDesktop");
                if (setDesktop(pText) == 0) throw new ArgumentException($"Not a desktop: {description}", nameof(description));
            }
        }
    }
}
