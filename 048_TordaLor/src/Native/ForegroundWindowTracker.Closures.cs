using System;
using System.Reactive.Linq;

namespace TordaLor.Native
{
    internal sealed partial class ForegroundWindowTracker
    {
        private sealed class WindowHandleClosure
        {
            public IWindowHandleProvider WindowHandleProvider;
            public ForegroundWindowTracker Owner;

            internal WindowHandleReason<IWindowHandle, string> MapToWindowHandleAndReason(ForegroundWindowReason<string, nint> reason)
            {
                // Only the raw handle is resolved through the provider; the reason text is carried
                // over unchanged so each published handle keeps why it was looked up.
                return new WindowHandleReason<IWindowHandle, string>(WindowHandleProvider.GetByWindowHandle(reason.ForegroundWindow), reason.Reason);
            }

            internal void ApplyWindowHandle(WindowHandleReason<IWindowHandle, string> reason)
            {
                // Goes through the private setter, so change notification fires only when the
                // handle actually changes.
                Owner.ForegroundWindow = reason.WindowHandle;
            }
        }

        private sealed class ReasonStreamClosure
        {
            public IObservable<ReasonWrapper<string>> ReasonStream;

            internal IObservable<ReasonWrapper<string>> PrependReason(ReasonWrapper<string> reason)
            {
                // The given reason is emitted first, then every item of ReasonStream, so a
                // subscriber gets an immediate lookup before any timer tick or window event
                // arrives.
                return Observable.Concat(Observable.Return(reason), ReasonStream);
            }
        }
    }
}
