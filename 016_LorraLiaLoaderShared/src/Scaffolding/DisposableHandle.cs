using System;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public partial class DisposableHandle<T> : IDisposable
    {
    }
}
