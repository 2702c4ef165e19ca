using System;

namespace QuareFen.ScreenRecording;

/// <summary>
/// Pure pixel math used by window/region recording.
/// </summary>
public static class CaptureGeometry
{
    /// <summary>
    /// Projects a window frame from screen space (the coordinate space Windows reports window
    /// frames in) to frame pixels: translated to the display origin, scaled from screen to frame
    /// resolution, clamped to the frame bounds and aligned to even pixels. Returns
    /// <see langword="null"/> when nothing of the window is visible. Screen and frame sizes are
    /// taken from their respective spaces, so a fractional scale factor is handled.
    /// </summary>
    public static PixelRect? MapToFrame(PixelRect window, DisplaySpace space, int frameWidth, int frameHeight)
    {
        // A zero or negative display size would make Project divide by zero, so nothing is
        // visible.
        if (space.Width <= 0 || space.Height <= 0)
        {
            return null;
        }

        // A frame size of zero or less means the frame is taken to be the same size as the screen,
        // giving a scale of 1.
        var width = frameWidth > 0 ? frameWidth : space.Width;
        var height = frameHeight > 0 ? frameHeight : space.Height;

        // Example: a display 2560 wide mapped onto a 1920 frame has scale 0.75, so a window edge
        // at 1000 maps to 750.
        var left = Project(window.Left - space.OriginX, space.Width, width);
        var top = Project(window.Top - space.OriginY, space.Height, height);
        var right = Project(window.Right - space.OriginX, space.Width, width);
        var bottom = Project(window.Bottom - space.OriginY, space.Height, height);

        // Width and height are made even, and left and top are kept, so the right and bottom edges
        // can move in by one pixel.
        var w = ToEven(right - left);
        var h = ToEven(bottom - top);
        // Zero width or height, which happens when the window lies fully off the display after
        // clamping, yields null.
        return w <= 0 || h <= 0 ? null : new PixelRect(left, top, left + w, top + h);
    }

    /// <summary>
    /// Projects a screen-space value onto a frame axis, scaling by the frame/screen ratio and
    /// clamping to the frame bounds.
    /// </summary>
    private static int Project(int value, int from, int to) =>
        Math.Clamp((int)Math.Round(value * ((double)to / from)), 0, to);

    /// <summary>
    /// Rounds a pixel dimension down to the nearest even value, which video encoders require.
    /// </summary>
    private static int ToEven(int value) => value - (value % 2);
}
