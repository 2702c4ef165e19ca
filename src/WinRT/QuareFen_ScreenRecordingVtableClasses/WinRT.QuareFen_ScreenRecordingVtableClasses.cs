/*
 * Lists the COM interfaces a CaptureComponentSession exposes to native code. There is only
 * IDisposable, paired with its IID and the vtable that routes native calls to the managed
 * implementation.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace WinRT.QuareFen_ScreenRecordingVtableClasses
{    
    internal sealed class QuareFen_ScreenRecording_CaptureComponentSessionWinRTTypeDetails : IWinRTExposedTypeDetails
    {
        public ComWrappers.ComInterfaceEntry[] GetExposedInterfaces() => new ComWrappers.ComInterfaceEntry[]
        {
            new ComWrappers.ComInterfaceEntry
            {
                IID = global::ABI.System.IDisposableMethods.IID,
                Vtable = global::ABI.System.IDisposableMethods.AbiToProjectionVftablePtr
            },
        };
    }
}
