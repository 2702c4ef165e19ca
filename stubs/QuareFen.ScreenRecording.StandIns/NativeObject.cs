// Stand-in plumbing: a native-ABI COM object built by hand, standing in for the objects of the
// Capture component (RalleLin.dll). Not the component's code.
using System.Runtime.InteropServices;

namespace QuareFen.ScreenRecording.StandIns;

/// <summary>
/// A COM object with vtables of its own, which answers QueryInterface for IUnknown, IInspectable,
/// IAgileObject and the interfaces it exposes. It is deliberately not a ComWrappers CCW: CsWinRT
/// unwraps those to the managed object behind them, where the projection expects a native one.
/// </summary>
/// <remarks>
/// Each interface pointer points at a block of two words, the vtable and a GCHandle of the object,
/// so a call finds its object from the pointer it is made on. The first interface exposed is the
/// object's identity. The handle is strong while native references are held.
/// </remarks>
public abstract unsafe class NativeObject
{
    private const int S_OK = 0;
    private const int E_NOINTERFACE = unchecked((int)0x80004002);
    private const int E_POINTER = unchecked((int)0x80004003);
    private const int E_NOTIMPL = unchecked((int)0x80004001);

    private static readonly Guid IID_IUnknown = new("00000000-0000-0000-C000-000000000046");
    private static readonly Guid IID_IInspectable = new("AF86E2E0-B12D-4C6A-9C5A-D7AA65101E90");
    private static readonly Guid IID_IAgileObject = new("94EA2B94-E9CC-49E0-C0FF-EE64CA8F5B90");

    /// <summary>A vtable slot for a method that no caller of the stand-in calls: answers E_NOTIMPL.</summary>
    protected static readonly IntPtr NotImplemented = (IntPtr)(delegate* unmanaged<IntPtr, int>)&NotImplementedMethod;

    private readonly List<(Guid Iid, IntPtr Pointer)> interfaces = new();
    private readonly string runtimeClassName;
    private GCHandle handle;
    private int references;

    protected NativeObject(string runtimeClassName)
    {
        this.runtimeClassName = runtimeClassName;
    }

    /// <summary>Gives out the interface <paramref name="iid"/> with a reference the caller owns, or zero.</summary>
    internal IntPtr QueryInterface(Guid iid)
    {
        IntPtr pointer = Find(iid);
        if (pointer != IntPtr.Zero) AddRef();
        return pointer;
    }

    /// <summary>Exposes the interface <paramref name="iid"/> with a vtable made by <see cref="Vtable"/>.</summary>
    protected void Expose(Guid iid, IntPtr vtable)
    {
        IntPtr* block = (IntPtr*)NativeMemory.Alloc(2, (nuint)sizeof(IntPtr));
        block[0] = vtable;
        block[1] = IntPtr.Zero;
        interfaces.Add((iid, (IntPtr)block));
    }

    /// <summary>Builds a vtable: IInspectable's six methods, then <paramref name="methods"/>.</summary>
    protected static IntPtr Vtable(params IntPtr[] methods)
    {
        IntPtr* vtable = (IntPtr*)NativeMemory.Alloc((nuint)(6 + methods.Length), (nuint)sizeof(IntPtr));
        vtable[0] = (IntPtr)(delegate* unmanaged<IntPtr, Guid*, IntPtr*, int>)&QueryInterface;
        vtable[1] = (IntPtr)(delegate* unmanaged<IntPtr, uint>)&AddRef;
        vtable[2] = (IntPtr)(delegate* unmanaged<IntPtr, uint>)&Release;
        vtable[3] = (IntPtr)(delegate* unmanaged<IntPtr, uint*, Guid**, int>)&GetIids;
        vtable[4] = (IntPtr)(delegate* unmanaged<IntPtr, IntPtr*, int>)&GetRuntimeClassName;
        vtable[5] = (IntPtr)(delegate* unmanaged<IntPtr, int*, int>)&GetTrustLevel;
        for (int i = 0; i < methods.Length; i++) vtable[6 + i] = methods[i];
        return (IntPtr)vtable;
    }

    /// <summary>The object a call was made on.</summary>
    protected static T From<T>(IntPtr thisPtr) where T : NativeObject =>
        (T)GCHandle.FromIntPtr(((IntPtr*)thisPtr)[1]).Target!;

    /// <summary>Runs a method of the object; an exception becomes its HRESULT.</summary>
    protected static int Invoke<T>(IntPtr thisPtr, Action<T> method) where T : NativeObject
    {
        try
        {
            method(From<T>(thisPtr));
            return S_OK;
        }
        catch (Exception ex)
        {
            return ex.HResult;
        }
    }

    /// <summary>Whether <paramref name="pointer"/> is one of this object's interfaces.</summary>
    internal bool Owns(IntPtr pointer) => interfaces.Exists(entry => entry.Pointer == pointer);

    private IntPtr Find(Guid iid)
    {
        if (iid == IID_IUnknown || iid == IID_IInspectable || iid == IID_IAgileObject) return interfaces[0].Pointer;
        foreach (var (id, pointer) in interfaces)
        {
            if (id == iid) return pointer;
        }
        return IntPtr.Zero;
    }

    private uint AddRef()
    {
        lock (interfaces)
        {
            if (references++ == 0)
            {
                handle = GCHandle.Alloc(this);
                foreach (var (_, pointer) in interfaces) ((IntPtr*)pointer)[1] = GCHandle.ToIntPtr(handle);
            }
            return (uint)references;
        }
    }

    private uint Release()
    {
        lock (interfaces)
        {
            if (--references == 0)
            {
                foreach (var (_, pointer) in interfaces) ((IntPtr*)pointer)[1] = IntPtr.Zero;
                handle.Free();
            }
            return (uint)references;
        }
    }

    [UnmanagedCallersOnly]
    private static int QueryInterface(IntPtr thisPtr, Guid* iid, IntPtr* result)
    {
        if (result == null) return E_POINTER;
        *result = From<NativeObject>(thisPtr).QueryInterface(*iid);
        return *result == IntPtr.Zero ? E_NOINTERFACE : S_OK;
    }

    [UnmanagedCallersOnly]
    private static uint AddRef(IntPtr thisPtr) => From<NativeObject>(thisPtr).AddRef();

    [UnmanagedCallersOnly]
    private static uint Release(IntPtr thisPtr) => From<NativeObject>(thisPtr).Release();

    [UnmanagedCallersOnly]
    private static int GetIids(IntPtr thisPtr, uint* count, Guid** iids)
    {
        var self = From<NativeObject>(thisPtr);
        *count = (uint)self.interfaces.Count;
        *iids = (Guid*)Marshal.AllocCoTaskMem(sizeof(Guid) * self.interfaces.Count);
        for (int i = 0; i < self.interfaces.Count; i++) (*iids)[i] = self.interfaces[i].Iid;
        return S_OK;
    }

    [UnmanagedCallersOnly]
    private static int GetRuntimeClassName(IntPtr thisPtr, IntPtr* className)
    {
        *className = WinRT.MarshalString.FromManaged(From<NativeObject>(thisPtr).runtimeClassName);
        return S_OK;
    }

    [UnmanagedCallersOnly]
    private static int NotImplementedMethod(IntPtr thisPtr) => E_NOTIMPL;

    [UnmanagedCallersOnly]
    private static int GetTrustLevel(IntPtr thisPtr, int* trustLevel)
    {
        *trustLevel = 0;
        return S_OK;
    }
}
