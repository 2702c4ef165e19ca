namespace QuareFen.ScreenRecording;

/// <summary>
/// A display as a rectangle in its own coordinate space, the one window frames are reported in.
/// </summary>
public readonly record struct DisplaySpace(int OriginX, int OriginY, int Width, int Height);
