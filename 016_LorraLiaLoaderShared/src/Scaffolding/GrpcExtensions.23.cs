/*
 * Adapts a gRPC stream reader to an IObservable and reads or writes two gRPC metadata entries: the
 * client version, keyed by CommunicationKeywords.ClientVersion, and a culture name. The setters
 * append entries with Metadata.Add and the getters take the first matching entry, so a version
 * must be written before GetStringValue or GetVersionValue reads it. GetVersionValue hands the raw
 * text to the Version constructor, which throws on text that isn't a dotted version.
 */
using System;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Google.Protobuf;
using Grpc.Core;
using TordaLor;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using System.Security.Cryptography;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcExtensions
    {
        public static IObservable<T> AsObservable<T>(this IAsyncStreamReader<T> grpcReader)
        {
            return new StreamObservable<T>(grpcReader);
        }
        
        public static string GetStringValue(this Metadata metadata)
        {
            // First throws InvalidOperationException when no client-version entry exists; if the
            // entry was added twice, the earliest one is returned.
            return metadata.First(x => x.Key == CommunicationKeywords.ClientVersion).Value;
        }
        
        public static Version GetVersionValue(this Metadata metadata)
        {
            return new Version(metadata.GetStringValue());
        }

        public static void SetStringValue(this Metadata metadata, string clientVersion)
        {
            metadata.Add(CommunicationKeywords.ClientVersion, clientVersion);
        }
        
        public static void SetVersionValue(this Metadata metadata, Version clientVersion)
        {
            metadata.Add(CommunicationKeywords.ClientVersion, clientVersion.ToString());
        }

        public static void SetCultureValue(this Metadata metadata, CultureInfo cultureInfo)
        {
            metadata.Add(CommunicationKeywords.CultureInfo, cultureInfo.Name);
        }
        
        public static CultureInfo GetCultureValue(this Metadata metadata)
        {
            // A missing culture entry falls back to "en-US"; a name the runtime doesn't know makes
            // the CultureInfo constructor throw.
            return new CultureInfo(metadata.Where(x => x.Key == CommunicationKeywords.CultureInfo).Select(x => x.Value).FirstOrDefault() ?? "en-US");
        }
    }
}
