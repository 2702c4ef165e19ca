/*
 * Wraps a native Windows Runtime object that describes one audio input device. Each read of Id,
 * IsDefault and Name is forwarded through the interface reference held in _inner, so nothing is
 * stored on the managed side. Instances come from FromAbi or the internal constructor, and both
 * leave _inner narrowed to the device interface. Equality and hashing compare native interface
 * pointers rather than managed references, so two wrappers around the same native object compare
 * equal. The two lazily created dictionaries back the interop layer's interface casting and
 * per-type data.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Threading;
using WinRT;

namespace RalleLin;

/// <summary>
/// An audio input device. Obtained via ScreenCaptureSession.GetAudioInputDevices().
/// </summary>
[WindowsRuntimeType("RalleLin")]
[WindowsRuntimeHelperType(typeof(ABI.RalleLin.AudioCaptureDevice))]
[ABI.RalleLin.AudioCaptureDeviceRcwFactory]
[ProjectedRuntimeClass(typeof(IAudioCaptureDevice))]
public sealed partial class AudioCaptureDevice : ICustomQueryInterface, IWinRTObject, IDynamicInterfaceCastable, IUnmanagedVirtualMethodTableProvider
{
    private readonly IObjectReference _inner = null;
    /// <summary>
    /// Stays null until MakeQueryInterfaceCache runs. It is volatile so that a dictionary published
    /// by one thread is seen by readers on other threads.
    /// </summary>
    private volatile ConcurrentDictionary<RuntimeTypeHandle, IObjectReference> _queryInterfaceCache;
    private volatile ConcurrentDictionary<RuntimeTypeHandle, object> _additionalTypeData;

    /// <summary>
    /// NativeObject returns _inner for this class, so both branches read the same field.
    /// </summary>
    private nint ThisPtr => _inner is not null ? _inner.ThisPtr : ((IWinRTObject)this).NativeObject.ThisPtr;

    private IObjectReference _objRef_global__RalleLin_IAudioCaptureDevice => _inner;

    public static AudioCaptureDevice FromAbi(nint thisPtr)
    {
        // A zero pointer maps to a null wrapper instead of being passed to the marshaler.
        if (thisPtr == IntPtr.Zero)
        {
            return null;
        }
        return MarshalInspectable<AudioCaptureDevice>.FromAbi(thisPtr);
    }

    internal AudioCaptureDevice(IObjectReference objRef)
    {
        // Stores the result of As rather than objRef itself, so later property calls always go
        // through the device interface.
        _inner = objRef.As(ABI.RalleLin.IAudioCaptureDeviceMethods.IID);
    }

    public static bool operator ==(AudioCaptureDevice x, AudioCaptureDevice y)
    {
        // A null operand counts as pointer zero. Two nulls therefore compare equal, and a null
        // equals a wrapper only if that wrapper's pointer is also zero.
        nint left = x is not null ? x.ThisPtr : IntPtr.Zero;
        nint right = y is not null ? y.ThisPtr : IntPtr.Zero;
        return left == right;
    }

    public static bool operator !=(AudioCaptureDevice x, AudioCaptureDevice y) => !(x == y);

    public bool Equals(AudioCaptureDevice other) => this == other;

    public override bool Equals(object obj) => obj is AudioCaptureDevice other && this == other;

    /// <summary>
    /// Hashes the same pointer that == compares, so equal wrappers get equal hash codes.
    /// </summary>
    public override int GetHashCode() => ThisPtr.GetHashCode();

    bool IWinRTObject.HasUnwrappableNativeObject => true;

    IObjectReference IWinRTObject.NativeObject => _inner;

    private ConcurrentDictionary<RuntimeTypeHandle, IObjectReference> MakeQueryInterfaceCache()
    {
        // CompareExchange installs the new dictionary only while the field is still null. If two
        // threads race, the losing thread's dictionary is dropped and both return the winner read
        // back from the field.
        Interlocked.CompareExchange(ref _queryInterfaceCache, new ConcurrentDictionary<RuntimeTypeHandle, IObjectReference>(), null);
        return _queryInterfaceCache;
    }

    ConcurrentDictionary<RuntimeTypeHandle, IObjectReference> IWinRTObject.QueryInterfaceCache => _queryInterfaceCache ?? MakeQueryInterfaceCache();

    private ConcurrentDictionary<RuntimeTypeHandle, object> MakeAdditionalTypeData()
    {
        // Same publish-once pattern as MakeQueryInterfaceCache, applied to the per-type data
        // dictionary.
        Interlocked.CompareExchange(ref _additionalTypeData, new ConcurrentDictionary<RuntimeTypeHandle, object>(), null);
        return _additionalTypeData;
    }

    ConcurrentDictionary<RuntimeTypeHandle, object> IWinRTObject.AdditionalTypeData => _additionalTypeData ?? MakeAdditionalTypeData();

    public string Id => ABI.RalleLin.IAudioCaptureDeviceMethods.get_Id(_objRef_global__RalleLin_IAudioCaptureDevice);

    public bool IsDefault => ABI.RalleLin.IAudioCaptureDeviceMethods.get_IsDefault(_objRef_global__RalleLin_IAudioCaptureDevice);

    public string Name => ABI.RalleLin.IAudioCaptureDeviceMethods.get_Name(_objRef_global__RalleLin_IAudioCaptureDevice);

    private bool IsOverridableInterface(Guid iid) => false;

    CustomQueryInterfaceResult ICustomQueryInterface.GetInterface(ref Guid iid, out nint ppv)
    {
        ppv = IntPtr.Zero;
        // IInspectable and IWeakReferenceSource are left to the runtime's default handling.
        // IsOverridableInterface always returns false, so it adds no cases.
        if (IsOverridableInterface(iid) || WinRT.Interop.IID.IID_IInspectable == iid || WinRT.Interop.IID.IID_IWeakReferenceSource == iid)
        {
            return CustomQueryInterfaceResult.NotHandled;
        }
        // Any other IID is asked of the native object. A non-negative HRESULT means the native
        // object supplied the pointer in ppv.
        if (((IWinRTObject)this).NativeObject.TryAs(iid, out ppv) >= 0)
        {
            return CustomQueryInterfaceResult.Handled;
        }
        return CustomQueryInterfaceResult.NotHandled;
    }
}
