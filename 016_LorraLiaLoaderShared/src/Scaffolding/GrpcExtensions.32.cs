/*
 * Adapts a gRPC server stream into an observable and reads and writes three string metadata
 * entries: client version, server version and current culture. ToObservable starts a background
 * loop that copies each streamed message into an unbounded channel and hands the channel reader to
 * WatchAll. Each Set method adds an entry under a fixed key that the matching Get method reads
 * back.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Grpc.Core;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> responseStream)
    {
        // Unbounded, so the read loop never waits on a slow consumer; the single-reader and
        // single-writer flags match the one loop writing and the one reader returned.
        var channel = Channel.CreateUnbounded<T>(new UnboundedChannelOptions
        {
            SingleReader = true,
            SingleWriter = true,
            AllowSynchronousContinuations = true,
            
        });
        Func<Exception, bool> writerComplete = channel.Writer.TryComplete;
        
        async Task RunAsync()
        {
            try
            {
                while (await responseStream.MoveNext())
                {
                    await channel.Writer.WriteAsync(responseStream.Current);
                }
                
                writerComplete(null);
            }
            catch (Exception e)
            {
                // An OperationCanceledException carrying CancellationToken.None leaves the channel
                // uncompleted; any other exception completes it with that error.
                if (e is not OperationCanceledException oce || oce.CancellationToken != CancellationToken.None)
                {
                    writerComplete(e);
                }
            }
        }

        // The loop is started and not awaited, so its errors reach the caller only through the
        // completed channel.
        _ = RunAsync();
        
        return channel.Reader.WatchAll();
    }

    public static string GetMetadataString(this Metadata metadata)
    {
        return metadata.Get("clientVersion")?.Value;
    }
    
    public static Version GetMetadataVersion(this Metadata metadata)
    {
        // A missing or unparsable value yields null, since the default of the Version class is
        // null.
        return Version.TryParse(metadata.Get("serverVersion")?.Value ?? string.Empty, out var result) ? result : default;
    }
    
    public static void SetMetadataString(this Metadata metadata, string clientVersion)
    {
        metadata.Add("clientVersion", clientVersion);
    }
    
    public static void SetMetadataVersion(this Metadata metadata, Version serverVersion)
    {
        metadata.Add("serverVersion", serverVersion.ToString());
    }
    
    public static void SetMetadataCulture(this Metadata metadata, CultureInfo cultureInfo)
    {
        metadata.Add("currentCulture", cultureInfo.ToString());
    }
    
    public static CultureInfo GetMetadataCulture(this Metadata metadata)
    {
        var value = metadata.Get("currentCulture")?.Value;
        // Falls back to the current thread culture when the entry is absent or empty.
        return !string.IsNullOrEmpty(value) ? new CultureInfo(value) : CultureInfo.CurrentCulture;
    }
}
