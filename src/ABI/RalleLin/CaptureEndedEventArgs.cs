/*
 * Marshals RalleLin.CaptureEndedEventArgs across the WinRT ABI. Managed instances become native
 * interface pointers for the ICaptureEndedEventArgs IID, and native pointers become managed
 * instances. The array routines convert each element with the same single-item methods. The
 * Dispose methods release what the Create and From methods produced, and each pair must be
 * matched. The attribute class builds the managed wrapper around an incoming inspectable's
 * existing object reference.
 */
#nullable enable

namespace ABI.RalleLin
{
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public struct CaptureEndedEventArgs
    {
        /// <summary>
        /// A null argument yields a null reference without calling the library. Otherwise the
        /// object is wrapped for the ICaptureEndedEventArgs IID, and unwrapObject: true lets an
        /// object that already wraps a native instance hand that instance back.
        /// </summary>
        public static global::WinRT.IObjectReference CreateMarshaler(global::RalleLin.CaptureEndedEventArgs obj) => (obj is not null) ? global::WinRT.MarshalInspectable<global::RalleLin.CaptureEndedEventArgs>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(
            obj,
            ABI.RalleLin.ICaptureEndedEventArgsMethods.IID,
            unwrapObject: true) : null;
        
        /// <summary>
        /// Unlike CreateMarshaler this has no null check of its own and returns a value-type
        /// reference; FromManaged and CreateMarshalerArray both go through this form.
        /// </summary>
        public static global::WinRT.ObjectReferenceValue CreateMarshaler2(global::RalleLin.CaptureEndedEventArgs obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2(
            obj,
            ABI.RalleLin.ICaptureEndedEventArgsMethods.IID,
            unwrapObject: true);

        /// <summary>
        /// A null reference maps to a zero pointer, so an unmarshaled null passes through without a
        /// separate branch at the call site.
        /// </summary>
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is not null ? global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value) : default;

        /// <summary>
        /// Delegates to the projected class's own FromAbi, so the array readers below share the one
        /// pointer-to-object conversion.
        /// </summary>
        public static global::RalleLin.CaptureEndedEventArgs FromAbi(nint thisPtr) => global::RalleLin.CaptureEndedEventArgs.FromAbi(thisPtr);
        
        /// <summary>
        /// Detach hands ownership of the native reference to the caller, who must release it, for
        /// example with DisposeAbi; null becomes a zero pointer.
        /// </summary>
        public static nint FromManaged(global::RalleLin.CaptureEndedEventArgs obj) => (obj is not null) ? CreateMarshaler2(obj).Detach() : default;

        /// <summary>
        /// The returned MarshalerArray holds one CreateMarshaler2 result per element and must be
        /// released with DisposeMarshalerArray.
        /// </summary>
        public static global::WinRT.MarshalInterfaceHelper<global::RalleLin.CaptureEndedEventArgs>.MarshalerArray CreateMarshalerArray(global::RalleLin.CaptureEndedEventArgs[] array) => global::WinRT.MarshalInterfaceHelper<global::RalleLin.CaptureEndedEventArgs>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        public static (int length, global::System.IntPtr data) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::RalleLin.CaptureEndedEventArgs>.GetAbiArray(box);
        /// <summary>
        /// Both reading and copying back convert every native element through FromAbi.
        /// </summary>
        public static global::RalleLin.CaptureEndedEventArgs[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::RalleLin.CaptureEndedEventArgs>.FromAbiArray(box, FromAbi);
        public static void CopyAbiArray(global::RalleLin.CaptureEndedEventArgs[] array, object box) => global::WinRT.MarshalInterfaceHelper<global::RalleLin.CaptureEndedEventArgs>.CopyAbiArray(array, box, FromAbi);
        /// <summary>
        /// Every element goes through FromManaged, so the buffer holds detached references that
        /// must be released afterwards.
        /// </summary>
        public static unsafe (int length, global::System.IntPtr data) FromManagedArray(global::RalleLin.CaptureEndedEventArgs[] array) => global::WinRT.MarshalInterfaceHelper<global::RalleLin.CaptureEndedEventArgs>.FromManagedArray(array, (o) => FromManaged(o));

        /// <summary>
        /// Releasing a reference does not depend on the projected class, so disposal is typed on
        /// object.
        /// </summary>
        public static void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::RalleLin.CaptureEndedEventArgs>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::RalleLin.CaptureEndedEventArgs>.DisposeMarshalerArray(array);
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class CaptureEndedEventArgsRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        public override object CreateInstance(global::WinRT.IInspectable inspectable)
        {
            // Reuses the native reference the inspectable already holds rather than creating a new
            // native object.
            return new global::RalleLin.CaptureEndedEventArgs(inspectable.ObjRef);
        }
    }
}
