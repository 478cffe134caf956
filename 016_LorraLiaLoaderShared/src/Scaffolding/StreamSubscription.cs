using System;
using System.Reactive.Linq;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public partial class StreamSubscription<T> : IDisposable
    {
        /// <summary>
        /// The identity disposable is released only when disposeIdentity is set.
        /// </summary>
        public void Dispose()
        {
            if (disposeIdentity)
            {
                identityDisposable.Dispose();
            }

            // Cancel before subscribing, so the implementation sees the cancellation. The token
            // source is disposed only once it terminates.
            implementationTokenSource.Cancel();
            implementation
                .Finally(() => { implementationTokenSource.Dispose(); })
                .Subscribe(
                    x => { Log.Debug("Done"); },
                    ex => Log.Error("Execution ended with error", ex),
                    () => Log.Debug("Execution ended"));

            subscription.Dispose();
        }
    }
}
