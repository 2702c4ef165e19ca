using QuareFen.ScreenRecording.StandIns;
using Xunit;

namespace QuareFen.ScreenRecording.Tests;

/// <summary>The audio input devices, through the projection and the Capture component's stand-in.</summary>
[Collection(Collection)]
public class CaptureComponentTests
{
    /// <summary>The tests that use the Capture component, run one at a time.</summary>
    public const string Collection = "Capture component";

    /// <summary>
    /// xUnit makes a new instance for each test, so each test checks only its own warnings.
    /// </summary>
    private readonly TestLogger logger = new();

    private ScreenRecorder CreateRecorder()
    {
        StandIns.StandIns.Install();
        return new ScreenRecorder(new RecordingLimits(TimeSpan.FromMinutes(1), long.MaxValue), new DisplayCaptureScope(), logger);
    }

    [Fact]
    public void GetAudioInputDevices_ListsTheComponentsDevices()
    {
        // The test expects these id=name pairs, in this order, as the component's devices, with
        // true only for the first. The variable is process-wide and stays set for later tests.
        Environment.SetEnvironmentVariable("QUAREFEN_STANDIN_MICROPHONES", "mic-1=Built-in Microphone;usb-2=USB Headset");
        using var recorder = CreateRecorder();

        Assert.Equal(
            new[] { new AudioInputDevice("mic-1", "Built-in Microphone", true), new AudioInputDevice("usb-2", "USB Headset", false) },
            recorder.GetAudioInputDevices());
    }

    [Fact]
    public void Prepare_HandsTheDeviceIdToTheSession()
    {
        using var recorder = CreateRecorder();

        recorder.Prepare(new IntPtr(0x1001), Path.Combine(Path.GetTempPath(), "quarefen-tests", Guid.NewGuid() + ".mp4"), "usb-2");
        recorder.Cancel();

        Assert.Equal("usb-2", CaptureComponent.LastSession.AudioDeviceId);
    }

    [Fact]
    public void GetAudioInputDevices_WithoutTheComponent_IsEmptyAndWarns()
    {
        using var recorder = CreateRecorder();
        var handler = WinRT.ActivationFactory.ActivationHandler;
        // The projection keeps the statics it activated once; a process that never had the
        // component starts without them.
        var statics = typeof(RalleLin.ScreenCaptureSession).GetField("___objRef_global__RalleLin_IScreenCaptureSessionStatics", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        var cached = statics.GetValue(null);
        // With no handler and no cached statics, the projection has no component to reach. The
        // test expects an empty list and a warning, not an exception.
        WinRT.ActivationFactory.ActivationHandler = null;
        statics.SetValue(null, null);
        try
        {
            Assert.Empty(recorder.GetAudioInputDevices());
            Assert.Contains("Could not list the audio input devices.", logger.Warnings);
        }
        finally
        {
            // Without this restore, every later test that uses the component would find it
            // missing.
            WinRT.ActivationFactory.ActivationHandler = handler;
            statics.SetValue(null, cached);
        }
    }
}
