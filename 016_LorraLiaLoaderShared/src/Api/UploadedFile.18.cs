/*
 * Holds an uploaded file's name, URL and id as a mutable record whose equality, hashing and
 * cloning all compare or copy those three strings together.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFile : IEquatable<UploadedFile>
    {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }
        public override string ToString()
        {
            return $"UploadedFile {{ UploadedFileName = {UploadedFileName}, Url = {Url}, Id = {Id} }}";
        }
        public static bool operator !=(UploadedFile left, UploadedFile right)
        {
            return !(left == right);
        }
        public static bool operator ==(UploadedFile left, UploadedFile right)
        {
            // Two nulls are equal through the reference check, while a null left operand with a
            // non-null right yields false without dereferencing either side.
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        }
        public override int GetHashCode()
        {
            // Hashes the same fields Equals compares, so equal instances hash alike; changing a
            // property after using the object as a dictionary key changes its hash.
            return HashCode.Combine(UploadedFileName, Url, Id);
        }
        public override bool Equals(object other)
        {
            return Equals(other as UploadedFile);
        }
        public bool Equals(UploadedFile other)
        {
            return (((Object)null == other) ? false : (Object.ReferenceEquals(this, other) || (UploadedFileName == other.UploadedFileName && Url == other.Url && Id == other.Id)));
        }
        public UploadedFile Clone()
        {
            return new UploadedFile()
            {
                UploadedFileName = UploadedFileName, Url = Url, Id = Id
            };
        }
    }
}
