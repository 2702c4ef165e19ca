namespace QuareFen.ScreenRecording
{
    /// <summary>
    /// What a recording covers.
    /// </summary>
    public interface ICaptureScope
    {
        /// <summary>Whether the recorded area follows a window.</summary>
        bool FollowsWindow { get; }
    }
}
