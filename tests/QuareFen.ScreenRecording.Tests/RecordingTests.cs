using QuareFen.ScreenRecording.StandIns;
using Xunit;

namespace QuareFen.ScreenRecording.Tests;

/// <summary>Recordings through ScreenRecorder, the projection and the Capture component's stand-in.</summary>
[Collection(CaptureComponentTests.Collection)]
public class RecordingTests
{
    private static readonly IntPtr Window = new(0x1001);
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own file path.
    /// </summary>
    private readonly string path = Path.Combine(Path.GetTempPath(), "quarefen-tests", Guid.NewGuid() + ".mp4");

    private static ScreenRecorder CreateRecorder(RecordingLimits limits = null)
    {
        StandIns.StandIns.Install();
        return new ScreenRecorder(limits ?? new RecordingLimits(TimeSpan.FromMinutes(1), long.MaxValue), new DisplayCaptureScope(), new TestLogger());
    }

    /// <summary>
    /// The handler is attached before Prepare, so a Finished raised early, as for a failing
    /// session, is not missed. TrySetResult ignores any second raise. WaitAsync fails the test with
    /// a TimeoutException after 10 s.
    /// </summary>
    private static Task<RecordingFinishedEventArgs> FinishedOf(ScreenRecorder recorder)
    {
        var finished = new TaskCompletionSource<RecordingFinishedEventArgs>();
        recorder.Finished += (_, e) => finished.TrySetResult(e);
        return finished.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task RecordAndStop_FileHoldsWhatTheSessionWrote()
    {
        using var recorder = CreateRecorder();
        var finished = FinishedOf(recorder);

        recorder.Prepare(Window, path, "");
        recorder.Start();
        await Task.Delay(400);
        recorder.Stop();
        var result = await finished;

        Assert.Equal(RecordingStopReason.Stopped, result.Reason);
        Assert.Equal(path, result.FilePath);
        Assert.Null(result.Error);
        Assert.True(CaptureComponent.LastSession.BytesWritten > 0);
        Assert.Equal((long)CaptureComponent.LastSession.BytesWritten, new FileInfo(path).Length);
        Assert.False(recorder.IsRecording);
    }

    [Fact]
    public async Task Cancel_DeletesTheFile()
    {
        using var recorder = CreateRecorder();
        var finished = FinishedOf(recorder);

        recorder.Prepare(Window, path, "");
        recorder.Start();
        await Task.Delay(200);
        recorder.Cancel();

        // A cancelled recording finishes with Cancelled and leaves no file behind.
        Assert.Equal(RecordingStopReason.Cancelled, (await finished).Reason);
        Assert.False(File.Exists(path));
    }

    [Fact]
    public async Task SuspendAndResume_LeaveThePausedTimeOutOfElapsed()
    {
        using var recorder = CreateRecorder();
        var finished = FinishedOf(recorder);
        var wall = new System.Diagnostics.Stopwatch();
        var ticks = new List<(TimeSpan Wall, TimeSpan Elapsed)>();
        // Ticks may arrive on another thread, so the list is locked on each add and again when it
        // is read.
        recorder.Elapsed += (_, e) => { lock (ticks) ticks.Add((wall.Elapsed, e)); };

        recorder.Prepare(Window, path, "");
        wall.Start();
        recorder.Start();
        recorder.Suspend();
        // The pause is timed from just after Suspend to just after Resume. Each tick's wall time,
        // minus this span, bounds what the tick may report.
        var paused = System.Diagnostics.Stopwatch.StartNew();
        await Task.Delay(1500);
        recorder.Resume();
        paused.Stop();
        await Task.Delay(1200);
        recorder.Stop();
        await finished;

        // A tick comes once a second of wall time, and what it reports leaves the pause out.
        lock (ticks)
        {
            Assert.True(ticks.Count >= 2);
            // Example: a tick at 2.0 s of wall time, after a 1.5 s pause, may report up to 0.5 +
            // 0.25 = 0.75 s. A tick at 1.0 s, during the pause, gives max(0, -0.5) = 0, so it may
            // report at most 0.25 s.
            Assert.All(ticks, tick => Assert.True(
                tick.Elapsed <= TimeSpan.FromTicks(Math.Max(0, (tick.Wall - paused.Elapsed).Ticks)) + TimeSpan.FromSeconds(0.25),
                $"Elapsed {tick.Elapsed} at {tick.Wall} of wall time"));
        }
    }

    /// <summary>
    /// One case has only a 1 s duration limit; the other has 60 s and 10,000 bytes, so the size
    /// limit comes first. In both, the recorder stops without a Stop call and keeps the file.
    /// </summary>
    [Theory]
    [InlineData(1, long.MaxValue, RecordingStopReason.DurationLimitReached)]
    [InlineData(60, 10_000, RecordingStopReason.FileSizeLimitReached)]
    public async Task Limit_StopsTheRecordingByItself(int maxSeconds, long maxBytes, RecordingStopReason reason)
    {
        using var recorder = CreateRecorder(new RecordingLimits(TimeSpan.FromSeconds(maxSeconds), maxBytes));
        var finished = FinishedOf(recorder);

        recorder.Prepare(Window, path, "");
        recorder.Start();
        var result = await finished;

        Assert.Equal(reason, result.Reason);
        Assert.Equal(path, result.FilePath);
        Assert.True(File.Exists(path));
    }

    [Fact]
    public async Task SessionEndingWithAnError_Fails()
    {
        // The recording's path is a directory, which the session cannot create as a file.
        Directory.CreateDirectory(path);
        using var recorder = CreateRecorder();
        var finished = FinishedOf(recorder);

        // Prepare alone, with no Start, is enough for the session to fail. Finished carries Failed
        // and a non-empty error.
        recorder.Prepare(Window, path, "");
        var result = await finished;

        Assert.Equal(RecordingStopReason.Failed, result.Reason);
        Assert.False(string.IsNullOrEmpty(result.Error));
        Assert.False(recorder.IsRecording);
    }

    [Fact]
    public async Task Controls_ReachTheComponent_WhileRecording()
    {
        using var recorder = CreateRecorder();
        var finished = FinishedOf(recorder);

        recorder.Prepare(Window, path, "");
        recorder.Start();
        recorder.SetMicrophoneMuted(true);
        recorder.SetWindowExcludedFromCapture(new IntPtr(0x2002), true);

        Assert.True(CaptureComponent.LastSession.MicrophoneMuted);
        Assert.True(CaptureComponent.ExcludedWindows[0x2002]);
        // SystemDrawsRecordingFrame is true while recording and false again once Stop has
        // finished.
        Assert.True(recorder.SystemDrawsRecordingFrame);

        recorder.Stop();
        await finished;
        Assert.False(recorder.SystemDrawsRecordingFrame);
    }

    [Fact]
    public void Prepare_WhilePrepared_Throws()
    {
        using var recorder = CreateRecorder();
        recorder.Prepare(Window, path, "");

        // A second Prepare while one is already prepared throws. Cancel then ends the first, so it
        // does not outlive the test.
        Assert.Throws<InvalidOperationException>(() => recorder.Prepare(Window, path + ".2", ""));
        recorder.Cancel();
    }
}
