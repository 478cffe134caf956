/*
 * Adapts gRPC types in two ways: it turns a server-streaming reader into an Rx observable, and it
 * reads and writes the authorization token, client version and culture as call-metadata headers.
 * Each header key is the nameof of an EyeAuthorizationHeaders member, so a Set method and its
 * matching Get method use the same key string. Setters remove the key before adding it.
 */
using System;
using System.Globalization;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using log4net;
using TordaLor;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcExtensions
    {
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> stream)
        {
            // The loop pulls items with MoveNext until the stream reports no more items or the
            // subscription's token is cancelled; an item fetched after cancellation is dropped
            // rather than passed to OnNext.
            return Observable.Create<T>(async (observer, cancellationToken) =>
            {
                Log.Instance.Debug("Start subscribing");
                do
                {
                    var next = await stream.MoveNext(cancellationToken);
                    if (!next)
                    {
                        break;
                    }

                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    
                    Log.Instance.Debug($"[GrpcExtensions.ToObservable] Got next from stream");
                    observer.OnNext(stream.Current);
                } while (!cancellationToken.IsCancellationRequested);
                Log.Instance.Debug($"[GrpcExtensions.ToObservable] Finished subscribing, token state: {cancellationToken.IsCancellationRequested}");

                return Task.CompletedTask;
            });
        }

        public static string GetStringValue(this Metadata metadata)
        {
            return metadata.Get(nameof(EyeAuthorizationHeaders.AuthorizationToken))?.Value;
        }
        
        public static Version GetVersion(this Metadata metadata)
        {
            var value = metadata.Get(nameof(EyeAuthorizationHeaders.ClientVersion))?.Value;
            // A missing or empty header yields null. Otherwise Version.Parse throws on text such
            // as "1.x", while "1.2.3" becomes Version 1.2.3.
            return string.IsNullOrEmpty(value) ? null : Version.Parse(value);
        }

        public static void SetStringValue(this Metadata metadata, string token)
        {
            // Also strips any LicenseKey header, so after this call the metadata carries the token
            // and no license key.
            metadata.Remove(nameof(EyeAuthorizationHeaders.AuthorizationToken));
            metadata.Remove(nameof(EyeAuthorizationHeaders.LicenseKey));
            metadata.Add(nameof(EyeAuthorizationHeaders.AuthorizationToken), token);
        }
        
        public static void SetClientVersion(this Metadata metadata, Version version)
        {
            metadata.Remove(nameof(EyeAuthorizationHeaders.ClientVersion));
            // version.ToString() is the format GetVersion parses back; for example, new Version(1,
            // 2) is sent as "1.2". The version must not be null.
            metadata.Add(nameof(EyeAuthorizationHeaders.ClientVersion), version.ToString());
        }
        
        public static void SetClientCulture(this Metadata metadata, CultureInfo culture)
        {
            metadata.Remove(nameof(EyeAuthorizationHeaders.Culture));
            metadata.Add(nameof(EyeAuthorizationHeaders.Culture), culture.Name);
        }
        
        public static CultureInfo GetClientCulture(this Metadata metadata)
        {
            var clientCulture = metadata.Get(nameof(EyeAuthorizationHeaders.Culture))?.Value;
            // An absent or empty header means the invariant culture. A name such as "de-DE" is
            // resolved through GetCultureInfo, which throws CultureNotFoundException for unknown
            // names.
            return string.IsNullOrEmpty(clientCulture) ? CultureInfo.InvariantCulture :  CultureInfo.GetCultureInfo(clientCulture);
        }
    }
}
