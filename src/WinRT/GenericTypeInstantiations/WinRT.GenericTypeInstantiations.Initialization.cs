/*
 * Sets up WinRT generic instantiations used by the RalleLin projection. Each class exposes
 * EnsureInitialized, which reads a static property whose initializer runs Init once per class. The
 * TypedEventHandler class supplies a native entry point that turns sender and args pointers into
 * managed objects before invoking the handler. The IIterable and IIterator classes register
 * function pointers with the collection helpers.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace WinRT.GenericTypeInstantiations
{
    using global::ABI.System.Collections.Generic;

    internal static partial class Windows_Foundation_TypedEventHandler_2_RalleLin_ScreenCaptureSession__RalleLin_CaptureEndedEventArgs
    {
        /// <summary>
        /// Reading Initialized triggers the static initializer, so Init runs once however many
        /// callers there are; later calls only read the stored result.
        /// </summary>
        public static bool EnsureInitialized() => Initialized;
        private static bool Initialized { get; } = Init();
        
        /// <summary>
        /// Marked for native callers with the stdcall convention so it can be handed out as a raw
        /// function pointer, which means no exception may escape it.
        /// </summary>
        [UnmanagedCallersOnlyAttribute(CallConvs = new Type[] { typeof(global::System.Runtime.CompilerServices.CallConvStdcall) })]
        private static int Do_Abi_Invoke(System.IntPtr thisPtr, System.IntPtr sender, System.IntPtr args)
        {
            try
            {
                // Both pointers are turned into managed objects through the ABI marshalers before
                // the handler behind thisPtr runs.
                global::ABI.Windows.Foundation.TypedEventHandlerMethods<global::RalleLin.ScreenCaptureSession, IntPtr, global::RalleLin.CaptureEndedEventArgs, IntPtr>.Abi_Invoke(thisPtr, global::ABI.RalleLin.ScreenCaptureSession.FromAbi(sender), global::ABI.RalleLin.CaptureEndedEventArgs.FromAbi(args));
            }
            catch (Exception __exception__)
            {
                // Records the exception as error info and returns its HRESULT, because unwinding
                // into native code is not allowed.
                global::WinRT.ExceptionHelpers.SetErrorInfo(__exception__);
                return global::WinRT.ExceptionHelpers.GetHRForException(__exception__);
            }
            // Zero, S_OK, reports that the handler ran without throwing.
            return 0;
        }
    }

    internal static partial class Windows_Foundation_Collections_IVectorView_1_RalleLin_AudioCaptureDevice
    {
        public static bool EnsureInitialized() => Initialized;
        private static bool Initialized { get; } = Init();
    }

    internal static partial class Windows_Foundation_Collections_IIterable_1_RalleLin_AudioCaptureDevice
    {
        public static bool EnsureInitialized() => Initialized;
        
        private static unsafe bool Init()
        {
            // Hands the address of First to the enumerable helper for AudioCaptureDevice elements.
            global::ABI.System.Collections.Generic.IEnumerableMethods<global::RalleLin.AudioCaptureDevice, IntPtr>.InitRcwHelper(&First);
            return true;
        }
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_Collections_IIterator_1_RalleLin_AudioCaptureDevice
    {
        public static bool EnsureInitialized() => Initialized;
        
        private static unsafe bool Init()
        {
            // Registers get_Current and GetMany with the enumerator helper for AudioCaptureDevice
            // elements.
            global::ABI.System.Collections.Generic.IEnumeratorMethods<global::RalleLin.AudioCaptureDevice, IntPtr>.InitRcwHelper(&get_Current, &GetMany);
            return true;
        }
        private static bool Initialized { get; } = Init();
    }
}
