// Stand-in plumbing: the handlers of one event of a hand-built COM object (NativeObject), standing in
// for how Windows' and the Capture component's objects keep and call theirs. Not their code.
using System.Runtime.InteropServices;

namespace QuareFen.ScreenRecording.StandIns;

/// <summary>
/// The TypedEventHandler delegates that an event's add_ method was given, each held by a reference
/// until its token is passed to remove_.
/// </summary>
internal sealed unsafe class NativeEvent
{
    private readonly Dictionary<long, IntPtr> handlers = new();
    private long nextToken;

    /// <summary>add_: keeps <paramref name="handler"/> and returns its token.</summary>
    internal long Add(IntPtr handler)
    {
        lock (handlers)
        {
            Marshal.AddRef(handler);
            handlers.Add(++nextToken, handler);
            return nextToken;
        }
    }

    /// <summary>remove_: lets go of the handler of <paramref name="token"/>.</summary>
    internal void Remove(long token)
    {
        lock (handlers)
        {
            if (handlers.Remove(token, out IntPtr handler)) Marshal.Release(handler);
        }
    }

    /// <summary>
    /// Takes the handlers there are now and returns the call that invokes each of them with
    /// <paramref name="sender"/> and <paramref name="args"/>, then releases all of them: the
    /// references to sender and args (either may be zero) pass to the call.
    /// </summary>
    internal Action Call(IntPtr sender, IntPtr args)
    {
        IntPtr[] targets;
        lock (handlers)
        {
            targets = handlers.Values.ToArray();
            foreach (IntPtr handler in targets) Marshal.AddRef(handler);
        }
        return () =>
        {
            foreach (IntPtr handler in targets)
            {
                // TypedEventHandler's Invoke is slot 3, after IUnknown's three.
                ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, int>)(*(IntPtr**)handler)[3])(handler, sender, args);
                Marshal.Release(handler);
            }
            if (args != IntPtr.Zero) Marshal.Release(args);
            Marshal.Release(sender);
        };
    }

    /// <summary>Raises the event on another thread, as <see cref="Call"/> describes.</summary>
    internal void Raise(IntPtr sender, IntPtr args)
    {
        Action call = Call(sender, args);
        ThreadPool.QueueUserWorkItem(_ => call());
    }
}
