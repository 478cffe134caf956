/*
 * Generic disposable type whose Dispose method has an empty body and releases nothing.
 */
using System.Globalization;
using Grpc.Core;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

public class Subscription<T> : IDisposable
{
    public void Dispose()
    {
    }
}
