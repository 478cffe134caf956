using System;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public partial class StreamObservable<T> : IObservable<T>
    {
    }
}
