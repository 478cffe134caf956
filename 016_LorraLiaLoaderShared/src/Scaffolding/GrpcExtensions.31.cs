/*
 * Reads and writes auth token, client version and client culture entries on gRPC call metadata,
 * and wraps a response stream as an observable. Each getter parses the text that its matching
 * setter stored under the same key, so the sending side must set the entry before the receiving
 * side reads it.
 */
using Grpc.Core;
using System;
using System.Globalization;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> responseStream)
    {
        return new StreamObservable<T>(responseStream);
    }
    
    public static string GetString(this Metadata metadata)
    {
        return metadata.GetValue(EyeAuthConstants.AuthKey);
    }
    
    public static Version GetVersion(this Metadata metadata)
    {
        var traceId = metadata.GetValue(EyeAuthConstants.ClientVersionKey);
        // new Version throws when the entry is missing or is not dotted numbers such as "1.2.3".
        return new Version(traceId);
    }
    
    public static void SetString(this Metadata metadata, string token)
    {
        metadata.Add(EyeAuthConstants.AuthKey, token);
    }
    
    public static void SetVersion(this Metadata metadata, Version clientVersion)
    {
        metadata.Add(EyeAuthConstants.ClientVersionKey, clientVersion.ToString());
    }
    
    public static void SetCulture(this Metadata metadata, CultureInfo clientCulture)
    {
        metadata.Add(EyeAuthConstants.ClientCultureKey, clientCulture.Name);
    }
    
    public static CultureInfo GetCulture(this Metadata metadata)
    {
        var cultureName = metadata.GetValue(EyeAuthConstants.ClientCultureKey);
        return new CultureInfo(cultureName);
    }
}
