namespace QuareFen.ScreenRecording;

/// <summary>
/// Points at which a recording stops if it has not been stopped by the user.
/// </summary>
public sealed record RecordingLimits(TimeSpan MaxDuration, long MaxFileSizeBytes);
