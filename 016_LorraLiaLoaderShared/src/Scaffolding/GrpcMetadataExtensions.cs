/*
 * Adds typed string, Version and CultureInfo accessors on gRPC call metadata, each of which passes
 * its type as the generic argument to GetValue or SetValue. It also turns a gRPC stream reader
 * into an IObservable by wrapping the reader in GrpcStreamObservable.
 */
using System;
using System.Globalization;
using LorraLia.Loader.Shared.Api;
using Grpc.Core;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcMetadataExtensions
    {
        public static IObservable<T> AsObservable<T>(this IAsyncStreamReader<T> reader)
        {
            // The constructor only stores the reader, so creating the observable reads nothing
            // from the stream.
            return new GrpcStreamObservable<T>(reader);
        }

        public static string GetStringValue(this Metadata metadata)
        {
            return metadata.GetValue<string>();
        }

        public static Version GetVersionValue(this Metadata metadata)
        {
            return metadata.GetValue<Version>();
        }

        public static void SetStringValue(this Metadata metadata, string value)
        {
            metadata.SetValue(value);
        }

        public static void SetVersionValue(this Metadata metadata, Version value)
        {
            metadata.SetValue(value);
        }

        public static void SetCultureValue(this Metadata metadata, CultureInfo value)
        {
            metadata.SetValue(value);
        }

        public static CultureInfo GetCultureValue(this Metadata metadata)
        {
            return metadata.GetValue<CultureInfo>();
        }
    }

    public partial class GrpcStreamObservable<T> : IObservable<T>
    {
        private readonly IAsyncStreamReader<T> reader;

        /// <summary>
        /// Keeps the reader for the life of the observable and does not start reading here.
        /// </summary>
        public GrpcStreamObservable(IAsyncStreamReader<T> reader)
        {
            this.reader = reader;
        }
    }

    public partial class DisposableHandle<T> : IDisposable
    {
    }
}
