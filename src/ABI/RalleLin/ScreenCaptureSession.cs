/*
 * Marshals RalleLin.ScreenCaptureSession across the WinRT ABI in the same pattern as the
 * event-args marshaler. It also keeps one event source per managed session object for the
 * session's Ended event. A single weak table, created lazily and without races by
 * compare-exchange, maps each session object to its source. An entry goes away once its session
 * object is collected. The attribute class wraps incoming native references as managed sessions.
 */
#nullable enable

namespace ABI.RalleLin
{
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public struct ScreenCaptureSession
    {
        /// <summary>
        /// A null session yields a null reference; otherwise it is wrapped for the
        /// IScreenCaptureSessionMethods IID, and an object that already wraps a native instance can
        /// return it through unwrapObject.
        /// </summary>
        public static global::WinRT.IObjectReference CreateMarshaler(global::RalleLin.ScreenCaptureSession obj) => (obj is not null) ? global::WinRT.MarshalInspectable<global::RalleLin.ScreenCaptureSession>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(
            obj,
            ABI.RalleLin.IScreenCaptureSessionMethods.IID,
            unwrapObject: true) : null;
        
        /// <summary>
        /// Has no null guard itself; FromManaged checks for null before calling it, and the array
        /// marshaler calls it for each element.
        /// </summary>
        public static global::WinRT.ObjectReferenceValue CreateMarshaler2(global::RalleLin.ScreenCaptureSession obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2(
            obj,
            ABI.RalleLin.IScreenCaptureSessionMethods.IID,
            unwrapObject: true);

        /// <summary>
        /// A null reference gives a zero pointer instead of reaching the helper.
        /// </summary>
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is not null ? global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value) : default;

        /// <summary>
        /// Pointer-to-object conversion stays in the projected class, and FromAbiArray and
        /// CopyAbiArray reuse it per element.
        /// </summary>
        public static global::RalleLin.ScreenCaptureSession FromAbi(nint thisPtr) => global::RalleLin.ScreenCaptureSession.FromAbi(thisPtr);
        
        /// <summary>
        /// The detached pointer is owned by the caller and must be released, for example by
        /// DisposeAbi.
        /// </summary>
        public static nint FromManaged(global::RalleLin.ScreenCaptureSession obj) => (obj is not null) ? CreateMarshaler2(obj).Detach() : default;

        /// <summary>
        /// Must be paired with DisposeMarshalerArray to release the per-element references.
        /// </summary>
        public static global::WinRT.MarshalInterfaceHelper<global::RalleLin.ScreenCaptureSession>.MarshalerArray CreateMarshalerArray(global::RalleLin.ScreenCaptureSession[] array) => global::WinRT.MarshalInterfaceHelper<global::RalleLin.ScreenCaptureSession>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        public static (int length, global::System.IntPtr data) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::RalleLin.ScreenCaptureSession>.GetAbiArray(box);
        public static global::RalleLin.ScreenCaptureSession[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::RalleLin.ScreenCaptureSession>.FromAbiArray(box, FromAbi);
        public static void CopyAbiArray(global::RalleLin.ScreenCaptureSession[] array, object box) => global::WinRT.MarshalInterfaceHelper<global::RalleLin.ScreenCaptureSession>.CopyAbiArray(array, box, FromAbi);
        /// <summary>
        /// Each element is detached through FromManaged, so the resulting buffer owns its
        /// references.
        /// </summary>
        public static unsafe (int length, global::System.IntPtr data) FromManagedArray(global::RalleLin.ScreenCaptureSession[] array) => global::WinRT.MarshalInterfaceHelper<global::RalleLin.ScreenCaptureSession>.FromManagedArray(array, (o) => FromManaged(o));

        public static void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::RalleLin.ScreenCaptureSession>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::RalleLin.ScreenCaptureSession>.DisposeMarshalerArray(array);
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }
    internal static partial class IScreenCaptureSessionMethods
    {
        /// <summary>
        /// Several threads may race here. CompareExchange stores the new table only while the field
        /// is still null, so losing tables are dropped and every caller returns the one table that
        /// won.
        /// </summary>
        private static global::System.Runtime.CompilerServices.ConditionalWeakTable<object, global::ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::RalleLin.ScreenCaptureSession, global::RalleLin.CaptureEndedEventArgs>>> MakeEndedTable()
        {
            global::System.Threading.Interlocked.CompareExchange(ref _Ended_, new global::System.Runtime.CompilerServices.ConditionalWeakTable<object, global::ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::RalleLin.ScreenCaptureSession, global::RalleLin.CaptureEndedEventArgs>>>(), null);
            return _Ended_;
        }

        /// <summary>
        /// The fast path returns the stored table without allocating, and only accesses that find
        /// null fall through to MakeEndedTable.
        /// </summary>
        private static global::System.Runtime.CompilerServices.ConditionalWeakTable<object, global::ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::RalleLin.ScreenCaptureSession, global::RalleLin.CaptureEndedEventArgs>>> _Ended => _Ended_ ?? MakeEndedTable();

        /// <summary>
        /// Returns the same event source for the same _thisObj on every call, so adding and
        /// removing handlers reach one source. _obj is only used when that object has no entry yet.
        /// </summary>
        internal static global::ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::RalleLin.ScreenCaptureSession, global::RalleLin.CaptureEndedEventArgs>> Get_Ended2(global::WinRT.IObjectReference _obj, object _thisObj)
        {
            // GetValue runs the factory only when the key is absent, and the weak table does not
            // keep _thisObj alive.
            return _Ended.GetValue(_thisObj, (key) => new global::WinRT._EventSource_global__Windows_Foundation_TypedEventHandler_global__RalleLin_ScreenCaptureSession__global__RalleLin_CaptureEndedEventArgs_(_obj, 13));
        }
    }

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class ScreenCaptureSessionRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        public override object CreateInstance(global::WinRT.IInspectable inspectable)
        {
            // Builds the managed session around the inspectable's existing object reference.
            return new global::RalleLin.ScreenCaptureSession(inspectable.ObjRef);
        }
    }
}
