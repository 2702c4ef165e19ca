/*
 * Declares the WinRT interfaces of the Capture component's types as this code binds to them: the
 * end-of-capture result, the session's static helpers, an audio capture device and the capture
 * session itself. Each is internal and is tied to its runtime interface by the Guid attribute,
 * with an ABI helper type doing the marshalling.
 */
using System;
using WinRT;

namespace RalleLin
{
    // WinRT projection of the Capture component's interfaces; the names match the component's own.
    [WindowsRuntimeType("RalleLin")]
    [WindowsRuntimeHelperType(typeof(ABI.RalleLin.ICaptureEndedEventArgs))]
    [global::System.Runtime.InteropServices.Guid("F0443CBA-C574-5191-A6CB-AD6326C3727C")]
    internal interface ICaptureEndedEventArgs
    {
        /// <summary>
        /// Checked before FilePath by the caller: a non-null error turns the result into a failure.
        /// </summary>
        string Error { get; }
        string FilePath { get; }
    }

    [WindowsRuntimeType("RalleLin")]
    [WindowsRuntimeHelperType(typeof(ABI.RalleLin.IScreenCaptureSessionStatics))]
    [global::System.Runtime.InteropServices.Guid("85270281-AD75-5B7B-A966-B549A0AD5270")]
    internal interface IScreenCaptureSessionStatics
    {
        bool IsSupported();
        /// <summary>
        /// Takes the window handle as an unsigned 64-bit value, which is why the recorder converts
        /// the handle before calling.
        /// </summary>
        void SetWindowExcludedFromCapture(ulong windowHandle, bool excluded);
    }

    [WindowsRuntimeType("RalleLin")]
    [WindowsRuntimeHelperType(typeof(ABI.RalleLin.IAudioCaptureDevice))]
    [global::System.Runtime.InteropServices.Guid("B1A5E060-B525-5221-8235-EDB8EEB8EEF1")]
    internal interface IAudioCaptureDevice
    {
        string Id { get; }
        bool IsDefault { get; }
        string Name { get; }
    }

    [WindowsRuntimeType("RalleLin")]
    [WindowsRuntimeHelperType(typeof(ABI.RalleLin.IScreenCaptureSession))]
    [global::System.Runtime.InteropServices.Guid("169391DC-6950-59AB-B286-60C7E3E6A35A")]
    internal interface IScreenCaptureSession
    {
        /// <summary>
        /// Frame rate, bit rate and long-edge size are unsigned here.
        /// </summary>
        void Start(ulong windowHandle, string filePath, uint frameRate, uint bitrate, uint maxLongEdge, string audioDeviceId);
        void Pause();
        void Resume();
        void SetMicrophoneMuted(bool muted);
        void Stop();
        /// <summary>
        /// The number of bytes the session has written so far.
        /// </summary>
        ulong BytesWritten { get; }
        bool SystemBorderDisabled { get; }
    }
}
