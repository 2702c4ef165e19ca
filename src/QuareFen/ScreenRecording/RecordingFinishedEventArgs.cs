namespace QuareFen.ScreenRecording;

/// <summary>
/// A recording that has finished: the file that was produced, the reason it ended,
/// and the error, if any.
/// </summary>
public sealed class RecordingFinishedEventArgs : EventArgs
{
    /// <summary>
    /// FilePath and error are both optional; reason is always set.
    /// </summary>
    public RecordingFinishedEventArgs(string? filePath, RecordingStopReason reason, string? error)
    {
        FilePath = filePath;
        Reason = reason;
        Error = error;
    }

    public string? FilePath { get; }
    public RecordingStopReason Reason { get; }
    public string? Error { get; }
}
