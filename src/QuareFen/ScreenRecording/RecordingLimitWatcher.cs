namespace QuareFen.ScreenRecording;

/// <summary>
/// Decides, from a recording's elapsed time and the size of the file it has written so far,
/// whether a configured limit has been reached.
/// </summary>
public sealed class RecordingLimitWatcher
{
    private readonly RecordingLimits limits;

    /// <summary>
    /// Throws ArgumentNullException for null limits.
    /// </summary>
    public RecordingLimitWatcher(RecordingLimits limits)
    {
        this.limits = limits ?? throw new ArgumentNullException(nameof(limits));
    }

    /// <returns>
    /// The reason the recording must stop once the file has reached
    /// <paramref name="fileSizeBytes"/> after <paramref name="elapsed"/>, or <c>null</c> if
    /// it may keep recording. The duration limit is reported in preference to the size limit
    /// when both are reached at once.
    /// </returns>
    public RecordingStopReason? Evaluate(TimeSpan elapsed, long fileSizeBytes)
    {
        // Both comparisons are inclusive, so a limit of zero stops at once. Duration is checked
        // first, so it wins when both limits are reached.
        if (elapsed >= limits.MaxDuration) return RecordingStopReason.DurationLimitReached;
        if (fileSizeBytes >= limits.MaxFileSizeBytes) return RecordingStopReason.FileSizeLimitReached;
        return null;
    }
}
