// Stand-in for Windows' microphone privacy setting: the activation factory of AppCapability, the
// microphone's capability objects, the already completed operation that RequestAccessAsync returns
// and the args of AccessChanged, as native-ABI COM objects. Not Windows' code: the status starts as
// a setting and the user's answer to the prompt is another.
using System.Runtime.InteropServices;
using Windows.Foundation;
using Windows.Security.Authorization.AppCapabilityAccess;
using WinRT;

namespace QuareFen.ScreenRecording.StandIns;

/// <summary>
/// The microphone's access status. It starts as the setting QUAREFEN_STANDIN_MICROPHONE_ACCESS, a
/// status name (Allowed where it is unset). When a request finds UserPromptRequired, the user's
/// answer is the setting QUAREFEN_STANDIN_MICROPHONE_PROMPT, Allowed or DeniedByUser (DeniedByUser
/// where it is unset, as for a prompt closed without an answer).
/// </summary>
public static unsafe class MicrophonePrivacy
{
    internal const string AccessSetting = "QUAREFEN_STANDIN_MICROPHONE_ACCESS";
    internal const string PromptSetting = "QUAREFEN_STANDIN_MICROPHONE_PROMPT";
    private const string CapabilityClassName = "Windows.Security.Authorization.AppCapabilityAccess.AppCapability";

    private static readonly object gate = new();
    private static readonly List<WeakReference<Capability>> capabilities = new();
    private static AppCapabilityAccessStatus? access;

    /// <summary>The microphone's status now.</summary>
    public static AppCapabilityAccessStatus Access
    {
        get { lock (gate) return access ??= Read(AccessSetting, AppCapabilityAccessStatus.Allowed); }
    }

    /// <summary>The user switches the microphone's access in Settings to <paramref name="status"/>.</summary>
    public static void SwitchAccess(AppCapabilityAccessStatus status) => Change(status);

    /// <summary>The activation handler: the statics of AppCapability, asked for as <paramref name="iid"/>.</summary>
    internal static IntPtr GetActivationFactory(string runtimeClassName, Guid iid) =>
        runtimeClassName == CapabilityClassName ? new Statics().QueryInterface(iid) : IntPtr.Zero;

    private static AppCapabilityAccessStatus Read(string setting, AppCapabilityAccessStatus unset)
    {
        string value = Environment.GetEnvironmentVariable(setting);
        return string.IsNullOrEmpty(value) ? unset : Enum.Parse<AppCapabilityAccessStatus>(value, ignoreCase: true);
    }

    /// <summary>A request: where the user has to be asked, the answer becomes the status.</summary>
    private static AppCapabilityAccessStatus Request()
    {
        lock (gate)
        {
            if (Access == AppCapabilityAccessStatus.UserPromptRequired) Change(Read(PromptSetting, AppCapabilityAccessStatus.DeniedByUser));
            return Access;
        }
    }

    /// <summary>Sets the status and, where it changed, raises AccessChanged on each live capability object.</summary>
    private static void Change(AppCapabilityAccessStatus status)
    {
        lock (gate)
        {
            if (Access == status) return;
            access = status;
            capabilities.RemoveAll(reference => !reference.TryGetTarget(out _));
            foreach (WeakReference<Capability> reference in capabilities)
            {
                if (reference.TryGetTarget(out Capability capability)) capability.RaiseAccessChanged();
            }
        }
    }

    /// <summary>IAppCapabilityStatics: Create, for the microphone.</summary>
    private sealed class Statics : NativeObject
    {
        private static readonly Guid IID_IAppCapabilityStatics = new("7C353E2A-46EE-44E5-AF3D-6AD3FC49BD22");

        private static readonly IntPtr StaticsVtable = Vtable(
            NotImplemented, // RequestAccessForCapabilitiesAsync
            NotImplemented, // RequestAccessForCapabilitiesForUserAsync
            (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, IntPtr*, int>)&Create);

        public Statics() : base(CapabilityClassName)
        {
            Expose(IID_IAppCapabilityStatics, StaticsVtable);
        }

        [UnmanagedCallersOnly]
        private static int Create(IntPtr thisPtr, IntPtr capabilityName, IntPtr* result) => Invoke<Statics>(thisPtr, _ =>
        {
            string name = MarshalString.FromAbi(capabilityName);
            if (name != "microphone") throw new ArgumentException($"The stand-in has no capability \"{name}\".", nameof(capabilityName));
            var capability = new Capability();
            lock (gate) capabilities.Add(new WeakReference<Capability>(capability));
            *result = capability.QueryInterface(Capability.IID_IAppCapability);
        });
    }

    /// <summary>An AppCapability object of the microphone.</summary>
    private sealed class Capability : NativeObject
    {
        internal static readonly Guid IID_IAppCapability = new("4C49D915-8A2A-4295-9437-2DF7C396AFF4");

        private static readonly IntPtr CapabilityVtable = Vtable(
            NotImplemented, // CapabilityName
            NotImplemented, // User
            (IntPtr)(delegate* unmanaged<IntPtr, IntPtr*, int>)&RequestAccessAsync,
            (IntPtr)(delegate* unmanaged<IntPtr, int*, int>)&CheckAccess,
            (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, long*, int>)&AddAccessChanged,
            (IntPtr)(delegate* unmanaged<IntPtr, long, int>)&RemoveAccessChanged);

        private readonly NativeEvent accessChanged = new();

        public Capability() : base(CapabilityClassName)
        {
            Expose(IID_IAppCapability, CapabilityVtable);
        }

        /// <summary>Raises AccessChanged on another thread.</summary>
        internal void RaiseAccessChanged() =>
            accessChanged.Raise(QueryInterface(IID_IAppCapability), new ChangedArgs().QueryInterface(ChangedArgs.IID_IAppCapabilityAccessChangedEventArgs));

        [UnmanagedCallersOnly]
        private static int RequestAccessAsync(IntPtr thisPtr, IntPtr* result) =>
            Invoke<Capability>(thisPtr, _ => *result = new CompletedRequest(Request()).QueryInterface(CompletedRequest.IID_IAsyncOperation));

        [UnmanagedCallersOnly]
        private static int CheckAccess(IntPtr thisPtr, int* result) => Invoke<Capability>(thisPtr, _ => *result = (int)Access);

        [UnmanagedCallersOnly]
        private static int AddAccessChanged(IntPtr thisPtr, IntPtr handler, long* token) =>
            Invoke<Capability>(thisPtr, capability => *token = capability.accessChanged.Add(handler));

        [UnmanagedCallersOnly]
        private static int RemoveAccessChanged(IntPtr thisPtr, long token) =>
            Invoke<Capability>(thisPtr, capability => capability.accessChanged.Remove(token));
    }

    /// <summary>The IAsyncOperation of a request, completed when it is returned.</summary>
    private sealed class CompletedRequest : NativeObject
    {
        internal static readonly Guid IID_IAsyncOperation = GuidGenerator.CreateIID(typeof(IAsyncOperation<AppCapabilityAccessStatus>));
        private static readonly Guid IID_IAsyncInfo = new("00000036-0000-0000-C000-000000000046");
        private const int Completed = (int)AsyncStatus.Completed;

        private static readonly IntPtr OperationVtable = Vtable(
            (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, int>)&PutCompleted,
            NotImplemented, // get_Completed
            (IntPtr)(delegate* unmanaged<IntPtr, int*, int>)&GetResults);

        private static readonly IntPtr InfoVtable = Vtable(
            NotImplemented, // get_Id
            (IntPtr)(delegate* unmanaged<IntPtr, int*, int>)&GetStatus);

        private readonly AppCapabilityAccessStatus result;

        public CompletedRequest(AppCapabilityAccessStatus result)
            : base("Windows.Foundation.IAsyncOperation`1<Windows.Security.Authorization.AppCapabilityAccess.AppCapabilityAccessStatus>")
        {
            this.result = result;
            Expose(IID_IAsyncOperation, OperationVtable);
            Expose(IID_IAsyncInfo, InfoVtable);
        }

        /// <summary>The operation has completed, so the handler is invoked at once, as Windows does.</summary>
        [UnmanagedCallersOnly]
        private static int PutCompleted(IntPtr thisPtr, IntPtr handler) => Invoke<CompletedRequest>(thisPtr, _ =>
            // AsyncOperationCompletedHandler's Invoke is slot 3, after IUnknown's three.
            Marshal.ThrowExceptionForHR(((delegate* unmanaged<IntPtr, IntPtr, int, int>)(*(IntPtr**)handler)[3])(handler, thisPtr, Completed)));

        [UnmanagedCallersOnly]
        private static int GetResults(IntPtr thisPtr, int* result) => Invoke<CompletedRequest>(thisPtr, request => *result = (int)request.result);

        [UnmanagedCallersOnly]
        private static int GetStatus(IntPtr thisPtr, int* status) => Invoke<CompletedRequest>(thisPtr, _ => *status = Completed);
    }

    /// <summary>The args of AccessChanged, which carry nothing.</summary>
    private sealed class ChangedArgs : NativeObject
    {
        internal static readonly Guid IID_IAppCapabilityAccessChangedEventArgs = new("0A578D15-BDD7-457E-8CCA-6F53BD2E5944");

        private static readonly IntPtr ArgsVtable = Vtable();

        public ChangedArgs() : base("Windows.Security.Authorization.AppCapabilityAccess.AppCapabilityAccessChangedEventArgs")
        {
            Expose(IID_IAppCapabilityAccessChangedEventArgs, ArgsVtable);
        }
    }
}
