/*
 * Converts the projected RalleLin.AudioCaptureDevice class to and from raw WinRT interface
 * pointers, both singly and in arrays, and builds the managed wrapper when the runtime meets such
 * an object. The two methods that create marshalers key on the interface ID from
 * IAudioCaptureDeviceMethods. The array helpers reuse FromAbi, FromManaged and CreateMarshaler2
 * for each element, so any change to a single-object conversion also changes how arrays are
 * handled.
 */
#pragma warning disable

namespace ABI.RalleLin;
using global::System;
using global::System.ComponentModel;
using global::WinRT;
using global::WinRT.Interop;

[EditorBrowsable(EditorBrowsableState.Never)]
public struct AudioCaptureDevice
{
    /// <summary>
    /// A null object returns a null reference and no marshaler is created; any other object is
    /// wrapped for the interface ID.
    /// </summary>
    public static IObjectReference CreateMarshaler(global::RalleLin.AudioCaptureDevice obj)
    {
        return obj is null
            ? null
            : MarshalInspectable<global::RalleLin.AudioCaptureDevice>.CreateMarshaler<IUnknownVftbl>(obj, IAudioCaptureDeviceMethods.IID, true);
    }

    /// <summary>
    /// Unlike CreateMarshaler, this method does no null check of its own and hands the object
    /// straight to MarshalInspectable.
    /// </summary>
    public static ObjectReferenceValue CreateMarshaler2(global::RalleLin.AudioCaptureDevice obj)
    {
        return MarshalInspectable<object>.CreateMarshaler2(obj, IAudioCaptureDeviceMethods.IID, true);
    }

    public static nint GetAbi(IObjectReference value)
    {
        return value is null ? IntPtr.Zero : MarshalInterfaceHelper<object>.GetAbi(value);
    }

    public static global::RalleLin.AudioCaptureDevice FromAbi(nint thisPtr)
    {
        return global::RalleLin.AudioCaptureDevice.FromAbi(thisPtr);
    }

    /// <summary>
    /// A null object becomes a zero pointer. Any other object gets a marshaler whose pointer is
    /// detached and returned, and that pointer is paired with DisposeAbi.
    /// </summary>
    public static nint FromManaged(global::RalleLin.AudioCaptureDevice obj)
    {
        return obj is null ? IntPtr.Zero : CreateMarshaler2(obj).Detach();
    }

    /// <summary>
    /// Each array element goes through CreateMarshaler2, and the resulting array is released with
    /// DisposeMarshalerArray.
    /// </summary>
    public static MarshalInterfaceHelper<global::RalleLin.AudioCaptureDevice>.MarshalerArray CreateMarshalerArray(global::RalleLin.AudioCaptureDevice[] array)
    {
        return MarshalInterfaceHelper<global::RalleLin.AudioCaptureDevice>.CreateMarshalerArray2(array, o => CreateMarshaler2(o));
    }

    public static (int length, nint data) GetAbiArray(object box)
    {
        return MarshalInterfaceHelper<global::RalleLin.AudioCaptureDevice>.GetAbiArray(box);
    }

    public static global::RalleLin.AudioCaptureDevice[] FromAbiArray(object box)
    {
        return MarshalInterfaceHelper<global::RalleLin.AudioCaptureDevice>.FromAbiArray(box, FromAbi);
    }

    public static void CopyAbiArray(global::RalleLin.AudioCaptureDevice[] array, object box)
    {
        MarshalInterfaceHelper<global::RalleLin.AudioCaptureDevice>.CopyAbiArray(array, box, FromAbi);
    }

    /// <summary>
    /// Each element goes through FromManaged, so a null element becomes a zero pointer in the
    /// native array.
    /// </summary>
    public static (int length, nint data) FromManagedArray(global::RalleLin.AudioCaptureDevice[] array)
    {
        return MarshalInterfaceHelper<global::RalleLin.AudioCaptureDevice>.FromManagedArray(array, o => FromManaged(o));
    }

    public static void DisposeMarshaler(IObjectReference value)
    {
        MarshalInspectable<object>.DisposeMarshaler(value);
    }

    public static void DisposeMarshalerArray(MarshalInterfaceHelper<global::RalleLin.AudioCaptureDevice>.MarshalerArray array)
    {
        MarshalInterfaceHelper<global::RalleLin.AudioCaptureDevice>.DisposeMarshalerArray(array);
    }

    public static void DisposeAbi(nint abi)
    {
        MarshalInspectable<object>.DisposeAbi(abi);
    }

    public static void DisposeAbiArray(object box)
    {
        MarshalInspectable<object>.DisposeAbiArray(box);
    }
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal sealed class AudioCaptureDeviceRcwFactoryAttribute : WinRTImplementationTypeRcwFactoryAttribute
{
    /// <summary>
    /// Wraps the object reference of the inspectable in a new projected AudioCaptureDevice.
    /// </summary>
    public override object CreateInstance(IInspectable inspectable)
    {
        return new global::RalleLin.AudioCaptureDevice(inspectable.ObjRef);
    }
}

#pragma warning restore
