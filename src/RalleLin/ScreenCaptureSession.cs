/*
 * Wraps a native capture session. The public constructor activates a new native instance through
 * the class's activation factory. After that, Start, Pause, Resume, SetMicrophoneMuted and Stop
 * each forward directly to the session interface held in _inner. The static members IsSupported,
 * SetWindowExcludedFromCapture and GetAudioInputDevices go through a separately cached statics
 * interface of the same factory. Both factory references live in static fields and are fetched
 * again whenever the cached one is not valid in the caller's current context. Ended subscribes
 * handlers through an event source obtained per call, and Dispose uses a lazily obtained
 * IDisposable view of the native object. Equality and hashing compare native pointers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Threading;
using Windows.Foundation;
using WinRT;
using WinRT.Interop;

namespace RalleLin;

/// <summary>
/// Records a window to a file, with an optional audio input. Raises Ended when the session stops.
/// </summary>
[WindowsRuntimeType("RalleLin")]
[WindowsRuntimeHelperType(typeof(ABI.RalleLin.ScreenCaptureSession))]
[ABI.RalleLin.ScreenCaptureSessionRcwFactory]
[ProjectedRuntimeClass(typeof(IScreenCaptureSession))]
public sealed partial class ScreenCaptureSession : IDisposable, ICustomQueryInterface, IWinRTObject, IDynamicInterfaceCastable, IUnmanagedVirtualMethodTableProvider
{
    private readonly IObjectReference _inner = null;
    private volatile ConcurrentDictionary<RuntimeTypeHandle, IObjectReference> _queryInterfaceCache;
    private volatile ConcurrentDictionary<RuntimeTypeHandle, object> _additionalTypeData;
    /// <summary>
    /// Created on the first Dispose call by Make___objRef_global__System_IDisposable and reused
    /// after that.
    /// </summary>
    private volatile IObjectReference ___objRef_global__System_IDisposable;
    /// <summary>
    /// Static, so every instance in the process shares this cached factory reference.
    /// </summary>
    private static volatile IObjectReference ___objRef_global__RalleLin_ScreenCaptureSession;
    /// <summary>
    /// Cached statics interface shared by all static helper methods.
    /// </summary>
    private static volatile IObjectReference ___objRef_global__RalleLin_IScreenCaptureSessionStatics;

    private const string RuntimeClassName = "RalleLin.ScreenCaptureSession";

    private nint ThisPtr => _inner is not null ? _inner.ThisPtr : ((IWinRTObject)this).NativeObject.ThisPtr;

    private IObjectReference _objRef_global__RalleLin_IScreenCaptureSession => _inner;

    private IObjectReference Make___objRef_global__System_IDisposable()
    {
        // Queries the native object for IDisposable and publishes the result only if no other
        // thread has done so already. The field is then read back, so every caller gets the same
        // reference.
        Interlocked.CompareExchange(ref ___objRef_global__System_IDisposable, ((IWinRTObject)this).NativeObject.As<IUnknownVftbl>(ABI.System.IDisposableMethods.IID), null);
        return ___objRef_global__System_IDisposable;
    }

    private IObjectReference _objRef_global__System_IDisposable => ___objRef_global__System_IDisposable ?? Make___objRef_global__System_IDisposable();

    private static IObjectReference _objRef_global__RalleLin_ScreenCaptureSession
    {
        get
        {
            IObjectReference cached = ___objRef_global__RalleLin_ScreenCaptureSession;
            // A cached reference is reused only when it belongs to the calling context. Otherwise
            // the factory is fetched again and overwrites the shared field, so callers in
            // different contexts can replace each other's cached entry.
            if (cached is not null && cached.IsInCurrentContext)
            {
                return cached;
            }
            return ___objRef_global__RalleLin_ScreenCaptureSession = ActivationFactory.Get(RuntimeClassName);
        }
    }

    public ScreenCaptureSession()
    {
        // Creates the native session and receives it already narrowed to the session interface.
        // This must come before the next two lines, because ThisPtr reads _inner.
        _inner = ABI.WinRT.Interop.IActivationFactoryMethods.ActivateInstanceUnsafe(_objRef_global__RalleLin_ScreenCaptureSession, ABI.RalleLin.IScreenCaptureSessionMethods.IID);
        ComWrappersSupport.RegisterObjectForInterface(this, ThisPtr);
        ComWrappersHelper.Init(_inner, false);
    }

    /// <summary>
    /// Returns the factory cast to any interface I. It calls ActivationFactory.Get on each use and
    /// does not go through the cached static fields.
    /// </summary>
    public static I As<I>() => ActivationFactory.Get(RuntimeClassName).AsInterface<I>();

    private static IObjectReference _objRef_global__RalleLin_IScreenCaptureSessionStatics
    {
        get
        {
            IObjectReference cached = ___objRef_global__RalleLin_IScreenCaptureSessionStatics;
            if (cached is not null && cached.IsInCurrentContext)
            {
                return cached;
            }
            // Asks the factory for the statics interface by IID, so the cached reference is
            // already the statics interface.
            return ___objRef_global__RalleLin_IScreenCaptureSessionStatics = ActivationFactory.Get(RuntimeClassName, ABI.RalleLin.IScreenCaptureSessionStaticsMethods.IID);
        }
    }

    public static bool IsSupported()
    {
        // Each static helper fetches the statics reference first, which may trigger a fresh
        // factory lookup when the context has changed.
        return ABI.RalleLin.IScreenCaptureSessionStaticsMethods.IsSupported(_objRef_global__RalleLin_IScreenCaptureSessionStatics);
    }

    public static void SetWindowExcludedFromCapture(ulong windowHandle, bool excluded)
    {
        ABI.RalleLin.IScreenCaptureSessionStaticsMethods.SetWindowExcludedFromCapture(_objRef_global__RalleLin_IScreenCaptureSessionStatics, windowHandle, excluded);
    }

    public static IReadOnlyList<AudioCaptureDevice> GetAudioInputDevices()
    {
        // The list and its AudioCaptureDevice items come from the native side. Their Id values are
        // the strings passed to Start as audioDeviceId.
        return ABI.RalleLin.IScreenCaptureSessionStaticsMethods.GetAudioInputDevices(_objRef_global__RalleLin_IScreenCaptureSessionStatics);
    }

    public static ScreenCaptureSession FromAbi(nint thisPtr)
    {
        // A zero pointer yields null. Any other pointer goes to MarshalInspectable.
        if (thisPtr == IntPtr.Zero)
        {
            return null;
        }
        return MarshalInspectable<ScreenCaptureSession>.FromAbi(thisPtr);
    }

    internal ScreenCaptureSession(IObjectReference objRef)
    {
        // Used when wrapping an existing native session rather than creating one. Only the session
        // interface is kept.
        _inner = objRef.As(ABI.RalleLin.IScreenCaptureSessionMethods.IID);
    }

    public static bool operator ==(ScreenCaptureSession x, ScreenCaptureSession y)
    {
        // Null operands compare as pointer zero. Equality therefore depends on native identity,
        // not on the managed reference.
        nint left = x is not null ? x.ThisPtr : IntPtr.Zero;
        nint right = y is not null ? y.ThisPtr : IntPtr.Zero;
        return left == right;
    }

    public static bool operator !=(ScreenCaptureSession x, ScreenCaptureSession y) => !(x == y);

    public bool Equals(ScreenCaptureSession other) => this == other;

    public override bool Equals(object obj) => obj is ScreenCaptureSession other && this == other;

    public override int GetHashCode() => ThisPtr.GetHashCode();

    bool IWinRTObject.HasUnwrappableNativeObject => true;

    IObjectReference IWinRTObject.NativeObject => _inner;

    private ConcurrentDictionary<RuntimeTypeHandle, IObjectReference> MakeQueryInterfaceCache()
    {
        // Only the first non-null dictionary is kept. Every caller then returns the field's value.
        Interlocked.CompareExchange(ref _queryInterfaceCache, new ConcurrentDictionary<RuntimeTypeHandle, IObjectReference>(), null);
        return _queryInterfaceCache;
    }

    ConcurrentDictionary<RuntimeTypeHandle, IObjectReference> IWinRTObject.QueryInterfaceCache => _queryInterfaceCache ?? MakeQueryInterfaceCache();

    private ConcurrentDictionary<RuntimeTypeHandle, object> MakeAdditionalTypeData()
    {
        Interlocked.CompareExchange(ref _additionalTypeData, new ConcurrentDictionary<RuntimeTypeHandle, object>(), null);
        return _additionalTypeData;
    }

    ConcurrentDictionary<RuntimeTypeHandle, object> IWinRTObject.AdditionalTypeData => _additionalTypeData ?? MakeAdditionalTypeData();

    public void Start(ulong windowHandle, string filePath, uint frameRate, uint bitrate, uint maxLongEdge, string audioDeviceId)
    {
        // All six arguments pass through unchanged, with no checks in managed code. Any rules for
        // the handle, path, rates, size or device id come from the native session.
        ABI.RalleLin.IScreenCaptureSessionMethods.Start(_objRef_global__RalleLin_IScreenCaptureSession, windowHandle, filePath, frameRate, bitrate, maxLongEdge, audioDeviceId);
    }

    public void Pause()
    {
        ABI.RalleLin.IScreenCaptureSessionMethods.Pause(_objRef_global__RalleLin_IScreenCaptureSession);
    }

    public void Resume()
    {
        ABI.RalleLin.IScreenCaptureSessionMethods.Resume(_objRef_global__RalleLin_IScreenCaptureSession);
    }

    public void SetMicrophoneMuted(bool muted)
    {
        ABI.RalleLin.IScreenCaptureSessionMethods.SetMicrophoneMuted(_objRef_global__RalleLin_IScreenCaptureSession, muted);
    }

    public void Stop()
    {
        ABI.RalleLin.IScreenCaptureSessionMethods.Stop(_objRef_global__RalleLin_IScreenCaptureSession);
    }

    public event TypedEventHandler<ScreenCaptureSession, CaptureEndedEventArgs> Ended
    {
        add
        {
            // Each add looks up the event source bound to this wrapper and subscribes the handler.
            // Remove does the same lookup and unsubscribes the delegate it receives.
            ABI.RalleLin.IScreenCaptureSessionMethods.Get_Ended2(_objRef_global__RalleLin_IScreenCaptureSession, this).Subscribe(value);
        }
        remove
        {
            ABI.RalleLin.IScreenCaptureSessionMethods.Get_Ended2(_objRef_global__RalleLin_IScreenCaptureSession, this).Unsubscribe(value);
        }
    }

    public void Dispose()
    {
        // Goes through the IDisposable view rather than the session interface. On the first call,
        // the property getter queries and caches that view.
        ABI.System.IDisposableMethods.Dispose(_objRef_global__System_IDisposable);
    }

    /// <summary>
    /// Read from the native object on each access. Two reads during recording can return different
    /// counts.
    /// </summary>
    public ulong BytesWritten => ABI.RalleLin.IScreenCaptureSessionMethods.get_BytesWritten(_objRef_global__RalleLin_IScreenCaptureSession);

    /// <summary>
    /// Another per-access native read. Nothing is cached in the wrapper.
    /// </summary>
    public bool SystemBorderDisabled => ABI.RalleLin.IScreenCaptureSessionMethods.get_SystemBorderDisabled(_objRef_global__RalleLin_IScreenCaptureSession);

    private bool IsOverridableInterface(Guid iid) => false;

    CustomQueryInterfaceResult ICustomQueryInterface.GetInterface(ref Guid iid, out nint ppv)
    {
        ppv = IntPtr.Zero;
        // IInspectable and IWeakReferenceSource return NotHandled so the runtime answers them
        // itself.
        if (IsOverridableInterface(iid) || IID.IID_IInspectable == iid || IID.IID_IWeakReferenceSource == iid)
        {
            return CustomQueryInterfaceResult.NotHandled;
        }
        // Remaining IIDs are handled only if the native object's TryAs succeeds with a
        // non-negative HRESULT.
        if (((IWinRTObject)this).NativeObject.TryAs(iid, out ppv) >= 0)
        {
            return CustomQueryInterfaceResult.Handled;
        }
        return CustomQueryInterfaceResult.NotHandled;
    }
}
