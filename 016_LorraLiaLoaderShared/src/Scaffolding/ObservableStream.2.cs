using System;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public partial class ObservableStream<T> : IObservable<T>
    {
    }
}
