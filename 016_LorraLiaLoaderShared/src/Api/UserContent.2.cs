/*
 * Pairs a user name with a piece of content as a sealed record compared by value over both
 * strings.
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

    public sealed record UserContent : global::System.IEquatable<UserContent>
    {
        /// <summary>
        /// No constructor or initializer assigns these properties, so despite the non-nullable type
        /// they start as null until a caller sets them.
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// Content takes part in equality, so two records with the same user name but different
        /// content compare unequal.
        /// </summary>
        public string Content { get; set; }
    }
}
