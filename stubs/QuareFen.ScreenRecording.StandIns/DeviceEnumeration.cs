// Stand-in for Windows' device enumeration of the audio inputs: the statics of MediaDevice and
// DeviceInformation, the DeviceWatcher and the DeviceInformation and DeviceInformationUpdate objects
// it reports, as native-ABI COM objects. Not Windows' code: it watches the stand-in's microphones
// (the setting QUAREFEN_STANDIN_MICROPHONES), which PlugIn and Unplug change.
using System.Runtime.InteropServices;
using Windows.Devices.Enumeration;
using WinRT;

namespace QuareFen.ScreenRecording.StandIns;

/// <summary>Windows' device enumeration as WinRT.Runtime activates it, and the microphones it watches.</summary>
public static unsafe class DeviceEnumeration
{
    private const string MediaDeviceClassName = "Windows.Media.Devices.MediaDevice";
    private const string DeviceInformationClassName = "Windows.Devices.Enumeration.DeviceInformation";

    /// <summary>The stand-in's own selector of the audio inputs, the one kind of watcher it makes.</summary>
    private const string AudioCaptureSelector = "stand-in:audio-capture-devices";

    private static readonly List<WeakReference<AudioInputWatcher>> watchers = new();

    /// <summary>The watcher created last.</summary>
    public static AudioInputWatcher LastWatcher { get; private set; }

    /// <summary>
    /// Plugs in a microphone: GetAudioInputDevices lists it after the others, and each started
    /// watcher reports it as Added.
    /// </summary>
    public static void PlugIn(string id, string name)
    {
        lock (watchers)
        {
            List<(string Id, string Name)> microphones = AudioDevices.Present();
            microphones.Add((id, name));
            AudioDevices.Set(microphones);
            Report(pluggedIn: true);
        }
    }

    /// <summary>Unplugs the microphone <paramref name="id"/>: it is no longer listed, and each started watcher reports it as Removed.</summary>
    public static void Unplug(string id)
    {
        lock (watchers)
        {
            List<(string Id, string Name)> microphones = AudioDevices.Present();
            if (microphones.RemoveAll(microphone => microphone.Id == id) == 0) return;
            AudioDevices.Set(microphones);
            Report(pluggedIn: false);
        }
    }

    /// <summary>The activation handler: the statics of MediaDevice or DeviceInformation, asked for as <paramref name="iid"/>.</summary>
    internal static IntPtr GetActivationFactory(string runtimeClassName, Guid iid) => runtimeClassName switch
    {
        MediaDeviceClassName => new MediaDeviceStatics().QueryInterface(iid),
        DeviceInformationClassName => new DeviceInformationStatics().QueryInterface(iid),
        _ => IntPtr.Zero,
    };

    private static void Report(bool pluggedIn)
    {
        watchers.RemoveAll(reference => !reference.TryGetTarget(out _));
        foreach (WeakReference<AudioInputWatcher> reference in watchers)
        {
            if (reference.TryGetTarget(out AudioInputWatcher watcher)) watcher.Report(pluggedIn);
        }
    }

    /// <summary>IMediaDeviceStatics: GetAudioCaptureSelector.</summary>
    private sealed class MediaDeviceStatics : NativeObject
    {
        private static readonly Guid IID_IMediaDeviceStatics = new("AA2D9A40-909F-4BBA-BF8B-0C0D296F14F0");

        private static readonly IntPtr StaticsVtable = Vtable(
            (IntPtr)(delegate* unmanaged<IntPtr, IntPtr*, int>)&GetAudioCaptureSelector);

        public MediaDeviceStatics() : base(MediaDeviceClassName)
        {
            Expose(IID_IMediaDeviceStatics, StaticsVtable);
        }

        [UnmanagedCallersOnly]
        private static int GetAudioCaptureSelector(IntPtr thisPtr, IntPtr* result) =>
            Invoke<MediaDeviceStatics>(thisPtr, _ => *result = MarshalString.FromManaged(AudioCaptureSelector));
    }

    /// <summary>IDeviceInformationStatics: CreateWatcher with a selector.</summary>
    private sealed class DeviceInformationStatics : NativeObject
    {
        private static readonly Guid IID_IDeviceInformationStatics = new("C17F100E-3A46-4A78-8013-769DC9B97390");

        private static readonly IntPtr StaticsVtable = Vtable(
            NotImplemented, // CreateFromIdAsync
            NotImplemented, // CreateFromIdAsync with properties
            NotImplemented, // FindAllAsync
            NotImplemented, // FindAllAsync of a class
            NotImplemented, // FindAllAsync with a selector
            NotImplemented, // FindAllAsync with a selector and properties
            NotImplemented, // CreateWatcher
            NotImplemented, // CreateWatcher of a class
            (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, IntPtr*, int>)&CreateWatcher);

        public DeviceInformationStatics() : base(DeviceInformationClassName)
        {
            Expose(IID_IDeviceInformationStatics, StaticsVtable);
        }

        [UnmanagedCallersOnly]
        private static int CreateWatcher(IntPtr thisPtr, IntPtr selector, IntPtr* result) => Invoke<DeviceInformationStatics>(thisPtr, _ =>
        {
            string filter = MarshalString.FromAbi(selector);
            if (filter != AudioCaptureSelector) throw new ArgumentException($"The stand-in watches no \"{filter}\".", nameof(selector));
            var watcher = new AudioInputWatcher();
            lock (watchers)
            {
                watchers.Add(new WeakReference<AudioInputWatcher>(watcher));
                LastWatcher = watcher;
            }
            *result = watcher.QueryInterface(AudioInputWatcher.IID_IDeviceWatcher);
        });
    }
}

/// <summary>
/// A DeviceWatcher of the audio inputs. Start reports each present microphone as Added, then
/// EnumerationCompleted; until Stop, PlugIn and Unplug are reported as Added and Removed. Its
/// events are raised on another thread, one after another in the order they happened.
/// </summary>
public sealed unsafe class AudioInputWatcher : NativeObject
{
    internal static readonly Guid IID_IDeviceWatcher = new("C9EAB97D-8F6B-4F96-A9F4-ABC814E22271");

    private static readonly IntPtr WatcherVtable = Vtable(
        (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, long*, int>)&AddAdded,
        (IntPtr)(delegate* unmanaged<IntPtr, long, int>)&RemoveAdded,
        NotImplemented, // add_Updated
        NotImplemented, // remove_Updated
        (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, long*, int>)&AddRemoved,
        (IntPtr)(delegate* unmanaged<IntPtr, long, int>)&RemoveRemoved,
        (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, long*, int>)&AddEnumerationCompleted,
        (IntPtr)(delegate* unmanaged<IntPtr, long, int>)&RemoveEnumerationCompleted,
        NotImplemented, // add_Stopped
        NotImplemented, // remove_Stopped
        (IntPtr)(delegate* unmanaged<IntPtr, int*, int>)&GetStatus,
        (IntPtr)(delegate* unmanaged<IntPtr, int>)&Start,
        (IntPtr)(delegate* unmanaged<IntPtr, int>)&Stop);

    private readonly object gate = new();
    private readonly NativeEvent added = new();
    private readonly NativeEvent removed = new();
    private readonly NativeEvent enumerationCompleted = new();
    private Task raising = Task.CompletedTask;
    private DeviceWatcherStatus status = DeviceWatcherStatus.Created;

    internal AudioInputWatcher() : base("Windows.Devices.Enumeration.DeviceWatcher")
    {
        Expose(IID_IDeviceWatcher, WatcherVtable);
    }

    /// <summary>The watcher's status.</summary>
    public DeviceWatcherStatus Status
    {
        get { lock (gate) return status; }
    }

    /// <summary>Reports a microphone plugged in or unplugged, where the watcher is started.</summary>
    internal void Report(bool pluggedIn)
    {
        lock (gate)
        {
            if (status != DeviceWatcherStatus.Started && status != DeviceWatcherStatus.EnumerationCompleted) return;
            Raise(pluggedIn ? added.Call(Sender(), DeviceObject.Information()) : removed.Call(Sender(), DeviceObject.Update()));
        }
    }

    private IntPtr Sender() => QueryInterface(IID_IDeviceWatcher);

    /// <summary>Called under the lock: queues an event after those raised before it.</summary>
    private void Raise(Action call) => raising = raising.ContinueWith(_ => call(), TaskScheduler.Default);

    private void OnStart()
    {
        lock (gate)
        {
            status = DeviceWatcherStatus.Started;
            foreach (var _ in AudioDevices.Present()) Raise(added.Call(Sender(), DeviceObject.Information()));
            Action completed = enumerationCompleted.Call(Sender(), IntPtr.Zero);
            Raise(() =>
            {
                lock (gate)
                {
                    if (status == DeviceWatcherStatus.Started) status = DeviceWatcherStatus.EnumerationCompleted;
                }
                completed();
            });
        }
    }

    [UnmanagedCallersOnly]
    private static int AddAdded(IntPtr thisPtr, IntPtr handler, long* token) => Invoke<AudioInputWatcher>(thisPtr, watcher => *token = watcher.added.Add(handler));

    [UnmanagedCallersOnly]
    private static int RemoveAdded(IntPtr thisPtr, long token) => Invoke<AudioInputWatcher>(thisPtr, watcher => watcher.added.Remove(token));

    [UnmanagedCallersOnly]
    private static int AddRemoved(IntPtr thisPtr, IntPtr handler, long* token) => Invoke<AudioInputWatcher>(thisPtr, watcher => *token = watcher.removed.Add(handler));

    [UnmanagedCallersOnly]
    private static int RemoveRemoved(IntPtr thisPtr, long token) => Invoke<AudioInputWatcher>(thisPtr, watcher => watcher.removed.Remove(token));

    [UnmanagedCallersOnly]
    private static int AddEnumerationCompleted(IntPtr thisPtr, IntPtr handler, long* token) =>
        Invoke<AudioInputWatcher>(thisPtr, watcher => *token = watcher.enumerationCompleted.Add(handler));

    [UnmanagedCallersOnly]
    private static int RemoveEnumerationCompleted(IntPtr thisPtr, long token) =>
        Invoke<AudioInputWatcher>(thisPtr, watcher => watcher.enumerationCompleted.Remove(token));

    [UnmanagedCallersOnly]
    private static int GetStatus(IntPtr thisPtr, int* result) => Invoke<AudioInputWatcher>(thisPtr, watcher => *result = (int)watcher.Status);

    [UnmanagedCallersOnly]
    private static int Start(IntPtr thisPtr) => Invoke<AudioInputWatcher>(thisPtr, watcher => watcher.OnStart());

    [UnmanagedCallersOnly]
    private static int Stop(IntPtr thisPtr) => Invoke<AudioInputWatcher>(thisPtr, watcher =>
    {
        lock (watcher.gate) watcher.status = DeviceWatcherStatus.Stopped;
    });

    /// <summary>
    /// The DeviceInformation of Added and the DeviceInformationUpdate of Removed: only what the
    /// projection needs to hand them on.
    /// </summary>
    private sealed class DeviceObject : NativeObject
    {
        private static readonly Guid IID_IDeviceInformation = new("ABA0FB95-4398-489D-8E44-E6130927011F");
        private static readonly Guid IID_IDeviceInformationUpdate = new("8F315305-D972-44B7-A37E-9E822C78213B");
        private static readonly IntPtr EmptyVtable = Vtable();

        private DeviceObject(string runtimeClassName, Guid iid) : base(runtimeClassName)
        {
            Expose(iid, EmptyVtable);
        }

        internal static IntPtr Information() =>
            new DeviceObject("Windows.Devices.Enumeration.DeviceInformation", IID_IDeviceInformation).QueryInterface(IID_IDeviceInformation);

        internal static IntPtr Update() =>
            new DeviceObject("Windows.Devices.Enumeration.DeviceInformationUpdate", IID_IDeviceInformationUpdate).QueryInterface(IID_IDeviceInformationUpdate);
    }
}
