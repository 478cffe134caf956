/*
 * Reads and writes gRPC call metadata under fixed keys: a "version" entry holding a Version as
 * text and a "culture" entry holding a culture name. It also wraps a gRPC stream reader as an
 * observable. Each getter throws ArgumentException when its key is absent, so the other side must
 * have set that entry first.
 */
using System;
using System.Globalization;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcMetadataExtensions
    {
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> grpcStreamReader)
        {
            return new ObservableStream<T>(grpcStreamReader);
        }

        public static string GetTextValue(this Metadata metadata)
        {
            string value = metadata.Get("version")?.Value ?? throw new ArgumentException($"version metadata not found in {metadata}");
            return value;
        }

        public static Version GetVersion(this Metadata metadata)
        {
            var strValue = metadata.GetTextValue();
            // Version.Parse reverses SetVersion: new Version(1, 2, 3) is sent as "1.2.3" and read
            // back as 1.2.3.
            return Version.Parse(strValue);
        }

        public static void SetTextValue(this Metadata metadata, string value)
        {
            // Add appends an entry, so setting the value twice on the same Metadata leaves two
            // "version" entries.
            metadata.Add("version", value);
        }

        public static void SetVersion(this Metadata metadata, Version value)
        {
            var strValue = value.ToString();
            metadata.SetTextValue(strValue);
        }

        public static void SetCulture(this Metadata metadata, CultureInfo value)
        {
            metadata.Add("culture", value.Name);
        }

        public static CultureInfo GetCulture(this Metadata metadata)
        {
            var strValue = metadata.Get("culture")?.Value ?? throw new ArgumentException($"culture metadata not found in {metadata}");
            return new CultureInfo(strValue);
        }
    }
}
