/*
 * An IDisposable generic type whose Dispose does nothing when called.
 */
using System;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public class DisposableResource<T> : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
