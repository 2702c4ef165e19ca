namespace QuareFen.ScreenRecording;

/// <summary>
/// A rectangle expressed in pixel coordinates: edges are half-open, so
/// <c>Right - Left</c> is the width and <c>Bottom - Top</c> the height.
/// </summary>
public readonly record struct PixelRect(int Left, int Top, int Right, int Bottom);
