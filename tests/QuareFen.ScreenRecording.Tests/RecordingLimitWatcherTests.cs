/*
 * Tests RecordingLimitWatcher.Evaluate against a 10-second, 1000-byte limit. Evaluate returns the
 * reason to stop, or null while the recording is under both limits.
 */
using QuareFen.ScreenRecording;
using Xunit;

namespace QuareFen.ScreenRecording.Tests;

public class RecordingLimitWatcherTests
{
    private readonly RecordingLimitWatcher watcher = new(new RecordingLimits(TimeSpan.FromSeconds(10), 1000));

    [Fact]
    public void Evaluate_LimitsAreInclusive()
    {
        // At exactly 10 s, or exactly 1000 bytes, the limit already counts as reached.
        Assert.Equal(RecordingStopReason.DurationLimitReached, watcher.Evaluate(TimeSpan.FromSeconds(10), 0));
        Assert.Equal(RecordingStopReason.FileSizeLimitReached, watcher.Evaluate(TimeSpan.FromSeconds(9), 1000));
    }

    [Fact]
    public void Evaluate_BothReached_DurationWins()
    {
        Assert.Equal(RecordingStopReason.DurationLimitReached, watcher.Evaluate(TimeSpan.FromSeconds(11), 5000));
    }

    [Fact]
    public void Evaluate_UnderBoth_IsNull()
    {
        Assert.Null(watcher.Evaluate(TimeSpan.FromSeconds(9.9), 999));
    }
}
