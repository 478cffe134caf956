using Grpc.Core;
using System;

namespace LorraLia.Loader.Shared.Scaffolding;

public partial class StreamObservable<T> : IObservable<T>
{
}
