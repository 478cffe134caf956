using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public partial class StreamObservable<T> : IObservable<T>
    {
    }
}
