/*
 * Records one window at a time to a video file and reports how each recording ended. Prepare
 * creates a capture session and holds it paused. Start resumes it and starts the stopwatch and a
 * timer whose ticks raise Elapsed and check the limits. Stop, Cancel or a reached limit stores a
 * reason and stops the session; its Ended event reaches OnSessionEnded, which settles the reason,
 * and RaiseFinished clears the session and queues Finished. Shared fields change only under gate,
 * and calls into a session are made after the lock is released. A DeviceWatcher and the WinRT
 * microphone capability feed the device and access events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.Security.Authorization.AppCapabilityAccess;
using QuareFen.Core.Contracts.Interfaces;
using RalleLin;

namespace QuareFen.ScreenRecording
{
    /// <summary>
    /// Records a window to a video file through the Capture component's
    /// <see cref="ScreenCaptureSession"/>. Owns the session, the stopwatch, the recording
    /// limits and the WinRT microphone capability.
    /// <para>
    /// A finished session is held, not disposed, and the next <see cref="Prepare"/>
    /// disposes it before it creates a new one.
    /// </para>
    /// </summary>
    public class ScreenRecorder : IScreenRecorder
    {
        /// <summary>The frames per second recordings are captured at.</summary>
        private const int Framerate = 15;

        /// <summary>How often the limits are checked.</summary>
        private static readonly TimeSpan LimitPollInterval = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Guards session, finishedSession, preparing, the stopwatch, the timer and the
        /// per-recording fields, which are touched from callers, the timer thread and the session's
        /// Ended callback.
        /// </summary>
        private readonly object gate = new object();
        /// <summary>
        /// Measures recorded time only: Start restarts it, Suspend stops it, Resume continues it,
        /// and RaiseFinished stops it.
        /// </summary>
        private readonly Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// Answers, for a given elapsed time and file size, which limit has been hit, if any.
        /// </summary>
        private readonly RecordingLimitWatcher limitWatcher;
        private readonly ICaptureScope scope;
        private readonly ILogger logger;
        /// <summary>
        /// Null when the watcher could not be created.
        /// </summary>
        private readonly DeviceWatcher deviceWatcher;
        /// <summary>
        /// Null when the capability could not be created; access is then treated as allowed.
        /// </summary>
        private readonly AppCapability microphoneCapability;
        /// <summary>
        /// Volatile because it is set on the watcher's thread and read when Added or Removed events
        /// arrive.
        /// </summary>
        private volatile bool deviceEnumerationSettled;

        /// <summary>
        /// The prepared or running session; non-null exactly while IsRecording is true.
        /// </summary>
        private IRecordingSession session;
        /// <summary>
        /// The last ended session, unhooked from Ended and kept until the next Prepare or Dispose
        /// disposes it.
        /// </summary>
        private IRecordingSession finishedSession;
        /// <summary>
        /// Set while Prepare runs outside the lock. A second Prepare in that window therefore
        /// throws even though session is still null.
        /// </summary>
        private bool preparing;
        /// <summary>
        /// Non-null only between Start and the end of the recording or Dispose.
        /// </summary>
        private Timer limitTimer;
        private string outputPath;
        /// <summary>
        /// Reset to Stopped by each Prepare; once set to Cancelled it stays Cancelled for that
        /// recording.
        /// </summary>
        private RecordingStopReason stopReason;
        private IntPtr trackedWindow;
        /// <summary>
        /// The context Prepare ran on, or null; limit-driven stops are posted to it so they run
        /// where the recording was set up.
        /// </summary>
        private SynchronizationContext preparingContext;

        /// <summary>Creates a recorder.</summary>
        /// <param name="limits">The limits recordings stop at.</param>
        /// <param name="scope">What the recorded area is: a fixed window, or one that follows a window.</param>
        /// <param name="logger">Where capture problems are reported.</param>
        public ScreenRecorder(RecordingLimits limits, ICaptureScope scope, ILogger logger)
        {
            // Each dependency is required; a null one throws before any watcher or capability is
            // created.
            Limits = limits ?? throw new ArgumentNullException(nameof(limits));
            this.scope = scope ?? throw new ArgumentNullException(nameof(scope));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            limitWatcher = new RecordingLimitWatcher(limits);
            // The device watcher starts right away and runs until Dispose.
            deviceWatcher = CreateAudioInputWatcher();
            microphoneCapability = CreateMicrophoneCapability();
            // Subscribed only when the capability exists, and unsubscribed again in Dispose.
            if (microphoneCapability != null) microphoneCapability.AccessChanged += OnMicrophoneAccessChanged;
        }

        /// <summary>
        /// Whether the Media Foundation libraries recordings need can be loaded on this machine.
        /// </summary>
        public static bool IsSupported => CanLoad("mfplat.dll") && CanLoad("mfreadwrite.dll");

        /// <inheritdoc />
        public event EventHandler<TimeSpan> Elapsed;

        /// <inheritdoc />
        public event EventHandler<RecordingFinishedEventArgs> Finished;

        /// <inheritdoc />
        public event EventHandler AudioInputDevicesChanged;

        /// <inheritdoc />
        public event EventHandler MicrophoneAccessChanged;

        /// <inheritdoc />
        public RecordingLimits Limits { get; }

        /// <inheritdoc />
        public bool FollowsWindow => scope.FollowsWindow;

        /// <inheritdoc />
        public bool IsRecording
        {
            // True from the end of a successful Prepare until RaiseFinished or Dispose clears the
            // session.
            get { lock (gate) return session != null; }
        }

        /// <inheritdoc />
        public ScreenArea? GetWorkAreaOnScreen(IntPtr windowHandle) => MonitorGeometry.WorkAreaOnScreen(windowHandle);

        /// <inheritdoc />
        public ScreenArea? GetCapturedAreaOnScreen(IntPtr windowHandle) => MonitorGeometry.CapturedAreaOnScreen(windowHandle, scope.FollowsWindow);

        /// <inheritdoc />
        /// <remarks>True only while a recording is prepared or running and its system border is not switched off.</remarks>
        public bool SystemDrawsRecordingFrame
        {
            // With no session the nullable comparison gives false. For example, a session whose
            // SystemBorderDisabled is true also gives false, and one whose value is false gives
            // true.
            get { lock (gate) return session?.SystemBorderDisabled == false; }
        }

        /// <inheritdoc />
        public IReadOnlyList<AudioInputDevice> GetAudioInputDevices()
        {
            // Any failure in reading the devices is logged and yields an empty list instead of an
            // exception.
            try
            {
                return ReadAudioInputDevices();
            }
            catch (Exception ex)
            {
                logger.LogWarn("Could not list the audio input devices.", ex);
                return Array.Empty<AudioInputDevice>();
            }
        }

        /// <summary>Reads the current audio capture devices.</summary>
        /// <remarks>A seam, so the list can be replaced without the Capture component.</remarks>
        protected virtual IReadOnlyList<AudioInputDevice> ReadAudioInputDevices()
        {
            List<AudioInputDevice> devices = new List<AudioInputDevice>();
            // Each device from the Capture component is copied into an AudioInputDevice with its
            // id, name and default flag.
            foreach (RalleLin.AudioCaptureDevice device in ScreenCaptureSession.GetAudioInputDevices())
                devices.Add(new AudioInputDevice(device.Id, device.Name, device.IsDefault));
            return devices;
        }

        /// <inheritdoc />
        /// <remarks>Without the capability, access is taken as allowed.</remarks>
        public MicrophoneAccess GetMicrophoneAccess()
        {
            // No capability object, so there is nothing to ask.
            if (microphoneCapability == null) return MicrophoneAccess.Allowed;
            try
            {
                // UserPromptRequired maps to NeedsPrompt and Allowed to Allowed; any other status
                // maps to Denied.
                switch (microphoneCapability.CheckAccess())
                {
                    case AppCapabilityAccessStatus.UserPromptRequired:
                        return MicrophoneAccess.NeedsPrompt;
                    case AppCapabilityAccessStatus.Allowed:
                        return MicrophoneAccess.Allowed;
                    default:
                        return MicrophoneAccess.Denied;
                }
            }
            catch (Exception ex)
            {
                // A failed check falls back to Allowed, the same answer as when there is no
                // capability.
                logger.LogWarn("Could not read the microphone capability; assuming it is allowed.", ex);
                return MicrophoneAccess.Allowed;
            }
        }

        /// <inheritdoc />
        public void OpenMicrophonePrivacySettings()
        {
            try
            {
                // The ms-settings URI is opened through the shell, which is why UseShellExecute is
                // set.
                Process.Start(new ProcessStartInfo { FileName = "ms-settings:privacy-microphone", UseShellExecute = true });
            }
            catch (Exception ex)
            {
                logger.LogWarn("Could not open the microphone privacy settings.", ex);
            }
        }

        private static bool CanLoad(string library)
        {
            // Only System32 is searched. The handle is freed at once, because the load only tests
            // that the library exists.
            if (!NativeLibrary.TryLoad(library, typeof(ScreenRecorder).Assembly, DllImportSearchPath.System32, out IntPtr handle))
                return false;
            NativeLibrary.Free(handle);
            return true;
        }

        private AppCapability CreateMicrophoneCapability()
        {
            try
            {
                // Throws outside a packaged app; the catch turns that into null.
                return AppCapability.Create("microphone");
            }
            catch (Exception ex)
            {
                logger.LogWarn("The microphone capability is unavailable outside a packaged app.", ex);
                return null;
            }
        }

        private void OnMicrophoneAccessChanged(AppCapability sender, AppCapabilityAccessChangedEventArgs args)
        {
            // Re-raised with the recorder as sender, on whatever thread the capability reports the
            // change.
            MicrophoneAccessChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc />
        public async Task<bool> RequestMicrophoneAccessAsync()
        {
            try
            {
                // A fresh capability is created for each request instead of reusing the field.
                AppCapabilityAccessStatus status = await AppCapability.Create("microphone").RequestAccessAsync();
                return status == AppCapabilityAccessStatus.Allowed;
            }
            catch (Exception ex)
            {
                logger.LogWarn("Could not ask for microphone access.", ex);
                // When the request cannot be made, for example because Create throws outside a
                // packaged app, the answer is true, in line with GetMicrophoneAccess's fallback.
                return true;
            }
        }

        /// <inheritdoc />
        public void Prepare(IntPtr windowHandle, string filePath, string audioInputDeviceId)
        {
            // Arguments are checked before any state changes, so a bad call leaves the recorder as
            // it was.
            if (windowHandle == IntPtr.Zero)
                throw new ArgumentException("A window handle is required.", nameof(windowHandle));
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentException("A recording path is required.", nameof(filePath));

            // The previous session is captured under the lock and torn down after it.
            IRecordingSession finished;
            lock (gate)
            {
                // Only one Prepare at a time, and none while a session exists; an ended session
                // counts as gone because RaiseFinished cleared it.
                if (session != null || preparing)
                    throw new InvalidOperationException("A recording is already running.");
                preparing = true;
                finished = finishedSession;
                finishedSession = null;
                outputPath = filePath;
                stopReason = RecordingStopReason.Stopped;
                trackedWindow = windowHandle;
                // All per-recording fields are reset together, before any slow work, so a limit
                // tick or an end cannot see a mix of old and new values.
                preparingContext = SynchronizationContext.Current;
            }

            IRecordingSession started = null;
            try
            {
                // Disposing the held session, creating the folder and starting capture run outside
                // the lock and may block or throw.
                if (finished != null) finished.Dispose();
                // The full path is resolved first, so a relative path gets its folder created as
                // well.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
                // A leftover file at the path is removed; a failure to delete is ignored.
                TryDelete(filePath);
                started = StartSession(windowHandle, filePath, audioInputDeviceId);
                // Subscribed before Pause, so an end reported at any point after creation reaches
                // OnSessionEnded.
                started.Ended += OnSessionEnded;
                // Held paused until Start.
                started.Pause();
            }
            catch
            {
                // On any failure the half-made session is unhooked and disposed, preparing is
                // cleared, and the exception propagates with session still null.
                Release(started);
                lock (gate) preparing = false;
                throw;
            }

            lock (gate)
            {
                // Published only once the session is fully set up and paused, which makes
                // IsRecording true.
                session = started;
                preparing = false;
            }
        }

        private void Release(IRecordingSession started)
        {
            if (started == null) return;
            // Unhooked before Dispose so nothing from this session reaches OnSessionEnded.
            started.Ended -= OnSessionEnded;
            started.Dispose();
        }

        /// <summary>Creates the capture session for a recording.</summary>
        /// <remarks>A seam, so the recorder's own behaviour can be tested without Capture.</remarks>
        protected virtual IRecordingSession StartSession(IntPtr windowHandle, string filePath, string audioInputDeviceId)
        {
            // Uses the fixed frame rate and the project-wide bit rate and long-edge size.
            return new CaptureComponentSession(windowHandle, filePath, Framerate, RecordingQuality.AverageBitrate, RecordingQuality.MaxLongEdge, audioInputDeviceId);
        }

        /// <inheritdoc />
        public void Start()
        {
            IRecordingSession current;
            lock (gate)
            {
                // Start needs a prepared session; it also runs again on a running one and restarts
                // the stopwatch.
                if (session == null)
                    throw new InvalidOperationException("Prepare has to run before Start.");
                current = session;
                // Recorded time starts from zero here, not at Prepare, and any earlier timer is
                // replaced.
                stopwatch.Restart();
                limitTimer?.Dispose();
                // The first tick comes one poll interval after Start and then once per interval.
                limitTimer = new Timer(OnLimitTick, null, LimitPollInterval, LimitPollInterval);
            }
            // Resumed outside the lock, like every other call into the session.
            current.Resume();
        }

        /// <inheritdoc />
        /// <remarks>May be called while the recording runs.</remarks>
        public void SetMicrophoneMuted(bool muted)
        {
            IRecordingSession current;
            // Without a session the call does nothing.
            lock (gate) current = session;
            current?.SetMicrophoneMuted(muted);
        }

        /// <inheritdoc />
        public void Suspend()
        {
            IRecordingSession current;
            lock (gate)
            {
                current = session;
                // The stopwatch stops even when there is no session, so paused time never counts
                // towards Elapsed or the duration limit.
                stopwatch.Stop();
            }
            current?.Pause();
        }

        /// <inheritdoc />
        public void Resume()
        {
            IRecordingSession current;
            lock (gate)
            {
                current = session;
                // The stopwatch continues from where Suspend stopped it; it is not reset.
                stopwatch.Start();
            }
            current?.Resume();
        }

        /// <inheritdoc />
        public void Stop() => StopCurrent(RecordingStopReason.Stopped);

        /// <inheritdoc />
        public void Cancel() => StopCurrent(RecordingStopReason.Cancelled);

        /// <inheritdoc />
        public void SetWindowExcludedFromCapture(IntPtr windowHandle, bool excluded)
        {
            // The handle's bits are reinterpreted as an unsigned 64-bit value, as the Capture
            // component takes it.
            ScreenCaptureSession.SetWindowExcludedFromCapture(unchecked((ulong)windowHandle.ToInt64()), excluded);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            IRecordingSession current;
            IRecordingSession finished;
            lock (gate)
            {
                // The timer goes first so no tick starts after the session is taken away.
                limitTimer?.Dispose();
                limitTimer = null;
                current = session;
                session = null;
                finished = finishedSession;
                finishedSession = null;
            }
            // The running session is unhooked before disposal, so disposing the recorder never
            // raises Finished.
            if (current != null) current.Ended -= OnSessionEnded;
            current?.Dispose();
            finished?.Dispose();
            if (microphoneCapability != null) microphoneCapability.AccessChanged -= OnMicrophoneAccessChanged;
            if (deviceWatcher != null)
            {
                deviceWatcher.Added -= OnAudioInputDeviceAdded;
                deviceWatcher.Removed -= OnAudioInputDeviceRemoved;
                deviceWatcher.EnumerationCompleted -= OnAudioInputEnumerationCompleted;
                // Stop is called only in the two running states.
                if (deviceWatcher.Status == DeviceWatcherStatus.Started || deviceWatcher.Status == DeviceWatcherStatus.EnumerationCompleted)
                    deviceWatcher.Stop();
            }
        }

        /// <summary>
        /// Watches the audio capture devices for the life of the recorder, so a device that
        /// turns up or goes away is reported through <see cref="AudioInputDevicesChanged"/>.
        /// </summary>
        private DeviceWatcher CreateAudioInputWatcher()
        {
            try
            {
                // Watches every audio capture device the system selector matches.
                DeviceWatcher watcher = DeviceInformation.CreateWatcher(Windows.Media.Devices.MediaDevice.GetAudioCaptureSelector());
                watcher.Added += OnAudioInputDeviceAdded;
                watcher.Removed += OnAudioInputDeviceRemoved;
                watcher.EnumerationCompleted += OnAudioInputEnumerationCompleted;
                watcher.Start();
                return watcher;
            }
            catch (Exception ex)
            {
                logger.LogWarn("Could not watch the audio input devices.", ex);
                return null;
            }
        }

        /// <summary>
        /// Until the initial enumeration completes, the Added events for devices already present
        /// are not reported.
        /// </summary>
        private void OnAudioInputEnumerationCompleted(DeviceWatcher sender, object args) { deviceEnumerationSettled = true; }
        private void OnAudioInputDeviceAdded(DeviceWatcher sender, DeviceInformation args) { RaiseAudioInputDevicesChanged(); }
        private void OnAudioInputDeviceRemoved(DeviceWatcher sender, DeviceInformationUpdate args) { RaiseAudioInputDevicesChanged(); }

        private void RaiseAudioInputDevicesChanged()
        {
            // Only changes after the first enumeration raise AudioInputDevicesChanged.
            if (deviceEnumerationSettled) AudioInputDevicesChanged?.Invoke(this, EventArgs.Empty);
        }

        private static long GetFileSize(string path)
        {
            try
            {
                FileInfo info = new FileInfo(path);
                // A missing file counts as zero bytes, as does one that cannot be read because of
                // an IOException.
                return info.Exists ? info.Length : 0;
            }
            catch (IOException)
            {
                return 0;
            }
        }

        private static void TryDelete(string path)
        {
            // A null or empty path is skipped; a file that is locked or not permitted stays where
            // it is.
            if (string.IsNullOrEmpty(path)) return;
            try
            {
                File.Delete(path);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <remarks>Timer callback, on a thread-pool thread.</remarks>
        private void OnLimitTick(object state)
        {
            TimeSpan elapsed;
            string file;
            SynchronizationContext context;
            lock (gate)
            {
                // A tick that arrives after the recording ended or before a Prepare finished does
                // nothing.
                if (session == null) return;
                elapsed = stopwatch.Elapsed;
                file = outputPath;
                context = preparingContext;
            }

            // Elapsed is raised on the timer's thread-pool thread, outside the lock, before the
            // limits are checked.
            Elapsed?.Invoke(this, elapsed);

            // The file size is read from disk on each tick and passed with the elapsed time to the
            // watcher.
            RecordingStopReason? limitHit = limitWatcher.Evaluate(elapsed, GetFileSize(file));
            if (limitHit == null) return;
            // Without a captured context the stop runs directly on the timer thread.
            if (context == null)
            {
                StopCurrent(limitHit.Value);
                return;
            }
            // The post is asynchronous, so further ticks may run first; StopCurrent's own checks
            // handle a stop that arrives after the end.
            context.Post(_ => StopCurrent(limitHit.Value), null);
        }

        private void StopCurrent(RecordingStopReason reason)
        {
            IRecordingSession current;
            lock (gate)
            {
                // Without a session, Stop, Cancel and limit stops do nothing.
                if (session == null) return;
                // Stored before Stop, because OnSessionEnded reads it when the asynchronous end
                // arrives. A Cancel is kept, so a Stop or limit before that end does not undo it.
                if (stopReason != RecordingStopReason.Cancelled) stopReason = reason;
                current = session;
            }
            // Asynchronous: the finished file arrives through OnSessionEnded.
            current.Stop();
        }

        /// <summary>
        /// Runs on whatever thread the session raises Ended on.
        /// </summary>
        private void OnSessionEnded(object sender, RecordingSessionEnd end)
        {
            RecordingStopReason reason;
            lock (gate)
            {
                // Cancel wins over everything; otherwise an error from the session wins over the
                // stored reason. For example, a duration limit followed by an end with an error
                // gives Failed.
                reason = stopReason == RecordingStopReason.Cancelled
                    ? RecordingStopReason.Cancelled
                    : end.Error != null
                        ? RecordingStopReason.Failed
                        : stopReason;
            }
            // The session's error text is passed on only for Failed, so a cancelled recording
            // reports no error even if the session had one.
            RaiseFinished(end.FilePath, reason, reason == RecordingStopReason.Failed ? end.Error : null);
        }

        private void RaiseFinished(string filePath, RecordingStopReason reason, string error)
        {
            IRecordingSession finished;
            lock (gate)
            {
                // The stopwatch and timer stop before Finished, so no Elapsed follows it.
                stopwatch.Stop();
                limitTimer?.Dispose();
                limitTimer = null;
                finished = session;
                session = null;
            }

            // Held, not disposed: the next Prepare disposes it.
            if (finished != null)
            {
                finished.Ended -= OnSessionEnded;
                // Stored under the lock in a second step; the next Prepare picks it up and
                // disposes it.
                lock (gate) finishedSession = finished;
            }

            // A cancelled recording's file is deleted before Finished is raised.
            if (reason == RecordingStopReason.Cancelled) TryDelete(filePath);
            RecordingFinishedEventArgs result = new RecordingFinishedEventArgs(filePath, reason, error);
            // Finished is raised on a thread-pool thread, never on the thread that delivered
            // Ended.
            ThreadPool.QueueUserWorkItem(_ => Finished?.Invoke(this, result));
        }
    }
}
