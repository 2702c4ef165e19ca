/*
 * Holds the outcome of a finished capture for handlers of ScreenCaptureSession.Ended. Error and
 * FilePath are fetched from the native event-args object on every access, not copied when the
 * wrapper is built. Wrappers are created by FromAbi or the internal constructor, which narrows the
 * incoming reference to the event-args interface. Equality and hashing use the native pointer, so
 * two wrappers over one native object are equal. The lazily published dictionaries serve the
 * interop layer's casting support.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Threading;
using WinRT;

namespace RalleLin;

/// <summary>
/// Args for the Ended event: the error, if any, and the file that was being recorded.
/// </summary>
[WindowsRuntimeType("RalleLin")]
[WindowsRuntimeHelperType(typeof(ABI.RalleLin.CaptureEndedEventArgs))]
[ABI.RalleLin.CaptureEndedEventArgsRcwFactory]
[ProjectedRuntimeClass(typeof(ICaptureEndedEventArgs))]
public sealed partial class CaptureEndedEventArgs : ICustomQueryInterface, IWinRTObject, IDynamicInterfaceCastable, IUnmanagedVirtualMethodTableProvider
{
    /// <summary>
    /// The only link to the native object. Every property and interface query below goes through
    /// it.
    /// </summary>
    private readonly IObjectReference _inner = null;
    /// <summary>
    /// Published once by MakeQueryInterfaceCache. Volatile so other threads see the assigned
    /// dictionary.
    /// </summary>
    private volatile ConcurrentDictionary<RuntimeTypeHandle, IObjectReference> _queryInterfaceCache;
    private volatile ConcurrentDictionary<RuntimeTypeHandle, object> _additionalTypeData;

    private nint ThisPtr => _inner is not null ? _inner.ThisPtr : ((IWinRTObject)this).NativeObject.ThisPtr;

    private IObjectReference _objRef_global__RalleLin_ICaptureEndedEventArgs => _inner;

    public static CaptureEndedEventArgs FromAbi(nint thisPtr)
    {
        // Returns null for a zero pointer rather than handing it to MarshalInspectable.
        if (thisPtr == IntPtr.Zero)
        {
            return null;
        }
        return MarshalInspectable<CaptureEndedEventArgs>.FromAbi(thisPtr);
    }

    internal CaptureEndedEventArgs(IObjectReference objRef)
    {
        // As queries for the event-args interface, and that narrowed reference is what the
        // property getters use.
        _inner = objRef.As(ABI.RalleLin.ICaptureEndedEventArgsMethods.IID);
    }

    public static bool operator ==(CaptureEndedEventArgs x, CaptureEndedEventArgs y)
    {
        // A null argument is treated as pointer zero, so null == null is true.
        nint left = x is not null ? x.ThisPtr : IntPtr.Zero;
        nint right = y is not null ? y.ThisPtr : IntPtr.Zero;
        return left == right;
    }

    public static bool operator !=(CaptureEndedEventArgs x, CaptureEndedEventArgs y) => !(x == y);

    public bool Equals(CaptureEndedEventArgs other) => this == other;

    public override bool Equals(object obj) => obj is CaptureEndedEventArgs other && this == other;

    /// <summary>
    /// Uses the same pointer as the equality operators, keeping hashing consistent with ==.
    /// </summary>
    public override int GetHashCode() => ThisPtr.GetHashCode();

    bool IWinRTObject.HasUnwrappableNativeObject => true;

    IObjectReference IWinRTObject.NativeObject => _inner;

    private ConcurrentDictionary<RuntimeTypeHandle, IObjectReference> MakeQueryInterfaceCache()
    {
        // Only the first thread to see null installs its dictionary. Every caller then returns
        // whatever the field holds, so all threads share one instance.
        Interlocked.CompareExchange(ref _queryInterfaceCache, new ConcurrentDictionary<RuntimeTypeHandle, IObjectReference>(), null);
        return _queryInterfaceCache;
    }

    ConcurrentDictionary<RuntimeTypeHandle, IObjectReference> IWinRTObject.QueryInterfaceCache => _queryInterfaceCache ?? MakeQueryInterfaceCache();

    private ConcurrentDictionary<RuntimeTypeHandle, object> MakeAdditionalTypeData()
    {
        // The same single-publication step, applied to the additional type data.
        Interlocked.CompareExchange(ref _additionalTypeData, new ConcurrentDictionary<RuntimeTypeHandle, object>(), null);
        return _additionalTypeData;
    }

    ConcurrentDictionary<RuntimeTypeHandle, object> IWinRTObject.AdditionalTypeData => _additionalTypeData ?? MakeAdditionalTypeData();

    /// <summary>
    /// Each read makes a fresh call through the interface. Handlers that read Error repeatedly pay
    /// for a native call each time.
    /// </summary>
    public string Error => ABI.RalleLin.ICaptureEndedEventArgsMethods.get_Error(_objRef_global__RalleLin_ICaptureEndedEventArgs);

    public string FilePath => ABI.RalleLin.ICaptureEndedEventArgsMethods.get_FilePath(_objRef_global__RalleLin_ICaptureEndedEventArgs);

    private bool IsOverridableInterface(Guid iid) => false;

    CustomQueryInterfaceResult ICustomQueryInterface.GetInterface(ref Guid iid, out nint ppv)
    {
        ppv = IntPtr.Zero;
        // IInspectable and IWeakReferenceSource fall through to default handling.
        // IsOverridableInterface returns false for every IID.
        if (IsOverridableInterface(iid) || WinRT.Interop.IID.IID_IInspectable == iid || WinRT.Interop.IID.IID_IWeakReferenceSource == iid)
        {
            return CustomQueryInterfaceResult.NotHandled;
        }
        // Other IIDs succeed only when the native object's TryAs returns a non-negative HRESULT.
        if (((IWinRTObject)this).NativeObject.TryAs(iid, out ppv) >= 0)
        {
            return CustomQueryInterfaceResult.Handled;
        }
        return CustomQueryInterfaceResult.NotHandled;
    }
}
