// The host's part of the stand-ins: plugs the Capture component's and the desktop's stand-ins into
// WinRT.Runtime and the library, where Windows would find the real ones. Not part of the library.
namespace QuareFen.ScreenRecording.StandIns;

/// <summary>Installs the stand-ins for this process.</summary>
public static class StandIns
{
    private static int installed;

    /// <summary>
    /// Hands the activation of "RalleLin.ScreenCaptureSession", and only that, to the Capture
    /// component's stand-in, and points the library's USER32 and dwmapi imports at the desktop's.
    /// </summary>
    public static void Install()
    {
        if (Interlocked.Exchange(ref installed, 1) == 1) return;
        WinRT.ActivationFactory.ActivationHandler = CaptureComponent.GetActivationFactory;
        Desktop.Install();
    }
}
