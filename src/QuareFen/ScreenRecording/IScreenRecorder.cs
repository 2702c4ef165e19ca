using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuareFen.ScreenRecording
{
    /// <summary>
    /// A screen recorder, as the rest of the application sees it.
    /// </summary>
    public interface IScreenRecorder : IDisposable
    {
        /// <summary>Raised on a background thread with the length of the recording so far.</summary>
        event EventHandler<TimeSpan> Elapsed;

        /// <summary>Raised once the recording has ended, however it ended.</summary>
        event EventHandler<RecordingFinishedEventArgs> Finished;

        /// <summary>Raised when an audio input device appears or disappears.</summary>
        event EventHandler AudioInputDevicesChanged;

        /// <summary>The limits this recorder stops at.</summary>
        RecordingLimits Limits { get; }

        /// <summary>Whether a recording is prepared or running.</summary>
        bool IsRecording { get; }

        /// <summary>
        /// Whether the recorded area follows a window.
        /// </summary>
        bool FollowsWindow { get; }

        /// <summary>
        /// The part of the screen that is recorded for this window, or null when there is none.
        /// </summary>
        ScreenArea? GetCapturedAreaOnScreen(IntPtr windowHandle);

        /// <summary>
        /// The working area of the monitor the window is on, or null when there is none.
        /// </summary>
        ScreenArea? GetWorkAreaOnScreen(IntPtr windowHandle);

        /// <summary>
        /// Whether the system draws its own recording border around the recording in progress.
        /// </summary>
        bool SystemDrawsRecordingFrame { get; }

        /// <summary>
        /// The audio input devices recordings can include.
        /// </summary>
        IReadOnlyList<AudioInputDevice> GetAudioInputDevices();

        /// <summary>Raised when the microphone capability changes, e.g. when the user allows it in Settings.</summary>
        event EventHandler MicrophoneAccessChanged;

        /// <summary>Whether recordings may include the microphone, per the WinRT capability.</summary>
        MicrophoneAccess GetMicrophoneAccess();

        /// <summary>Opens the Settings page where the microphone permission is granted or left off.</summary>
        void OpenMicrophonePrivacySettings();

        /// <summary>
        /// Asks the system for microphone access.
        /// </summary>
        Task<bool> RequestMicrophoneAccessAsync();

        /// <summary>
        /// Creates the capture session with the finished file at <paramref name="filePath"/>
        /// and holds it paused until Start. Tears down the previous one, if any, first.
        ///
        /// <paramref name="audioInputDeviceId"/> is the device recordings include.
        /// </summary>
        void Prepare(IntPtr windowHandle, string filePath, string audioInputDeviceId);

        /// <summary>
        /// Starts the recording Prepare set up. The timer behind <see cref="Elapsed"/>
        /// starts with it.
        /// </summary>
        void Start();

        /// <summary>Mutes or unmutes the microphone in the recording.</summary>
        void SetMicrophoneMuted(bool muted);

        /// <summary>Pauses the recording and its stopwatch.</summary>
        void Suspend();

        /// <summary>Resumes a recording paused by <see cref="Suspend"/>.</summary>
        void Resume();

        /// <summary>
        /// Finishes the recording. Returns immediately; <see cref="Finished"/> reports the
        /// result. Does nothing when no recording is running.
        /// </summary>
        void Stop();

        /// <summary>Stops the recording and discards what was captured.</summary>
        void Cancel();

        /// <summary>
        /// Excludes a window -- e.g. a frame drawn around the region being recorded -- from
        /// the recorded picture, or includes it again.
        /// </summary>
        void SetWindowExcludedFromCapture(IntPtr windowHandle, bool excluded);
    }
}
