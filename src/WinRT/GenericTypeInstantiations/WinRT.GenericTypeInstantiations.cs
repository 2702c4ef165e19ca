/*
 * Connects the generic WinRT interfaces built over the capture types to WinRT.Runtime's shared
 * generic helpers. These are the vector view, iterable and iterator of AudioCaptureDevice, and the
 * TypedEventHandler that Ended uses. Each Init hands function pointers to the static methods here
 * to a generic helper class, which then routes projected IReadOnlyList, IEnumerable and
 * IEnumerator calls to them. The methods follow the capture interfaces' call pattern: read the
 * native pointer, call a vtable slot, throw on a failing HRESULT, keep the reference alive and
 * release what came back. Initialization chains: the vector view's Init initializes the iterable,
 * and First initializes the iterator before marshaling one.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace WinRT.GenericTypeInstantiations
{
    internal static partial class Windows_Foundation_TypedEventHandler_2_RalleLin_ScreenCaptureSession__RalleLin_CaptureEndedEventArgs
    {
        /// <summary>
        /// Registers Do_Abi_Invoke as the entry point native code calls when it invokes a managed
        /// handler of this delegate type.
        /// </summary>
        private static unsafe bool Init()
        {
            global::ABI.Windows.Foundation.TypedEventHandlerMethods<global::RalleLin.ScreenCaptureSession, IntPtr, global::RalleLin.CaptureEndedEventArgs, IntPtr>.InitCcw(&Do_Abi_Invoke);
            return true;
        }
    }

    internal static partial class Windows_Foundation_Collections_IVectorView_1_RalleLin_AudioCaptureDevice
    {
        /// <summary>
        /// IVectorView slots are GetAt 6, Size 7, IndexOf 8 and GetMany 9.
        /// ABI.RalleLin.AudioCaptureDevice.FromAbi wraps the returned device, and the finally block
        /// releases the out reference.
        /// </summary>
        private static unsafe global::RalleLin.AudioCaptureDevice GetAt(IObjectReference _obj, uint index)
        {
            var ThisPtr = _obj.ThisPtr;

            IntPtr __retval = default;
            try
            {
                global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<IntPtr, uint, IntPtr*, int>**)ThisPtr)[6](ThisPtr, index, &__retval));
                global::System.GC.KeepAlive(_obj);
                return global::ABI.RalleLin.AudioCaptureDevice.FromAbi(__retval);
            }
            finally
            {
                global::ABI.RalleLin.AudioCaptureDevice.DisposeAbi(__retval);
            }
        }

        /// <summary>
        /// CreateMarshaler2 gives the native side a reference to the device being searched for,
        /// released in the finally block even if the call throws. The return value is the found
        /// flag; index is copied out either way but is meaningful only when the flag is true.
        /// </summary>
        private static unsafe bool IndexOf(IObjectReference _obj, global::RalleLin.AudioCaptureDevice value, out uint index)
        {
            var ThisPtr = _obj.ThisPtr;

            ObjectReferenceValue __value = default;
            uint __index = default;
            byte __retval = default;
            try
            {
                __value = global::ABI.RalleLin.AudioCaptureDevice.CreateMarshaler2(value);
                global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<IntPtr, IntPtr, uint*, byte*, int>**)ThisPtr)[8](ThisPtr, MarshalInspectable<object>.GetAbi(__value), &__index, &__retval));
                global::System.GC.KeepAlive(_obj);
                index = __index;
                return __retval != 0;
            }
            finally
            {
                MarshalInspectable<object>.DisposeMarshaler(__value);
            }
        }

        /// <summary>
        /// Marshals items to a native array of the same length, which the callee fills from
        /// startIndex onward, then copies the filled entries back into items. The result is how
        /// many were filled: with 3 devices, startIndex 1 and a 5-element array it would be 2, so
        /// only items[0] and items[1] hold results.
        /// </summary>
        private static unsafe uint GetMany(IObjectReference _obj, uint startIndex, global::RalleLin.AudioCaptureDevice[] items)
        {
            var ThisPtr = _obj.ThisPtr;

            MarshalInterfaceHelper<global::RalleLin.AudioCaptureDevice>.MarshalerArray __items = default;
            int __items_length = default;
            IntPtr __items_data = default;
            uint __retval = default;
            try
            {
                __items = global::ABI.RalleLin.AudioCaptureDevice.CreateMarshalerArray(items);
                (__items_length, __items_data) = global::ABI.RalleLin.AudioCaptureDevice.GetAbiArray(__items);
                global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<IntPtr, uint, int, IntPtr, uint*, int>**)ThisPtr)[9](ThisPtr, startIndex, __items_length, __items_data, &__retval));
                global::System.GC.KeepAlive(_obj);
                global::ABI.RalleLin.AudioCaptureDevice.CopyAbiArray(items, (__items_length, __items_data));
                return __retval;
            }
            finally
            {
                global::ABI.RalleLin.AudioCaptureDevice.DisposeMarshalerArray(__items);
            }
        }

        /// <summary>
        /// Registers the three methods above with the IReadOnlyList helper, then initializes the
        /// iterable, because enumerating the list goes through IIterable's First.
        /// </summary>
        private static unsafe bool Init()
        {
            global::ABI.System.Collections.Generic.IReadOnlyListMethods<global::RalleLin.AudioCaptureDevice, IntPtr>.InitRcwHelper(&GetAt, &IndexOf, &GetMany);
            _ = global::WinRT.GenericTypeInstantiations.Windows_Foundation_Collections_IIterable_1_RalleLin_AudioCaptureDevice.EnsureInitialized();
            return true;
        }
    }

    internal static partial class Windows_Foundation_Collections_IIterable_1_RalleLin_AudioCaptureDevice
    {
        /// <summary>
        /// First sits at slot 6 and returns a new iterator. The iterator's helpers are initialized
        /// before FromAbi builds the IEnumerator that calls them.
        /// </summary>
        private static unsafe global::System.Collections.Generic.IEnumerator<global::RalleLin.AudioCaptureDevice> First(IObjectReference _obj)
        {
            var ThisPtr = _obj.ThisPtr;

            IntPtr __retval = default;
            try
            {
                global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<IntPtr, IntPtr*, int>**)ThisPtr)[6](ThisPtr, &__retval));
                global::System.GC.KeepAlive(_obj);
                _ = global::WinRT.GenericTypeInstantiations.Windows_Foundation_Collections_IIterator_1_RalleLin_AudioCaptureDevice.EnsureInitialized();
                return MarshalInterface<global::System.Collections.Generic.IEnumerator<global::RalleLin.AudioCaptureDevice>>.FromAbi(__retval);
            }
            finally
            {
                MarshalInterface<global::System.Collections.Generic.IEnumerator<global::RalleLin.AudioCaptureDevice>>.DisposeAbi(__retval);
            }
        }
    }

    internal static partial class Windows_Foundation_Collections_IIterator_1_RalleLin_AudioCaptureDevice
    {
        /// <summary>
        /// IIterator slots are Current 6, HasCurrent 7, MoveNext 8 and GetMany 9. Current wraps the
        /// device and releases the out reference in the same way as GetAt.
        /// </summary>
        private static unsafe global::RalleLin.AudioCaptureDevice get_Current(IObjectReference _obj)
        {
            var ThisPtr = _obj.ThisPtr;

            IntPtr __retval = default;
            try
            {
                global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<IntPtr, IntPtr*, int>**)ThisPtr)[6](ThisPtr, &__retval));
                global::System.GC.KeepAlive(_obj);
                return global::ABI.RalleLin.AudioCaptureDevice.FromAbi(__retval);
            }
            finally
            {
                global::ABI.RalleLin.AudioCaptureDevice.DisposeAbi(__retval);
            }
        }

        /// <summary>
        /// Unlike the vector's GetMany, this takes no start index: the callee fills from the
        /// iterator's current position, and the return value says how many entries of items it
        /// filled.
        /// </summary>
        private static unsafe uint GetMany(IObjectReference _obj, global::RalleLin.AudioCaptureDevice[] items)
        {
            var ThisPtr = _obj.ThisPtr;

            MarshalInterfaceHelper<global::RalleLin.AudioCaptureDevice>.MarshalerArray __items = default;
            int __items_length = default;
            IntPtr __items_data = default;
            uint __retval = default;
            try
            {
                __items = global::ABI.RalleLin.AudioCaptureDevice.CreateMarshalerArray(items);
                (__items_length, __items_data) = global::ABI.RalleLin.AudioCaptureDevice.GetAbiArray(__items);
                global::WinRT.ExceptionHelpers.ThrowExceptionForHR((*(delegate* unmanaged[Stdcall]<IntPtr, int, IntPtr, uint*, int>**)ThisPtr)[9](ThisPtr, __items_length, __items_data, &__retval));
                global::System.GC.KeepAlive(_obj);
                global::ABI.RalleLin.AudioCaptureDevice.CopyAbiArray(items, (__items_length, __items_data));
                return __retval;
            }
            finally
            {
                global::ABI.RalleLin.AudioCaptureDevice.DisposeMarshalerArray(__items);
            }
        }
    }
}
