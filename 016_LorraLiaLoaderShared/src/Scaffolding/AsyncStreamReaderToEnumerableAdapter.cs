using System;

namespace LorraLia.Loader.Shared.Scaffolding;

public partial class StreamObservable<T> : IObservable<T>
{
}

public partial class StreamSubscription<T> : IDisposable
{
}
