// Stand-in for the Capture component's audio input devices (RalleLin.dll): the IVectorView of
// AudioCaptureDevice that GetAudioInputDevices returns, its iterator and its devices, as native-ABI
// COM objects. Not the component's code: the devices come from a setting, not from Windows.
using System.Runtime.InteropServices;
using WinRT;

namespace QuareFen.ScreenRecording.StandIns;

/// <summary>
/// The microphones the stand-in lists: the setting QUAREFEN_STANDIN_MICROPHONES, id=name pairs
/// separated by ';', the first of them the default.
/// </summary>
internal static unsafe class AudioDevices
{
    internal const string Setting = "QUAREFEN_STANDIN_MICROPHONES";
    private const int E_BOUNDS = unchecked((int)0x8000000B);

    private static readonly Guid IID_IAudioCaptureDevice = new("B1A5E060-B525-5221-8235-EDB8EEB8EEF1");
    private static readonly Guid IID_IVectorView = GuidGenerator.CreateIID(typeof(IReadOnlyList<RalleLin.AudioCaptureDevice>));
    private static readonly Guid IID_IIterable = GuidGenerator.CreateIID(typeof(IEnumerable<RalleLin.AudioCaptureDevice>));
    private static readonly Guid IID_IIterator = GuidGenerator.CreateIID(typeof(IEnumerator<RalleLin.AudioCaptureDevice>));

    /// <summary>The microphones the setting names now, as ids and names, the default first.</summary>
    internal static List<(string Id, string Name)> Present()
    {
        var microphones = new List<(string Id, string Name)>();
        foreach (string entry in (Environment.GetEnvironmentVariable(Setting) ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = entry.Split('=', 2);
            microphones.Add((parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : parts[0].Trim()));
        }
        return microphones;
    }

    /// <summary>Makes <paramref name="microphones"/> the setting.</summary>
    internal static void Set(List<(string Id, string Name)> microphones) =>
        Environment.SetEnvironmentVariable(Setting, string.Join(';', microphones.Select(microphone => $"{microphone.Id}={microphone.Name}")));

    /// <summary>A new vector of the devices the setting names now, as its IVectorView.</summary>
    internal static IntPtr Vector()
    {
        var devices = new List<Device>();
        foreach (var (id, name) in Present()) devices.Add(new Device(id, name, devices.Count == 0));
        return new DeviceVector(devices).QueryInterface(IID_IVectorView);
    }

    private sealed class Device : NativeObject
    {
        private static readonly IntPtr DeviceVtable = Vtable(
            (IntPtr)(delegate* unmanaged<IntPtr, IntPtr*, int>)&GetId,
            (IntPtr)(delegate* unmanaged<IntPtr, byte*, int>)&GetIsDefault,
            (IntPtr)(delegate* unmanaged<IntPtr, IntPtr*, int>)&GetName);

        private readonly string id;
        private readonly string name;
        private readonly bool isDefault;

        public Device(string id, string name, bool isDefault) : base("RalleLin.AudioCaptureDevice")
        {
            this.id = id;
            this.name = name;
            this.isDefault = isDefault;
            Expose(IID_IAudioCaptureDevice, DeviceVtable);
        }

        internal IntPtr Pointer() => QueryInterface(IID_IAudioCaptureDevice);

        [UnmanagedCallersOnly]
        private static int GetId(IntPtr thisPtr, IntPtr* result) => Invoke<Device>(thisPtr, device => *result = MarshalString.FromManaged(device.id));

        [UnmanagedCallersOnly]
        private static int GetIsDefault(IntPtr thisPtr, byte* result) => Invoke<Device>(thisPtr, device => *result = (byte)(device.isDefault ? 1 : 0));

        [UnmanagedCallersOnly]
        private static int GetName(IntPtr thisPtr, IntPtr* result) => Invoke<Device>(thisPtr, device => *result = MarshalString.FromManaged(device.name));
    }

    /// <summary>Copies devices from <paramref name="start"/> into the caller's array, each with a reference it owns.</summary>
    private static uint CopyTo(List<Device> devices, int start, uint capacity, IntPtr* items)
    {
        uint count = 0;
        for (int i = start; i < devices.Count && count < capacity; i++) items[count++] = devices[i].Pointer();
        return count;
    }

    private sealed class DeviceVector : NativeObject
    {
        private static readonly IntPtr VectorViewVtable = Vtable(
            (IntPtr)(delegate* unmanaged<IntPtr, uint, IntPtr*, int>)&GetAt,
            (IntPtr)(delegate* unmanaged<IntPtr, uint*, int>)&GetSize,
            (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, uint*, byte*, int>)&IndexOf,
            (IntPtr)(delegate* unmanaged<IntPtr, uint, uint, IntPtr*, uint*, int>)&GetMany);

        private static readonly IntPtr IterableVtable = Vtable(
            (IntPtr)(delegate* unmanaged<IntPtr, IntPtr*, int>)&First);

        private readonly List<Device> devices;

        public DeviceVector(List<Device> devices) : base("Windows.Foundation.Collections.IVectorView`1<RalleLin.AudioCaptureDevice>")
        {
            this.devices = devices;
            Expose(IID_IVectorView, VectorViewVtable);
            Expose(IID_IIterable, IterableVtable);
        }

        [UnmanagedCallersOnly]
        private static int GetAt(IntPtr thisPtr, uint index, IntPtr* result) => Invoke<DeviceVector>(thisPtr, vector =>
        {
            if (index >= vector.devices.Count) Marshal.ThrowExceptionForHR(E_BOUNDS);
            *result = vector.devices[(int)index].Pointer();
        });

        [UnmanagedCallersOnly]
        private static int GetSize(IntPtr thisPtr, uint* result) => Invoke<DeviceVector>(thisPtr, vector => *result = (uint)vector.devices.Count);

        [UnmanagedCallersOnly]
        private static int IndexOf(IntPtr thisPtr, IntPtr value, uint* index, byte* found) => Invoke<DeviceVector>(thisPtr, vector =>
        {
            int i = vector.devices.FindIndex(device => device.Owns(value));
            *index = i < 0 ? 0 : (uint)i;
            *found = (byte)(i < 0 ? 0 : 1);
        });

        [UnmanagedCallersOnly]
        private static int GetMany(IntPtr thisPtr, uint start, uint capacity, IntPtr* items, uint* actual) =>
            Invoke<DeviceVector>(thisPtr, vector => *actual = CopyTo(vector.devices, (int)start, capacity, items));

        [UnmanagedCallersOnly]
        private static int First(IntPtr thisPtr, IntPtr* result) =>
            Invoke<DeviceVector>(thisPtr, vector => *result = new DeviceIterator(vector.devices).QueryInterface(IID_IIterator));
    }

    private sealed class DeviceIterator : NativeObject
    {
        private static readonly IntPtr IteratorVtable = Vtable(
            (IntPtr)(delegate* unmanaged<IntPtr, IntPtr*, int>)&GetCurrent,
            (IntPtr)(delegate* unmanaged<IntPtr, byte*, int>)&GetHasCurrent,
            (IntPtr)(delegate* unmanaged<IntPtr, byte*, int>)&MoveNext,
            (IntPtr)(delegate* unmanaged<IntPtr, uint, IntPtr*, uint*, int>)&GetMany);

        private readonly List<Device> devices;
        private int position;

        public DeviceIterator(List<Device> devices) : base("Windows.Foundation.Collections.IIterator`1<RalleLin.AudioCaptureDevice>")
        {
            this.devices = devices;
            Expose(IID_IIterator, IteratorVtable);
        }

        [UnmanagedCallersOnly]
        private static int GetCurrent(IntPtr thisPtr, IntPtr* result) => Invoke<DeviceIterator>(thisPtr, iterator =>
        {
            if (iterator.position >= iterator.devices.Count) Marshal.ThrowExceptionForHR(E_BOUNDS);
            *result = iterator.devices[iterator.position].Pointer();
        });

        [UnmanagedCallersOnly]
        private static int GetHasCurrent(IntPtr thisPtr, byte* result) =>
            Invoke<DeviceIterator>(thisPtr, iterator => *result = (byte)(iterator.position < iterator.devices.Count ? 1 : 0));

        [UnmanagedCallersOnly]
        private static int MoveNext(IntPtr thisPtr, byte* result) => Invoke<DeviceIterator>(thisPtr, iterator =>
        {
            if (iterator.position < iterator.devices.Count) iterator.position++;
            *result = (byte)(iterator.position < iterator.devices.Count ? 1 : 0);
        });

        [UnmanagedCallersOnly]
        private static int GetMany(IntPtr thisPtr, uint capacity, IntPtr* items, uint* actual) => Invoke<DeviceIterator>(thisPtr, iterator =>
        {
            *actual = CopyTo(iterator.devices, iterator.position, capacity, items);
            iterator.position += (int)*actual;
        });
    }
}
