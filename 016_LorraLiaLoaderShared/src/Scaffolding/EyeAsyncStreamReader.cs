using System;

using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public partial class ObservableStream<T>: IObservable<T>
    {
    }

    public partial class Subscription<T>: IDisposable
    {
    }
}
