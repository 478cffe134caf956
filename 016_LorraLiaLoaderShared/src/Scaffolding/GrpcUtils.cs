/*
 * Extension helpers for gRPC calls write a session token, client version and UI culture into call
 * Metadata and read them back, and wrap an async stream reader as an observable. The OrThrow
 * readers turn a null from the matching OrDefault lookup into an ArgumentException that prints the
 * metadata. The culture round trip works only when the sender uses the LCID text written by
 * SetUserUiCulture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcUtils
    {
        public static IObservable<T> AsObservable<T>(this IAsyncStreamReader<T> stream)
        {
            return new StreamReaderObservable<T>(stream);
        }
        
        public static string GetTokenOrThrow(this Metadata metadata)
        {
            var result = metadata.GetTokenOrDefault();
            if (result is null)
            {
                throw new ArgumentException($"Failed to extract required token from request metadata {metadata}");
            }

            return result;
        }
        
        public static Version GetClientVersionOrThrow(this Metadata metadata)
        {
            var result = metadata.GetClientVersionOrDefault();
            if (result is null)
            {
                throw new ArgumentException($"Failed to extract required client version from request metadata {metadata}");
            }

            return result;
        }

        public static void SetEyaSessionToken(this Metadata metadata, string token)
        {
            metadata.Add(MetadataKeys.SessionToken, token);
        }

        public static void SetClientVersion(this Metadata metadata, Version version)
        {
            metadata.Add(MetadataKeys.ClientVersion, version.ToString());
        }

        
        public static void SetUserUiCulture(this Metadata headers, CultureInfo culture)
        {
            // The culture travels as its numeric LCID in decimal text, e.g. en-US becomes "1033",
            // which CultureInfo.GetCultureInfo(1033) turns back into the same culture.
            var encodedCulture = $"{culture.LCID}";
            headers.Add(MetadataKeys.UiCulture, encodedCulture);
        }

        public static CultureInfo GetUserUiCultureOrDefault(this Metadata headers)
        {
            // Only the first entry with this key is used; a missing header gives null, which fails
            // TryParse and falls back just like an LCID of 0.
            var queryId = headers.FirstOrDefault(x => x.Key == MetadataKeys.UiCulture)?.Value;
            if (!int.TryParse(queryId, out var lcid) || lcid == 0)
            {
                return LanguageManager.Instance.CurrentCulture;
            }

            // A nonzero LCID the platform does not know also falls back to the current culture.
            try
            {
                return CultureInfo.GetCultureInfo(lcid);
            }
            catch (CultureNotFoundException)
            {
                return LanguageManager.Instance.CurrentCulture;
            }
        }

    }

    public partial class StreamReaderObservable<T> : IObservable<T>
    {
    }

    public partial class StreamObserverDisposer<T> : IDisposable
    {
    }
}
