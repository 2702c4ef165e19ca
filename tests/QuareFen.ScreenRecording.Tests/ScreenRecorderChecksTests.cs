using QuareFen.ScreenRecording;
using Xunit;

namespace QuareFen.ScreenRecording.Tests;

public class ScreenRecorderChecksTests
{
    private static ScreenRecorder CreateRecorder() =>
        new(new RecordingLimits(TimeSpan.FromMinutes(1), 1 << 20), new DisplayCaptureScope(), new TestLogger());

    [Fact]
    public void Prepare_WithoutWindowHandleOrPath_Throws()
    {
        using var recorder = CreateRecorder();
        var path = Path.Combine(Path.GetTempPath(), "recording.mp4");

        Assert.Throws<ArgumentException>(() => recorder.Prepare(IntPtr.Zero, path, ""));
        Assert.Throws<ArgumentException>(() => recorder.Prepare(new IntPtr(1), "", ""));
        // After both rejected calls, the recorder is not recording.
        Assert.False(recorder.IsRecording);
    }

    [Fact]
    public void Start_BeforePrepare_Throws()
    {
        using var recorder = CreateRecorder();

        Assert.Throws<InvalidOperationException>(() => recorder.Start());
    }
}
