/*
 * Holds an uploaded file's name, URL and Id as settable strings, with value equality over all
 * three, a matching hash, an invariant text form and a shallow copy.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFile : System.IEquatable<UploadedFile>
    {
        public string UploadedFileName { get; set; }

        public string Url { get; set; }

        public string Id { get; set; }

        public override string ToString() => FormattableString.Invariant($"UploadedFile {{ {nameof(UploadedFileName)} = {UploadedFileName}, {nameof(Url)} = {Url}, {nameof(Id)} = {Id} }}");
        public static bool operator !=(UploadedFile left, UploadedFile right) => !(left == right);
        /// <summary>
        /// Two nulls are equal through ReferenceEquals; otherwise both must be non-null and each of
        /// the three strings must match under the default string comparer.
        /// </summary>
        public static bool operator ==(UploadedFile left, UploadedFile right) => ReferenceEquals(left, right) || (!(left is null) && !(right is null) && (System.Collections.Generic.EqualityComparer<string>.Default.Equals(left.UploadedFileName, right.UploadedFileName)) && (System.Collections.Generic.EqualityComparer<string>.Default.Equals(left.Url, right.Url)) && (System.Collections.Generic.EqualityComparer<string>.Default.Equals(left.Id, right.Id)));
        /// <summary>
        /// A null field adds 0, and each other field's hash is multiplied by 16777619 before the
        /// XOR, so objects equal by the operator get equal hashes.
        /// </summary>
        public override int GetHashCode() => unchecked((int)2166136261) ^ (UploadedFileName switch { null => 0, _ => (int)unchecked(16777619 * UploadedFileName.GetHashCode()) }) ^ (Url switch { null => 0, _ => (int)unchecked(16777619 * Url.GetHashCode()) }) ^ (Id switch { null => 0, _ => (int)unchecked(16777619 * Id.GetHashCode()) });
        /// <summary>
        /// A non-UploadedFile argument becomes null through the cast and so compares false.
        /// </summary>
        public override bool Equals(object other) => other is null ? false : ReferenceEquals(this, other) ? true : Equals(other as UploadedFile);
        public bool Equals(UploadedFile other) => other is null ? false : ReferenceEquals(this, other) ? true : this == other;
        /// <summary>
        /// The copy shares the same string references.
        /// </summary>
        public UploadedFile Clone() => (UploadedFile)MemberwiseClone();
    }
}
