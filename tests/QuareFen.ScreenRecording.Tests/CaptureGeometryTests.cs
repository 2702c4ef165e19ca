using QuareFen.ScreenRecording;
using Xunit;

namespace QuareFen.ScreenRecording.Tests;

public class CaptureGeometryTests
{
    [Fact]
    public void MapToFrame_ScalesFromDisplayToFrame()
    {
        // A 2560x1440 display recorded into a 1920x1080 frame: scale 0.75.
        var rect = CaptureGeometry.MapToFrame(new PixelRect(1000, 400, 1800, 1000), new DisplaySpace(0, 0, 2560, 1440), 1920, 1080);

        Assert.Equal(new PixelRect(750, 300, 1350, 750), rect);
    }

    [Fact]
    public void MapToFrame_ClampsToFrameAndKeepsWidthAndHeightEven()
    {
        // The window hangs over the left and bottom edges of a display whose origin is not 0,0;
        // 1021 - 0 = 1021 wide and 1080 - 101 = 979 high are both made even.
        var rect = CaptureGeometry.MapToFrame(new PixelRect(1800, 101, 2941, 1300), new DisplaySpace(1920, 0, 1920, 1080), 1920, 1080);

        Assert.Equal(new PixelRect(0, 101, 1020, 1079), rect);
    }

    [Fact]
    public void MapToFrame_WindowWhollyOffTheDisplay_IsNull()
    {
        Assert.Null(CaptureGeometry.MapToFrame(new PixelRect(-900, 10, -100, 500), new DisplaySpace(0, 0, 1920, 1080), 1920, 1080));
    }

    [Fact]
    public void MapToFrame_NonPositiveFrameSize_TakesTheDisplaySize()
    {
        var rect = CaptureGeometry.MapToFrame(new PixelRect(100, 50, 700, 450), new DisplaySpace(0, 0, 2560, 1440), 0, -1);

        Assert.Equal(new PixelRect(100, 50, 700, 450), rect);
    }
}
