/*
 * Two mutable data records with value equality: each compares by runtime type and by every string
 * property using the default string comparer, and hashes those same properties, so equal instances
 * hash equally. Because the properties have setters, changing one after the object is stored in a
 * set or used as a dictionary key changes its hash and breaks the lookup.
 */
#nullable enable
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UserMessage
        : System.IEquatable<UserMessage>
    {
        /// <summary>
        /// The null! initializer only silences nullable warnings, so the property stays null until
        /// it is assigned.
        /// </summary>
        public string UserName { get; set; } = null!;

        public string Content { get; set; } = null!;

        public override string ToString() => $"{nameof(UserMessage)} {{ {nameof(UserName)} = {UserName}, {nameof(Content)} = {Content} }}";

        public static bool operator !=(UserMessage? left, UserMessage? right) => !(left == right);

        /// <summary>
        /// The default comparer handles nulls: two nulls are equal, one null is unequal, and
        /// otherwise it calls the typed Equals below.
        /// </summary>
        public static bool operator ==(UserMessage? left, UserMessage? right) => EqualityComparer<UserMessage?>.Default.Equals(left, right);

        public override int GetHashCode() => HashCode.Combine(UserName, Content);

        public override bool Equals(object? other) => ReferenceEquals(this, other) || other is UserMessage && Equals((UserMessage)other);

        /// <summary>
        /// For example, two messages with UserName "a" and Content "b" are equal, while "a"/"b" and
        /// "a"/"B" are not, because the comparison is case-sensitive.
        /// </summary>
        public bool Equals(UserMessage? other) => other is object && other.GetType() == GetType() && EqualityComparer<string>.Default.Equals(UserName, other.UserName) && EqualityComparer<string>.Default.Equals(Content, other.Content);
    }

    public sealed class UploadedFileInfo
        : System.IEquatable<UploadedFileInfo>
    {
        public string UploadedFileName { get; set; } = null!;

        public string Url { get; set; } = null!;

        public string Id { get; set; } = null!;

        public override string ToString() => $"{nameof(UploadedFileInfo)} {{ {nameof(UploadedFileName)} = {UploadedFileName}, {nameof(Url)} = {Url}, {nameof(Id)} = {Id} }}";

        public static bool operator !=(UploadedFileInfo? left, UploadedFileInfo? right) => !(left == right);

        public static bool operator ==(UploadedFileInfo? left, UploadedFileInfo? right) => EqualityComparer<UploadedFileInfo?>.Default.Equals(left, right);

        /// <summary>
        /// The hash covers the same three properties that the typed Equals compares, which keeps
        /// equal objects hashing alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(UploadedFileName, Url, Id);

        public override bool Equals(object? other) => ReferenceEquals(this, other) || other is UploadedFileInfo && Equals((UploadedFileInfo)other);

        public bool Equals(UploadedFileInfo? other) => other is object && other.GetType() == GetType() && EqualityComparer<string>.Default.Equals(UploadedFileName, other.UploadedFileName) && EqualityComparer<string>.Default.Equals(Url, other.Url) && EqualityComparer<string>.Default.Equals(Id, other.Id);
    }
}
