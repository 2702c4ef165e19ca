/*
 * Low-level calls into the Capture component's four interfaces. For each interface there is a
 * marker interface carrying its IID as a Guid attribute, and a static class of methods. Each
 * method takes an object reference, reads its native pointer and calls a vtable slot directly
 * through an unmanaged function pointer. Slots 0 to 5 belong to IUnknown and IInspectable, so each
 * interface's own members start at slot 6. Every call turns a failing HRESULT into an exception,
 * keeps the object reference alive until the native call has returned, and converts the result to
 * a managed value, releasing any native string or interface it received.
 */
namespace ABI.RalleLin
{
    // ABI helper types of the Capture component's interfaces: the runtime looks up their IIDs
    // through the [WindowsRuntimeHelperType] attributes of the projected interfaces.
    [global::System.Runtime.InteropServices.Guid("F0443CBA-C574-5191-A6CB-AD6326C3727C")]
    internal interface ICaptureEndedEventArgs : global::RalleLin.ICaptureEndedEventArgs
    {
    }

    [global::System.Runtime.InteropServices.Guid("85270281-AD75-5B7B-A966-B549A0AD5270")]
    internal interface IScreenCaptureSessionStatics : global::RalleLin.IScreenCaptureSessionStatics
    {
    }

    [global::System.Runtime.InteropServices.Guid("B1A5E060-B525-5221-8235-EDB8EEB8EEF1")]
    internal interface IAudioCaptureDevice : global::RalleLin.IAudioCaptureDevice
    {
    }

    [global::System.Runtime.InteropServices.Guid("169391DC-6950-59AB-B286-60C7E3E6A35A")]
    internal interface IScreenCaptureSession : global::RalleLin.IScreenCaptureSession
    {
    }

    /// <summary>
    /// Reads the two string properties of the Ended args: Error from slot 6 and FilePath from slot
    /// 7.
    /// </summary>
    internal static class ICaptureEndedEventArgsMethods
    {
        /// <summary>
        /// Returns a read-only reference rather than a Guid copy. A ReadOnlySpan&lt;byte&gt; set
        /// from a constant byte array refers to static data, so reinterpreting its first byte as a
        /// Guid gives a reference that stays valid after the getter returns. Changing any byte
        /// changes the IID the native side is asked for.
        /// </summary>
        public static ref readonly global::System.Guid IID
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            get
            {
                global::System.ReadOnlySpan<byte> data = new byte[] { 0xBA, 0x3C, 0x44, 0xF0, 0x74, 0xC5, 0x91, 0x51, 0xA6, 0xCB, 0xAD, 0x63, 0x26, 0xC3, 0x72, 0x7C };
                return ref global::System.Runtime.CompilerServices.Unsafe.As<byte, global::System.Guid>(ref global::System.Runtime.InteropServices.MemoryMarshal.GetReference(data));
            }
        }

        /// <summary>
        /// Each read is a fresh native call that allocates a new HSTRING, which this method
        /// converts and frees.
        /// </summary>
        internal static unsafe string get_Error(global::WinRT.IObjectReference _obj)
        {
            var ThisPtr = _obj.ThisPtr;

            // Stays zero if the call fails before writing it, so the finally block always has a
            // defined handle to pass to DisposeAbi.
            global::System.IntPtr __retval = default;
            try
            {
                // ThisPtr points at the object, whose first field is the vtable pointer. The cast
                // reads it as a pointer to a table of stdcall function pointers, and [6] picks the
                // slot that takes the object and an out HSTRING and returns an HRESULT.
                global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<global::System.IntPtr, global::System.IntPtr*, int>**)ThisPtr)[6](ThisPtr, &__retval));
                // Placed after the call so that _obj, which owns the reference ThisPtr was read
                // from, cannot be finalized and release the native object while the call still
                // uses it.
                global::System.GC.KeepAlive(_obj);
                // FromAbi copies the HSTRING's characters into a new managed string. The out
                // HSTRING belongs to the caller, so the finally block frees it on both the success
                // and the exception path.
                return global::WinRT.MarshalString.FromAbi(__retval);
            }
            finally
            {
                global::WinRT.MarshalString.DisposeAbi(__retval);
            }
        }

        /// <summary>
        /// Same shape as get_Error, one slot later.
        /// </summary>
        internal static unsafe string get_FilePath(global::WinRT.IObjectReference _obj)
        {
            var ThisPtr = _obj.ThisPtr;

            global::System.IntPtr __retval = default;
            try
            {
                global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<global::System.IntPtr, global::System.IntPtr*, int>**)ThisPtr)[7](ThisPtr, &__retval));
                global::System.GC.KeepAlive(_obj);
                return global::WinRT.MarshalString.FromAbi(__retval);
            }
            finally
            {
                global::WinRT.MarshalString.DisposeAbi(__retval);
            }
        }
    }

    /// <summary>
    /// Calls on the component's statics interface: IsSupported at slot 6,
    /// SetWindowExcludedFromCapture at 7 and GetAudioInputDevices at 8.
    /// </summary>
    internal static class IScreenCaptureSessionStaticsMethods
    {
        public static ref readonly global::System.Guid IID
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            get
            {
                global::System.ReadOnlySpan<byte> data = new byte[] { 0x81, 0x2, 0x27, 0x85, 0x75, 0xAD, 0x7B, 0x5B, 0xA9, 0x66, 0xB5, 0x49, 0xA0, 0xAD, 0x52, 0x70 };
                return ref global::System.Runtime.CompilerServices.Unsafe.As<byte, global::System.Guid>(ref global::System.Runtime.InteropServices.MemoryMarshal.GetReference(data));
            }
        }

        /// <summary>
        /// A WinRT boolean crosses as one byte; any nonzero value reads as true, so 2 would also
        /// give true.
        /// </summary>
        internal static unsafe bool IsSupported(global::WinRT.IObjectReference _obj)
        {
            var ThisPtr = _obj.ThisPtr;

            byte __retval = default;
            global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<global::System.IntPtr, byte*, int>**)ThisPtr)[6](ThisPtr, &__retval));
            global::System.GC.KeepAlive(_obj);
            return __retval != 0;
        }

        /// <summary>
        /// The window handle travels as a 64-bit integer whatever the process bitness, and the flag
        /// as a byte holding 0 or 1.
        /// </summary>
        internal static unsafe void SetWindowExcludedFromCapture(global::WinRT.IObjectReference _obj, ulong windowHandle, bool excluded)
        {
            var ThisPtr = _obj.ThisPtr;

            global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<global::System.IntPtr, ulong, byte, int>**)ThisPtr)[7](ThisPtr, windowHandle, (byte)(excluded ? 1 : 0)));
            global::System.GC.KeepAlive(_obj);
        }

        /// <summary>
        /// Returns the devices as an IReadOnlyList backed by the native vector view; its elements
        /// are read through the native object as the list is used, not copied here.
        /// </summary>
        internal static unsafe global::System.Collections.Generic.IReadOnlyList<global::RalleLin.AudioCaptureDevice> GetAudioInputDevices(global::WinRT.IObjectReference _obj)
        {
            var ThisPtr = _obj.ThisPtr;

            global::System.IntPtr __retval = default;
            try
            {
                global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<global::System.IntPtr, global::System.IntPtr*, int>**)ThisPtr)[8](ThisPtr, &__retval));
                global::System.GC.KeepAlive(_obj);
                // Registers the vector view's GetAt, IndexOf and GetMany helpers before FromAbi
                // builds the wrapper, because the wrapper's list operations go through them.
                _ = global::WinRT.GenericTypeInstantiations.Windows_Foundation_Collections_IVectorView_1_RalleLin_AudioCaptureDevice.EnsureInitialized();
                return global::WinRT.MarshalInterface<global::System.Collections.Generic.IReadOnlyList<global::RalleLin.AudioCaptureDevice>>.FromAbi(__retval);
            }
            finally
            {
                // The wrapper holds its own reference, so this releases the one the out parameter
                // delivered, also when marshaling throws.
                global::WinRT.MarshalInterface<global::System.Collections.Generic.IReadOnlyList<global::RalleLin.AudioCaptureDevice>>.DisposeAbi(__retval);
            }
        }
    }

    /// <summary>
    /// Reads a device's properties: Id at slot 6, IsDefault at 7 and Name at 8. Each property read
    /// is a separate native call.
    /// </summary>
    internal static class IAudioCaptureDeviceMethods
    {
        public static ref readonly global::System.Guid IID
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            get
            {
                global::System.ReadOnlySpan<byte> data = new byte[] { 0x60, 0xE0, 0xA5, 0xB1, 0x25, 0xB5, 0x21, 0x52, 0x82, 0x35, 0xED, 0xB8, 0xEE, 0xB8, 0xEE, 0xF1 };
                return ref global::System.Runtime.CompilerServices.Unsafe.As<byte, global::System.Guid>(ref global::System.Runtime.InteropServices.MemoryMarshal.GetReference(data));
            }
        }

        internal static unsafe string get_Id(global::WinRT.IObjectReference _obj)
        {
            var ThisPtr = _obj.ThisPtr;

            global::System.IntPtr __retval = default;
            try
            {
                global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<global::System.IntPtr, global::System.IntPtr*, int>**)ThisPtr)[6](ThisPtr, &__retval));
                global::System.GC.KeepAlive(_obj);
                return global::WinRT.MarshalString.FromAbi(__retval);
            }
            finally
            {
                global::WinRT.MarshalString.DisposeAbi(__retval);
            }
        }

        /// <summary>
        /// There is no try/finally here because a byte result holds nothing that needs releasing.
        /// </summary>
        internal static unsafe bool get_IsDefault(global::WinRT.IObjectReference _obj)
        {
            var ThisPtr = _obj.ThisPtr;

            byte __retval = default;
            global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<global::System.IntPtr, byte*, int>**)ThisPtr)[7](ThisPtr, &__retval));
            global::System.GC.KeepAlive(_obj);
            return __retval != 0;
        }

        internal static unsafe string get_Name(global::WinRT.IObjectReference _obj)
        {
            var ThisPtr = _obj.ThisPtr;

            global::System.IntPtr __retval = default;
            try
            {
                global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<global::System.IntPtr, global::System.IntPtr*, int>**)ThisPtr)[8](ThisPtr, &__retval));
                global::System.GC.KeepAlive(_obj);
                return global::WinRT.MarshalString.FromAbi(__retval);
            }
            finally
            {
                global::WinRT.MarshalString.DisposeAbi(__retval);
            }
        }
    }

    internal static partial class IScreenCaptureSessionMethods
    {
        public static ref readonly global::System.Guid IID
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            get
            {
                global::System.ReadOnlySpan<byte> data = new byte[] { 0xDC, 0x91, 0x93, 0x16, 0x50, 0x69, 0xAB, 0x59, 0xB2, 0x86, 0x60, 0xC7, 0xE3, 0xE6, 0xA3, 0x5A };
                return ref global::System.Runtime.CompilerServices.Unsafe.As<byte, global::System.Guid>(ref global::System.Runtime.InteropServices.MemoryMarshal.GetReference(data));
            }
        }

        /// <summary>
        /// Keeps one event source per object. The keys are weak, so an entry lasts only as long as
        /// the object it was created for, and the table never keeps that object alive.
        /// </summary>
        private volatile static global::System.Runtime.CompilerServices.ConditionalWeakTable<object, global::ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::RalleLin.ScreenCaptureSession, global::RalleLin.CaptureEndedEventArgs>>> _Ended_;

        /// <summary>
        /// Slots run Start 6, Pause 7, Resume 8, SetMicrophoneMuted 9, Stop 10, BytesWritten 11 and
        /// SystemBorderDisabled 12. The argument order here must match the native signature
        /// exactly, since nothing checks it at run time.
        /// </summary>
        internal static unsafe void Start(global::WinRT.IObjectReference _obj, ulong windowHandle, string filePath, uint frameRate, uint bitrate, uint maxLongEdge, string audioDeviceId)
        {
            var ThisPtr = _obj.ThisPtr;

            // Pinnable lets GetAbi hand out an HSTRING reference over the managed characters while
            // they are fixed, without copying them. That reference is valid only inside the fixed
            // block, so the native call must stay within it.
            global::WinRT.MarshalString.Pinnable __filePath = new(filePath);
            global::WinRT.MarshalString.Pinnable __audioDeviceId = new(audioDeviceId);
            fixed (void* ___filePath = __filePath, ___audioDeviceId = __audioDeviceId)
            {
                global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<global::System.IntPtr, ulong, global::System.IntPtr, uint, uint, uint, global::System.IntPtr, int>**)ThisPtr)[6](ThisPtr, windowHandle, global::WinRT.MarshalString.GetAbi(ref __filePath), frameRate, bitrate, maxLongEdge, global::WinRT.MarshalString.GetAbi(ref __audioDeviceId)));
                global::System.GC.KeepAlive(_obj);
            }
        }

        /// <summary>
        /// Pause, Resume and Stop pass only the object and report failure solely through the
        /// HRESULT.
        /// </summary>
        internal static unsafe void Pause(global::WinRT.IObjectReference _obj)
        {
            var ThisPtr = _obj.ThisPtr;

            global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<global::System.IntPtr, int>**)ThisPtr)[7](ThisPtr));
            global::System.GC.KeepAlive(_obj);
        }

        internal static unsafe void Resume(global::WinRT.IObjectReference _obj)
        {
            var ThisPtr = _obj.ThisPtr;

            global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<global::System.IntPtr, int>**)ThisPtr)[8](ThisPtr));
            global::System.GC.KeepAlive(_obj);
        }

        internal static unsafe void SetMicrophoneMuted(global::WinRT.IObjectReference _obj, bool muted)
        {
            var ThisPtr = _obj.ThisPtr;

            global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<global::System.IntPtr, byte, int>**)ThisPtr)[9](ThisPtr, (byte)(muted ? 1 : 0)));
            global::System.GC.KeepAlive(_obj);
        }

        internal static unsafe void Stop(global::WinRT.IObjectReference _obj)
        {
            var ThisPtr = _obj.ThisPtr;

            global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<global::System.IntPtr, int>**)ThisPtr)[10](ThisPtr));
            global::System.GC.KeepAlive(_obj);
        }

        /// <summary>
        /// The byte count arrives as a 64-bit value written straight into a ulong, so it needs no
        /// conversion or release.
        /// </summary>
        internal static unsafe ulong get_BytesWritten(global::WinRT.IObjectReference _obj)
        {
            var ThisPtr = _obj.ThisPtr;

            ulong __retval = default;
            global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<global::System.IntPtr, ulong*, int>**)ThisPtr)[11](ThisPtr, &__retval));
            global::System.GC.KeepAlive(_obj);
            return __retval;
        }

        /// <summary>
        /// Same byte-to-bool rule as IsSupported: nonzero means true.
        /// </summary>
        internal static unsafe bool get_SystemBorderDisabled(global::WinRT.IObjectReference _obj)
        {
            var ThisPtr = _obj.ThisPtr;

            byte __retval = default;
            global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<global::System.IntPtr, byte*, int>**)ThisPtr)[12](ThisPtr, &__retval));
            global::System.GC.KeepAlive(_obj);
            return __retval != 0;
        }
    }
}
