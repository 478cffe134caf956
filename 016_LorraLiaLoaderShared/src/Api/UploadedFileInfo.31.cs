/*
 * Holds an uploaded file's name, URL and id and compares instances by content: two are equal when
 * all three strings match ordinally. The == and != operators use that same comparison, and Clone
 * makes a new instance with the same values.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFileInfo : IEquatable<UploadedFileInfo>
    {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }

        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}, {nameof(UploadedFileName)}: {UploadedFileName}, {nameof(Url)}: {Url}";
        }

        public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right)
        {
            // object.Equals returns true when both sides are null and false when only one is;
            // otherwise it calls Equals(object) below.
            return !Equals(left, right);
        }

        public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Url is left out of the hash, which stays consistent because equal instances must
                // share UploadedFileName and Id. A null part adds 0.
                return ((UploadedFileName != null ? UploadedFileName.GetHashCode() : 0) * 397) ^ (Id != null ? Id.GetHashCode() : 0);
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((UploadedFileInfo) obj);
        }

        public bool Equals(UploadedFileInfo other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            return string.Equals(UploadedFileName, other.UploadedFileName) && string.Equals(Url, other.Url) && string.Equals(Id, other.Id);
        }

        public UploadedFileInfo Clone()
        {
            // The copy is shallow, so both instances share the same strings, but setting a
            // property on one later leaves the other unchanged.
            var clone = (UploadedFileInfo)this.MemberwiseClone();

            return clone;
        }
    }
}
