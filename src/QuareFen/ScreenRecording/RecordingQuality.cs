namespace QuareFen.ScreenRecording
{
    /// <summary>
    /// Why a recording stopped.
    /// </summary>
    public enum RecordingStopReason
    {
        /// <summary>The user stopped the recording.</summary>
        Stopped,

        /// <summary>The user cancelled the recording; the file is discarded.</summary>
        Cancelled,

        /// <summary>The duration limit was reached.</summary>
        DurationLimitReached,

        /// <summary>The file size limit was reached.</summary>
        FileSizeLimitReached,

        /// <summary>The recording failed.</summary>
        Failed
    }

    /// <summary>
    /// How a microphone can be used, from the WinRT capability answer.
    /// </summary>
    public enum MicrophoneAccess
    {
        /// <summary>Recordings may include the microphone.</summary>
        Allowed,

        /// <summary>Access has not been asked for yet; the user may still grant it.</summary>
        NeedsPrompt,

        /// <summary>Access is off, by the user or by the system.</summary>
        Denied
    }

    /// <summary>
    /// The project's quality for its recordings.
    /// </summary>
    public static class RecordingQuality
    {
        /// <summary>
        /// The longer edge recordings are shrunk to, in pixels.
        /// </summary>
        public const int MaxLongEdge = 1920;

        /// <summary>
        /// The video's average bit rate, in bits per second.
        /// </summary>
        public const int AverageBitrate = 850000;
    }
}
