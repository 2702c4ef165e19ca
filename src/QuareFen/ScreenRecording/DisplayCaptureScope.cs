namespace QuareFen.ScreenRecording;

/// <summary>Capture a whole display.</summary>
public class DisplayCaptureScope : ICaptureScope
{
    /// <summary>
    /// A whole display never moves with a window. Subclasses may override this.
    /// </summary>
    public virtual bool FollowsWindow => false;
}
