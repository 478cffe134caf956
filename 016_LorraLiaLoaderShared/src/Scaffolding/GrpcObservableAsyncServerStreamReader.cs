using System;

namespace LorraLia.Loader.Shared.Scaffolding;

public partial class ObservableSource<T> : IObservable<T>
{
}

public partial class DisposableHandle<T> : IDisposable
{
}
