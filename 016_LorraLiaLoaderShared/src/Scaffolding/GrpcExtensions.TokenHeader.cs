/*
 * Reads and writes a "token" entry on gRPC call metadata, and provides a scope whose cancellation
 * token is cancelled when the scope is disposed.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static partial class GrpcExtensions
    {
        public static string GetValue(this Metadata metadata)
        {
            return metadata.GetValue("token");
        }

        public static void SetValue(this Metadata metadata, string token)
        {
            // Add appends, so setting the token twice leaves two "token" entries rather than
            // replacing the first.
            metadata.Add("token", token);
        }
    }

    public class DisposableScope<T> : IDisposable
    {
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        internal CancellationToken Token => cancellationTokenSource.Token;

        public void Dispose()
        {
            cancellationTokenSource.Cancel();
        }
    }
}
