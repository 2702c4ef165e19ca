namespace QuareFen.ScreenRecording;

/// <summary>A rectangular area of the desktop, in screen coordinates.</summary>
public readonly record struct ScreenArea(int Left, int Top, int Width, int Height);
