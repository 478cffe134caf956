/*
 * Makes DisposableHandle<T> disposable, with an empty Dispose body, so disposing it releases
 * nothing.
 */
using System;
using System.Collections.Concurrent;
using Grpc.Core;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

public partial class DisposableHandle<T> : IDisposable
{
    public void Dispose()
    {
    }
}
