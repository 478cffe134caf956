/*
 * Holds the name, URL and identifier of an uploaded file as a sealed record whose equality
 * compares all three string values.
 */
#pragma warning disable CS8669
#nullable enable
#pragma warning disable BCL0001 // GenerateDataContractForPublicType
#pragma warning disable BCL0002 // AnnotateDataContract
#pragma warning disable BCL0010 // GenerateSerializableForPublicType

namespace LorraLia.Loader.Shared.Api {
    using System;
    using System.CodeDom.Compiler;
    using System.IdentityModel.Tokens.Jwt;
    using System.IO.Compression;
    using System.Security;
    using System.Security.Cryptography;
    using System.Collections.Immutable;
    using System.Security.Cryptography.X509Certificates;
    using System.Buffers;
    using System.Diagnostics.CodeAnalysis;
    using Grpc.Core;
    using Grpc.Core.Utils;
    using Google.Protobuf.Reflection;

    /// <summary>
    /// The record already supplies value-based Equals and GetHashCode, so the listed IEquatable
    /// interface adds no members; two instances are equal only when every property matches
    /// ordinally.
    /// </summary>
    public sealed record UploadedFileInfo : global::System.IEquatable<UploadedFileInfo>
    {
        /// <summary>
        /// Each property has a setter, so changing one after the instance is stored in a hash set
        /// or used as a dictionary key changes its hash code.
        /// </summary>
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }
    }
}
