using QuareFen.ScreenRecording.StandIns;
using Xunit;

namespace QuareFen.ScreenRecording.Tests;

public class ScreenAreaTests
{
    // DISPLAY2, right of DISPLAY1, shows 1920x1080 of desktop on a 2560x1440 display mode.
    // 0x1002 has no frame bounds and lies mostly on DISPLAY2.
    private const string Layout =
        @"monitor \\.\DISPLAY1 0,0,1920,1080 work 0,0,1920,1040 mode 0,0 1920x1080;" +
        @"monitor \\.\DISPLAY2 1920,0,3840,1080 work 1920,40,3840,1080 mode 1920,0 2560x1440;" +
        "window 0x1001 2013,33,2827,651 frame 2020,40,2820,644; window 0x1002 1800,90,2610,711";

    public ScreenAreaTests()
    {
        StandIns.StandIns.Install();
        Desktop.Use(Layout);
    }

    /// <summary>
    /// A scope that follows the window, for the captured-area tests; DisplayCaptureScope is the
    /// other case.
    /// </summary>
    private sealed class FollowedWindow : ICaptureScope
    {
        public bool FollowsWindow => true;
    }

    private static ScreenRecorder Recorder(ICaptureScope scope) =>
        new(new RecordingLimits(TimeSpan.FromMinutes(1), 1 << 20), scope, new TestLogger());

    [Fact]
    public void WorkArea_IsThatOfTheWindowsMonitor_InDesktopCoordinates()
    {
        using var recorder = Recorder(new DisplayCaptureScope());

        // 0x1001 lies on DISPLAY2, whose work rect 1920,40,3840,1080 becomes x 1920, y 40, 1920
        // wide and 1040 high.
        Assert.Equal(new ScreenArea(1920, 40, 1920, 1040), recorder.GetWorkAreaOnScreen(new IntPtr(0x1001)));
    }

    [Fact]
    public void CapturedArea_OfADisplay_IsTheMonitorsBounds()
    {
        using var recorder = Recorder(new DisplayCaptureScope());

        // For a display scope, the captured area is the monitor's desktop bounds; the 2560x1440
        // mode plays no part.
        Assert.Equal(new ScreenArea(1920, 0, 1920, 1080), recorder.GetCapturedAreaOnScreen(new IntPtr(0x1001)));
    }

    [Fact]
    public void CapturedArea_OfAFollowedWindow_IsItsFrameBoundsMappedThroughTheDisplayMode()
    {
        using var recorder = Recorder(new FollowedWindow());

        // Frame less the mode's origin 1920,0: 100,40,900,644; times 1920/2560 = 0.75: 75,30,675,483;
        // 600x453 made even: 600x452; plus the monitor's origin 1920,0.
        Assert.Equal(new ScreenArea(1995, 30, 600, 452), recorder.GetCapturedAreaOnScreen(new IntPtr(0x1001)));
    }

    [Fact]
    public void CapturedArea_OfAFollowedWindowWithoutFrameBounds_IsItsWindowRectOnTheMonitor()
    {
        using var recorder = Recorder(new FollowedWindow());

        // Less the monitor's origin: -120,90,690,711, clamped to 0,90,690,711; 690x621 made even.
        Assert.Equal(new ScreenArea(1920, 90, 690, 620), recorder.GetCapturedAreaOnScreen(new IntPtr(0x1002)));
    }

    [Fact]
    public void ZeroOrUnknownWindow_GivesNull()
    {
        using var recorder = Recorder(new FollowedWindow());

        // A zero handle, and a handle that the layout does not list, both give null rather than an
        // area.
        Assert.Null(recorder.GetWorkAreaOnScreen(IntPtr.Zero));
        Assert.Null(recorder.GetCapturedAreaOnScreen(new IntPtr(0x9999)));
    }
}
