// The host's part of the stand-ins: plugs the stand-ins for the Capture component and for Windows'
// services, desktop and URI launcher into WinRT.Runtime, the library and the process, where Windows
// would find the real ones. Not part of the library.
namespace QuareFen.ScreenRecording.StandIns;

/// <summary>Installs the stand-ins for this process.</summary>
public static class StandIns
{
    private static readonly Func<string, Guid, IntPtr>[] factories =
    {
        CaptureComponent.GetActivationFactory,
        MicrophonePrivacy.GetActivationFactory,
        DeviceEnumeration.GetActivationFactory,
    };

    private static int installed;

    /// <summary>
    /// Hands the activation of the classes that have a stand-in, and only those, to their stand-ins,
    /// points the library's USER32 and dwmapi imports at the desktop's, and puts the launcher's folder
    /// first on PATH.
    /// </summary>
    public static void Install()
    {
        if (Interlocked.Exchange(ref installed, 1) == 1) return;
        WinRT.ActivationFactory.ActivationHandler = (runtimeClassName, iid) =>
            factories.Select(factory => factory(runtimeClassName, iid)).FirstOrDefault(pointer => pointer != IntPtr.Zero);
        Desktop.Install();
        if (!OperatingSystem.IsWindows())
        {
            Environment.SetEnvironmentVariable("PATH", Path.Combine(AppContext.BaseDirectory, "launcher") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }
    }
}
