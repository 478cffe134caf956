using System;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding;

public partial class AsyncStreamObservable<T> : IObservable<T>
{
}

public partial class AsyncStreamSubscription<T> : IDisposable
{
}
