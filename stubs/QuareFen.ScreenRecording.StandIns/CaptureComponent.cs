// Stand-in for the native Capture component (RalleLin.dll): its activation factory and statics, its
// sessions and their Ended args, as native-ABI COM objects. Not the component's code: a session
// writes plain bytes at the rate it is given instead of encoding video.
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace QuareFen.ScreenRecording.StandIns;

/// <summary>The Capture component as WinRT.Runtime activates it, and what reached it.</summary>
public static class CaptureComponent
{
    internal const string SessionClassName = "RalleLin.ScreenCaptureSession";

    private static readonly ConcurrentDictionary<ulong, bool> excludedWindows = new();

    /// <summary>The windows SetWindowExcludedFromCapture was called for, with the flag it left.</summary>
    public static IReadOnlyDictionary<ulong, bool> ExcludedWindows => excludedWindows;

    /// <summary>The session created last.</summary>
    public static CaptureSession LastSession { get; private set; }

    /// <summary>The activation handler: the factory of the session class, asked for as <paramref name="iid"/>.</summary>
    internal static IntPtr GetActivationFactory(string runtimeClassName, Guid iid) =>
        runtimeClassName == SessionClassName ? new Factory().QueryInterface(iid) : IntPtr.Zero;

    /// <summary>IActivationFactory and IScreenCaptureSessionStatics of the session class.</summary>
    private sealed unsafe class Factory : NativeObject
    {
        private static readonly Guid IID_IActivationFactory = new("00000035-0000-0000-C000-000000000046");
        private static readonly Guid IID_IScreenCaptureSessionStatics = new("85270281-AD75-5B7B-A966-B549A0AD5270");

        private static readonly IntPtr ActivationFactoryVtable = Vtable(
            (IntPtr)(delegate* unmanaged<IntPtr, IntPtr*, int>)&ActivateInstance);

        private static readonly IntPtr StaticsVtable = Vtable(
            (IntPtr)(delegate* unmanaged<IntPtr, byte*, int>)&IsSupported,
            (IntPtr)(delegate* unmanaged<IntPtr, ulong, byte, int>)&SetWindowExcludedFromCapture,
            (IntPtr)(delegate* unmanaged<IntPtr, IntPtr*, int>)&GetAudioInputDevices);

        public Factory() : base(SessionClassName)
        {
            Expose(IID_IActivationFactory, ActivationFactoryVtable);
            Expose(IID_IScreenCaptureSessionStatics, StaticsVtable);
        }

        [UnmanagedCallersOnly]
        private static int ActivateInstance(IntPtr thisPtr, IntPtr* instance) => Invoke<Factory>(thisPtr, _ =>
        {
            LastSession = new CaptureSession();
            *instance = LastSession.QueryInterface(CaptureSession.IID_IInspectable);
        });

        [UnmanagedCallersOnly]
        private static int IsSupported(IntPtr thisPtr, byte* result) => Invoke<Factory>(thisPtr, _ => *result = 1);

        [UnmanagedCallersOnly]
        private static int SetWindowExcludedFromCapture(IntPtr thisPtr, ulong windowHandle, byte excluded) =>
            Invoke<Factory>(thisPtr, _ => excludedWindows[windowHandle] = excluded != 0);

        [UnmanagedCallersOnly]
        private static int GetAudioInputDevices(IntPtr thisPtr, IntPtr* result) =>
            Invoke<Factory>(thisPtr, _ => *result = AudioDevices.Vector());
    }
}

/// <summary>
/// A capture session: from Start until Stop it writes bitrate/8 bytes a second to its file, one
/// piece a frame, nothing while paused, and then raises Ended from another thread.
/// </summary>
public sealed unsafe class CaptureSession : NativeObject
{
    internal static readonly Guid IID_IInspectable = new("AF86E2E0-B12D-4C6A-9C5A-D7AA65101E90");
    private static readonly Guid IID_IScreenCaptureSession = new("169391DC-6950-59AB-B286-60C7E3E6A35A");
    private static readonly Guid IID_IClosable = new("30D5A829-7FA4-4026-83BB-D75BAE4EA99E");

    private static readonly IntPtr SessionVtable = Vtable(
        (IntPtr)(delegate* unmanaged<IntPtr, ulong, IntPtr, uint, uint, uint, IntPtr, int>)&Start,
        (IntPtr)(delegate* unmanaged<IntPtr, int>)&Pause,
        (IntPtr)(delegate* unmanaged<IntPtr, int>)&Resume,
        (IntPtr)(delegate* unmanaged<IntPtr, byte, int>)&SetMicrophoneMuted,
        (IntPtr)(delegate* unmanaged<IntPtr, int>)&Stop,
        (IntPtr)(delegate* unmanaged<IntPtr, ulong*, int>)&GetBytesWritten,
        (IntPtr)(delegate* unmanaged<IntPtr, byte*, int>)&GetSystemBorderDisabled,
        (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, long*, int>)&AddEnded,
        (IntPtr)(delegate* unmanaged<IntPtr, long, int>)&RemoveEnded);

    private static readonly IntPtr ClosableVtable = Vtable(
        (IntPtr)(delegate* unmanaged<IntPtr, int>)&Close);

    private readonly object gate = new();
    private readonly NativeEvent ended = new();
    private FileStream file;
    private string openError;
    private Timer frameTimer;
    private byte[] frame;
    private ulong bytesWritten;
    private bool paused;
    private bool running;

    internal CaptureSession() : base(CaptureComponent.SessionClassName)
    {
        Expose(IID_IScreenCaptureSession, SessionVtable);
        Expose(IID_IClosable, ClosableVtable);
    }

    /// <summary>The file Start was given.</summary>
    public string FilePath { get; private set; }

    /// <summary>The audio input device Start was given.</summary>
    public string AudioDeviceId { get; private set; }

    /// <summary>The bytes written to the file so far.</summary>
    public ulong BytesWritten
    {
        get { lock (gate) return bytesWritten; }
    }

    /// <summary>What SetMicrophoneMuted set last.</summary>
    public bool MicrophoneMuted { get; private set; }

    private void OnStart(string filePath, uint frameRate, uint bitrate, string audioDeviceId)
    {
        FilePath = filePath;
        AudioDeviceId = audioDeviceId;
        lock (gate)
        {
            try
            {
                file = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // Reported with the first frame, as a recorder's pipeline reports what it cannot write.
                openError = ex.Message;
            }
            running = true;
            frame = new byte[bitrate / 8 / frameRate];
            frameTimer = new Timer(_ => WriteFrame(), null, (int)(1000 / frameRate), (int)(1000 / frameRate));
        }
    }

    private void WriteFrame()
    {
        lock (gate)
        {
            if (!running) return;
            if (file == null)
            {
                End(openError);
                return;
            }
            if (paused) return;
            try
            {
                file.Write(frame);
                file.Flush();
                bytesWritten += (ulong)frame.Length;
            }
            catch (IOException ex)
            {
                End(ex.Message);
            }
        }
    }

    /// <summary>
    /// Stops writing and closes the file, then raises Ended with <paramref name="error"/>, empty for
    /// a plain Stop; Close passes null and raises nothing.
    /// </summary>
    private void End(string error)
    {
        lock (gate)
        {
            if (!running) return;
            running = false;
            frameTimer.Dispose();
            file?.Dispose();
            if (error != null) RaiseEnded(error);
        }
    }

    /// <summary>Called under the lock: raises Ended on another thread.</summary>
    private void RaiseEnded(string error) =>
        ended.Raise(QueryInterface(IID_IScreenCaptureSession), new EndedArgs(FilePath, error).QueryInterface(EndedArgs.IID_ICaptureEndedEventArgs));

    [UnmanagedCallersOnly]
    private static int Start(IntPtr thisPtr, ulong windowHandle, IntPtr filePath, uint frameRate, uint bitrate, uint maxLongEdge, IntPtr audioDeviceId) =>
        Invoke<CaptureSession>(thisPtr, session => session.OnStart(WinRT.MarshalString.FromAbi(filePath), frameRate, bitrate, WinRT.MarshalString.FromAbi(audioDeviceId)));

    [UnmanagedCallersOnly]
    private static int Pause(IntPtr thisPtr) => Invoke<CaptureSession>(thisPtr, session => session.paused = true);

    [UnmanagedCallersOnly]
    private static int Resume(IntPtr thisPtr) => Invoke<CaptureSession>(thisPtr, session => session.paused = false);

    [UnmanagedCallersOnly]
    private static int SetMicrophoneMuted(IntPtr thisPtr, byte muted) => Invoke<CaptureSession>(thisPtr, session => session.MicrophoneMuted = muted != 0);

    [UnmanagedCallersOnly]
    private static int Stop(IntPtr thisPtr) => Invoke<CaptureSession>(thisPtr, session => session.End(string.Empty));

    [UnmanagedCallersOnly]
    private static int GetBytesWritten(IntPtr thisPtr, ulong* result) => Invoke<CaptureSession>(thisPtr, session => *result = session.BytesWritten);

    [UnmanagedCallersOnly]
    private static int GetSystemBorderDisabled(IntPtr thisPtr, byte* result) => Invoke<CaptureSession>(thisPtr, _ => *result = 0);

    [UnmanagedCallersOnly]
    private static int AddEnded(IntPtr thisPtr, IntPtr handler, long* token) => Invoke<CaptureSession>(thisPtr, session => *token = session.ended.Add(handler));

    [UnmanagedCallersOnly]
    private static int RemoveEnded(IntPtr thisPtr, long token) => Invoke<CaptureSession>(thisPtr, session => session.ended.Remove(token));

    /// <summary>IClosable.Close, which the projection's Dispose calls: ends the session without Ended.</summary>
    [UnmanagedCallersOnly]
    private static int Close(IntPtr thisPtr) => Invoke<CaptureSession>(thisPtr, session => session.End(null));

    /// <summary>The args of Ended.</summary>
    private sealed class EndedArgs : NativeObject
    {
        internal static readonly Guid IID_ICaptureEndedEventArgs = new("F0443CBA-C574-5191-A6CB-AD6326C3727C");

        private static readonly IntPtr ArgsVtable = Vtable(
            (IntPtr)(delegate* unmanaged<IntPtr, IntPtr*, int>)&GetError,
            (IntPtr)(delegate* unmanaged<IntPtr, IntPtr*, int>)&GetFilePath);

        private readonly string filePath;
        private readonly string error;

        public EndedArgs(string filePath, string error) : base("RalleLin.CaptureEndedEventArgs")
        {
            this.filePath = filePath;
            this.error = error;
            Expose(IID_ICaptureEndedEventArgs, ArgsVtable);
        }

        [UnmanagedCallersOnly]
        private static int GetError(IntPtr thisPtr, IntPtr* result) => Invoke<EndedArgs>(thisPtr, args => *result = WinRT.MarshalString.FromManaged(args.error));

        [UnmanagedCallersOnly]
        private static int GetFilePath(IntPtr thisPtr, IntPtr* result) => Invoke<EndedArgs>(thisPtr, args => *result = WinRT.MarshalString.FromManaged(args.filePath));
    }
}
