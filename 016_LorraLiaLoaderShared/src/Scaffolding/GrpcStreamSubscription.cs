/*
 * Disposing only signals cancellation through subscriptionCTS; the token source itself is not
 * disposed here.
 */
using System;
using Grpc.Core;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TordaLor;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public partial class GrpcStreamSubscription<T> : IDisposable
    {
        public void Dispose()
        {
            subscriptionCTS.Cancel();
        }
    }
}
