using System;

namespace QuareFen.ScreenRecording
{
    /// <summary>
    /// One capture session, from its creation to its end.
    /// </summary>
    public interface IRecordingSession : IDisposable
    {
        /// <summary>Raised once the session has ended and its file is settled.</summary>
        event EventHandler<RecordingSessionEnd> Ended;

        /// <summary>Whether the system's capture border is switched off for this session.</summary>
        bool SystemBorderDisabled { get; }

        /// <summary>Pauses the capture.</summary>
        void Pause();

        /// <summary>Resumes a paused capture.</summary>
        void Resume();

        /// <summary>Stops the capture; <see cref="Ended"/> reports the result.</summary>
        void Stop();

        /// <summary>Mutes or unmutes the microphone.</summary>
        void SetMicrophoneMuted(bool muted);
    }
}
