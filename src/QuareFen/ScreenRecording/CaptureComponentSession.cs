/*
 * Adapts a RalleLin.ScreenCaptureSession to the app's IRecordingSession. The constructor creates
 * and starts the native session, and control calls pass straight through. The native Ended event
 * is re-raised from this object as a RecordingSessionEnd.
 */
using System;

namespace QuareFen.ScreenRecording;

[WinRT.WinRTRuntimeClassName("Windows.Foundation.IClosable")]
[WinRT.WinRTExposedType(typeof(WinRT.QuareFen_ScreenRecordingVtableClasses.QuareFen_ScreenRecording_CaptureComponentSessionWinRTTypeDetails))]
internal sealed partial class CaptureComponentSession : IRecordingSession, IDisposable
{
    private readonly RalleLin.ScreenCaptureSession session;

    internal CaptureComponentSession(IntPtr windowHandle, string? filePath, int frameRate, int bitrate, int maxLongEdge, string? audioDeviceId)
    {
        this.session = new RalleLin.ScreenCaptureSession();
        // Subscribing before Start means an end raised as soon as capture starts still reaches
        // OnEnded.
        this.session.Ended += this.OnEnded;
        try
        {
            // The window handle travels as an unsigned 64-bit value, and a null audio device id is
            // sent as an empty string.
            this.session.Start(
                (ulong)windowHandle.ToInt64(),
                filePath,
                (uint)frameRate,
                (uint)bitrate,
                (uint)maxLongEdge,
                audioDeviceId ?? string.Empty);
        }
        catch
        {
            // The caller never receives an object to dispose when Start throws, so the session is
            // unhooked and disposed here before rethrowing.
            this.session.Ended -= this.OnEnded;
            this.session.Dispose();
            throw;
        }
    }

    public event EventHandler<RecordingSessionEnd>? Ended;

    internal ulong BytesWritten => this.session.BytesWritten;

    public bool SystemBorderDisabled => this.session.SystemBorderDisabled;

    public void Pause() => this.session.Pause();

    public void Resume() => this.session.Resume();

    public void Stop() => this.session.Stop();

    public void SetMicrophoneMuted(bool muted) => this.session.SetMicrophoneMuted(muted);

    public void Dispose()
    {
        // Unhooking first stops OnEnded from raising Ended on a session that is being torn down.
        this.session.Ended -= this.OnEnded;
        this.session.Dispose();
    }

    private void OnEnded(RalleLin.ScreenCaptureSession sender, RalleLin.CaptureEndedEventArgs e)
    {
        // A null or empty error string becomes null, so handlers only need a null test to tell
        // success from failure.
        this.Ended?.Invoke(this, new RecordingSessionEnd(e.FilePath, string.IsNullOrEmpty(e.Error) ? null : e.Error));
    }
}
