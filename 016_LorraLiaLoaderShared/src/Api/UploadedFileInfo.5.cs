/*
 * Holds the name, URL and optional id of an uploaded file as a mutable record with value equality.
 * Two instances are equal when all three properties match by ordinal string comparison, and the
 * hash is built from the same three values.
 */
using System;
using System.Collections.Generic;
using RestEase;

#nullable enable
#pragma warning disable CS1591, CS0169, CS0649, CS8603, CS8625

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFileInfo : IEquatable<UploadedFileInfo>
    {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string? Id { get; set; }
        public override string ToString() => $"{nameof(UploadedFileInfo)} {{ {nameof(UploadedFileName)} = {UploadedFileName}, {nameof(Url)} = {Url}, {nameof(Id)} = {Id} }}";
        /// <summary>
        /// Static object.Equals returns true for two nulls and false for one null before it calls
        /// the typed Equals, so these operators accept null operands.
        /// </summary>
        public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right) => !Equals(left, right);
        public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right) => Equals(left, right);
        public override int GetHashCode() => HashCode.Combine(EqualityComparer<string>.Default.GetHashCode(UploadedFileName), EqualityComparer<string>.Default.GetHashCode(Url), EqualityComparer<string?>.Default.GetHashCode(Id));
        public override bool Equals(object? obj) => Equals(obj as UploadedFileInfo);
        public bool Equals(UploadedFileInfo? other) => ReferenceEquals(this, other) || other != null && EqualityComparer<string>.Default.Equals(UploadedFileName, other.UploadedFileName) && EqualityComparer<string>.Default.Equals(Url, other.Url) && EqualityComparer<string?>.Default.Equals(Id, other.Id);
        /// <summary>
        /// Shallow copy; because every property is a string, the copy shares no mutable state.
        /// </summary>
        public UploadedFileInfo Clone() => (UploadedFileInfo) MemberwiseClone();
    }
}
