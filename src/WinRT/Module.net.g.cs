using Windows.Foundation;
using EndedHandler = Windows.Foundation.TypedEventHandler<RalleLin.ScreenCaptureSession, RalleLin.CaptureEndedEventArgs>;

namespace WinRT;

internal sealed partial class _EventSource_global__Windows_Foundation_TypedEventHandler_global__RalleLin_ScreenCaptureSession__global__RalleLin_CaptureEndedEventArgs_ : ABI.WinRT.Interop.EventSource<EndedHandler>
{
    private static readonly bool initialized;

    static _EventSource_global__Windows_Foundation_TypedEventHandler_global__RalleLin_ScreenCaptureSession__global__RalleLin_CaptureEndedEventArgs_()
    {
        initialized = GenericTypeInstantiations.Windows_Foundation_TypedEventHandler_2_RalleLin_ScreenCaptureSession__RalleLin_CaptureEndedEventArgs.EnsureInitialized();
    }

    internal _EventSource_global__Windows_Foundation_TypedEventHandler_global__RalleLin_ScreenCaptureSession__global__RalleLin_CaptureEndedEventArgs_(IObjectReference obj, int vtableIndexForAddHandler)
        : base(obj, vtableIndexForAddHandler)
    {
        _ = initialized;
    }

    protected override ObjectReferenceValue CreateMarshaler(EndedHandler handler)
    {
        return ABI.Windows.Foundation.TypedEventHandler<RalleLin.ScreenCaptureSession, RalleLin.CaptureEndedEventArgs>.CreateMarshaler2(handler);
    }

    protected override ABI.WinRT.Interop.EventSourceState<EndedHandler> CreateEventSourceState()
    {
        return new EventState(ObjectReference.ThisPtr, Index);
    }

    [WinRTExposedType]
    private sealed class EventState : ABI.WinRT.Interop.EventSourceState<EndedHandler>
    {
        public EventState(nint obj, int index) : base(obj, index)
        {
        }

        protected override EndedHandler GetEventInvoke()
        {
            return (sender, args) =>
            {
                EndedHandler target = TargetDelegate;
                if (target is null)
                {
                    return;
                }
                target.Invoke(sender, args);
            };
        }
    }
}
