namespace QuareFen.ScreenRecording;

/// <summary>
/// The outcome a recording session reports when it ends:
/// where the file was written (if one was) and, if something went wrong, why.
/// </summary>
public sealed class RecordingSessionEnd : EventArgs
{
    /// <summary>
    /// Either value may be null; neither is checked against the other.
    /// </summary>
    public RecordingSessionEnd(string? filePath, string? error)
    {
        FilePath = filePath;
        Error = error;
    }

    public string? FilePath { get; }
    public string? Error { get; }
}
