namespace QuareFen.ScreenRecording;

/// <summary>
/// An audio capture device (microphone) that can be selected for screen recording.
/// </summary>
public sealed record AudioInputDevice(string Id, string Name, bool IsDefault);
